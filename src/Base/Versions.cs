/*
 * Reads the version number of the assembly that contains this class and copies its four parts into
 * a VersionStruct. Any failure is logged with -1 in place of a venue ID and then rethrown to the
 * caller.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Logging;
using System;
using System.Reflection;

namespace StandalonePOS.Base
{
    public class Versions
    {
        /// <summary>
        /// Get POS Server version
        /// </summary>
        /// <returns></returns>
        public static VersionStruct GetPOSServerVersion()
        {
            var version = new VersionStruct();

            try
            {
                // GetExecutingAssembly resolves to the assembly holding this class, so the result
                // is this server's own version.
                var serviceVrsn = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                version._Major = serviceVrsn.Major;
                version._Minor= serviceVrsn.Minor;
                version._Build = serviceVrsn.Build;
                version._Revision = serviceVrsn.Revision;
               
                return version;
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(-1, LordaliaLogType.LordaliaGeneralError, "", e);
                throw;
            }
        }
    }
}
