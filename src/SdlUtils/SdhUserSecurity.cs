using Infrastructure.Common.Structs;
using LordaliaLibrary.Base;
using System.Collections.Generic;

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
            return Utils.CountRows("SxUserAppSecurity", "WHERE UserID=@UserID AND AppSecuretyID=@SecurityID", null, ("@UserID", pUserID), ("@SecurityID", pSecurityID)) > 0;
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
