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
    /// Reads and writes transaction lines (table SdTransactions). A line is live while its
    /// Cancel_TransactionID is NULL. Cancelling a line writes a cancelling line (the line's
    /// amounts and quantity negated) and the two point at each other through Cancel_TransactionID.
    /// </summary>
    public static partial class SdhTransaction
    {
        /// <summary>Which ID column UpdateID sets.</summary>
        public enum UpdateType
        {
            PaymentTypeID
        }

        /// <summary>A revenue centre (SdlPOSRevenueCentres).</summary>
        public struct PosRevenueStruct
        {
            public int PosRevenueID { get; set; }
            public string Name { get; set; }
            public bool IsActive { get; set; }
            public bool Accomodation { get; set; }
            public bool Conference { get; set; }
            public bool POS { get; set; }
        }

        /// <summary>A column of a line with the type and value it is written with.</summary>
        private class ColumnValue
        {
            public string Column { get; set; }
            public DbType Type { get; set; }
            public object Value { get; set; }
        }

        /// <summary>Columns written only when a line is inserted; an edit leaves them as they are.</summary>
        private static readonly string[] mInsertOnlyColumns = { "Cancel_TransactionID", "DateCreated", "InvoiceID", "MonthEndID", "SalesReconID", "Pastel_ExportID", "ExportDate" };

        /// <summary>Loads one line; null when it does not exist.</summary>
        public static SdhTransactionModel Load(int pTransactionID)
        {
            return Load(pTransactionID, null, null);
        }

        /// <summary>Loads one line through the given handler and transaction (null for a new connection).</summary>
        public static SdhTransactionModel Load(int pTransactionID, IDatabase pDB, DbTransaction pDBTran)
        {
            return load(" WHERE TransactionID=@TransactionID", pDB, pDBTran, ("@TransactionID", pTransactionID)).FirstOrDefault();
        }

        /// <summary>SELECT ... FROM SdTransactions followed by pSqlTail (a WHERE clause, may start with WITH (NOLOCK) and end in ORDER BY), with its parameters bound.</summary>
        public static List<SdhTransactionModel> LoadTransactions(string pSqlTail, IDatabase pDB = null, params (string Name, object Value)[] pParams)
        {
            return load(pSqlTail, pDB, null, pParams);
        }

        /// <summary>The live lines of a tab, oldest first.</summary>
        public static List<SdhTransactionModel> LoadPosTableTransactions(int pPosTabID)
        {
            return load(" WHERE PosTabID=@PosTabID AND Cancel_TransactionID IS NULL ORDER BY TransactionID", null, null, ("@PosTabID", pPosTabID));
        }

        /// <summary>The lines with the given IDs.</summary>
        public static List<SdhTransactionModel> GetTransactions(List<int> pTranIDs)
        {
            if (pTranIDs == null || pTranIDs.Count == 0)
            {
                return new List<SdhTransactionModel>();
            }
            var lParams = pTranIDs.Select((id, i) => ("@T" + i, (object)id)).ToArray();
            return load(" WHERE TransactionID IN (" + string.Join(",", lParams.Select(p => p.Item1)) + ") ORDER BY TransactionID", null, null, lParams);
        }

        /// <summary>
        /// Saves changes to a line; the result's Saved tells whether it did. pLog names the change
        /// for the caller, which logs it. A levy-inclusive amount that is set is worked out again
        /// from the amount and the line's levy lines.
        /// </summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    pTran.DateChanged = Methods.GetCurrentDate();
                    if (pTran.AmountInclLevies != 0)
                    {
                        pTran.AmountInclLevies = pTran.Amount + SdlCache.LoadList("SELECT SUM(Amount) FROM SdTransactions WHERE LevySource_TransactionID=@TransactionID AND Cancel_TransactionID IS NULL",
                            lDB, null, (db, r) => db.SQLGetDecimal(r, 0), ("@TransactionID", pTran.TransactionID)).FirstOrDefault();
                    }
                    var lColumns = columnValues(pTran).Where(c => !mInsertOnlyColumns.Contains(c.Column)).ToList();
                    lDB.CreateCommand("UPDATE SdTransactions SET " + string.Join(", ", lColumns.Select(c => c.Column + "=@" + c.Column)) + " WHERE TransactionID=@TransactionID");
                    addParameters(lDB, lColumns);
                    lDB.AddParameter("@TransactionID", DbType.Int32, pTran.TransactionID, ParameterDirection.Input);
                    pTran.Saved = lDB.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not edit transaction " + pTran.TransactionID + pLog, ex);
                pTran.Saved = false;
            }
            return pTran;
        }

        /// <summary>EditTransaction(pTran, pLog, pUserID); the extra arguments are ignored.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag)
        {
            return EditTransaction(pTran, pLog, pUserID);
        }

        /// <summary>EditTransaction(pTran, pLog, pUserID); the extra arguments are ignored.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, int pSupervisorUserID)
        {
            return EditTransaction(pTran, pLog, pUserID);
        }

        /// <summary>EditTransaction(pTran, pLog, pUserID); the extra arguments are ignored.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, bool pFlag3)
        {
            return EditTransaction(pTran, pLog, pUserID);
        }

        /// <summary>
        /// Cancels a live line: writes its cancelling line, with pReason as its comment, and links
        /// the two. False when the line is missing or already cancelled.
        /// </summary>
        public static bool CancelTransaction(SdhTransactionModel pTran, string pReason, int pUserID)
        {
            return CancelTransaction(pTran, pReason, pUserID, -1);
        }

        /// <summary>As above; a supervisor, when given, is recorded as the one cancelling (the cancelling line's user).</summary>
        public static bool CancelTransaction(SdhTransactionModel pTran, string pReason, int pUserID, int pSupervisorUserID)
        {
            if (pTran == null || pTran.TransactionID <= 0)
            {
                return false;
            }
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    if (cancel(lDB, lDBTran, pTran, pReason, pSupervisorUserID > 0 ? pSupervisorUserID : pUserID) <= 0)
                    {
                        return false;
                    }
                    lDBTran.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not cancel transaction " + pTran.TransactionID, ex);
                return false;
            }
        }

        /// <summary>Cancels the live expense lines linked to a line through ModifierExpenseTranID; returns the lines cancelled.</summary>
        public static List<SdhTransactionModel> CancelModifierExpenseTransaction(int pModifierTranID, string pReason, int pUserID)
        {
            var lTrans = load(" WHERE ModifierExpenseTranID=@ID AND Cancel_TransactionID IS NULL ORDER BY TransactionID", null, null, ("@ID", pModifierTranID));
            return lTrans.Where(t => CancelTransaction(t, pReason, pUserID)).ToList();
        }

        /// <summary>
        /// Inserts a new line; the result's Saved tells whether it did. Positive IDs given set the
        /// line's account, reservation, product and payment type. An unset unit price becomes the
        /// amount per unit, and an unset levy-inclusive amount the amount.
        /// </summary>
        public static SdhTransactionModel SaveNew(SdhTransactionModel pTran, int pAccountID, int pResID, int pProductID, int pPaymentTypeID, bool pIsCashSale, int pUserID)
        {
            try
            {
                if (pAccountID > 0) pTran.AccountID = pAccountID;
                if (pResID > 0) pTran.ReservationID = pResID;
                if (pProductID > 0) pTran.ProductID = pProductID;
                if (pPaymentTypeID > 0) pTran.PaymentTypeID = pPaymentTypeID;
                pTran.IsCashSale = pIsCashSale;
                pTran.UserID = pUserID;
                if (pTran.UnitPrice == 0 && pTran.Quantity != 0)
                {
                    pTran.UnitPrice = pTran.Amount / pTran.Quantity;
                }
                if (pTran.AmountInclLevies == 0)
                {
                    pTran.AmountInclLevies = pTran.Amount;
                }
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    insert(lDB, lDBTran, pTran);
                    lDBTran.Commit();
                }
                pTran.Saved = true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save a new transaction", ex);
                pTran.Saved = false;
            }
            return pTran;
        }

        /// <summary>Inserts a new refund line, as SaveNew does.</summary>
        public static SdhTransactionModel SaveNewRefund(SdhTransactionModel pTran, int pAccountID, int pResID, int pProductID, int pPaymentTypeID, bool pIsCashSale, int pUserID)
        {
            return SaveNew(pTran, pAccountID, pResID, pProductID, pPaymentTypeID, pIsCashSale, pUserID);
        }

        /// <summary>Marks the live lines of a tab as printed; with pNonProductOnly only the lines without a product (payments, discounts, gratuities).</summary>
        public static void UpdatePOSPrinted(int pPosTabID, bool pNonProductOnly = false)
        {
            execute("UPDATE SdTransactions SET IsPOSPrinted=@Value WHERE PosTabID=@ID AND Cancel_TransactionID IS NULL" + (pNonProductOnly ? " AND ProductID IS NULL" : ""), pPosTabID, DbType.Boolean, true);
        }

        /// <summary>Sets one ID column of a line; pOriginalReservationID is not used.</summary>
        public static bool UpdateID(UpdateType pWhat, int pTranID, int pValue, int pOriginalReservationID)
        {
            return execute("UPDATE SdTransactions SET " + pWhat + "=@Value WHERE TransactionID=@ID", pTranID, DbType.Int32, Utils.SQLSetIdPar(pValue)) > 0;
        }

        /// <summary>True when the line is on an invoice that is not cancelled.</summary>
        public static bool IsInvoiced(int pTranID)
        {
            return Utils.CountRows("SxInvoiceTransaction", "WHERE TransactionID=@ID AND IsCancelled=" + DatabaseHandler.SQLBoolean(false), null, ("@ID", pTranID)) > 0;
        }

        /// <summary>The amount of the live refund lines (RefundID) against a line.</summary>
        public static decimal GetAmountRefunded(int pTranID)
        {
            return SdlCache.LoadList("SELECT SUM(Amount) FROM SdTransactions WHERE RefundID=@ID AND Cancel_TransactionID IS NULL",
                (db, r) => db.SQLGetDecimal(r, 0), ("@ID", pTranID)).FirstOrDefault();
        }

        /// <summary>The product of a line; -1 when it has none.</summary>
        public static int GetProductID(int pTranID)
        {
            return SdlCache.LoadList("SELECT ProductID FROM SdTransactions WHERE TransactionID=@ID", (db, r) => db.SQLGetId(r, 0), ("@ID", pTranID)).DefaultIfEmpty(-1).First();
        }

        /// <summary>The meal category of now: 1 breakfast (before 11:00), 2 lunch (before 17:00), 3 dinner.</summary>
        public static int GetMealCategoryEnum()
        {
            int lHour = Methods.GetCurrentDate().Hour;
            return lHour < 11 ? 1 : lHour < 17 ? 2 : 3;
        }

        /// <summary>
        /// Writes pTran's cancelling line and links the two, in pDBTran; returns the cancelling
        /// line's ID (also set as pTran.CancelTransactionID), or -1 when pTran is not live.
        /// </summary>
        private static int cancel(IDatabase pDB, DbTransaction pDBTran, SdhTransactionModel pTran, string pReason, int pUserID)
        {
            SdhTransactionModel lCancel = pTran.Clone();
            lCancel.CancelTransactionID = pTran.TransactionID;
            lCancel.Amount = -pTran.Amount;
            lCancel.Tax1 = -pTran.Tax1;
            lCancel.AmountInclLevies = -pTran.AmountInclLevies;
            lCancel.Quantity = (short)-pTran.Quantity;
            lCancel.Comments = pReason;
            lCancel.UserID = pUserID;
            lCancel.DateCreated = lCancel.DateChanged = Methods.GetCurrentDate();
            insert(pDB, pDBTran, lCancel);

            pDB.CreateCommand("UPDATE SdTransactions SET Cancel_TransactionID=@CancelID, DateChanged=@DateChanged WHERE TransactionID=@ID AND Cancel_TransactionID IS NULL", pDBTran);
            pDB.AddParameter("@CancelID", DbType.Int32, lCancel.TransactionID, ParameterDirection.Input);
            pDB.AddParameter("@DateChanged", DbType.DateTime, lCancel.DateChanged, ParameterDirection.Input);
            pDB.AddParameter("@ID", DbType.Int32, pTran.TransactionID, ParameterDirection.Input);
            if (pDB.ExecuteNonQuery() <= 0)
            {
                return -1;
            }
            pTran.CancelTransactionID = lCancel.TransactionID;
            return lCancel.TransactionID;
        }

        /// <summary>Inserts pTran in pDBTran and sets its new TransactionID (and DateCreated, when unset).</summary>
        private static void insert(IDatabase pDB, DbTransaction pDBTran, SdhTransactionModel pTran)
        {
            if (pTran.DateCreated == DateTime.MinValue) pTran.DateCreated = Methods.GetCurrentDate();
            if (pTran.DateEffective == DateTime.MinValue) pTran.DateEffective = pTran.DateCreated;
            var lColumns = columnValues(pTran);
            // A new line is neither prepaid, transferred nor posted, and no rate rule is applied to it yet.
            lColumns.Add(column("IsIncome", DbType.Boolean, pTran.TransactionType == TransactionTypes.Income));
            foreach (string lColumn in new[] { "IsPrePaid", "IsTransferred", "IsPostedToSocket", "PosRateRuleApplied" })
            {
                lColumns.Add(column(lColumn, DbType.Boolean, false));
            }
            pDB.CreateCommand("INSERT INTO SdTransactions (" + string.Join(", ", lColumns.Select(c => c.Column)) + ") VALUES (" +
                              string.Join(", ", lColumns.Select(c => "@" + c.Column)) + ")", pDBTran);
            addParameters(pDB, lColumns);
            pDB.ExecuteNonQuery();
            pTran.TransactionID = SdlCache.LoadList("SELECT MAX(TransactionID) FROM SdTransactions", pDB, pDBTran, (db, r) => db.SQLGetId(r, 0)).First();
        }

        /// <summary>Binds each column's value as the parameter @Column.</summary>
        private static void addParameters(IDatabase pDB, List<ColumnValue> pColumns)
        {
            foreach (ColumnValue lColumn in pColumns)
            {
                pDB.AddParameter("@" + lColumn.Column, lColumn.Type, lColumn.Value, ParameterDirection.Input);
            }
        }

        /// <summary>Runs an UPDATE with @ID and @Value; returns the rows changed.</summary>
        private static int execute(string pSql, int pID, DbType pType, object pValue)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pSql);
                    lDB.AddParameter("@ID", DbType.Int32, pID, ParameterDirection.Input);
                    lDB.AddParameter("@Value", pType, pValue, ParameterDirection.Input);
                    return lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not run: " + pSql, ex);
                throw;
            }
        }

        /// <summary>The lines SELECT ... FROM SdTransactions + pSqlTail gives, on pDB in pDBTran when given.</summary>
        private static List<SdhTransactionModel> load(string pSqlTail, IDatabase pDB, DbTransaction pDBTran, params (string Name, object Value)[] pParams)
        {
            return SdlCache.LoadList("SELECT TransactionID, " + string.Join(", ", columnValues(new SdhTransactionModel()).Select(c => c.Column)) + " FROM SdTransactions " + pSqlTail,
                pDB, pDBTran, readTransaction, pParams);
        }

        /// <summary>
        /// The columns of a line (all but TransactionID) with their values: IDs of 0 or less and
        /// unset dates as NULL. Their order is the order load selects them in, after TransactionID.
        /// </summary>
        private static List<ColumnValue> columnValues(SdhTransactionModel pTran)
        {
            return new List<ColumnValue>
            {
                column("TransactionType", DbType.Int32, (int)pTran.TransactionType), idColumn("PosTabID", pTran.PosTabID),
                idColumn("StandalonePosTabID", pTran.StandalonePosTabID), idColumn("UserID", pTran.UserID), idColumn("ChargedByUserID", pTran.ChargedByUserID),
                idColumn("AccountID", pTran.AccountID), idColumn("ReservationID", pTran.ReservationID), idColumn("ContactID", pTran.ContactID),
                idColumn("Room_ProductID", pTran.Room_ProductID), idColumn("Conf_ReservationID", pTran.ConfResID),
                idColumn("OriginalReservationID", pTran.OriginalReservationID), idColumn("ProductID", pTran.ProductID), idColumn("CategoryID", pTran.CategoryID),
                idColumn("SubCategoryID", pTran.SubCategoryID), idColumn("PackageID", pTran.PackageID), idColumn("RateNameID", pTran.RateNameID),
                idColumn("Cancel_TransactionID", pTran.CancelTransactionID), idColumn("Modifier_TransactionID", pTran.Modifier_TransactionID),
                idColumn("ModifierExpenseTranID", pTran.ModifierExpenseTranID), idColumn("ModifierRuleID", pTran.ModifierRuleID),
                idColumn("LevySource_TransactionID", pTran.LevySource_TransactionID), idColumn("RecipeCredit_TransactionID", pTran.RecipeCredit_TransactionID),
                idColumn("LevyID", pTran.LevyID), idColumn("POSRateRuleID", pTran.POSRateRuleID), idColumn("POSRateRuleLinkID", pTran.POSRateRuleLinkID),
                idColumn("POSRateRuleTransactionID", pTran.POSRateRuleTransactionID), idColumn("PaymentTypeID", pTran.PaymentTypeID),
                idColumn("PaymentDeviceID", pTran.PaymentDeviceID), idColumn("ExpenseTypeID", pTran.ExpenseTypeID), idColumn("InvoiceID", pTran.InvoiceID),
                idColumn("MonthEndID", pTran.MonthEndID), idColumn("SalesReconID", pTran.SalesReconID), idColumn("Pastel_ExportID", pTran.Pastel_ExportID),
                idColumn("POSRevenueID", pTran.POSRevenueID), idColumn("SalesDepartmentID", pTran.SalesDepartmentID),
                idColumn("StorageAreaID", pTran.StorageAreaID), idColumn("Tax1ID", pTran.Tax1ID), idColumn("Tip_AccountID", pTran.Tip_AccountID),
                idColumn("Tip_UserID", pTran.Tip_UserID), idColumn("RefundID", pTran.RefundID), idColumn("MealCategoryTimeID", pTran.MealCategoryTimeID),
                column("Quantity", DbType.Int16, pTran.Quantity), column("ReturnedType", DbType.Byte, (byte)pTran.ReturnedType),
                column("Tax1Perc", DbType.Double, pTran.Tax1Perc), column("UnitPrice", DbType.Currency, pTran.UnitPrice),
                column("Amount", DbType.Currency, pTran.Amount), column("Tax1", DbType.Currency, pTran.Tax1),
                column("AmountInclLevies", DbType.Currency, pTran.AmountInclLevies), column("ForexAmount", DbType.Currency, pTran.ForexAmount),
                column("ForexExchangeRate", DbType.Decimal, pTran.ForexExchangeRate), column("CostPrice", DbType.Currency, pTran.CostPrice),
                column("CashChangeAmount", DbType.Currency, pTran.CashChangeAmount), column("PromotionalValue", DbType.Currency, pTran.PromotionalValue),
                dateColumn("DateCreated", pTran.DateCreated), dateColumn("PosSyncedDate", pTran.PosSyncedDate), dateColumn("BankDate", pTran.BankDate),
                dateColumn("DateEffective", pTran.DateEffective), dateColumn("DateChanged", pTran.DateChanged),
                dateColumn("CRS_DateCreated", pTran.CRS_DateCreated), dateColumn("ReturnedDate", pTran.ReturnedDate), dateColumn("ExportDate", pTran.ExportDate),
                column("Comments", DbType.String, pTran.Comments), column("POSComment", DbType.String, pTran.POSComment),
                column("PayoutReason", DbType.String, pTran.PayoutReason), column("ReturnedReason", DbType.String, pTran.ReturnedReason),
                column("RecipeExclusions", DbType.String, pTran.RecipeExclusions == null ? null : string.Join(",", pTran.RecipeExclusions)),
                column("POSReceipt", DbType.String, pTran.POSReceipt), column("CreditCardReference", DbType.String, pTran.CreditCardReference),
                column("Barcode", DbType.String, pTran.Barcode), column("POSTerminalID", DbType.String, pTran.POSTerminalID),
                column("TerminalID", DbType.String, pTran.TerminalID), column("TaxLabel", DbType.String, pTran.TaxLabel),
                column("IsPOSPrinted", DbType.Boolean, pTran.IsPOSPrinted), column("HasBeenPlated", DbType.Boolean, pTran.HasBeenPlated),
                column("IsPOSDouble", DbType.Boolean, pTran.IsPOSDouble), column("IsCashSale", DbType.Boolean, pTran.IsCashSale),
                column("IsExpense", DbType.Boolean, pTran.IsExpense), column("IsLongStay", DbType.Boolean, pTran.IsLongStay),
                column("ConsumedIndicator", DbType.Boolean, pTran.ConsumedIndicator), column("StockUpdated", DbType.Boolean, pTran.StockUpdated),
                column("StockExcluded", DbType.Boolean, pTran.StockExcluded), column("IsStockProcessed", DbType.Boolean, pTran.IsStockProcessed)
            };
        }

        /// <summary>A column with the type and value it is written with.</summary>
        private static ColumnValue column(string pColumn, DbType pType, object pValue)
        {
            return new ColumnValue { Column = pColumn, Type = pType, Value = pValue };
        }

        /// <summary>An ID column; an ID of 0 or less is written as NULL.</summary>
        private static ColumnValue idColumn(string pColumn, int pID)
        {
            return column(pColumn, DbType.Int32, Utils.SQLSetIdPar(pID));
        }

        /// <summary>A date column; an unset date is written as NULL.</summary>
        private static ColumnValue dateColumn(string pColumn, DateTime pDate)
        {
            return column(pColumn, DbType.DateTime, Utils.SQLSetDatePar(pDate));
        }

        /// <summary>A line from the columns load selects, in their order (NULL IDs as -1, NULL texts as "").</summary>
        private static SdhTransactionModel readTransaction(IDatabase pDB, DbDataReader pReader)
        {
            return new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, (TransactionTypes)(int)pDB.SQLGetDecimal(pReader, 1))
            {
                TransactionID = pDB.SQLGetId(pReader, 0), PosTabID = pDB.SQLGetId(pReader, 2), StandalonePosTabID = pDB.SQLGetId(pReader, 3), UserID = pDB.SQLGetId(pReader, 4),
                ChargedByUserID = pDB.SQLGetId(pReader, 5), AccountID = pDB.SQLGetId(pReader, 6), ReservationID = pDB.SQLGetId(pReader, 7), ContactID = pDB.SQLGetId(pReader, 8),
                Room_ProductID = pDB.SQLGetId(pReader, 9), ConfResID = pDB.SQLGetId(pReader, 10), OriginalReservationID = pDB.SQLGetId(pReader, 11),
                ProductID = pDB.SQLGetId(pReader, 12), CategoryID = pDB.SQLGetId(pReader, 13), SubCategoryID = pDB.SQLGetId(pReader, 14), PackageID = pDB.SQLGetId(pReader, 15),
                RateNameID = pDB.SQLGetId(pReader, 16), CancelTransactionID = pDB.SQLGetId(pReader, 17), Modifier_TransactionID = pDB.SQLGetId(pReader, 18),
                ModifierExpenseTranID = pDB.SQLGetId(pReader, 19), ModifierRuleID = pDB.SQLGetId(pReader, 20),
                LevySource_TransactionID = pDB.SQLGetId(pReader, 21), RecipeCredit_TransactionID = pDB.SQLGetId(pReader, 22),
                LevyID = pDB.SQLGetId(pReader, 23), POSRateRuleID = pDB.SQLGetId(pReader, 24), POSRateRuleLinkID = pDB.SQLGetId(pReader, 25),
                POSRateRuleTransactionID = pDB.SQLGetId(pReader, 26), PaymentTypeID = pDB.SQLGetId(pReader, 27), PaymentDeviceID = pDB.SQLGetId(pReader, 28),
                ExpenseTypeID = pDB.SQLGetId(pReader, 29), InvoiceID = pDB.SQLGetId(pReader, 30), MonthEndID = pDB.SQLGetId(pReader, 31), SalesReconID = pDB.SQLGetId(pReader, 32),
                Pastel_ExportID = pDB.SQLGetId(pReader, 33), POSRevenueID = pDB.SQLGetId(pReader, 34), SalesDepartmentID = pDB.SQLGetId(pReader, 35),
                StorageAreaID = pDB.SQLGetId(pReader, 36), Tax1ID = pDB.SQLGetId(pReader, 37), Tip_AccountID = pDB.SQLGetId(pReader, 38), Tip_UserID = pDB.SQLGetId(pReader, 39),
                RefundID = pDB.SQLGetId(pReader, 40), MealCategoryTimeID = pDB.SQLGetId(pReader, 41), Quantity = (short)pDB.SQLGetDecimal(pReader, 42),
                ReturnedType = (ReturnedTypes)(byte)pDB.SQLGetDecimal(pReader, 43), Tax1Perc = (double)pDB.SQLGetDecimal(pReader, 44),
                UnitPrice = pDB.SQLGetDecimal(pReader, 45), Amount = pDB.SQLGetDecimal(pReader, 46), Tax1 = pDB.SQLGetDecimal(pReader, 47), AmountInclLevies = pDB.SQLGetDecimal(pReader, 48),
                ForexAmount = pDB.SQLGetDecimal(pReader, 49), ForexExchangeRate = pDB.SQLGetDecimal(pReader, 50), CostPrice = pDB.SQLGetDecimal(pReader, 51),
                CashChangeAmount = pDB.SQLGetDecimal(pReader, 52), PromotionalValue = pDB.SQLGetDecimal(pReader, 53),
                DateCreated = pDB.SQLGetDateTime(pReader, 54), PosSyncedDate = pDB.SQLGetDateTime(pReader, 55), BankDate = pDB.SQLGetDateTime(pReader, 56), DateEffective = pDB.SQLGetDateTime(pReader, 57),
                DateChanged = pDB.SQLGetDateTime(pReader, 58), CRS_DateCreated = pDB.SQLGetDateTime(pReader, 59), ReturnedDate = pDB.SQLGetDateTime(pReader, 60), ExportDate = pDB.SQLGetDateTime(pReader, 61),
                Comments = pDB.SQLGetString(pReader, 62), POSComment = pDB.SQLGetString(pReader, 63), PayoutReason = pDB.SQLGetString(pReader, 64), ReturnedReason = pDB.SQLGetString(pReader, 65),
                RecipeExclusions = SdlCache.ToIDList(pDB.SQLGetString(pReader, 66)), POSReceipt = pDB.SQLGetString(pReader, 67), CreditCardReference = pDB.SQLGetString(pReader, 68),
                Barcode = pDB.SQLGetString(pReader, 69), POSTerminalID = pDB.SQLGetString(pReader, 70), TerminalID = pDB.SQLGetString(pReader, 71), TaxLabel = pDB.SQLGetString(pReader, 72),
                IsPOSPrinted = pDB.SQLGetBoolean(pReader, 73), HasBeenPlated = pDB.SQLGetBoolean(pReader, 74), IsPOSDouble = pDB.SQLGetBoolean(pReader, 75), IsCashSale = pDB.SQLGetBoolean(pReader, 76),
                IsExpense = pDB.SQLGetBoolean(pReader, 77), IsLongStay = pDB.SQLGetBoolean(pReader, 78), ConsumedIndicator = pDB.SQLGetBoolean(pReader, 79), StockUpdated = pDB.SQLGetBoolean(pReader, 80),
                StockExcluded = pDB.SQLGetBoolean(pReader, 81), IsStockProcessed = pDB.SQLGetBoolean(pReader, 82)
            };
        }
    }
}
