using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// POS terminals and revenue centres as the remote POS host lists them.
    /// </summary>
    public static partial class SdhPosTerminals
    {
        /// <summary>Every POS terminal.</summary>
        public static List<POSTerminalsData> GetPOSTerminalsData() => throw new NotImplementedException("TODO");

        /// <summary>The revenue centres (SdlPOSRevenueCentres).</summary>
        public static List<POSItem> LoadPOSRevenues() => throw new NotImplementedException("TODO");
    }
}
