using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using POSPrintingQueue.Communication;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SdlCommunication.NightsBridge.Models
{
    /// <summary>
    /// A NightsBridge booking a tab can be posted to.
    /// </summary>
    public class NightsBridgeReservation
    {
        public int BookingID { get; set; }
        public string GuestName { get; set; }
    }

    /// <summary>
    /// One line of a tab posted to a booking.
    /// </summary>
    public class NightsBridgeCharge
    {
        public string Description { get; set; }
        public int Quantity { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// A tab posted to a booking: its receipt ({tab}-{name}-{venue}) and its live lines.
    /// </summary>
    public class NightsBridgePosting
    {
        public int BookingID { get; set; }
        public string Receipt { get; set; }
        public List<NightsBridgeCharge> Charges { get; set; }
    }

    /// <summary>
    /// Client of the NightsBridge booking system, at the base URL of the settings
    /// (Settings.NightsBridgeURL). Every call names the venue by its NightsBridge id (BBID).
    /// </summary>
    public partial class NightsBridgePosAPI
    {
        private readonly string mURL = Settings.Current.NightsBridgeURL;

        /// <summary>The venue's NightsBridge id, as a query value.</summary>
        private string bbid
        {
            get { return Uri.EscapeDataString(SdlCache.ActiveVenue.NightsBridgeBBID ?? ""); }
        }

        /// <summary>True when the NightsBridge server answers; false with no URL set or no answer.</summary>
        public bool IsOnline()
        {
            if (string.IsNullOrEmpty(mURL))
            {
                return false;
            }
            try
            {
                return new CommunicationWrapper(mURL).Get<bool>("/online?pBBID=" + bbid);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSSynchronisationException, "NightsBridge is not reachable", ex);
                return false;
            }
        }

        /// <summary>The venue's bookings in house now.</summary>
        public List<NightsBridgeReservation> GetInHouseReservations()
        {
            return new CommunicationWrapper(mURL).Get<List<NightsBridgeReservation>>("/reservations/inhouse?pBBID=" + bbid)
                   ?? new List<NightsBridgeReservation>();
        }

        /// <summary>
        /// Posts a tab's live lines to a booking. False, with pErrMessage filled, when the server
        /// refuses or cannot be reached.
        /// </summary>
        public bool PostTable(int pPosTabID, NightsBridgeReservation pReservation, ref string pErrMessage)
        {
            try
            {
                var lTab = SdhPosTab.Load(pPosTabID);
                if (lTab.PosTabID <= 0)
                {
                    pErrMessage = "There is no table " + pPosTabID;
                    return false;
                }
                var lPosting = new NightsBridgePosting
                {
                    BookingID = pReservation.BookingID,
                    Receipt = pPosTabID + "-" + lTab.Name + "-" + SdlCache.ActiveVenue.VenueID,
                    Charges = SdhTransaction.LoadPosTableTransactions(pPosTabID)
                        .Select(t => new NightsBridgeCharge { Description = t.Comments, Quantity = t.Quantity, Amount = t.Amount }).ToList()
                };
                var lResponse = new CommunicationWrapper(mURL).Post<PostedTableResponse>("/reservations/posttable?pBBID=" + bbid, lPosting);
                if (lResponse == null || !lResponse.Saved)
                {
                    pErrMessage = lResponse == null ? null : lResponse.ErrorMessage;
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSSynchronisationException, "Could not post table " + pPosTabID + " to NightsBridge", ex);
                pErrMessage = "Could not post the table to NightsBridge";
                return false;
            }
        }
    }
}
