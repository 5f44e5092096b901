using Infrastructure.Common.Enums;
using System;
using System.Drawing.Printing;

namespace PrintingService.SlipPrinters
{
    /// <summary>
    /// Sends documents and slip text to printers.
    /// </summary>
    public partial class FormattedPrinting
    {
        /// <summary>Prints a document; returns the error text, empty on success.</summary>
        public string Print(PrintDocument pDocument) => throw new NotImplementedException("TODO");

        /// <summary>Prints a slip's text on a printer; returns the error text, empty on success.</summary>
        public string Print(SlipTypes pSlipType, string pPrinterName, string pSlipText) => throw new NotImplementedException("TODO");
    }
}
