// Stand-in for the PayBay (SafeCharge) card gateway: the part of PayBayInterface that charges cards
// (StartTransaction). The payment service is not rebuilt here: this stand-in approves each charge with a
// new transaction ID, unless the setting CardTerminalDeclines makes it decline (an empty ID).
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using System;

namespace SdlUtils
{
    public static partial class PayBayInterface
    {
        /// <summary>Starts a transaction on the device through the PayBay gateway; returns its ID, empty on failure.</summary>
        public static string StartTransaction(int pDeviceID, PayBayTransactionType pType, decimal pAmount, int pUserID)
        {
            return Settings.Current.CardTerminalDeclines ? "" : "PB" + pDeviceID + "-" + Guid.NewGuid().ToString("N");
        }
    }
}
