// Stand-in for the cash-drawer kick of the printing service: the real one sends the drawer's
// open pulse through the receipt printer the drawer hangs on. A cash drawer is not rebuilt here;
// this stand-in records each opening as a line in a file per printer, under the folder named by
// the CashDrawerFolder setting, and fails for a printer that is not installed.
using Infrastructure.Common.Utilities;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;

namespace PrintingService.SlipPrinters
{
    public static class CashDrawer
    {
        /// <summary>Opens the drawer on a printer; throws when it cannot.</summary>
        public static void OpenCashDrawer(string pPrinterName)
        {
            if (!PrinterSettings.InstalledPrinters.Cast<string>().Contains(pPrinterName))
                throw new InvalidOperationException("Printer '" + pPrinterName + "' is not installed");

            Directory.CreateDirectory(Settings.Current.CashDrawerFolder);
            File.AppendAllText(Path.Combine(Settings.Current.CashDrawerFolder, pPrinterName + ".log"),
                               Methods.GetCurrentDate().ToString("yyyy-MM-dd HH:mm:ss") + " opened" + Environment.NewLine);
        }
    }
}
