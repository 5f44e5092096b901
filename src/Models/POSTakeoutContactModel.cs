/*
 * Contact details kept for a takeout customer: a title ID, names, cell number, email and a
 * PersonalAuth flag, with no behaviour of its own.
 */
namespace StandalonePOS.Models
{
    public class POSTakeoutContactModel
    {
        public int ContactID { get; set; }
        public int TitleID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CellNo { get; set; }
        public string Email { get; set; }
        public bool PersonalAuth { get; set; }
    }
}
