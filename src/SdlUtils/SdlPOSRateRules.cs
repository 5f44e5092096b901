using DatabaseHandlers;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// POS rate rules, the specials (SxPOSRateRules).
    /// </summary>
    public static partial class SdlPOSRateRules
    {
        /// <summary>
        /// The rules (one for a pRateRuleID above 0), active only unless pInclInactive, with the
        /// names of their product, category and sub-category. A terminal number keeps the rules
        /// whose TerminalNo list is empty or names it.
        /// </summary>
        public static List<SdlPOSRateRulesModel> LoadAll(int pRateRuleID, bool pFlag, bool pInclInactive, string pTerminalNo)
        {
            List<SdlPOSRateRulesModel> lRules = SdlCache.LoadList("SELECT R.POSRateRuleID, R.LinkID, R.RateID, R.ProductID, R.ProductTypeID, R.SubCategoryID, R.ValueFrom, " +
                "R.ValueTo, R.ReplaceValue1, R.ReplaceValue2, R.ReplaceValue3, R.ReplaceValue4, R.WeekDays, R.IsActive, R.TerminalNo, P.Name, T.Name, S.Name " +
                "FROM SxPOSRateRules R LEFT OUTER JOIN SdlProducts P ON P.ProductID=R.ProductID LEFT OUTER JOIN SdlProductTypes T ON T.ProductTypeID=R.ProductTypeID " +
                "LEFT OUTER JOIN SdlSalesSubCategories S ON S.SalesSubCategoryID=R.SubCategoryID WHERE (@ID<=0 OR R.POSRateRuleID=@ID)" +
                (pInclInactive ? "" : " AND R.IsActive=" + DatabaseHandler.SQLBoolean(true)) + " ORDER BY R.POSRateRuleID", (db, r) => new SdlPOSRateRulesModel
                {
                    POSRateRuleID = db.SQLGetId(r, 0),
                    ActiveRuleID = db.SQLGetId(r, 1),
                    RateID = db.SQLGetId(r, 2),
                    ProductID = db.SQLGetId(r, 3),
                    ProductTypeID = db.SQLGetId(r, 4),
                    SubCategoryID = db.SQLGetId(r, 5),
                    ValueFrom = db.SQLGetString(r, 6),
                    ValueTo = db.SQLGetString(r, 7),
                    ReplaceValue1 = db.SQLGetString(r, 8),
                    ReplaceValue2 = db.SQLGetString(r, 9),
                    ReplaceValue3 = db.SQLGetDecimal(r, 10),
                    ReplaceValue4 = db.SQLGetDecimal(r, 11),
                    WeekDays = db.SQLGetString(r, 12),
                    IsActive = db.SQLGetBoolean(r, 13),
                    TerminalNo = db.SQLGetString(r, 14),
                    ProductName = db.SQLGetString(r, 15),
                    CategoryName = db.SQLGetString(r, 16),
                    SubCategoryName = db.SQLGetString(r, 17)
                }, ("@ID", pRateRuleID));
            return lRules.Where(r => string.IsNullOrEmpty(pTerminalNo) || forTerminal(r, pTerminalNo)).ToList();
        }

        /// <summary>
        /// True when an active rule applies to the terminal and time of pRules (DateEffective, or
        /// now when it is not set): its TerminalNo list is empty or names the terminal, its
        /// WeekDays flags (seven, Sunday first) allow the day, and the time lies from ValueFrom to
        /// ValueTo when both are given.
        /// </summary>
        public static bool PosRateRuleValid(SdlPOSRateRulesModel pRule, PosRateRulesStruct pRules)
        {
            DateTime lDate = pRules.DateEffective == DateTime.MinValue ? Methods.GetCurrentDate() : pRules.DateEffective;
            if (!pRule.IsActive || !forTerminal(pRule, pRules.POSTerminalID))
                return false;
            string[] lDays = (pRule.WeekDays ?? "").Split(',');
            if (lDays.Length != 7 || lDays[(int)lDate.DayOfWeek].Trim() != "1")
                return false;
            if (string.IsNullOrEmpty(pRule.ValueFrom) || string.IsNullOrEmpty(pRule.ValueTo))
                return true;
            return DateTime.TryParse(pRule.ValueFrom, out DateTime lFrom) && DateTime.TryParse(pRule.ValueTo, out DateTime lTo)
                && lDate.TimeOfDay >= new TimeSpan(lFrom.Hour, lFrom.Minute, 0) && lDate.TimeOfDay < new TimeSpan(lTo.Hour, lTo.Minute + 1, 0);
        }

        private static bool forTerminal(SdlPOSRateRulesModel pRule, string pTerminalNo)
        {
            return string.IsNullOrWhiteSpace(pRule.TerminalNo)
                || pRule.TerminalNo.Split(',').Any(t => string.Equals(t.Trim(), pTerminalNo?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Charges the valid rules to the tab.</summary>
        public static bool ChargePosRateRule(PosRateRulesStruct pRules) => throw new NotImplementedException("TODO");

        /// <summary>Resets the products a rule line charged.</summary>
        public static void ResetChargedRateRuleProducts(int pPosRateRuleTransactionID) => throw new NotImplementedException("TODO");
    }
}
