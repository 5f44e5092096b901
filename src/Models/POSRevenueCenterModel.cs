namespace StandalonePOS.Models
{
    /// <summary>
    /// Flags show which areas of the business use this revenue centre.
    /// </summary>
    public class POSRevenueCenterModel
    {
        public int PosRevenueID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool Accomodation { get; set; }
        public bool Conference { get; set; }
        public bool POS { get; set; }
    }
}
