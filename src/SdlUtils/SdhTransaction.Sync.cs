using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    public static partial class SdhTransaction
    {
        /// <summary>Columns the callers of GetTransactionInsertString bind besides the dates and amounts.</summary>
        private static readonly string[] mSyncParameterColumns = { "IsStockProcessed", "RecipeExclusions" };

        /// <summary>
        /// INSERT INTO SdTransactions for a synced line; the caller binds @BankDate, @DateCreated,
        /// @DateEffective, @DateChanged, @Amount, @Tax1, @AmountInclLevies, @UnitPrice, @ForexAmount,
        /// @ForexExchangeRate, @CRS_DateCreated, @CostPrice, @CashChangeAmount, @PromotionalValue,
        /// @IsStockProcessed, @ReturnedDate, @RecipeExclusions, @ExportDate and @PosSyncedDate.
        /// pSaveTranID false leaves the TransactionID to the database. The other columns are written
        /// as literals: ids of 0 or less as NULL, texts quoted. A synced line is neither prepaid nor
        /// transferred.
        /// The callers bind only that fixed parameter list, so the other values are inlined through the SQL literal helpers.
        /// </summary>
        public static string GetTransactionInsertString(SdhTransactionModel pTran, bool pSaveTranID, IDatabase pDB, DbTransaction pDBTran)
        {
            List<ColumnValue> lColumns = columnValues(pTran);
            if (pSaveTranID)
            {
                lColumns.Insert(0, idColumn("TransactionID", pTran.TransactionID));
            }
            lColumns.Add(column("IsPrePaid", DbType.Boolean, false));
            lColumns.Add(column("IsTransferred", DbType.Boolean, false));
            return "INSERT INTO SdTransactions (" + string.Join(", ", lColumns.Select(c => c.Column)) + ") VALUES (" + string.Join(", ", lColumns.Select(syncValue)) + ")";
        }

        /// <summary>
        /// A column's value in the INSERT of a synced line: the parameter the callers bind for the
        /// dates, the amounts, IsStockProcessed and RecipeExclusions, else the value as a literal.
        /// </summary>
        private static string syncValue(ColumnValue pColumn)
        {
            if (pColumn.Type == DbType.DateTime || pColumn.Type == DbType.Currency || pColumn.Type == DbType.Decimal || mSyncParameterColumns.Contains(pColumn.Column))
            {
                return "@" + pColumn.Column;
            }
            return Tables.SQLValue("SdTransactions", pColumn.Column, pColumn.Value);
        }

        /// <summary>
        /// Recalculates a reservation's balance (SdReservations.Balance), the sum of its lines that
        /// are not cancelled, inside the given transaction.
        /// </summary>
        public static void UpdateBalances(int pReservationID, IDatabase pDB, DbTransaction pDBTran)
        {
            try
            {
                pDB.CreateCommand("UPDATE SdReservations SET Balance=(SELECT ISNULL(SUM(T.Amount), 0) FROM SdTransactions T " +
                                  "WHERE T.ReservationID=@ReservationID AND T.Cancel_TransactionID IS NULL) WHERE ReservationID=@ReservationID", pDBTran);
                pDB.AddParameter("@ReservationID", DbType.Int32, pReservationID, ParameterDirection.Input);
                pDB.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update the balance of reservation " + pReservationID, ex);
                throw;
            }
        }
    }
}
