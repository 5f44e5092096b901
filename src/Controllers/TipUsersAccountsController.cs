/*
 * Builds one combined list of active users and of active accounts whose type ID is 7, each wrapped
 * in a POSTipUserAccountsModel. A user entry carries AccountID -1, and an account entry carries
 * UserID -1. GetDataAsync puts a "<None>" entry, with both IDs at -1, at the front of the list. It
 * then appends the entries from GetTipUsersAccounts, which it runs on a background task.
 */
using System;
using StandalonePOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;


namespace StandalonePOS.Controllers
{
    public class TipUsersAccountsController
    {
        public async Task<List<POSTipUserAccountsModel>> GetDataAsync()
        {
            List<POSTipUserAccountsModel> tipUserAccountsList = new List<POSTipUserAccountsModel>();
            try
            {
                // The "<None>" entry is added before the fetch, so it is always at index 0.
                POSTipUserAccountsModel tipUserAccount = new POSTipUserAccountsModel() { UserID = -1, Name = "<None>", AccountID = -1 };
                tipUserAccountsList.Add(tipUserAccount);
                List<POSTipUserAccountsModel> tipUserAccounts = await Task.Run(() => GetTipUsersAccounts().ToList());
                tipUserAccountsList.AddRange(tipUserAccounts);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get tip user account data async: ", ex, false);
                throw new Exception("Could not get tip user account data async",ex);                
            }
            return tipUserAccountsList;
        }

        public static List<POSTipUserAccountsModel> GetTipUsersAccounts()
        {
            List<POSTipUserAccountsModel> tipUserAccountList = new List<POSTipUserAccountsModel>();
            try
            {

                // Users come first, in cache order. Their names come from SdlUser.UserDisplayName
                // rather than from the cached model.
                List<Infrastructure.Common.Models.SdlUserModel> usrList = SdlCache.Users.Where(a => a.IsActive).ToList();
                if (usrList != null)
                {
                    foreach (Infrastructure.Common.Models.SdlUserModel item in usrList)
                    {
                        POSTipUserAccountsModel tipUserAccount = new POSTipUserAccountsModel()
                        {
                            UserID = item.UserID,
                            Name = SdlUser.UserDisplayName(item.UserID),
                            AccountID = -1
                        };
                        tipUserAccountList.Add(tipUserAccount);
                    }
                }
                // Accounts follow the users. Only accounts with type ID 7 and mIsActive set are
                // added, each named by its mName.
                List<Infrastructure.Common.Structs.AccountsStruct> accList = SdlCache.Accounts.Where(a => a.mIsActive && a.mAccountTypeID == 7).ToList();
                if(accList != null)
                {
                    foreach (Infrastructure.Common.Structs.AccountsStruct item in accList)
                    {
                        POSTipUserAccountsModel tipUserAccount = new POSTipUserAccountsModel()
                        {
                            UserID = -1,
                            Name = item.mName,
                            AccountID = item.mAccountID
                        };
                        tipUserAccountList.Add(tipUserAccount);
                    }
                }
                
            }
            catch (Exception ex)
            {
                // When GetDataAsync is the caller, a failure is logged and wrapped here, then
                // logged and wrapped again there.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get tip users and accounts: ", ex, false);
                throw new Exception("Could not get tip users and accounts",ex);
            }


            return tipUserAccountList;
        }



    }
}
