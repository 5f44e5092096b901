using System;
using System.Collections.Generic;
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
    public class DeliveryController
    {
        /// <summary>
        /// Loads deliveries with contact ID -1 and count 0 on a worker thread. What those two
        /// values select is decided by PosDelivery.LoadContactDeliveries.
        /// </summary>
        public async Task<List<POSDeliveryModel>> GetDataAsync()
        {
            var deliveryList = new List<POSDeliveryModel>();
            try
            {
                deliveryList = await Task.Run(() =>
                {
                    return GetDeliveriesForContact(-1,0);
                });
                return deliveryList;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get deliveries data async: ", ex);
                throw new Exception("Could not get deliveries data async", ex);
            }
        }
        /// <summary>
        /// This method will return a Delivery Contact object which is used as way to display
        /// elements for a Delivery on the UI
        /// </summary>
        /// <param name="pContactID"></param>
        /// <returns></returns>
        public static DeliveryContact GetDeliveryContact(int pContactID)
        {
            return PosDelivery.GetDeliveryContact(pContactID);
        }

        /// <summary>
        /// Gets the deliveries for a contact. The previous required amount of deliveries,
        /// sorted by date created, are returned by this method
        /// </summary>
        /// <param name="pContactID"></param>
        /// <param name="pCount"></param>
        /// <returns></returns>
        public static List<POSDeliveryModel> GetDeliveriesForContact(int pContactID, int pCount)
        {
            List<POSDeliveryModel> posDelList = new List<POSDeliveryModel>();
            // A null result from the load is treated as no deliveries, so the method always
            // returns a list.
            List<PosDeliveryModel> sdlDelList = PosDelivery.LoadContactDeliveries(pContactID, pCount);
            if (sdlDelList != null)
            {
                foreach (PosDeliveryModel sdlPosDel in sdlDelList)
                {
                    posDelList.Add(mapToModel(sdlPosDel));
                }
            }
            return posDelList;
        }

        /// <summary>
        /// This method returns list of previous deliveries for a given delivery ID
        /// </summary>
        /// <param name="pDeliveryID"></param>
        /// <returns></returns>
        public static List<string> GetPreviousDeliveryTexts(int pDeliveryID)
        {
            return PosDelivery.GetPreviousPOSDeliveryTexts(pDeliveryID);
        }

        /// <summary>
        /// Searches the sync_Contact table for name, surname, inhouse name and description
        /// Return list of delivery contact objects, which is used as way to display elements for a Delivery on the UI
        /// </summary>
        /// <param name="pCriteria"></param>
        /// <returns></returns>
        public static List<DeliveryContact> DeliveryPersonSearch(ContactSearchCriteria pCriteria)
        {
            return PosDelivery.PosDeliverySearchContact(pCriteria);
        }

        /// <summary>
        /// This method saves a Delivery to the database.
        /// There will be only one pos delivery. When saving a new one, it will overwrite the active
        /// one on the pos table
        /// </summary>
        /// <param name="pPosDelivery"></param>
        /// <param name="pActiveUserID"></param>
        /// <returns></returns>
        public static int SaveDelivery(POSDeliveryModel pPosDelivery, int pActiveUserID)
        {
            try
            {
                // Copies the UI model field for field into the storage model before saving;
                // Contact is passed by reference, not copied.
                PosDeliveryModel newSdlDelivery = new PosDeliveryModel
                {
                    DeliveryID = pPosDelivery.DeliveryID,
                    PosTabID = pPosDelivery.PosTabID,
                    ContactID = pPosDelivery.ContactID,
                    DateCreated = pPosDelivery.DateCreated,
                    SpecialRequirements = pPosDelivery.SpecialRequirements,
                    Contact = pPosDelivery.Contact
                };
                // Returns the integer result of Save2 unchanged. Failures are logged against the
                // active venue and rethrown wrapped.
                return PosDelivery.Save2(newSdlDelivery, pActiveUserID);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not save pos delivery: ", ex);
                throw new Exception("Could not save pos delivery", ex);
            }
        }
        /// <summary>
        /// Gets the pos Delivery based on the pos tab ID. Used for editing the pos tab
        /// </summary>
        /// <param name="pPosTabID"></param>
        /// <returns></returns>
        public static POSDeliveryModel GetDelivery(int pPosTabID)
        {
            // There is no null check here, so the mapping below depends on LoadByPosTabID
            // returning an object even when no delivery exists for the tab.
            PosDeliveryModel sdlDelivery = PosDelivery.LoadByPosTabID(pPosTabID);
            return mapToModel(sdlDelivery);
        }

        /// <summary>
        /// Mirrors the copy in SaveDelivery; a field added to one mapping needs adding to the
        /// other, or it will be lost on a round trip.
        /// </summary>
        private static POSDeliveryModel mapToModel(PosDeliveryModel pDelivery)
        {
            return new POSDeliveryModel
            {
                DeliveryID = pDelivery.DeliveryID,
                PosTabID = pDelivery.PosTabID,
                ContactID = pDelivery.ContactID,
                DateCreated = pDelivery.DateCreated,
                SpecialRequirements = pDelivery.SpecialRequirements,
                Contact = pDelivery.Contact
            };
        }
    }
}
