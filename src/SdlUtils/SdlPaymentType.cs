using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Payment types (SdlPaymentTypes).
    /// </summary>
    public static partial class SdlPaymentType
    {
        /// <summary>Payment type IDs the code books itself.</summary>
        public enum PaymentTypeID
        {
            EFTDeviceRefund = 21
        }

        /// <summary>A payment type's description.</summary>
        public static string GetPaymentTypeDescription(int pPaymentTypeID)
        {
            SdlPaymentTypeModel lType = SdlCache.PaymentTypes.Find(p => p.PaymentTypeID == pPaymentTypeID);
            return lType == null ? "" : lType.Description ?? "";
        }

        /// <summary>A payment type's name.</summary>
        public static string GetPaymentTypeName(int pPaymentTypeID)
        {
            SdlPaymentTypeModel lType = SdlCache.PaymentTypes.Find(p => p.PaymentTypeID == pPaymentTypeID);
            return lType == null ? "" : lType.Name ?? "";
        }
    }
}
