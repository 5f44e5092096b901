/*
 * Builds one display row per queued slip for the printing queue view. Users are loaded once and
 * matched in memory by UserID, while the table name is loaded separately for each queue item. A
 * user that is not found leaves the name empty.
 */
using System.Collections.Generic;
using System.Linq;
using Infrastructure.Common.Structs;
using StandalonePOS.Models;


namespace StandalonePOS.Controllers.Slip_Controllers
{
    public class SlipQueueDisplayController
    {
        public static List<POSSlipQueueDisplayModel> GetPrintingQueueDisplay()
        {
            var queueToPrint = new List<POSSlipQueueDisplayModel>();
            var allQueueItems = SlipQueueController.LoadAll();

            var users = UsersController.LoadAll(false);

            //Get all print jobs
            foreach (var item in allQueueItems)
            {
                // One table lookup runs per queue item, so the cost grows with the length of the
                // queue.
                var tableName = TablesController.Load(item.PosTabID).Name;

                // The users list was filled once before the loop, so this is an in-memory search
                // rather than another load.
                var user = users.FirstOrDefault(U => U.UserID == item.UserID);

                var displayModel = new POSSlipQueueDisplayModel
                {
                    QueueID = item.QueueID,
                    SlipType = item.SlipType,
                    PosTabID = item.PosTabID,
                    TableName = tableName,
                    UserID = item.UserID,
                    UserName = user != null ? user.Firstname + " " + user.Lastname : "",
                    POSTerminalID = item.POSTerminalID,
                    DateQueued = item.DateQueued,
                    PrintRaw = item.PrintRaw,
                    FailureReason = item.FailureReason
                };

                queueToPrint.Add(displayModel);
            }
            return queueToPrint;
        }
    }
}
