using Infrastructure.Common.Models;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Reservations (SdReservations).
    /// </summary>
    public static partial class SdhReservation
    {
        /// <summary>
        /// The guest name of a reservation: its contact's first and last name joined by a space;
        /// "" for an unknown reservation or contact.
        /// </summary>
        public static string GetGuestName(int pResID)
        {
            return SdlCache.LoadList("SELECT C.Firstname, C.Lastname FROM SdReservations R INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON C.ContactID=R.ContactID " +
                "WHERE R.ReservationID=@ReservationID", (db, r) => (db.SQLGetString(r, 0).Trim() + " " + db.SQLGetString(r, 1).Trim()).Trim(), ("@ReservationID", pResID)).DefaultIfEmpty("").First();
        }

        /// <summary>
        /// A reservation by folio (its ReservationID); a model with ReservationID 0 when there is
        /// none. AgentID is the reservation's agent account.
        /// </summary>
        public static SdhReservationModel Load(int pFolio)
        {
            return SdlCache.LoadList("SELECT ReservationID, Agent_AccountID, ConfResID, GroupReservationFolio, IsConference FROM SdReservations WHERE ReservationID=@ReservationID",
                (db, r) => new SdhReservationModel(SdlCache.ActiveVenue.VenueID)
                {
                    ReservationID = db.SQLGetId(r, 0),
                    AgentID = db.SQLGetId(r, 1),
                    ConfResID = db.SQLGetId(r, 2),
                    GroupReservationFolio = db.SQLGetId(r, 3),
                    IsConference = db.SQLGetBoolean(r, 4)
                }, ("@ReservationID", pFolio)).FirstOrDefault() ?? new SdhReservationModel(SdlCache.ActiveVenue.VenueID);
        }
    }
}
