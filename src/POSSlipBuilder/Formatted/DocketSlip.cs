using POSSlipBuilder.Models;
using System;
using System.Drawing.Printing;

namespace POSSlipBuilder.Formatted
{
    /// <summary>
    /// Lays out a formatted docket (a tab's bill) as a print document.
    /// </summary>
    public partial class DocketSlip
    {
        /// <summary>The document that prints the docket on the terminal's printer.</summary>
        public PrintDocument GetPrintDocument(DocketConstructionData pData) => throw new NotImplementedException("TODO");
    }
}
