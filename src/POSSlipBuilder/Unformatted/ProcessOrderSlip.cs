using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using POSSlipBuilder.Models;
using SdlUtils;
using System.Collections.Generic;
using System.Linq;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Builds the text of order slips.
    /// </summary>
    public static partial class ProcessOrderSlip
    {
        /// <summary>
        /// One slip per printer of the products-per-printer list that has lines of the order. A slip
        /// for a printer that is not installed is still built, so that its print fails and the job
        /// keeps the reason; pPrintError tells of such printers. The caller names no combined
        /// printer, so pCombinedPrinterNotFound stays as it is.
        /// </summary>
        public static List<SlipData> GetPOSOrderSlips(POSPrintDetails pDetails, List<string> pInstalledPrinters, ref bool pPrintError, ref bool pCombinedPrinterNotFound)
        {
            var lSlips = new List<SlipData>();
            string lUserName = SdlUser.GetUserFirstLastName(pDetails.UserId);

            foreach (var lPrinter in pDetails.PosProductsPerPrinterList)
            {
                var lLines = pDetails.Trans.Where(T => lPrinter.mProductIDs != null && lPrinter.mProductIDs.Contains(T.ProductID)).ToList();
                if (lLines.Count <= 0)
                    continue;

                if (!pInstalledPrinters.Contains(lPrinter.mPrinter))
                    pPrintError = true;

                lSlips.Add(buildSlip(pDetails, lUserName, lPrinter.mPrinter, lLines, pDetails.ProcessWithMessage ? lPrinter.mComment : null));
            }

            return lSlips;
        }

        private static SlipData buildSlip(POSPrintDetails pDetails, string pUserName, string pPrinter, List<SdhTransactionModel> pLines, string pMessage)
        {
            var lText = new SlipText(pDetails.IsVoid ? "*** VOID ORDER ***" : "ORDER", pDetails.PosTerminal, pUserName)
                .Line("Table: " + pDetails.TableName)
                .Rule();

            foreach (var lLine in pLines)
            {
                lText.Line(lLine.Quantity + " x " + lLine.Comments);
                if (!string.IsNullOrEmpty(lLine.POSComment))
                    lText.Line("    " + lLine.POSComment);
            }

            if (!string.IsNullOrEmpty(pMessage))
                lText.Rule().Line(pMessage);

            return new SlipData { SlipType = SlipTypes.Order, PrinterName = pPrinter, SlipText = lText.ToString() };
        }
    }
}
