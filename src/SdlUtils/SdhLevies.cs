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
        public static IEnumerable<RateNameLevyInfo> GetRateNameLevies()
        {
            return SdlCache.LoadList("SELECT LinkID, RateNameID, LevyID, LevyRateType FROM SxRateNameLevy", (db, r) => new RateNameLevyInfo
            {
                LinkID = db.SQLGetId(r, 0),
                RateNameID = db.SQLGetId(r, 1),
                LevyID = db.SQLGetId(r, 2),
                LevyRateType = db.SQLGetId(r, 3)
            });
        }
    }
}
