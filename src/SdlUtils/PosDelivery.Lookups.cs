using Infrastructure.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Reading takeout deliveries (SdPosDeliveries).
    /// </summary>
    public static partial class PosDelivery
    {
        /// <summary>A contact's last pCount deliveries, newest first; a contact of -1 means every contact and a count of 0 or less every delivery.</summary>
        public static List<PosDeliveryModel> LoadContactDeliveries(int pContactID, int pCount)
        {
            List<PosDeliveryModel> lDeliveries = SdlCache.LoadList("SELECT DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements FROM SdPosDeliveries " +
                "WHERE (@ContactID<=0 OR ContactID=@ContactID) ORDER BY DateCreated DESC", (db, r) => new PosDeliveryModel
                {
                    DeliveryID = db.SQLGetId(r, 0),
                    PosTabID = db.SQLGetId(r, 1),
                    ContactID = db.SQLGetId(r, 2),
                    DateCreated = db.SQLGetDateTime(r, 3),
                    SpecialRequirements = db.SQLGetString(r, 4)
                }, ("@ContactID", pContactID));
            return pCount > 0 ? lDeliveries.Take(pCount).ToList() : lDeliveries;
        }
    }
}
