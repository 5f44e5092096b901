using POSSlipBuilder.Models;
using System;
using System.Collections.Generic;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Builds the text of order slips.
    /// </summary>
    public static partial class ProcessOrderSlip
    {
        /// <summary>One slip per printer the order's lines go to; sets the flags when a printer is not installed.</summary>
        public static List<SlipData> GetPOSOrderSlips(POSPrintDetails pDetails, List<string> pInstalledPrinters, ref bool pPrintError, ref bool pCombinedPrinterNotFound) => throw new NotImplementedException("TODO");
    }
}
