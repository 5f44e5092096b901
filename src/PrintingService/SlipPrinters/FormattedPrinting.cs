using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace PrintingService.SlipPrinters
{
    /// <summary>
    /// Sends documents and slip text to printers.
    /// </summary>
    public partial class FormattedPrinting
    {
        /// <summary>Prints a document; returns the error text, empty on success.</summary>
        public string Print(PrintDocument pDocument)
        {
            try
            {
                pDocument.PrintController = new StandardPrintController();
                pDocument.Print();
                return "";
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not print " + pDocument.DocumentName + " on " + pDocument.PrinterSettings.PrinterName, ex);
                return (ex.InnerException ?? ex).Message;
            }
        }

        /// <summary>Prints a slip's text on a printer, in a fixed-width font; returns the error text, empty on success.</summary>
        public string Print(SlipTypes pSlipType, string pPrinterName, string pSlipText)
        {
            var lLines = (pSlipText ?? "").TrimEnd().Replace("\r", "").Split('\n');
            int lNext = 0;

            var lDocument = new PrintDocument { DocumentName = pSlipType.ToString() };
            lDocument.PrinterSettings.PrinterName = pPrinterName ?? "";
            lDocument.PrintPage += (sender, e) =>
            {
                using (var lFont = new Font(FontFamily.GenericMonospace, 9))
                {
                    // Laid out in points: the margins are in hundredths of an inch.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    float lY = e.MarginBounds.Top * 0.72f;
                    float lHeight = lFont.GetHeight(e.Graphics);
                    for (; lNext < lLines.Length && lY + lHeight <= e.MarginBounds.Bottom * 0.72f; lNext++, lY += lHeight)
                        e.Graphics.DrawString(lLines[lNext], lFont, Brushes.Black, e.MarginBounds.Left * 0.72f, lY);
                }
                e.HasMorePages = lNext < lLines.Length;
            };

            return Print(lDocument);
        }
    }
}
