using Infrastructure.Common.Utilities;
using SdlUtils;
using StandalonePOS.Controllers;
using System.IO;
using Xunit;

namespace StandalonePOS.Tests
{
    public class BackupTests
    {
        public BackupTests()
        {
            TestDatabase.Create();
            Settings.Current.BackupFolder = Path.GetTempPath();
        }

        [Fact]
        public void Restore_BringsBackTheBackedUpTables_AndRefusesAFileThatIsNoBackup()
        {
            TestDatabase.Exec("INSERT INTO SdPosTabs (PosTabID, Name) VALUES (1, 'T1')");
            var lBackup = VenueController.HybridPOSDataBaseBackUp(1);
            Assert.True(lBackup.Result);
            TestDatabase.Exec("INSERT INTO SdPosTabs (PosTabID, Name) VALUES (2, 'T2')");

            var lRestore = VenueController.RestoreHybridPOSDatabase(lBackup.Messages[0].Replace("Database backed up to ", ""));
            Assert.True(lRestore.Result);
            Assert.Equal("1:T1", TestDatabase.Scalar("SELECT CONVERT(nvarchar, COUNT(*)) + ':' + MAX(Name) FROM SdPosTabs"));

            string lText = Path.GetTempFileName();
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
