/*
 * Turns the title lookup list in SdlCache.LuLookupTitles into POSTitleModel entries carrying name,
 * ID and active flag. GetPOSLookupTitles does the copy synchronously and is also public.
 * GetDataAsync runs it on a background task and logs, then wraps, any error for the active venue.
 */
using System;
using StandalonePOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;
using Infrastructure.Common.Models;


namespace StandalonePOS.Controllers
{
    public class TitlesController
    {
        public async Task<List<POSTitleModel>> GetDataAsync()
        {
            List<POSTitleModel> titleList = new List<POSTitleModel>();
            try
            {
                titleList = await Task.Run(() => GetPOSLookupTitles().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get titles data async: ", ex, false);
                throw new Exception("Could not get titles data async", ex);
            }
            return titleList;
        }

        public static List<POSTitleModel> GetPOSLookupTitles()
        {
            List<POSTitleModel> titleList = new List<POSTitleModel>();
            List<SdlLookupElement> titleLists = new List<SdlLookupElement>();
            // Every element of the lookup list is taken, inactive ones included. IsActive is
            // passed on so callers can check it.
            titleLists = SdlCache.LuLookupTitles.List.ToList();
            if (titleLists != null)
            {
                foreach (SdlLookupElement item in titleLists)
                {
                    titleList.Add(mapToModel(item));
                }
            }
            return titleList;
        }

        /// <summary>
        /// The lookup's lower-case name field maps to Name; ID and IsActive are copied across
        /// unchanged.
        /// </summary>
        private static POSTitleModel mapToModel(SdlLookupElement pTitle)
        {
            return new POSTitleModel()
            {
                Name = pTitle.name,
                ID = pTitle.ID,
                IsActive = pTitle.IsActive
            };
        }
    }
}
