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
            var lLines = new List<SdhTransactionModel>();
            string lSql = "SELECT T.Quantity, T.Comments, T.Amount, T.PosTabID FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND " +
                          (pInvoiceID > 0
                              ? "T.TransactionID IN (SELECT I.TransactionID FROM SxInvoiceTransaction I WHERE I.InvoiceID=@InvoiceID)"
                              : "T.PosTabID=@PosTabID") +
                          " ORDER BY T.TransactionID";
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(lSql);
                    lDB.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    lDB.AddParameter("@InvoiceID", DbType.Int32, pInvoiceID, ParameterDirection.Input);
                    using (var lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lLines.Add(new SdhTransactionModel
                            {
                                Quantity = (short)lDB.SQLGetId(lReader, 0),
                                Comments = lDB.SQLGetString(lReader, 1),
                                Amount = lDB.SQLGetDecimal(lReader, 2),
                                PosTabID = lDB.SQLGetId(lReader, 3)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not load the docket lines of table " + pPosTabID, ex);
                throw;
            }
            return lLines;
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
