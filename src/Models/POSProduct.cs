using System.Collections.Generic;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Models
{
    /// <summary>
    /// A product modifier or comment, with its own price and quantity, grouped by GroupID.
    /// </summary>
    public class POSModifierModel
    {
        public int CommentID { get; set; }
        public string Comment { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public int GroupID { get; set; }
        public int ProductID { get; set; }
        public string OnlineModifierDescription { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A time-limited rule that swaps modifier values; ValueFrom and ValueTo are strings, with the
    /// format left to the server.
    /// </summary>
    public class ModifierRuleModel
    {
        public int ModifierRuleID { get; set; }
        public int ActiveRuleID { get; set; }
        public int ProductID { get; set; }
        
        public string ValueFrom { get; set; }
        public string ValueTo { get; set; }
        public string ReplaceValueX { get; set; }
        public string ReplaceValueY { get; set; }
        public string WeekDays { get; set; }

        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A card terminal; PortNumber is its connection port.
    /// </summary>
    public class POSPaymentDeviceModel
    {
        public int PaymentDeviceID { get; set; }
        public int ModelID { get; set; }
        public string Name { get; set; }
        public int PortNumber { get; set; }
    }
    public class POSPaymentTypeModel
    {
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool DispSelection { get; set; }
        public bool PosSelectable { get; set; }
        public bool ShowAsRefund { get; set; }
        public bool IsActive { get; set; }
    }
    public class POSPayoutReasonModel
    {
        public int PayoutID { get; set; }
        public string Reason { get; set; }
        public bool IsActive { get; set; }
    }
    /// <summary>
    /// Represents a table that is going tobe saved in DB
    /// </summary>
    public class POSPreDefinedTableModel
    {
        public int TableID { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Represents a Product
    /// </summary>
    public class POSProductModel
    {
        public int ProductID { get; set; }
        public int SubCategoryID { get; set; }
        /// <summary>
        /// Up to five subcategory and category links; the first category is ProductTypeID.
        /// </summary>
        public int SubCategoryID2 { get; set; }
        public int SubCategoryID3 { get; set; }
        public int SubCategoryID4 { get; set; }
        public int SubCategoryID5 { get; set; }
        public int ProductTypeID { get; set; }
        /// <summary>
        /// The category the product was picked under, which can differ from its own ProductTypeID.
        /// </summary>
        public int SelectedProductTypeID { get; set; }
        public decimal StockOnHand { get; set; }
        public bool IsStockItem { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSmallProduct { get; set; }
        public bool NeverSold { get; set; }
        public bool IsRecipe { get; set; }
        public bool OnlySoldSmallerUnits { get; set; }
        public int MasterProductID { get; set; }
        public int CategoryID2 { get; set; }
        public int CategoryID3 { get; set; }
        public int CategoryID4 { get; set; }
        public int CategoryID5 { get; set; }
        public bool IsPortioned { get; set; }
        /// <summary>
        /// IDs linking related products such as portions, smaller units, scale items and a master
        /// product.
        /// </summary>
        public int PortionedProductID { get; set; }
        public bool SoldViaScale { get; set; }
        public int SmallUnitsProductID { get; set; }
        public bool IsBulkProduct { get; set; }
        public int MeasurementTypeID { get; set; }
        public decimal SalesQuantity { get; set; }
        public int ScaleProductID { get; set; }
        public decimal RRP { get; set; }
        public ProductDisplayStruct ProductDisplay { get; set; }
        public RateTypeConsts RateType { get; set; }
        public decimal Price { get; set; }
        public List<int> SellingOptions { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public bool QuickCharge { get; set; }
        public bool CanBeSoldAsDouble { get; set; }
        /// <summary>
        /// Price as shown text, next to the numeric Price.
        /// </summary>
        public string PriceText { get; set; }
        public string BarCode { get; set; }
    }
    /// <summary>
    /// Two lists of products to sync, kept apart as sales products and stock products.
    /// </summary>
    public class ProductToSyncModel
    {
        public List<ProductSyncModel> SalesProducts { get; set; }
        public List<ProductSyncModel> Products { get; set; }
    }

    /// <summary>
    /// Product fields for sync with no price or display data, but with IsActive, so inactive
    /// products can be sent.
    /// </summary>
    public class ProductSyncModel
    {
        public int ProductID { get; set; }
        public int SubCategoryID { get; set; }
        public int SubCategoryID2 { get; set; }
        public int SubCategoryID3 { get; set; }
        public int SubCategoryID4 { get; set; }
        public int SubCategoryID5 { get; set; }
        public int ProductTypeID { get; set; }        
        public bool IsStockItem { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }        
        public bool IsSmallProduct { get; set; }
        public bool NeverSold { get; set; }
        public bool IsRecipe { get; set; }
        public bool OnlySoldSmallerUnits { get; set; }
        public int MasterProductID { get; set; }
        public int CategoryID2 { get; set; }
        public int CategoryID3 { get; set; }
        public int CategoryID4 { get; set; }
        public int CategoryID5 { get; set; }
        public bool IsPortioned { get; set; }
        public int PortionedProductID { get; set; }
        public bool SoldViaScale { get; set; }
        public int SmallUnitsProductID { get; set; }
        public bool IsBulkProduct { get; set; }
        public int MeasurementTypeID { get; set; }
        public decimal SalesQuantity { get; set; }
        public int ScaleProductID { get; set; }
        public decimal RRP { get; set; }      
        public List<int> SellingOptions { get; set; }
        public bool CanBeSoldAsDouble { get; set; }      
        public string BarCode { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public bool QuickCharge { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A price rule for a rate, scoped by product, category or subcategory, and optionally a
    /// terminal.
    /// </summary>
    public class POSRateRuleModel
    {
        public int ActiveRuleID { get; set; }
        public int POSRateRuleID { get; set; }
        public string Description { get; set; }
        public int RateID { get; set; }
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public int SubCategoryID { get; set; }
        public string ValueFrom { get; set; }
        public string ValueTo { get; set; }
        /// <summary>
        /// The first two replacement values are strings and the last two are decimals, so their
        /// types differ by position.
        /// </summary>
        public string ReplaceValue1 { get; set; }
        public string ReplaceValue2 { get; set; }
        public decimal ReplaceValue3 { get; set; }
        public decimal ReplaceValue4 { get; set; }
        public string WeekDays { get; set; }
        public string ProductName { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public bool IsActive { get; set; }
        public string TerminalNo { get; set; }
    }
    
    /// <summary>
    /// A named reason; ReasonType groups what it applies to.
    /// </summary>
    public class POSReasonModel
    {
        public int ReasonID { get; set; }
        public string ReasonName { get; set; }
        public ReasonType ReasonType { get; set; }
    }
    /// <summary>
    /// A stock storage area that categories and subcategories refer to by AreaID.
    /// </summary>
    public class POSStorageAreaModel
    {
        public int AreaID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }

    }
}
