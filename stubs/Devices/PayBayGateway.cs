// Stand-in for the PayBay (SafeCharge) card gateway that PayBayInterface.StartTransaction charges
// cards through. The payment service is not rebuilt here: this stand-in approves each charge with a
// new transaction ID, unless the setting CardTerminalDeclines makes it decline (an empty ID).
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using System;

namespace SdlUtils
{
    internal static class PayBayGateway
    {
        /// <summary>Charges pAmount through the device; the gateway's transaction ID, empty when declined.</summary>
        internal static string StartTransaction(int pDeviceID, PayBayTransactionType pType, decimal pAmount, int pUserID)
        {
            return Settings.Current.CardTerminalDeclines ? "" : "PB" + pDeviceID + "-" + Guid.NewGuid().ToString("N");
        }
    }
}
