/*
 * Reads the cached interface settings from SdlCache and copies them into a POSInterfaceModel for
 * the POS side. GetDataAsync runs the synchronous GetInterfaceInfo on a thread-pool task, and
 * GetInterfaceInfo passes the cached object to mapToModel. Both layers log a failure against the
 * active venue and rethrow it wrapped in a new Exception, so a mapping error is logged twice and
 * reaches the caller wrapped twice. When the cache holds no interface settings, an empty model is
 * returned instead of null.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class InterfaceController
    {
        #region Methods

        public async Task<POSInterfaceModel> GetDataAsync()
        {
            POSInterfaceModel interfaceInfo = new POSInterfaceModel();

            try
            {
                interfaceInfo = await Task.Run(() => GetInterfaceInfo());
            }
            catch (Exception ex)
            {
                // Logging reads SdlCache.ActiveVenue.VenueID, so this catch block itself relies on
                // an active venue being cached.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get interfaces data async: ", ex);
                throw new Exception("Could not get interfaces data async", ex);
            }
            return interfaceInfo;
        }

        public static POSInterfaceModel GetInterfaceInfo()
        {
            SdlInterfacesModel interfaceInfo = SdlCache.Interfaces;
            try
            {
                if (interfaceInfo != null)
                {
                    return mapToModel(interfaceInfo);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not map interface details: ", ex);
                throw new Exception("Could not map interface details", ex);
            }
            // Reached only when SdlCache.Interfaces is null, so callers get a model with default
            // field values instead of null.
            return new POSInterfaceModel();
        }

        /// <summary>
        /// Returns the remote-reservation setup straight from the active venue, with no mapping and
        /// no error handling.
        /// </summary>
        public static POSRemoteRes GetPOSRemoteResSetup()
        {
            return SdlCache.ActiveVenue.POSRemoteRes;
        }

        /// <summary>
        /// Copies field by field, so any field added to POSInterfaceModel must also be added here
        /// or it keeps its default value.
        /// </summary>
        private static POSInterfaceModel mapToModel(SdlInterfacesModel pInterface)
        {
            return new POSInterfaceModel()
            {
                VenueID = pInterface.VenueID,
                EstID = pInterface.EstID,
                CRSSync = pInterface.CRSSync,
                CRSAddress = pInterface.CRSAddress,
                CRSTimerSpeed = pInterface.CRSTimerSpeed,
                ESDActive = pInterface.ESDActive,
                ESDDeviceID = pInterface.ESDDeviceID,
                ESDHostName = pInterface.ESDHostName,
                ESDPort = pInterface.ESDPort,
                ESDPosSerialNumber = pInterface.ESDPosSerialNumber,
                ESDPosVendor = pInterface.ESDPosVendor,
                ESDStartDate = pInterface.ESDStartDate,
                ESDTerminalID = pInterface.ESDTerminalID,
                ESDPortName = pInterface.ESDPortName,
                ThirdPartyServer = pInterface.ThirdPartyServer,
                ESDCurrency = pInterface.ESDCurrency
            };
        }
        #endregion
    }
}
