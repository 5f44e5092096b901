using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Staff (employee) accounts on the POS.
    /// </summary>
    public static partial class PosEmployeeAccount
    {
        /// <summary>True when the user may charge to an employee account.</summary>
        public static bool AllowEmployeeAccount(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>True when the account is a staff account.</summary>
        public static bool IsStaffAcc(int pAccountID) => throw new NotImplementedException("TODO");

        /// <summary>The staff account of a tab.</summary>
        public static SdlAccountModel GetStaffAccount(int pPosTabID, int pAccountID) => throw new NotImplementedException("TODO");

        /// <summary>The staff price of a product.</summary>
        public static decimal GetStaffAmount(SdhProductModel pProduct, decimal pPrice, int pQty, int pStorageAreaID, SdlAccountModel pAccount) => throw new NotImplementedException("TODO");

        /// <summary>Reprices a tab's lines at the staff rate.</summary>
        public static bool ApplyStaffAmountToTable(SdhPosTabModel pPosTab, int pUserID) => throw new NotImplementedException("TODO");
    }
}
