/*
 * Loads the active void reasons and active discount reasons from two tables into one list of
 * POSReasonModel, tagging each entry with its ReasonType. GetDataAsync runs the same load on a
 * thread-pool thread. Both queries share one database handle, and failures are logged under the
 * active venue and rethrown wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Logging;
using Models = StandalonePOS.Models;
using SdlUtils;
using Infrastructure.Common.Enums;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace StandalonePOS.Controllers
{
    public class ReasonsController
    {
        public async Task<List<Models.POSReasonModel>> GetDataAsync()
        {
            List<Models.POSReasonModel> reasonList = new List<Models.POSReasonModel>();

            try
            {
                reasonList = await Task.Run(() => GetReasons().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
                        "Could not get pos reasons data async: ", ex);
                throw new Exception("Could not get pos reasons data async", ex);
            }

            return reasonList;
        }

        /// <summary>
        /// Void reasons come first in the list, then discount reasons; if neither table has active
        /// rows, the list is empty.
        /// </summary>
        public static List<Models.POSReasonModel> GetReasons()
        {
            List<Models.POSReasonModel> pReasonsList = new List<Models.POSReasonModel>();

            try
            {
                string vsql = "SELECT POSVoidReasonID, POSVoidReason FROM SdlPOSVoidReasons WHERE IsActive=" + DatabaseHandler.SQLBoolean(true);
                string dsql = "SELECT DiscountReasonID, DiscountReason FROM SdlDiscountReasons WHERE IsActive=" + DatabaseHandler.SQLBoolean(true);

                // The handle is disposed when this block ends, after both readers have been read.
                using (IDatabase gServerDB = DatabaseHandler.GetDatabaseHandler())
                {
                    gServerDB.CreateCommand(vsql, null);
                    using (var reader = gServerDB.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                Models.POSReasonModel clsReason = new Models.POSReasonModel();

                                // In both queries column 0 is the reason's ID and column 1 its
                                // text, so the same reading code fits both tables.
                                clsReason.ReasonID = gServerDB.SQLGetId(reader, 0);
                                clsReason.ReasonName = gServerDB.SQLGetString(reader, 1);
                                clsReason.ReasonType = ReasonType.Void;

                                pReasonsList.Add(clsReason);
                            }
                        }
                    }
                    // The first reader's using block has already closed it before the same handle
                    // runs the second command.
                    gServerDB.CreateCommand(dsql, null);
                    using (var reader = gServerDB.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                Models.POSReasonModel clsReason = new Models.POSReasonModel();

                                clsReason.ReasonID = gServerDB.SQLGetId(reader, 0);
                                clsReason.ReasonName = gServerDB.SQLGetString(reader, 1);
                                // ReasonType is what tells a void reason from a discount reason,
                                // since the IDs come from two separate tables.
                                clsReason.ReasonType = ReasonType.Discount;

                                pReasonsList.Add(clsReason);
                            }
                        }
                    }
                    return pReasonsList;
                }

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POS_Error,
                        "Could not load the reasons: ", ex);
                throw new Exception("Could not load the reasons", ex);
            }

        }
    }
}
