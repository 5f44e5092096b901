/*
 * Builds and saves an invoice from the transactions on a POS tab. CreateInvoice takes an already
 * loaded tab and selects its open, non-prepaid transactions that are not on a live invoice link.
 * It takes the account from the first transaction that has one. CreateDebtorInvoice loads the tab
 * by ID and uses the account it is given. It names the opening terminal through getPosTerminalName
 * and attaches transaction IDs from getTranIDs through SdhInvoice.AddTransactions. Both save
 * through SdhInvoice.SaveInvoice and return the new InvoiceID, or -1 when it reports an error.
 * Exceptions are logged and rethrown, wrapped.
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
    public class InvoicesController
    {
        /// <summary>
        /// Returns the saved InvoiceID. Returns -1 when SaveInvoice reports an error; exceptions
        /// are thrown instead.
        /// </summary>
        public static int CreateInvoice(SdhPosTabModel pPosTab, int pActiveUserID)
        {
            try
            {
                SdhInvoiceModel vInvoice = new SdhInvoiceModel(SdlCache.ActiveVenue.VenueID);
                // Example: a tab named "T5" with 4 covers gives "Sale : Table : T5   Covers : 4",
                // with three spaces before "Covers".
                vInvoice.Comments = "Sale : Table : " + pPosTab.Name + "   Covers : " + pPosTab.Covers.ToString();
                vInvoice.BuyerAddress = pPosTab.BuyerAddress;
                vInvoice.BuyerLPONumber = pPosTab.BuyerLPONumber;
                vInvoice.BuyerRegName = pPosTab.BuyerRegName;
                vInvoice.BuyerTaxAccName = pPosTab.BuyerTaxAccName;
                vInvoice.BuyerTPIN = pPosTab.BuyerTPIN;

                List<SdhTransactionModel> LoadTransactions = new List<SdhTransactionModel>();
                // The WITH (NOLOCK) hint reads SdTransactions without taking shared locks. Rows
                // are kept only when they are not cancelled, not prepaid and belong to this tab. A
                // transaction is also left out when it already appears in SxInvoiceTransaction
                // with IsCancelled false. A transaction whose only links are cancelled can
                // therefore be invoiced again.
                LoadTransactions = SdhTransaction.LoadTransactions(" WITH (NOLOCK) WHERE Cancel_TransactionID IS NULL AND SdTransactions.PosTabID=" + pPosTab.PosTabID.ToString() + " AND IsPrePaid = " 
                                                                   + DatabaseHandler.SQLBoolean(false) + " AND TransactionID NOT IN (SELECT X.TransactionID FROM SxInvoiceTransaction X WHERE X.IsCancelled=" + DatabaseHandler.SQLBoolean(false) + ")");
                // When no transactions match, the invoice is still saved, with no transactions and
                // no AccountID set here.
                if (LoadTransactions != null && LoadTransactions.Count > 0)
                {
                    // The first transaction with a positive account decides the invoice account.
                    // Example: account IDs 0, 17 and 23 in load order give AccountID 17, and the
                    // other accounts are ignored.
                    SdhTransactionModel vFoundAccTransaction = LoadTransactions.FirstOrDefault(T => T.TransactionID > 0 && T.AccountID > 0);
                    if (vFoundAccTransaction != null && vFoundAccTransaction.AccountID > 0)
                    {
                        vInvoice.AccountID = vFoundAccTransaction.AccountID;
                    }
                    vInvoice.Transactions = LoadTransactions;
                }

                string vError;
                // SaveInvoice returns the invoice and reports failure through vError. A null or
                // empty error counts as success.
                vInvoice = SdhInvoice.SaveInvoice(vInvoice, pActiveUserID, out vError);

                if (string.IsNullOrEmpty(vError))
                {
                    return vInvoice.InvoiceID;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not create POS invoice: ", ex);
                throw new Exception("Could not create POS invoice", ex);
            }
            // Reached only when SaveInvoice returned a non-empty error.
            return -1;
        }

        /// <summary>
        /// Unlike CreateInvoice, the account comes from pAccountID and is not read from the
        /// transactions.
        /// </summary>
        public static int CreateDebtorInvoice(int pPosTabID, int pActiveUserID, int pAccountID)
        {
            try
            {
                SdhPosTabModel vPosTab = new SdhPosTabModel();
                vPosTab = SdhPosTab.Load(pPosTabID);

                // An empty OpenTerminalID gives "", so the comment becomes "Sale : <tab name> - "
                // with nothing after the dash.
                string vPosTerminalName = getPosTerminalName(vPosTab.OpenTerminalID);
                SdhInvoiceModel vInvoice = new SdhInvoiceModel(SdlCache.ActiveVenue.VenueID);
                // Example: tab "Bar 2" opened on a terminal named "Till 1" gives "Sale : Bar 2 -
                // Till 1".
                vInvoice.Comments = "Sale : " + vPosTab.Name + " - " + vPosTerminalName;
                vInvoice.AccountID = pAccountID;
                vInvoice.BuyerAddress = vPosTab.BuyerAddress;
                vInvoice.BuyerLPONumber = vPosTab.BuyerLPONumber;
                vInvoice.BuyerRegName = vPosTab.BuyerRegName;
                vInvoice.BuyerTaxAccName = vPosTab.BuyerTaxAccName;
                vInvoice.BuyerTPIN = vPosTab.BuyerTPIN;

                List<int> vTranIDs = new List<int>();
                // Passing true drops prepaid transactions. Unlike the query in CreateInvoice, this
                // selection does not consult SxInvoiceTransaction.
                var tranTags = getTranIDs(vPosTab.PosTabID, true);
                foreach (var tTagItem in tranTags)
                {
                    // IDs of zero or less are skipped, so only positive transaction IDs reach the
                    // invoice.
                    if (tTagItem.TranID > 0)
                    {
                        vTranIDs.Add(tTagItem.TranID);
                    }
                }
                // AddTransactions is called only when at least one ID exists. The invoice is
                // passed by ref, so that call may replace the instance that is saved next.
                if (vTranIDs.Count > 0)
                {
                    SdhInvoice.AddTransactions(ref vInvoice, vTranIDs);
                }

                string vError;
                vInvoice = SdhInvoice.SaveInvoice(vInvoice, pActiveUserID, out vError);

                if (string.IsNullOrEmpty(vError))
                {
                    return vInvoice.InvoiceID;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not create POS Debtor invoice: ", ex);
                throw new Exception("Could not create POS Debtor invoice", ex);
            }
            return -1;
        }

        #region Private Methods
        /// <summary>
        /// Returns "" for a null or empty terminal number without opening a connection. If no row
        /// matches it also returns "". If several rows match, the last non-empty name read wins.
        /// </summary>
        private static string getPosTerminalName(string pPOSTerminalID)
        {
            if (string.IsNullOrEmpty(pPOSTerminalID))
            {
                return "";
            }

            string vPOSTerminalName = "";
            try
            {
                using (IDatabase vIDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    String vSQL = "SELECT TerminalName FROM SdPosTerminals WHERE TerminalNo=@TerminalNo";
                    vIDatabase.CreateCommand(vSQL);
                    // The terminal number is bound as a parameter rather than concatenated into
                    // the SQL.
                    vIDatabase.AddParameter("@TerminalNo", DbType.String, pPOSTerminalID, ParameterDirection.Input);
                    using (DbDataReader vDataReader = vIDatabase.ExecuteReader())
                        while (vDataReader.Read())
                        {
                            if (!string.IsNullOrEmpty(vIDatabase.SQLGetString(vDataReader, 0)))
                            {
                                vPOSTerminalName = vIDatabase.SQLGetString(vDataReader, 0);
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not get PosTerminal Name: ", ex);
                // A bare throw rethrows the original exception with its stack trace intact, unlike
                // the wrapping used elsewhere in this class.
                throw;
            }
            return vPOSTerminalName;
        }

        /// <summary>
        /// Holds one row read by getTranIDs. CreateDebtorInvoice reads only TranID from it.
        /// </summary>
        private struct tranTag
        {
            public int TranID;
            public int ResID;
            public int AccountID;
            public int AlreadyLinkResID;
        }

        /// <summary>
        /// pTag is a PosTabID. A value of zero or less returns an empty list without querying.
        /// </summary>
        private static List<tranTag> getTranIDs(int pTag, bool ExludePrePaid)
        {
            List<tranTag> tags = new List<tranTag>();
            try
            {
                if (pTag > 0)
                {
                    using (IDatabase vIDatabase = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        // Readers below use column positions: TransactionID, Room_ProductID,
                        // ReservationID, AccountID. ResID is filled from Room_ProductID and
                        // AlreadyLinkResID from ReservationID, so reordering these columns changes
                        // which field gets which value.
                        String vSQL = "SELECT TransactionID,Room_ProductID,ReservationID,AccountID FROM SdTransactions WHERE PosTabID=" + pTag.ToString() + " AND Cancel_TransactionID IS NULL";
                        if (ExludePrePaid)
                        {
                            // The prepaid condition is appended only when requested. Otherwise
                            // prepaid transactions are returned too.
                            vSQL +=  " AND IsPrePaid=" + DatabaseHandler.SQLBoolean(false); 
                        }
                        vIDatabase.CreateCommand(vSQL);
                        using (DbDataReader vDataReader = vIDatabase.ExecuteReader())
                            while (vDataReader.Read())
                            {
                                tranTag vTranTag = new tranTag();
                                vTranTag.TranID = vIDatabase.SQLGetId(vDataReader, 0);
                                vTranTag.ResID = vIDatabase.SQLGetId(vDataReader, 1);
                                vTranTag.AlreadyLinkResID = vIDatabase.SQLGetId(vDataReader, 2);
                                vTranTag.AccountID = vIDatabase.SQLGetId(vDataReader, 3);
                                tags.Add(vTranTag);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.GeneralError, "Could not load the transactions for POS invoice: ", ex);
                throw new Exception("Could not load the transactions for POS invoice", ex);
            }
            return tags;
        }
        #endregion
    }
}
