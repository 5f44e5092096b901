using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// POS rate rules, the specials (SxPOSRateRules).
    /// </summary>
    public static partial class SdlPOSRateRules
    {
        /// <summary>The rules of a terminal.</summary>
        public static List<SdlPOSRateRulesModel> LoadAll(int pRateRuleID, bool pFlag, bool pInclInactive, string pTerminalNo) => throw new NotImplementedException("TODO");

        /// <summary>True when a rule applies to the tab, terminal and time given.</summary>
        public static bool PosRateRuleValid(SdlPOSRateRulesModel pRule, PosRateRulesStruct pRules) => throw new NotImplementedException("TODO");

        /// <summary>Charges the valid rules to the tab.</summary>
        public static bool ChargePosRateRule(PosRateRulesStruct pRules) => throw new NotImplementedException("TODO");

        /// <summary>Resets the products a rule line charged.</summary>
        public static void ResetChargedRateRuleProducts(int pPosRateRuleTransactionID) => throw new NotImplementedException("TODO");
    }
}
