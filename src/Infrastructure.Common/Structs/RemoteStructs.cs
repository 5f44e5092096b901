using Infrastructure.Common.Models;
using System.Collections.Generic;

namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// Where the venue's remote POS host is, and whether casual sales are posted to it.
    /// </summary>
    public class POSRemoteRes
    {
        public string RemotePOSHostedURL { get; set; }
        public int RemotePOSHostedVenueID { get; set; }
        public bool PostCasualSales { get; set; }
    }

    /// <summary>
    /// An in-house guest or account of the remote host, as its GET returns it: one charge target
    /// of a reservation (the host's ReserTagInfo), whose ResID, ContactID and AccountID a posting
    /// takes as ReservationID, ExternalResContID and ExternalResAccID.
    /// </summary>
    public class POSRemoteResInHouseGuests
    {
        public int ResID { get; set; }
        public string Room { get; set; }
        public string Name { get; set; }
        public int ContactID { get; set; }
        public int AccountID { get; set; }
    }

    /// <summary>
    /// A result with a caption and message, as the hosted server returns it.
    /// </summary>
    public class ResponseStruct
    {
        public bool Result { get; set; }
        public string CaptionText { get; set; }
        public string MessageText { get; set; }
    }

    /// <summary>
    /// Whether the remote host saved a posted table.
    /// </summary>
    public class PostedTableResponse
    {
        public bool Saved { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A batch of lines posted to the remote host.
    /// </summary>
    public class RemotePostedData
    {
        public string StringData { get; set; }
    }

    /// <summary>
    /// A table to post to a Lordalia remote host.
    /// </summary>
    public struct LordaliaPostingsStruct
    {
        public int PosTabID { get; set; }
        public int ExternalReservationID { get; set; }
        public string Name { get; set; }
        public int ReservationID { get; set; }
        public string AccNumber { get; set; }
        public Dictionary<int, int> SwappedTransactions { get; set; }
        public int ExternalResContID { get; set; }
        public int ExternalResAccID { get; set; }
        public bool DoInvoice { get; set; }
    }

    /// <summary>
    /// A table to post to a NightsBridge reservation.
    /// </summary>
    public struct NightsBridgePostingsStruct
    {
        public int PosTabID { get; set; }
        public SdlCommunication.NightsBridge.Models.NightsBridgeReservation NightsBridgeRes { get; set; }
    }

    /// <summary>
    /// Messages gathered by a call, and whether it succeeded.
    /// </summary>
    public class MessagesResponseStruct
    {
        public List<string> Messages { get; set; }
        public bool Result { get; set; }
    }
}
