using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace SdlUtils
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// INSERT INTO SdTransactions for a synced line; the caller binds @BankDate, @DateCreated,
        /// @DateEffective, @DateChanged, @Amount, @Tax1, @AmountInclLevies, @UnitPrice, @ForexAmount,
        /// @ForexExchangeRate, @CRS_DateCreated, @CostPrice, @CashChangeAmount, @PromotionalValue,
        /// @IsStockProcessed, @ReturnedDate, @RecipeExclusions, @ExportDate and @PosSyncedDate.
        /// pSaveTranID false leaves the TransactionID to the database. The other columns are written
        /// as literals: ids of 0 or less as NULL, texts quoted. A synced line is neither prepaid nor
        /// transferred.
        /// The callers bind only that fixed parameter list, so the other values are inlined through the SQL literal helpers.
        /// </summary>
        public static string GetTransactionInsertString(SdhTransactionModel pTran, bool pSaveTranID, IDatabase pDB, DbTransaction pDBTran)
        {
            string id(int pID) => Utils.SQLSetIdStr(pID);
            string text(string pColumn, string pValue) => Tables.SQLString("SdTransactions", pColumn, pValue);
            string bit(bool pValue) => DatabaseHandler.SQLBoolean(pValue);

            return "INSERT INTO SdTransactions (" + (pSaveTranID ? "TransactionID, " : "") +
                   "TransactionType, PosTabID, StandalonePosTabID, UserID, ChargedByUserID, AccountID, ReservationID, ContactID, " +
                   "Room_ProductID, Conf_ReservationID, OriginalReservationID, ProductID, CategoryID, SubCategoryID, PackageID, RateNameID, " +
                   "Cancel_TransactionID, Modifier_TransactionID, ModifierExpenseTranID, ModifierRuleID, LevySource_TransactionID, " +
                   "RecipeCredit_TransactionID, LevyID, POSRateRuleID, POSRateRuleLinkID, POSRateRuleTransactionID, PaymentTypeID, " +
                   "PaymentDeviceID, ExpenseTypeID, InvoiceID, MonthEndID, SalesReconID, Pastel_ExportID, POSRevenueID, " +
                   "SalesDepartmentID, StorageAreaID, Tax1ID, Tip_AccountID, Tip_UserID, RefundID, MealCategoryTimeID, Quantity, " +
                   "ReturnedType, Tax1Perc, Comments, POSComment, PayoutReason, ReturnedReason, POSReceipt, CreditCardReference, " +
                   "Barcode, POSTerminalID, TerminalID, TaxLabel, IsPOSPrinted, HasBeenPlated, IsPOSDouble, IsCashSale, IsExpense, " +
                   "IsLongStay, ConsumedIndicator, StockUpdated, StockExcluded, IsPrePaid, IsTransferred, " +
                   "BankDate, DateCreated, DateEffective, DateChanged, Amount, Tax1, AmountInclLevies, UnitPrice, ForexAmount, " +
                   "ForexExchangeRate, CRS_DateCreated, CostPrice, CashChangeAmount, PromotionalValue, IsStockProcessed, ReturnedDate, " +
                   "RecipeExclusions, ExportDate, PosSyncedDate) VALUES (" + (pSaveTranID ? id(pTran.TransactionID) + ", " : "") +
                   ((int)pTran.TransactionType).ToString(CultureInfo.InvariantCulture) + ", " +
                   string.Join(", ", id(pTran.PosTabID), id(pTran.StandalonePosTabID), id(pTran.UserID), id(pTran.ChargedByUserID),
                       id(pTran.AccountID), id(pTran.ReservationID), id(pTran.ContactID), id(pTran.Room_ProductID), id(pTran.ConfResID),
                       id(pTran.OriginalReservationID), id(pTran.ProductID), id(pTran.CategoryID), id(pTran.SubCategoryID),
                       id(pTran.PackageID), id(pTran.RateNameID), id(pTran.CancelTransactionID), id(pTran.Modifier_TransactionID),
                       id(pTran.ModifierExpenseTranID), id(pTran.ModifierRuleID), id(pTran.LevySource_TransactionID),
                       id(pTran.RecipeCredit_TransactionID), id(pTran.LevyID), id(pTran.POSRateRuleID), id(pTran.POSRateRuleLinkID),
                       id(pTran.POSRateRuleTransactionID), id(pTran.PaymentTypeID), id(pTran.PaymentDeviceID), id(pTran.ExpenseTypeID),
                       id(pTran.InvoiceID), id(pTran.MonthEndID), id(pTran.SalesReconID), id(pTran.Pastel_ExportID), id(pTran.POSRevenueID),
                       id(pTran.SalesDepartmentID), id(pTran.StorageAreaID), id(pTran.Tax1ID), id(pTran.Tip_AccountID), id(pTran.Tip_UserID),
                       id(pTran.RefundID), id(pTran.MealCategoryTimeID),
                       pTran.Quantity.ToString(CultureInfo.InvariantCulture), ((byte)pTran.ReturnedType).ToString(CultureInfo.InvariantCulture),
                       pTran.Tax1Perc.ToString("R", CultureInfo.InvariantCulture),
                       text("Comments", pTran.Comments), text("POSComment", pTran.POSComment), text("PayoutReason", pTran.PayoutReason),
                       text("ReturnedReason", pTran.ReturnedReason), text("POSReceipt", pTran.POSReceipt),
                       text("CreditCardReference", pTran.CreditCardReference), text("Barcode", pTran.Barcode),
                       text("POSTerminalID", pTran.POSTerminalID), text("TerminalID", pTran.TerminalID), text("TaxLabel", pTran.TaxLabel),
                       bit(pTran.IsPOSPrinted), bit(pTran.HasBeenPlated), bit(pTran.IsPOSDouble), bit(pTran.IsCashSale), bit(pTran.IsExpense),
                       bit(pTran.IsLongStay), bit(pTran.ConsumedIndicator), bit(pTran.StockUpdated), bit(pTran.StockExcluded),
                       bit(false), bit(false)) +
                   ", @BankDate, @DateCreated, @DateEffective, @DateChanged, @Amount, @Tax1, @AmountInclLevies, @UnitPrice, @ForexAmount, " +
                   "@ForexExchangeRate, @CRS_DateCreated, @CostPrice, @CashChangeAmount, @PromotionalValue, @IsStockProcessed, @ReturnedDate, " +
                   "@RecipeExclusions, @ExportDate, @PosSyncedDate)";
        }

        /// <summary>
        /// Recalculates a reservation's balance (SdReservations.Balance), the sum of its lines that
        /// are not cancelled, inside the given transaction.
        /// </summary>
        public static void UpdateBalances(int pReservationID, IDatabase pDB, DbTransaction pDBTran)
        {
            try
            {
                pDB.CreateCommand("UPDATE SdReservations SET Balance=(SELECT ISNULL(SUM(T.Amount), 0) FROM SdTransactions T " +
                                  "WHERE T.ReservationID=@ReservationID AND T.Cancel_TransactionID IS NULL) WHERE ReservationID=@ReservationID", pDBTran);
                pDB.AddParameter("@ReservationID", DbType.Int32, pReservationID, ParameterDirection.Input);
                pDB.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update the balance of reservation " + pReservationID, ex);
                throw;
            }
        }
    }
}
