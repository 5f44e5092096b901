using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Logging;
using System;
using System.Data;
using System.Data.Common;

namespace SdlUtils
{
    public static partial class SdhReservation
    {
        /// <summary>True when the reservation is a conference (SdReservations.IsConference).</summary>
        public static bool IsConferenceReservation(int pResID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT IsConference FROM SdReservations WHERE ReservationID=@ReservationID");
                    lDB.AddParameter("@ReservationID", DbType.Int32, pResID, ParameterDirection.Input);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                        return lReader.Read() && lDB.SQLGetBoolean(lReader, 0);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not read reservation " + pResID, ex);
                throw;
            }
        }
    }
}
