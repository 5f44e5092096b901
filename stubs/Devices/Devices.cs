// Stand-in for the maker's licence check (which modules this install may run). A licence server
// is not rebuilt here: this stand-in always refuses, whatever module is asked for.

namespace SdlUtils
{
    public static class Devices
    {
        /// <summary>True when the licence lets this install run the application or module pAppID; the stand-in never does.</summary>
        public static bool MayExecuteApp(int pAppID)
        {
            return false;
        }
    }
}
