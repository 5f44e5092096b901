/*
 * Builds the list of active payment types for the POS by filtering the cached
 * SdlCache.PaymentTypes and mapping each entry to a POSPaymentTypeModel. GetDataAsync runs the
 * synchronous GetPOSPaymentTypes on a thread-pool task. On failure it logs against the active
 * venue and rethrows the error wrapped in a new Exception.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class PaymentTypesController
    {
        #region Methods

        public async Task<List<POSPaymentTypeModel>> GetDataAsync()
        {
            List<POSPaymentTypeModel> POSpaymentTypes = new List<POSPaymentTypeModel>();

            try
            {
                POSpaymentTypes = await Task.Run(() => GetPOSPaymentTypes());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get payment types data async: ", ex);
                throw new Exception("Could not get payment types data async", ex);
            }
            return POSpaymentTypes;
        }

        public static List<POSPaymentTypeModel> GetPOSPaymentTypes()
        {
            List<POSPaymentTypeModel> POSpaymentTypeList = new List<POSPaymentTypeModel>();
            // Inactive types are dropped here, so every returned model has IsActive true. The
            // Where runs directly on the cache, so SdlCache.PaymentTypes must not be null when
            // this line runs.
            List<SdlPaymentTypeModel> paymentTypes = SdlCache.PaymentTypes.Where(PT => PT.IsActive == true).ToList();

            // ToList returns a list and not null, so an empty cache reaches the loop and yields an
            // empty result.
            if (paymentTypes != null)
            {
                foreach (SdlPaymentTypeModel PT in paymentTypes)
                {
                    POSpaymentTypeList.Add(mapToModel(PT));
                }
            }

            // ToList hands back a new copy of the built list.
            return POSpaymentTypeList.ToList();
        }

        /// <summary>
        /// Copies seven fields one-to-one, with no conversion or defaulting.
        /// </summary>
        private static POSPaymentTypeModel mapToModel(SdlPaymentTypeModel pPaymentType)
        {
            return new POSPaymentTypeModel()
            {
                PaymentTypeID = pPaymentType.PaymentTypeID,
                Name = pPaymentType.Name,
                Description = pPaymentType.Description,
                DispSelection = pPaymentType.DispSelection,
                PosSelectable = pPaymentType.PosSelectable,
                ShowAsRefund = pPaymentType.ShowAsRefund,
                IsActive = pPaymentType.IsActive
            };
        }

        #endregion
    }
}
