using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Recipes and their ingredients.
    /// </summary>
    public static partial class Recipes
    {
        /// <summary>The ingredient products of a recipe on a date.</summary>
        public static List<int> GetRecipeProductIDs(int pRecipeProductID, DateTime pDate) => throw new NotImplementedException("TODO");

        /// <summary>How much of an ingredient a recipe uses on a date.</summary>
        public static decimal GetRecipeProductQty(int pRecipeID, int pProductID, DateTime pDate) => throw new NotImplementedException("TODO");

        /// <summary>The cost price an ingredient was charged at on a recipe line.</summary>
        public static decimal GetChargedRecipeProductTransactionCostPrice(int pRecipeTranID, int pProductID) => throw new NotImplementedException("TODO");

        /// <summary>A recipe on a date.</summary>
        public static RecipeStruct Load(int pRecipeID, DateTime pDate) => throw new NotImplementedException("TODO");
    }
}
