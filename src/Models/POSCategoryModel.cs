using Infrastructure.Common.Enums;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Represents a Category
    /// </summary>
    public class POSCategoryModel
    {
        /// <summary>
        /// The category key, named ProductTypeID to match POSProductTypeModel.
        /// </summary>
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int StorageAreaID { get; set; }
        public bool BlockPOS { get; set; }
        public int VenueID { get; set; }
    }
}
