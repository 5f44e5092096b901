/*
 * Reads the active expense types from SdlCache.ExpenseTypes and turns each into a
 * POSExpenseTypeModel. GetDataAsync runs the synchronous GetPOSExpenseTypes inside Task.Run and
 * awaits the result. GetPOSExpenseTypes filters and loops, and mapToModel copies each field. Any
 * failure in the async path is logged against the active venue and rethrown, wrapped in a new
 * Exception.
 */
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Controllers
{
    public class ExpenseTypesController
    {
        /// <summary>
        /// Asynchronous: Gets all the Expense Types Data.
        /// </summary>
        /// <returns>A list of type POSExpenseTypeModel.</returns>
        public async Task<List<POSExpenseTypeModel>> GetDataAsync()
        {
            // This empty list is replaced by the task result. On failure the catch rethrows, so
            // this empty list is never what the method returns.
            var vExpenseTypes = new List<POSExpenseTypeModel>();

            try
            {
                // The filter and mapping run on a thread-pool task. Any exception thrown inside
                // surfaces at the await and lands in the catch below.
                vExpenseTypes = await Task.Run(() =>
                {
                    return GetPOSExpenseTypes().ToList();
                });
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get expense types data async: ", ex);
                // The original exception is kept as InnerException, so callers can still reach the
                // real cause.
                throw new Exception($"Could not get expense types data async", ex);
            }

            return vExpenseTypes;
        }

        /// <summary>
        /// Gets the POS Expense Types.
        /// </summary>
        /// <returns>All the active expense types.</returns>
        public static List<POSExpenseTypeModel> GetPOSExpenseTypes()
        {
            List<POSExpenseTypeModel> vExpenseTypes = new List<POSExpenseTypeModel>();

            // Entries with IsActive false are dropped here, so mapToModel only ever sees active
            // expense types. ToList takes a separate list from the cache before the loop.
            var vExpenseTypesList = SdlCache.ExpenseTypes.Where(PT => PT.IsActive).ToList();

            if (vExpenseTypesList != null)
            {
                foreach (var vExpenseType in vExpenseTypesList)
                {
                    // Output keeps the cache's order, one model per active entry.
                    vExpenseTypes.Add(mapToModel(vExpenseType));
                }
            }
            return vExpenseTypes;
        }

        /// <summary>
        /// Maps the SdlExpenseTypeModel model to a POSExpenseTypeModel model.
        /// </summary>
        /// <param name="pExpenseType">Expense type.</param>
        /// <returns>A POSExpenseTypeModel model.</returns>
        private static POSExpenseTypeModel mapToModel(SdlExpenseTypeModel pExpenseType)
        {
            // A field-by-field copy, including the four ESD values. A field added to either model
            // must also be added here, or it stays at its default.
            return new POSExpenseTypeModel()
            {
                ExpenseTypeID = pExpenseType.ExpenseTypeID,
                Name = pExpenseType.Name,
                Description = pExpenseType.Description,
                IsTaxable = pExpenseType.IsTaxable,
                ShowAsRefund = pExpenseType.ShowAsRefund,
                IsCredit = pExpenseType.IsCredit,
                IsActive = pExpenseType.IsActive,
                TaxID = pExpenseType.TaxID,
                ESDGoodsCode = pExpenseType.ESDGoodsCode,
                ESDIsService = pExpenseType.ESDIsService,
                ESDMeasureUnit = pExpenseType.ESDMeasureUnit,
                ESDName = pExpenseType.ESDName
            };
        }
    }
}
