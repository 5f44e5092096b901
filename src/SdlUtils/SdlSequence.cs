using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Named ID sequences: a sequence is named after its table, and its next value is one more
    /// than the highest key in that table and than any value handed out before. Callers draw
    /// values outside the transaction that inserts the rows, so the values handed out are kept
    /// here too (per database), and rows not yet committed still get distinct keys.
    /// </summary>
    public static partial class SdlSequence
    {
        private static readonly object mLock = new object();
        private static readonly Dictionary<string, int> mLastValues = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The key column of each sequence's table; the others are keyed by LinkID.</summary>
        private static readonly Dictionary<string, string> mKeyColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SdActivities", "ActivityID" },
            { "SdlExpenseTypes", "ExpenseTypeID" },
            { "SdPosTabs", "PosTabID" },
            { "SdPosDeliveries", "DeliveryID" }
        };

        /// <summary>The next value of a sequence.</summary>
        public static int GetNextValue(string pSequenceName)
        {
            return GetNextValue(pSequenceName, null, null);
        }

        /// <summary>The next value of a sequence, drawn through an open transaction.</summary>
        public static int GetNextValue(string pSequenceName, IDatabase pDB, DbTransaction pDBTran)
        {
            try
            {
                if (!mKeyColumns.TryGetValue(pSequenceName, out string lKey))
                    lKey = "LinkID";
                string lMemoryKey = SdlCache.mStrDBConnectionString + "|" + pSequenceName;
                lock (mLock)
                {
                    int lNext = Math.Max(SdlCache.LoadList("SELECT MAX(" + lKey + ") FROM " + pSequenceName, pDB, pDBTran, (db, r) => db.SQLGetId(r, 0)).FirstOrDefault(), 0) + 1;
                    if (mLastValues.TryGetValue(lMemoryKey, out int lLast) && lLast >= lNext)
                        lNext = lLast + 1;
                    mLastValues[lMemoryKey] = lNext;
                    return lNext;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not get the next value of " + pSequenceName, ex);
                throw;
            }
        }
    }
}
