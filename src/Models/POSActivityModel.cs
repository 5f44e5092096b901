using System.ComponentModel.DataAnnotations;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Denotes an Activity created by a POS user. These Activities are logged and then
    /// stored in an Activity table in the database.
    /// </summary>
    public class POSActivityModel
    {
        /// <summary>
        /// Describes what the Activity was about.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Describes what POS window the activity was created in.
        /// </summary>
        public ActivityCategory Category { get; set; }

        /// <summary>
        /// No meaning is set here; the value is passed through with the activity.
        /// </summary>
        public int Tag { get; set; }

        public int ActiveUserID { get; set; }

    }
}
