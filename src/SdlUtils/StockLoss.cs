using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Stock losses.
    /// </summary>
    public static partial class StockLoss
    {
        /// <summary>Records a stock loss.</summary>
        public static void Save(StockLossModel pLoss) => throw new NotImplementedException("TODO");
    }
}
