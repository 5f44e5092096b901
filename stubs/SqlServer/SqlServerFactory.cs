// Stand-in for Microsoft SQL Server: an ADO.NET provider whose connections keep the database in a
// SQLite file (connection string "Data Source=<file>") and run the library's T-SQL there, after
// TSql.Rewrite has turned the T-SQL forms the library sends into SQLite. Settings name it as
// "SqlServerStandIn.SqlServerFactory, SqlServerStandIn".
using Microsoft.Data.Sqlite;
using System;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>The provider factory that DatabaseHandler loads from the settings.</summary>
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlServerConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlServerCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqlServerParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new SqlServerDataAdapter();
        }
    }

    /// <summary>
    /// A SQLite connection with the T-SQL functions the library calls, whose commands rewrite
    /// their text before SQLite sees it.
    /// </summary>
    public sealed class SqlServerConnection : SqliteConnection
    {
        public SqlServerConnection()
        {
            TSql.RegisterFunctions(this);
        }

        public override SqliteCommand CreateCommand()
        {
            return new SqlServerCommand { Connection = this, CommandTimeout = DefaultTimeout, Transaction = Transaction };
        }

        /// <summary>
        /// Opens the database in WAL mode, so that, as on SQL Server, a connection may write while
        /// another still reads rows it selected.
        /// </summary>
        public override void Open()
        {
            base.Open();
            using (var lCommand = new SqliteCommand("PRAGMA journal_mode=WAL", this))
                lCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// BACKUP DATABASE copies this database to pFile; RESTORE DATABASE copies pFile over it
        /// once pFile is known to be a SQLite database with the same tables, else throws and
        /// leaves this database as it was.
        /// </summary>
        internal void BackupOrRestore(bool pBackup, string pFile)
        {
            using (var lFile = new SqliteConnection(new SqliteConnectionStringBuilder
                   { DataSource = pFile, Pooling = false, Mode = pBackup ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadOnly }.ToString()))
            {
                lFile.Open();
                if (pBackup)
                {
                    BackupDatabase(lFile);
                    return;
                }
                if (tableNames(lFile) != tableNames(this))
                    throw new SqliteException("RESTORE DATABASE: '" + pFile + "' is not a backup of this database.", 1);
                lFile.BackupDatabase(this);
            }
        }

        private static string tableNames(SqliteConnection pConnection)
        {
            using (var lCommand = new SqliteCommand("SELECT group_concat(name) FROM (SELECT name FROM sqlite_master WHERE type='table' ORDER BY name)", pConnection))
                return Convert.ToString(lCommand.ExecuteScalar());
        }
    }

    /// <summary>A SQLite command that takes T-SQL text.</summary>
    public sealed class SqlServerCommand : SqliteCommand
    {
        private static readonly Regex mBackup = new Regex(@"^\s*(BACKUP|RESTORE)\s+DATABASE\s+\S+\s+(?:TO|FROM)\s+DISK\s*=\s*@File\s*;?\s*$", RegexOptions.IgnoreCase);

        public override string CommandText
        {
            get
            {
                return base.CommandText;
            }
            set
            {
                base.CommandText = TSql.Rewrite(value);
            }
        }

        public override SqliteParameter CreateParameter()
        {
            return new SqlServerParameter();
        }

        public override int ExecuteNonQuery()
        {
            Match lMatch = mBackup.Match(CommandText ?? "");
            if (!lMatch.Success)
                return base.ExecuteNonQuery();
            ((SqlServerConnection)Connection).BackupOrRestore(lMatch.Groups[1].Value.ToUpperInvariant() == "BACKUP", (string)Parameters["@File"].Value);
            return -1;
        }
    }

    /// <summary>
    /// A SQLite parameter that stores values the way the rewritten SQL compares them: DateTime as
    /// text "yyyy-MM-dd HH:mm:ss.fff", decimal as REAL, Guid as text (bool is bound as 1/0).
    /// </summary>
    public sealed class SqlServerParameter : SqliteParameter
    {
        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                if (value is DateTime)
                    base.Value = ((DateTime)value).ToString(TSql.cDateFormat, CultureInfo.InvariantCulture);
                else if (value is decimal)
                    base.Value = (double)(decimal)value;
                else if (value is Guid)
                    base.Value = ((Guid)value).ToString();
                else
                    base.Value = value;
            }
        }
    }

    /// <summary>The data adapter DatabaseHandler.CreateAdapter hands out.</summary>
    public sealed class SqlServerDataAdapter : DbDataAdapter
    {
    }
}
