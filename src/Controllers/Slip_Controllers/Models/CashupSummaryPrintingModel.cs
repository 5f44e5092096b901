/*
 * Concrete ICashupSummary holding the terminal, raw-print flag and summary cashup criteria.
 */
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using System;
using System.Collections.Generic;

namespace StandalonePOS.Controllers.Slip_Controllers.Models
{
    public class CashupSummaryPrintingModel : ICashupSummary
    {
        public int POSTerminalID { get; set; }
        public bool PrintRaw { get; set; }

        /// <summary>
        /// The CM fields give the cashup user, the start and end dates, the user IDs to combine and
        /// the cashup date.
        /// </summary>
        public bool CMIsSummaryCashup { get; set; }
        public int CMUserID { get; set; }
        public DateTime CMStartDate { get; set; }
        public DateTime CMEndDate { get; set; }
        public List<int> CMSummaryUserIDs { get; set; }
        public DateTime CMCashupDate { get; set; }
    }
}
