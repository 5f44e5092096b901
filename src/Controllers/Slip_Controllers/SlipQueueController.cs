/*
 * Reads the slip print queue table and splits it into three kinds of job for a printing client:
 * prebuilt slips, formatted dockets and cash-drawer openings. Each kind is filtered to the
 * caller's standalone flag. Every fetch starts from LoadAll, which returns only rows queued in the
 * past hour, oldest first. Each item handed out carries its queue ID, so UpdatePOSPrinterQueue can
 * later delete the row when it printed or record a failure reason when it did not. Rows that
 * produce nothing are removed while fetching: order, cashup and payout items with no slips are
 * deleted, and dockets with no data are marked printed.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using POSSlipBuilder.Models;
using POSSlipBuilder.Unformatted;
using SdlUtils;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// Stateless, with only static methods. Fetching never marks a row as taken, so a row is
    /// returned again by later fetches within its hour until UpdatePOSPrinterQueue deletes it.
    /// </summary>
    public class SlipQueueController
    {
        /// <summary>
        /// Load the Printing Queue
        /// </summary>
        /// <returns></returns>
        public static List<QueueItemController> LoadAll()
        {
            // Loads every recent queue row into a QueueItemController, in DateQueued order, and
            // returns an empty list when no rows match.
            var queue = new List<QueueItemController>();

            try
            {
                // The reader ordinals used below follow this column order exactly; adding or
                // reordering a column shifts every index after it.
                const string sql = @" SELECT QueueID,PosTabID,UserID,POSTerminalID,SlipType,
                                                DateQueued,TransactionIDs,CashupID,ReservationID,AccountName,RoomName,
                                                PrintRaw,UserFirstName,UserLastName,SupervisorID,ShowDeletedTables,InvoiceID,
                                                FailureReason,ProductsPerPrinterList,OrderItems,IsVoid,IsCashDrawer,CMIsSummaryCashup,
                                                CMUserID,CMStartDate,CMEndDate,CMSummaryUserIDs,CMCashupDate,IsStandalone 
                                        FROM SlipQueue WHERE DateQueued >= @HourlyDate ORDER BY DateQueued ASC";

                using (IDatabase database = DatabaseHandler.GetDatabaseHandler(""))
                {
                    database.CreateCommand(sql, null);
                    // The cutoff is the current date minus one hour. At 14:30 only rows queued at
                    // or after 13:30 load, and older rows stay in the table but are never returned
                    // here.
                    database.AddParameter("@HourlyDate", DbType.DateTime, Infrastructure.Common.Utilities.Methods.GetCurrentDate().AddHours(-1), ParameterDirection.Input);

                    using (var reader = database.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column 26 is a comma-separated list. "4,,9" gives [4, 9] because
                            // empty pieces are skipped, and an empty string gives an empty list. A
                            // non-numeric piece makes Convert.ToInt32 throw, which aborts the
                            // whole load.
                            string[] summaryUserIds = database.SQLGetString(reader, 26).Split(',');
                            var userIds = new List<int>();
                            if (summaryUserIds != null)
                            {
                                foreach (var userId in summaryUserIds)
                                {
                                    if (!string.IsNullOrEmpty(userId))
                                    {
                                        userIds.Add(Convert.ToInt32(userId));
                                    }
                                }
                            }

                            // TransactionIDs parses "3,7,12" into [3, 7, 12] and gives an empty
                            // list for an empty string. Products per printer and order items are
                            // stored as JSON and deserialised here. SlipType is cast from the
                            // stored integer.
                            var qItem = new QueueItemController
                                            {
                                                QueueID = database.SQLGetId(reader, 0),
                                                PosTabID = database.SQLGetId(reader, 1),
                                                UserID = database.SQLGetId(reader, 2),
                                                POSTerminalID = database.SQLGetId(reader, 3),
                                                SlipType = ((SlipTypes)database.SQLGetId(reader, 4)),
                                                DateQueued = database.SQLGetDateTime(reader, 5),
                                                TransactionIDs = database.SQLGetString(reader, 6).Length > 0 ? database.SQLGetString(reader, 6).Split(',').Select(int.Parse).ToList() : new List<int>(),
                                                CashupID = database.SQLGetId(reader, 7),
                                                ReservationID = database.SQLGetId(reader, 8),
                                                AccountName = database.SQLGetString(reader, 9),
                                                RoomName = database.SQLGetString(reader, 10),
                                                PrintRaw = database.SQLGetBoolean(reader, 11),
                                                UserFirstName = database.SQLGetString(reader, 12),
                                                UserLastName = database.SQLGetString(reader, 13),
                                                SupervisorID = database.SQLGetId(reader, 14),
                                                ShowDeletedTables = database.SQLGetBoolean(reader, 15),
                                                InvoiceID = database.SQLGetId(reader, 16),
                                                FailureReason = database.SQLGetString(reader, 17),
                                                ProductsPerPrinterList = QueueItemController.GetObjectFromJson<List<Infrastructure.Common.Structs.POSProductsPerPrinter>>(database.SQLGetString(reader, 18)),
                                                OrderItems = QueueItemController.GetObjectFromJson<List<Infrastructure.Common.Structs.PosTransactionListViewDetails>>(database.SQLGetString(reader, 19)),
                                                IsVoid = database.SQLGetBoolean(reader, 20),
                                                IsCashDrawer = database.SQLGetBoolean(reader, 21),
                                                CMIsSummaryCashup = database.SQLGetBoolean(reader, 22),
                                                CMUserID = database.SQLGetId(reader, 23),
                                                CMStartDate = database.SQLGetDateTime(reader, 24),
                                                CMEndDate = database.SQLGetDateTime(reader, 25),
                                                CMSummaryUserIDs = userIds,
                                                CMCashupDate = database.SQLGetDateTime(reader, 27),
                                                IsStandalone = database.SQLGetBoolean(reader, 28)
                                            };
                            queue.Add(qItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged against the active venue and rethrown, so one unreadable row fails the
                // load and every fetch method that depends on it.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }

            return queue;
        }

        /// <summary>
        /// Get a list of all printing jobs in the queue
        /// </summary>
        /// <returns></returns>
        public static List<QueueItemController> GetPrintingQueue()
        {
            // Returns LoadAll's list unchanged; no filtering happens here.
            var queue = new List<QueueItemController>();

            queue = LoadAll();

            return queue;
        }

        /// <summary>
        /// Get a list of slips containing the binary data for printing
        /// </summary>
        /// <param name="pInstalledPrinters"></param>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static List<SlipData> GetSlipsToPrint(List<string> pInstalledPrinters, bool pIsStandalone = false)
        {
            // Builds printable slips for order, cashup, summary cashup and payout rows. Queue
            // items that produce no slip are deleted along the way.
            var slips = new List<SlipData>();
            try
            {
                List<QueueItemController> queue = GetPrintingQueue();

                if (queue.Count <= 0)
                    return slips;

                // Dockets and cash-drawer items are left to their own methods. Only rows whose
                // IsStandalone equals pIsStandalone pass: with pIsStandalone false, a standalone
                // order row is skipped and remains queued.
                queue = queue.Where(S => S.SlipType != SlipTypes.DocketSlip && S.IsCashDrawer == false && (pIsStandalone ? S.IsStandalone == true : S.IsStandalone == false)).ToList();

                foreach (QueueItemController qItem in queue)
                {
                    // Reset for each item, so an item that matches no case starts from an empty
                    // list rather than the previous item's slips.
                    var slip = new List<SlipData>();
                    try
                    {
                        // A SlipType with no case here, such as a CashDrawerSlip row whose
                        // IsCashDrawer is false, leaves the list empty and is deleted below.
                        switch (qItem.SlipType)
                        {
                            case SlipTypes.OrderSlip:
                                bool rightSyscapeOnTop; //not used now
                                bool orderAsDocket; //not used now
                                slip = SlipOrderController.GetSlips(qItem, pInstalledPrinters, out rightSyscapeOnTop, out orderAsDocket);
                                break;
                            case SlipTypes.CashupSlip:
                                slip = SlipCashupController.GetSlips(qItem, qItem.IsStandalone);
                                break;
                            case SlipTypes.SummaryCashupSlip:
                                // The queue row's summary fields are copied into a
                                // CashupSummaryModel, with IsStandalone carried as CMIsStandalone.
                                slip = SlipCashupController.GetSummarySlips(new CashupSummaryModel
                                {
                                    POSTerminalID = qItem.POSTerminalID,
                                    PrintRaw = qItem.PrintRaw,
                                    CMIsSummaryCashup = qItem.CMIsSummaryCashup,

                                    CMUserID = qItem.CMUserID,
                                    CMStartDate = qItem.CMStartDate,
                                    CMEndDate = qItem.CMEndDate,
                                    CMSummaryUserIDs = qItem.CMSummaryUserIDs,
                                    CMCashupDate = qItem.CMCashupDate,
                                    CMIsStandalone = qItem.IsStandalone
                                });

                                break;
                            case SlipTypes.PayoutSlip:
                                slip = SlipPayoutController.GetSlips(qItem);
                                break;
                        }

                        if (slip != null && slip.Count > 0)
                        {
                            foreach (var slipdata in slip)
                            {
                                // The queue ID travels with each slip so the printing client can
                                // report the result back through UpdatePOSPrinterQueue.
                                slipdata.SlipQueueID = qItem.QueueID;
                                slips.Add(slipdata);
                            }
                            
                            // Items that produced slips stay in the table until their print result
                            // is reported.
                            continue;
                        }

                        // Reached only when no slips were produced, so the row is removed instead
                        // of being fetched again.
                        QueueItemController.Delete(qItem.QueueID); //clear the queue                        
                    }
                    catch (Exception e)
                    {
                        // An exception on one item is logged and rethrown. That ends the loop,
                        // discards the slips already gathered, and the outer catch logs it again.
                        CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }

            return slips;
        }


        /// <summary>
        /// Get formatted Docket Slips To print
        /// </summary>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static List<DocketConstructionData> GetFormattedDocketSlipsToPrint(bool pIsStandalone = false)
        {
            // Formats non-raw dockets for the caller's standalone mode. A docket row with PrintRaw
            // true is returned by neither this method nor GetSlipsToPrint.
            var docketsToPrint = new List<DocketConstructionData>();
            try
            {
                var queue = LoadAll();
                if (queue.Count <= 0)
                    return docketsToPrint;

                //filter the queue for dockets to print
                queue = queue.Where(S => S.SlipType == SlipTypes.DocketSlip && S.PrintRaw == false && S.IsCashDrawer == false && (pIsStandalone ? S.IsStandalone == true : S.IsStandalone == false)).ToList();
                if (queue.Count <= 0)
                    return docketsToPrint;

                foreach (var item in queue)
                {
                    // Each row is formatted separately. A null result means the docket should be
                    // skipped.
                    DocketConstructionData docketData = SlipDocketController.GetFormattedSlipData(item);
                    if (docketData == null)
                    {
                        //Validation to skip docket, move on from this one
                        var update = new UpdateQueueModel
                        {
                            Printed = true,
                            QueueID = item.QueueID
                        };
                        // Reporting the row as printed makes UpdatePOSPrinterQueue delete it.
                        // DocketData stays null, so no docket print is logged and the print count
                        // is unchanged.
                        UpdatePOSPrinterQueue(new List<UpdateQueueModel> { update });
                    }
                    else
                    {
                        // Lets the client report this docket's result against its queue row.
                        docketData.SlipQueueID = item.QueueID;
                        docketsToPrint.Add(docketData);
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }
            return docketsToPrint;
        }

        /// <summary>
        /// Get the required terminal to open the cash drawer at/for
        /// </summary>
        /// <param name="pIsStandalone"></param>
        /// <returns></returns>
        public static List<CashDrawerConstructionData> GetCashDrawerItemsToOpen(bool pIsStandalone = false)
        {
            // Turns cash-drawer rows into the printer names whose drawers should open. Each
            // returned entry keeps its queue ID for reporting back.
            var cashDrawerItemsToTerminalModels = new List<CashDrawerConstructionData>();
            try
            {
                var queue = LoadAll();
                if (queue.Count <= 0)
                    return cashDrawerItemsToTerminalModels;

                // Both SlipType CashDrawerSlip and IsCashDrawer must be set. A row with
                // IsCashDrawer set but another SlipType is excluded by all three fetch methods.
                queue = queue.Where(S => S.SlipType == SlipTypes.CashDrawerSlip && S.IsCashDrawer && (pIsStandalone ? S.IsStandalone == true : S.IsStandalone == false)).ToList();
                if (queue.Count <= 0)
                    return cashDrawerItemsToTerminalModels;

                foreach (var item in queue)
                {
                    // The terminal is loaded for every item, and its Printer field names the
                    // printer that drives the drawer.
                    SdhTerminalModel terminal = SdhTerminal.Load(item.POSTerminalID);

                    var terminalItem = new CashDrawerConstructionData
                    {
                        PrinterName = terminal.Printer,
                        SlipQueueID = item.QueueID
                    };

                    cashDrawerItemsToTerminalModels.Add(terminalItem);
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }

            return cashDrawerItemsToTerminalModels;
        }

        /// <summary>
        /// Update the Printing Queue with information from the Printing Queue
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool UpdatePOSPrinterQueue(List<UpdateQueueModel> pData)
        {
            // Any failed delete makes the result false; failure flags do not affect it.
            bool success = true;
            // Applies the client's print results row by row. An empty list changes nothing and
            // returns true.
            try
            {
                foreach (UpdateQueueModel item in pData)
                {
                    // On a failed print the row is kept and its failure reason is recorded, with a
                    // default text when none was supplied.
                    if (item.Printed == false)
                    {
                        QueueItemController.PrintFailure(item.QueueID, string.IsNullOrEmpty(item.FailureReason) ? "Error Printing Slip" : item.FailureReason);

                        continue;
                    }

                    // Delete is written before && so it still runs after an earlier failure; with
                    // success first, short-circuiting would skip every later delete.
                    success = QueueItemController.Delete(item.QueueID) && success;
                    if (item.DocketData != null)
                    {
                        // The docket's print is logged and its print count updated only after its
                        // queue row has been deleted.
                        DocketSlip.LogDocketPrint(item.DocketData.PosTab.PosTabID, item.DocketData.TableName, item.DocketData.BalanceDue, item.DocketData.ActiveUserID, item.DocketData.SupervisorID);
                        DocketSlip.UpdateDocketPrintCount(item.DocketData.PosTab.PosTabID, false);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is still rethrown after logging, so callers receive the exception
                // rather than a false result.
                success = false;
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }
            return success;
        }
    }
}
