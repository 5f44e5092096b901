using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Data;

namespace SdlUtils
{
    /// <summary>
    /// The activity log (SdActivities).
    /// </summary>
    public static partial class SdlActivityLog
    {
        /// <summary>Stores one activity, dated now; pTag is a PosTabID or TransactionID. A failure is logged, not thrown.</summary>
        public static void AddActivity(string pText, ActivityCategory pCategory, int pTag, int pUserID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    int lActivityID = SdlSequence.GetNextValue("SdActivities", lDB, null);
                    lDB.CreateCommand("INSERT INTO SdActivities (ActivityID, UserID, Description, ActionDate, Category, Tag) " +
                                      "VALUES (@ActivityID, @UserID, @Description, @ActionDate, @Category, @Tag)");
                    lDB.AddParameter("@ActivityID", DbType.Int32, lActivityID, ParameterDirection.Input);
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                    lDB.AddParameter("@Description", DbType.String, pText, ParameterDirection.Input);
                    lDB.AddParameter("@ActionDate", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    lDB.AddParameter("@Category", DbType.Int32, (int)pCategory, ParameterDirection.Input);
                    lDB.AddParameter("@Tag", DbType.Int32, Utils.SQLSetIdPar(pTag), ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not add the activity: " + pText, ex);
            }
        }
    }
}
