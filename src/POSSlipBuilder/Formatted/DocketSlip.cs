using POSSlipBuilder.Models;
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace POSSlipBuilder.Formatted
{
    /// <summary>
    /// Lays out a formatted docket (a tab's bill) as a print document.
    /// </summary>
    public partial class DocketSlip
    {
        /// <summary>
        /// The document that prints the docket on the terminal's printer: the table, the waiter,
        /// each line with its quantity and amount, and the balance due.
        /// </summary>
        public PrintDocument GetPrintDocument(DocketConstructionData pData)
        {
            int lNext = 0;
            var lDocument = new PrintDocument { DocumentName = "Docket " + pData.TableName };
            lDocument.PrinterSettings.PrinterName = pData.PrinterName ?? "";
            lDocument.PrintPage += (sender, e) =>
            {
                using (var lTitleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
                using (var lFont = new Font(FontFamily.GenericSansSerif, 9))
                {
                    // Laid out in points, on a slip printer's width (80 mm paper) from the left margin.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    float lLeft = e.MarginBounds.Left * 0.72f, lRight = lLeft + Math.Min(e.MarginBounds.Width * 0.72f, 200f);
                    float lBottom = e.MarginBounds.Bottom * 0.72f, lY = e.MarginBounds.Top * 0.72f;
                    float lHeight = lFont.GetHeight(e.Graphics);

                    if (lNext == 0)
                    {
                        e.Graphics.DrawString("DOCKET", lTitleFont, Brushes.Black, lLeft, lY);
                        lY += lTitleFont.GetHeight(e.Graphics) * 1.5f;
                        e.Graphics.DrawString("Table: " + pData.TableName, lFont, Brushes.Black, lLeft, lY);
                        if (!string.IsNullOrEmpty(pData.UserName))
                            e.Graphics.DrawString("Served by: " + pData.UserName, lFont, Brushes.Black, lLeft, lY += lHeight);
                        lY += lHeight * 2;
                    }

                    var lLines = pData.Lines;
                    for (; lLines != null && lNext < lLines.Count && lY + lHeight * 3 <= lBottom; lNext++, lY += lHeight)
                    {
                        e.Graphics.DrawString(lLines[lNext].Quantity + " x " + lLines[lNext].Comments, lFont, Brushes.Black, lLeft, lY);
                        drawRight(e.Graphics, lLines[lNext].Amount.ToString("0.00"), lFont, lRight, lY);
                    }

                    e.HasMorePages = lLines != null && lNext < lLines.Count;
                    if (!e.HasMorePages)
                    {
                        e.Graphics.DrawLine(Pens.Black, lLeft, lY + lHeight / 2, lRight, lY + lHeight / 2);
                        lY += lHeight;
                        e.Graphics.DrawString("Balance Due", lTitleFont, Brushes.Black, lLeft, lY);
                        drawRight(e.Graphics, pData.BalanceDue.ToString("0.00"), lTitleFont, lRight, lY);
                    }
                }
            };
            return lDocument;
        }

        /// <summary>Draws text ending at pRight.</summary>
        private static void drawRight(Graphics pGraphics, string pText, Font pFont, float pRight, float pY)
        {
            pGraphics.DrawString(pText, pFont, Brushes.Black, pRight - pGraphics.MeasureString(pText, pFont).Width, pY);
        }
    }
}
