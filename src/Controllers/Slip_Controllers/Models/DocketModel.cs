/*
 * Concrete IDocket carrying the reservation, account, room, user, supervisor, tab and invoice
 * details needed to print a docket.
 */
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;

namespace StandalonePOS.Controllers.Slip_Controllers.Models
{
    public class DocketModel : IDocket
    {
        public int ReservationID { get; set; }
        public string AccountName { get; set; }
        public string RoomName { get; set; }
        public int POSTerminalID { get; set; }
        public bool PrintRaw { get; set; }
        public int UserID { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public int SupervisorID { get; set; }
        /// <summary>
        /// ShowDeletedTables is passed straight through; this class does not interpret it.
        /// </summary>
        public bool ShowDeletedTables { get; set; }
        public int PosTabID { get; set; }
        public int InvoiceID { get; set; }
    }
}
