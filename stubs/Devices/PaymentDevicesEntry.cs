// Stand-in for the card-terminal library (PaymentDevices.Entry), which runs sales, refunds and
// voids on the venue's card terminals (PayWay, XPIM, PayWay Net) and, as that library does, saves
// an approved sale's line (DevicePaymentData.TransactionData) with its card reference. A card
// terminal is not rebuilt here: this stand-in approves the amount it is sent with a reference it
// makes (keeping the caller's reference as the card reference when one is sent), unless the setting CardTerminalDeclines makes it decline, and remembers each approved
// transaction (in memory) so GetDevicePaymentInfo can give it back for a refund.
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using SdlUtils;
using System;
using System.Collections.Concurrent;

namespace PaymentDevices
{
    public static class Entry
    {
        private static readonly ConcurrentDictionary<string, DevicePaymentInfo> mApproved = new ConcurrentDictionary<string, DevicePaymentInfo>();

        /// <summary>Runs a payment or refund on the device and waits for its answer.</summary>
        public static DevicePaymentResponse WaitedDevicePayment(DevicePaymentData pData)
        {
            if (Settings.Current.CardTerminalDeclines)
                return new DevicePaymentResponse { Successful = false, TransactionResultMessage = "Declined", TransactionComment = "", TransactionReference = "" };

            int lProvider = SdlPaymentDevices.GetPaymentDeviceProvider(pData.PaymentDeviceID);
            string lDeviceReference = pData.PaymentDeviceID + "-" + Guid.NewGuid().ToString("N");
            string lReference = string.IsNullOrEmpty(pData.TransactionReference) ? lDeviceReference : pData.TransactionReference;
            // XPIM and PayWay Net take the amount in cents.
            decimal lAmount = (lProvider == 2 || lProvider == 3) ? pData.Amount / 100 : pData.Amount;

            if (pData.TransactionData != null)
            {
                pData.TransactionData.CreditCardReference = lReference;
                pData.TransactionData.PaymentDeviceID = pData.PaymentDeviceID;
                if (!SdhTransaction.SaveNew(pData.TransactionData, pData.AccountID, pData.ReservationID, -1, pData.TransactionData.PaymentTypeID, true, pData.UserID).Saved)
                    return new DevicePaymentResponse { Successful = false, TransactionResultMessage = "Could not save the card payment", TransactionComment = "", TransactionReference = "" };
            }

            mApproved[lReference] = new DevicePaymentInfo { PaymentDeviceID = pData.PaymentDeviceID, DeviceProvider = lProvider, AmountTotal = (double)lAmount, TR = lDeviceReference };
            return new DevicePaymentResponse { Successful = true, TransactionResultMessage = "Approved", TransactionComment = " " + lDeviceReference, TransactionReference = lReference };
        }

        /// <summary>What the device knows of an earlier payment, by its reference; provider 0 for one it never approved.</summary>
        public static DevicePaymentInfo GetDevicePaymentInfo(string pReference)
        {
            return mApproved.TryGetValue(pReference ?? "", out DevicePaymentInfo lInfo) ? lInfo : new DevicePaymentInfo { TR = "" };
        }
    }
}
