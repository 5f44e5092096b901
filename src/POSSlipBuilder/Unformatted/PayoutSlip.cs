using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using POSSlipBuilder.Models;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Data;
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
                try
                {
                    using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDB.CreateCommand("SELECT PayoutReason, Amount FROM SdTransactions WHERE TransactionID IN (" +
                                          string.Join(",", ids.Select((I, N) => "@T" + N)) + ") ORDER BY TransactionID");
                        for (int i = 0; i < ids.Count; i++)
                            lDB.AddParameter("@T" + i, DbType.Int32, ids[i], ParameterDirection.Input);

                        using (var lReader = lDB.ExecuteReader())
                        {
                            while (lReader.Read())
                            {
                                decimal amount = lDB.SQLGetDecimal(lReader, 1);
                                text.Amount(lDB.SQLGetString(lReader, 0), amount);
                                total += amount;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not read the payout lines", ex);
                    throw;
                }
            }

            text.Rule().Amount("Total Paid Out", total);
            return new SlipData { SlipType = SlipTypes.Payout, PrinterName = pTerminal != null ? pTerminal.Printer : "", SlipText = text.ToString() };
        }
    }
}
