using System;
using System.Collections.Generic;

namespace SdlCommunication.NightsBridge.Models
{
    /// <summary>
    /// A NightsBridge booking a tab can be posted to.
    /// </summary>
    public class NightsBridgeReservation
    {
        public int BookingID { get; set; }
    }

    /// <summary>
    /// Client of the NightsBridge booking system, at the base URL of the settings.
    /// </summary>
    public partial class NightsBridgePosAPI
    {
        /// <summary>True when the NightsBridge server answers.</summary>
        public bool IsOnline() => throw new NotImplementedException("TODO");

        /// <summary>The bookings in house now.</summary>
        public List<NightsBridgeReservation> GetInHouseReservations() => throw new NotImplementedException("TODO");

        /// <summary>Posts a tab to a booking; pErrMessage may be filled on failure.</summary>
        public bool PostTable(int pPosTabID, NightsBridgeReservation pReservation, ref string pErrMessage) => throw new NotImplementedException("TODO");
    }
}
