// Stand-in for the card-terminal library (PaymentDevices.Entry). A card terminal is not rebuilt
// here; the finished stand-in approves the amount it is given unless the settings make it decline.
using Infrastructure.Common.Structs;
using System;

namespace PaymentDevices
{
    public static class Entry
    {
        /// <summary>Runs a payment or refund on the device and waits for its answer.</summary>
        public static DevicePaymentResponse WaitedDevicePayment(DevicePaymentData pData) => throw new NotImplementedException("TODO");

        /// <summary>What the device knows of an earlier payment, by its reference.</summary>
        public static DevicePaymentInfo GetDevicePaymentInfo(string pReference) => throw new NotImplementedException("TODO");
    }
}
