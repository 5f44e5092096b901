/*
 * Request shapes for opening a cash drawer and for printing a cashup; the cashup model implements
 * ICashup.
 */
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;

namespace StandalonePOS.Controllers.Slip_Controllers.Models
{
    public class CashDrawerModel
    {
        public int UserID { get; set; }
        public int POSTerminalID { get; set; }
    }

    /// <summary>
    /// Identifies one cashup by CashupID, plus the user and terminal it is printed for.
    /// </summary>
    public class CashupPrintingModel : ICashup
    {
        public int CashupID { get; set; }
        public int UserID { get; set; }
        public int POSTerminalID { get; set; }
        public bool PrintRaw { get; set; }
    }
}
