using Infrastructure.Common.Enums;
using System.Collections.Generic;

namespace Wrapper
{
    /// <summary>
    /// The shared CommunicationWrapper with the headers the hosted server checks on every call:
    /// the venue, the API key, the venue's server session token and whether a server install is
    /// calling.
    /// </summary>
    public class CommunicationWrapper : POSPrintingQueue.Communication.CommunicationWrapper
    {
        public CommunicationWrapper(APIs pAPI, string pURL, int pVenueID, bool pIsServer)
            : base(pURL, new Dictionary<string, string>
            {
                { "x-VenueID", pVenueID.ToString() },
                { "x-api-key", "YOUR_API_KEY" },
                // The session token is "ServerToken" followed by the venue ID.
                { "x-session-token", "ServerToken" + pVenueID },
                { "x-IsServer", pIsServer ? "1" : "0" }
            })
        {
        }
    }
}
