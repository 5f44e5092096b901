using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using System;

namespace LordaliaLibrary.Base
{
    /// <summary>
    /// SQL and database helpers. Not static, so that SBase.Utils and StandalonePOS.SBase.Utils can
    /// derive from it and expose its static members under the names the callers use.
    /// </summary>
    public class Utils
    {
        /// <summary>The number of rows of a table that match pWhere (which starts with WHERE).</summary>
        public static int CountRows(string pTable, string pWhere, IDatabase pDB = null) => throw new NotImplementedException("TODO");

        /// <summary>CountRows with a date bound as the parameter pParamName of pWhere.</summary>
        public static int CountRows(string pTable, DateTime pParamValue, string pWhere, string pParamName) => throw new NotImplementedException("TODO");

        /// <summary>True when a row of a table matches pWhere.</summary>
        public static bool RowsExist(string pTable, string pColumn, string pWhere) => throw new NotImplementedException("TODO");

        /// <summary>An ID as SQL text; 0 or less gives NULL.</summary>
        public static string SQLSetIdStr(int pID) => throw new NotImplementedException("TODO");

        /// <summary>An ID as SQL text inside a condition.</summary>
        public static string SQLSetIdParm(int pID) => throw new NotImplementedException("TODO");

        /// <summary>A text as a quoted SQL literal; pNullIfEmpty gives NULL for an empty text.</summary>
        public static string SQLString(string pValue, bool pNullIfEmpty) => throw new NotImplementedException("TODO");

        /// <summary>A text as a parameter value; pNullIfEmpty gives DBNull for an empty text.</summary>
        public static object SQLStringPar(string pValue, bool pNullIfEmpty) => throw new NotImplementedException("TODO");

        /// <summary>Backs up the database; fills the message and errors.</summary>
        public static bool DataBaseBackup(int pVenueID, bool pFlag, ref string pMessage, ref string pErrors) => throw new NotImplementedException("TODO");

        /// <summary>Restores the database from a backup file; returns the message and whether it was a venue database.</summary>
        public static string DataBaseRestore(string pFile, ref bool pIsSdlDB) => throw new NotImplementedException("TODO");

        /// <summary>The vendor's support password for a venue; empty when there is none.</summary>
        public static string GetSuperPassword(int pVenueID) => throw new NotImplementedException("TODO");

        /// <summary>Writes a log entry.</summary>
        public static void WriteLog(string pMessage, LordaliaLogType pLogType) => throw new NotImplementedException("TODO");
    }

    /// <summary>
    /// SQL helpers that know the tables' columns.
    /// </summary>
    public class Tables
    {
        /// <summary>A text as a quoted SQL literal, cut to the size of the column.</summary>
        public static string SQLString(string pTable, string pColumn, string pValue, bool pNullIfEmpty = true) => throw new NotImplementedException("TODO");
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
