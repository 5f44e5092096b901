using Infrastructure.Common.Enums;
using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Models
{
    /// <summary>
    /// One row of SdTransactions: a sale, payment, expense, levy or payout line of a POS tab.
    /// POSTerminalID holds the terminal number as text.
    /// </summary>
    public class SdhTransactionModel
    {
        public SdhTransactionModel()
        {
        }

        public SdhTransactionModel(int pVenueID, TransactionTypes pTransactionType)
        {
            VenueID = pVenueID;
            TransactionType = pTransactionType;
        }

        /// <summary>A shallow copy.</summary>
        public SdhTransactionModel Clone()
        {
            return (SdhTransactionModel)MemberwiseClone();
        }

        public int VenueID { get; set; }
        public int AccountID { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountInclLevies { get; set; }
        public DateTime BankDate { get; set; }
        public string Barcode { get; set; }
        public DateTime CRS_DateCreated { get; set; }
        public int CancelTransactionID { get; set; }
        public decimal CashChangeAmount { get; set; }
        public int CategoryID { get; set; }
        public int ChargedByUserID { get; set; }
        public string Comments { get; set; }
        public int ConfResID { get; set; }
        public bool ConsumedIndicator { get; set; }
        public int ContactID { get; set; }
        public decimal CostPrice { get; set; }
        public string CreditCardReference { get; set; }
        public DateTime DateChanged { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateEffective { get; set; }
        public int ExpenseTypeID { get; set; }
        public DateTime ExportDate { get; set; }
        public decimal ForexAmount { get; set; }
        public decimal ForexExchangeRate { get; set; }
        public bool HasBeenPlated { get; set; }
        public int InvoiceID { get; set; }
        public bool IsCashSale { get; set; }
        public bool IsExpense { get; set; }
        public bool IsLongStay { get; set; }
        public bool IsPOSDouble { get; set; }
        public bool IsPOSPrinted { get; set; }
        public bool IsStockProcessed { get; set; }
        public int LevyID { get; set; }
        public int LevySource_TransactionID { get; set; }
        public int MealCategoryTimeID { get; set; }
        public int ModifierExpenseTranID { get; set; }
        public int ModifierRuleID { get; set; }
        public int Modifier_TransactionID { get; set; }
        public int MonthEndID { get; set; }
        public int OriginalReservationID { get; set; }
        public string POSComment { get; set; }
        public int POSRateRuleID { get; set; }
        public int POSRateRuleLinkID { get; set; }
        public int POSRateRuleTransactionID { get; set; }
        public string POSReceipt { get; set; }
        public int POSRevenueID { get; set; }
        public string POSTerminalID { get; set; }
        public int PackageID { get; set; }
        public int Pastel_ExportID { get; set; }
        public int PaymentDeviceID { get; set; }
        public int PaymentTypeID { get; set; }
        public string PayoutReason { get; set; }
        public DateTime PosSyncedDate { get; set; }
        public int PosTabID { get; set; }
        public int ProductID { get; set; }
        public decimal PromotionalValue { get; set; }
        public short Quantity { get; set; }
        public int RateNameID { get; set; }
        public int RecipeCredit_TransactionID { get; set; }
        public List<int> RecipeExclusions { get; set; }
        public int RefundID { get; set; }
        public int ReservationID { get; set; }
        public DateTime ReturnedDate { get; set; }
        public string ReturnedReason { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public int Room_ProductID { get; set; }
        public int SalesDepartmentID { get; set; }
        public int SalesReconID { get; set; }
        public bool Saved { get; set; }
        public int StandalonePosTabID { get; set; }
        public bool StockExcluded { get; set; }
        public bool StockUpdated { get; set; }
        public int StorageAreaID { get; set; }
        public int SubCategoryID { get; set; }
        public decimal Tax1 { get; set; }
        public int Tax1ID { get; set; }
        public double Tax1Perc { get; set; }
        public string TaxLabel { get; set; }
        public string TerminalID { get; set; }
        public int Tip_AccountID { get; set; }
        public int Tip_UserID { get; set; }
        public int TransactionID { get; set; }
        public TransactionTypes TransactionType { get; set; }
        public decimal UnitPrice { get; set; }
        public int UserID { get; set; }
    }
}
