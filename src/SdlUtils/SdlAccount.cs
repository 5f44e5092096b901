using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Accounts (SdAccounts).
    /// </summary>
    public static partial class SdlAccount
    {
        /// <summary>An account's name.</summary>
        public static string GetName(int pAccountID) => throw new NotImplementedException("TODO");

        /// <summary>True when charging pTotal would pass the account's credit limit.</summary>
        public static bool CreditLimitExceeded(int pAccountID, decimal pTotal) => throw new NotImplementedException("TODO");

        /// <summary>An account's number.</summary>
        public static string GetAccountNumber(int pAccountID) => throw new NotImplementedException("TODO");

        /// <summary>An account.</summary>
        public static SdlAccountModel Load(int pAccountID) => throw new NotImplementedException("TODO");
    }
}
