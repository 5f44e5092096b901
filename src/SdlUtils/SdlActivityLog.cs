using Infrastructure.Common.Enums;
using System;

namespace SdlUtils
{
    /// <summary>
    /// The activity log (SdActivities).
    /// </summary>
    public static partial class SdlActivityLog
    {
        /// <summary>Stores one activity; pTag is a PosTabID or TransactionID.</summary>
        public static void AddActivity(string pText, ActivityCategory pCategory, int pTag, int pUserID) => throw new NotImplementedException("TODO");
    }
}
