using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SdlUtils
{
    /// <summary>
    /// The payments declared at a cashup (SdCashupPayments, keyed by the cash-up number).
    /// </summary>
    public static partial class CashupPayments
    {
        /// <summary>Stores a cashup's amount per payment type, all or none; false for no cashup or no payments.</summary>
        public static bool SaveCashupPayments(int pCashupID, List<UserCashupPayments> pPayments)
        {
            if (pCashupID <= 0 || pPayments == null || pPayments.Count == 0)
                return false;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    foreach (UserCashupPayments lPayment in pPayments)
                    {
                        lDB.CreateCommand("INSERT INTO SdCashupPayments (CashUpPaymentID, CashUpID, PaymentTypeID, Amount) VALUES " +
                                          "((SELECT ISNULL(MAX(CP.CashUpPaymentID + 1), 1) FROM SdCashupPayments CP), @CashupID, @PaymentTypeID, @Amount)", lDBTran);
                        lDB.AddParameter("@CashupID", DbType.Int32, pCashupID, ParameterDirection.Input);
                        lDB.AddParameter("@PaymentTypeID", DbType.Int32, lPayment.PaymentTypeID, ParameterDirection.Input);
                        lDB.AddParameter("@Amount", DbType.Decimal, lPayment.Amount, ParameterDirection.Input);
                        lDB.ExecuteNonQuery();
                    }
                    lDBTran.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not save the payments of cash up " + pCashupID, ex);
                return false;
            }
        }
    }
}
