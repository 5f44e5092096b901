using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Pre-defined table names ([Pre-Defined Tables]).
    /// </summary>
    public static partial class PredefinedTable
    {
        /// <summary>Every pre-defined table.</summary>
        public static List<PredefinedTableModel> LoadAll() => throw new NotImplementedException("TODO");
    }
}
