/*
 * Link between a product type and a tax, with a flag marking the main-category link.
 */
namespace StandalonePOS.Models
{
    public class POSProductTypeTaxModel
    {
        public int LinkID { get; set; }
        public int ProductTypeID { get; set; }
        public int TaxID { get; set; }
        public bool IsMainCategory { get; set; }
    }
}
