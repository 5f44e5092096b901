using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// User cashups.
    /// </summary>
    public static partial class Cashup
    {
        /// <summary>True when the user has cashups not done yet.</summary>
        public static bool AnyOutstandingCashups(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>Cashes a user up.</summary>
        public static ResponseStruct PerformCashup(int pActiveUserID, int pUserID, decimal pTotalCashOnHand) => throw new NotImplementedException("TODO");

        /// <summary>A user's turnover.</summary>
        public static CashUpTurnoverModel LoadTurnOverAmounts(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>The cash on hand lines to count.</summary>
        public static List<CashOnHandModel> PopulateCashOnHand() => throw new NotImplementedException("TODO");

        /// <summary>The users to cash up.</summary>
        public static List<UsersModel> LoadCashUpUsers() => throw new NotImplementedException("TODO");
    }
}
