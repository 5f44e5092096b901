/*
 * Builds lists of POS sub-category view models from the sales sub-categories held in SdlCache,
 * keeping only active entries. GetDataAsync and LoadAll sort the active entries by name.
 * GetSubCategories asks SubCategorySequences for the entries of one terminal and category, and
 * keeps the order that OrderBySequence returns. All three pass each entry through mapToModel; on
 * any exception they log it against the active venue and throw a new exception that wraps it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SdlUtils;
using StandalonePOS.Models;
using Infrastructure.Common.Enums;
using StockDisplaySequences;

namespace StandalonePOS.Controllers
{
    public class SubCategoriesController
    {
        /// <summary>
        /// Used when getting global list Async
        /// </summary>
        /// <returns></returns>
        public async Task<List<POSSubCategoryModel>> GetDataAsync()
        {
            List<POSSubCategoryModel> subCategoriesList = new List<POSSubCategoryModel>();
            try
            {
                List<Infrastructure.Common.Models.SalesSubCategoryModel> listOfSubCategories = await Task.Run<List<Infrastructure.Common.Models.SalesSubCategoryModel>>(() =>
                {
                    // The filter and sort run on a thread-pool thread through Task.Run, so the
                    // caller awaits the result instead of blocking on the cache query.
                    return SdlCache.SalesSubCategories.Where(C => C.IsActive).OrderBy(A => A.Name).ToList();
                });
                // If the query yields null, the loop is skipped and an empty list is returned.
                if (listOfSubCategories != null)
                {
                    foreach (var item in listOfSubCategories)
                    {
                        subCategoriesList.Add(mapToModel(item));
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS, "Could not get sub categories data async: ", ex);
                // The original exception is passed as the inner exception, so its details reach
                // the caller as well as the log.
                throw new Exception("Could not get sub categories data async", ex);
            }
            return subCategoriesList;
        }


        /// <summary>
        /// Used in the POS UI.
        /// </summary>
        public static List<POSSubCategoryModel> LoadAll()
        {
            try
            {
                List<POSSubCategoryModel> listToReturn = new List<POSSubCategoryModel>();
                // The query runs only when SdlCache.SubCategories has entries; otherwise the empty
                // list made above is returned.
                if (SdlCache.SubCategories.Count > 0)
                {
                    // Sorting comes before filtering here, but Where keeps the input order, so the
                    // result is the active sub-categories in name order.
                    listToReturn = SdlCache.SalesSubCategories.OrderBy(a => a.Name).ToList().Where(U => U.IsActive).ToList().Select(U => mapToModel(U)).ToList();
                }
                return listToReturn;
            }
            catch (Exception ex)
            {
                Logging.CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS, "Could not Load Sub Categories: ", ex);
                throw new Exception("Could not Load Sub Categories", ex);
            }
        }


        /// <summary>
        /// Used in the POS UI.
        /// </summary>
        public static List<POSSubCategoryModel> GetSubCategories(int pTerminalID, int pCategoryID)
        {
            List<POSSubCategoryModel> listOfFilteredSubCategories = new List<POSSubCategoryModel>();
            try
            {
                List<Infrastructure.Common.Models.SalesSubCategoryModel> subCategories = SubCategorySequences.GetSubCategories(pTerminalID, pCategoryID);
                // OrderBySequence gets the same terminal and category along with the list just
                // fetched, and the order it returns is kept through the filter and map below.
                List<Infrastructure.Common.Models.SalesSubCategoryModel> subCategorieSequences = SubCategorySequences.OrderBySequence(pTerminalID, pCategoryID, subCategories);

                // An empty sequence list leaves the empty list made above as the result.
                if (subCategorieSequences.Count > 0)
                {
                    listOfFilteredSubCategories = subCategorieSequences.Where(U => U.IsActive).Select(U => mapToModel(U)).ToList();
                }
            }
            catch (Exception ex)
            {
                Logging.CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS, "Could not Get Sub Categories: ", ex);
                throw new Exception("Could not Get Sub Categories", ex);
            }
            return listOfFilteredSubCategories;
        }

        /// <summary>
        /// Copies six fields onto the POS model and sets StorageAreaID to -1 for every entry
        /// instead of reading it from the source.
        /// </summary>
        private static POSSubCategoryModel mapToModel(Infrastructure.Common.Models.SalesSubCategoryModel pSubCategory)
        {
            //We don't need these properties on the POS UI
            return new POSSubCategoryModel()
                {
                    SubCategoryID = pSubCategory.SalesSubCategoryID,
                    Name = pSubCategory.Name,
                    Description = pSubCategory.Description,
                    ProductTypeID = pSubCategory.SalesProductTypeID,
                    OnlineOrderingDisplayIndex = pSubCategory.OnlineOrderingDisplayIndex,
                    StorageAreaID = -1
                };
        }
    }
}
