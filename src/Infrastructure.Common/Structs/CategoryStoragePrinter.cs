namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// Where a terminal prints and takes stock for one category (table SxCategoryStorageArea).
    /// </summary>
    public class CategoryStoragePrinter
    {
        public int CategoryID { get; set; }
        public int StorageAreaID { get; set; }
        public string Printer { get; set; }
        public string Printer2 { get; set; }
        public bool CombinedPrint { get; set; }
        public bool UseRecipeStorageArea { get; set; }
    }
}
