using System.Linq;

namespace SdlUtils
{
    public static partial class SdhReservation
    {
        /// <summary>True when the reservation is a conference (SdReservations.IsConference).</summary>
        public static bool IsConferenceReservation(int pResID)
        {
            return SdlCache.LoadList("SELECT IsConference FROM SdReservations WHERE ReservationID=@ReservationID", (db, r) => db.SQLGetBoolean(r, 0), ("@ReservationID", pResID)).FirstOrDefault();
        }
    }
}
