using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using System;
using System.Collections.Generic;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// One print job of the queue (a row of SlipQueue). QueueID -1 marks a new job for Save.
    /// </summary>
    public partial class QueueItemController : IOrder, ICashup, IDocket, IPayout, ICashupSummary
    {
        public QueueItemController()
        {
        }

        /// <summary>Loads the job with this QueueID.</summary>
        public QueueItemController(int pQueueID)
        {
            throw new NotImplementedException("TODO");
        }

        public int QueueID { get; set; }
        public int PosTabID { get; set; }
        public int UserID { get; set; }
        public int POSTerminalID { get; set; }
        public SlipTypes SlipType { get; set; }
        public DateTime DateQueued { get; set; }
        /// <summary>Stored as a comma-separated list.</summary>
        public List<int> TransactionIDs { get; set; }
        public int CashupID { get; set; }
        public int ReservationID { get; set; }
        public string AccountName { get; set; }
        public string RoomName { get; set; }
        public bool PrintRaw { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public int SupervisorID { get; set; }
        public bool ShowDeletedTables { get; set; }
        public int InvoiceID { get; set; }
        /// <summary>Why the job failed to print; set by PrintFailure.</summary>
        public string FailureReason { get; set; }
        /// <summary>Stored as JSON.</summary>
        public List<POSProductsPerPrinter> ProductsPerPrinterList { get; set; }
        /// <summary>Stored as JSON.</summary>
        public List<PosTransactionListViewDetails> OrderItems { get; set; }
        public bool IsVoid { get; set; }
        public bool IsCashDrawer { get; set; }
        public bool CMIsSummaryCashup { get; set; }
        public int CMUserID { get; set; }
        public DateTime CMStartDate { get; set; }
        public DateTime CMEndDate { get; set; }
        /// <summary>Stored as a comma-separated list.</summary>
        public List<int> CMSummaryUserIDs { get; set; }
        public DateTime CMCashupDate { get; set; }
        public bool IsStandalone { get; set; }

        /// <summary>Inserts the job (QueueID -1) or updates it.</summary>
        public bool Save() => throw new NotImplementedException("TODO");

        /// <summary>Deletes a job.</summary>
        public static bool Delete(int pQueueID) => throw new NotImplementedException("TODO");

        /// <summary>Keeps a job and flags it with the reason it failed to print.</summary>
        public static void PrintFailure(int pQueueID, string pReason) => throw new NotImplementedException("TODO");

        /// <summary>Reads a JSON column; null or empty gives the default.</summary>
        public static T GetObjectFromJson<T>(string pJson) => throw new NotImplementedException("TODO");
    }
}
