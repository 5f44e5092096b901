namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The contact a delivery goes to.
    /// </summary>
    public class DeliveryContact
    {
        public int ContactID { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string CellNo { get; set; }
        public string Email { get; set; }
    }
}
