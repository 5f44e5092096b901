namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// How a product is shown on a POS button.
    /// </summary>
    public struct ProductDisplayStruct
    {
        public string Name { get; set; }
        /// <summary>
        /// -1 when the display is not tied to a single storage area.
        /// </summary>
        public int StorageAreaID { get; set; }
        public bool IsStockItem { get; set; }
        public decimal StockOnHand { get; set; }
        public string PriceText { get; set; }
        public string Barcode { get; set; }
    }
}
