using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Models;
using System;
using System.Data.Common;

namespace SdlUtils
{
    public partial class SdhTransaction
    {
        /// <summary>
        /// INSERT INTO SdTransactions for a synced line; the caller binds @BankDate, @DateCreated,
        /// @DateEffective, @DateChanged, @Amount, @Tax1, @AmountInclLevies, @UnitPrice, @ForexAmount,
        /// @ForexExchangeRate, @CRS_DateCreated, @CostPrice, @CashChangeAmount, @PromotionalValue,
        /// @IsStockProcessed, @ReturnedDate, @RecipeExclusions, @ExportDate and @PosSyncedDate.
        /// pSaveTranID false leaves the TransactionID to the database.
        /// </summary>
        public static string GetTransactionInsertString(SdhTransactionModel pTran, bool pSaveTranID, IDatabase pDB, DbTransaction pDBTran) => throw new NotImplementedException("TODO");

        /// <summary>Recalculates a reservation's balances inside the given transaction.</summary>
        public static void UpdateBalances(int pReservationID, IDatabase pDB, DbTransaction pDBTran) => throw new NotImplementedException("TODO");
    }
}
