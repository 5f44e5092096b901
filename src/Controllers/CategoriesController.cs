/*
 * Builds lists of POS category models from sales product types, either all active ones from the
 * shared SdlCache or the ones set up for one terminal. GetDataAsync runs GetAllCategories on a
 * thread-pool thread. GetCategories combines the terminal's category list, its display-sequence
 * order and the terminal's category storage-printer links. The cache path maps through mapToModel,
 * while the terminal path fills each model inline. Both public paths that catch errors log them
 * against the active venue and rethrow them wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Base;
using Logging;

using StandalonePOS.Models;

using StockDisplaySequences;
using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers
{
    public class CategoriesController
    {
        /// <summary>
        /// Awaits the synchronous GetAllCategories on a background thread, so the caller's thread
        /// is not blocked while the list is built.
        /// </summary>
        public async Task<List<POSCategoryModel>> GetDataAsync()
        {
            var catList = new List<POSCategoryModel>();
            try
            {
                catList = await Task.Run(() =>
                {
                    return GetAllCategories();
                });
                return catList;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the active venue's ID and then rethrown as a new
                // Exception, with the original kept as its inner exception.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get categories data async: ", ex);
                throw new Exception("Could not get categories data async", ex);
            }
        }

        /// <summary>
        /// Get all active categories from SdlUtils cache
        /// </summary>
        /// <returns></returns>
        public static List<POSCategoryModel> GetAllCategories()
        {
            List<POSCategoryModel> catList = new List<POSCategoryModel>();

            List<SalesProductTypeModel> productCategories = SdlUtils.SdlCache.SalesProductTypes.Where(C => C.IsActive).ToList();
            if (productCategories != null)
            {
                foreach (SalesProductTypeModel category in productCategories)
                {
                    if (category.IsActive)
                    {
                        catList.Add(mapToModel(category));
                    }
                }
            }
            // Sorts by Name with the default string comparer, so Snacks, Beverages, Food come back
            // as Beverages, Food, Snacks, and null names sort first.
            return catList.OrderBy(A => A.Name).ToList();
        }

        /// <summary>
        /// Returns list of POS Category Model based on a POS Terminal
        /// Checks for storage printers
        /// </summary>
        /// <param name="pPOSTerminalID"></param>
        /// <returns></returns>
        public static List<POSCategoryModel> GetCategories(int pPOSTerminalID)
        {
            try
            {
                List<POSCategoryModel> categoryPrinterList = new List<POSCategoryModel>();
                // A terminal ID of zero or less returns an empty list before any sequence or
                // terminal lookup is made.
                if (pPOSTerminalID <= 0)
                {
                    return categoryPrinterList;
                }
                List<SalesProductTypeModel> productCategories = StockDisplaySequences.CategorySequences.GetCategories(pPOSTerminalID);
                // The loop below appends in this order, so the result keeps the terminal's
                // display-sequence order rather than sorting by name.
                List<SalesProductTypeModel> saleCategories = CategorySequences.OrderBySequence(pPOSTerminalID, productCategories);
                SdhTerminalModel terminal = SdhTerminal.Load(pPOSTerminalID);
                foreach (SalesProductTypeModel PT in saleCategories)
                {
                    // Inactive categories and those with BlockPOS set are skipped, and so is any
                    // category with no storage-printer link on this terminal.
                    if (PT.IsActive && !PT.BlockPOS)
                    {
                        // One model is built for each storage-printer link of the category, so a
                        // category linked to areas 4 and 7 can yield two entries that differ only
                        // in StorageAreaID.
                        foreach (CategoryStoragePrinter cSP in terminal.CategoryStoragePrinterList.Where(a => a.CategoryID == PT.SalesProductTypeID).ToList())
                        {
                            POSCategoryModel category = new POSCategoryModel();
                            category.ProductTypeID = PT.SalesProductTypeID;
                            category.Name = PT.Name;
                            category.Description = PT.Description;
                            // Only a positive area ID is copied. Otherwise StorageAreaID keeps
                            // POSCategoryModel's default, unlike mapToModel, which sets it to -1.
                            if (cSP.StorageAreaID > 0)
                            {
                                category.StorageAreaID = cSP.StorageAreaID;
                            }
                            // Contains compares using POSCategoryModel's equality, so an entry is
                            // skipped only when an equal one is already in the list.
                            if (!categoryPrinterList.Contains(category))
                            {
                                categoryPrinterList.Add(category);
                            }
                        }
                    }
                }
                return categoryPrinterList;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not Get Categories: ", ex);
                throw new Exception("Could not Get Categories", ex);
            }
        }

        private static POSCategoryModel mapToModel(SalesProductTypeModel pCategory)
        {
            // For cache-based models StorageAreaID is always -1, and BlockPOS and VenueID are
            // copied, which the terminal path does not set.
            return new POSCategoryModel
            {
                ProductTypeID = pCategory.SalesProductTypeID,
                Name = pCategory.Name,
                Description = pCategory.Description,
                StorageAreaID = -1,
                BlockPOS = pCategory.BlockPOS,
                VenueID = pCategory.VenueID
            };
        }
    }
}
