using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace StockDisplaySequences
{
    /// <summary>One row of SdlDisplaySequenceCategory.</summary>
    public class CategorySequenceModel
    {
        public int DisplaySequenceCategoryID { get; set; }
        public int TerminalID { get; set; }
        public int CategoryID { get; set; }
        public int DisplayIndex { get; set; }
    }

    /// <summary>One row of SdlDisplaySequenceSubCategory.</summary>
    public class SubCategorySequenceModel
    {
        public int DisplaySequenceSubCategoryID { get; set; }
        public int TerminalID { get; set; }
        public int CategoryID { get; set; }
        public int SubCategoryID { get; set; }
        public int DisplayIndex { get; set; }
    }

    /// <summary>One row of SdlDisplaySequenceProduct.</summary>
    public class ProductSequenceModel
    {
        public int DisplaySequenceProductID { get; set; }
        public int TerminalID { get; set; }
        public int CategoryID { get; set; }
        public int SubCategoryID { get; set; }
        public int ProductID { get; set; }
        public int DisplayIndex { get; set; }
    }

    /// <summary>
    /// The categories a terminal shows, in its display order.
    /// </summary>
    public static partial class CategorySequences
    {
        /// <summary>The sales categories a terminal shows.</summary>
        public static List<SalesProductTypeModel> GetCategories(int pTerminalID) => throw new NotImplementedException("TODO");

        /// <summary>The categories in the terminal's display order.</summary>
        public static List<SalesProductTypeModel> OrderBySequence(int pTerminalID, List<SalesProductTypeModel> pCategories) => throw new NotImplementedException("TODO");

        /// <summary>Every category sequence row.</summary>
        public static IEnumerable<CategorySequenceModel> GetDisplaySequence() => throw new NotImplementedException("TODO");
    }

    /// <summary>
    /// The sub-categories a terminal shows, in its display order.
    /// </summary>
    public static partial class SubCategorySequences
    {
        /// <summary>The sub-categories of a category a terminal shows.</summary>
        public static List<SalesSubCategoryModel> GetSubCategories(int pTerminalID, int pCategoryID) => throw new NotImplementedException("TODO");

        /// <summary>The sub-categories in the terminal's display order.</summary>
        public static List<SalesSubCategoryModel> OrderBySequence(int pTerminalID, int pCategoryID, List<SalesSubCategoryModel> pSubCategories) => throw new NotImplementedException("TODO");

        /// <summary>Every sub-category sequence row.</summary>
        public static IEnumerable<SubCategorySequenceModel> GetDisplaySequence() => throw new NotImplementedException("TODO");
    }

    /// <summary>
    /// The products a terminal shows, in its display order.
    /// </summary>
    public static partial class ProductSequences
    {
        /// <summary>The products a terminal shows (-1 for any category or sub-category).</summary>
        public static List<SdhProductModel> GetProducts(int pTerminalID, int pCategoryID, int pSubCategoryID, bool pIncludeSubCategories) => throw new NotImplementedException("TODO");

        /// <summary>The products in the terminal's display order.</summary>
        public static List<SdhProductModel> OrderBySequence(int pTerminalID, int pCategoryID, int pSubCategoryID, List<SdhProductModel> pProducts) => throw new NotImplementedException("TODO");

        /// <summary>Every product sequence row of every terminal.</summary>
        public static IEnumerable<ProductSequenceModel> GetAllProductSequences() => throw new NotImplementedException("TODO");
    }
}
