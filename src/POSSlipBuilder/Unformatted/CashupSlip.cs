using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using POSSlipBuilder.Models;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Builds the text of cashup slips from the cash-up's rows: its lines (SdTransactions by
    /// CashUpNumber), the declared payments (SdCashupPayments) and the floats (SXCashUps).
    /// </summary>
    public static partial class CashupSlip
    {
        /// <summary>Takings per payment type (and per user), where the lines with no payment type are the sales.</summary>
        private static string takingsSql(bool pPerUser, string pWhere)
        {
            string lUser = pPerUser ? "T.UserID, " : "";
            return "SELECT " + (pPerUser ? lUser : "0, ") + "T.PaymentTypeID, P.Name, SUM(T.Amount) FROM SdTransactions T " +
                   "LEFT JOIN SdlPaymentTypes P ON P.PaymentTypeID=T.PaymentTypeID WHERE T.Cancel_TransactionID IS NULL AND " + pWhere +
                   " GROUP BY " + lUser + "T.PaymentTypeID, P.Name ORDER BY " + lUser + "T.PaymentTypeID";
        }

        /// <summary>The slip of one cashup, for the terminal's printer.</summary>
        public static SlipData GetCashUpSlip(int pCashupID, int pUserID, SdhTerminalModel pTerminal, bool pIsStandalone)
        {
            var lText = new SlipText("CASH UP " + pCashupID, pTerminal, SdlUser.GetUserFirstLastName(pUserID));
            var lCashupParameter = ("@CashupID", (object)pCashupID);

            addTakings(lText, query(takingsSql(false, "T.CashUpNumber=@CashupID"), lCashupParameter));

            var lDeclared = query("SELECT P.Name, C.Amount FROM SdCashupPayments C LEFT JOIN SdlPaymentTypes P ON P.PaymentTypeID=C.PaymentTypeID " +
                                  "WHERE C.CashUpID=@CashupID ORDER BY C.CashUpPaymentID", lCashupParameter);
            if (lDeclared.Count > 0)
            {
                lText.Rule().Line("Declared");
                foreach (var lRow in lDeclared)
                    lText.Amount("  " + lRow[0], Convert.ToDecimal(lRow[1]));
            }

            foreach (var lRow in query("SELECT FloatReceived, UserFloatAmount, UserCashOnHand, ClosedToAccAmount, ClosedToResAmount, Total " +
                                       "FROM SXCashUps WHERE CashUpNumber=@CashupID ORDER BY LinkID", lCashupParameter))
            {
                lText.Rule()
                    .Amount("Float Received", Convert.ToDecimal(lRow[0]))
                    .Amount("User Float", Convert.ToDecimal(lRow[1]))
                    .Amount("Cash On Hand", Convert.ToDecimal(lRow[2]))
                    .Amount("Closed To Accounts", Convert.ToDecimal(lRow[3]))
                    .Amount("Closed To Reservations", Convert.ToDecimal(lRow[4]))
                    .Amount("Total", Convert.ToDecimal(lRow[5]));
            }

            return new SlipData { SlipType = SlipTypes.Cashup, PrinterName = pTerminal != null ? pTerminal.Printer : "", SlipText = lText.ToString() };
        }

        /// <summary>
        /// The cashup management summary slip: the cashed-up takings per user, of the users listed
        /// (all when none is) between the start and end dates for a summary cash-up, else of one
        /// user on the cash-up date.
        /// </summary>
        public static SlipData GetCashupManagementSummrySlip(CashupSummaryModel pSummary)
        {
            var lTerminal = SdhTerminal.Load(pSummary.POSTerminalID);
            DateTime lStart = (pSummary.CMIsSummaryCashup ? pSummary.CMStartDate : pSummary.CMCashupDate).Date;
            DateTime lEnd = (pSummary.CMIsSummaryCashup ? pSummary.CMEndDate : pSummary.CMCashupDate).Date.AddDays(1);
            var lUsers = pSummary.CMIsSummaryCashup ? (pSummary.CMSummaryUserIDs ?? new List<int>()) : new List<int> { pSummary.CMUserID };

            var lText = new SlipText("CASH UP SUMMARY", lTerminal, null)
                .Line("From " + lStart.ToString("dd/MM/yyyy") + " to " + lEnd.AddDays(-1).ToString("dd/MM/yyyy"));

            var lRows = query(takingsSql(true, "T.CashUpNumber IS NOT NULL AND T.DateCashedUp >= @Start AND T.DateCashedUp < @End"),
                              ("@Start", lStart), ("@End", lEnd))
                        .Where(R => lUsers.Count == 0 || lUsers.Contains(Convert.ToInt32(R[0]))).ToList();

            foreach (var lUser in lRows.GroupBy(R => Convert.ToInt32(R[0])))
            {
                lText.Rule().Line(SdlUser.GetUserFirstLastName(lUser.Key));
                addTakings(lText, lUser.ToList());
            }

            return new SlipData { SlipType = SlipTypes.CashupSummary, PrinterName = lTerminal != null ? lTerminal.Printer : "", SlipText = lText.ToString() };
        }

        /// <summary>Adds the sales and, per payment type, the takings (payments are stored negative).</summary>
        private static void addTakings(SlipText pText, List<object[]> pRows)
        {
            foreach (var lRow in pRows)
            {
                decimal lAmount = Convert.ToDecimal(lRow[3]);
                if (Convert.ToInt32(lRow[1]) <= 0)
                    pText.Amount("Sales", lAmount);
                else
                    pText.Amount("  " + lRow[2], -lAmount);
            }
            pText.Amount("Takings", -pRows.Where(R => Convert.ToInt32(R[1]) > 0).Sum(R => Convert.ToDecimal(R[3])));
        }

        /// <summary>The rows of pSql as values, null for NULL.</summary>
        private static List<object[]> query(string pSql, params (string Name, object Value)[] pParams)
        {
            return SdlCache.LoadList(pSql, (db, r) => Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? null : r.GetValue(i)).ToArray(), pParams);
        }
    }
}
