using System;

namespace SdlUtils
{
    /// <summary>
    /// Debtor account balances.
    /// </summary>
    public static partial class SdhDebtor
    {
        /// <summary>Today's total charged to an account.</summary>
        public static decimal GetDailyTransactionsTotal(int pAccountID) => throw new NotImplementedException("TODO");

        /// <summary>An account's balance from debtor ageing.</summary>
        public static decimal GetDebtorAgeingDebtorBalance(int pAccountID) => throw new NotImplementedException("TODO");
    }
}
