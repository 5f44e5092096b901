using Infrastructure.Common.Structs;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// The links of taxes to levies and product types.
    /// </summary>
    public static partial class SdhTaxes
    {
        /// <summary>SxLevyTax rows.</summary>
        public static List<TaxLevyInfo> GetTaxLevies()
        {
            return SdlCache.LoadList("SELECT LinkID, TaxID, LevyID FROM SxLevyTax", (db, r) => new TaxLevyInfo
            {
                LinkID = db.SQLGetId(r, 0),
                TaxID = db.SQLGetId(r, 1),
                LevyID = db.SQLGetId(r, 2)
            });
        }

        /// <summary>SxProductTypeTax rows.</summary>
        public static List<ProductTypeTaxInfo> GetProductTypeTaxes()
        {
            return SdlCache.LoadList("SELECT LinkID, ProductTypeID, TaxID, IsMainCategory FROM SxProductTypeTax", (db, r) => new ProductTypeTaxInfo
            {
                LinkID = db.SQLGetId(r, 0),
                ProductTypeID = db.SQLGetId(r, 1),
                TaxID = db.SQLGetId(r, 2),
                IsMainCategory = db.SQLGetBoolean(r, 3)
            });
        }
    }
}
