using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;

namespace LordaliaLibrary.Base
{
    /// <summary>
    /// SQL and database helpers. Not static, so that SBase.Utils and StandalonePOS.SBase.Utils can
    /// derive from it and expose its static members under the names the callers use.
    /// GetSuperPassword, the vendor's sign-in service, is stood in by stubs/Devices/SuperPassword.cs.
    /// </summary>
    public partial class Utils
    {
        /// <summary>The number of rows of a table that match pWhere (which starts with WHERE), with its parameters bound; runs on pDB when given.</summary>
        public static int CountRows(string pTable, string pWhere, IDatabase pDB = null, params (string Name, object Value)[] pParams)
        {
            return SdlCache.LoadList("SELECT COUNT(*) FROM " + pTable + " " + pWhere, pDB, null, (db, r) => db.SQLGetId(r, 0), pParams).FirstOrDefault();
        }

        /// <summary>CountRows with a date bound as the parameter pParamName of pWhere.</summary>
        public static int CountRows(string pTable, DateTime pParamValue, string pWhere, string pParamName)
        {
            return CountRows(pTable, pWhere, null, (pParamName, pParamValue));
        }

        /// <summary>True when a row of a table matches pWhere.</summary>
        public static bool RowsExist(string pTable, string pColumn, string pWhere)
        {
            return CountRows(pTable, pWhere) > 0;
        }

        /// <summary>An ID as SQL text; 0 or less gives NULL.</summary>
        public static string SQLSetIdStr(int pID)
        {
            return pID > 0 ? pID.ToString(CultureInfo.InvariantCulture) : "NULL";
        }

        /// <summary>An ID as a parameter value; 0 or less gives null, bound as NULL.</summary>
        public static object SQLSetIdPar(int pID)
        {
            return pID > 0 ? pID : (object)null;
        }

        /// <summary>A date as a parameter value; an unset date gives null, bound as NULL.</summary>
        public static object SQLSetDatePar(DateTime pDate)
        {
            return pDate == DateTime.MinValue ? (object)null : pDate;
        }

        /// <summary>An ID as SQL text inside a condition.</summary>
        public static string SQLSetIdParm(int pID)
        {
            return pID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>A text as a quoted SQL literal; pNullIfEmpty gives NULL for an empty text.</summary>
        public static string SQLString(string pValue, bool pNullIfEmpty)
        {
            if (pValue == null || (pNullIfEmpty && pValue.Length == 0))
                return "NULL";
            return "'" + pValue.Replace("'", "''") + "'";
        }

        /// <summary>A text as a parameter value; pNullIfEmpty gives DBNull for an empty text.</summary>
        public static object SQLStringPar(string pValue, bool pNullIfEmpty)
        {
            if (pValue == null || (pNullIfEmpty && pValue.Length == 0))
                return DBNull.Value;
            return pValue;
        }

        /// <summary>
        /// Backs up the library's database with BACKUP DATABASE to a file named after the
        /// database and the time, in Settings.BackupFolder (empty: the server's backup folder).
        /// pMessage names the file; pErrors holds the error of a failed backup.
        /// </summary>
        public static bool DataBaseBackup(int pVenueID, bool pFlag, ref string pMessage, ref string pErrors)
        {
            string lName = databaseName(out _);
            string lFile = Path.Combine(Settings.Current.BackupFolder, lName + "_" + Methods.GetCurrentDate().ToString("yyyyMMddHHmmss") + ".bak");
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("BACKUP DATABASE [" + lName + "] TO DISK = @File");
                    lDB.AddParameter("@File", DbType.String, lFile, ParameterDirection.Input);
                    lDB.SetCommandTimeout(0);
                    lDB.ExecuteNonQuery();
                }
                pMessage = "Database backed up to " + lFile;
                return true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(pVenueID, LordaliaLogType.Exception, "Could not back up the database to " + lFile, ex);
                pMessage = "Could not back up the database to " + lFile;
                pErrors = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Restores the library's database from a backup file with RESTORE DATABASE (through the
        /// server's master database where the connection names one) and clears the cache.
        /// pIsSdlDB tells whether the file held this database; a failed restore leaves the
        /// database as it was. Returns the message.
        /// </summary>
        public static string DataBaseRestore(string pFile, ref bool pIsSdlDB)
        {
            pIsSdlDB = false;
            string lName = databaseName(out DbConnectionStringBuilder lMaster);
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler(lMaster.ConnectionString))
                {
                    lDB.CreateCommand("RESTORE DATABASE [" + lName + "] FROM DISK = @File");
                    lDB.AddParameter("@File", DbType.String, pFile, ParameterDirection.Input);
                    lDB.SetCommandTimeout(0);
                    lDB.ExecuteNonQuery();
                }
                SdlUtils.SdlCache.ResetAll();
                pIsSdlDB = true;
                return "Database restored from " + pFile;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not restore the database from " + pFile, ex);
                return "Could not restore the database from " + pFile + ": " + ex.Message;
            }
        }

        /// <summary>
        /// The name of the library's database: the connection's Initial Catalog or Database, else
        /// its data source file's name. pMaster is the connection string with master as its database.
        /// </summary>
        private static string databaseName(out DbConnectionStringBuilder pMaster)
        {
            pMaster = new DbConnectionStringBuilder { ConnectionString = SdlUtils.SdlCache.mStrDBConnectionString };
            foreach (string lKey in new[] { "Initial Catalog", "Database" })
            {
                if (pMaster.TryGetValue(lKey, out object lName))
                {
                    pMaster[lKey] = "master";
                    return lName.ToString();
                }
            }
            return Path.GetFileNameWithoutExtension(pMaster.TryGetValue("Data Source", out object lFile) ? lFile.ToString() : "");
        }

        /// <summary>Writes a log entry.</summary>
        public static void WriteLog(string pMessage, LordaliaLogType pLogType)
        {
            CustomLogger.CreateLog(Settings.Current.VenueID, pLogType, pMessage);
        }
    }

    /// <summary>
    /// SQL helpers that know the tables' columns.
    /// </summary>
    public class Tables
    {
        /// <summary>A text for a column of a table as a quoted SQL literal; pNullIfEmpty gives NULL for an empty text.</summary>
        public static string SQLString(string pTable, string pColumn, string pValue, bool pNullIfEmpty = true)
        {
            return Utils.SQLString(pValue, pNullIfEmpty);
        }

        /// <summary>A value for a column of a table as an SQL literal: null as NULL, a text as SQLString gives it, a bit as 1 or 0.</summary>
        public static string SQLValue(string pTable, string pColumn, object pValue)
        {
            if (pValue == null)
                return "NULL";
            if (pValue is string)
                return SQLString(pTable, pColumn, (string)pValue);
            if (pValue is bool)
                return DatabaseHandler.SQLBoolean((bool)pValue);
            return Convert.ToString(pValue, CultureInfo.InvariantCulture);
        }
    }
}

namespace SBase
{
    /// <summary>
    /// The name that files with <c>using SBase;</c> reach Utils by.
    /// </summary>
    public class Utils : LordaliaLibrary.Base.Utils
    {
    }
}

namespace StandalonePOS.SBase
{
    /// <summary>
    /// Found before the <c>SBase</c> alias, so <c>SBase.Utils.X</c> resolves in the StandalonePOS
    /// namespaces with or without that alias.
    /// </summary>
    public class Utils : LordaliaLibrary.Base.Utils
    {
    }
}

namespace SBase
{
    /// <summary>
    /// The name that files with <c>using SBase;</c> reach Tables by.
    /// </summary>
    public class Tables : LordaliaLibrary.Base.Tables
    {
    }
}
