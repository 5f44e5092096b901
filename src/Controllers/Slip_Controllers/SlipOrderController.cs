/*
 * Queues order slips for a tab's transactions and later rebuilds them for printing. Process starts
 * the stock returns in the background and saves a queue item. That item lists every transaction
 * for a void, or only those not yet POS-printed otherwise. For non-voids, Process also starts a
 * background update of the printed flags. GetSlips takes such an item and loads its terminal,
 * transactions and table name. It passes them with the installed printers to the order slip
 * builder, which reports printer problems through the two flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using POSSlipBuilder.Unformatted;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    public class SlipOrderController
    {
        /// <summary>
        /// buildPOSOrderSlip - builds a POS Order Print out
        /// </summary>
        /// <param name="pItem"></param>
        /// <param name="pInstalledPrinters"></param>
        /// <param name="pPrintError"></param>
        /// <param name="pCombinedPrinterNotFound"></param>
        public static List<SlipData> GetSlips(Interfaces.IOrder pItem, List<string> pInstalledPrinters, out bool pPrintError, out bool pCombinedPrinterNotFound)
        {
            // Out parameters must be assigned on every path, so both flags start false and the
            // early returns report no printer problem.
            pPrintError = pCombinedPrinterNotFound = false;

            if (pItem.TransactionIDs == null || pItem.TransactionIDs.Count <= 0)
                return new List<SlipData>();

            var posTerminalInformation = SdlUtils.SdhTerminal.Load(pItem.POSTerminalID);
            // The IDs are joined into an IN clause, so IDs 5 and 9 give " WHERE
            // SdTransactions.TransactionID IN (5,9)"; a null or empty result returns an empty list
            // below.
            var transactionlists = SdlUtils.SdhTransaction.LoadTransactions(" WHERE SdTransactions.TransactionID IN (" + string.Join(",", pItem.TransactionIDs.Select(x => x.ToString()).ToArray()) + ")");
            if (transactionlists == null || transactionlists.Count <= 0)
                return new List<SlipData>();

            var tableName = SdlUtils.SdhPosTab.GetName(pItem.PosTabID);
            var originatorId = SdlUtils.SdhPosTab.GetHeldByUserID(pItem.PosTabID);

            var slipText = ProcessOrderSlip.GetPOSOrderSlips(new POSPrintDetails
            {
                PosTabId = pItem.PosTabID,
                IsVoid = pItem.IsVoid,
                PosTerminal = posTerminalInformation,
                Trans = transactionlists,
                ProcessWithMessage = pItem.ProductsPerPrinterList.Any(P => !string.IsNullOrEmpty(P.mComment)),
                PosProductsPerPrinterList = pItem.ProductsPerPrinterList,
                TableName = tableName,
                UserId = pItem.UserID,
                CombinedPrinter = string.Empty,
                TransactionListViewDetails = pItem.OrderItems,
                EnablePlateControl = false,
                UsingLocalPrinting = false,       // True if using local printing else false
                ActiveUserID = pItem.UserID,
                PosTerminalID = pItem.POSTerminalID,
                ReturnsStruct = new List<POSReturnStock>()                  // for adding stockMove when using POS Return
            }, pInstalledPrinters, ref pPrintError, ref pCombinedPrinterNotFound);

            // The queued item's PrintRaw overrides the value on every slip the builder returned.
            foreach (var slip in slipText)
            {
                slip.PrintRaw = pItem.PrintRaw;
            }
            return slipText;
        }

        /// <summary>
        /// Process - Queues the printing of order slips
        /// </summary>
        /// <param name="pPrintDetails"></param>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static bool Process(POSPrintDetails pPrintDetails, bool pIsStandalone = false)
        {
            // Task.Run is not awaited, so the returns run alongside the queue save and any
            // exception they throw never reaches this caller.
            Task.Run(() => TransactionsController.DoPOSReturns(pPrintDetails.ReturnsStruct, pPrintDetails.ActiveUserID, pPrintDetails.PosTerminalID));

            var queueItem = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.Order,
                DateQueued = Methods.GetCurrentDate(),
                PrintRaw = pPrintDetails.PosTerminal.PrintRaw
            };

            // Voids queue every transaction; otherwise only unprinted ones are queued, so with
            // transaction 1 printed and 2 not, only [2] is queued. ToList fixes the list before
            // the background printed-flag update below is started.
            queueItem.TransactionIDs = (pPrintDetails.IsVoid
                ? pPrintDetails.Trans.Select(T => T.TransactionID).ToList()
                : pPrintDetails.Trans.Where(T => !T.IsPOSPrinted).Select(T => T.TransactionID).ToList());

            queueItem.PosTabID = pPrintDetails.PosTabId;
            queueItem.UserID = pPrintDetails.UserId;
            queueItem.POSTerminalID = pPrintDetails.PosTerminalID;
            queueItem.ProductsPerPrinterList = pPrintDetails.PosProductsPerPrinterList;
            queueItem.OrderItems = pPrintDetails.TransactionListViewDetails;
            queueItem.IsVoid = pPrintDetails.IsVoid;
            queueItem.IsStandalone = pIsStandalone;

            if (!pPrintDetails.IsVoid)
            {
                Task.Run(() => SdlUtils.SdhTransaction.UpdatePOSPrinted(pPrintDetails.PosTabId, false));
            }
            return queueItem.Save();
        }
    }
}
