using System.Collections.Generic;

using Base;
using Logging;

using StandalonePOS.Models;

using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers
{
    public class EmployeeAccountsController
    {
        /// <summary>
        /// This method checks that if the login credentials are for a employee account or not
        /// </summary>
        /// <param name="pUserID"></param>
        /// <returns></returns>
        public static bool AllowEmployeeAccount(int pUserID)
        {
            // Only forwards to PosEmployeeAccount; what counts as allowed is decided there.
            return PosEmployeeAccount.AllowEmployeeAccount(pUserID);
        }

        /// <summary>
        /// This method checks that if the passed in pAccountID is of Employee account
        /// </summary>
        /// <param name="pAccountID"></param>
        /// <returns></returns>
        public static bool IsStaffAcc(int pAccountID)
        {
            return PosEmployeeAccount.IsStaffAcc(pAccountID);
        }

        /// <summary>
        /// This method gets the amount based on the employee account
        /// </summary>
        /// <param name="pProductID"></param>
        /// <param name="pAmountPrice"></param>
        /// <param name="pQty"></param>
        /// <param name="pPOSTabID"></param>
        /// <param name="pStorageAreaID"></param>
        /// <param name="pAccountID"></param>
        /// <returns></returns>
        public static decimal GetStaffAmount(int pProductID, decimal pAmountPrice, int pQty, int pPOSTabID, int pStorageAreaID, int pAccountID = -1)
        {
            SdhProductModel product = SdhProduct.GetProduct(pProductID);
            // The account is resolved from the tab and the optional account ID before pricing, so
            // the same product can be priced differently per tab.
            SdlAccountModel account = PosEmployeeAccount.GetStaffAccount(pPOSTabID, pAccountID);
            return PosEmployeeAccount.GetStaffAmount(product, pAmountPrice, pQty, pStorageAreaID, account);
        }

        /// <summary>
        /// Method can be used to reprice all available products on a table based on a Employee account
        /// If the account is not a employee account, then it will check the account that is part of the table
        /// </summary>
        /// <param name="pPOSTabID"></param>
        /// <param name="pActiveUserID"></param>
        /// <returns></returns>
        public static bool ApplyStaffAmountToTable(int pPOSTabID, int pActiveUserID)
        {
            // The tab is loaded fresh by ID before repricing. The activity log entry is written
            // only when the repricing reports a successful save.
            bool saved = PosEmployeeAccount.ApplyStaffAmountToTable(SdhPosTab.Load(pPOSTabID), pActiveUserID);
            if (saved)
            {
                SdlActivityLog.AddActivity("User chose to apply the staff rate to existing table transactions.", ActivityCategory.POSScreen, pPOSTabID, pActiveUserID);
            }
            return saved;
        }

        /// <summary>
        /// This method allocates a table to a staff account and then save it
        /// </summary>
        /// <param name="pPOSTabID"></param>
        /// <param name="pAccountID"></param>
        /// <param name="pName"></param>
        /// <param name="pActiveUserID"></param>
        /// <returns></returns>
        public static bool AllocateTableToAccount(int pPOSTabID, int pAccountID, string pName, int pActiveUserID)
        {
            SdhPosTabModel posTab = SdhPosTab.Load(pPOSTabID);
            // Reassigning the tab to a staff account detaches any guest and rooms, so contact ID
            // -1 and an empty room list are set before saving.
            posTab.AccountID = pAccountID;
            posTab.Name = pName;
            //Clean the posTab for a previous table with a linked guest and rooms
            posTab.ContactID = -1;
            posTab.Rooms = new List<int>();
            // Save returns the tab to use afterwards; Saved on that returned object decides
            // whether the allocation is logged.
            posTab = SdhPosTab.Save(posTab);
            bool saved = posTab.Saved;
            if (saved)
            {
                // The log message uses the saved tab's name alongside pName, which were set to the
                // same value above.
                SdlActivityLog.AddActivity("Allocated table '" + posTab.Name + "' to the employee account of " + pName, ActivityCategory.POSScreen, pPOSTabID, pActiveUserID);
            }
            return saved;
        }
    }
}
