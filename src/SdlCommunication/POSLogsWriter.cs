using System;

namespace SdlCommunication.NightsBridge.Models
{
    /// <summary>
    /// Writes POS logs of the remote-reservation posts.
    /// </summary>
    public static partial class POSLogsWriter
    {
        /// <summary>Logs a titled payload (serialised).</summary>
        public static void SendPOSLogs(string pTitle, object pPayload) => throw new NotImplementedException("TODO");
    }
}
