/*
 * Maps the records returned by SdhUserSecurity.GetAllUsersSecurityValues into POSAppSecurityModel
 * objects, and checks whether one user is linked to one app security by counting matching rows.
 * GetDataAsync runs the blocking fetch on a thread-pool task, maps each record through mapToModel,
 * and logs then rethrows any failure.
 */
using AutoMapper;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Logging;
using RestSharp;
using SBase;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class AppSecuritiesController
    {
        public async Task<List<POSAppSecurityModel>> GetDataAsync()
        {
            List<POSAppSecurityModel> securityList = new List<POSAppSecurityModel>();

            try
            {
                // Task.Run runs the synchronous fetch and ToList off the caller's thread, so the
                // whole list is built before the loop starts.
                foreach (var oAppSecInfo in await Task.Run(() => SdhUserSecurity.GetAllUsersSecurityValues().ToList()))
                {
                    securityList.Add(mapToModel(oAppSecInfo));
                }
            }
            catch (Exception ex) {

                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Other, "Could not get app security data async", ex);
                // The original error stays as InnerException, and the caller gets no partial list.
                throw new Exception("Could not get app security data async", ex);

            }



            return securityList;
        }

        public static bool UserPOSAppSecurityExist(int pActiveUserID, int pAppSecurityID)
        {
            // True when at least one row matches both IDs, so duplicate rows still give true; user
            // 5 and security 3 give " WHERE UserID=5 AND AppSecuretyID=3".
            return Utils.CountRows("SxUserAppSecurity", " WHERE UserID=" + pActiveUserID + " AND AppSecuretyID=" + pAppSecurityID) > 0;
        }

        /// <summary>
        /// Copies only LinkID, UserID and AppSecurityID.
        /// </summary>
        private POSAppSecurityModel mapToModel(UserAppSecurityInfo pSecurity)
        {
            return new POSAppSecurityModel
            {
                LinkID = pSecurity.LinkID,
                UserID = pSecurity.UserID,
                AppSecurityID = pSecurity.AppSecurityID
            };
        }

    }
}
