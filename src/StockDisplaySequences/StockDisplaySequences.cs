using Infrastructure.Common.Models;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Linq;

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
        /// <summary>The sales categories a terminal may show (every one, by name; the caller keeps those it has printers for).</summary>
        public static List<SalesProductTypeModel> GetCategories(int pTerminalID)
        {
            return SdlCache.SalesProductTypes.OrderBy(c => c.Name).ToList();
        }

        /// <summary>The categories in the terminal's display order; those without a place follow in their given order.</summary>
        public static List<SalesProductTypeModel> OrderBySequence(int pTerminalID, List<SalesProductTypeModel> pCategories)
        {
            List<CategorySequenceModel> lSequence = GetDisplaySequence().Where(q => q.TerminalID == pTerminalID).ToList();
            return Sequences.Order(pCategories, c =>
            {
                CategorySequenceModel lRow = lSequence.Find(q => q.CategoryID == c.SalesProductTypeID);
                return lRow == null ? (int?)null : lRow.DisplayIndex;
            });
        }

        /// <summary>Every category sequence row.</summary>
        public static IEnumerable<CategorySequenceModel> GetDisplaySequence()
        {
            return SdlCache.LoadList("SELECT DisplaySequenceCategoryID, TerminalID, CategoryID, DisplayIndex FROM SdlDisplaySequenceCategory", (db, r) => new CategorySequenceModel
            {
                DisplaySequenceCategoryID = db.SQLGetId(r, 0),
                TerminalID = db.SQLGetId(r, 1),
                CategoryID = db.SQLGetId(r, 2),
                DisplayIndex = db.SQLGetId(r, 3)
            });
        }
    }

    /// <summary>
    /// The sub-categories a terminal shows, in its display order.
    /// </summary>
    public static partial class SubCategorySequences
    {
        /// <summary>The sub-categories of a category, by name.</summary>
        public static List<SalesSubCategoryModel> GetSubCategories(int pTerminalID, int pCategoryID)
        {
            return SdlCache.SalesSubCategories.Where(c => c.SalesProductTypeID == pCategoryID).OrderBy(c => c.Name).ToList();
        }

        /// <summary>The sub-categories in the terminal's display order for the category; those without a place follow in their given order.</summary>
        public static List<SalesSubCategoryModel> OrderBySequence(int pTerminalID, int pCategoryID, List<SalesSubCategoryModel> pSubCategories)
        {
            List<SubCategorySequenceModel> lSequence = GetDisplaySequence().Where(q => q.TerminalID == pTerminalID && q.CategoryID == pCategoryID).ToList();
            return Sequences.Order(pSubCategories, c =>
            {
                SubCategorySequenceModel lRow = lSequence.Find(q => q.SubCategoryID == c.SalesSubCategoryID);
                return lRow == null ? (int?)null : lRow.DisplayIndex;
            });
        }

        /// <summary>Every sub-category sequence row.</summary>
        public static IEnumerable<SubCategorySequenceModel> GetDisplaySequence()
        {
            return SdlCache.LoadList("SELECT DisplaySequenceSubCategoryID, TerminalID, CategoryID, SubCategoryID, DisplayIndex FROM SdlDisplaySequenceSubCategory",
                (db, r) => new SubCategorySequenceModel
                {
                    DisplaySequenceSubCategoryID = db.SQLGetId(r, 0),
                    TerminalID = db.SQLGetId(r, 1),
                    CategoryID = db.SQLGetId(r, 2),
                    SubCategoryID = db.SQLGetId(r, 3),
                    DisplayIndex = db.SQLGetId(r, 4)
                });
        }
    }

    /// <summary>
    /// The products a terminal shows, in its display order.
    /// </summary>
    public static partial class ProductSequences
    {
        /// <summary>The sales products a terminal shows (-1 for any category or sub-category), by name.</summary>
        public static List<SdhProductModel> GetProducts(int pTerminalID, int pCategoryID, int pSubCategoryID, bool pIncludeSubCategories)
        {
            return SdhProduct.GetPOSSalesProducts(pCategoryID, pSubCategoryID, pIncludeSubCategories).ToList();
        }

        /// <summary>
        /// The products in the terminal's display order, each placed by the sequence row of its
        /// sales category (ProductTypeID); those without a place follow in their given order.
        /// </summary>
        public static List<SdhProductModel> OrderBySequence(int pTerminalID, int pCategoryID, int pSubCategoryID, List<SdhProductModel> pProducts)
        {
            List<ProductSequenceModel> lSequence = GetAllProductSequences().Where(q => q.TerminalID == pTerminalID
                && (pCategoryID <= 0 || q.CategoryID == pCategoryID) && (pSubCategoryID <= 0 || q.SubCategoryID == pSubCategoryID)).ToList();
            return Sequences.Order(pProducts, p =>
            {
                ProductSequenceModel lRow = lSequence.Find(q => q.ProductID == p.ProductID && (q.CategoryID <= 0 || q.CategoryID == p.ProductTypeID));
                return lRow == null ? (int?)null : lRow.DisplayIndex;
            });
        }

        /// <summary>Every product sequence row of every terminal.</summary>
        public static IEnumerable<ProductSequenceModel> GetAllProductSequences()
        {
            return SdlCache.LoadList("SELECT DisplaySequenceProductID, TerminalID, CategoryID, SubCategoryID, ProductID, DisplayIndex FROM SdlDisplaySequenceProduct",
                (db, r) => new ProductSequenceModel
                {
                    DisplaySequenceProductID = db.SQLGetId(r, 0),
                    TerminalID = db.SQLGetId(r, 1),
                    CategoryID = db.SQLGetId(r, 2),
                    SubCategoryID = db.SQLGetId(r, 3),
                    ProductID = db.SQLGetId(r, 4),
                    DisplayIndex = db.SQLGetId(r, 5)
                });
        }
    }

    internal static class Sequences
    {
        /// <summary>pItems by their display index; items without one keep their order after the others.</summary>
        internal static List<T> Order<T>(List<T> pItems, Func<T, int?> pIndex)
        {
            return pItems.OrderBy(i => pIndex(i) ?? int.MaxValue).ToList();
        }
    }
}
