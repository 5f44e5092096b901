using Infrastructure.Common.Models;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Sales product types (SdlSalesProductTypes).
    /// </summary>
    public static partial class SalesProductType
    {
        /// <summary>A sales product type.</summary>
        public static SalesProductTypeModel GetSalesProductType(int pProductTypeID)
        {
            return SdlCache.SalesProductTypes.Find(t => t.SalesProductTypeID == pProductTypeID);
        }

        /// <summary>The sales product type the POS books remote sales to: the active one with the lowest ID; -1 when none.</summary>
        public static int GetPOSSalesProductType()
        {
            return SdlCache.SalesProductTypes.Where(t => t.IsActive).Select(t => t.SalesProductTypeID).DefaultIfEmpty(-1).Min();
        }
    }
}
