/*
 * Loads the cash denominations from SdlCashDenominations and copies each one into a
 * POSCashDenominationModel for the POS. GetDataAsync runs the synchronous GetAllCashDenominations
 * on a thread-pool thread. If that fails, GetDataAsync logs the error and wraps it in a new
 * exception. GetAllCashDenominations logs and rethrows the original exception. A null source list
 * gives an empty list, not null.
 */
using Infrastructure.Common.Enums;
using Logging;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SdlUtils;
using Infrastructure.Common.Models;

namespace StandalonePOS.Controllers
{
    public class CashDenominationsController
    {
        public async Task<List<POSCashDenominationModel>> GetDataAsync()
        {
            List<POSCashDenominationModel> cashDenominationsList = new List<POSCashDenominationModel>();
            try
            {
                // The lookup runs through Task.Run so the caller's thread is not blocked. An
                // exception from GetAllCashDenominations is logged twice: once inside that method
                // and again in the catch below.
                cashDenominationsList = await Task.Run(() => GetAllCashDenominations());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get cash denominations data async: ", ex, false);
                throw new Exception("Could not get cash denominations data async", ex);
            }
            return cashDenominationsList;
        }

        public static List<POSCashDenominationModel> GetAllCashDenominations()
        {
            List<POSCashDenominationModel> cashDenominationsList = new List<POSCashDenominationModel>();
            try
            {
                List<SdlCashDenominationsModel> cashDenominations = SdlCashDenominations.GetAllCashDenominations();
                if (cashDenominations != null)
                {
                    foreach (SdlCashDenominationsModel item in cashDenominations)
                    {
                        cashDenominationsList.Add(mapToModel(item));
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get cash denominations data async: ", ex, false);
                // A bare throw keeps the original exception and its stack trace. Direct callers of
                // this public static method therefore see the source exception, not a wrapper.
                throw;                
            }
            return cashDenominationsList;
        }

        /// <summary>
        /// Copies the ID, value, type and active flag field for field. Inactive denominations are
        /// kept here, not filtered out.
        /// </summary>
        private static POSCashDenominationModel mapToModel(SdlCashDenominationsModel pCashDenomination)
        {
            return new POSCashDenominationModel()
            {
                CashDenominationID = pCashDenomination.CashDenominationID,
                Value = pCashDenomination.Value,
                CashDenominationType = pCashDenomination.CashDenominationType,
                IsActive = pCashDenomination.IsActive
            };
        }
    }
}
