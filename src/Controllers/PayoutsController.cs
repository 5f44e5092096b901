/*
 * Reads, creates and reverses POS payouts, which are SdTransactions rows with payment type 20.
 * GetPayouts selects type-20 transactions in a date window that are not cancelled and not yet tied
 * to an invoice, cash-up, month end, sales reconciliation, day end or export. It builds one
 * POSPayoutModel per row by column position. SavePayout writes a new Payout transaction with the
 * same payment type 20 and returns its TransactionID, or -1. ReversePayouts cancels each listed
 * transaction through SdhTransaction.CancelTransaction and records an activity entry for each.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Infrastructure.Common.Utilities;

namespace StandalonePOS.Controllers
{
    public class PayoutsController
    {
        /// <summary>
        /// Gets all the POS payouts for the current venue for the selected date range.
        /// </summary>
        /// <param name="pStartDate">Start date.</param>
        /// <param name="pEndDate">End date.</param>
        /// <returns>A list of POSPayoutModel containing all the payouts made from POS.</returns>
        public static List<POSPayoutModel> GetPayouts(DateTime pStartDate, DateTime pEndDate)
        {
            //Get all the POS Payouts for the venue
            var payoutsList = new List<POSPayoutModel>();

            // Any database or read error is logged against the active venue and rethrown, wrapped,
            // so an empty list means no rows matched.
            try
            {
                //create the sql SELECT statement
                String sqlSELECT = " SELECT TransactionID" +
                ",UserID" +
                ",(SELECT U.Username FROM SdUsers U WHERE U.UserID=SdTransactions.UserID)" +
                ",DateCreated" +
                ",Amount" +
                ",PayoutReason" +
                ",(SELECT TOP 1 Name FROM SdPosTabs WHERE PosTabID=SdTransactions.PosTabID) " +
                ",(SELECT TOP 1 Closed FROM SdPosTabs WHERE PosTabID=SdTransactions.PosTabID) " +
                " FROM SdTransactions " +
                " WHERE (PaymentTypeID=20) AND Cancel_TransactionID IS NULL AND InvoiceID IS NULL AND CashUpNumber IS NULL AND MonthEndID IS NULL AND SalesReconID IS NULL AND InDayEnd IS NULL" +
                " AND Pastel_ExportID IS NULL AND (DateCreated >= @StartDate AND DateCreated < @EndDate)";

                //open a new Db Connection
                using (IDatabase oIDB = DatabaseHandler.GetDatabaseHandler())
                {
                    oIDB.CreateCommand(sqlSELECT);
                    // Both bounds are cut to midnight; the end date's whole day is included.
                    oIDB.AddParameter("@StartDate", DbType.DateTime, pStartDate.Date, ParameterDirection.Input);
                    // Adding a day to the end date and using the strict < in the WHERE clause
                    // makes the window half-open. Equal start and end dates select exactly that
                    // one day, and an end before the start selects nothing.
                    oIDB.AddParameter("@EndDate", DbType.DateTime, pEndDate.Date.AddDays(1), ParameterDirection.Input);
                    oIDB.SetCommandTimeout(0);
                    using (DbDataReader vDataReader = oIDB.ExecuteReader())
                    {
                        while (vDataReader.Read())
                        {
                            // The counter restarts at 0 for every row. Each prefix ++ advances it
                            // before the read, so the indexes run 0 to 7 in SELECT column order.
                            // Adding or moving a column in the SELECT means keeping these reads in
                            // step.
                            int vCounter = 0;
                            POSPayoutModel vPayout = new POSPayoutModel();
                            vPayout.TransactionID = oIDB.SQLGetId(vDataReader, vCounter);
                            vPayout.UserID = oIDB.SQLGetId(vDataReader, ++vCounter);
                            vPayout.UserName = oIDB.SQLGetString(vDataReader, ++vCounter);
                            vPayout.DateCreated = oIDB.SQLGetDateTime(vDataReader, ++vCounter);
                            vPayout.Amount = oIDB.SQLGetDecimal(vDataReader, ++vCounter);
                            vPayout.PayoutReason = oIDB.SQLGetString(vDataReader, ++vCounter);
                            // TableName and Closed come from the TOP 1 subqueries on SdPosTabs for
                            // the transaction's PosTabID.
                            vPayout.TableName = oIDB.SQLGetString(vDataReader, ++vCounter);
                            vPayout.Closed = oIDB.SQLGetBoolean(vDataReader, ++vCounter);

                            payoutsList.Add(vPayout);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not load POS payouts: ", ex);
                throw new Exception("Could not load POS payouts", ex);
            }
            return payoutsList;
        }

        /// <summary>
        /// Saves the entered data as a payout transaction.
        /// </summary>
        /// <param name="pData">Data.</param>
        /// <returns>The created Payout Transaction reference.</returns>
        public static int SavePayout(CreatePayoutModel pData)
        {
            // Stays -1 when the amount is zero or negative, when the reason is null or empty, or
            // when the save does not set Saved.
            int retValue = -1;
            if (pData.Amount > 0 && !string.IsNullOrEmpty(pData.Reason))
            {
                // PaymentTypeID 20 here matches the filter in GetPayouts, so saved payouts appear
                // in that list until they are cancelled or processed.
                var vNewPayout = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.TransactionTypes.Payout);
                vNewPayout.PaymentTypeID = 20;
                vNewPayout.Comments = SdlPaymentType.GetPaymentTypeDescription(20);
                vNewPayout.PayoutReason = pData.Reason.Trim();
                vNewPayout.POSTerminalID = pData.TerminalNo;
                vNewPayout.DateEffective = Methods.GetCurrentDate();
                vNewPayout.IsPOSPrinted = true;
                vNewPayout.Amount = Math.Abs(pData.Amount);
                // PosTabID is set only for positive values. Otherwise it keeps whatever the
                // constructor assigned.
                if (pData.PosTabID > 0)
                {
                    vNewPayout.PosTabID = pData.PosTabID;
                }
                vNewPayout.CreditCardReference = string.Empty;
                // SaveNew returns the transaction that replaces vNewPayout. Its Saved flag and
                // TransactionID are read next.
                vNewPayout = SdhTransaction.SaveNew(vNewPayout, -1, -1, -1, vNewPayout.PaymentTypeID, true, pData.ActiveUserID);
                if (vNewPayout.Saved)
                {
                    retValue = vNewPayout.TransactionID;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reverses the chosen POS Payouts. 
        /// </summary>
        /// <param name="pTransactionsIDs">List of transaction Ids.</param>
        /// <param name="pActiveUserID">Active User Id.</param>
        /// <returns>True or False depending on the successful execution of the method.</returns>
        public static bool ReversePayouts(List<int> pTransactionsIDs, int pActiveUserID)
        {
            // Set to true only after the whole list is processed. Any exception is rethrown, so
            // the method either returns true or throws.
            bool retval = false;
            try
            {
                // IDs of zero or less are skipped silently. Each ID is handled in its own calls,
                // so a failure partway leaves the earlier IDs already cancelled and logged.
                foreach(var pTransactionsID in pTransactionsIDs)
                {
                    //Reverse Transaction
                    if (pTransactionsID > 0)
                    {
                        var vTransaction = SdhTransaction.Load(pTransactionsID);
                        SdhTransaction.CancelTransaction(vTransaction, "User Reversed Payout from POS", pActiveUserID, -1);

                        // The activity entry is written after the cancellation and refers to the
                        // loaded transaction's ID.
                        SdlActivityLog.AddActivity("User Reversed Payout Payment in POS", ActivityCategory.Payments, vTransaction.TransactionID, pActiveUserID);
                    }
                }
                retval = true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not reverse POS payouts: ", ex);
                throw new Exception("Could not reverse POS payouts", ex);
            }
            return retval;
        }
    }
}
