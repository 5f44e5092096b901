/*
 * Fetches the links between taxes and levies from SdhTaxes.GetTaxLevies and turns each into a
 * LevyTaxModel carrying its link, tax and levy IDs. All of the work runs in GetDataAsync on a
 * background task. Errors are logged for the active venue and rethrown wrapped in a new exception.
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
   public class LevyTaxController
    {
        public async Task<List<LevyTaxModel>> GetDataAsync()
        {
            List<LevyTaxModel> leviesList = new List<LevyTaxModel>();
            try
            {
                // No filtering is applied: every link the source returns is mapped, active or not.
                List<TaxLevyInfo> dataLists = await Task.Run(() => getTaxLevies().ToList());
                if(dataLists != null)
                {
                    foreach (TaxLevyInfo item in dataLists)
                    {
                        leviesList.Add(mapToModel(item));
                    }
                }
            }
            catch(Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get tax data async: ", ex, false);
                throw new Exception("Could not get tax data async",ex);
            }

            return leviesList;
        }

        /// <summary>
        /// Thin wrapper around SdhTaxes.GetTaxLevies, called only from the background task in
        /// GetDataAsync.
        /// </summary>
        private List<TaxLevyInfo> getTaxLevies()
        {
            return SdhTaxes.GetTaxLevies();
        }

        private LevyTaxModel mapToModel(TaxLevyInfo pLevy)
        {
            return new LevyTaxModel()
            {
                LinkID = pLevy.LinkID,
                TaxID = pLevy.TaxID,
                LevyID = pLevy.LevyID
            };
        }
    }
}
