using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using System;
using System.IO;

namespace Logging
{
    public static class CustomLogger
    {
        private static readonly object mLock = new object();

        /// <summary>
        /// Appends one line (time, venue, log type, message, exception) to Settings.Current.LogFile.
        /// Never throws: a log that cannot be written is dropped. pException may be null. pFlag is
        /// taken for the callers that pass it and changes nothing.
        /// </summary>
        public static void CreateLog(int pVenueID, LordaliaLogType pLogType, string pMessage, Exception pException = null, bool pFlag = true)
        {
            try
            {
                string lLine = string.Join("\t",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    pVenueID,
                    pLogType,
                    oneLine(pMessage),
                    oneLine(pException == null ? null : pException.ToString()));

                lock (mLock)
                {
                    File.AppendAllText(Settings.Current.LogFile, lLine + Environment.NewLine);
                }
            }
            catch
            {
                // Logging must never break the caller.
            }
        }

        private static string oneLine(string pText)
        {
            return (pText ?? "").Replace("\r", "").Replace("\n", " | ");
        }
    }
}
