using Newtonsoft.Json;
using System;
using System.IO;

namespace Infrastructure.Common.Utilities
{
    /// <summary>
    /// The library's settings, read once from StandalonePOS.json on first use. The file is looked
    /// up at the path in the STANDALONEPOS_SETTINGS environment variable, else beside the calling
    /// program. A missing file leaves every value at its default.
    /// </summary>
    public class Settings
    {
        private static readonly Lazy<Settings> mCurrent = new Lazy<Settings>(load);

        /// <summary>Assembly-qualified type name of the ADO.NET DbProviderFactory to use.</summary>
        public string ProviderFactory { get; set; } = "";
        /// <summary>Connection string of the venue's database.</summary>
        public string ConnectionString { get; set; } = "";
        /// <summary>The venue this install serves (SdVenues.VenueID).</summary>
        public int VenueID { get; set; }
        /// <summary>File that CustomLogger appends to.</summary>
        public string LogFile { get; set; } = "StandalonePOS.log";
        /// <summary>Database holding the shared tables (SdAccounts, SdContacts, SdlTitles); empty for this database.</summary>
        public string SharedDatabase { get; set; } = "";
        /// <summary>Folder the database is backed up to (on the database server); empty for the server's backup folder.</summary>
        public string BackupFolder { get; set; } = "";
        /// <summary>Base URL of the NightsBridge booking system's API; empty when the venue has none.</summary>
        public string NightsBridgeURL { get; set; } = "";
        /// <summary>Folder where the cash-drawer stand-in records each opening, one file per printer.</summary>
        public string CashDrawerFolder { get; set; } = "CashDrawer";
        /// <summary>Makes the card terminal and card gateway stand-ins decline every transaction (to try the error path).</summary>
        public bool CardTerminalDeclines { get; set; }

        public static Settings Current
        {
            get
            {
                return mCurrent.Value;
            }
        }

        private static Settings load()
        {
            var lPath = Environment.GetEnvironmentVariable("STANDALONEPOS_SETTINGS");
            if (string.IsNullOrEmpty(lPath))
                lPath = Path.Combine(AppContext.BaseDirectory, "StandalonePOS.json");

            if (!File.Exists(lPath))
                return new Settings();

            return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(lPath)) ?? new Settings();
        }
    }
}
