/*
 * Turns the revenue centers reported by SdhTransaction into POS revenue center models.
 * GetDataAsync runs GetPOSRevenueCenters on a thread-pool thread and, on failure, logs against the
 * active venue and rethrows wrapped. GetPOSRevenueCenters maps each PosRevenueStruct through
 * mapToModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Base;
using Logging;

using StandalonePOS.Models;
using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers
{
    public class POSRevenueCentersController
    {
        public async Task<List<POSRevenueCenterModel>> GetDataAsync()
        {
            var list = new List<POSRevenueCenterModel>();
            try
            {
                list = await Task.Run(() =>
                {
                    return GetPOSRevenueCenters().ToList();
                });
                return list;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get pos revenue centers data async: ", ex);
                throw new Exception("Could not get pos revenue centers data async", ex);
            }
        }

        public static List<POSRevenueCenterModel> GetPOSRevenueCenters()
        {
            List<POSRevenueCenterModel> returnList = new List<POSRevenueCenterModel>();
            // Every revenue center is returned in source order, and IsActive is copied into the
            // model rather than used as a filter.
            List<SdhTransaction.PosRevenueStruct> sdlRevenueCenters = SdhTransaction.GetRevenueCenters().ToList();
            if (sdlRevenueCenters != null)
            {
                foreach (SdhTransaction.PosRevenueStruct revCenter in sdlRevenueCenters)
                {
                    returnList.Add(mapToModel(revCenter));
                }
            }
            return returnList;
        }

        private static POSRevenueCenterModel mapToModel(SdhTransaction.PosRevenueStruct pRevenueCenter)
        {
            // Each struct field is copied one to one, including the IsActive, Accomodation,
            // Conference and POS flags exactly as the struct holds them.
            return new POSRevenueCenterModel
            {
                PosRevenueID = pRevenueCenter.PosRevenueID,
                Name = pRevenueCenter.Name,
                IsActive = pRevenueCenter.IsActive,
                Accomodation = pRevenueCenter.Accomodation,
                Conference =  pRevenueCenter.Conference,
                POS = pRevenueCenter.POS
            };
        }
    }
}
