using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Microsoft.Data.Sqlite;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.IO;

namespace StandalonePOS.Tests
{
    /// <summary>
    /// A fresh database file per test: made through the SQL Server stand-in, built by running the
    /// library's schema through DatabaseHandler, with the library pointed at it and its cache cleared.
    /// </summary>
    internal static class TestDatabase
    {
        private static readonly List<string> mFiles = new List<string>();

        /// <summary>Creates the database with venue 1 and returns its file.</summary>
        internal static string Create()
        {
            string lFile = Path.Combine(Path.GetTempPath(), "StandalonePOS-" + Guid.NewGuid().ToString("N") + ".db");
            mFiles.Add(lFile);
            SdlCache.mStrDBConnectionString = "Data Source=" + lFile;
            Exec(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StandalonePOS.sql")),
                 "INSERT INTO SdVenues (VenueID, Name, RateNameID) VALUES (1, 'Test Venue', 1)");
            SdlCache.ResetAll();
            return lFile;
        }

        /// <summary>Deletes the databases the test made, with their -wal and -shm files (best effort).</summary>
        internal static void DeleteFiles()
        {
            SqliteConnection.ClearAllPools();
            mFiles.ForEach(DeleteFile);
            mFiles.Clear();
        }

        /// <summary>Deletes a file with any -wal and -shm files SQLite left beside it, leaving what cannot be deleted.</summary>
        internal static void DeleteFile(string pFile)
        {
            foreach (string lSuffix in new[] { "", "-wal", "-shm" })
            {
                try
                {
                    File.Delete(pFile + lSuffix);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>Runs each statement through DatabaseHandler.</summary>
        internal static void Exec(params string[] pSql)
        {
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                foreach (string lSql in pSql)
                {
                    lDB.CreateCommand(lSql);
                    lDB.ExecuteNonQuery();
                }
            }
        }

        /// <summary>The first column of the first row pSql selects, as text ("" for none).</summary>
        internal static string Scalar(string pSql)
        {
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                lDB.CreateCommand(pSql);
                using (var lReader = lDB.ExecuteReader())
                    return lReader.Read() ? lDB.SQLGetString(lReader, 0) : "";
            }
        }
    }
}
