using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Reservations (SdReservations).
    /// </summary>
    public static partial class SdhReservation
    {
        /// <summary>The guest name of a reservation.</summary>
        public static string GetGuestName(int pResID) => throw new NotImplementedException("TODO");

        /// <summary>A reservation by folio; ReservationID above 0 means found.</summary>
        public static SdhReservationModel Load(int pFolio) => throw new NotImplementedException("TODO");
    }
}
