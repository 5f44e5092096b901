using POSSlipBuilder.Models;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// Queues dockets (a tab's or an invoice's bill) and builds what a formatted docket prints.
    /// </summary>
    public partial class SlipDocketController
    {
        /// <summary>Queues a docket job with every field of pData.</summary>
        public static bool Process(DocketModel pData, bool pIsStandalone = false) => throw new NotImplementedException("TODO");

        /// <summary>What the docket of a queued job prints; null for an invalid docket.</summary>
        public static DocketConstructionData GetFormattedSlipData(IDocket pItem) => throw new NotImplementedException("TODO");
    }
}
