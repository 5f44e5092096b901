using Infrastructure.Common.Enums;
using System;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// PayBay (SafeCharge) card terminals.
    /// </summary>
    public static partial class PayBayInterface
    {
        /// <summary>The device type (PaymentDevices.DeviceType); 2 means the charge runs here, 0 for no such device.</summary>
        public static int GetPaymentDeviceType(int pDeviceID)
        {
            return SdlCache.LoadList("SELECT DeviceType FROM PaymentDevices WHERE PaymentDeviceID = @ID", (db, r) => db.SQLGetId(r, 0),
                ("@ID", pDeviceID)).FirstOrDefault();
        }
    }
}
