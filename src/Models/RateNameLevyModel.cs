/*
 * Link row tying a levy to a rate name, with an integer levy rate type.
 */
namespace StandalonePOS.Models
{
    public class RateNameLevyModel
    {
        public int LinkID { get; set; }
        public int RateNameID { get; set; }
        public int LevyID { get; set; }
        public int LevyRateType { get; set; }
    }
}
