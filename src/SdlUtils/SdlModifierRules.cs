using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Modifier rules (SxModifierRules).
    /// </summary>
    public static partial class SdlModifierRules
    {
        /// <summary>The rules (active only unless pInclInactive).</summary>
        public static List<SdlModifierRulesModel> LoadAll(int pProductID, bool pInclInactive) => throw new NotImplementedException("TODO");
    }
}
