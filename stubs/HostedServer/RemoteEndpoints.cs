// Part of the hosted-server stand-in (see Program.cs): the endpoints a terminal's remote
// reservation system calls (Wrapper.CommunicationWrapper in LordaliaRemoteReservationsController),
// and, under /nightsbridge, a stand-in for the NightsBridge booking system that the library's
// NightsBridgePosAPI calls. Each answers from the stand-in's own database through the library's
// data classes; a posted batch is handed on to RemotePOSTransactions.SaveRemotePOSPostedTable.
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Newtonsoft.Json;
using SdlCommunication.NightsBridge.Models;
using SdlUtils;
using StandalonePOS.Controllers;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace HostedServer
{
    internal static class RemoteEndpoints
    {
        /// <summary>The endpoints, keyed as Program's routes are.</summary>
        internal static readonly Dictionary<string, Func<NameValueCollection, string, object>> Routes =
            new Dictionary<string, Func<NameValueCollection, string, object>>
            {
                { "GET /reservations/GetRemotePOSGuestsAndAccounts", (pQuery, pBody) => ReservationsController.LoadPOSPostReservations(-1) },
                { "POST /accounts/GetRemotePOSVenueSupplierAccounts", (pQuery, pBody) => AccountsController.GetAccounts(
                    JsonConvert.DeserializeObject<List<string>>(pBody), int.Parse(pQuery["pAccTypeFilter"]), bool.Parse(pQuery["pStaffOnly"])) },
                { "GET /transactions/GetDebtorAgeingDebtorBalance", (pQuery, pBody) => SdhDebtor.GetDebtorAgeingDebtorBalance(int.Parse(pQuery["pAccountID"])) },
                { "GET /POSApp/ReverseReceiptTransactions", (pQuery, pBody) => reverseReceipt(pQuery["pReceipt"], int.Parse(pQuery["pUserID"])) },
                { "POST /POSApp/RemoteRes/SaveRemotePOSPostedTable", (pQuery, pBody) =>
                    RemotePOSTransactions.SaveRemotePOSPostedTable(JsonConvert.DeserializeObject<RemotePostedData>(pBody)) },
                { "GET /nightsbridge/online", (pQuery, pBody) => isVenue(pQuery) },
                { "GET /nightsbridge/reservations/inhouse", (pQuery, pBody) => inHouseBookings(pQuery) },
                { "POST /nightsbridge/reservations/posttable", (pQuery, pBody) => postToBooking(pQuery, JsonConvert.DeserializeObject<NightsBridgePosting>(pBody)) }
            };

        /// <summary>
        /// Cancels the live lines of a posted receipt. "No transactions found" when it has none,
        /// which the terminal takes as reversed.
        /// </summary>
        private static ResponseStruct reverseReceipt(string pReceipt, int pUserID)
        {
            List<SdhTransactionModel> lLines = SdhTransaction.LoadTransactions(" WHERE POSReceipt=@Receipt AND Cancel_TransactionID IS NULL", null, ("@Receipt", pReceipt));
            if (lLines.Count == 0)
                return new ResponseStruct { Result = false, CaptionText = "Reverse Receipt", MessageText = "No transactions found for receipt " + pReceipt };

            var lCancelled = lLines.Select(t => SdhTransaction.CancelTransaction(t, "Receipt " + pReceipt + " reversed", pUserID)).ToList();
            return lCancelled.All(c => c)
                ? new ResponseStruct { Result = true, CaptionText = "Reverse Receipt", MessageText = "" }
                : new ResponseStruct { Result = false, CaptionText = "Reverse Receipt", MessageText = "Could not reverse receipt " + pReceipt };
        }

        /// <summary>True when the caller's NightsBridge id (pBBID) is this venue's.</summary>
        private static bool isVenue(NameValueCollection pQuery)
        {
            return !string.IsNullOrEmpty(pQuery["pBBID"]) && pQuery["pBBID"] == SdlCache.ActiveVenue.NightsBridgeBBID;
        }

        private static List<NightsBridgeReservation> inHouseBookings(NameValueCollection pQuery)
        {
            if (!isVenue(pQuery))
                throw new InvalidOperationException("Unknown NightsBridge id");
            return ReservationsController.LoadInHouseReservationsForPOS().GroupBy(r => r.ResID)
                .Select(g => new NightsBridgeReservation { BookingID = g.Key, GuestName = g.First().Name }).ToList();
        }

        /// <summary>Books a posted tab's lines to the reservation of the booking, once per receipt.</summary>
        private static PostedTableResponse postToBooking(NameValueCollection pQuery, NightsBridgePosting pPosting)
        {
            if (!isVenue(pQuery))
                return new PostedTableResponse { Saved = false, ErrorMessage = "Unknown NightsBridge id" };
            if (SdhReservation.Load(pPosting.BookingID).ReservationID <= 0)
                return new PostedTableResponse { Saved = false, ErrorMessage = "Booking " + pPosting.BookingID + " not found" };
            if (SdhTransaction.CheckReceiptExists(pPosting.Receipt))
                return new PostedTableResponse { Saved = false, ErrorMessage = "Receipt " + pPosting.Receipt + " already posted" };

            bool lSaved = true;
            foreach (var lCharge in pPosting.Charges ?? new List<NightsBridgeCharge>())
            {
                var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Income)
                {
                    Amount = lCharge.Amount, Quantity = (short)lCharge.Quantity, Comments = lCharge.Description,
                    POSReceipt = pPosting.Receipt, TerminalID = DefaultTerminalNo.REM.ToString()
                };
                lSaved &= SdhTransaction.SaveNew(lTran, -1, pPosting.BookingID, -1, -1, false, SdlCache.ActiveVenue.InterfaceUserID).Saved;
            }
            return new PostedTableResponse { Saved = lSaved, ErrorMessage = lSaved ? "" : "Could not save the charges" };
        }
    }
}
