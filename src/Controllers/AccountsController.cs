/*
 * Loads venue accounts for the POS from the shared accounts table. It offers two views: an async
 * full list for syncing, and a filtered search list of active, unblocked accounts with daily and
 * overall credit figures worked out per row. Each loader builds SQL text, opens a handler from
 * DatabaseHandler and reads rows by column position into models. On failure the error is logged
 * against the active venue from SdlCache and rethrown wrapped, so callers get an exception rather
 * than an empty list. The remaining static methods hand single-account lookups and credit checks
 * to SdhDebtor and SdlAccount, skipping the call for non-positive IDs.
 */
using DatabaseHandlers;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using Logging;
using SBase = LordaliaLibrary.Base;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Policy;

namespace StandalonePOS.Controllers
{
    public class AccountsController
    {
        /// <summary>
        /// Get all pos accounts, asynchronously.
        /// </summary>
        /// <returns>
        /// The asynchronous task.
        /// </returns>
        public async Task<List<POSAccountModel>> GetDataAsync()
        {
            var pAccounts = new List<POSAccountModel>();
            try
            {
                // Task.Run moves the blocking database read off the caller's thread, and ToList
                // copies the returned list. Any exception from the loader surfaces at the await
                // and is caught below.
                pAccounts = await Task.Run(() => getAllPosAccounts().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not get pos accounts async", ex);
                // getSyncAccounts has already logged the failure, so a failed load produces two
                // log entries and two layers of wrapping.
                throw new Exception($"Could not get pos accounts async", ex);
            }
            return pAccounts;
        }

        /// <summary>
        /// Returns every account row, whatever its active or blocked flags.
        /// </summary>
        private static List<POSAccountModel> getAllPosAccounts()
        {
            return getSyncAccounts();
        }

        /// <summary>
        /// Gets All Sync Accounts
        /// </summary>
        /// <returns></returns>
        private static List<POSAccountModel> getSyncAccounts()
        {
            var accounts = new List<POSAccountModel>();
            try
            {
                // The column order in this SELECT fixes the ordinals read below (0 = AccountID
                // through 12 = PosAccPercIncrement). Adding or reordering a column means shifting
                // every index that follows it.
                var sqlStatement = "SELECT AccountID,AccountTypeID,Name,Taxed,IsActive,DepositRequired,ExcludeGratuities,BlockPos,IsDebtor,PosAccIsActive," +
                                   "PosAccRateNameID,PosAccUseCostPrice,PosAccPercIncrement " +
                                   "FROM " + SdlCache.GetSharedTableName("SdAccounts");

                // Rows come back grouped by account type and then by name, and the list keeps that
                // order.
                sqlStatement += " ORDER BY AccountTypeID,Name";
                using (var dbTrans = DatabaseHandler.GetDatabaseHandler())
                {
                    dbTrans.CreateCommand(sqlStatement);
                    using (var rsAccount = dbTrans.ExecuteReader())
                    {
                        while (rsAccount.Read())
                        {

                            var account = new POSAccountModel();
                            account.AccountID = dbTrans.SQLGetId(rsAccount, 0);
                            account.AccountTypeID = dbTrans.SQLGetId(rsAccount, 1);
                            // Nulls are handled per column: a null Name becomes "", a null
                            // DepositRequired becomes 0, null PosAcc flags become false, a null
                            // PosAccRateNameID becomes -1 and a null PosAccPercIncrement becomes
                            // 0. Columns 3, 4, 6, 7 and 8 are read with GetBoolean and no null
                            // check, so a NULL in any of them throws and aborts the whole load.
                            account.Name = rsAccount.IsDBNull(2) ? "" : rsAccount.GetString(2);
                            account.Taxed = rsAccount.GetBoolean(3);
                            account.IsActive = rsAccount.GetBoolean(4);
                            // DepositRequired is stored as DepositPerc through GetFloat, which
                            // requires a single-precision real column; any other column type makes
                            // GetFloat throw.
                            account.DepositPerc = rsAccount.IsDBNull(5) ? 0 : rsAccount.GetFloat(5);
                            account.ExcludeGratuities = rsAccount.GetBoolean(6);
                            account.BlockPos = rsAccount.GetBoolean(7);
                            account.IsDebtor = rsAccount.GetBoolean(8);
                            account.PosAccIsActive = !rsAccount.IsDBNull(9) && rsAccount.GetBoolean(9);
                            // -1 stands for "no rate name" when the column is NULL.
                            account.PosAccRateNameID = rsAccount.IsDBNull(10) ? -1 : rsAccount.GetInt32(10);
                            account.PosAccUseCostPrice = !rsAccount.IsDBNull(11) && rsAccount.GetBoolean(11);
                            // The value is read as decimal and converted to double; for example, a
                            // stored 12.50 becomes 12.5.
                            account.PosAccPercIncrement = rsAccount.IsDBNull(12) ? 0 : Convert.ToDouble(rsAccount.GetDecimal(12));

                            accounts.Add(account);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not load POS Accounts to sync", ex);
                // Keeps the original message text and carries the original exception as the inner
                // exception.
                throw new Exception(ex.Message, ex);
            }

            return accounts;
        }

        /// <summary>
        /// Returns -1 for any account ID of zero or less without querying; otherwise returns
        /// SdhDebtor's total for the day.
        /// </summary>
        public static decimal GetDailyTransactionsTotal(int pAccountID)
        {
            if (pAccountID > 0)
            {
                return SdhDebtor.GetDailyTransactionsTotal(pAccountID);
            }
            return -1;
        }

        /// <summary>
        /// Builds the search list of active accounts that are not blocked from POS. Rows are
        /// filtered either by staff-only or by account type, and optionally matched against several
        /// search terms. Each row carries today's spend and the credit still available.
        /// </summary>
        public static List<PosAccountsListModel> GetAccounts(List<string> pSearchVals, int pAccTypeFilter, bool pStaffOnly)
        {
            var pAccounts = new List<PosAccountsListModel>();
            try
            {
                // The correlated subquery sums the amounts of non-cancelled transactions on POS
                // tabs closed on @Date for each account, and its result is read as column 7. It
                // yields NULL when the account has no such transactions.
                var sqlStatement = "SELECT A.AccountNumber,A.Name,A.AccountID,A.CreditLimit,A.HasCreditLimit,A.DailyCreditLimit,A.HasDailyCreditLimit, " +
                                   "(SELECT SUM(T.Amount) " +
                                   "FROM SdTransactions (NOLOCK) T INNER JOIN SdPosTabs P ON T.PosTabID = P.PosTabID " +
                                   "WHERE T.AccountID = A.AccountID AND T.Cancel_TransactionID IS NULL AND CAST(P.Closed_Date AS DATE) = @Date AND T.PosTabID IS NOT NULL) " +
                                   "FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A " +
                                   "WHERE A.BlockPos=" + DatabaseHandler.SQLBoolean(false) + " AND A.IsActive=" + DatabaseHandler.SQLBoolean(true);

                // Staff-only takes priority: in that branch both the type filter and the PSA
                // exclusion are skipped.
                if (pStaffOnly)
                {
                    sqlStatement += " AND AccountTypeID=" + ((int)AccountTypes.Staff);
                }
                else
                {
                    // -1 means no type filter, and any other value is appended as a literal. PSA
                    // accounts are still excluded, so passing the PSA type returns no rows.
                    if (pAccTypeFilter != -1)
                    {
                        sqlStatement += " AND AccountTypeID=" + pAccTypeFilter;
                    }

                    sqlStatement = sqlStatement + " AND AccountTypeID <> " + (int)(AccountTypes.PSA);
                }

                if (pSearchVals != null && pSearchVals.Count > 0)
                {
                    // Every term is joined by OR inside one bracket, which is then ANDed with the
                    // earlier conditions. With two terms the clause is AND ( Name LIKE @Search0 OR
                    // AccountNumber LIKE @Search0 OR Name LIKE @Search1 OR AccountNumber LIKE
                    // @Search1).
                    sqlStatement += " AND (";
                    for (var s = 0; s < pSearchVals.Count; s++)
                    {
                        sqlStatement += (s == 0 ? "" : " OR") + " Name LIKE @Search" + s
                                        + " OR AccountNumber LIKE @Search" + s;
                    }
                    sqlStatement += ")";
                }

                sqlStatement += " ORDER BY Name";
                using (var dbTrans = DatabaseHandler.GetDatabaseHandler())
                {
                    dbTrans.CreateCommand(sqlStatement);
                    // Only the date part of the current date is bound, to match the CAST of
                    // Closed_Date to DATE.
                    dbTrans.AddParameter("@Date", DbType.DateTime, Methods.GetCurrentDate().Date, ParameterDirection.Input);
                    if (pSearchVals != null)
                    {
                        for (var s = 0; s < pSearchVals.Count; s++)
                        {
                            // Each term is wrapped in % so it matches anywhere in the name or
                            // account number; for example, "smi" becomes "%smi%". An empty list
                            // adds no search parameters, and the SQL then has no search clause
                            // either.
                            dbTrans.AddParameter("@Search" + s, DbType.String, "%" + pSearchVals[s] + "%", ParameterDirection.Input);
                        }
                    }
                    using (var rsAccount = dbTrans.ExecuteReader())
                    {
                        while (rsAccount.Read())
                        {
                            var pModel = new PosAccountsListModel();
                            // The account number is trimmed, so a padded value such as "A001  "
                            // comes back as "A001".
                            pModel.AccountNumber = dbTrans.SQLGetString(rsAccount, 0).Trim();
                            pModel.Name = dbTrans.SQLGetString(rsAccount, 1);
                            pModel.AccountID = dbTrans.SQLGetId(rsAccount, 2);
                            pModel.CreditLimit = dbTrans.SQLGetDecimal(rsAccount, 3);
                            pModel.HasCreditLimit = dbTrans.SQLGetBoolean(rsAccount, 4);
                            pModel.DailyCreditLimit = dbTrans.SQLGetDecimal(rsAccount, 5);
                            pModel.DailyHasCreditLimit = dbTrans.SQLGetBoolean(rsAccount, 6);

                            // A day total of zero or less leaves the full daily limit available;
                            // otherwise the total is subtracted. With a limit of 500 and 120
                            // spent, 380 is available; if the spend exceeds the limit, the figure
                            // goes negative.
                            var pTodaysTotal = dbTrans.SQLGetDecimal(rsAccount, 7);
                            if (pTodaysTotal <= 0)
                            {
                                pModel.DailyBalanceAvail = pModel.DailyCreditLimit;
                            }
                            else
                            {
                                pModel.DailyBalanceAvail = pModel.DailyCreditLimit - pTodaysTotal;
                            }


                            //Factor In Credit Limit
                            if (pModel.HasCreditLimit)
                            {
                                // This makes one extra SdhDebtor lookup per row. TotalAvail is the
                                // limit minus the debtor ageing balance: a limit of 1000 with a
                                // balance of 300 gives 700.
                                pModel.BalanceAvail = SdhDebtor.GetDebtorAgeingDebtorBalance(pModel.AccountID);
                                pModel.TotalAvail = pModel.CreditLimit - pModel.BalanceAvail;
                            }
                            else
                            {
                                // All three figures are zeroed when there is no credit limit, so a
                                // TotalAvail of 0 alone does not mean credit is used up; check
                                // HasCreditLimit.
                                pModel.CreditLimit = 0;
                                pModel.BalanceAvail = 0;
                                pModel.TotalAvail = 0;
                            }

                            pAccounts.Add(pModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not load POS Accounts", ex);
                throw new Exception($"Could not load POS Accounts", ex);
            }
            return pAccounts;
        }

        /// <summary>
        /// Returns whether SdlAccount.CreditLimitExceeded reports the limit exceeded for pTotal.
        /// Non-positive IDs return false without a lookup.
        /// </summary>
        public static bool GetAccountCreditLimit(int pAccountID, decimal pTotal = 0)
        {
            if (pAccountID > 0)
            {
                return SdlAccount.CreditLimitExceeded(pAccountID, pTotal);
            }
            return false;
        }

        public static string GetPOSAccountNumber(int pAccountID)
        {
            return SdlAccount.GetAccountNumber(pAccountID);
        }

        public static string GetPOSAccountName(int pAccountID)
        {
            return SdlAccount.GetName(pAccountID);
        }
    }
}
