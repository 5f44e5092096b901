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
            var slips = new List<SlipData>();
            string userName = SdlUser.GetUserFirstLastName(pDetails.UserId);

            foreach (var printer in pDetails.PosProductsPerPrinterList)
            {
                var lines = pDetails.Trans.Where(T => printer.mProductIDs != null && printer.mProductIDs.Contains(T.ProductID)).ToList();
                if (lines.Count <= 0)
                    continue;

                if (!pInstalledPrinters.Contains(printer.mPrinter))
                    pPrintError = true;

                slips.Add(buildSlip(pDetails, userName, printer.mPrinter, lines, pDetails.ProcessWithMessage ? printer.mComment : null));
            }

            return slips;
        }

        private static SlipData buildSlip(POSPrintDetails pDetails, string pUserName, string pPrinter, List<SdhTransactionModel> pLines, string pMessage)
        {
            var text = new SlipText(pDetails.IsVoid ? "*** VOID ORDER ***" : "ORDER", pDetails.PosTerminal, pUserName)
                .Line("Table: " + pDetails.TableName)
                .Rule();

            foreach (var line in pLines)
            {
                text.Line(line.Quantity + " x " + line.Comments);
                if (!string.IsNullOrEmpty(line.POSComment))
                    text.Line("    " + line.POSComment);
            }

            if (!string.IsNullOrEmpty(pMessage))
                text.Rule().Line(pMessage);

            return new SlipData { SlipType = SlipTypes.Order, PrinterName = pPrinter, SlipText = text.ToString() };
        }
    }
}
