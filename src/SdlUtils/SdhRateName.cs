using DatabaseHandlers;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Rate names (SdlRateNames).
    /// </summary>
    public static partial class SdhRateName
    {
        /// <summary>A rate name's name; "" for an unknown one.</summary>
        public static string GetRateName(int pRateNameID)
        {
            SdhRateNameModel lRateName = SdlCache.RateNames.Find(r => r.RateNameID == pRateNameID);
            return lRateName == null ? "" : lRateName.Name ?? "";
        }

        /// <summary>
        /// The IDs of the rate names of a kind: for RateConsts.Product, those with active month
        /// rates on products. A venue or rate name of -1 selects every one.
        /// </summary>
        public static List<int> GetRateNameIDs(int pVenueID, int pRateNameID, RateConsts pKind, bool pFlag, bool pFlag2, ShAppTypes pApp)
        {
            return SdlCache.LoadList("SELECT DISTINCT RateNameID FROM SdMonthRates WHERE ProductID IS NOT NULL AND IsActive=" + DatabaseHandler.SQLBoolean(true) +
                " AND (@VenueID<=0 OR VenueID=@VenueID) AND (@RateNameID<=0 OR RateNameID=@RateNameID)",
                (db, r) => db.SQLGetId(r, 0), ("@VenueID", pVenueID), ("@RateNameID", pRateNameID));
        }

        /// <summary>True when the rate name is a package, read from the database.</summary>
        public static bool IsPackageFromDB(int pRateNameID)
        {
            return SdlCache.LoadList("SELECT IsPackage FROM SdlRateNames WHERE RateNameID=@RateNameID", (db, r) => db.SQLGetBoolean(r, 0),
                ("@RateNameID", pRateNameID)).FirstOrDefault();
        }
    }
}
