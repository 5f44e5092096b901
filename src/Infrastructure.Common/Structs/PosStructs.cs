using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The closed-tab search of the POS; the dates count only when ByClosed is set.
    /// </summary>
    public struct ClosedSearchStruct
    {
        public bool ByClosed { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// A tab another tab may be combined into.
    /// </summary>
    public struct CombineTableListStruct
    {
        public int PosTabID { get; set; }
        public int UserID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// What the search for delivery contacts is given: the start of the first name, last name
    /// or cell number; an empty one matches every contact.
    /// </summary>
    public class ContactSearchCriteria
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string CellNo { get; set; }
    }

    /// <summary>
    /// The tab TablesController.CreateTable opened, or why it did not.
    /// </summary>
    public struct CreateTableStruct
    {
        public SdhPosTabModel Table { get; set; }
        public bool Response { get; set; }
        public string ResponseMsg { get; set; }
    }

    /// <summary>
    /// A modifier (selling option) chosen with a charged product.
    /// </summary>
    public struct ModifierDetailsStruct
    {
        public decimal Price { get; set; }
    }

    /// <summary>
    /// An edit of one or more lines: a new price (Tendered.Amount), quantity (Tendered.Percentage),
    /// or both.
    /// </summary>
    public struct POSEditTransStruct
    {
        public List<int> TranIDs { get; set; }
        public POSTenderedStruct Tendered { get; set; }
        public bool IsQty { get; set; }
        public decimal NewVal { get; set; }
        public bool IsQtyAndPrice { get; set; }
        public bool IsRepeat { get; set; }
        public int PosTabID { get; set; }
        public int SupervisorUserID { get; set; }
    }

    /// <summary>
    /// A payment taken on a tab. PaymentTypeID 2 is a card.
    /// </summary>
    public struct POSPaymentStruct
    {
        public decimal Tendered { get; set; }
        public decimal Change { get; set; }
        public string Description { get; set; }
        public int PaymentTypeID { get; set; }
        public int PosTabID { get; set; }
        /// <summary>The terminal number.</summary>
        public string PosTerminalID { get; set; }
        public int PaymentDeviceID { get; set; }
        public decimal Gratuity { get; set; }
        public int PosTabUserID { get; set; }
        public string BuyerLPONumber { get; set; }
        public int TipUserID { get; set; }
        public int TipAccountID { get; set; }
    }

    /// <summary>
    /// A kitchen message to store on a line.
    /// </summary>
    public struct POSProccessMessageStruct
    {
        public string Message { get; set; }
        public int TransactionID { get; set; }
    }

    /// <summary>
    /// The terminal a product is charged from.
    /// </summary>
    public class POSChargeTerminal
    {
        public int RateNameID { get; set; }
        public int PosterminalID { get; set; }
        public string TerminalNo { get; set; }
    }

    /// <summary>
    /// A product to charge to a tab, with its modifiers.
    /// </summary>
    public struct POSProductChargeStruct
    {
        public POSChargeTerminal Terminal { get; set; }
        public string TranComment { get; set; }
        public int Qty { get; set; }
        public int SubCategoryID { get; set; }
        public bool ChargeAsDouble { get; set; }
        public int PosRateRuleID { get; set; }
        public decimal Price { get; set; }
        public int TableAccountID { get; set; }
        public int ProductID { get; set; }
        public int PosTabID { get; set; }
        public List<ModifierDetailsStruct> ModifierList { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public int CategoryID { get; set; }
        public string Barcode { get; set; }
        public SdhProductModel Product { get; set; }
        public int POSRateRuleLinkID { get; set; }
        public int ModifierProdID { get; set; }
        public int ModifierID { get; set; }
        public int ModifierTranID { get; set; }
        public string AddedComment { get; set; }
        public int StorageAreaID { get; set; }
        public int RoomProductID { get; set; }
        public int ActiveUserID { get; set; }
        public List<SdhTransactionModel> Trans { get; set; }
    }

    /// <summary>
    /// A refund paid out of a tab.
    /// </summary>
    public struct POSRefundStruct
    {
        public decimal Amount { get; set; }
        public int PosTabID { get; set; }
        public string PosTerminalID { get; set; }
        public int PaymentTypeID { get; set; }
        public string TerminalID { get; set; }
        public int ActiveUserID { get; set; }
    }

    /// <summary>
    /// Whether a call succeeded, with its message.
    /// </summary>
    public struct POSResponseStruct
    {
        public bool Result { get; set; }
        public string ResponseMessage { get; set; }
    }

    /// <summary>
    /// A line returned to stock (BringBack) or written off, with the reason.
    /// </summary>
    public struct POSReturnStock
    {
        public int TransID { get; set; }
        public bool BringBack { get; set; }
        public string ReturnReason { get; set; }
    }

    /// <summary>
    /// A print-queue job as the queue monitor shows it.
    /// </summary>
    public class POSSlipQueueDisplayModel
    {
        public int QueueID { get; set; }
        public SlipTypes SlipType { get; set; }
        public int PosTabID { get; set; }
        public string TableName { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public int POSTerminalID { get; set; }
        public DateTime DateQueued { get; set; }
        public bool PrintRaw { get; set; }
        public string FailureReason { get; set; }
    }

    /// <summary>
    /// An amount or a percentage of the balance, and who a tip goes to.
    /// </summary>
    public struct POSTenderedStruct
    {
        public decimal Amount { get; set; }
        public decimal Percentage { get; set; }
        public int TipUserID { get; set; }
        public int TipAccountID { get; set; }
    }

    /// <summary>
    /// The lines a void left, with its log text.
    /// </summary>
    public struct POSVoidResponseStruct
    {
        public string VoidLog { get; set; }
        public List<SdhTransactionModel> Trans { get; set; }
    }

    /// <summary>
    /// The rate rules to check and the tab and time they are checked for.
    /// </summary>
    public struct PosRateRulesStruct
    {
        public List<SdlPOSRateRulesModel> PosRateRules { get; set; }
        public string POSTerminalID { get; set; }
        public DateTime DateEffective { get; set; }
        public int PosTabID { get; set; }
        public int ActiveUserID { get; set; }
    }

    /// <summary>
    /// A pre-charged reservation product swapped for another.
    /// </summary>
    public class PosSwopDetails
    {
        public int ProductID { get; set; }
        public string Name { get; set; }
        public int Qty { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public int TransactionID { get; set; }
    }

    /// <summary>
    /// What a per-person price is worked out for.
    /// </summary>
    public struct PriceParamsStruct
    {
        public int ActiveTerminalID { get; set; }
        public int RateNameID { get; set; }
        public int ProductID { get; set; }
        public DateTime EffectiveDate { get; set; }
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int Child2 { get; set; }
        public int Child3 { get; set; }
        public int ReservationID { get; set; }
        public int CustomRateID { get; set; }
        public bool IsFromCasualSaleWizard { get; set; }
        public int CategoryID { get; set; }
        public bool IsMainCategory { get; set; }
    }

    /// <summary>
    /// A recipe ingredient left out of (Exclude) or credited on a line.
    /// </summary>
    public class RecipeExclusionsStruct
    {
        public int ProductID { get; set; }
        public bool Exclude { get; set; }
        public bool Credit { get; set; }
        public decimal CostPrice { get; set; }
        public string Product { get; set; }
        public decimal UnitPrice { get; set; }
    }

    /// <summary>
    /// Whether a card payment can still be refunded, and through which device.
    /// </summary>
    public struct RefundPreCheck
    {
        public bool CanRefund { get; set; }
        public decimal AvailableToRefund { get; set; }
        public string RefundDeviceName { get; set; }
        public int RefundDeviceID { get; set; }
        public string RefundCCReference { get; set; }
    }

    /// <summary>
    /// A table split: the lines, what stays (FromTrans) and what moves (ToTrans).
    /// </summary>
    public struct SplitTableStruct
    {
        public List<SdhTransactionModel> TransList { get; set; }
        public List<SplitTableTranStruct> FromTrans { get; set; }
        public List<SplitTableTranStruct> ToTrans { get; set; }
        public int ActiveUserID { get; set; }
        public int SuperVisorUserID { get; set; }
        public string NewName { get; set; }
        public int NewCovers { get; set; }
    }

    /// <summary>
    /// One line of a split; TransactionID 0 or less means the line is not on that side.
    /// </summary>
    public struct SplitTableTranStruct
    {
        public int TransactionID { get; set; }
        public int Quantity { get; set; }
        public decimal Amount { get; set; }
        public int SplitQty { get; set; }
        public decimal UnitPrice { get; set; }
        public int ModifierTransactionID { get; set; }
    }

    /// <summary>
    /// Whether a tab closed, and the invoice raised for it (-1 when none).
    /// </summary>
    public struct TableSaveStruct
    {
        public bool Saved { get; set; }
        public int InvoiceID { get; set; }
    }

    /// <summary>
    /// A line to move to a reservation; AlreadyLinkResID is the reservation it is already on.
    /// </summary>
    public struct TranTag
    {
        public int TranID;
        public int ResID;
        public int AlreadyLinkResID;
    }

    /// <summary>
    /// A rate-rule line being voided and the discounts it applied.
    /// </summary>
    public struct VoidRateRuleStruct
    {
        public SdlPOSRateRulesModel PosRateRule { get; set; }
        public VoidRateRuleDetails Details { get; set; }
    }

    /// <summary>
    /// The discounts a voided rate rule applied.
    /// </summary>
    public class VoidRateRuleDetails
    {
        public List<SdhTransactionModel> DiscountsApplied { get; set; }
    }
}
