using System;
using System.Security.Principal;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Session data kept after login; SessionTokenName and SessionToken together give the auth
    /// header.
    /// </summary>
    public class POSLoginSessionModel
    {
        public int SessionLordaliaUserID { get; set; }
        public int SessionLordaliaVenueID { get; set; }
        public string Role { get; set; }
        public string SessionTokenName { get; set; }
        public string SessionToken { get; set; }
        public string SessionStatus { get; set; }
        public DateTime SessionDateTime { get; set; }
        /// <summary>
        /// An interface type, so Json.NET cannot deserialise it without a concrete type.
        /// </summary>
        public IIdentity Identity { get; set; }
    }
}
