/*
 * Declares the property sets that describe each kind of print request: cash drawer, cashup,
 * summary cashup, docket, order, payout and plate control. Classes later in this document
 * implement ICashup, ICashupSummary and IDocket. Most contracts carry a POS terminal ID and a
 * PrintRaw flag.
 */
using System;
using System.Collections.Generic;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Controllers.Slip_Controllers.Interfaces
{
    public interface ICashDrawer
    {
        string PrinterName { get; set; }
        int SlipQueueID { get; set; }
    }
    /// <summary>
    /// A cashup slip is identified by CashupID, together with the user and terminal it is printed
    /// for.
    /// </summary>
    public interface ICashup
    {
        int CashupID { get; set; }
        int UserID { get; set; }
        int POSTerminalID { get; set; }
        bool PrintRaw { get; set; }
    }

    /// <summary>
    /// The CM-prefixed members define a summary cashup: a date range, a cashup date and the list of
    /// users whose takings are combined.
    /// </summary>
    public interface ICashupSummary
    {
        int POSTerminalID { get; set; }
        bool PrintRaw { get; set; }

        bool CMIsSummaryCashup { get; set; }
        int CMUserID { get; set; }
        DateTime CMStartDate { get; set; }
        DateTime CMEndDate { get; set; }
        List<int> CMSummaryUserIDs { get; set; }
        DateTime CMCashupDate { get; set; }
    }

    public interface IDocket
    {
        int ReservationID { get; set; }
        string AccountName { get; set; }
        string RoomName { get; set; }
        int POSTerminalID { get; set; }
        bool PrintRaw { get; set; }
        int UserID { get; set; }
        string UserFirstName { get; set; }
        string UserLastName { get; set; }
        int SupervisorID { get; set; }
        bool ShowDeletedTables { get; set; }
        int PosTabID { get; set; }
        int InvoiceID { get; set; }
    }

    /// <summary>
    /// An order request carries its transaction IDs plus the products grouped by printer and the
    /// order lines, so the slip can be built from the request itself.
    /// </summary>
    public interface IOrder
    {
        int PosTabID { get; set; }
        int UserID { get; set; }
        int POSTerminalID { get; set; }
        List<int> TransactionIDs { get; set; }
        List<POSProductsPerPrinter> ProductsPerPrinterList { get; set; }
        List<PosTransactionListViewDetails> OrderItems { get; set; }
        bool IsVoid { get; set; }
        bool PrintRaw { get; set; }
    }

    public interface IPayout
    {
        int UserID { get; set; }
        int POSTerminalID { get; set; }
        List<int> TransactionIDs { get; set; }
        bool PrintRaw { get; set; }

    }
    /// <summary>
    /// TransactionsToPlate is kept separate from AllTransactions, so a request can name a subset of
    /// the tab's transactions.
    /// </summary>
    public interface IPlateControl
    {
        int PosTabID { get; set; }
        int POSTerminalID { get; set; }
        List<int> TransactionsToPlate { get; set; }
        List<int> AllTransactions { get; set; }
        int UserID { get; set; }
        bool PrintRaw { get; set; } //of order print
    }
}
