using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// User cashups. A user's lines not yet cashed up (no CashUpNumber) on closed tabs or on no
    /// tab (payouts) are outstanding; a cashup gives them the next cash-up number and records the
    /// float and cash on hand in SXCashUps, where SyncUp and the cashup slip read them.
    /// </summary>
    public static partial class Cashup
    {
        private const string cNotCashedUp = "T.CashUpNumber IS NULL AND (T.PosTabID IS NULL OR T.PosTabID IN (SELECT P.PosTabID FROM SdPosTabs P WHERE P.Closed=1))";
        private const string cOutstanding = " WHERE T.UserID=@UserID AND " + cNotCashedUp;

        /// <summary>True when the user has lines not cashed up yet.</summary>
        public static bool AnyOutstandingCashups(int pUserID)
        {
            return Utils.CountRows("SdTransactions T", cOutstanding, null, ("@UserID", pUserID)) > 0;
        }

        /// <summary>
        /// Cashes a user up: numbers the outstanding lines with the next cash-up number, dated now,
        /// and records the user's float, turnover and pTotalCashOnHand under that number. The
        /// result's MessageText holds the new cash-up number when Result is true.
        /// </summary>
        public static ResponseStruct PerformCashup(int pActiveUserID, int pUserID, decimal pTotalCashOnHand)
        {
            var lResponse = new ResponseStruct { Result = false, CaptionText = "Cash Up", MessageText = "There is nothing to cash up" };
            try
            {
                if (!AnyOutstandingCashups(pUserID))
                    return lResponse;
                CashUpTurnoverModel lTurnover = LoadTurnOverAmounts(pUserID);
                SdlUserModel lUser = SdlUser.Load(pUserID);
                int lCashupNumber;
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    lCashupNumber = SdlCache.LoadList("SELECT ISNULL(MAX(CashUpNumber + 1), 1) FROM SdTransactions", lDB, lDBTran, (db, r) => db.SQLGetId(r, 0)).DefaultIfEmpty(1).First();

                    lDB.CreateCommand("UPDATE SdTransactions SET CashUpNumber=@CashUpNumber, DateCashedUp=@Date WHERE TransactionID IN (SELECT T.TransactionID FROM SdTransactions T" + cOutstanding + ")", lDBTran);
                    lDB.AddParameter("@CashUpNumber", DbType.Int32, lCashupNumber, ParameterDirection.Input);
                    lDB.AddParameter("@Date", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();

                    int lLinkID = SdlSequence.GetNextValue("SXCashUps", lDB, lDBTran);
                    lDB.CreateCommand("INSERT INTO SXCashUps (LinkID, CashUpNumber, FloatReceived, Total, UserFloatAmount, ClosedToAccAmount, ClosedToResAmount, UserCashOnHand) " +
                                      "VALUES (@LinkID, @CashUpNumber, @FloatReceived, @Total, @UserFloatAmount, @ClosedToAccAmount, @ClosedToResAmount, @UserCashOnHand)", lDBTran);
                    lDB.AddParameter("@LinkID", DbType.Int32, lLinkID, ParameterDirection.Input);
                    lDB.AddParameter("@CashUpNumber", DbType.Int32, lCashupNumber, ParameterDirection.Input);
                    lDB.AddParameter("@FloatReceived", DbType.Decimal, lUser != null && lUser.FloatControl ? lTurnover.FloatAmount : 0m, ParameterDirection.Input);
                    lDB.AddParameter("@Total", DbType.Decimal, lTurnover.Total, ParameterDirection.Input);
                    lDB.AddParameter("@UserFloatAmount", DbType.Decimal, lTurnover.FloatAmount, ParameterDirection.Input);
                    lDB.AddParameter("@ClosedToAccAmount", DbType.Decimal, lTurnover.ClosedToAccAmount, ParameterDirection.Input);
                    lDB.AddParameter("@ClosedToResAmount", DbType.Decimal, lTurnover.ClosedToResAmount, ParameterDirection.Input);
                    lDB.AddParameter("@UserCashOnHand", DbType.Decimal, pTotalCashOnHand, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                    lDBTran.Commit();
                }
                SdlActivityLog.AddActivity("Cash Up " + lCashupNumber + " of " + SdlUser.GetUserFirstLastName(pUserID), ActivityCategory.POS, -1, pActiveUserID);
                lResponse.Result = true;
                lResponse.MessageText = lCashupNumber.ToString();
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not cash up user " + pUserID, ex);
                lResponse.MessageText = "Could not cash up: " + ex.Message;
            }
            return lResponse;
        }

        /// <summary>The turnover of a user's outstanding lines (live ones only) and the user's float.</summary>
        public static CashUpTurnoverModel LoadTurnOverAmounts(int pUserID)
        {
            SdlUserModel lUser = SdlUser.Load(pUserID);
            var lTurnover = new CashUpTurnoverModel
            {
                UserID = pUserID,
                FloatAmount = lUser == null ? 0 : lUser.FloatAmount,
                Payments = SdlCache.LoadList("SELECT T.PaymentTypeID, -SUM(T.Amount) FROM SdTransactions T" + cOutstanding + " AND T.Cancel_TransactionID IS NULL " +
                    "AND T.PaymentTypeID > 0 GROUP BY T.PaymentTypeID ORDER BY T.PaymentTypeID", (db, r) => new UserCashupPayments
                    {
                        CashupID = -1,
                        PaymentTypeID = db.SQLGetId(r, 0),
                        Amount = db.SQLGetDecimal(r, 1)
                    }, ("@UserID", pUserID))
            };
            lTurnover.Total = lTurnover.Payments.Sum(p => p.Amount);
            lTurnover.ClosedToAccAmount = closedToSum("T.AccountID", pUserID);
            lTurnover.ClosedToResAmount = closedToSum("T.ReservationID", pUserID);
            return lTurnover;
        }

        /// <summary>One line to count a quantity on for each active cash denomination, largest first.</summary>
        public static List<CashOnHandModel> PopulateCashOnHand()
        {
            return SdlCashDenominations.GetAllCashDenominations().Where(d => d.IsActive)
                .Select(d => new CashOnHandModel { CashDenominationID = d.CashDenominationID, Value = d.Value, Quantity = 0 }).ToList();
        }

        /// <summary>The users with lines to cash up, by name.</summary>
        public static List<UsersModel> LoadCashUpUsers()
        {
            return SdlCache.LoadList("SELECT DISTINCT T.UserID FROM SdTransactions T WHERE T.UserID > 0 AND " + cNotCashedUp, (db, r) => db.SQLGetId(r, 0))
                .Select(u => new UsersModel { UserID = u, Name = SdlUser.GetUserFirstLastName(u) }).OrderBy(u => u.Name).ToList();
        }

        /// <summary>The sales (lines without a payment type) of the user's outstanding live lines that have pColumn set.</summary>
        private static decimal closedToSum(string pColumn, int pUserID)
        {
            return SdlCache.LoadList("SELECT SUM(T.Amount) FROM SdTransactions T" + cOutstanding + " AND T.Cancel_TransactionID IS NULL AND T.PaymentTypeID IS NULL AND " +
                pColumn + " IS NOT NULL", (db, r) => db.SQLGetDecimal(r, 0), ("@UserID", pUserID)).FirstOrDefault();
        }
    }
}
