using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Reads products (table SdlProducts) and their stock.
    /// </summary>
    public static partial class SdhProduct
    {
        /// <summary>The product, or null when it does not exist.</summary>
        public static SdhProductModel GetProduct(int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>Adds pQty (negative deducts) to the stock on hand of a product in a storage area and records the movement.</summary>
        public static void UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQty, decimal pQty2, bool pFlag, int pUserID, decimal pCostPrice = 0, string pText = "", string pText2 = "", int pTranID = -1) => throw new NotImplementedException("TODO");

        /// <summary>The products the POS sells.</summary>
        public static IEnumerable<SdhProductModel> GetPOSSalesProducts(int pTerminalID, int pCategoryID, bool pActiveOnly) => throw new NotImplementedException("TODO");

        /// <summary>Every product (active only unless pIncludeInactive).</summary>
        public static List<SdhProductModel> LoadAll(bool pIncludeInactive) => throw new NotImplementedException("TODO");

        /// <summary>The product with a barcode; pEANCode is the venue's scale EAN code.</summary>
        public static SdhProductModel GetProductFromBarCode(string pBarCode, int pEANCode) => throw new NotImplementedException("TODO");

        /// <summary>Stock on hand of a product in a storage area.</summary>
        public static decimal GetCurrentBalanceInStorageArea(int pProductID, int pStorageAreaID) => throw new NotImplementedException("TODO");

        /// <summary>Stock on hand of a product's smaller units in a storage area.</summary>
        public static decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID) => throw new NotImplementedException("TODO");

        /// <summary>The last cost price of a product.</summary>
        public static decimal GetProductLastPrice(int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>A product's name.</summary>
        public static string GetProductName(int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>The description of the product with this (room) name.</summary>
        public static string GetProductDescriptionByName(string pName) => throw new NotImplementedException("TODO");

        /// <summary>A product's product type (category).</summary>
        public static int GetProductTypeID(int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>The product a remote POS names.</summary>
        public static int GetSocketPOSProductID(string pName) => throw new NotImplementedException("TODO");

        /// <summary>True when the product is not accommodation.</summary>
        public static bool IsNonAccommodation(int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>The sales category set up for a scanned barcode's product on a terminal.</summary>
        public static int GetBarcodeSalesCategory(int pProductID, int pPosTerminalID) => throw new NotImplementedException("TODO");
    }
}
