using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Collections.Generic;
using System.Data;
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
        /// ValueTo when both are given (past midnight when ValueTo is the earlier).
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
            if (!DateTime.TryParse(pRule.ValueFrom, out DateTime lFrom) || !DateTime.TryParse(pRule.ValueTo, out DateTime lTo))
                return false;
            bool lAfterFrom = lDate.TimeOfDay >= new TimeSpan(lFrom.Hour, lFrom.Minute, 0);
            bool lBeforeTo = lDate.TimeOfDay < new TimeSpan(lTo.Hour, lTo.Minute + 1, 0);
            // A window that ends before it starts runs past midnight, e.g. 22:00 to 02:00, so either side of midnight is enough.
            return lFrom.TimeOfDay <= lTo.TimeOfDay ? lAfterFrom && lBeforeTo : lAfterFrom || lBeforeTo;
        }

        private static bool forTerminal(SdlPOSRateRulesModel pRule, string pTerminalNo)
        {
            string lTerminalNo = pTerminalNo == null ? null : pTerminalNo.Trim();
            return string.IsNullOrWhiteSpace(pRule.TerminalNo)
                || pRule.TerminalNo.Split(',').Any(t => string.Equals(t.Trim(), lTerminalNo, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Charges the specials of pRules that are valid now (rule type 1 never is) to the tab: for
        /// every ReplaceValue1 units bought of the rule's product (else category, else
        /// sub-category) on live lines no special has used yet, oldest first, a 0.00 line of
        /// ReplaceValue2 (at least 1) units of the rule's product (else the last line's) is added,
        /// with the value given away as its PromotionalValue. The lines used and the free line are
        /// marked PosRateRuleApplied and point at the free line through POSRateRuleTransactionID.
        /// True when a free line was added.
        /// </summary>
        public static bool ChargePosRateRule(PosRateRulesStruct pRules)
        {
            bool lCharged = false;
            if (pRules.PosRateRules == null)
                return false;
            try
            {
                foreach (SdlPOSRateRulesModel lRule in pRules.PosRateRules.Where(r => r.POSRateRuleID != 1 && PosRateRuleValid(r, pRules)))
                {
                    if (!int.TryParse(lRule.ReplaceValue1, out int lBuy) || lBuy <= 0)
                        continue;
                    short lFree = short.TryParse(lRule.ReplaceValue2, out short lValue) && lValue > 0 ? lValue : (short)1;
                    string lScope = lRule.ProductID > 0 ? "ProductID" : lRule.ProductTypeID > 0 ? "CategoryID" : "SubCategoryID";
                    List<SdhTransactionModel> lLines = SdhTransaction.LoadTransactions(" WHERE PosTabID=@TabID AND Cancel_TransactionID IS NULL " +
                        "AND POSRateRuleID IS NULL AND (PosRateRuleApplied IS NULL OR PosRateRuleApplied=" + DatabaseHandler.SQLBoolean(false) + ") AND Amount > 0 AND " + lScope +
                        "=@ScopeID ORDER BY DateCreated, TransactionID", null, ("@TabID", pRules.PosTabID),
                        ("@ScopeID", lRule.ProductID > 0 ? lRule.ProductID : lRule.ProductTypeID > 0 ? lRule.ProductTypeID : lRule.SubCategoryID));
                    while (lLines.Sum(t => t.Quantity) >= lBuy)
                    {
                        var lUsed = new List<int>();
                        SdhTransactionModel lLast = null;
                        for (int lQty = 0; lQty < lBuy; lQty += lLast.Quantity)
                        {
                            lLast = lLines[0];
                            lLines.RemoveAt(0);
                            lUsed.Add(lLast.TransactionID);
                        }
                        int lProductID = lRule.ProductID > 0 ? lRule.ProductID : lLast.ProductID;
                        var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Income)
                        {
                            PosTabID = pRules.PosTabID,
                            CategoryID = lLast.CategoryID,
                            SubCategoryID = lLast.SubCategoryID,
                            StorageAreaID = lLast.StorageAreaID,
                            SalesDepartmentID = lLast.SalesDepartmentID,
                            RateNameID = lLast.RateNameID,
                            PackageID = lLast.PackageID,
                            Quantity = lFree,
                            Comments = SdhProduct.GetProductName(lProductID) + " (Special)",
                            PromotionalValue = lLast.UnitPrice * lFree,
                            POSRateRuleID = lRule.POSRateRuleID,
                            POSRateRuleLinkID = lRule.ActiveRuleID,
                            POSTerminalID = pRules.POSTerminalID,
                            DateEffective = Methods.GetCurrentDate(),
                            StockExcluded = true
                        };
                        lTran = SdhTransaction.SaveNew(lTran, -1, -1, lProductID, -1, true, pRules.ActiveUserID);
                        if (!lTran.Saved)
                            break;
                        lUsed.Add(lTran.TransactionID);
                        using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                        {
                            lDB.CreateCommand("UPDATE SdTransactions SET PosRateRuleApplied=" + DatabaseHandler.SQLBoolean(true) + ", POSRateRuleTransactionID=@RuleTranID " +
                                              "WHERE TransactionID IN (" + string.Join(",", lUsed.Select((id, i) => "@ID" + i)) + ")");
                            lDB.AddParameter("@RuleTranID", DbType.Int32, lTran.TransactionID, ParameterDirection.Input);
                            for (int i = 0; i < lUsed.Count; i++)
                                lDB.AddParameter("@ID" + i, DbType.Int32, lUsed[i], ParameterDirection.Input);
                            lDB.ExecuteNonQuery();
                        }
                        lCharged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not charge the rate rules of tab " + pRules.PosTabID, ex);
                throw;
            }
            return lCharged;
        }

        /// <summary>
        /// Frees the lines a special's free line (pPosRateRuleTransactionID) used, so they count
        /// towards a special again; the free line itself is left to the caller to cancel.
        /// </summary>
        public static void ResetChargedRateRuleProducts(int pPosRateRuleTransactionID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("UPDATE SdTransactions SET PosRateRuleApplied=" + DatabaseHandler.SQLBoolean(false) + ", POSRateRuleTransactionID=NULL " +
                                      "WHERE POSRateRuleTransactionID=@ID AND TransactionID<>@ID");
                    lDB.AddParameter("@ID", DbType.Int32, pPosRateRuleTransactionID, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not reset the products of rate rule line " + pPosRateRuleTransactionID, ex);
                throw;
            }
        }
    }
}
