/*
 * Link row pairing a levy with a tax by their IDs.
 */
namespace StandalonePOS.Models
{
    public class LevyTaxModel
    {
        public int LinkID { get; set; }
        public int LevyID { get; set; }
        public int TaxID { get; set; }
    }
}
