using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using System;
using System.Data;

namespace SdlUtils
{
    /// <summary>
    /// Users (SdUsers), read through SdlCache.Users.
    /// </summary>
    public static partial class SdlUser
    {
        /// <summary>"Firstname Lastname" of a user; "" for an unknown user.</summary>
        public static string GetUserFirstLastName(int pUserID)
        {
            SdlUserModel lUser = Load(pUserID);
            return lUser == null ? "" : (lUser.Firstname + " " + lUser.Lastname).Trim();
        }

        /// <summary>A user, or null.</summary>
        public static SdlUserModel GetUserFromUserID(int pUserID)
        {
            return Load(pUserID);
        }

        /// <summary>A user, or null.</summary>
        public static SdlUserModel Load(int pUserID)
        {
            return SdlCache.Users.Find(u => u.UserID == pUserID);
        }

        /// <summary>Sets a user's float amount and clears the users cache.</summary>
        public static bool UpdateFloatAmount(decimal pFloatAmount, int pUserID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("UPDATE SdUsers SET FloatAmount=@FloatAmount WHERE UserID=@UserID");
                    lDB.AddParameter("@FloatAmount", DbType.Decimal, pFloatAmount, ParameterDirection.Input);
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                    bool lResult = lDB.ExecuteNonQuery() > 0;
                    SdlCache.Users = null;
                    return lResult;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update the float amount of user " + pUserID, ex);
                return false;
            }
        }

        /// <summary>The name a user is shown by: "Firstname Lastname".</summary>
        public static string UserDisplayName(int pUserID)
        {
            return GetUserFirstLastName(pUserID);
        }

        /// <summary>The user a waiter name ("Firstname Lastname" or login name, case ignored) names; -1 when none.</summary>
        public static int GetEmployeeID(string pWaiterName)
        {
            string lName = (pWaiterName ?? "").Trim();
            SdlUserModel lUser = SdlCache.Users.Find(u => string.Equals((u.Firstname + " " + u.Lastname).Trim(), lName, StringComparison.OrdinalIgnoreCase)
                                                         || string.Equals(u.LoginName, lName, StringComparison.OrdinalIgnoreCase));
            return lUser == null ? -1 : lUser.UserID;
        }
    }
}
