using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Sales product types (SdlSalesProductTypes).
    /// </summary>
    public static partial class SalesProductType
    {
        /// <summary>A sales product type.</summary>
        public static SalesProductTypeModel GetSalesProductType(int pProductTypeID) => throw new NotImplementedException("TODO");

        /// <summary>The sales product type the POS books remote sales to.</summary>
        public static int GetPOSSalesProductType() => throw new NotImplementedException("TODO");
    }
}
