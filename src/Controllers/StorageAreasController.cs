/*
 * Gives the POS the active storage areas by filtering SdlCache.StorageAreas and mapping each entry
 * to a POSStorageAreaModel. GetDataAsync runs GetPOSStorageAreas on a thread-pool task. Any
 * exception is logged against the active venue and rethrown wrapped in a new Exception.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class StorageAreasController
    {
        #region Methods

        public async Task<List<POSStorageAreaModel>> GetDataAsync()
        {
            List<POSStorageAreaModel> storageAreasList = new List<POSStorageAreaModel>();

            try
            {
                storageAreasList = await Task.Run(() => GetPOSStorageAreas());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get storage areas data async: ", ex);
                throw new Exception("Could not get storage areas data async", ex);
            }
            return storageAreasList;
        }

        public static List<POSStorageAreaModel> GetPOSStorageAreas()
        {
            List<POSStorageAreaModel> storageAreasList = new List<POSStorageAreaModel>();
            List<StorageAreaModel> storageAreasData = new List<StorageAreaModel>();

            // Only areas with IsActive true are kept, so the IsActive value in every returned
            // model is true. The query needs SdlCache.StorageAreas to be non-null.
            storageAreasData = SdlCache.StorageAreas.Where(S => S.IsActive == true).ToList();

            if (storageAreasData != null)
            {
                foreach (StorageAreaModel STO in storageAreasData)
                {
                    storageAreasList.Add(mapToModel(STO));
                }
            }

            // Returns the built list itself, not a copy, and an empty list when no area is active.
            return storageAreasList;
        }

        /// <summary>
        /// Copies the area ID, name and active flag, with no other data.
        /// </summary>
        private static POSStorageAreaModel mapToModel(StorageAreaModel pArea)
        {
            return new POSStorageAreaModel()
            {
                AreaID = pArea.AreaID,
                Name = pArea.Name,
                IsActive = pArea.IsActive
            };
        }

        #endregion
    }
}
