/*
 * Settings for one POS terminal: its identity and venue, revenue group, sales departments,
 * printers, invoice and pro-forma print options with their footers, rate name and table types. The
 * properties have no defaults, so every list is null until it is assigned.
 */
using System.Collections.Generic;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Models
{
    public class POSTerminalModel
    {
        public int PosTerminalID { get; set; }
        public int VenueID { get; set; }
        public string TermName { get; set; }
        public string TerminalNo { get; set; }
        public int RevGroup { get; set; }
        /// <summary>
        /// Null until set, so code that iterates it must handle null.
        /// </summary>
        public List<int> SalesDepartments { get; set; }
        public string Printer { get; set; }
        public List<CategoryStoragePrinter> CategoryStoragePrinterList { get; set; }
        public int ChequeReplacementID { get; set; }
        public bool ExcludeResSystem { get; set; }
        public bool IgnorePrintWarnings { get; set; }
        public bool TableQuickClose { get; set; }
        public bool ShowGratuityInvoice { get; set; }
        public bool ShowSignatureInvoice { get; set; }
        public bool ShowGratuityProForma { get; set; }
        public bool ShowSignatureProForma { get; set; }
        public string FooterProForma { get; set; }
        public string FooterInvoice { get; set; }
        public bool PrintRaw { get; set; }
        public int RateNameID { get; set; }
        public List<int> TableTypeSelectionIDs { get; set; }
        public bool Saved { get; set; }
    }
}
