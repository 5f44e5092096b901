/*
 * Tax definition with a base percentage, plus a rule made of a day count, a rule percentage, an
 * active flag and whether packages are included.
 */
namespace StandalonePOS.Models
{
    public class POSTaxModel
    {
        public int TaxID { get; set; }
        public int RuleDays { get; set; }
        public string Name { get; set; }
        public double Percentage { get; set; }
        public double RulePercentage { get; set; }
        public bool RuleActive { get; set; }
        public bool RuleInclPackages { get; set; }
        public bool IsActive { get; set; }
    }
}
