/*
 * Builds the POS list of payout reasons from SdlPayoutReason.GetPayoutReasons and maps each one to
 * a POSPayoutReasonModel holding its ID, reason text and active flag. GetDataAsync moves this work
 * onto a thread-pool task. If it fails, the error is logged against the active venue and rethrown
 * wrapped in a new Exception.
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
    public class PayoutReasonsController
    {
        #region Methods

        public async Task<List<POSPayoutReasonModel>> GetDataAsync()
        {
            List<POSPayoutReasonModel> POSPayoutReasons = new List<POSPayoutReasonModel>();

            try
            {
                POSPayoutReasons = await Task.Run(() => GetPayoutReasons());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get payout reasons data async: ", ex);
                throw new Exception("Could not get payout reasons data async", ex);
            }
            return POSPayoutReasons;
        }

        public static List<POSPayoutReasonModel> GetPayoutReasons()
        {
            List<POSPayoutReasonModel> POSPayoutReasonsList = new List<POSPayoutReasonModel>();
            // No IsActive filter is applied here, unlike for payment types and storage areas, so
            // inactive reasons are returned too, with their flag carried through for the caller.
            List<SdlPayoutReasonModel> payoutReasons = SdlPayoutReason.GetPayoutReasons().ToList();

            if (payoutReasons != null)
            {
                foreach (SdlPayoutReasonModel PR in payoutReasons)
                {
                    POSPayoutReasonsList.Add(mapToModel(PR));
                }
            }

            // Returns a fresh copy of the built list, which is empty when there are no reasons.
            return POSPayoutReasonsList.ToList();
        }

        /// <summary>
        /// Maps only the ID, reason text and active flag.
        /// </summary>
        private static POSPayoutReasonModel mapToModel(SdlPayoutReasonModel pPayoutReason)
        {
            return new POSPayoutReasonModel()
            {
                PayoutID = pPayoutReason.PayoutID,
                Reason = pPayoutReason.Reason,
                IsActive = pPayoutReason.IsActive
            };
        }

        #endregion
    }
}
