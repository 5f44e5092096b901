namespace StandalonePOS.Models
{
    /// <summary>
    /// Links a user to an application security entry by ID.
    /// </summary>
    public class POSAppSecurityModel
    {
        public int LinkID { get; set; }
        public int UserID { get; set; }
        public int AppSecurityID { get; set; }
    }
}
