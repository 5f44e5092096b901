using POSSlipBuilder.Models;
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
                using (var right = new StringFormat { Alignment = StringAlignment.Far })
                {
                    var page = e.MarginBounds;
                    float height = font.GetHeight(e.Graphics);
                    float y = page.Top;

                    if (next == 0)
                    {
                        e.Graphics.DrawString("DOCKET", titleFont, Brushes.Black, page.Left, y);
                        y += titleFont.GetHeight(e.Graphics) * 1.5f;
                        e.Graphics.DrawString("Table: " + pData.TableName, font, Brushes.Black, page.Left, y);
                        if (!string.IsNullOrEmpty(pData.UserName))
                            e.Graphics.DrawString("Served by: " + pData.UserName, font, Brushes.Black, page.Left, y += height);
                        y += height * 2;
                    }

                    var lines = pData.Lines;
                    for (; lines != null && next < lines.Count && y + height * 3 <= page.Bottom; next++, y += height)
                    {
                        e.Graphics.DrawString(lines[next].Quantity + " x " + lines[next].Comments, font, Brushes.Black, page.Left, y);
                        e.Graphics.DrawString(lines[next].Amount.ToString("0.00"), font, Brushes.Black, page.Right, y, right);
                    }

                    e.HasMorePages = lines != null && next < lines.Count;
                    if (!e.HasMorePages)
                    {
                        e.Graphics.DrawLine(Pens.Black, page.Left, y + height / 2, page.Right, y + height / 2);
                        y += height;
                        e.Graphics.DrawString("Balance Due", titleFont, Brushes.Black, page.Left, y);
                        e.Graphics.DrawString(pData.BalanceDue.ToString("0.00"), titleFont, Brushes.Black, page.Right, y, right);
                    }
                }
            };
            return document;
        }
    }
}
