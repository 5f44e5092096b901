using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Lookups of the transaction data: the revenue centres.
    /// </summary>
    public static partial class SdhTransaction
    {
        /// <summary>The revenue centres (SdlPOSRevenueCentres), inactive ones included.</summary>
        public static IEnumerable<PosRevenueStruct> GetRevenueCenters()
        {
            return SdlCache.LoadList("SELECT POSRevenueID, Name, IsActive, Accomodation, Conference, POS FROM SdlPOSRevenueCentres ORDER BY Name",
                (db, r) => new PosRevenueStruct
                {
                    PosRevenueID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2),
                    Accomodation = db.SQLGetBoolean(r, 3),
                    Conference = db.SQLGetBoolean(r, 4),
                    POS = db.SQLGetBoolean(r, 5)
                });
        }
    }
}
