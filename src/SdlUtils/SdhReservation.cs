using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using System;
using System.Data;
using System.Data.Common;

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
            string lContacts = SdlCache.GetSharedTableName("SdContacts");
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT C.Firstname, C.Lastname FROM SdReservations R INNER JOIN " + lContacts + " C ON C.ContactID=R.ContactID WHERE R.ReservationID=@ReservationID");
                    lDB.AddParameter("@ReservationID", DbType.Int32, pResID, ParameterDirection.Input);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        return lReader.Read() ? (lDB.SQLGetString(lReader, 0).Trim() + " " + lDB.SQLGetString(lReader, 1).Trim()).Trim() : "";
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not get the guest name of reservation " + pResID, ex);
                throw;
            }
        }

        /// <summary>
        /// A reservation by folio (its ReservationID); a model with ReservationID 0 when there is
        /// none. AgentID is the reservation's agent account.
        /// </summary>
        public static SdhReservationModel Load(int pFolio)
        {
            SdhReservationModel lRes = new SdhReservationModel(SdlCache.ActiveVenue.VenueID);
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT ReservationID, Agent_AccountID, ConfResID, GroupReservationFolio, IsConference FROM SdReservations WHERE ReservationID=@ReservationID");
                    lDB.AddParameter("@ReservationID", DbType.Int32, pFolio, ParameterDirection.Input);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        if (lReader.Read())
                        {
                            lRes.ReservationID = lDB.SQLGetId(lReader, 0);
                            lRes.AgentID = lDB.SQLGetId(lReader, 1);
                            lRes.ConfResID = lDB.SQLGetId(lReader, 2);
                            lRes.GroupReservationFolio = lDB.SQLGetId(lReader, 3);
                            lRes.IsConference = lDB.SQLGetBoolean(lReader, 4);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not load reservation " + pFolio, ex);
                throw;
            }
            return lRes;
        }
    }
}
