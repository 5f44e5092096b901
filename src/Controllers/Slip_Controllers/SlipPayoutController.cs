using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using POSSlipBuilder.Unformatted;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System.Collections.Generic;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// Queues payout slips and builds them.
    /// </summary>
    public partial class SlipPayoutController
    {
        /// <summary>Queues a payout job for the payout lines of pData.</summary>
        public static bool Process(PayoutPrintModel pData, bool pIsStandalone = false)
        {
            var lQueueItem = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.Payout,
                DateQueued = Methods.GetCurrentDate(),
                PrintRaw = true,
                UserID = pData.UserID,
                POSTerminalID = pData.POSTerminalID,
                TransactionIDs = pData.TransactionsIDs,
                IsStandalone = pIsStandalone
            };

            return lQueueItem.Save();
        }

        /// <summary>The payout slips of a queued job (at least one), typed Payout.</summary>
        public static List<SlipData> GetSlips(IPayout pItem)
        {
            var lPosTerminalInformation = SdlUtils.SdhTerminal.Load(pItem.POSTerminalID);

            var lPayoutSlip = PayoutSlip.GetPayoutSlip(pItem.TransactionIDs, pItem.UserID, lPosTerminalInformation);
            lPayoutSlip.PrintRaw = pItem.PrintRaw;
            lPayoutSlip.SlipType = SlipTypes.Payout;

            return new List<SlipData> { lPayoutSlip };
        }
    }
}
