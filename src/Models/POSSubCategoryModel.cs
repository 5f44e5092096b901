namespace StandalonePOS.Models
{
    /// <summary>
    /// A subcategory within a category, given by ProductTypeID.
    /// </summary>
    public class POSSubCategoryModel
    {
        public int SubCategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ProductTypeID { get; set; }
        /// <summary>
        /// Sort position for online ordering, separate from terminal display sequences.
        /// </summary>
        public int OnlineOrderingDisplayIndex { get; set; }
        public int StorageAreaID { get; set; }
    }
}
