using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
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
    public static partial class SdhTransaction
    {
        /// <summary>
        /// Moves live lines to another tab: each is cancelled on its tab (by the supervisor, when
        /// given) and copied, live, to the new tab, where its live modifiers follow it. Lines not
        /// live, or already on the new tab, are left alone, so passing an ID again does nothing.
        /// </summary>
        public static void TransferPOSTrans(List<int> pTranIDs, int pNewPosTabID, int pUserID, int pSupervisorUserID)
        {
            foreach (int lTranID in pTranIDs)
            {
                try
                {
                    using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                    {
                        DbTransaction lDBTran = lDB.BeginTransaction();
                        SdhTransactionModel lTran = Load(lTranID, lDB, lDBTran);
                        if (lTran == null || lTran.PosTabID == pNewPosTabID)
                        {
                            continue;
                        }
                        SdhTransactionModel lCopy = lTran.Clone();
                        if (cancel(lDB, lDBTran, lTran, "Transferred", pSupervisorUserID > 0 ? pSupervisorUserID : pUserID) <= 0)
                        {
                            continue;
                        }
                        lCopy.PosTabID = pNewPosTabID;
                        insert(lDB, lDBTran, lCopy);
                        lDB.CreateCommand("UPDATE SdTransactions SET Modifier_TransactionID=@NewID WHERE Modifier_TransactionID=@ID AND Cancel_TransactionID IS NULL", lDBTran);
                        lDB.AddParameter("@NewID", DbType.Int32, lCopy.TransactionID, ParameterDirection.Input);
                        lDB.AddParameter("@ID", DbType.Int32, lTranID, ParameterDirection.Input);
                        lDB.ExecuteNonQuery();
                        lDBTran.Commit();
                    }
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not transfer transaction " + lTranID + " to tab " + pNewPosTabID, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Moves lines (pTranIDs, and pTrans when given) to reservation pResID, billed to the contact
        /// or the account given; pResType ("Acc" or "Conf") becomes their terminal.
        /// </summary>
        public static void TransferPOSTrans(List<int> pTranIDs, int pContactID, int pAccountID, int pResID, int pUserID, bool pFlag, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans)
        {
            transfer(pTranIDs, pTrans, pContactID, pAccountID, pResID, pResType);
        }

        /// <summary>Moves lines (pTranIDs, and pTrans when given) to a debtor account, off any reservation.</summary>
        public static void TransferToAccount(List<int> pTranIDs, int pAccountID, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans)
        {
            transfer(pTranIDs, pTrans, -1, pAccountID, -1, pResType);
        }

        /// <summary>
        /// Moves one line to a reservation, billed to the reservation's contact, on the "Conf"
        /// terminal for a conference and "Acc" otherwise.
        /// </summary>
        public static void TransferToReservation(int pTranID, int pResID, int pUserID, int pSupervisorUserID)
        {
            int lContactID = SdlCache.LoadList("SELECT ContactID FROM SdReservations WHERE ReservationID=@ReservationID", (db, r) => db.SQLGetId(r, 0), ("@ReservationID", pResID)).DefaultIfEmpty(-1).First();
            transfer(new List<int> { pTranID }, null, lContactID, -1, pResID, SdhReservation.IsConferenceReservation(pResID) ? "Conf" : "Acc");
        }

        /// <summary>
        /// Charges the lines to the reservation, contact and account given (IDs of 0 or less clear
        /// them) as account sales on terminal pResType; a "Conf" line also gets the reservation as
        /// its conference. The reservation's balance is worked out again in the same transaction.
        /// </summary>
        private static void transfer(List<int> pTranIDs, List<SdhTransactionModel> pTrans, int pContactID, int pAccountID, int pResID, string pResType)
        {
            List<int> lIDs = (pTranIDs ?? new List<int>()).Concat((pTrans ?? new List<SdhTransactionModel>()).Select(t => t.TransactionID)).Distinct().ToList();
            if (lIDs.Count == 0)
            {
                return;
            }
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    DbTransaction lDBTran = lDB.BeginTransaction();
                    lDB.CreateCommand("UPDATE SdTransactions SET ReservationID=@ReservationID, Conf_ReservationID=@ConfResID, ContactID=@ContactID, AccountID=@AccountID, " +
                                      "IsCashSale=" + DatabaseHandler.SQLBoolean(false) + ", TerminalID=@TerminalID, DateChanged=@DateChanged WHERE TransactionID IN (" +
                                      string.Join(",", lIDs.Select((t, i) => "@T" + i)) + ")", lDBTran);
                    lDB.AddParameter("@ReservationID", DbType.Int32, Utils.SQLSetIdPar(pResID), ParameterDirection.Input);
                    lDB.AddParameter("@ConfResID", DbType.Int32, pResType == "Conf" ? Utils.SQLSetIdPar(pResID) : null, ParameterDirection.Input);
                    lDB.AddParameter("@ContactID", DbType.Int32, Utils.SQLSetIdPar(pContactID), ParameterDirection.Input);
                    lDB.AddParameter("@AccountID", DbType.Int32, Utils.SQLSetIdPar(pAccountID), ParameterDirection.Input);
                    lDB.AddParameter("@TerminalID", DbType.String, pResType, ParameterDirection.Input);
                    lDB.AddParameter("@DateChanged", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    for (int i = 0; i < lIDs.Count; i++)
                    {
                        lDB.AddParameter("@T" + i, DbType.Int32, lIDs[i], ParameterDirection.Input);
                    }
                    lDB.ExecuteNonQuery();
                    if (pResID > 0)
                    {
                        UpdateBalances(pResID, lDB, lDBTran);
                    }
                    lDBTran.Commit();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not transfer transactions " + string.Join(",", lIDs) + " to reservation " + pResID + ", account " + pAccountID, ex);
                throw;
            }
        }

        /// <summary>
        /// Moves every live line of one tab to another, as TransferPOSTrans does, then closes the
        /// emptied tab as deleted. False when either tab is missing or they are the same tab.
        /// </summary>
        public static bool CombinePOSTables(int pOldPosTabID, int pNewPosTabID, int pUserID)
        {
            SdhPosTabModel lOldTab = SdhPosTab.Load(pOldPosTabID);
            if (lOldTab.PosTabID <= 0 || pOldPosTabID == pNewPosTabID || SdhPosTab.Load(pNewPosTabID).PosTabID <= 0)
            {
                return false;
            }
            TransferPOSTrans(LoadPosTableTransactions(pOldPosTabID).Select(t => t.TransactionID).ToList(), pNewPosTabID, pUserID, -1);
            lOldTab.Closed = lOldTab.IsDeleted = true;
            lOldTab.Closed_Date = Methods.GetCurrentDate();
            lOldTab.Closed_UserID = pUserID;
            lOldTab.HeldByUserID = -1;
            return SdhPosTab.Save(lOldTab).Saved;
        }
    }
}
