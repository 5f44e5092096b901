using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Invoices (SdInvoices, SxInvoiceTransaction). An invoice holds its lines through
    /// SxInvoiceTransaction; voiding it cancels the invoice and those links, which frees the lines.
    /// </summary>
    public static partial class SdhInvoice
    {
        /// <summary>Saves a new invoice with links to its Transactions; an empty pError means success.</summary>
        public static SdhInvoiceModel SaveInvoice(SdhInvoiceModel pInvoice, int pUserID, out string pError)
        {
            pError = "";
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    lDB.CreateCommand("INSERT INTO SdInvoices (AccountID, UserID, DateCreated, Comments, BuyerAddress, BuyerLPONumber, BuyerRegName, BuyerTaxAccName, BuyerTPIN, IsCancelled) " +
                                      "VALUES (@AccountID, @UserID, @DateCreated, @Comments, @BuyerAddress, @BuyerLPONumber, @BuyerRegName, @BuyerTaxAccName, @BuyerTPIN, @IsCancelled)", lDBTran);
                    lDB.AddParameter("@AccountID", DbType.Int32, Utils.SQLSetIdPar(pInvoice.AccountID), ParameterDirection.Input);
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                    lDB.AddParameter("@DateCreated", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    lDB.AddParameter("@Comments", DbType.String, pInvoice.Comments, ParameterDirection.Input);
                    lDB.AddParameter("@BuyerAddress", DbType.String, pInvoice.BuyerAddress, ParameterDirection.Input);
                    lDB.AddParameter("@BuyerLPONumber", DbType.String, pInvoice.BuyerLPONumber, ParameterDirection.Input);
                    lDB.AddParameter("@BuyerRegName", DbType.String, pInvoice.BuyerRegName, ParameterDirection.Input);
                    lDB.AddParameter("@BuyerTaxAccName", DbType.String, pInvoice.BuyerTaxAccName, ParameterDirection.Input);
                    lDB.AddParameter("@BuyerTPIN", DbType.String, pInvoice.BuyerTPIN, ParameterDirection.Input);
                    lDB.AddParameter("@IsCancelled", DbType.Boolean, false, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                    pInvoice.InvoiceID = SdlCache.LoadList("SELECT MAX(InvoiceID) FROM SdInvoices", lDB, lDBTran, (db, r) => db.SQLGetId(r, 0)).First();
                    foreach (SdhTransactionModel lTran in pInvoice.Transactions ?? new List<SdhTransactionModel>())
                    {
                        lDB.CreateCommand("INSERT INTO SxInvoiceTransaction (InvoiceID, TransactionID, IsCancelled) VALUES (@InvoiceID, @TransactionID, @IsCancelled)", lDBTran);
                        lDB.AddParameter("@InvoiceID", DbType.Int32, pInvoice.InvoiceID, ParameterDirection.Input);
                        lDB.AddParameter("@TransactionID", DbType.Int32, lTran.TransactionID, ParameterDirection.Input);
                        lDB.AddParameter("@IsCancelled", DbType.Boolean, false, ParameterDirection.Input);
                        lDB.ExecuteNonQuery();
                    }
                    lDBTran.Commit();
                    pInvoice.Saved = true;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save an invoice", ex);
                pError = ex.Message;
                pInvoice.Saved = false;
            }
            return pInvoice;
        }

        /// <summary>Adds lines to an invoice's Transactions.</summary>
        public static void AddTransactions(ref SdhInvoiceModel pInvoice, List<int> pTranIDs)
        {
            pInvoice.Transactions = (pInvoice.Transactions ?? new List<SdhTransactionModel>()).Concat(GetTransactionList(pTranIDs)).ToList();
        }

        /// <summary>The lines with these IDs.</summary>
        public static List<SdhTransactionModel> GetTransactionList(List<int> pTranIDs)
        {
            return SdhTransaction.GetTransactions(pTranIDs);
        }

        /// <summary>An invoice with the lines it holds; null when it does not exist.</summary>
        public static SdhInvoiceModel Load(int pInvoiceID)
        {
            SdhInvoiceModel lInvoice = SdlCache.LoadList("SELECT InvoiceID, AccountID, Comments, BuyerAddress, BuyerLPONumber, BuyerRegName, BuyerTaxAccName, BuyerTPIN " +
                "FROM SdInvoices WHERE InvoiceID=@ID", (db, r) => new SdhInvoiceModel(SdlCache.ActiveVenue.VenueID)
                {
                    InvoiceID = db.SQLGetId(r, 0),
                    AccountID = db.SQLGetId(r, 1),
                    Comments = db.SQLGetString(r, 2),
                    BuyerAddress = db.SQLGetString(r, 3),
                    BuyerLPONumber = db.SQLGetString(r, 4),
                    BuyerRegName = db.SQLGetString(r, 5),
                    BuyerTaxAccName = db.SQLGetString(r, 6),
                    BuyerTPIN = db.SQLGetString(r, 7),
                    Saved = true
                }, ("@ID", pInvoiceID)).FirstOrDefault();
            if (lInvoice != null)
            {
                lInvoice.TransIDs = SdlCache.LoadList("SELECT TransactionID FROM SxInvoiceTransaction WHERE InvoiceID=@ID AND IsCancelled=" + DatabaseHandler.SQLBoolean(false),
                    (db, r) => db.SQLGetId(r, 0), ("@ID", pInvoiceID));
                lInvoice.Transactions = GetTransactionList(lInvoice.TransIDs);
            }
            return lInvoice;
        }

        /// <summary>Voids an invoice: the invoice and its links to lines are marked cancelled. pReason is the caller's to log.</summary>
        public static void VoidInvoice(ref SdhInvoiceModel pInvoice, int pInvoiceID, string pReason, int pUserID, bool pFlag)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    foreach (string lTable in new[] { "SdInvoices", "SxInvoiceTransaction" })
                    {
                        lDB.CreateCommand("UPDATE " + lTable + " SET IsCancelled=@IsCancelled WHERE InvoiceID=@ID", lDBTran);
                        lDB.AddParameter("@IsCancelled", DbType.Boolean, true, ParameterDirection.Input);
                        lDB.AddParameter("@ID", DbType.Int32, pInvoiceID, ParameterDirection.Input);
                        lDB.ExecuteNonQuery();
                    }
                    lDBTran.Commit();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not void invoice " + pInvoiceID, ex);
                throw;
            }
        }
    }
}
