using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using SdlUtils;
using StandalonePOS.Controllers;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace StandalonePOS.Tests
{
    public class BackupTests : IDisposable
    {
        private readonly List<string> mFiles = new List<string>();

        public BackupTests()
        {
            TestDatabase.Create();
            Settings.Current.BackupFolder = Path.GetTempPath();
        }

        /// <summary>Deletes the backup and the file that is no backup (best effort).</summary>
        public void Dispose() => mFiles.ForEach(TestDatabase.DeleteFile);

        private static void createTable(string pName) =>
            Assert.True(TablesController.CreateTable(new SdhPosTabModel { Name = pName, Covers = 1, UserID = 1 }, false, 1).Response);

        [Fact]
        public void Restore_BringsBackTheBackedUpTables_AndRefusesAFileThatIsNoBackup()
        {
            createTable("T1");
            var lBackup = VenueController.HybridPOSDataBaseBackUp(1);
            Assert.True(lBackup.Result);
            mFiles.Add(lBackup.Messages[0].Replace("Database backed up to ", ""));
            createTable("T2");

            var lRestore = VenueController.RestoreHybridPOSDatabase(mFiles[0]);
            Assert.True(lRestore.Result);
            Assert.Equal("1:T1", TestDatabase.Scalar("SELECT CONVERT(nvarchar, COUNT(*)) + ':' + MAX(Name) FROM SdPosTabs"));

            string lText = Path.GetTempFileName();
            mFiles.Add(lText);
            File.WriteAllText(lText, "not a database");
            lRestore = VenueController.RestoreHybridPOSDatabase(lText);
            Assert.False(lRestore.Result);
            Assert.StartsWith("Could not restore the database", lRestore.Messages[0]);
            Assert.Equal("1", TestDatabase.Scalar("SELECT COUNT(*) FROM SdPosTabs"));
        }

        [Fact]
        public void UpdateStandaloneIsHybrid_SetsTheFlag_ShownByTheReloadedVenue()
        {
            Assert.False(SdlCache.ActiveVenue.IsHybridDB);
            Assert.True(VenueController.UpdateStandaloneIsHybrid(1));
            Assert.True(SdlCache.ActiveVenue.IsHybridDB);
            Assert.False(VenueController.UpdateStandaloneIsHybrid(99));
        }
    }
}
