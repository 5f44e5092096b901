using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Reads product types (categories, table SdlProductTypes).
    /// </summary>
    public static partial class SdhProductType
    {
        /// <summary>A product type.</summary>
        public static SdhProductTypeModel GetProductType(int pProductTypeID)
        {
            return SdlCache.ProductTypes.Find(t => t.ProductTypeID == pProductTypeID);
        }

        /// <summary>A sales product type (sales category).</summary>
        public static SalesProductTypeModel GetSalesProductType(int pProductTypeID)
        {
            return SalesProductType.GetSalesProductType(pProductTypeID);
        }
    }
}
