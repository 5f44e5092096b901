using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System.Linq;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// Queues dockets (a tab's or an invoice's bill) and builds what a formatted docket prints.
    /// </summary>
    public partial class SlipDocketController
    {
        /// <summary>Queues a docket job with every field of pData.</summary>
        public static bool Process(DocketModel pData, bool pIsStandalone = false)
        {
            var lQueueItem = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.Docket,
                DateQueued = Methods.GetCurrentDate(),
                ReservationID = pData.ReservationID,
                AccountName = pData.AccountName,
                RoomName = pData.RoomName,
                POSTerminalID = pData.POSTerminalID,
                PrintRaw = pData.PrintRaw,
                UserID = pData.UserID,
                UserFirstName = pData.UserFirstName,
                UserLastName = pData.UserLastName,
                SupervisorID = pData.SupervisorID,
                ShowDeletedTables = pData.ShowDeletedTables,
                PosTabID = pData.PosTabID,
                InvoiceID = pData.InvoiceID,
                IsStandalone = pIsStandalone
            };

            return lQueueItem.Save();
        }

        /// <summary>
        /// What the docket of a queued job prints; null for an invalid docket: no tab or invoice with
        /// lines, or a deleted tab when deleted tables are not shown.
        /// </summary>
        public static DocketConstructionData GetFormattedSlipData(IDocket pItem)
        {
            if (pItem.PosTabID <= 0 && pItem.InvoiceID <= 0)
                return null;

            // An invoice's docket lists the invoice's lines and is logged against their tab.
            var lLines = POSSlipBuilder.Unformatted.DocketSlip.LoadLines(pItem.PosTabID, pItem.InvoiceID);
            int lPosTabID = pItem.InvoiceID > 0 ? (lLines.Count > 0 ? lLines[0].PosTabID : -1) : pItem.PosTabID;
            var lPosTab = TablesController.Load(lPosTabID);
            if (lPosTab.PosTabID <= 0 || (lPosTab.IsDeleted && !pItem.ShowDeletedTables))
                return null;

            var lTerminal = SdlUtils.SdhTerminal.Load(pItem.POSTerminalID);

            return new DocketConstructionData
            {
                PosTab = lPosTab,
                TableName = lPosTab.Name,
                BalanceDue = pItem.InvoiceID > 0 ? lLines.Sum(L => L.Amount) : TablesController.GetTabBalanceFromDatabase(lPosTabID),
                ActiveUserID = pItem.UserID,
                SupervisorID = pItem.SupervisorID,
                PrinterName = lTerminal != null ? lTerminal.Printer : "",
                UserName = (pItem.UserFirstName + " " + pItem.UserLastName).Trim(),
                Lines = lLines
            };
        }
    }
}
