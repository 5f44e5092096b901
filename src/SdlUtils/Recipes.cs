using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Recipes and their ingredients (SdRecipeProducts): a recipe is a product whose rows give each
    /// ingredient product with its quantity per recipe and its cost, valid from StartDate to
    /// EndDate (NULL: open).
    /// </summary>
    public static partial class Recipes
    {
        /// <summary>The ingredient products of a recipe on a date.</summary>
        public static List<int> GetRecipeProductIDs(int pRecipeProductID, DateTime pDate)
        {
            return Load(pRecipeProductID, pDate).Products.Select(p => p.ProductId).ToList();
        }

        /// <summary>How much of an ingredient a recipe uses on a date; 0 when it is not in it.</summary>
        public static decimal GetRecipeProductQty(int pRecipeID, int pProductID, DateTime pDate)
        {
            return Load(pRecipeID, pDate).Products.FirstOrDefault(p => p.ProductId == pProductID).Units;
        }

        /// <summary>The cost of an ingredient in the recipe a line charged, on the line's date; 0 when none.</summary>
        public static decimal GetChargedRecipeProductTransactionCostPrice(int pRecipeTranID, int pProductID)
        {
            SdhTransactionModel lTran = SdhTransaction.Load(pRecipeTranID);
            return lTran == null ? 0 : Load(lTran.ProductID, lTran.DateCreated).Products.FirstOrDefault(p => p.ProductId == pProductID).CostPrice;
        }

        /// <summary>A recipe's ingredients on a date.</summary>
        public static RecipeStruct Load(int pRecipeID, DateTime pDate)
        {
            return new RecipeStruct
            {
                Products = SdlCache.LoadList("SELECT ProductID, CostPrice, Quantity FROM SdRecipeProducts WHERE RecipeID=@RecipeID " +
                                             "AND (StartDate IS NULL OR StartDate<=@Date) AND (EndDate IS NULL OR EndDate>=@Date) ORDER BY ProductID",
                    (db, r) => new RecipeProductDetails { ProductId = db.SQLGetId(r, 0), CostPrice = db.SQLGetDecimal(r, 1), Units = db.SQLGetDecimal(r, 2) },
                    ("@RecipeID", pRecipeID), ("@Date", pDate))
            };
        }
    }
}
