using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Common.Models;
using Infrastructure.Common.Enums;
using SdlUtils;
using Logging;
using Models = StandalonePOS.Models;

namespace StandalonePOS.Controllers
{
    public class RatesController
    {
        /// <summary>
        /// Returns the rates available in the app
        /// </summary>
        public async Task<List<Models.POSRateModel>> GetDataAsync()
        {
            List<Models.POSRateModel> mAppRates = new List<Models.POSRateModel>();

            try
            {
                // Runs the synchronous LoadAll on a worker thread so the UI thread is not blocked.
                mAppRates = await Task.Run(() => LoadAll().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
               "Could not get app rate data async: ", ex);
                throw new Exception("Could not get app rate data async", ex);
            }

            return mAppRates;
        }
        /// <summary>
        /// Returns product rates for the POS app taken from the cached rate names, never rate name
        /// ID 1. If none match, it falls back to the venue's default rate. It returns an empty list
        /// when the cache holds no rate names, or neither a product rate nor the default rate.
        /// </summary>
        public static List<Models.POSRateModel> LoadAll()
        {
            List<Models.POSRateModel> rates = new List<Models.POSRateModel>();
            List<SdhRateNameModel> Filtered_RateNames = new List<SdhRateNameModel>();

            if (SdlCache.RateNames.Count > 0)
            {
                List<int> productRates = SdhRateName.GetRateNameIDs(-1, -1, RateConsts.Product, false, false, ShAppTypes.SHPOS);
                if (productRates != null)
                {
                    Filtered_RateNames = SdlCache.RateNames.Where(R => productRates.Contains(R.RateNameID) && R.RateNameID != 1).ToList();
                }

                if (Filtered_RateNames.Count <= 0)
                {
                    // A default rate that is not in the cache adds nothing.
                    SdhRateNameModel default_rate = SdlCache.RateNames.Find(R => SdlCache.ActiveVenue.DefaultRateNameID == R.RateNameID);
                    if (default_rate != null)
                    {
                        Filtered_RateNames.Add(default_rate);
                    }
                }


                if (Filtered_RateNames.Count > 0)
                {
                    foreach (SdhRateNameModel rate in Filtered_RateNames)
                    {
                        rates.Add(mapToModel(rate));
                    }
                }
            }

            return rates;
        }
        
        /// <summary>
        /// Gets the unit rate for a product on a specific day.
        /// </summary>
        /// <param name="pRateNameID">RateNameID to look at.</param>
        /// <param name="pProductID">ProductID of the Product to look at.</param>
        /// <param name="pEffectiveDate">Effectivedate to look at to determine the rate.</param>
        /// <param name="pRepeatPrice">RepeatedPrice for a productline to keep it the same</param>
        public static decimal GetPerUnitPrice(int pRateNameID, int pProductID, DateTime pEffectiveDate, decimal pRepeatPrice)
        {
            decimal per_unit = 0.00M;

            try
            {
                per_unit = SdhMonthRates.GetProductPriceForDate(pRateNameID, pProductID, pEffectiveDate);

                // Any non-negative repeat price overrides the looked-up price, so a line keeps the
                // price it was first charged at. Pass a negative value to use the date's rate. For
                // example, a repeat price of 0 forces a zero price.
                if (pRepeatPrice >= 0)
                    per_unit = pRepeatPrice;

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
               "Could not Get App Per Unit Price: ", ex);
                // A bare throw keeps the original exception and stack trace. It is not wrapped as
                // the other methods here do.
                throw;
            }

            return per_unit;
        }
        public static string GetPOSRateName(int pRateNameID)
        {
            return SdhRateName.GetRateName(pRateNameID);
        }

        private static Models.POSRateModel mapToModel(SdhRateNameModel pRate)
        {
            Models.POSRateModel rate = new Models.POSRateModel()
            {
                RateNameID = pRate.RateNameID,
                VenueID = pRate.VenueID,
                IsActive = pRate.IsActive,
                IsPackage = pRate.IsPackage,
                IsInternet = pRate.IsInternet,
                HasChanged = pRate.HasChanged,
                IsMonthRate = pRate.IsMonthRate,
                LastDate = pRate.LastDate,
                Name = pRate.Name,
                Description = pRate.Description,
                WebGUID = pRate.WebGUID,
                ConfOnlyRate = pRate.ConfOnlyRate,
                PackageDetails = pRate.PackageDetails,
                LinkedRateID = pRate.LinkedRateID,
                LinkedWithRuleID = pRate.LinkedWithRuleID,
                IsChargeMonthlyRate = pRate.IsChargeMonthlyRate,
                ProductIDs = pRate.ProductIDs,
                ProductTypeIDs = pRate.ProductTypeIDs
            };

            return rate;
        }
    }
}
