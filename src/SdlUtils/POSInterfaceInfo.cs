using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// The venue's interface information.
    /// </summary>
    public static partial class POSInterfaceInfo
    {
        /// <summary>Loads it.</summary>
        public static POSInteraceInfoModel LoadAll() => throw new NotImplementedException("TODO");
    }
}
