using POSSlipBuilder.Models;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System;
using System.Collections.Generic;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// Queues payout slips and builds them.
    /// </summary>
    public partial class SlipPayoutController
    {
        /// <summary>Queues a payout job for the payout lines of pData.</summary>
        public static bool Process(PayoutPrintModel pData, bool pIsStandalone = false) => throw new NotImplementedException("TODO");

        /// <summary>The payout slips of a queued job (at least one), typed Payout.</summary>
        public static List<SlipData> GetSlips(IPayout pItem) => throw new NotImplementedException("TODO");
    }
}
