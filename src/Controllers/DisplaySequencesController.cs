/*
 * Loads the stored display-order records for POS categories, sub-categories and products and
 * converts them into the nested POSDisplaySequenceModel types. Each of the three nested
 * controllers follows the same path. GetDataAsync fetches the records from StockDisplaySequences
 * on a thread-pool thread, maps each record with its own instance mapToModel, and logs, then
 * rethrows, any failure. Because mapToModel is an instance method, GetDataAsync must be called on
 * a controller instance. The outer class has no members of its own and only groups the three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Base;
using Logging;

using StandalonePOS.Models;

using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Enums;
using StockDisplaySequences;

namespace StandalonePOS.Controllers
{
    public class DisplaySequencesController
    {
        /// <summary>
        /// Handles category ordering: each record pairs a category and a terminal with a
        /// DisplayIndex.
        /// </summary>
        public class CategorySequencesController
        {
            public async Task<List<POSDisplaySequenceModel.CategoryDisplaySequenceModel>> GetDataAsync()
            {
                var sequencesList = new List<POSDisplaySequenceModel.CategoryDisplaySequenceModel>();
                try
                {
                    List<CategorySequenceModel> sequencesModelList = await Task.Run(() =>
                    {
                        // Only the fetch runs on the background thread, and the mapping loop below
                        // runs after the await resumes.
                        return CategorySequences.GetDisplaySequence().ToList();
                    });
                    if (sequencesModelList != null)
                    {
                        foreach (CategorySequenceModel model in sequencesModelList)
                        {
                            sequencesList.Add(mapToModel(model));
                        }
                    }
                    return sequencesList;
                }
                catch (Exception ex)
                {
                    // The catch also covers mapping errors, because the loop sits inside the try,
                    // and the original exception becomes the inner exception.
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get category display sequences data async: ", ex);
                    throw new Exception("Could not get category display sequences data async", ex);
                }
            }

            private POSDisplaySequenceModel.CategoryDisplaySequenceModel mapToModel(CategorySequenceModel pSequence)
            {
                // The source key DisplaySequenceCategoryID is stored as CategoryDisplaySequenceID,
                // and the other fields copy across unchanged.
                return new POSDisplaySequenceModel.CategoryDisplaySequenceModel
                {
                    CategoryDisplaySequenceID = pSequence.DisplaySequenceCategoryID,
                    CategoryID = pSequence.CategoryID,
                    TerminalID = pSequence.TerminalID,
                    DisplayIndex = pSequence.DisplayIndex
                };
            }
        }

        /// <summary>
        /// Same flow for sub-categories, whose records add a SubCategoryID alongside the CategoryID
        /// and TerminalID.
        /// </summary>
        public class SubCategorySequencesController
        {
            public async Task<List<POSDisplaySequenceModel.SubCategoryDisplaySequenceModel>> GetDataAsync()
            {
                var sequencesList = new List<POSDisplaySequenceModel.SubCategoryDisplaySequenceModel>();
                try
                {
                    List<SubCategorySequenceModel> sequencesModelList = await Task.Run(() =>
                    {
                        // The list keeps the order that SubCategorySequences.GetDisplaySequence
                        // returns, since nothing re-sorts it.
                        return SubCategorySequences.GetDisplaySequence().ToList();
                    });
                    if (sequencesModelList != null)
                    {
                        foreach (SubCategorySequenceModel model in sequencesModelList)
                        {
                            sequencesList.Add(mapToModel(model));
                        }
                    }
                    return sequencesList;
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get sub category display sequences data async: ", ex);
                    throw new Exception("Could not get sub category display sequences data async", ex);
                }
            }

            private POSDisplaySequenceModel.SubCategoryDisplaySequenceModel mapToModel(SubCategorySequenceModel pSequence)
            {
                // DisplaySequenceSubCategoryID is renamed to SubCategoryDisplaySequenceID, and the
                // rest copy across under the same names.
                return new POSDisplaySequenceModel.SubCategoryDisplaySequenceModel
                {
                    SubCategoryDisplaySequenceID = pSequence.DisplaySequenceSubCategoryID,
                    TerminalID = pSequence.TerminalID,
                    CategoryID = pSequence.CategoryID,
                    SubCategoryID = pSequence.SubCategoryID,
                    DisplayIndex = pSequence.DisplayIndex
                };
            }
        }

        /// <summary>
        /// Product records carry the full path of terminal, category, sub-category and product,
        /// together with the DisplayIndex.
        /// </summary>
        public class ProductSequencesController
        {
            public async Task<List<POSDisplaySequenceModel.ProductsDisplaySequenceModel>> GetDataAsync()
            {
                var sequencesList = new List<POSDisplaySequenceModel.ProductsDisplaySequenceModel>();
                try
                {
                    List<ProductSequenceModel> sequencesModelList = await Task.Run(() =>
                    {
                        // Uses ProductSequences.GetAllProductSequences rather than a
                        // GetDisplaySequence call like the other two controllers.
                        return ProductSequences.GetAllProductSequences().ToList();
                    });
                    if (sequencesModelList != null)
                    {
                        foreach(ProductSequenceModel model in sequencesModelList)
                        {
                            sequencesList.Add(mapToModel(model));
                        }
                    }
                    return sequencesList;
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get category display sequences data async: ", ex);
                    throw new Exception("Could not get category display sequences data async", ex);
                }
            }

            private POSDisplaySequenceModel.ProductsDisplaySequenceModel mapToModel(ProductSequenceModel pSequence)
            {
                // Unlike the other two mappings, the record ID keeps its source name,
                // DisplaySequenceProductID.
                return new POSDisplaySequenceModel.ProductsDisplaySequenceModel
                {
                    DisplaySequenceProductID = pSequence.DisplaySequenceProductID,
                    TerminalID = pSequence.TerminalID,
                    CategoryID = pSequence.CategoryID,
                    SubCategoryID = pSequence.SubCategoryID,
                    ProductID = pSequence.ProductID,
                    DisplayIndex = pSequence.DisplayIndex
                };
            }
        }
    }
}
