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
            var text = new SlipText("CASH UP " + pCashupID, pTerminal, SdlUser.GetUserFirstLastName(pUserID));
            var id = ("@CashupID", (object)pCashupID);

            addTakings(text, query(takingsSql(false, "T.CashUpNumber=@CashupID"), id));

            var declared = query("SELECT P.Name, C.Amount FROM SdCashupPayments C LEFT JOIN SdlPaymentTypes P ON P.PaymentTypeID=C.PaymentTypeID " +
                                 "WHERE C.CashUpID=@CashupID ORDER BY C.CashUpPaymentID", id);
            if (declared.Count > 0)
            {
                text.Rule().Line("Declared");
                foreach (var row in declared)
                    text.Amount("  " + row[0], Convert.ToDecimal(row[1]));
            }

            foreach (var row in query("SELECT FloatReceived, UserFloatAmount, UserCashOnHand, ClosedToAccAmount, ClosedToResAmount, Total " +
                                      "FROM SXCashUps WHERE CashUpNumber=@CashupID ORDER BY LinkID", id))
            {
                text.Rule()
                    .Amount("Float Received", Convert.ToDecimal(row[0]))
                    .Amount("User Float", Convert.ToDecimal(row[1]))
                    .Amount("Cash On Hand", Convert.ToDecimal(row[2]))
                    .Amount("Closed To Accounts", Convert.ToDecimal(row[3]))
                    .Amount("Closed To Reservations", Convert.ToDecimal(row[4]))
                    .Amount("Total", Convert.ToDecimal(row[5]));
            }

            return new SlipData { SlipType = SlipTypes.Cashup, PrinterName = pTerminal != null ? pTerminal.Printer : "", SlipText = text.ToString() };
        }

        /// <summary>
        /// The cashup management summary slip: the cashed-up takings per user, of the users listed
        /// (all when none is) between the start and end dates for a summary cash-up, else of one
        /// user on the cash-up date.
        /// </summary>
        public static SlipData GetCashupManagementSummrySlip(CashupSummaryModel pSummary)
        {
            var terminal = SdhTerminal.Load(pSummary.POSTerminalID);
            DateTime start = (pSummary.CMIsSummaryCashup ? pSummary.CMStartDate : pSummary.CMCashupDate).Date;
            DateTime end = (pSummary.CMIsSummaryCashup ? pSummary.CMEndDate : pSummary.CMCashupDate).Date.AddDays(1);
            var users = pSummary.CMIsSummaryCashup ? (pSummary.CMSummaryUserIDs ?? new List<int>()) : new List<int> { pSummary.CMUserID };

            var text = new SlipText("CASH UP SUMMARY", terminal, null)
                .Line("From " + start.ToString("dd/MM/yyyy") + " to " + end.AddDays(-1).ToString("dd/MM/yyyy"));

            var rows = query(takingsSql(true, "T.CashUpNumber IS NOT NULL AND T.DateCashedUp >= @Start AND T.DateCashedUp < @End"),
                             ("@Start", start), ("@End", end))
                       .Where(R => users.Count == 0 || users.Contains(Convert.ToInt32(R[0]))).ToList();

            foreach (var user in rows.GroupBy(R => Convert.ToInt32(R[0])))
            {
                text.Rule().Line(SdlUser.GetUserFirstLastName(user.Key));
                addTakings(text, user.ToList());
            }

            return new SlipData { SlipType = SlipTypes.CashupSummary, PrinterName = terminal != null ? terminal.Printer : "", SlipText = text.ToString() };
        }

        /// <summary>Adds the sales and, per payment type, the takings (payments are stored negative).</summary>
        private static void addTakings(SlipText pText, List<object[]> pRows)
        {
            foreach (var row in pRows)
            {
                decimal amount = Convert.ToDecimal(row[3]);
                if (Convert.ToInt32(row[1]) <= 0)
                    pText.Amount("Sales", amount);
                else
                    pText.Amount("  " + row[2], -amount);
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
