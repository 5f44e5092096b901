/*
 * One levy's definition for the POS: its venue, name and description, an Amount applied according
 * to LevyAmountTypes, accommodation-only and active flags, whether transactions exist, and a tax
 * category code.
 */
using Infrastructure.Common.Enums;

namespace StandalonePOS.Models
{
    public class POSLevyModel
    {
        public int LevyID { get; set; }
        public int VenueID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public LevyAmountTypes AmountType { get; set; }
        public double Amount { get; set; }
        public bool AccomOnly { get; set; }
        public bool IsActive { get; set; }
        public bool TransExist { get; set; }
        public string ESDTaxCategoryCode { get; set; }
    }
}
