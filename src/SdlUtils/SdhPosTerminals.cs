using Infrastructure.Common.Structs;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// POS terminals and revenue centres as the remote POS host lists them.
    /// </summary>
    public static partial class SdhPosTerminals
    {
        /// <summary>
        /// Every POS terminal, with its sales departments and product types as comma separated
        /// ID lists ("" for none).
        /// </summary>
        public static List<POSTerminalsData> GetPOSTerminalsData()
        {
            return SdlCache.LoadList("SELECT PosTerminalID, VenueID, TerminalName, TerminalNo, RevGroup, IsActive, SalesDepartments, ProductTypes FROM SdPosTerminals",
                (db, r) => new POSTerminalsData
                {
                    PosTerminalID = db.SQLGetId(r, 0),
                    VenueID = db.SQLGetId(r, 1),
                    TerminalName = db.SQLGetString(r, 2),
                    TerminalNo = db.SQLGetString(r, 3),
                    RevGroup = db.SQLGetId(r, 4),
                    IsActive = db.SQLGetBoolean(r, 5),
                    SalesDepartments = db.SQLGetString(r, 6),
                    ProductTypes = db.SQLGetString(r, 7)
                });
        }

        /// <summary>The revenue centres (SdlPOSRevenueCentres).</summary>
        public static List<POSItem> LoadPOSRevenues()
        {
            return SdlCache.LoadList("SELECT POSRevenueID, Name FROM SdlPOSRevenueCentres",
                (db, r) => new POSItem { ID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1) });
        }
    }
}
