/*
 * Writes activity log entries through SdlActivityLog under the POS category or a caller-given
 * category. When a positive tab ID is given, POS entries are prefixed with that tab's name, read
 * from SdPosTabs.
 */
using Infrastructure.Common.Enums;
using Logging;
using SBase = LordaliaLibrary.Base;
using SdlUtils;
using StandalonePOS.Models;
using System;
using DatabaseHandlers;

namespace StandalonePOS.Controllers
{
    public class ActivityLogsController
    {

        #region Add Actvivity

        public static void AddPosActivity(string pLog, int pPosTabID, int pUserID)
        {
            // Null or empty text writes nothing, and the tab lookup is skipped as well.
            if (string.IsNullOrEmpty(pLog)) return;
            var result = "";

            // For a positive tab ID the prefix is "Table : <name> ", so logging "Void item" for
            // tab 12 gives "Table : 12 Void item". If no tab row is found, the prefix is empty and
            // only pLog is logged.
            if (pPosTabID > 0)
                result += getPosTabName(pPosTabID);

            result += pLog;

            SdlActivityLog.AddActivity(result, ActivityCategory.POS, pPosTabID, pUserID);
        }



        public static bool AddAppActivity(POSActivityModel pActivityData)
        {
            SdlActivityLog.AddActivity(pActivityData.Description, pActivityData.Category, pActivityData.Tag, pActivityData.ActiveUserID);
            // Always returns true; a failure inside AddActivity propagates as an exception
            // instead.
            return true;
        }

        private static string getPosTabName(int pPosTabID)
        {
            var result = "";
            var sqlString = "SELECT Name FROM SdPosTabs WHERE PosTabID = " + pPosTabID;
            try
            {
                using (var dbTrans = DatabaseHandler.GetDatabaseHandler())
                {
                    dbTrans.CreateCommand(sqlString);
                    using (var rsValues = dbTrans.ExecuteReader())
                    {
                        if (rsValues.Read())
                        {
                            result += "Table : ";
                            result += dbTrans.SQLGetString(rsValues, 0) + " ";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not get PosTab Name", ex);
                // The exception is rethrown unchanged after logging, so a failed name lookup stops
                // the activity from being written.
                throw;
            }
            return result;
        }
        #endregion Add Actvivity
    }
}
