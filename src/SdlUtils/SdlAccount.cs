using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Accounts (SdAccounts).
    /// </summary>
    public static partial class SdlAccount
    {
        /// <summary>An account's name; "" for an unknown account.</summary>
        public static string GetName(int pAccountID)
        {
            return SdlCache.Accounts.FirstOrDefault(a => a.mAccountID == pAccountID).mName ?? "";
        }

        /// <summary>
        /// True when charging pTotal would pass the account's credit limit (on top of its debtor
        /// balance) or its daily credit limit (on top of today's charges).
        /// </summary>
        public static bool CreditLimitExceeded(int pAccountID, decimal pTotal)
        {
            var lLimits = SdlCache.LoadList("SELECT HasCreditLimit, CreditLimit, HasDailyCreditLimit, DailyCreditLimit FROM " + SdlCache.GetSharedTableName("SdAccounts") +
                " WHERE AccountID=@ID", (db, r) => new { Has = db.SQLGetBoolean(r, 0), Limit = db.SQLGetDecimal(r, 1), HasDaily = db.SQLGetBoolean(r, 2), Daily = db.SQLGetDecimal(r, 3) },
                ("@ID", pAccountID)).FirstOrDefault();
            if (lLimits == null)
                return false;
            return (lLimits.Has && SdhDebtor.GetDebtorAgeingDebtorBalance(pAccountID) + pTotal > lLimits.Limit)
                || (lLimits.HasDaily && SdhDebtor.GetDailyTransactionsTotal(pAccountID) + pTotal > lLimits.Daily);
        }

        /// <summary>An account's number; "" for an unknown account.</summary>
        public static string GetAccountNumber(int pAccountID)
        {
            return SdlCache.LoadList("SELECT AccountNumber FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@ID",
                (db, r) => db.SQLGetString(r, 0).Trim(), ("@ID", pAccountID)).FirstOrDefault() ?? "";
        }

        /// <summary>An account with its POS (staff) settings; an unknown account gives IDs of -1.</summary>
        public static SdlAccountModel Load(int pAccountID)
        {
            return SdlCache.LoadList("SELECT AccountID, AccountTypeID, PosAccIsActive, PosAccRateNameID, PosAccUseCostPrice, PosAccPercIncrement FROM " +
                SdlCache.GetSharedTableName("SdAccounts") + " WHERE AccountID=@ID", (db, r) => new SdlAccountModel
                {
                    AccountID = db.SQLGetId(r, 0),
                    AccountTypeID = db.SQLGetId(r, 1),
                    StaffPosAccount = new sPosAccount
                    {
                        IsActive = db.SQLGetBoolean(r, 2),
                        RateNameID = db.SQLGetId(r, 3),
                        UseCostPrice = db.SQLGetBoolean(r, 4),
                        PercIncrement = db.SQLGetDecimal(r, 5)
                    }
                }, ("@ID", pAccountID)).FirstOrDefault() ?? new SdlAccountModel { AccountID = -1, AccountTypeID = -1 };
        }
    }
}
