/*
 * Builds the POS levy list from the levies held in SdlCache, keeping only those whose mIsActive
 * flag is set and copying each into a POSLevyModel. The filter and the copy both happen in
 * GetDataAsync. Any failure is logged against the active venue and rethrown wrapped in a new
 * exception.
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
    public class LeviesController
    {
        public async Task<List<POSLevyModel>> GetDataAsync()
        {
            List<POSLevyModel> levyList = new List<POSLevyModel>();
            try
            {
                // ToList materialises the filtered cache inside the background task, so the list
                // is fixed before the mapping loop starts. An empty cache yields an empty result.
                List<LevyInfo> datalist = await Task.Run(() => SdlCache.Levies.Where(T => T.mIsActive).ToList());
                if(datalist != null)
                {
                    foreach (LevyInfo item in datalist)
                    {
                        levyList.Add(mapToModel(item));
                    }
                }

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get levies data async: ", ex, false);
                throw new Exception("Could not get levies data async",ex);
            }

            return levyList;
        }

        /// <summary>
        /// Copies each m-prefixed field one to one, including TransExist and the ESD tax category
        /// code.
        /// </summary>
        private POSLevyModel mapToModel(LevyInfo pLevy)
        {
            return new POSLevyModel()
            {
                LevyID = pLevy.mLevyID,
                VenueID = pLevy.mVenueID,
                Name = pLevy.mName,
                Description = pLevy.mDescription,
                AmountType = pLevy.mAmountType,
                Amount = pLevy.mAmount,
                AccomOnly = pLevy.mAccomOnly,
                IsActive = pLevy.mIsActive,
                TransExist = pLevy.mTransExist,
                ESDTaxCategoryCode = pLevy.mESDTaxCategoryCode
            };
        }
    }
}
