using DatabaseHandlers;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Month rates (SdMonthRates): product prices per rate name and day. A price column holds the
    /// month's prices separated by commas, day 1 first; a single price holds for every day.
    /// </summary>
    public static partial class SdhMonthRates
    {
        /// <summary>A rate name's active rates for a month (none when it has no rows); a rate name of 0 or less is the venue's default.</summary>
        public static SdhMonthRatesModel Load(int pRateNameID, int pMonth, int pYear)
        {
            if (pRateNameID <= 0)
                pRateNameID = SdlCache.ActiveVenue.DefaultRateNameID;
            return new SdhMonthRatesModel
            {
                mRateVals = SdlCache.LoadList("SELECT ProductID, ProductTypeID, RateType, Adultpp, Child1pp, Child2pp, Child3pp, Unit FROM SdMonthRates " +
                    "WHERE RateNameID=@RateNameID AND MonthVal=@MonthVal AND YearVal=@YearVal AND IsActive=" + DatabaseHandler.SQLBoolean(true), (db, r) => new SdhMonthRateValues
                    {
                        mProductID = db.SQLGetId(r, 0),
                        mProductTypeID = db.SQLGetId(r, 1),
                        mRateType = db.SQLGetId(r, 2),
                        mAdultpp = dayPrices(db.SQLGetString(r, 3)),
                        mChild1pp = dayPrices(db.SQLGetString(r, 4)),
                        mChild2pp = dayPrices(db.SQLGetString(r, 5)),
                        mChild3pp = dayPrices(db.SQLGetString(r, 6)),
                        mUnit = dayPrices(db.SQLGetString(r, 7))
                    }, ("@RateNameID", pRateNameID), ("@MonthVal", pMonth), ("@YearVal", pYear))
            };
        }

        /// <summary>The prices of products for a date; 0 for a product without a rate.</summary>
        public static List<POSProductPrice> GetPOSProductsPricesForDate(int pRateNameID, List<int> pProductIDs, DateTime pDate)
        {
            SdhMonthRatesModel lRates = Load(pRateNameID, pDate.Month, pDate.Year);
            return pProductIDs.Select(id => productPrice(lRates, id, pDate)).ToList();
        }

        /// <summary>The price of a product for a date: its unit price, or for a per-person rate the first price above 0 of adult, child 1, 2 and 3.</summary>
        public static decimal GetProductPriceForDate(int pRateNameID, int pProductID, DateTime pDate)
        {
            return productPrice(Load(pRateNameID, pDate.Month, pDate.Year), pProductID, pDate).Price;
        }

        /// <summary>How a product is charged on a date; None when it has no rate.</summary>
        public static RateTypeConsts GetRateType(int pProductID, int pRateNameID, DateTime pDate)
        {
            return productPrice(Load(pRateNameID, pDate.Month, pDate.Year), pProductID, pDate).RateType;
        }

        private static POSProductPrice productPrice(SdhMonthRatesModel pRates, int pProductID, DateTime pDate)
        {
            var lPrice = new POSProductPrice { ProductID = pProductID, RateType = RateTypeConsts.None };
            SdhMonthRateValues lRate = pRates.mRateVals.Find(v => v.mProductID == pProductID);
            if (lRate != null)
            {
                int lDay = pDate.Day - 1;
                lPrice.RateType = (RateTypeConsts)lRate.mRateType;
                lPrice.Price = lPrice.RateType != RateTypeConsts.PerPerson ? lRate.mUnit[lDay]
                    : new[] { lRate.mAdultpp[lDay], lRate.mChild1pp[lDay], lRate.mChild2pp[lDay], lRate.mChild3pp[lDay] }.FirstOrDefault(p => p > 0);
            }
            return lPrice;
        }

        private static decimal[] dayPrices(string pText)
        {
            decimal[] lValues = pText.Split(',').Select(s => decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal lValue) ? lValue : 0).ToArray();
            return Enumerable.Range(0, 31).Select(d => lValues[Math.Min(d, lValues.Length - 1)]).ToArray();
        }
    }
}
