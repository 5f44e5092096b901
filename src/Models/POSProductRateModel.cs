using System.ComponentModel.DataAnnotations;

namespace StandalonePOS.Models
{
    /// <summary>
    /// One row of rates for a product in one month and year. The prices are strings as the server
    /// sends them.
    /// </summary>
    public class POSProductRateModel
    {
        public int MonthRateID { get; set; }
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public int VenueID { get; set; }
        public int MonthVal { get; set; }
        public int YearVal { get; set; }
        public int RateType { get; set; }
        public int RateNameID { get; set; }
        public bool IsActive { get; set; }
        public bool IsPackage { get; set; }

        /// <summary>
        /// Adult1 to Adult8 and Adult9p hold one rate per occupant count, with Adult9p applying
        /// from nine upward.
        /// </summary>
        public string Adult1 { get; set; }
        public string Adult2 { get; set; }
        public string Adult3 { get; set; }
        public string Adult4 { get; set; }
        public string Adult5 { get; set; }
        public string Adult6 { get; set; }
        public string Adult7 { get; set; }
        public string Adult8 { get; set; }
        public string Adult9p { get; set; }
        public string Child1 { get; set; }
        public string Child2 { get; set; }
        public string Child3 { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// The pp suffix fields are per-person prices, separate from the occupancy rates above.
        /// </summary>
        public string Adultpp { get; set; }
        public string Child1pp { get; set; }
        public string Child2pp { get; set; }
        public string Child3pp { get; set; }
        public string Quantity { get; set; }
        public string InvoiceDescription { get; set; }
        public int ChargeOnExtra { get; set; }
    }
}
