using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace POSSlipBuilder.Models
{
    /// <summary>
    /// One built slip: its text, the printer it goes to and the queue job it came from.
    /// </summary>
    public class SlipData
    {
        public int SlipQueueID { get; set; }
        public SlipTypes SlipType { get; set; }
        public string PrinterName { get; set; }
        /// <summary>The slip's text as sent to the printer.</summary>
        public string SlipText { get; set; }
        public bool PrintRaw { get; set; }
    }

    /// <summary>
    /// A terminal's printer and the queue job to clear once its drawer is opened.
    /// </summary>
    public class CashDrawerConstructionData
    {
        public string PrinterName { get; set; }
        public int SlipQueueID { get; set; }
    }

    /// <summary>
    /// What a cashup management summary slip is built from.
    /// </summary>
    public class CashupSummaryModel
    {
        public int POSTerminalID { get; set; }
        public bool PrintRaw { get; set; }
        public bool CMIsSummaryCashup { get; set; }
        public int CMUserID { get; set; }
        public DateTime CMStartDate { get; set; }
        public DateTime CMEndDate { get; set; }
        public List<int> CMSummaryUserIDs { get; set; }
        public DateTime CMCashupDate { get; set; }
        public bool CMIsStandalone { get; set; }
    }

    /// <summary>
    /// What order slips are built from: a tab's lines and the printers they go to.
    /// </summary>
    public class POSPrintDetails
    {
        public int PosTabId { get; set; }
        public bool IsVoid { get; set; }
        public SdhTerminalModel PosTerminal { get; set; }
        public List<SdhTransactionModel> Trans { get; set; }
        public bool ProcessWithMessage { get; set; }
        public List<POSProductsPerPrinter> PosProductsPerPrinterList { get; set; }
        public string TableName { get; set; }
        public int UserId { get; set; }
        public string CombinedPrinter { get; set; }
        public List<PosTransactionListViewDetails> TransactionListViewDetails { get; set; }
        public bool EnablePlateControl { get; set; }
        public bool UsingLocalPrinting { get; set; }
        public int ActiveUserID { get; set; }
        public int PosTerminalID { get; set; }
        public List<POSReturnStock> ReturnsStruct { get; set; }
    }
}

namespace POSSlipBuilder
{
    /// <summary>
    /// What a remote host returns to print after closing a tab to an account.
    /// </summary>
    public struct RemotePOSPrintDetails
    {
    }
}
