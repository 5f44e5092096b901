namespace SdlUtils
{
    public static partial class SdhReservation
    {
        /// <summary>True when the reservation is a conference (SdReservations.IsConference).</summary>
        public static bool IsConferenceReservation(int pResID)
        {
            return Load(pResID).IsConference;
        }
    }
}
