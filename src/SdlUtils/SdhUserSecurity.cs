using Infrastructure.Common.Structs;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// The rights users hold (SxUserAppSecurity).
    /// </summary>
    public static partial class SdhUserSecurity
    {
        /// <summary>True when the user holds the right.</summary>
        public static bool UserMayExecute(int pUserID, int pSecurityID)
        {
            return SdlCache.LoadList("SELECT COUNT(*) FROM SxUserAppSecurity WHERE UserID=@UserID AND AppSecuretyID=@SecurityID",
                (db, r) => db.SQLGetId(r, 0), ("@UserID", pUserID), ("@SecurityID", pSecurityID)).FirstOrDefault() > 0;
        }

        /// <summary>Every SxUserAppSecurity row.</summary>
        public static IEnumerable<UserAppSecurityInfo> GetAllUsersSecurityValues()
        {
            return SdlCache.LoadList("SELECT LinkID, UserID, AppSecuretyID FROM SxUserAppSecurity", (db, r) => new UserAppSecurityInfo
            {
                LinkID = db.SQLGetId(r, 0),
                UserID = db.SQLGetId(r, 1),
                AppSecurityID = db.SQLGetId(r, 2)
            });
        }
    }
}
