using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Month rates (SdMonthRates): product prices per rate name and day.
    /// </summary>
    public static partial class SdhMonthRates
    {
        /// <summary>A rate name's rates for a month, or null.</summary>
        public static SdhMonthRatesModel Load(int pRateNameID, int pMonth, int pYear) => throw new NotImplementedException("TODO");

        /// <summary>The prices of products for a date.</summary>
        public static List<POSProductPrice> GetPOSProductsPricesForDate(int pRateNameID, List<int> pProductIDs, DateTime pDate) => throw new NotImplementedException("TODO");

        /// <summary>The price of a product for a date.</summary>
        public static decimal GetProductPriceForDate(int pRateNameID, int pProductID, DateTime pDate) => throw new NotImplementedException("TODO");

        /// <summary>How a product is charged on a date.</summary>
        public static RateTypeConsts GetRateType(int pProductID, int pRateNameID, DateTime pDate) => throw new NotImplementedException("TODO");
    }
}
