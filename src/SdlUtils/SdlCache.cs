using Infrastructure.Common.Utilities;

namespace SdlUtils
{
    /// <summary>
    /// The library's cache. This part holds the database the library works on.
    /// </summary>
    public static partial class SdlCache
    {
        /// <summary>
        /// Connection string that DatabaseHandler.GetDatabaseHandler() and ("") use; starts as the
        /// one in the settings.
        /// </summary>
        public static string mStrDBConnectionString = Settings.Current.ConnectionString;
    }
}
