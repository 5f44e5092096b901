// Stand-in for the cash-drawer kick of the printing service. A cash drawer is not rebuilt here;
// the finished stand-in records each opening to a file per printer and fails for a printer that
// is not installed.
using System;

namespace PrintingService.SlipPrinters
{
    public static class CashDrawer
    {
        /// <summary>Opens the drawer on a printer; throws when it cannot.</summary>
        public static void OpenCashDrawer(string pPrinterName) => throw new NotImplementedException("TODO");
    }
}
