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
            List<PosDeliveryModel> lDeliveries = loadDeliveries("(@ID<=0 OR ContactID=@ID)", pContactID);
            return pCount > 0 ? lDeliveries.Take(pCount).ToList() : lDeliveries;
        }
    }
}
