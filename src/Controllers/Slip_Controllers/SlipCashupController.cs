/*
 * Turns a cash-up into printable slips in two stages. Process and ProcessSummary only save a queue
 * item, with a queue ID of -1, that carries the terminal, user and cash-up details. GetSlips and
 * GetSummarySlips later take such data and build a one-element list of SlipData. They stamp that
 * slip with the data's PrintRaw flag and the matching slip type. GetSlips also writes a POS
 * activity entry naming the cash-up each time it builds the slip.
 */
using System.Collections.Generic;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using POSSlipBuilder.Unformatted;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using StandalonePOS.Controllers.Slip_Controllers.Models;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    public class SlipCashupController
    {
        
        /// <summary>
        /// GetSlips - builds the cash up slips for a queued cash up
        /// </summary>
        /// <param name="pItem"></param>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static List<SlipData> GetSlips(ICashup pItem, bool pIsStandalone = false)
        {
            // The terminal record is loaded from the item's terminal ID and handed to the slip
            // builder along with the cash-up and user IDs.
            var posTerminalInformation = SdlUtils.SdhTerminal.Load(pItem.POSTerminalID);

            var cashupSlip = CashupSlip.GetCashUpSlip(pItem.CashupID, pItem.UserID, posTerminalInformation, pIsStandalone);
            // PrintRaw and SlipType are set after building, so the queued item's flag and the
            // Cashup type override whatever the builder left on the slip.
            cashupSlip.PrintRaw = pItem.PrintRaw;
            cashupSlip.SlipType = SlipTypes.Cashup;

            var retData = new List<SlipData>() { cashupSlip };

            //Check if a slip was printed
            if (retData.Count > 0)
            {
                //Add 'Cashup printed' activity
                ActivityLogsController.AddPosActivity("User Printed POS Cash Up " + pItem.CashupID, -1, pItem.UserID);
            }

            return retData;
        }

        /// <summary>
        /// Gets cashup managementslip
        /// </summary>
        /// <param name="pItem"></param>
        /// <returns></returns>
        public static List<SlipData> GetSummarySlips(CashupSummaryModel pItem)
        {

            var cashupSummarySlip = CashupSlip.GetCashupManagementSummrySlip(pItem);
            cashupSummarySlip.PrintRaw = pItem.PrintRaw;
            cashupSummarySlip.SlipType = SlipTypes.CashupSummary;

            var retData = new List<SlipData>() { cashupSummarySlip };

            return retData;
        }

        /// <summary>
        /// Process
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static bool Process(CashupPrintingModel pData, bool pIsStandalone = false)
        {
            var queueItem = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.Cashup,
                DateQueued = Methods.GetCurrentDate(),
                PrintRaw = true,
                UserID = pData.UserID,
                POSTerminalID = pData.POSTerminalID,
                CashupID = pData.CashupID,
                IsStandalone = pIsStandalone
            };

            return queueItem.Save();
        }

        public static bool ProcessSummary(CashupSummaryPrintingModel pData)
        {
            // The summary item stores the CM date range, user, summary-user and cash-up date
            // values, and it sets no UserID or CashupID.
            var queueItem = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.CashupSummary,
                DateQueued = Methods.GetCurrentDate(),
                PrintRaw = pData.PrintRaw,
                POSTerminalID = pData.POSTerminalID,

                CMIsSummaryCashup = pData.CMIsSummaryCashup,
                CMUserID = pData.CMUserID,
                CMStartDate = pData.CMStartDate,
                CMEndDate = pData.CMEndDate,
                CMSummaryUserIDs = pData.CMSummaryUserIDs,
                CMCashupDate = pData.CMCashupDate
            };

            return queueItem.Save();
        }
    }
}
