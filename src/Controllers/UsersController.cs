/*
 * Provides POS user data from SdlCache.Users, plus one write path for a user's float amount.
 * LoadAll filters the cache down to users authorised for the POS and maps them. GetDataAsync calls
 * it with pActiveOnly false on a thread-pool task, so inactive POS users are included. GetUser and
 * IsPosAdmin each look up a single user. UpdateUserFloat writes FloatAmount to SdUsers and, when a
 * row changes, sets the cached user list to null.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class UsersController
    {
        public async Task<List<POSUserModel>> GetDataAsync()
        {
            List<POSUserModel> Users = new List<POSUserModel>();

            try
            {
                Users = await Task.Run(() => LoadAll(false).ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get users data async: ", ex);
                throw new Exception("Could not get users data async", ex);
            }
            return Users;
        }

        public static List<POSUserModel> LoadAll(bool pActiveOnly)
        {
            List<POSUserModel> UsersList = new List<POSUserModel>();
            List<SdlUserModel> Users = new List<SdlUserModel>();

            if (pActiveOnly)
            {
                Users = SdlCache.Users.Where(U => U.IsActive == true).ToList();
            }
            else
            {
                // Here Users refers to the cache list itself. The Where and ToList below build a
                // new list, so filtering never alters the cache.
                Users = SdlCache.Users;
            }

            // Keeps a user only if LoginPassword is not exactly "CRS" (the compare is
            // case-sensitive) and AuthApps, converted to int, has the SHPOS bit set. A user whose
            // AuthApps holds only other bits gives 0 from the AND and is dropped.
            Users = Users.Where(U => String.Compare(U.LoginPassword, "CRS", false) != 0 && ((Convert.ToInt32(U.AuthApps) & (int)ShAppTypes.SHPOS) != 0)).ToList();

            foreach (SdlUserModel U in Users)
            {
                if (U != null)
                {
                    UsersList.Add(mapToModel(U));
                }
            }
            return UsersList.ToList();
        }

        /// <summary>
        /// Searches the whole cache without LoadAll's POS-authorisation and active filters, and
        /// returns null when no user has the ID.
        /// </summary>
        public static POSUserModel GetUser(int pUserID)
        {
            SdlUserModel U = SdlCache.Users.FirstOrDefault(us => us.UserID == pUserID);
            if (U == null)
            {
                return null;
            }

            return mapToModel(U);
        }

        /// <summary>
        /// Loads the user through SdlUser.Load rather than from SdlCache.Users, and consults the
        /// security check only for users who are not superusers.
        /// </summary>
        public static Boolean IsPosAdmin(int pUserID)
        {
            //Quick check to see if this user is a superuser
            if (SdlUser.Load(pUserID).IsSuperUser)
                return true;

            //Check to see if user has pos admin rights
            return (SdhUserSecurity.UserMayExecute(pUserID, 1000));
        }

        /// <summary>
        /// Returns false without touching the database when the amount or the user ID is zero or
        /// negative, so this method cannot set a float to 0. Returns true only when the update
        /// affects at least one row.
        /// </summary>
        public static bool UpdateUserFloat(decimal pFloatAmount, int pUserID)
        {
            bool Result = false;

            if (pFloatAmount <= 0 || pUserID <= 0)
            {
                return Result;
            }

            try
            {
                using (DatabaseHandlers.DatabaseInterface.IDatabase Dbh = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // The amount is bound as the @FloatAmount parameter, while the already-checked
                    // user ID is concatenated into the SQL text as its integer string.
                    string SQL = "UPDATE SdUsers SET FloatAmount =@FloatAmount WHERE UserID =" + pUserID.ToString();

                    Dbh.CreateCommand(SQL);
                    Dbh.AddParameter("@FloatAmount", DbType.Decimal, pFloatAmount, ParameterDirection.Input);
                    if (Dbh.ExecuteNonQuery() > 0)
                    {
                        Result = true;

                        //clear the cache so it will be refreshed
                        SdlCache.Users = null;
                    }
                }
            }
            catch (Exception ex)
            {

                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not update user float: ", ex);
                throw new Exception("Could not update user float", ex);
            }
            return Result;
        }

        /// <summary>
        /// Carries LoginPassword across as Password, alongside the name, float and authorisation
        /// fields.
        /// </summary>
        private static POSUserModel mapToModel(SdlUserModel pUser)
        {
            return new POSUserModel()
            {
                UserID = pUser.UserID,
                Firstname = pUser.Firstname,
                Lastname = pUser.Lastname,
                Password = pUser.LoginPassword,
                IsSuperUser = pUser.IsSuperUser,
                FloatControl = pUser.FloatControl,
                FloatAmount = pUser.FloatAmount,
                LoginName = pUser.LoginName,
                AuthApps = pUser.AuthApps
            };
        }
    }
}
