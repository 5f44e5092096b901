namespace StandalonePOS.Models
{
    /// <summary>
    /// Container for the per-terminal ordering of categories, subcategories and products.
    /// </summary>
    public class POSDisplaySequenceModel
    {
        public class CategoryDisplaySequenceModel
        {
            public int CategoryDisplaySequenceID { get; set; }
            public int CategoryID { get; set; }
            public int TerminalID { get; set; }
            /// <summary>
            /// Sort position within a terminal, and within a category for subcategories.
            /// </summary>
            public int DisplayIndex { get; set; }
        }

        public class SubCategoryDisplaySequenceModel
        {
            public int SubCategoryDisplaySequenceID { get; set; }
            public int TerminalID { get; set; }
            public int CategoryID { get; set; }
            public int SubCategoryID { get; set; }
            public int DisplayIndex { get; set; }
        }

        public class ProductsDisplaySequenceModel
        {
            public int DisplaySequenceProductID { get; set; }
            public int TerminalID { get; set; }
            public int ProductID { get; set; }
            public int CategoryID { get; set; }
            public int SubCategoryID { get; set; }
            public int DisplayIndex { get; set; }
            /// <summary>
            /// Marks whether this ordering row has already been stored.
            /// </summary>
            public bool Saved { get; set; }
        }
    }
}
