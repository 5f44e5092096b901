using Infrastructure.Common.Enums;
using SdlUtils;

namespace StandalonePOS.Controllers.Remote_Reservation_Controllers
{
    public class RemoteReservationsWrapper
    {

        /// <summary>
        /// Factory like method to get the respective remote res controller
        /// </summary>
        /// <returns>IRemoteReservations Object</returns>
        public static IRemoteReservations GetRemoteReservations()
        {
            IRemoteReservations remoteRes = null;
            // A non-empty NightsBridge id on the active venue selects NightsBridge; an empty or
            // null id falls back to Lordalia. Nothing else is checked.
            if (!string.IsNullOrEmpty(SdlCache.ActiveVenue.NightsBridgeBBID))
            {
                remoteRes = new NightsBridgeRemoteReservationsController();
            }
            else
            {
                remoteRes = new LordaliaRemoteReservationsController();
            }

            return remoteRes;
        }

        /// <summary>
        /// Each call builds a new controller, so the answer follows the current venue settings.
        /// </summary>
        public static RemoteResTypeEnum GetResTypeEnum()
        {
            return GetRemoteReservations().SystemType;
        }

        /// <summary>
        /// Delegates to whichever controller the venue settings select right now.
        /// </summary>
        public static bool GetResIsActive()
        {
            return GetRemoteReservations().IsActive();
        }
    }
}
