using Infrastructure.Common.Utilities;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Debtor account balances.
    /// </summary>
    public static partial class SdhDebtor
    {
        /// <summary>Today's total charged to an account: its live lines on tabs closed today (as AccountsController.GetAccounts counts them).</summary>
        public static decimal GetDailyTransactionsTotal(int pAccountID)
        {
            return SdlCache.LoadList("SELECT SUM(T.Amount) FROM SdTransactions T INNER JOIN SdPosTabs P ON T.PosTabID=P.PosTabID " +
                "WHERE T.AccountID=@ID AND T.Cancel_TransactionID IS NULL AND CAST(P.Closed_Date AS DATE)=@Date",
                (db, r) => db.SQLGetDecimal(r, 0), ("@ID", pAccountID), ("@Date", Methods.GetCurrentDate().Date)).FirstOrDefault();
        }

        /// <summary>An account's debtor balance: the sum of its live lines.</summary>
        public static decimal GetDebtorAgeingDebtorBalance(int pAccountID)
        {
            return SdlCache.LoadList("SELECT SUM(Amount) FROM SdTransactions WHERE AccountID=@ID AND Cancel_TransactionID IS NULL",
                (db, r) => db.SQLGetDecimal(r, 0), ("@ID", pAccountID)).FirstOrDefault();
        }
    }
}
