/*
 * Asks for the cash drawer to open by saving a cash-drawer slip to the print queue for the given
 * user and terminal. It returns whatever QueueItemController.Save reports.
 */
using Infrastructure.Common.Enums;
using SBase = LordaliaLibrary.Base;
using Infrastructure.Common.Utilities;
using StandalonePOS.Controllers.Slip_Controllers;

namespace StandalonePOS.Controllers
{
    public class CashDrawerController
    {
        public static bool Process(int pUserID, int pPosTerminalID, 
            bool pIsStandalone = false)
        {
            var newQueue = new QueueItemController
            {
                QueueID = -1,
                SlipType = SlipTypes.CashDrawer,
                DateQueued = Methods.GetCurrentDate(),
                UserID = pUserID,
                POSTerminalID = pPosTerminalID,
                IsCashDrawer = true,
                IsStandalone = pIsStandalone,
            };
            return newQueue.Save();
        }
    }
}
