/*
 * Prints order slips, dockets, payouts and cash-ups, and opens cash drawers, on a standalone
 * terminal by first queuing each job and then draining the queue at once. Each Process method
 * saves a queue item through its slip controller with the standalone flag true. It then reads the
 * pending items back from SlipQueueController, prints or opens each one, and records the result
 * against its queue ID through updatePrintQueue. The result is true only if the queue save and
 * every attempted item succeeded. An exception whose message contains "ServiceUnavailable" gives
 * false, and any other exception is logged and rethrown. ReprintSlipFromQueue rebuilds one stored
 * item by slip type and prints it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using Infrastructure.Common.Enums;
using POSSlipBuilder.Models;
using POSSlipBuilder.Unformatted;
using PrintingService.SlipPrinters;
using StandalonePOS.Controllers.Slip_Controllers.Models;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    public class StandalonePrintingController
    {
        /// <summary>
        /// CreateStandaloneDocket
        /// creates a docket
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool ProcessStandaloneDockets(DocketModel pData)
        {
            // If saving the queue item fails, nothing is read back or printed and false is
            // returned.
            var allFine = SlipDocketController.Process(pData, true);
            if (allFine)
            {
                var docketsToPrintFormatted = SlipQueueController.GetFormattedDocketSlipsToPrint(true);

                try
                {
                    // Finding nothing to print counts as failure for dockets, even though the
                    // queue save succeeded.
                    if (docketsToPrintFormatted == null || docketsToPrintFormatted.Count <= 0)
                        return false;

                    foreach (var docket in docketsToPrintFormatted)
                    {
                        // A fresh flag per docket is ANDed into allFine, so one failure makes the
                        // result false while later dockets are still printed; with results true,
                        // false, true the result ends false.
                        var lPrinted = false;
                        printDocket(docket, ref lPrinted);
                        allFine = allFine && lPrinted;
                    }

                }
                catch (Exception ex)
                {
                    // Only the outer exception's message is checked, and in that case the error is
                    // neither logged nor rethrown.
                    if (ex.Message.Contains("ServiceUnavailable"))
                        return false;

                    SBase.Utils.WriteLog("Error Printing standalone docket: " + ex, LordaliaLogType.Exception);

                    // throw; rethrows the original exception with its stack trace after logging.
                    throw;
                }
            }
            // Also false when queuing itself fails.
            return allFine;
        }

        /// <summary>
        /// Prints one docket by building a print document and printing it, treating an empty error
        /// string as success. Success marks the queue item printed, while a returned error or a
        /// caught exception records the message as the item's failure reason.
        /// </summary>
        private static void printDocket(DocketConstructionData pData, ref bool pPrinted)
        {
            var errorMsg = "";
            try
            {
                var printDocument = new POSSlipBuilder.Formatted.DocketSlip().GetPrintDocument(pData);

                errorMsg = new FormattedPrinting().Print(printDocument);

                if (string.IsNullOrEmpty(errorMsg))
                {
                    updatePrintQueue(pData.SlipQueueID);
                }
                else
                {
                    pPrinted = false;
                }
            }
            catch (Exception en)
            {
                pPrinted = false;
                // The inner exception's message is used when there is one, else the exception's
                // own message.
                errorMsg = (en.InnerException ?? en).Message;
            }

            // The failure reason is written here, once, for both a returned error and a caught
            // exception; success was already recorded inside the try.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                updatePrintQueue(pData.SlipQueueID, errorMsg);
                pPrinted = false;
            }
            else
            {
                // Each call overwrites pPrinted, so callers pass a flag of their own per docket.
                pPrinted = true;
            }
        }

        /// <summary>
        /// CreateStandaloneSlips
        /// Prints only Order slips
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool ProcessStandaloneSlips(POSPrintDetails pData)
        {
            // Queuing an order also starts the returns and the printed-flag update in the
            // background, as SlipOrderController.Process shows.
            var allFine = SlipOrderController.Process(pData, true);
            if (allFine)
            {
                // The names of the printers installed on this machine are handed to the queue
                // reader.
                var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                var slipsToPrint = new List<SlipData>();

                // No slip-type filter is applied here, unlike for payouts and cash-ups, so every
                // slip the queue reader returns is printed.
                slipsToPrint = SlipQueueController.GetSlipsToPrint(installedPrinters, true);

                try
                {
                    // Unlike the other Process methods, an empty queue counts as success for order
                    // slips.
                    if (slipsToPrint == null || slipsToPrint.Count <= 0)
                        return true;

                    foreach (var slip in slipsToPrint)
                    {
                        var lPrinted = false;
                        printSlip(slip, ref lPrinted);
                        allFine = allFine && lPrinted;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("ServiceUnavailable"))
                        return false;

                    SBase.Utils.WriteLog("Error Printing standalone slip: " + ex, LordaliaLogType.Exception);

                    throw;
                }
            }
            return allFine;
        }

        /// <summary>
        /// Follows the same flow as printDocket, but prints the slip's text to its named printer
        /// using its slip type, and records the outcome against SlipQueueID.
        /// </summary>
        private static void printSlip(SlipData pData, ref bool pPrinted)
        {
            var errorMsg = "";
            try
            {
                errorMsg = new FormattedPrinting().Print(pData.SlipType, pData.PrinterName, pData.SlipText);

                if (string.IsNullOrEmpty(errorMsg))
                {
                    updatePrintQueue(pData.SlipQueueID);
                }
                else
                {
                    pPrinted = false;
                }
            }
            catch (Exception en)
            {
                errorMsg = (en.InnerException ?? en).Message;
                pPrinted = false;
            }

            if (!string.IsNullOrEmpty(errorMsg))
            {
                updatePrintQueue(pData.SlipQueueID, errorMsg);
                pPrinted = false;
            }
            else
            {
                pPrinted = true;
            }
        }

        /// <summary>
        /// CreateStandaloneCashDrawers
        /// opens the cash drawers
        /// </summary>
        /// <param name="pUserID"></param>
        /// <param name="pPosTerminalID"></param>
        /// <returns></returns>
        public static bool ProcessStandaloneCashDrawers(int pUserID, int pPosTerminalID)
        {
            // The drawer request is queued first, and only on success are pending drawer items
            // read back and opened.
            var allFine = CashDrawerController.Process(pUserID, pPosTerminalID, true);
            if (allFine)
            {
                var cashdrawerToPrint = new List<CashDrawerConstructionData>();

                cashdrawerToPrint = SlipQueueController.GetCashDrawerItemsToOpen(true);

                try
                {
                    // No pending drawer item gives false.
                    if (cashdrawerToPrint == null || cashdrawerToPrint.Count <= 0)
                        return false;

                    foreach (var cashdrawer in cashdrawerToPrint)
                    {
                        var lPrinted = false;
                        openCashdrawer(cashdrawer, ref lPrinted);
                        allFine = allFine && lPrinted;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("ServiceUnavailable"))
                        return false;

                    SBase.Utils.WriteLog("Error Processing standalone cash drawers: " + ex, LordaliaLogType.Exception);

                    throw;
                }
            }
            return allFine;
        }

        /// <summary>
        /// Opens the drawer through the item's printer. Reaching the end of the try without an
        /// exception is the only success signal, after which the queue item is marked printed.
        /// </summary>
        private static void openCashdrawer(CashDrawerConstructionData pData, ref bool pPrinted)
        {
            try
            {
                var cashDrawerPrinter = "";
                if (!string.IsNullOrEmpty(pData.PrinterName))
                {
                    // Normalize() with no argument applies Unicode normalization form C; a null or
                    // empty name leaves an empty string.
                    cashDrawerPrinter = pData.PrinterName.Normalize();
                }
                CashDrawer.OpenCashDrawer(cashDrawerPrinter);
                updatePrintQueue(pData.SlipQueueID);
                pPrinted = true;
            }
            catch (Exception en)
            {
                updatePrintQueue(pData.SlipQueueID, (en.InnerException ?? en).Message);
                pPrinted = false;
            }
        }

        /// <summary>
        /// CreateStandalonePayouts
        /// prints the completed payouts
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool ProcessStandalonePayouts(PayoutPrintModel pData)
        {
            var allFine = SlipPayoutController.Process(pData, true);
            if (allFine)
            {
                var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                var slipsToPrint = new List<SlipData>();

                slipsToPrint = SlipQueueController.GetSlipsToPrint(installedPrinters, true);

                // Only payout slips are kept, so slips of other types that the reader returned are
                // not printed in this call.
                slipsToPrint = slipsToPrint.Where(S => S.SlipType == SlipTypes.Payout).ToList();

                try
                {
                    if (slipsToPrint == null || slipsToPrint.Count <= 0)
                        return false;

                    foreach (var slip in slipsToPrint)
                    {
                        var lPrinted = false;
                        printSlip(slip, ref lPrinted);
                        allFine = allFine && lPrinted;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("ServiceUnavailable"))
                        return false;

                    SBase.Utils.WriteLog("Error Processing standalone payouts: " + ex, LordaliaLogType.Exception);

                    throw;
                }
            }
            return allFine;
        }

        /// <summary>
        /// CreateStandaloneCashups
        /// prints the completed cashups
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool ProcessStandaloneCashups(CashupPrintingModel pData)
        {
            // The cash-up queue item is saved with PrintRaw true, as SlipCashupController.Process
            // shows.
            var allFine = SlipCashupController.Process(pData, true);
            if (allFine)
            {
                var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                var slipsToPrint = new List<SlipData>();

                slipsToPrint = SlipQueueController.GetSlipsToPrint(installedPrinters, true);

                // Only cash-up slips are kept, so any other queued slips the reader returned are
                // not printed in this call.
                slipsToPrint = slipsToPrint.Where(S => S.SlipType == SlipTypes.Cashup).ToList();

                try
                {
                    if (slipsToPrint == null || slipsToPrint.Count <= 0)
                        return false;

                    foreach (var slip in slipsToPrint)
                    {
                        var lPrinted = false;
                        printSlip(slip, ref lPrinted);
                        allFine = allFine && lPrinted;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("ServiceUnavailable"))
                        return false;

                    SBase.Utils.WriteLog("Error Processing standalone cashups: " + ex, LordaliaLogType.Exception);

                    throw;
                }
            }
            return allFine;
        }

        #region Reprint Item From Queue
        /// <summary>
        /// ReprintSlipFromQueue - Prints standalone from the services queue (Used for Reprinting)
        /// </summary>
        /// <param name="pQueueID">The queue ID to reprint</param>
        /// <returns></returns>
        public static bool ReprintSlipFromQueue(int pQueueID)
        {
            // allFine is passed by ref into the print helpers, so it stays false when no slip is
            // built or the slip type has no case below.
            var allFine = false;
            if (pQueueID <= 0)
                return allFine;

            // The queue item is loaded from its ID and then passed to the slip controllers as the
            // order, cash-up or payout item.
            var currentQueueItem = new QueueItemController(pQueueID);

            if (currentQueueItem == null)
                return allFine;

            switch (currentQueueItem.SlipType)
            {
                case SlipTypes.Order:
                    var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
                    bool printerError, combinedPrinterNotFound;
                    var slipsToOrderPrint = SlipOrderController.GetSlips(currentQueueItem, installedPrinters, out printerError, out combinedPrinterNotFound);
                    // Only the first order slip built is reprinted, even if the builder returned
                    // several.
                    var orderSlipToReprint = slipsToOrderPrint.FirstOrDefault();

                    if (orderSlipToReprint != null)
                    {
                        // Pointing the slip at the requested queue ID makes the print result
                        // update that entry.
                        orderSlipToReprint.SlipQueueID = pQueueID;
                        printSlip(orderSlipToReprint, ref allFine);
                    }

                    break;

                case SlipTypes.Docket:
                    // Builds the requested docket from its own queue item; null for an invalid docket.
                    var docketToReprint = SlipDocketController.GetFormattedSlipData(currentQueueItem);

                    if (docketToReprint != null)
                    {
                        docketToReprint.SlipQueueID = pQueueID;
                        printDocket(docketToReprint, ref allFine);
                    }

                    break;

                case SlipTypes.Cashup:
                    // Building the cash-up slip again also writes another cash-up printed activity
                    // entry.
                    var cashupsToPrint = SlipCashupController.GetSlips(currentQueueItem, true);
                    // SlipCashupController.GetSlips returns a one-element list, so index 0 holds
                    // the slip.
                    var cashupToReprint = cashupsToPrint[0];
                    cashupToReprint.SlipQueueID = pQueueID;

                    if (cashupToReprint != null)
                        printSlip(cashupToReprint, ref allFine);

                    break;

                case SlipTypes.Payout:
                    var payoutsToPrint = SlipPayoutController.GetSlips(currentQueueItem);
                    var payoutToReprint = payoutsToPrint[0];
                    payoutToReprint.SlipQueueID = pQueueID;

                    if (payoutToReprint != null)
                        printSlip(payoutToReprint, ref allFine);

                    break;

                case SlipTypes.Cashdrawer:
                    // Opens the drawer of the requested item's terminal.
                    var cdItemToReprint = new CashDrawerConstructionData { PrinterName = SdlUtils.SdhTerminal.Load(currentQueueItem.POSTerminalID).Printer };

                    if (cdItemToReprint != null)
                    {
                        cdItemToReprint.SlipQueueID = pQueueID;
                        openCashdrawer(cdItemToReprint, ref allFine);
                    }

                    break;
            }

            return allFine;
        }
        #endregion

        /// <summary>
        /// Marks one queue entry: an empty reason means printed, and any text means not printed,
        /// with that text kept as the failure reason. The single update is sent as a one-element
        /// list.
        /// </summary>
        private static bool updatePrintQueue(int pQueueID, string pReason = "")
        {
            var updateModel = new UpdateQueueModel
            {
                QueueID = pQueueID,
                Printed = string.IsNullOrEmpty(pReason),
                FailureReason = pReason
            };
             return SlipQueueController.UpdatePOSPrinterQueue(new List<UpdateQueueModel>() { updateModel });
        }
    }
}
