namespace StandalonePOS.Models
{
    /// <summary>
    /// Per-terminal behaviour flags, printing setup, a default rate and a default payment device.
    /// </summary>
    public class POSPosTerminalModel
    {
        /// <summary>
        /// The rate list this terminal prices by, matching POSRateModel.RateNameID.
        /// </summary>
        public int RateNameID { get; set; }
        public int VenueID { get; set; }
        public string TermName { get; set; }
        public int POSTerminalID { get; set; }
        public string TerminalNo { get; set; }
        public int RevGroup { get; set; }
        public bool ShowCategoryProductsOnly { get; set; }
        public bool ShowProductsPrice { get; set; }
        public bool ShowProductsCode { get; set; }
        public bool UseWordInvoice { get; set; }
        public bool AddTextMessageOnProcess { get; set; }
        public bool ForceCoversOnNewTable { get; set; }
        public bool CashDrawerExist { get; set; }
        public bool PermitDuplicateTables { get; set; }
        public bool ShowSeparator { get; set; }
        public bool DisableSales { get; set; }
        public bool ShowStock { get; set; }
        public string CombinedPrinter { get; set; }
        public bool DescendingOrder { get; set; }
        public bool UsePredefinedTables { get; set; }
        /// <summary>
        /// The name is kept as it is spelled, because Json.NET binds by property name.
        /// </summary>
        public int ChequeRaplacementID { get; set; }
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
        public bool PrintLocal { get; set; }
        public bool OpenCashDrawerAllPayments { get; set; }
        public int DefaultPaymentDeviceID { get; set; }
        public bool TakeoutsRequireContactDetails { get; set; }
        /// <summary>
        /// long, so the ID may go beyond the int range.
        /// </summary>
        public long ZapperSiteID { get; set; }
        public string ScalePort { get; set; }
    }
}
