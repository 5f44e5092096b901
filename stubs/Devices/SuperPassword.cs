// Stand-in for the vendor's support sign-in service, which hands out a venue's super password.
// That service is not rebuilt here: this stand-in gives no password, so no support login passes.
namespace LordaliaLibrary.Base
{
    public partial class Utils
    {
        /// <summary>The vendor's support password for a venue; empty when there is none (always, here).</summary>
        public static string GetSuperPassword(int pVenueID)
        {
            return "";
        }
    }
}
