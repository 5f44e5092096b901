using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Cash denominations (SdlCashDenominations).
    /// </summary>
    public static partial class SdlCashDenominations
    {
        /// <summary>Every denomination.</summary>
        public static List<SdlCashDenominationsModel> GetAllCashDenominations() => throw new NotImplementedException("TODO");
    }
}
