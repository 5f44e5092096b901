using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Models
{
    /// <summary>
    /// An invoice (SdInvoices) with the transactions it is raised for.
    /// </summary>
    public class SdhInvoiceModel
    {
        public SdhInvoiceModel(int pVenueID)
        {
            VenueID = pVenueID;
        }

        public int VenueID { get; set; }
        public int InvoiceID { get; set; }
        public int AccountID { get; set; }
        public string BuyerAddress { get; set; }
        public string BuyerLPONumber { get; set; }
        public string BuyerRegName { get; set; }
        public string BuyerTaxAccName { get; set; }
        public string BuyerTPIN { get; set; }
        public string Comments { get; set; }
        /// <summary>The lines on the invoice.</summary>
        public List<SdhTransactionModel> Transactions { get; set; }
        /// <summary>IDs of the lines to invoice, when Transactions is not loaded yet.</summary>
        public List<int> TransIDs { get; set; }
        /// <summary>True once SdhInvoice.SaveInvoice stored the invoice.</summary>
        public bool Saved { get; set; }
    }

    /// <summary>
    /// One row of SdlProducts.
    /// </summary>
    public class SdhProductModel
    {
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public int SubCategoryID { get; set; }
        public int SubCategoryID2 { get; set; }
        public int SubCategoryID3 { get; set; }
        public int SubCategoryID4 { get; set; }
        public int SubCategoryID5 { get; set; }
        public int CategoryID2 { get; set; }
        public int CategoryID3 { get; set; }
        public int CategoryID4 { get; set; }
        public int CategoryID5 { get; set; }
        public int MasterProductID { get; set; }
        public int PortionedProductID { get; set; }
        public int SmallUnitsProductID { get; set; }
        /// <summary>1 and 2 mean the sales quantity is in thousandths and millionths.</summary>
        public int MeasurementTypeID { get; set; }
        public int ScaleProductID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BarCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsStockItem { get; set; }
        public bool NeverSold { get; set; }
        public bool IsSmallProduct { get; set; }
        public bool IsRecipe { get; set; }
        public bool OnlySoldSmallerUnits { get; set; }
        public bool SoldViaScale { get; set; }
        public bool IsBulkProduct { get; set; }
        public bool IsPortioned { get; set; }
        public bool CanBeSoldAsDouble { get; set; }
        public bool QuickCharge { get; set; }
        public decimal SalesQuantity { get; set; }
        public decimal RRP { get; set; }
        /// <summary>IDs of the selling options (POS comments) offered with the product.</summary>
        public List<int> SellingOptions { get; set; }
    }

    /// <summary>
    /// One row of SdPosTerminals with its category printers (SxCategoryStorageArea).
    /// </summary>
    public class SdhTerminalModel
    {
        public int PosTerminalID { get; set; }
        public int VenueID { get; set; }
        public string TermName { get; set; }
        public string TermNo { get; set; }
        public int RevGroup { get; set; }
        public List<int> SalesDepartments { get; set; }
        public string Printer { get; set; }
        public List<CategoryStoragePrinter> CategoryStoragePrinterList { get; set; }
        public int ChequeReplacementID { get; set; }
        public bool ExcludeResSystem { get; set; }
        public bool IgnorePrintWarnings { get; set; }
        public bool TableQuickClose { get; set; }
        public bool ShowGratuityInvoice { get; set; }
        public bool ShowSignatureInvoice { get; set; }
        public bool ShowGratuityProForma { get; set; }
        public bool ShowSignatureProForma { get; set; }
        public string FooterProForma { get; set; }
        public string FooterInvoice { get; set; }
        public bool PrintRaw { get; set; }
        public List<int> TableTypeSelectionIDs { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlRateNames.
    /// </summary>
    public class SdhRateNameModel
    {
        public int RateNameID { get; set; }
        public int VenueID { get; set; }
        public bool IsActive { get; set; }
        public bool IsPackage { get; set; }
        public bool IsInternet { get; set; }
        public bool HasChanged { get; set; }
        public bool IsMonthRate { get; set; }
        public DateTime LastDate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid WebGUID { get; set; }
        public bool ConfOnlyRate { get; set; }
        public string PackageDetails { get; set; }
        public int LinkedRateID { get; set; }
        public int LinkedWithRuleID { get; set; }
        public bool IsChargeMonthlyRate { get; set; }
        public List<int> ProductIDs { get; set; }
        public List<int> ProductTypeIDs { get; set; }
    }

    /// <summary>
    /// One row of SdlProductTypes (a category).
    /// </summary>
    public class SdhProductTypeModel
    {
        public int ProductTypeID { get; set; }
        public ProductTypeTypes ProductTypeType { get; set; }
        public int VenueID { get; set; }
        public bool IsActive { get; set; }
        public string Printer { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool BlockPOS { get; set; }
        public DateTime DateCreated { get; set; }
        public List<int> SalesDepartments { get; set; }
        public List<int> StorageAreas { get; set; }
        public bool IsMiniBar { get; set; }
        public bool IsReturnedCategory { get; set; }
    }

    /// <summary>
    /// A reservation (SdReservations); ReservationID above 0 means it was found.
    /// </summary>
    public class SdhReservationModel
    {
        public SdhReservationModel(int pVenueID)
        {
            VenueID = pVenueID;
        }

        public int VenueID { get; set; }
        public int ReservationID { get; set; }
        public int AgentID { get; set; }
        public int ConfResID { get; set; }
        public int GroupReservationFolio { get; set; }
        public bool IsConference { get; set; }
    }

    /// <summary>
    /// A rate name's prices for one month (SdMonthRates).
    /// </summary>
    public class SdhMonthRatesModel
    {
        /// <summary>One entry per product or product type of the rate.</summary>
        public List<SdhMonthRateValues> mRateVals { get; set; }
    }

    /// <summary>
    /// One product's (or product type's) prices per day of a month; the arrays have 31 entries,
    /// indexed by day of month minus one.
    /// </summary>
    public class SdhMonthRateValues
    {
        public int mProductID { get; set; }
        public int mProductTypeID { get; set; }
        /// <summary>A RateTypeConsts value.</summary>
        public int mRateType { get; set; }
        public decimal[] mAdultpp { get; set; } = new decimal[31];
        public decimal[] mChild1pp { get; set; } = new decimal[31];
        public decimal[] mChild2pp { get; set; } = new decimal[31];
        public decimal[] mChild3pp { get; set; } = new decimal[31];
        public decimal[] mUnit { get; set; } = new decimal[31];
    }
}
