/*
 * Exposes POS rate rules to the app: it loads them from SdlPOSRateRules and copies each into the
 * app's POSRateRuleModel through mapToModel. It also filters a supplied rule set down to the rules
 * that pass validation, charges rules, and voids the zero-amount transactions a special created.
 * Every public method wraps a caught exception in a new Exception that keeps the original as its
 * inner exception. All except VoidRateRulesSpecial log the failure against the active venue first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Common.Models;
using Infrastructure.Common.ViewModels;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Enums;
using SdlUtils;
using Logging;

namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Holds no state; GetDataAsync is the only instance member, and everything else is static and
    /// needs no controller instance.
    /// </summary>
    public class RateRulesController
    {
        /// <summary>
        /// Runs the load on a thread-pool thread so the caller is not blocked. It passes false and
        /// an empty string where LoadAllPOSRateRules passes pInclInActive and pTerminalNo.
        /// </summary>
        public async Task<List<Models.POSRateRuleModel>> GetDataAsync()
        {
            List<Models.POSRateRuleModel> rateRulesList = new List<Models.POSRateRuleModel>();

            try
            {
                List<SdlPOSRateRulesModel> rateRules = await Task.Run(() => SdlPOSRateRules.LoadAll(-1, true, false, string.Empty).ToList());

                if (rateRules != null)
                {
                    foreach (SdlPOSRateRulesModel model in rateRules)
                    {
                        rateRulesList.Add(mapToModel(model));
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged under the active venue, and callers receive a new
                // Exception whose InnerException holds the original.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
              "Could not get rate rules data async: ", ex);
                throw new Exception("Could not get rate rules data async", ex);
            }

            return rateRulesList;
        }

        /// <summary>
        /// Loads all available pos rate rules
        /// </summary>
        /// <returns>A list of Pos rate rules</returns>
        public static List<Models.POSRateRuleModel> LoadAllPOSRateRules(bool pInclInActive, string pTerminalNo)
        {
            List<Models.POSRateRuleModel> ruleList = new List<Models.POSRateRuleModel>();
            List<SdlPOSRateRulesModel> pRateRules = new List<SdlPOSRateRulesModel>();
            try
            {
                // Unlike GetDataAsync, this passes the caller's pInclInActive and pTerminalNo
                // straight to LoadAll.
                pRateRules = SdlPOSRateRules.LoadAll(-1, true, pInclInActive, pTerminalNo);

                if (pRateRules != null)
                {
                    foreach (SdlPOSRateRulesModel model in pRateRules)
                    {
                        ruleList.Add(mapToModel(model));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
               "Could not load all pos rate rules: ", ex);
                throw new Exception("Could not load all pos rate rules", ex);
            }
            return ruleList;
        }

        /// <summary>
        /// Gets a list of pos rate rules that are valid
        /// </summary>
        /// <param name="pPosRateRulesStruct">Struct with the required details.</param>
        /// <returns>List of pos rate rule models</returns>
        public static List<SdlPOSRateRulesModel> GetValidPOSRateRules(PosRateRulesStruct pPosRateRulesStruct)
        {
            List<SdlPOSRateRulesModel> ruleList = new List<SdlPOSRateRulesModel>();
            try
            {
                // A rule is kept only if SdlPOSRateRules.PosRateRuleValid accepts it against the
                // same struct that supplied the list, and a rule with POSRateRuleID 1 is dropped
                // whatever its validity. A null PosRateRules makes Where throw, and that exception
                // is logged and wrapped below.
                ruleList = pPosRateRulesStruct.PosRateRules.Where(R => SdlPOSRateRules.PosRateRuleValid(R, pPosRateRulesStruct) && R.POSRateRuleID != 1).ToList();
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
              "Could not get valid pos rate rules: ", ex);
                throw new Exception("Could not get valid pos rate rules", ex);
            }
            return ruleList;
        }
        /// <summary>
        /// Charges the pos rate rules
        /// </summary>
        /// <param name="pChargePosRateRulesStruct">Struct with the required details.</param>
        /// <returns>True if the rate rules were charged</returns>
        public static bool ChargePosRateRules(PosRateRulesStruct pChargePosRateRulesStruct)
        {
            try
            {
                // The result is whatever ChargePosRateRule reports; this method adds only the
                // logging and wrapping.
                return SdlPOSRateRules.ChargePosRateRule(pChargePosRateRulesStruct);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
              "Could not charge rate rules: ", ex);
                throw new Exception("Could not charge rate rules", ex);
            }
        }

        /// <summary>
        /// Returns if pos rate rule is valid
        /// </summary>
        /// <param name="pPOSRateRule">The pos rate rule to check.</param>
        /// <returns>Boolean according to pos rate rule validity</returns>
        public static bool PosRateRuleValid(SdlPOSRateRulesModel pPOSRateRule, string pTerminalNo, DateTime pProductCharged, int pPosTabID, int pActiveUserID)
        {
            try
            {
                // Only the terminal, effective date, tab and user are set, so any other struct
                // member the validator reads, PosRateRules included, is at its default.
                PosRateRulesStruct pPosRate = new PosRateRulesStruct
                {
                    POSTerminalID = pTerminalNo,
                    DateEffective = pProductCharged,
                    PosTabID = pPosTabID,
                    ActiveUserID = pActiveUserID
                };

                return SdlPOSRateRules.PosRateRuleValid(pPOSRateRule, pPosRate);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
          "Could not get PosRateRuleValid: ", ex);
                throw new Exception("Could not get PosRateRuleValid", ex);
            }
        }

        /// <summary>
        /// Cancels zero-amount transactions that a special rate rule put on a tab. For each cancel
        /// that succeeds, it voids the modifier transactions and the modifier expense, then either
        /// returns the stock or records a stock loss. It returns true whenever no exception
        /// escapes, and a failed CancelTransaction is simply skipped.
        /// </summary>
        public static bool VoidRateRulesSpecial(VoidRateRuleStruct pVoidRateRule, int pQty, bool pUpdateStock, int pPosTabID, int pSuperVisorUserID, int pActiveUserID, int pPosTerminalID)
        {
            try
            {
                // Selects uncancelled zero-amount rows on this tab for the rule's product and rule
                // ID, newest first, so the most recent rows are voided first.
                List<SdhTransactionModel> trans = SdhTransaction.LoadTransactions(" WHERE PosTabID = " + pPosTabID + " AND Amount = 0.00 AND Cancel_TransactionID IS NULL AND ProductID =" + pVoidRateRule.PosRateRule.ProductID + " AND POSRateRuleID = " + pVoidRateRule.PosRateRule.POSRateRuleID + " ORDER BY DateCreated DESC");
                SdhProductModel product = null;

                // The product is looked up once before the loop, and only when stock is updated,
                // because it is only used to choose between recipe and plain stock handling.
                if (pUpdateStock)
                    product = SdlUtils.SdhProduct.GetProduct(pVoidRateRule.PosRateRule.ProductID);

                if (trans != null && trans.Count > 0)
                {
                    for (int i = 0; i < trans.Count; i++)
                    {
                        // A supervisor ID above zero takes precedence over the active user as the
                        // canceller; the steps inside run only when the cancel succeeds.
                        if (SdhTransaction.CancelTransaction(trans[i], "Special no longer applies", (pSuperVisorUserID > 0 ? pSuperVisorUserID : pActiveUserID)))
                        {
                            List<SdhTransactionModel> transList = new List<SdhTransactionModel>();
                            // transList is created fresh for each transaction and is not read
                            // after this call.
                            TransactionsController.VoidModifierTransactions(trans[i].TransactionID, "Special no longer applies", ref transList, pActiveUserID, pSuperVisorUserID);

                            SdhTransaction.CancelModifierExpenseTransaction(trans[i].TransactionID, "Special no longer applies", pActiveUserID);

                            if (pUpdateStock)
                            {
                                // Recipe products go through the recipe stock update with this
                                // transaction's storage area and quantity. Any other product,
                                // including one that could not be found, updates its own stock at
                                // the transaction's cost price.
                                if (product != null && product.IsRecipe)
                                {
                                    TransactionsController.UpdateRecipeStockOnHand(trans[i].StorageAreaID, trans[i].Quantity, product.ProductID, false, pActiveUserID, pPosTerminalID, trans[i].TransactionID);
                                }
                                else
                                {
                                    SdhProduct.UpdateStockOnHand(trans[i].ProductID, trans[i].StorageAreaID, trans[i].Quantity, trans[i].Quantity, false, pActiveUserID, trans[i].CostPrice);
                                }
                            }
                            else
                            {
                                // Without a stock update, the voided quantity is saved as a stock
                                // loss against the same transaction, product, storage area,
                                // department and tab.
                                StockLoss.Save(new Infrastructure.Common.Models.StockLossModel
                                {
                                    TransactionID = trans[i].TransactionID,
                                    ProductID = trans[i].ProductID,
                                    StorageAreaID = trans[i].StorageAreaID,
                                    SalesDepartmentID = trans[i].SalesDepartmentID,
                                    PosTabID = trans[i].PosTabID,
                                    Quantity = (decimal)trans[i].Quantity,
                                    Reason = "Special no longer applies"
                                });
                            }
                        }
                        // Caps the rows processed at DiscountsApplied.Count minus pQty, counting
                        // failed cancels too, and always processes at least one row. Example: 5
                        // discounts applied and pQty 2 give a cap of 3, so trans[0] to trans[2]
                        // are handled and the loop stops at i = 2. With pQty 5 the cap is 0 and
                        // the loop stops after trans[0].
                        if (i + 1 >= pVoidRateRule.Details.DiscountsApplied.Count - pQty)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not void rate rule specials", ex);
            }

            return true;
        }
        /// <summary>
        /// Copies the listed fields one by one into the app model; any source field not named here
        /// is not carried over.
        /// </summary>
        private static StandalonePOS.Models.POSRateRuleModel mapToModel(SdlPOSRateRulesModel pRule)
        {
            return new StandalonePOS.Models.POSRateRuleModel()
            {
                POSRateRuleID = pRule.POSRateRuleID,
                Description = pRule.Description,
                ActiveRuleID = pRule.ActiveRuleID,
                RateID = pRule.RateID,
                ProductID = pRule.ProductID,
                ProductTypeID = pRule.ProductTypeID,
                SubCategoryID = pRule.SubCategoryID,
                ValueFrom = pRule.ValueFrom,
                ValueTo = pRule.ValueTo,
                ReplaceValue1 = pRule.ReplaceValue1,
                ReplaceValue2 = pRule.ReplaceValue2,
                ReplaceValue3 = pRule.ReplaceValue3,
                ReplaceValue4 = pRule.ReplaceValue4,
                WeekDays = pRule.WeekDays,
                ProductName = pRule.ProductName,
                CategoryName = pRule.CategoryName,
                SubCategoryName = pRule.SubCategoryName,
                IsActive = pRule.IsActive,
                TerminalNo = pRule.TerminalNo
            };
        }
    }
}
