using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Infrastructure.Common.Models
{
    /// <summary>
    /// A payout the POS asks to book.
    /// </summary>
    public class CreatePayoutModel
    {
        public decimal Amount { get; set; }
        public string Reason { get; set; }
        public string TerminalNo { get; set; }
        public int PosTabID { get; set; }
        public int ActiveUserID { get; set; }
    }

    /// <summary>
    /// The invoice SdhInvoice.SaveInvoice returned, or the error it gave.
    /// </summary>
    public class InvoiceSaveResponseStruct
    {
        public SdhInvoiceModel Invoice { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The venue's interface information as POSInterfaceInfo.LoadAll gives it.
    /// </summary>
    public class POSInteraceInfoModel
    {
    }

    /// <summary>
    /// One row of SdPosDeliveries: a takeout tab's delivery.
    /// </summary>
    public class PosDeliveryModel
    {
        public int DeliveryID { get; set; }
        public int PosTabID { get; set; }
        public int ContactID { get; set; }
        public DateTime DateCreated { get; set; }
        public string SpecialRequirements { get; set; }
        public DeliveryContact Contact { get; set; }
    }

    /// <summary>
    /// The text lines of a batch posted to the remote POS host.
    /// </summary>
    public class PosSocketAPIModel
    {
        /// <summary>
        /// Joins the tagged lines into the one string posted as RemotePostedData.StringData:
        /// &lt;BATCH&gt; then each line as it is, with nothing between, then &lt;BATCHEOF&gt;.
        /// </summary>
        public static string Batch(List<string> pLines)
        {
            return "<BATCH>" + string.Concat(pLines ?? new List<string>()) + "<BATCHEOF>";
        }

        /// <summary>
        /// One tagged line: &lt;TAG&gt;fields joined by ';'&lt;TAGEOF&gt;. The receiver splits the
        /// fields on ';' and ',', so neither may stand inside a text field (each becomes a space),
        /// and numbers are written with a '.' whatever the culture.
        /// </summary>
        private static string line(string pTag, params object[] pFields)
        {
            return "<" + pTag + ">" +
                   string.Join(";", pFields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture).Replace(';', ' ').Replace(',', ' '))) +
                   "<" + pTag + "EOF>";
        }

        /// <summary>
        /// A payment line of a posted table.
        /// </summary>
        public class SocketPayTranDetails
        {
            public string Reference { get; set; }
            public string Receipt { get; set; }
            public int PaymentTypeID { get; set; }
            /// <summary>dd/MM/yyyy</summary>
            public string Date { get; set; }
            /// <summary>H:mm:ss</summary>
            public string Time { get; set; }
            public string TermNo { get; set; }
            public decimal Ammount { get; set; }
            public string WaiterName { get; set; }
            public int Qty { get; set; }
            public int ResContactID { get; set; }
            public int ResAccountID { get; set; }

            /// <summary>
            /// One tagged line (tag is e.g. GSTPAY) of a batch; its fields, as the receiver reads
            /// them: payment type;date;time;receipt;terminal;amount;waiter;reference;qty;
            /// reservation contact;reservation account.
            /// </summary>
            public static string ToString(string pTag, SocketPayTranDetails pDetails)
            {
                return line(pTag, pDetails.PaymentTypeID, pDetails.Date, pDetails.Time, pDetails.Receipt, pDetails.TermNo,
                    pDetails.Ammount, pDetails.WaiterName, pDetails.Reference, pDetails.Qty, pDetails.ResContactID, pDetails.ResAccountID);
            }
        }

        /// <summary>
        /// A sale, expense, tip or levy line of a posted table.
        /// </summary>
        public class SocketTranDetails
        {
            public string Receipt { get; set; }
            public string Reference { get; set; }
            /// <summary>dd/MM/yyyy</summary>
            public string Date { get; set; }
            /// <summary>H:mm:ss</summary>
            public string Time { get; set; }
            public decimal ExclAmt { get; set; }
            public decimal VATAmt { get; set; }
            public string TermNo { get; set; }
            public int Split { get; set; }
            public string WaiterName { get; set; }
            public string Category { get; set; }
            public int Qty { get; set; }
            public int LevySource_TransactionID { get; set; }
            public int SwoppedTransactionID { get; set; }
            public int TransactionID { get; set; }
            public int ResContactID { get; set; }
            public int ResAccountID { get; set; }

            /// <summary>
            /// One tagged line (tag is e.g. GSTSALE) of a batch; its fields, as the receiver reads
            /// them: reference;date;time;receipt;amount excl. VAT;VAT;terminal;split;waiter;
            /// (empty);product, expense or "levy | comment";swopped transaction;qty;transaction;
            /// levy source transaction;reservation contact;reservation account.
            /// </summary>
            public static string ToString(string pTag, SocketTranDetails pDetails)
            {
                return line(pTag, pDetails.Reference, pDetails.Date, pDetails.Time, pDetails.Receipt, pDetails.ExclAmt, pDetails.VATAmt,
                    pDetails.TermNo, pDetails.Split, pDetails.WaiterName, "", pDetails.Category, pDetails.SwoppedTransactionID, pDetails.Qty,
                    pDetails.TransactionID, pDetails.LevySource_TransactionID, pDetails.ResContactID, pDetails.ResAccountID);
            }
        }
    }

    /// <summary>
    /// One row of [Pre-Defined Tables]: a table name the POS offers.
    /// </summary>
    public class PredefinedTableModel
    {
        public int TableID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlSalesProductTypes (a sales category).
    /// </summary>
    public class SalesProductTypeModel
    {
        public int SalesProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool BlockPOS { get; set; }
        public int VenueID { get; set; }
        public bool IsReturnedCategory { get; set; }
    }

    /// <summary>
    /// One row of SdlSalesSubCategories.
    /// </summary>
    public class SalesSubCategoryModel
    {
        public int SalesSubCategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SalesProductTypeID { get; set; }
        public int OnlineOrderingDisplayIndex { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlPOSComments: a selling option (modifier) of a product.
    /// </summary>
    public class SellingOptionsModel
    {
        public int CommentID { get; set; }
        public string Comment { get; set; }
        public decimal Price { get; set; }
        public decimal Quantity { get; set; }
        public int GroupID { get; set; }
        public int ProductID { get; set; }
        public string OnlineModifierDescription { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A stock loss to record for a voided or returned line.
    /// </summary>
    public class StockLossModel
    {
        public int TransactionID { get; set; }
        public int ProductID { get; set; }
        public int StorageAreaID { get; set; }
        public int SalesDepartmentID { get; set; }
        public int PosTabID { get; set; }
        public decimal Quantity { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// One row of SdlStorageAreas.
    /// </summary>
    public class StorageAreaModel
    {
        public int AreaID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
