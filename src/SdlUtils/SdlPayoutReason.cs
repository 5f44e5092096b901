using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Payout reasons (SdlPayoutReasons).
    /// </summary>
    public static partial class SdlPayoutReason
    {
        /// <summary>Every payout reason.</summary>
        public static IEnumerable<SdlPayoutReasonModel> GetPayoutReasons()
        {
            return SdlCache.LoadList("SELECT PayoutID, Reason, IsActive FROM SdlPayoutReasons ORDER BY Reason", (db, r) => new SdlPayoutReasonModel
            {
                PayoutID = db.SQLGetId(r, 0),
                Reason = db.SQLGetString(r, 1),
                IsActive = db.SQLGetBoolean(r, 2)
            });
        }
    }
}
