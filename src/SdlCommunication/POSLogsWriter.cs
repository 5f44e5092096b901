using Infrastructure.Common.Enums;
using Logging;
using Newtonsoft.Json;
using SdlUtils;

namespace SdlCommunication.NightsBridge.Models
{
    /// <summary>
    /// Writes POS logs of the remote-reservation posts.
    /// </summary>
    public static partial class POSLogsWriter
    {
        /// <summary>Logs a titled payload, serialised as JSON, to the venue's log.</summary>
        public static void SendPOSLogs(string pTitle, object pPayload)
        {
            CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS, pTitle + ": " + JsonConvert.SerializeObject(pPayload));
        }
    }
}
