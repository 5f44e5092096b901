using Infrastructure.Common.Enums;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Rate names (SdlRateNames).
    /// </summary>
    public static partial class SdhRateName
    {
        /// <summary>A rate name's name.</summary>
        public static string GetRateName(int pRateNameID) => throw new NotImplementedException("TODO");

        /// <summary>The IDs of the rate names of a kind.</summary>
        public static List<int> GetRateNameIDs(int pVenueID, int pRateNameID, RateConsts pKind, bool pFlag, bool pFlag2, ShAppTypes pApp) => throw new NotImplementedException("TODO");

        /// <summary>True when the rate name is a package.</summary>
        public static bool IsPackageFromDB(int pRateNameID) => throw new NotImplementedException("TODO");
    }
}
