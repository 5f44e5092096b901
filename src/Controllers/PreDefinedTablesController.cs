/*
 * Produces the list of active predefined tables for the POS, taking them from
 * SdlCache.PredefinedTables and keeping only each table's ID and name. GetPredefinedTables does
 * the filter and copy synchronously and can be called directly. GetDataAsync runs it on a
 * background task and logs, then wraps, any failure. GetPredefinedTables has no error handling of
 * its own, so its exceptions reach a direct caller unchanged.
 */
using System;
using StandalonePOS.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Infrastructure.Common.Enums;
using Logging;
using SdlUtils;
using Infrastructure.Common.Models;


namespace StandalonePOS.Controllers
{
    public class PreDefinedTablesController
    {
        public async Task<List<POSPreDefinedTableModel>> GetDataAsync()
        {
            List<POSPreDefinedTableModel> predefinedTableList = new List<POSPreDefinedTableModel>();
            try
            {
                predefinedTableList = await Task.Run(() => GetPredefinedTables().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get pre defined tables async: ", ex, false);
                throw new Exception("Could not get pre defined tables async", ex);
            }
            return predefinedTableList;
        }

        public static List<POSPreDefinedTableModel> GetPredefinedTables()
        {
            List<POSPreDefinedTableModel> predefinedTableList = new List<POSPreDefinedTableModel>();
            List<PredefinedTableModel> predefinedTableLists = new List<PredefinedTableModel>();
            // Replaces the empty list assigned above. The Where keeps only tables with IsActive
            // set, in cache order.
            predefinedTableLists = SdlCache.PredefinedTables.Where(U => U.IsActive).ToList();
            if (predefinedTableLists != null)
            {
                foreach (PredefinedTableModel item in predefinedTableLists)
                {
                    predefinedTableList.Add(mapToModel(item));
                }
            }
            return predefinedTableList;
        }

        /// <summary>
        /// Only TableID and Name are carried over. The active flag is not copied, since only active
        /// tables reach this point.
        /// </summary>
        private static POSPreDefinedTableModel mapToModel(PredefinedTableModel pTable)
        {
            return new POSPreDefinedTableModel()
            {
                TableID = pTable.TableID,
                Name = pTable.Name
            };
        }
    }
}
