using Infrastructure.Common.Models;
using POSSlipBuilder.Models;
using System;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Builds the text of cashup slips.
    /// </summary>
    public static partial class CashupSlip
    {
        /// <summary>The slip of one cashup, for the terminal's printer.</summary>
        public static SlipData GetCashUpSlip(int pCashupID, int pUserID, SdhTerminalModel pTerminal, bool pIsStandalone) => throw new NotImplementedException("TODO");

        /// <summary>The cashup management summary slip.</summary>
        public static SlipData GetCashupManagementSummrySlip(CashupSummaryModel pSummary) => throw new NotImplementedException("TODO");
    }
}
