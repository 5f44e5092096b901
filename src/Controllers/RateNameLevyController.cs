/*
 * Loads the links between rate names and levies from SdhLevies.GetRateNameLevies. Each link
 * becomes a RateNameLevyModel with its link ID, rate name ID, levy ID and LevyRateType. The call
 * runs on a background task inside GetDataAsync. Any exception is logged against the active venue
 * and rethrown wrapped with its own message.
 */
using System;
using StandalonePOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Controllers
{
    public class RateNameLevyController
    {
        public async Task<List<RateNameLevyModel>> GetDataAsync()
        {
            List<RateNameLevyModel> levyList = new List<RateNameLevyModel>();
            try
            {
                // All returned links are mapped, in the order SdhLevies returns them, with no
                // filtering.
                List<RateNameLevyInfo> datalist = await Task.Run(() => SdhLevies.GetRateNameLevies().ToList());
                if (datalist != null)
                {
                    foreach (RateNameLevyInfo item in datalist)
                    {
                        levyList.Add(mapToModel(item));
                    }
                }

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get ratename levies data async: ", ex, false);
                throw new Exception("Could not get ratename levies data async",ex);
            }

            return levyList;
        }

        /// <summary>
        /// LevyRateType is copied unchanged alongside the three IDs.
        /// </summary>
        private RateNameLevyModel mapToModel(RateNameLevyInfo pLevy)
        {
            return new RateNameLevyModel()
            {
                LinkID = pLevy.LinkID,
                RateNameID = pLevy.RateNameID,
                LevyID = pLevy.LevyID,
                LevyRateType = pLevy.LevyRateType
            };
        }
    }
}
