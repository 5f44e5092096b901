using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Reads POS terminals (SdPosTerminals with SxCategoryStorageArea).
    /// </summary>
    public static partial class SdhTerminal
    {
        /// <summary>A terminal with its category printers.</summary>
        public static SdhTerminalModel Load(int pPosTerminalID) => throw new NotImplementedException("TODO");

        /// <summary>Every terminal.</summary>
        public static List<SdhTerminalModel> LoadAll() => throw new NotImplementedException("TODO");
    }
}
