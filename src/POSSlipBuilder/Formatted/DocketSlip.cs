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
            int next = 0;
            var document = new PrintDocument { DocumentName = "Docket " + pData.TableName };
            document.PrinterSettings.PrinterName = pData.PrinterName ?? "";
            document.PrintPage += (sender, e) =>
            {
                using (var titleFont = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
                using (var font = new Font(FontFamily.GenericSansSerif, 9))
                {
                    // Laid out in points, on a slip printer's width (80 mm paper) from the left margin.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    float left = e.MarginBounds.Left * 0.72f, right = left + Math.Min(e.MarginBounds.Width * 0.72f, 200f);
                    float bottom = e.MarginBounds.Bottom * 0.72f, y = e.MarginBounds.Top * 0.72f;
                    float height = font.GetHeight(e.Graphics);

                    if (next == 0)
                    {
                        e.Graphics.DrawString("DOCKET", titleFont, Brushes.Black, left, y);
                        y += titleFont.GetHeight(e.Graphics) * 1.5f;
                        e.Graphics.DrawString("Table: " + pData.TableName, font, Brushes.Black, left, y);
                        if (!string.IsNullOrEmpty(pData.UserName))
                            e.Graphics.DrawString("Served by: " + pData.UserName, font, Brushes.Black, left, y += height);
                        y += height * 2;
                    }

                    var lines = pData.Lines;
                    for (; lines != null && next < lines.Count && y + height * 3 <= bottom; next++, y += height)
                    {
                        e.Graphics.DrawString(lines[next].Quantity + " x " + lines[next].Comments, font, Brushes.Black, left, y);
                        drawRight(e.Graphics, lines[next].Amount.ToString("0.00"), font, right, y);
                    }

                    e.HasMorePages = lines != null && next < lines.Count;
                    if (!e.HasMorePages)
                    {
                        e.Graphics.DrawLine(Pens.Black, left, y + height / 2, right, y + height / 2);
                        y += height;
                        e.Graphics.DrawString("Balance Due", titleFont, Brushes.Black, left, y);
                        drawRight(e.Graphics, pData.BalanceDue.ToString("0.00"), titleFont, right, y);
                    }
                }
            };
            return document;
        }

        /// <summary>Draws text ending at pRight.</summary>
        private static void drawRight(Graphics pGraphics, string pText, Font pFont, float pRight, float pY)
        {
            pGraphics.DrawString(pText, pFont, Brushes.Black, pRight - pGraphics.MeasureString(pText, pFont).Width, pY);
        }
    }
}
