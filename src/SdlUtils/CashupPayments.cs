using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// The payments of a cashup.
    /// </summary>
    public static partial class CashupPayments
    {
        /// <summary>Stores a cashup's amount per payment type.</summary>
        public static bool SaveCashupPayments(int pCashupID, List<UserCashupPayments> pPayments) => throw new NotImplementedException("TODO");
    }
}
