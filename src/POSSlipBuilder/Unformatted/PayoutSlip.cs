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
            var text = new SlipText("PAYOUT", pTerminal, SdlUser.GetUserFirstLastName(pUserID));
            var ids = pTransactionIDs ?? new List<int>();
            decimal total = 0;

            if (ids.Count > 0)
            {
                var lines = SdlCache.LoadList("SELECT PayoutReason, Amount FROM SdTransactions WHERE TransactionID IN (" +
                                              string.Join(",", ids.Select((I, N) => "@T" + N)) + ") ORDER BY TransactionID",
                                              (db, r) => (Reason: db.SQLGetString(r, 0), Amount: db.SQLGetDecimal(r, 1)),
                                              ids.Select((I, N) => ("@T" + N, (object)I)).ToArray());
                foreach (var line in lines)
                {
                    text.Amount(line.Reason, line.Amount);
                    total += line.Amount;
                }
            }

            text.Rule().Amount("Total Paid Out", total);
            return new SlipData { SlipType = SlipTypes.Payout, PrinterName = pTerminal != null ? pTerminal.Printer : "", SlipText = text.ToString() };
        }
    }
}
