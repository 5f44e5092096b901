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
        public static IEnumerable<SdlPayoutReasonModel> GetPayoutReasons() => throw new NotImplementedException("TODO");
    }
}
