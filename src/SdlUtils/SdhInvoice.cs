using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Invoices (SdInvoices, SxInvoiceTransaction).
    /// </summary>
    public static partial class SdhInvoice
    {
        /// <summary>Saves an invoice; an empty pError means success.</summary>
        public static SdhInvoiceModel SaveInvoice(SdhInvoiceModel pInvoice, int pUserID, out string pError) => throw new NotImplementedException("TODO");

        /// <summary>Adds lines to an invoice.</summary>
        public static void AddTransactions(ref SdhInvoiceModel pInvoice, List<int> pTranIDs) => throw new NotImplementedException("TODO");

        /// <summary>The lines with these IDs.</summary>
        public static List<SdhTransactionModel> GetTransactionList(List<int> pTranIDs) => throw new NotImplementedException("TODO");

        /// <summary>An invoice.</summary>
        public static SdhInvoiceModel Load(int pInvoiceID) => throw new NotImplementedException("TODO");

        /// <summary>Voids an invoice.</summary>
        public static void VoidInvoice(ref SdhInvoiceModel pInvoice, int pInvoiceID, string pReason, int pUserID, bool pFlag) => throw new NotImplementedException("TODO");
    }
}
