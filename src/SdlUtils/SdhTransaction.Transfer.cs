using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    public partial class SdhTransaction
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

        /// <summary>Moves lines (pTranIDs, or pTrans when given) to a reservation of a contact or an account; pResType is "Acc" or "Conf".</summary>
        public static void TransferPOSTrans(List<int> pTranIDs, int pContactID, int pAccountID, int pResID, int pUserID, bool pFlag, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans) => throw new NotImplementedException("TODO");

        /// <summary>Moves lines to a debtor account.</summary>
        public static void TransferToAccount(List<int> pTranIDs, int pAccountID, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans) => throw new NotImplementedException("TODO");

        /// <summary>Moves one line to a reservation.</summary>
        public static void TransferToReservation(int pTranID, int pResID, int pUserID, int pSupervisorUserID) => throw new NotImplementedException("TODO");

        /// <summary>
        /// Moves every live line of one tab to another, as TransferPOSTrans does, then closes the
        /// emptied tab as deleted. False when either tab is missing or they are the same tab.
        /// </summary>
        public static bool CombinePOSTables(int pOldPosTabID, int pNewPosTabID, int pUserID)
        {
            SdhPosTabModel lOldTab = SdhPosTab.Load(pOldPosTabID);
            if (lOldTab == null || pOldPosTabID == pNewPosTabID || SdhPosTab.Load(pNewPosTabID) == null)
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
