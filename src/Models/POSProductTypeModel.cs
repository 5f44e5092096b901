using Infrastructure.Common.Enums;
using System;
using System.Collections.Generic;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Represents a Category
    /// </summary>
    public class POSProductTypeModel
    {
        /// <summary>
        /// ProductTypeID is the category key, the same ID that POSCategoryModel uses.
        /// </summary>
        public int ProductTypeID { get; set; }
        public ProductTypeTypes ProductTypeType { get; set; }
        public int VenueID { get; set; }
        public bool IsActive { get; set; }
        public string Printer { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool BlockPOS { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// These are lists of IDs and may be null if the server leaves them out.
        /// </summary>
        public List<int> SalesDepartments { get; set; }
        public List<int> StorageAreas { get; set; }
        public bool IsMiniBar { get; set; }
        public bool IsReturnedCategory { get; set; }
    }
}
