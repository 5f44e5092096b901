using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Levies (SdlLevies) and their links.
    /// </summary>
    public static partial class SdhLevies
    {
        /// <summary>SxRateNameLevy rows.</summary>
        public static IEnumerable<RateNameLevyInfo> GetRateNameLevies() => throw new NotImplementedException("TODO");
    }
}
