using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    /// <summary>
    /// One connection to the database, with one current command. Made by
    /// DatabaseHandler.GetDatabaseHandler and disposed by its user; disposing it rolls back a
    /// transaction that was not committed.
    /// </summary>
    public interface IDatabase : IDisposable
    {
        /// <summary>Replaces the current command, and its parameters, with one for pSql.</summary>
        void CreateCommand(string pSql);

        /// <summary>Replaces the current command with one for pSql that runs in pTransaction (null: in none).</summary>
        void CreateCommand(string pSql, DbTransaction pTransaction);

        /// <summary>Adds a parameter to the current command; a null value is bound as DBNull.</summary>
        void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection);

        /// <summary>Runs the current command; only one reader may be open at a time.</summary>
        DbDataReader ExecuteReader();

        /// <summary>Runs the current command and returns the number of rows affected.</summary>
        int ExecuteNonQuery();

        /// <summary>The column as an int; -1 for NULL.</summary>
        int SQLGetId(DbDataReader pReader, int pOrdinal);

        /// <summary>The column as text, whatever its type; "" for NULL.</summary>
        string SQLGetString(DbDataReader pReader, int pOrdinal);

        /// <summary>The column as a bool; false for NULL.</summary>
        bool SQLGetBoolean(DbDataReader pReader, int pOrdinal);

        /// <summary>The column as a decimal; 0 for NULL.</summary>
        decimal SQLGetDecimal(DbDataReader pReader, int pOrdinal);

        /// <summary>The column as a DateTime; DateTime.MinValue for NULL.</summary>
        DateTime SQLGetDateTime(DbDataReader pReader, int pOrdinal);

        /// <summary>Starts a transaction on this connection, for CreateCommand to run commands in.</summary>
        DbTransaction BeginTransaction();

        /// <summary>Sets the current command's timeout in seconds; 0 means no limit.</summary>
        void SetCommandTimeout(int pSeconds);

        /// <summary>A data adapter whose select command is the current command.</summary>
        DbDataAdapter CreateAdapter();
    }
}
