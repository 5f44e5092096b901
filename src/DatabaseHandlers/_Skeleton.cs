// Temporary declarations so that src/ compiles until the db branch lands; deleted at that merge.
using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    public interface IDatabase : IDisposable
    {
        void CreateCommand(string pSql);
        void CreateCommand(string pSql, DbTransaction pTransaction);
        void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection);
        DbDataReader ExecuteReader();
        int ExecuteNonQuery();
        int SQLGetId(DbDataReader pReader, int pOrdinal);
        string SQLGetString(DbDataReader pReader, int pOrdinal);
        bool SQLGetBoolean(DbDataReader pReader, int pOrdinal);
        decimal SQLGetDecimal(DbDataReader pReader, int pOrdinal);
        DateTime SQLGetDateTime(DbDataReader pReader, int pOrdinal);
        DbTransaction BeginTransaction();
        void SetCommandTimeout(int pSeconds);
        DbDataAdapter CreateAdapter();
    }
}

namespace DatabaseHandlers
{
    public static class DatabaseHandler
    {
        public static DatabaseInterface.IDatabase GetDatabaseHandler() => throw new NotImplementedException("TODO");

        public static DatabaseInterface.IDatabase GetDatabaseHandler(string pConnectionString) => throw new NotImplementedException("TODO");

        public static string SQLBoolean(bool value) => throw new NotImplementedException("TODO");
    }
}

namespace SdlUtils
{
    public static partial class SdlCache
    {
        public static string mStrDBConnectionString;
    }
}
