using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Reads and writes transaction lines (table SdTransactions). Not static, because the sync
    /// mapping profile names it as a type; every member is static. A line is live while its
    /// Cancel_TransactionID is NULL. Cancelling a line writes a cancelling line (the line's
    /// amounts and quantity negated) and the two point at each other through Cancel_TransactionID.
    /// </summary>
    public partial class SdhTransaction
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

        /// <summary>SELECT ... FROM SdTransactions followed by pSqlTail (a WHERE clause, may start with WITH (NOLOCK) and end in ORDER BY).</summary>
        public static List<SdhTransactionModel> LoadTransactions(string pSqlTail, IDatabase pDB = null)
        {
            return load(pSqlTail, pDB, null);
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
                        lDB.CreateCommand("SELECT SUM(Amount) FROM SdTransactions WHERE LevySource_TransactionID=@TransactionID AND Cancel_TransactionID IS NULL");
                        lDB.AddParameter("@TransactionID", DbType.Int32, pTran.TransactionID, ParameterDirection.Input);
                        using (DbDataReader lReader = lDB.ExecuteReader())
                        {
                            pTran.AmountInclLevies = pTran.Amount + (lReader.Read() ? lDB.SQLGetDecimal(lReader, 0) : 0);
                        }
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
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag) => EditTransaction(pTran, pLog, pUserID);

        /// <summary>EditTransaction(pTran, pLog, pUserID); the extra arguments are ignored.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, int pSupervisorUserID) => EditTransaction(pTran, pLog, pUserID);

        /// <summary>EditTransaction(pTran, pLog, pUserID); the extra arguments are ignored.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, bool pFlag3) => EditTransaction(pTran, pLog, pUserID);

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
            return execute("UPDATE SdTransactions SET " + pWhat + "=@Value WHERE TransactionID=@ID", pTranID, DbType.Int32, pValue > 0 ? pValue : (object)null) > 0;
        }

        /// <summary>True when the line is on an invoice that is not cancelled.</summary>
        public static bool IsInvoiced(int pTranID)
        {
            return SdlCache.LoadList("SELECT COUNT(*) FROM SxInvoiceTransaction WHERE TransactionID=@ID AND IsCancelled=" + DatabaseHandler.SQLBoolean(false),
                (db, r) => db.SQLGetId(r, 0), ("@ID", pTranID)).FirstOrDefault() > 0;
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
            lColumns.Add(("IsIncome", (DbType.Boolean, pTran.TransactionType == TransactionTypes.Income)));
            foreach (string lColumn in new[] { "IsPrePaid", "IsTransferred", "IsPostedToSocket", "PosRateRuleApplied" })
            {
                lColumns.Add((lColumn, (DbType.Boolean, false)));
            }
            pDB.CreateCommand("INSERT INTO SdTransactions (" + string.Join(", ", lColumns.Select(c => c.Column)) + ") VALUES (" +
                              string.Join(", ", lColumns.Select(c => "@" + c.Column)) + ")", pDBTran);
            addParameters(pDB, lColumns);
            pDB.ExecuteNonQuery();
            pDB.CreateCommand("SELECT MAX(TransactionID) FROM SdTransactions", pDBTran);
            using (DbDataReader lReader = pDB.ExecuteReader())
            {
                lReader.Read();
                pTran.TransactionID = pDB.SQLGetId(lReader, 0);
            }
        }

        private static void addParameters(IDatabase pDB, List<(string Column, (DbType Type, object Value) Value)> pColumns)
        {
            foreach (var lColumn in pColumns)
            {
                pDB.AddParameter("@" + lColumn.Column, lColumn.Value.Type, lColumn.Value.Value, ParameterDirection.Input);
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

        /// <summary>The lines SELECT ... FROM SdTransactions + pSqlTail gives, on pDB when given.</summary>
        private static List<SdhTransactionModel> load(string pSqlTail, IDatabase pDB, DbTransaction pDBTran, params (string Name, object Value)[] pParams)
        {
            var lTrans = new List<SdhTransactionModel>();
            IDatabase lDB = pDB ?? DatabaseHandler.GetDatabaseHandler();
            try
            {
                lDB.CreateCommand("SELECT TransactionID, " + string.Join(", ", columnValues(new SdhTransactionModel()).Select(c => c.Column)) + " FROM SdTransactions " + pSqlTail, pDBTran);
                foreach (var lParam in pParams)
                {
                    lDB.AddParameter(lParam.Name, DbType.Int32, lParam.Value, ParameterDirection.Input);
                }
                using (DbDataReader lReader = lDB.ExecuteReader())
                {
                    while (lReader.Read())
                    {
                        lTrans.Add(readTransaction(lDB, lReader));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not load transactions: " + pSqlTail, ex);
                throw;
            }
            finally
            {
                if (pDB == null)
                {
                    lDB.Dispose();
                }
            }
            return lTrans;
        }

        /// <summary>The columns of a line with their values: IDs of 0 or less and unset dates as NULL.</summary>
        private static List<(string Column, (DbType Type, object Value) Value)> columnValues(SdhTransactionModel pTran)
        {
            (DbType, object) id(int v) => (DbType.Int32, v > 0 ? v : (object)null);
            (DbType, object) date(DateTime v) => (DbType.DateTime, v == DateTime.MinValue ? (object)null : v);
            (DbType, object) money(decimal v) => (DbType.Currency, v);
            (DbType, object) text(string v) => (DbType.String, v);
            (DbType, object) bit(bool v) => (DbType.Boolean, v);
            return new List<(string, (DbType, object))>
            {
                ("TransactionType", (DbType.Int32, (int)pTran.TransactionType)), ("PosTabID", id(pTran.PosTabID)), ("StandalonePosTabID", id(pTran.StandalonePosTabID)),
                ("UserID", id(pTran.UserID)), ("ChargedByUserID", id(pTran.ChargedByUserID)), ("AccountID", id(pTran.AccountID)), ("ReservationID", id(pTran.ReservationID)),
                ("ContactID", id(pTran.ContactID)), ("Room_ProductID", id(pTran.Room_ProductID)), ("Conf_ReservationID", id(pTran.ConfResID)),
                ("OriginalReservationID", id(pTran.OriginalReservationID)), ("ProductID", id(pTran.ProductID)), ("CategoryID", id(pTran.CategoryID)),
                ("SubCategoryID", id(pTran.SubCategoryID)), ("PackageID", id(pTran.PackageID)), ("RateNameID", id(pTran.RateNameID)),
                ("Cancel_TransactionID", id(pTran.CancelTransactionID)), ("Modifier_TransactionID", id(pTran.Modifier_TransactionID)),
                ("ModifierExpenseTranID", id(pTran.ModifierExpenseTranID)), ("ModifierRuleID", id(pTran.ModifierRuleID)),
                ("LevySource_TransactionID", id(pTran.LevySource_TransactionID)), ("RecipeCredit_TransactionID", id(pTran.RecipeCredit_TransactionID)),
                ("LevyID", id(pTran.LevyID)), ("POSRateRuleID", id(pTran.POSRateRuleID)), ("POSRateRuleLinkID", id(pTran.POSRateRuleLinkID)),
                ("POSRateRuleTransactionID", id(pTran.POSRateRuleTransactionID)), ("PaymentTypeID", id(pTran.PaymentTypeID)),
                ("PaymentDeviceID", id(pTran.PaymentDeviceID)), ("ExpenseTypeID", id(pTran.ExpenseTypeID)), ("InvoiceID", id(pTran.InvoiceID)),
                ("MonthEndID", id(pTran.MonthEndID)), ("SalesReconID", id(pTran.SalesReconID)), ("Pastel_ExportID", id(pTran.Pastel_ExportID)),
                ("POSRevenueID", id(pTran.POSRevenueID)), ("SalesDepartmentID", id(pTran.SalesDepartmentID)), ("StorageAreaID", id(pTran.StorageAreaID)),
                ("Tax1ID", id(pTran.Tax1ID)), ("Tip_AccountID", id(pTran.Tip_AccountID)), ("Tip_UserID", id(pTran.Tip_UserID)), ("RefundID", id(pTran.RefundID)),
                ("MealCategoryTimeID", id(pTran.MealCategoryTimeID)), ("Quantity", (DbType.Int16, pTran.Quantity)),
                ("ReturnedType", (DbType.Byte, (byte)pTran.ReturnedType)), ("Tax1Perc", (DbType.Double, pTran.Tax1Perc)),
                ("UnitPrice", money(pTran.UnitPrice)), ("Amount", money(pTran.Amount)), ("Tax1", money(pTran.Tax1)), ("AmountInclLevies", money(pTran.AmountInclLevies)),
                ("ForexAmount", money(pTran.ForexAmount)), ("ForexExchangeRate", (DbType.Decimal, pTran.ForexExchangeRate)), ("CostPrice", money(pTran.CostPrice)),
                ("CashChangeAmount", money(pTran.CashChangeAmount)), ("PromotionalValue", money(pTran.PromotionalValue)),
                ("DateCreated", date(pTran.DateCreated)), ("PosSyncedDate", date(pTran.PosSyncedDate)), ("BankDate", date(pTran.BankDate)),
                ("DateEffective", date(pTran.DateEffective)), ("DateChanged", date(pTran.DateChanged)), ("CRS_DateCreated", date(pTran.CRS_DateCreated)),
                ("ReturnedDate", date(pTran.ReturnedDate)), ("ExportDate", date(pTran.ExportDate)),
                ("Comments", text(pTran.Comments)), ("POSComment", text(pTran.POSComment)), ("PayoutReason", text(pTran.PayoutReason)),
                ("ReturnedReason", text(pTran.ReturnedReason)), ("RecipeExclusions", text(pTran.RecipeExclusions == null ? null : string.Join(",", pTran.RecipeExclusions))),
                ("POSReceipt", text(pTran.POSReceipt)), ("CreditCardReference", text(pTran.CreditCardReference)), ("Barcode", text(pTran.Barcode)),
                ("POSTerminalID", text(pTran.POSTerminalID)), ("TerminalID", text(pTran.TerminalID)), ("TaxLabel", text(pTran.TaxLabel)),
                ("IsPOSPrinted", bit(pTran.IsPOSPrinted)), ("HasBeenPlated", bit(pTran.HasBeenPlated)), ("IsPOSDouble", bit(pTran.IsPOSDouble)),
                ("IsCashSale", bit(pTran.IsCashSale)), ("IsExpense", bit(pTran.IsExpense)), ("IsLongStay", bit(pTran.IsLongStay)),
                ("ConsumedIndicator", bit(pTran.ConsumedIndicator)), ("StockUpdated", bit(pTran.StockUpdated)), ("StockExcluded", bit(pTran.StockExcluded)),
                ("IsStockProcessed", bit(pTran.IsStockProcessed))
            };
        }

        /// <summary>A line from the columns load selects (NULL IDs as -1, NULL texts as "").</summary>
        private static SdhTransactionModel readTransaction(IDatabase pDB, DbDataReader pReader)
        {
            int id(string c) => pDB.SQLGetId(pReader, pReader.GetOrdinal(c));
            decimal money(string c) => pDB.SQLGetDecimal(pReader, pReader.GetOrdinal(c));
            DateTime date(string c) => pDB.SQLGetDateTime(pReader, pReader.GetOrdinal(c));
            string text(string c) => pDB.SQLGetString(pReader, pReader.GetOrdinal(c));
            bool bit(string c) => pDB.SQLGetBoolean(pReader, pReader.GetOrdinal(c));
            return new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, (TransactionTypes)(int)money("TransactionType"))
            {
                TransactionID = id("TransactionID"), PosTabID = id("PosTabID"), StandalonePosTabID = id("StandalonePosTabID"), UserID = id("UserID"),
                ChargedByUserID = id("ChargedByUserID"), AccountID = id("AccountID"), ReservationID = id("ReservationID"), ContactID = id("ContactID"),
                Room_ProductID = id("Room_ProductID"), ConfResID = id("Conf_ReservationID"), OriginalReservationID = id("OriginalReservationID"),
                ProductID = id("ProductID"), CategoryID = id("CategoryID"), SubCategoryID = id("SubCategoryID"), PackageID = id("PackageID"),
                RateNameID = id("RateNameID"), CancelTransactionID = id("Cancel_TransactionID"), Modifier_TransactionID = id("Modifier_TransactionID"),
                ModifierExpenseTranID = id("ModifierExpenseTranID"), ModifierRuleID = id("ModifierRuleID"),
                LevySource_TransactionID = id("LevySource_TransactionID"), RecipeCredit_TransactionID = id("RecipeCredit_TransactionID"),
                LevyID = id("LevyID"), POSRateRuleID = id("POSRateRuleID"), POSRateRuleLinkID = id("POSRateRuleLinkID"),
                POSRateRuleTransactionID = id("POSRateRuleTransactionID"), PaymentTypeID = id("PaymentTypeID"), PaymentDeviceID = id("PaymentDeviceID"),
                ExpenseTypeID = id("ExpenseTypeID"), InvoiceID = id("InvoiceID"), MonthEndID = id("MonthEndID"), SalesReconID = id("SalesReconID"),
                Pastel_ExportID = id("Pastel_ExportID"), POSRevenueID = id("POSRevenueID"), SalesDepartmentID = id("SalesDepartmentID"),
                StorageAreaID = id("StorageAreaID"), Tax1ID = id("Tax1ID"), Tip_AccountID = id("Tip_AccountID"), Tip_UserID = id("Tip_UserID"),
                RefundID = id("RefundID"), MealCategoryTimeID = id("MealCategoryTimeID"), Quantity = (short)money("Quantity"),
                ReturnedType = (ReturnedTypes)(byte)money("ReturnedType"), Tax1Perc = (double)money("Tax1Perc"),
                UnitPrice = money("UnitPrice"), Amount = money("Amount"), Tax1 = money("Tax1"), AmountInclLevies = money("AmountInclLevies"),
                ForexAmount = money("ForexAmount"), ForexExchangeRate = money("ForexExchangeRate"), CostPrice = money("CostPrice"),
                CashChangeAmount = money("CashChangeAmount"), PromotionalValue = money("PromotionalValue"),
                DateCreated = date("DateCreated"), PosSyncedDate = date("PosSyncedDate"), BankDate = date("BankDate"), DateEffective = date("DateEffective"),
                DateChanged = date("DateChanged"), CRS_DateCreated = date("CRS_DateCreated"), ReturnedDate = date("ReturnedDate"), ExportDate = date("ExportDate"),
                Comments = text("Comments"), POSComment = text("POSComment"), PayoutReason = text("PayoutReason"), ReturnedReason = text("ReturnedReason"),
                RecipeExclusions = SdlCache.ToIDList(text("RecipeExclusions")), POSReceipt = text("POSReceipt"), CreditCardReference = text("CreditCardReference"),
                Barcode = text("Barcode"), POSTerminalID = text("POSTerminalID"), TerminalID = text("TerminalID"), TaxLabel = text("TaxLabel"),
                IsPOSPrinted = bit("IsPOSPrinted"), HasBeenPlated = bit("HasBeenPlated"), IsPOSDouble = bit("IsPOSDouble"), IsCashSale = bit("IsCashSale"),
                IsExpense = bit("IsExpense"), IsLongStay = bit("IsLongStay"), ConsumedIndicator = bit("ConsumedIndicator"), StockUpdated = bit("StockUpdated"),
                StockExcluded = bit("StockExcluded"), IsStockProcessed = bit("IsStockProcessed")
            };
        }
    }
}
