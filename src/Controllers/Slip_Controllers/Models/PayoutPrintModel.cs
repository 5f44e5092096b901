/*
 * Payout print request naming a user, a terminal and the transactions to list.
 */
using System.Collections.Generic;

namespace StandalonePOS.Controllers.Slip_Controllers.Models
{
    public class PayoutPrintModel
    {
        public int UserID { get; set; }
        public int POSTerminalID { get; set; }
        public List<int> TransactionsIDs { get; set; }
    }
}
