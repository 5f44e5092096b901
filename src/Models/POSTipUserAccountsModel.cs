/*
 * Pairs an account with a user and a display name.
 */
namespace StandalonePOS.Models
{
    public class POSTipUserAccountsModel
    {
        public int AccountID { get; set; }
        public int UserID { get; set; }
        public string Name { get; set; }
    }
}
