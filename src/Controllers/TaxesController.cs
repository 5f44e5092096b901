/*
 * Delivers the active taxes to the POS by reading SdlCache.Taxes and mapping each TaxInfo to a
 * POSTaxModel. Only the filter runs on the thread-pool task. The mapping loop runs after the
 * await, still inside the try, so a mapping failure is also logged and rethrown wrapped. Because
 * mapToModel is an instance method, the list is reachable only through an instance's GetDataAsync.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class TaxesController
    {
        #region Methods

        public async Task<List<POSTaxModel>> GetDataAsync()
        {
            List<POSTaxModel> taxesList = new List<POSTaxModel>();

            try
            {
                List<TaxInfo> taxes = await Task.Run(() => SdlCache.Taxes.Where(T => T.mIsActive == true).ToList());
                // ToList does not return null, so this check always passes and no active taxes
                // simply leaves the list empty.
                if (taxes != null)
                {
                    foreach (TaxInfo T in taxes)
                    {
                        taxesList.Add(mapToModel(T));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get tax data async: ", ex);
                throw new Exception("Could not get tax data async", ex);
            }
            return taxesList;
        }

        /// <summary>
        /// Copies TaxInfo's m-prefixed fields one-to-one, including the rule days, percentage and
        /// flags, with no conversion.
        /// </summary>
        private POSTaxModel mapToModel(TaxInfo pTax)
        {
            return new POSTaxModel()
            {
                TaxID = pTax.mTaxID,
                Name = pTax.mName,
                Percentage = pTax.mPercentage,
                RuleDays = pTax.mRuleDays,
                RulePercentage = pTax.mRulePercentage,
                RuleActive = pTax.mRuleActive,
                RuleInclPackages = pTax.mRuleInclPackages,
                IsActive = pTax.mIsActive
            };
        }
        #endregion
    }
}
