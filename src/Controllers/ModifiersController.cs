/*
 * Reads every selling option from SdlCache.SellingOptions and turns each into a POSModifierModel.
 * GetDataAsync wraps the synchronous GetModifierOptions in Task.Run and awaits it. Failures are
 * logged against the active venue and rethrown, wrapped. Unlike the expense-type path, no IsActive
 * filter is applied: inactive options are returned, with their IsActive flag copied through.
 */
using AutoMapper;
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
    public class ModifiersController
    {
        /// <summary>
        /// Asynchronous: Gets all the Modifiers Data.
        /// </summary>
        /// <returns>A list of type POSModifierModel.</returns>
        public async Task<List<POSModifierModel>> GetDataAsync()
        {
            // The task result replaces this list. If the task fails, the catch rethrows, so the
            // empty list is never returned.
            var vModifierOptions = new List<POSModifierModel>();

            try
            {
                // Cache reading and mapping run on a thread-pool task, and their exceptions reach
                // the catch at the await.
                vModifierOptions = await Task.Run(() =>
                {
                    return GetModifierOptions().ToList();
                });
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, Infrastructure.Common.Enums.LordaliaLogType.GeneralError, $"Could not get modifiers data async: ", ex);
                throw new Exception($"Could not get modifiers data async", ex);
            }

            return vModifierOptions;
        }

        /// <summary>
        /// Gets the Modifier Options.
        /// </summary>
        /// <returns>All modifier options.</returns>
        public static List<POSModifierModel> GetModifierOptions()
        {
            List<POSModifierModel> vModifierOptions = new List<POSModifierModel>();

            // ToList takes every option, active or not, into a separate list before mapping.
            var vModifierOptionsList = SdlCache.SellingOptions.ToList();

            if (vModifierOptionsList != null)
            {
                foreach (var vModiferOption in vModifierOptionsList)
                {
                    // Output keeps the cache order, with one model per selling option.
                    vModifierOptions.Add(mapToModel(vModiferOption));
                }
            }
            return vModifierOptions;
        }

        /// <summary>
        /// Maps the SellingOptionsModel model to a POSModifierModel model.
        /// </summary>
        /// <param name="pModifier">Modifier.</param>
        /// <returns>A POSModifierModel model.</returns>
        private static POSModifierModel mapToModel(SellingOptionsModel pModifier)
        {
            // A plain field copy. A new field must be added here to reach POSModifierModel.
            return new POSModifierModel()
            {
                CommentID = pModifier.CommentID,
                Comment = pModifier.Comment,
                Price = pModifier.Price,
                Quantity = pModifier.Quantity,
                GroupID = pModifier.GroupID,
                ProductID = pModifier.ProductID,
                OnlineModifierDescription = pModifier.OnlineModifierDescription,
                IsActive = pModifier.IsActive
            };
        }
    }
}
