/*
 * Defines the shapes used to sync data up and to read the replies. SyncUpModel groups activity
 * records with tabs, each tab paired with its transactions. SyncUpResponseModel carries a
 * SyncUpModel with separate success flags for tables and activities, so one part can succeed while
 * the other fails. The cash-up request and reply are matched by CashupNumber, and the reply lists
 * the tab IDs that synced.
 */
using System;
using System.Collections.Generic;
using Infrastructure.Common.Models;

namespace StandalonePOS.Controllers.Sync_Controllers.Sync_Models
{
    public class SyncUpModel
    {
        public List<ActivitySyncUpModel> Activities;
        public List<TablesSyncUpModel> Tables;
    }

    public class TablesSyncUpModel
    {
        public SdhPosTabModel PosTab;
        public List<SdhTransactionModel> TableTransactions;
    }

    public class ActivitySyncUpModel
    {
        public int ActivityID;
        public int UserID;
        public string Description;
        public DateTime ActionDate;
        public string UserName;
        public int Category;
        public int Tag;
        public DateTime PosSyncedDate;
    }


    public class SyncUpResponseModel
    {
        public SyncUpModel SyncData;
        public bool TablesSucceeded;
        public bool ActivitiesSucceeded;
    }

    public class CashupSyncUpModel
    {
        public int CashupNumber;
        public DateTime CashupDate;
        public List<SdhPosTabModel> PosTabs;
        public int UserID;
        public List<Infrastructure.Common.Structs.UserCashupPayments> CashupPayments;
        public List<Infrastructure.Common.Structs.UserCashupFloat> CashupFloats;
    }

    public class SyncUpCashupResponseModel
    {
        public int CashupNumber;
        public List<int> SyncedPosTabIDs;
        public bool CashupSucceeded;
    }
}
