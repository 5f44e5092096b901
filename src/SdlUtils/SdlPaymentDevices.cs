using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Payment devices (PaymentDevices).
    /// </summary>
    public static partial class SdlPaymentDevices
    {
        /// <summary>1 PayWay, 2 XPIM, 3 PayWay Net, 0 no device.</summary>
        public static int GetPaymentDeviceProvider(int pPaymentDeviceID)
        {
            SdlPaymentDevicesModel lDevice = SdlCache.PaymentDevices.Find(d => d.PaymentDeviceID == pPaymentDeviceID);
            return lDevice == null ? 0 : lDevice.ModelID;
        }
    }
}
