using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Utilities;
using SdlUtils;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;

namespace DatabaseHandlers
{
    /// <summary>
    /// The library's access to its database, over the ADO.NET provider that the settings name
    /// (Settings.ProviderFactory, the assembly-qualified name of a DbProviderFactory with a static
    /// Instance field). Each handler holds one open connection.
    /// </summary>
    public sealed class DatabaseHandler : IDatabase
    {
        private static DbProviderFactory mFactory;

        private readonly DbConnection mConnection;
        private DbCommand mCommand;
        private HandlerTransaction mTransaction;

        private DatabaseHandler(string pConnectionString)
        {
            if (mFactory == null)
            {
                mFactory = (DbProviderFactory)Type.GetType(Settings.Current.ProviderFactory, true)
                    .GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            }
            mConnection = mFactory.CreateConnection();
            try
            {
                mConnection.ConnectionString = string.IsNullOrEmpty(pConnectionString) ? SdlCache.mStrDBConnectionString : pConnectionString;
                mConnection.Open();
            }
            catch
            {
                mConnection.Dispose();
                throw;
            }
        }

        /// <summary>A handler on the library's database (SdlCache.mStrDBConnectionString).</summary>
        public static IDatabase GetDatabaseHandler()
        {
            return new DatabaseHandler("");
        }

        /// <summary>A handler on the database of pConnectionString; "" means the library's database.</summary>
        public static IDatabase GetDatabaseHandler(string pConnectionString)
        {
            return new DatabaseHandler(pConnectionString);
        }

        /// <summary>The T-SQL literal of a bit value: "1" or "0".</summary>
        public static string SQLBoolean(bool value)
        {
            return value ? "1" : "0";
        }

        public void CreateCommand(string pSql)
        {
            CreateCommand(pSql, null);
        }

        public void CreateCommand(string pSql, DbTransaction pTransaction)
        {
            if (mCommand != null)
            {
                mCommand.Dispose();
            }
            mCommand = mConnection.CreateCommand();
            mCommand.CommandText = pSql;
            HandlerTransaction lOwn = pTransaction as HandlerTransaction;
            mCommand.Transaction = lOwn != null ? lOwn.mInner : pTransaction;
        }

        public void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection)
        {
            DbParameter lParameter = mCommand.CreateParameter();
            lParameter.ParameterName = pName;
            lParameter.Direction = pDirection;
            // Callers often give a DbType that the value does not have (a string as Int32, a bool
            // as String), so a value is bound as it comes and only a null takes pType.
            if (pValue == null)
                lParameter.DbType = pType;
            lParameter.Value = pValue ?? DBNull.Value;
            mCommand.Parameters.Add(lParameter);
        }

        public DbDataReader ExecuteReader()
        {
            return mCommand.ExecuteReader();
        }

        public int ExecuteNonQuery()
        {
            return mCommand.ExecuteNonQuery();
        }

        public int SQLGetId(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? -1 : Convert.ToInt32(pReader.GetValue(pOrdinal), CultureInfo.InvariantCulture);
        }

        public string SQLGetString(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? "" : Convert.ToString(pReader.GetValue(pOrdinal), CultureInfo.InvariantCulture);
        }

        public bool SQLGetBoolean(DbDataReader pReader, int pOrdinal)
        {
            return !pReader.IsDBNull(pOrdinal) && Convert.ToBoolean(pReader.GetValue(pOrdinal), CultureInfo.InvariantCulture);
        }

        public decimal SQLGetDecimal(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? 0 : Convert.ToDecimal(pReader.GetValue(pOrdinal), CultureInfo.InvariantCulture);
        }

        public DateTime SQLGetDateTime(DbDataReader pReader, int pOrdinal)
        {
            return pReader.IsDBNull(pOrdinal) ? DateTime.MinValue : pReader.GetDateTime(pOrdinal);
        }

        public DbTransaction BeginTransaction()
        {
            mTransaction = new HandlerTransaction(mConnection.BeginTransaction());
            return mTransaction;
        }

        public void SetCommandTimeout(int pSeconds)
        {
            mCommand.CommandTimeout = pSeconds;
        }

        public DbDataAdapter CreateAdapter()
        {
            DbDataAdapter lAdapter = mFactory.CreateDataAdapter();
            if (lAdapter != null)
                lAdapter.SelectCommand = mCommand;
            return lAdapter;
        }

        /// <summary>Rolls back a transaction that was not committed and closes the connection.</summary>
        public void Dispose()
        {
            if (mCommand != null)
            {
                mCommand.Dispose();
            }
            if (mTransaction != null)
            {
                mTransaction.Rollback();
            }
            mConnection.Dispose();
        }

        /// <summary>
        /// The transaction handed to callers. Once it is committed or rolled back, also by the
        /// handler's Dispose, Rollback does nothing: callers roll back in catch blocks that may run
        /// after the handler is gone.
        /// </summary>
        private sealed class HandlerTransaction : DbTransaction
        {
            internal readonly DbTransaction mInner;

            internal HandlerTransaction(DbTransaction pInner)
            {
                mInner = pInner;
            }

            protected override DbConnection DbConnection
            {
                get
                {
                    return mInner.Connection;
                }
            }

            public override IsolationLevel IsolationLevel
            {
                get
                {
                    return mInner.IsolationLevel;
                }
            }

            public override void Commit()
            {
                mInner.Commit();
            }

            public override void Rollback()
            {
                if (mInner.Connection != null)
                    mInner.Rollback();
            }

            protected override void Dispose(bool pDisposing)
            {
                if (pDisposing)
                    mInner.Dispose();
                base.Dispose(pDisposing);
            }
        }
    }
}
