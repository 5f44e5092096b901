using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Staff (employee) accounts on the POS: SdAccounts rows of type Staff, whose PosAcc* settings
    /// give the staff price.
    /// </summary>
    public static partial class PosEmployeeAccount
    {
        /// <summary>True when the user holds the right to charge to an employee account.</summary>
        public static bool AllowEmployeeAccount(int pUserID)
        {
            return SdhUserSecurity.UserMayExecute(pUserID, SdhSecurity.EmployeeAccount);
        }

        /// <summary>True when the account is a staff account.</summary>
        public static bool IsStaffAcc(int pAccountID)
        {
            return pAccountID > 0 && SdlAccount.Load(pAccountID).AccountTypeID == (int)AccountTypes.Staff;
        }

        /// <summary>
        /// The staff account to price by: pAccountID when it is a staff account, else the tab's
        /// account when that is one; null when neither is.
        /// </summary>
        public static SdlAccountModel GetStaffAccount(int pPosTabID, int pAccountID)
        {
            if (!IsStaffAcc(pAccountID))
                pAccountID = SdlCache.LoadList("SELECT AccountID FROM SdPosTabs WHERE PosTabID=@ID", (db, r) => db.SQLGetId(r, 0), ("@ID", pPosTabID)).FirstOrDefault();
            return IsStaffAcc(pAccountID) ? SdlAccount.Load(pAccountID) : null;
        }

        /// <summary>
        /// The staff amount of pQty of a product whose normal amount is pPrice: its last cost price
        /// plus the account's PercIncrement % when the account uses cost price, else its price
        /// under the account's rate name when it has one there, else pPrice. pPrice also stands
        /// when there is no active staff account or product.
        /// </summary>
        public static decimal GetStaffAmount(SdhProductModel pProduct, decimal pPrice, int pQty, int pStorageAreaID, SdlAccountModel pAccount)
        {
            if (pProduct == null || pAccount == null || pAccount.AccountTypeID != (int)AccountTypes.Staff || !pAccount.StaffPosAccount.IsActive)
                return pPrice;
            if (pAccount.StaffPosAccount.UseCostPrice)
                return Math.Round(SdhProduct.GetProductLastPrice(pProduct.ProductID) * pQty * (1 + pAccount.StaffPosAccount.PercIncrement / 100), 2, MidpointRounding.AwayFromZero);
            decimal lRatePrice = pAccount.StaffPosAccount.RateNameID > 0 ? SdhMonthRates.GetProductPriceForDate(pAccount.StaffPosAccount.RateNameID, pProduct.ProductID, Methods.GetCurrentDate()) : 0;
            return lRatePrice > 0 ? lRatePrice * pQty : pPrice;
        }

        /// <summary>
        /// Reprices the tab's live product lines at the staff amount of its staff account (see
        /// GetStaffAccount), with their tax. False when the tab has no staff account or a line
        /// could not be saved.
        /// </summary>
        public static bool ApplyStaffAmountToTable(SdhPosTabModel pPosTab, int pUserID)
        {
            try
            {
                SdlAccountModel lAccount = pPosTab.PosTabID <= 0 ? null : GetStaffAccount(pPosTab.PosTabID, pPosTab.AccountID);
                if (lAccount == null)
                    return false;
                foreach (SdhTransactionModel lTran in SdhTransaction.LoadPosTableTransactions(pPosTab.PosTabID).Where(t => t.ProductID > 0 && t.LevyID <= 0
                    && t.PaymentTypeID <= 0 && t.ExpenseTypeID <= 0 && t.POSRateRuleID <= 0 && t.Amount > 0))
                {
                    decimal lAmount = GetStaffAmount(SdhProduct.GetProduct(lTran.ProductID), lTran.Amount, lTran.Quantity, lTran.StorageAreaID, lAccount);
                    if (lAmount == lTran.Amount)
                        continue;
                    lTran.Amount = lTran.AmountInclLevies = lAmount;
                    lTran.UnitPrice = lTran.Quantity != 0 ? lAmount / lTran.Quantity : lAmount;
                    if (lTran.Tax1ID > 0)
                        lTran.Tax1 = SdhTaxes.CalculateTax(lAmount, lTran.Tax1ID);
                    if (!SdhTransaction.EditTransaction(lTran, " - Staff price applied", pUserID).Saved)
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not apply the staff amount to table " + pPosTab.PosTabID, ex);
                throw new Exception("Could not apply the staff amount to the table", ex);
            }
        }
    }
}
