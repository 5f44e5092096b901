/*
 * Reads the links between product types and taxes from SdhTaxes.GetProductTypeTaxes. Each link
 * becomes a POSProductTypeTaxModel with its link ID, product type ID, tax ID and main-category
 * flag. GetDataAsync does the fetch on a background task and maps the result. A failure at either
 * step is logged for the active venue and rethrown wrapped in a new exception.
 */
using System;
using StandalonePOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Controllers
{
   public class ProductTypeTaxController
    {
        public async Task<List<POSProductTypeTaxModel>> GetDataAsync()
        {
            List<POSProductTypeTaxModel> taxesList = new List<POSProductTypeTaxModel>();
            try
            {
                // Every returned link is kept; unlike the levy and predefined table lists, no
                // active filter is applied.
                List<ProductTypeTaxInfo> dataLists = await Task.Run(() => getProductTypeTaxes().ToList());
                if(dataLists != null)
                {
                    foreach (ProductTypeTaxInfo item in dataLists)
                    {
                        taxesList.Add(mapToModel(item));
                    }
                }
            }
            catch(Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get product type tax data async: ", ex, false);
                throw new Exception("Could not get product type tax data async",ex);
            }

            return taxesList;
        }

        private List<ProductTypeTaxInfo> getProductTypeTaxes()
        {
            return SdhTaxes.GetProductTypeTaxes();
        }

        /// <summary>
        /// Straight copy of the four link fields, IsMainCategory included.
        /// </summary>
        private POSProductTypeTaxModel mapToModel(ProductTypeTaxInfo pTax)
        {
            return new POSProductTypeTaxModel()
            {
                LinkID = pTax.LinkID,
                ProductTypeID = pTax.ProductTypeID,
                TaxID = pTax.TaxID,
                IsMainCategory = pTax.IsMainCategory
            };
        }
    }
}
