using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using POSSlipBuilder.Models;
using SdlUtils;
using System.Collections.Generic;
using System.Linq;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Builds the text of payout slips.
    /// </summary>
    public static partial class PayoutSlip
    {
        /// <summary>The slip of the payout lines pTransactionIDs, with their reasons and total, for the terminal's printer.</summary>
        public static SlipData GetPayoutSlip(List<int> pTransactionIDs, int pUserID, SdhTerminalModel pTerminal)
        {
            var lText = new SlipText("PAYOUT", pTerminal, SdlUser.GetUserFirstLastName(pUserID));
            var lIDs = pTransactionIDs ?? new List<int>();
            decimal lTotal = 0;

            if (lIDs.Count > 0)
            {
                var lLines = SdlCache.LoadList("SELECT PayoutReason, Amount FROM SdTransactions WHERE TransactionID IN (" +
                                               string.Join(",", lIDs.Select((I, N) => "@T" + N)) + ") ORDER BY TransactionID",
                                               (db, r) => new KeyValuePair<string, decimal>(db.SQLGetString(r, 0), db.SQLGetDecimal(r, 1)),
                                               lIDs.Select((I, N) => ("@T" + N, (object)I)).ToArray());
                foreach (var lLine in lLines)
                {
                    lText.Amount(lLine.Key, lLine.Value);
                    lTotal += lLine.Value;
                }
            }

            lText.Rule().Amount("Total Paid Out", lTotal);
            return new SlipData { SlipType = SlipTypes.Payout, PrinterName = pTerminal != null ? pTerminal.Printer : "", SlipText = lText.ToString() };
        }
    }
}
