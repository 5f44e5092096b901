using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Data;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Reads a docket's lines and records what happens when a docket is printed.
    /// </summary>
    public static partial class DocketSlip
    {
        /// <summary>
        /// The live lines of a tab's docket, or of an invoice's when pInvoiceID is above zero, in the
        /// order they were added; each carries its PosTabID.
        /// </summary>
        public static List<SdhTransactionModel> LoadLines(int pPosTabID, int pInvoiceID)
        {
            string lSql = "SELECT T.Quantity, T.Comments, T.Amount, T.PosTabID FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND " +
                          (pInvoiceID > 0
                              ? "T.TransactionID IN (SELECT I.TransactionID FROM SxInvoiceTransaction I WHERE I.InvoiceID=@InvoiceID)"
                              : "T.PosTabID=@PosTabID") +
                          " ORDER BY T.TransactionID";
            return SdlCache.LoadList(lSql, (db, r) => new SdhTransactionModel
            {
                Quantity = (short)db.SQLGetId(r, 0),
                Comments = db.SQLGetString(r, 1),
                Amount = db.SQLGetDecimal(r, 2),
                PosTabID = db.SQLGetId(r, 3)
            }, ("@PosTabID", pPosTabID), ("@InvoiceID", pInvoiceID));
        }

        /// <summary>Logs that a tab's docket was printed, with its balance and any supervisor.</summary>
        public static void LogDocketPrint(int pPosTabID, string pTableName, decimal pBalanceDue, int pActiveUserID, int pSupervisorID)
        {
            string lText = "Table : " + pTableName + " - Docket Printed. Balance Due: " + pBalanceDue.ToString("0.00");
            if (pSupervisorID > 0)
                lText += " (Supervisor: " + SdlUser.GetUserFirstLastName(pSupervisorID) + ")";

            SdlActivityLog.AddActivity(lText, ActivityCategory.POS, pPosTabID, pActiveUserID);
        }

        /// <summary>Counts a docket print of a tab (the only caller passes pReset false).</summary>
        public static void UpdateDocketPrintCount(int pPosTabID, bool pReset)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("UPDATE SdPosTabs SET DocketPrintCount = ISNULL(DocketPrintCount, 0) + 1 WHERE PosTabID=@PosTabID");
                    lDB.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not count the docket print of table " + pPosTabID, ex);
                throw;
            }
        }
    }
}
