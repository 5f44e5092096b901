/*
 * Connects the point of sale to NightsBridge for reservations. It checks whether the active venue
 * is linked and whether the NightsBridge service can be reached, fetches in-house guest
 * reservations, and posts a table's bill to a booking. Each network operation builds its own
 * NightsBridgePosAPI. After a successful post, it loads the tab, sets the tab's external
 * reservation id to the booking id, writes a log entry and an activity record, then closes the
 * table. Account, balance and batch reversal operations throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using PrintingService;
using POSSlipBuilder;
using SdlCommunication.Hardware;
using SdlCommunication.NightsBridge.Models;
using SdlUtils;
using SDLPos_DataClasses;

namespace StandalonePOS.Controllers.Remote_Reservation_Controllers
{
    public class NightsBridgeRemoteReservationsController : IRemoteReservations
    {
        public RemoteResTypeEnum SystemType => RemoteResTypeEnum.NightsBridge;

        /// <summary>
        /// Checks if the active venue has a nightsbridge id, returns true if it does, false otherwise.
        /// </summary>
        /// <returns></returns>
        public bool IsActive()
        {
            // This is the same test the wrapper uses to choose this controller, so a controller
            // obtained from the wrapper reports active while the venue keeps its id.
            if (string.IsNullOrEmpty(SdlCache.ActiveVenue.NightsBridgeBBID))
            {
                return false;
            }

            return true;
        }

        public bool CanAccessServer()
        {
            var nightsBridge = new NightsBridgePosAPI();
            var online = nightsBridge.IsOnline();
            return online;
        }

        public List<T> GetInHouseGuests<T>()
        {
            // Returns null rather than an empty list when the service is unreachable, so callers
            // must tell "offline" apart from "no guests".
            if (!CanAccessServer())
            {
                return null;
            }

            var nightsBridge = new NightsBridgePosAPI();
            // T must match the element type of the list the API returns.
            List<T> inHouseGuests = (nightsBridge.GetInHouseReservations() as List<T>).Cast<T>().ToList();

            return inHouseGuests;
        }

        public bool PostTable<T>(T pPostingsObjct, int pActiveUserID, string pLordaliaAPI, out string pErrMessage)
        {
            pErrMessage = string.Empty;
            // The generic parameter must actually be NightsBridgePostingsStruct, because any other
            // T makes this cast throw InvalidCastException.
            var nightsBridgePosting = (NightsBridgePostingsStruct)(object)pPostingsObjct; // we need to cast here so we have access to the objct at hand!

            // A zero or negative BookingID is rejected before any call to NightsBridge. For
            // example, BookingID 0 returns false with this message.
            if (nightsBridgePosting.NightsBridgeRes.BookingID <= 0)
            {
                pErrMessage = "There must be a NightsBridge BookingID";
                return false;
            }

            // The API can write its own error text into pErrMessage through the ref parameter. On
            // success, the tab is reloaded from storage by PosTabID.
            if (new NightsBridgePosAPI().PostTable(nightsBridgePosting.PosTabID,
                nightsBridgePosting.NightsBridgeRes, ref pErrMessage))
            {
                // getting posTabIid
                var posTab = SdhPosTab.Load(nightsBridgePosting.PosTabID);

                // Setting tab reservationid to be the nights bridge bookingid before saving!
                posTab.ExternalReservationID = nightsBridgePosting.NightsBridgeRes.BookingID;

                // Log it as a nights bridge post
                POSLogsWriter.SendPOSLogs("Post Table Variables",
                    new
                    {
                        posTab.PosTabID,
                        posTab.VenueID,
                        posTab.ExternalReservationID,
                        posTab.ExternalConfirmationNumber,
                        posTab.EmployeeID,
                        posTab.EmployeeID1,
                        posTab.LocationID,
                        posTab.ReServationsID,
                        posTab.SaleType,
                        posTab.RoomNo,
                        posTab.GuestName,
                        posTab.Discount,
                        posTab.InvcDate,
                        posTab.Status,
                        posTab.TableStatus,
                        posTab.Notes,
                        posTab.ActiveUserID,
                        posTab.Orphaned,
                        posTab.IsCorpAccount,
                        posTab.IsPROaccount,
                        posTab.IsGetSepReport,
                        posTab.IsGetSepReport2,
                        posTab.Reason
                    });

                // Log the reason the tab has been posted
                using (var communicator = new Communicator())
                {
                    ActivityLogsController.AddPosActivity(
                        $"Posted Pos Table (#{nightsBridgePosting.PosTabID}) to NightsBridge with BookingID # : {nightsBridgePosting.NightsBridgeRes.BookingID}",
                        nightsBridgePosting.PosTabID, pActiveUserID);

                    // Blocks until the asynchronous close finishes so the method can return a
                    // definite result. The table is closed only after NightsBridge has accepted
                    // the posting.
                    TablesController.CloseTable(posTab, pActiveUserID, string.Empty, pLordaliaAPI, false).Wait();

                    // Clears anything the API may have left in the message, so a success never
                    // carries error text.
                    pErrMessage = string.Empty;
                    return true;
                }

            }

            // Reached only when the API call fails. It keeps the API's message if one was given
            // and otherwise supplies a generic one, so every false return carries text.
            if (string.IsNullOrEmpty(pErrMessage))
            {
                pErrMessage = "Unknown ERROR while attempting to post table";
            }

            return false;
        }

        public List<T> GetRemoteAccounts<T>()
        {
            throw new NotImplementedException("NightsBridge Remote Res Does not implement accounts");
        }

        public decimal GetRemoteAccountBalance(int pAccID)
        {
            throw new NotImplementedException("NightsBridge Remote Res Does not implement accounts");
        }

        public bool CloseToAccount(SdhPosTabModel pPosTab, out RemotePOSPrintDetails pPrintDetails,
            ref ReserTagInfo pReserTag)
        {
            pPrintDetails = default(RemotePOSPrintDetails);
            throw new NotImplementedException("NightsBridge Remote Res Does not implement accounts");
        }

        public bool ReverseBatch(ref SdhPosTabModel pPosTab)
        {
            throw new NotImplementedException("NightsBridge Remote Res Does not implement Reverse Batch");
        }

    }
}
