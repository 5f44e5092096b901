using Infrastructure.Common.Enums;
using System;

namespace SdlUtils
{
    /// <summary>
    /// PayBay (SafeCharge) card terminals.
    /// </summary>
    public static partial class PayBayInterface
    {
        /// <summary>The device type; 2 means the charge runs here.</summary>
        public static int GetPaymentDeviceType(int pDeviceID) => throw new NotImplementedException("TODO");

        /// <summary>Starts a transaction on the device; returns its ID, empty on failure.</summary>
        public static string StartTransaction(int pDeviceID, PayBayTransactionType pType, decimal pAmount, int pUserID) => throw new NotImplementedException("TODO");
    }
}
