/*
 * Builds a name-sorted list of POS product type models from the active product types held in
 * SdlCache. GetDataAsync runs GetAllProductTypes on a thread-pool thread and logs, then rethrows,
 * failures wrapped in a new Exception. GetAllProductTypes filters the types, maps them with
 * mapToModel and sorts them.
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

namespace StandalonePOS.Controllers
{
    public class ProductTypesController
    {
        public async Task<List<POSProductTypeModel>> GetDataAsync()
        {
            var productTypeList = new List<POSProductTypeModel>();
            try
            {
                productTypeList = await Task.Run(() =>
                {
                    return GetAllProductTypes();
                });
                return productTypeList;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.UserAppSqliteException, "Could not get product types data async: ", ex);
                throw new Exception("Could not get product types data async", ex);
            }
        }

        public static List<POSProductTypeModel> GetAllProductTypes()
        {
            List<POSProductTypeModel> catList = new List<POSProductTypeModel>();

            // Only active product types are kept, so the IsActive value copied by mapToModel is
            // true for every returned entry.
            List<SdhProductTypeModel> productCategories = SdlUtils.SdlCache.ProductTypes.Where(C => C.IsActive).ToList();
            if (productCategories != null)
            {
                foreach (SdhProductTypeModel category in productCategories)
                {
                    if (category.IsActive)
                    {
                        catList.Add(mapToModel(category));
                    }
                }
            }
            // Sorted by Name with the default string comparer, so Wine, Beer becomes Beer, Wine.
            return catList.OrderBy(A => A.Name).ToList();
        }

        private static POSProductTypeModel mapToModel(SdhProductTypeModel pCategory)
        {
            // Copies each listed field under the same name, including SalesDepartments,
            // StorageAreas, Printer and the IsMiniBar and IsReturnedCategory flags.
            return new POSProductTypeModel
            {
                ProductTypeID = pCategory.ProductTypeID,
                ProductTypeType = pCategory.ProductTypeType,
                VenueID = pCategory.VenueID,
                IsActive = pCategory.IsActive,
                Printer = pCategory.Printer,
                Name = pCategory.Name,
                Description = pCategory.Description,
                BlockPOS = pCategory.BlockPOS,
                DateCreated = pCategory.DateCreated,
                SalesDepartments = pCategory.SalesDepartments,
                StorageAreas = pCategory.StorageAreas,
                IsMiniBar = pCategory.IsMiniBar,
                IsReturnedCategory = pCategory.IsReturnedCategory
            };
        }
    }
}
