using System;
using System.Collections.Generic;

namespace StandalonePOS.Models
{
    /// <summary>
    /// A named rate list; ProductIDs and ProductTypeIDs hold the products and categories it covers.
    /// </summary>
    public class POSRateModel
    {
        public int RateNameID { get; set; }
        public int VenueID { get; set; }
        public bool IsActive { get; set; }
        public bool IsPackage { get; set; }
        public bool IsInternet { get; set; }
        public bool HasChanged { get; set; }
        public bool IsMonthRate { get; set; }
        public DateTime LastDate { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid WebGUID { get; set; }
        public bool ConfOnlyRate { get; set; }
        public string PackageDetails { get; set; }
        /// <summary>
        /// LinkedRateID and LinkedWithRuleID tie this rate to another rate and a rule by ID.
        /// </summary>
        public int LinkedRateID { get; set; }
        public int LinkedWithRuleID { get; set; }
        public bool IsChargeMonthlyRate { get; set; }
        public List<int> ProductIDs { get; set; }
        public List<int> ProductTypeIDs { get; set; }
    }
}
