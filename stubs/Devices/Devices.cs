// Stand-in for the maker's licence check (which modules this install may run). A licence server
// is not rebuilt here; the finished stand-in always refuses.
using System;

namespace SdlUtils
{
    public static class Devices
    {
        /// <summary>True when the licence lets this install run the application or module pAppID.</summary>
        public static bool MayExecuteApp(int pAppID) => throw new NotImplementedException("TODO");
    }
}
