using AutoMapper;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Exposes modifier rules and selects the ones that apply to a product at the current day and
    /// time.
    /// </summary>
    public class ModifiersRulesController
    {
        /// <summary>
        /// Asynchronous: Gets all the Modifiers Rules Data.
        /// </summary>
        /// <returns>A list of type ModifierRuleModel.</returns>
        public async Task<List<ModifierRuleModel>> GetDataAsync()
        {
            var modRulesList = new List<ModifierRuleModel>();

            try
            {
                var list = await Task.Run(() =>
                {
                    // This loads every rule, active ones only since false is passed, without the
                    // day and time check used in GetValidModifierRules.
                    return SdlModifierRules.LoadAll(-1, false).ToList();
                });

                if (list != null)
                {
                    foreach (var pModRule in list)
                    {
                        modRulesList.Add(mapToModel(pModRule));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get modifier rules data async: ", ex);
                throw new Exception($"Could not get modifier rules data async", ex);
            }
            return modRulesList;
        }

        /// <summary>
        /// Maps the SdlModifierRulesModel model to a ModifierRuleModel model.
        /// </summary>
        /// <param name="pRule">Rule.</param>
        /// <returns>A ModifierRuleModel model.</returns>
        private static ModifierRuleModel mapToModel(SdlModifierRulesModel pRule)
        {
            return new ModifierRuleModel()
            {
                ModifierRuleID = pRule.ModifierRuleID,
                ActiveRuleID = pRule.ActiveRuleID,
                ProductID = pRule.ProductID,
                ValueFrom = pRule.ValueFrom,
                ValueTo = pRule.ValueTo,
                ReplaceValueX = pRule.ReplaceValueX,
                ReplaceValueY = pRule.ReplaceValueY,
                WeekDays = pRule.WeekDays,
                Description = pRule.Description,
                IsActive = pRule.IsActive
            };
        }
        #region Public Methods
        /// <summary>
        /// Gets the valid modifier rules filtered by given product id.
        /// </summary>
        /// <param name="pProductID">Product identifier to be filtered.</param>
        /// <param name="pInclInActive">If true - selects the inactive rules too.</param>
        /// <returns>The valid modifiers rules for the product id given.</returns>
        public static List<ModifierRuleModel> GetValidModifierRules(int pProductID, bool pInclInActive = false)
        {
            var mRulesList = new List<ModifierRuleModel>();
            var vAllModRulesList = new List<SdlModifierRulesModel>();
            try
            {
                vAllModRulesList = SdlModifierRules.LoadAll(-1, pInclInActive);
                if (vAllModRulesList != null)
                {
                    foreach (var rule in vAllModRulesList.Where(R => modifierRuleValid(R, pProductID)).ToList())
                    {
                        mRulesList.Add(mapToModel(rule));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get valid modifiers rules: ", ex);
                throw new Exception($"Could not get valid modifiers rules", ex);
            }
            return mRulesList;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Tests whether the modifier rule is Valid
        /// </summary>
        /// <param name="pModifierRule">Modifier Rule to be tested</param>
        /// <returns>True or False depending on whether the rule is valid</returns>
        private static bool modifierRuleValid(SdlModifierRulesModel pModifierRule, int pProductID)
        {
            bool retval = false;
            try
            {
                //Product ID
                if (pModifierRule.ProductID != pProductID)
                {
                    return false;
                }
                var dt = Methods.GetCurrentDate();

                // WeekDays
                if (!string.IsNullOrEmpty(pModifierRule.WeekDays))
                {
                    int dayOfWeek = (int)dt.DayOfWeek;
                    if (dayOfWeek >= 0)
                    {
                        // WeekDays must hold exactly seven comma-separated flags indexed by
                        // DayOfWeek, Sunday first. For example, "0,1,1,1,1,1,0" allows Monday to
                        // Friday. Any other count disables the rule.
                        var vDaysFlags = pModifierRule.WeekDays.Split(',');
                        if (vDaysFlags != null && vDaysFlags.Length == 7)
                        {
                            if (vDaysFlags[dayOfWeek].Trim() == "1")
                            {
                                //Modifier rule should have from/to 
                                if (!string.IsNullOrEmpty(pModifierRule.ValueFrom) && !string.IsNullOrEmpty(pModifierRule.ValueTo))
                                {
                                    //Try to Get DateTimeValues
                                    DateTime dtFrom = DateTime.MinValue;
                                    DateTime dtTo = DateTime.MinValue;
                                    // Get the Date from the Expression.
                                    if (DateTime.TryParse(pModifierRule.ValueFrom, out dtFrom) && DateTime.TryParse(pModifierRule.ValueTo, out dtTo))
                                    {
                                        //hour and min later than From
                                        //hour and min early  than To
                                        var lAfterFrom = dt.Hour > dtFrom.Hour || ((dt.Hour == dtFrom.Hour) && dt.Minute >= dtFrom.Minute);
                                        var lBeforeTo = dt.Hour < dtTo.Hour || ((dt.Hour == dtTo.Hour) && dt.Minute <= dtTo.Minute);
                                        // A window that ends before it starts runs past midnight, e.g. 22:00 to 02:00,
                                        // so either side of midnight is enough.
                                        if (dtFrom.TimeOfDay <= dtTo.TimeOfDay ? lAfterFrom && lBeforeTo : lAfterFrom || lBeforeTo)
                                        {
                                            retval = true;
                                        }
                                    }
                                }
                                else
                                {
                                    retval = true;
                                }
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get valid modifier rule: ", ex);
                throw new Exception($"Could not get valid modifier rule", ex);
            }
            return retval;
        }
        #endregion
    }
}
