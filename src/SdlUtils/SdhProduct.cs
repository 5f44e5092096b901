using DatabaseHandlers;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Reads products (table SdlProducts) and their stock.
    /// </summary>
    public static partial class SdhProduct
    {
        /// <summary>The SdlProducts columns that readProduct reads, in its order.</summary>
        private const string cProductColumns = "P.ProductID, P.ProductTypeID, P.SubCategoryID, P.SubCategoryID2, P.SubCategoryID3, P.SubCategoryID4, P.SubCategoryID5, " +
            "P.CategoryID2, P.CategoryID3, P.CategoryID4, P.CategoryID5, P.MasterProductID, P.PortionedProductID, P.SmallUnitProductID, P.MeasurementTypeID, " +
            "P.Scale_ProductID, P.Name, P.Description, P.BarCode, P.IsActive, P.StockItem, P.NeverSold, P.IsSmallProduct, P.IsRecipe, P.OnlySoldSmallerUnits, " +
            "P.SoldViaScale, P.IsBulkProduct, P.CanBeSoldAsDouble, P.QuickCharge, P.SalesQuantity, P.RRP, P.SellingOptions";

        /// <summary>The product, or null when it does not exist.</summary>
        public static SdhProductModel GetProduct(int pProductID)
        {
            return loadProducts(" WHERE P.ProductID=@ID", pProductID).FirstOrDefault();
        }

        /// <summary>
        /// The products the POS sells: one per link of SxSalesCategoryProducts, with the link's
        /// name, description, sales category (as ProductTypeID) and sales sub-category (as
        /// SubCategoryID), ordered by name. A category or sub-category of -1 selects every one;
        /// without pIncludeSubCategories only products outside any sub-category are given.
        /// </summary>
        public static IEnumerable<SdhProductModel> GetPOSSalesProducts(int pCategoryID, int pSubCategoryID, bool pIncludeSubCategories)
        {
            return SdlCache.LoadList("SELECT " + cProductColumns + ", S.Name, S.Description, S.SalesProductTypeID, S.SalesSubCategoryID FROM SxSalesCategoryProducts S " +
                "INNER JOIN SdlProducts P ON P.ProductID=S.ProductID WHERE (@CategoryID<=0 OR S.SalesProductTypeID=@CategoryID) " +
                "AND (@SubCategoryID<=0 OR S.SalesSubCategoryID=@SubCategoryID)" +
                (pIncludeSubCategories ? "" : " AND (S.SalesSubCategoryID IS NULL OR S.SalesSubCategoryID<=0)") + " ORDER BY S.Name", (db, r) =>
                {
                    SdhProductModel lProduct = readProduct(db, r);
                    lProduct.Name = db.SQLGetString(r, 32);
                    lProduct.Description = db.SQLGetString(r, 33);
                    lProduct.ProductTypeID = db.SQLGetId(r, 34);
                    lProduct.SubCategoryID = db.SQLGetId(r, 35);
                    return lProduct;
                }, ("@CategoryID", pCategoryID), ("@SubCategoryID", pSubCategoryID));
        }

        /// <summary>Every product (active only unless pIncludeInactive).</summary>
        public static List<SdhProductModel> LoadAll(bool pIncludeInactive)
        {
            return loadProducts(pIncludeInactive ? "" : " WHERE P.IsActive=" + DatabaseHandler.SQLBoolean(true), -1);
        }

        /// <summary>
        /// The active product with a barcode, or null. A scale barcode (starting with the
        /// venue's scale EAN code pEANCode) names its product by the five digits after that code.
        /// </summary>
        public static SdhProductModel GetProductFromBarCode(string pBarCode, int pEANCode)
        {
            string lActive = " AND P.IsActive=" + DatabaseHandler.SQLBoolean(true);
            SdhProductModel lProduct = loadProducts(" WHERE P.BarCode=@ID" + lActive, pBarCode).FirstOrDefault();
            string lEAN = pEANCode.ToString();
            if (lProduct == null && pEANCode > 0 && pBarCode != null && pBarCode.StartsWith(lEAN) && pBarCode.Length >= lEAN.Length + 5)
                lProduct = loadProducts(" WHERE P.BarCode=@ID AND P.SoldViaScale=" + DatabaseHandler.SQLBoolean(true) + lActive, pBarCode.Substring(lEAN.Length, 5)).FirstOrDefault();
            return lProduct;
        }

        /// <summary>The last cost price of a product: that of its newest transaction with one; 0 when none.</summary>
        public static decimal GetProductLastPrice(int pProductID)
        {
            return SdlCache.LoadList("SELECT TOP 1 CostPrice FROM SdTransactions WHERE ProductID=@ID AND CostPrice IS NOT NULL ORDER BY TransactionID DESC",
                (db, r) => db.SQLGetDecimal(r, 0), ("@ID", pProductID)).FirstOrDefault();
        }

        /// <summary>A product's name; "" for an unknown product.</summary>
        public static string GetProductName(int pProductID)
        {
            SdhProductModel lProduct = GetProduct(pProductID);
            return lProduct == null ? "" : lProduct.Name ?? "";
        }

        /// <summary>The description of the product with this (room) name; "" when none has it.</summary>
        public static string GetProductDescriptionByName(string pName)
        {
            SdhProductModel lProduct = loadProducts(" WHERE P.Name=@ID", pName ?? "").FirstOrDefault();
            return lProduct == null ? "" : lProduct.Description ?? "";
        }

        /// <summary>A product's product type (category); -1 for an unknown product.</summary>
        public static int GetProductTypeID(int pProductID)
        {
            SdhProductModel lProduct = GetProduct(pProductID);
            return lProduct == null ? -1 : lProduct.ProductTypeID;
        }

        /// <summary>The active product a remote POS names (by name, case ignored); -1 when none.</summary>
        public static int GetSocketPOSProductID(string pName)
        {
            SdhProductModel lProduct = loadProducts(" WHERE P.Name=@ID AND P.IsActive=" + DatabaseHandler.SQLBoolean(true), (pName ?? "").Trim()).FirstOrDefault();
            return lProduct == null ? -1 : lProduct.ProductID;
        }

        /// <summary>True when the product's product type is not accommodation.</summary>
        public static bool IsNonAccommodation(int pProductID)
        {
            SdhProductTypeModel lProductType = SdhProductType.GetProductType(GetProductTypeID(pProductID));
            return lProductType == null || lProductType.ProductTypeType != ProductTypeTypes.Accommodation;
        }

        /// <summary>
        /// The sales category of a product that the terminal has a category printer for (the
        /// first such link); -1 when none.
        /// </summary>
        public static int GetBarcodeSalesCategory(int pProductID, int pPosTerminalID)
        {
            return SdlCache.LoadList("SELECT S.SalesProductTypeID FROM SxSalesCategoryProducts S INNER JOIN SxCategoryStorageArea C " +
                "ON C.CategoryID=S.SalesProductTypeID WHERE S.ProductID=@ProductID AND C.TerminalID=@TerminalID ORDER BY S.LinkID",
                (db, r) => db.SQLGetId(r, 0), ("@ProductID", pProductID), ("@TerminalID", pPosTerminalID)).DefaultIfEmpty(-1).First();
        }

        private static List<SdhProductModel> loadProducts(string pWhere, object pID)
        {
            return SdlCache.LoadList("SELECT " + cProductColumns + " FROM SdlProducts P" + pWhere + " ORDER BY P.Name", readProduct, ("@ID", pID));
        }

        /// <summary>A product from the columns of cProductColumns; a product with a portioned product is itself portioned.</summary>
        private static SdhProductModel readProduct(DatabaseHandlers.DatabaseInterface.IDatabase pDB, System.Data.Common.DbDataReader pReader)
        {
            return new SdhProductModel
            {
                ProductID = pDB.SQLGetId(pReader, 0),
                ProductTypeID = pDB.SQLGetId(pReader, 1),
                SubCategoryID = pDB.SQLGetId(pReader, 2),
                SubCategoryID2 = pDB.SQLGetId(pReader, 3),
                SubCategoryID3 = pDB.SQLGetId(pReader, 4),
                SubCategoryID4 = pDB.SQLGetId(pReader, 5),
                SubCategoryID5 = pDB.SQLGetId(pReader, 6),
                CategoryID2 = pDB.SQLGetId(pReader, 7),
                CategoryID3 = pDB.SQLGetId(pReader, 8),
                CategoryID4 = pDB.SQLGetId(pReader, 9),
                CategoryID5 = pDB.SQLGetId(pReader, 10),
                MasterProductID = pDB.SQLGetId(pReader, 11),
                PortionedProductID = pDB.SQLGetId(pReader, 12),
                IsPortioned = pDB.SQLGetId(pReader, 12) > 0,
                SmallUnitsProductID = pDB.SQLGetId(pReader, 13),
                MeasurementTypeID = pDB.SQLGetId(pReader, 14),
                ScaleProductID = pDB.SQLGetId(pReader, 15),
                Name = pDB.SQLGetString(pReader, 16),
                Description = pDB.SQLGetString(pReader, 17),
                BarCode = pDB.SQLGetString(pReader, 18),
                IsActive = pDB.SQLGetBoolean(pReader, 19),
                IsStockItem = pDB.SQLGetBoolean(pReader, 20),
                NeverSold = pDB.SQLGetBoolean(pReader, 21),
                IsSmallProduct = pDB.SQLGetBoolean(pReader, 22),
                IsRecipe = pDB.SQLGetBoolean(pReader, 23),
                OnlySoldSmallerUnits = pDB.SQLGetBoolean(pReader, 24),
                SoldViaScale = pDB.SQLGetBoolean(pReader, 25),
                IsBulkProduct = pDB.SQLGetBoolean(pReader, 26),
                CanBeSoldAsDouble = pDB.SQLGetBoolean(pReader, 27),
                QuickCharge = pDB.SQLGetBoolean(pReader, 28),
                SalesQuantity = pDB.SQLGetDecimal(pReader, 29),
                RRP = pDB.SQLGetDecimal(pReader, 30),
                SellingOptions = SdlCache.ToIDList(pDB.SQLGetString(pReader, 31))
            };
        }
    }
}
