/*
 * Exposes the payment devices held in SdlCache.PaymentDevices as POSPaymentDeviceModel lists.
 * GetAllPaymentDevices maps every device. GetActivePaymentDevices keeps only those with IsActive
 * set. Both share mapToModel. GetDataAsync runs GetAllPaymentDevices inside Task.Run, so the async
 * path returns inactive devices as well. Failures there are logged against the active venue and
 * rethrown, wrapped.
 */
using Infrastructure.Common.Models;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Common.Utilities;

namespace StandalonePOS.Controllers
{
    public class PaymentDevicesController
    {
        /// <summary>
        /// Asynchronous: Gets all the Payment Devices Data.
        /// </summary>
        /// <returns>A list of type POSPaymentDeviceModel.</returns>
        public async Task<List<POSPaymentDeviceModel>> GetDataAsync()
        {
            // The task result replaces this list. On failure the catch rethrows, so this empty
            // list is never returned.
            var vPaymentDevices = new List<POSPaymentDeviceModel>();
            try
            {
                // Exceptions from the cache read or mapping surface at this await and are handled
                // by the catch.
                vPaymentDevices = await Task.Run(() =>
                {
                    return GetAllPaymentDevices().ToList();
                });
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get payment devices data async: ", ex);
                throw new Exception($"Could not get payment devices data async", ex);
            }
            return vPaymentDevices;
        }

        /// <summary>
        /// Gets all the payment devices (active and inactive).
        /// </summary>
        /// <returns>All Payment Devices.</returns>
        public static List<POSPaymentDeviceModel> GetAllPaymentDevices()
        {
            List<POSPaymentDeviceModel> vPaymentDevices = new List<POSPaymentDeviceModel>();

            // ToList copies the cache contents into a separate list before mapping, with no filter
            // on IsActive.
            var vPaymentDevicesList = SdlCache.PaymentDevices.ToList();
            if (vPaymentDevicesList != null)
            {
                foreach (var vPaymentDevice in vPaymentDevicesList)
                {
                    vPaymentDevices.Add(mapToModel(vPaymentDevice));
                }
            }
            // Contains one model per cached device, in cache order.
            return vPaymentDevices;
        }

        /// <summary>
        /// Gets the active payment devices.
        /// </summary>
        /// <returns>All the active payment devices.</returns>
        public static List<POSPaymentDeviceModel> GetActivePaymentDevices()
        {
            List<POSPaymentDeviceModel> vPaymentDevices = new List<POSPaymentDeviceModel>();

            // The same snapshot as GetAllPaymentDevices. Filtering happens in the loop below
            // rather than in the query.
            var vPaymentDevicesList = SdlCache.PaymentDevices.ToList();
            if (vPaymentDevicesList != null)
            {
                foreach (var vPaymentDevice in vPaymentDevicesList)
                {
                    // Devices with IsActive false are skipped. Example: three cached devices with
                    // one inactive yield two models.
                    if (vPaymentDevice.IsActive)
                    {
                        vPaymentDevices.Add(mapToModel(vPaymentDevice));
                    }
                }
            }
            return vPaymentDevices;
        }

        /// <summary>
        /// Maps the SdlPaymentDevicesModel model to a POSPaymentDeviceModel model.
        /// </summary>
        /// <param name="pDevice">Device.</param>
        /// <returns>A POSPaymentDeviceModel model.</returns>
        private static POSPaymentDeviceModel mapToModel(SdlPaymentDevicesModel pDevice)
        {
            // Only the ID, ModelID, Name and PortNumber are copied. The source's IsActive value is
            // not part of the mapped model, so results from the two lists cannot be told apart by
            // it.
            return new POSPaymentDeviceModel()
            {
                PaymentDeviceID = pDevice.PaymentDeviceID,
                ModelID = pDevice.ModelID,
                Name = pDevice.Name,
                PortNumber = pDevice.PortNumber
            };
        }
    }
}
