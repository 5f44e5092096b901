/*
 * Moves point-of-sale data from a standalone local database up to a hosted web API, and holds the
 * receiving code that applies it on the hosted side. SyncUpLocal collects closed, unsynced bills
 * (SdPosTabs rows) with their unsynced transactions and activities, posts them as JSON, and stamps
 * PosSyncedDate locally from the dates the server echoes back. A second local path posts cashups,
 * and for each cashup the server accepts it deletes the local cashup payments, floats, bills and
 * transactions inside one database transaction. SyncUpHosted inserts each received bill with its
 * transactions and activities under new IDs in one transaction per bill, and renumbers received
 * cashups. Throughout, a row counts as unsynced when PosSyncedDate is NULL or falls on the same
 * date as SqlDateTime.MinValue. The local entry points store the API base URL in a static field
 * that the post methods read, so each entry point sets it before it posts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using Infrastructure.Common.Models;
using SdlUtils;
using StandalonePOS.Controllers.Sync_Controllers.Sync_Models;
using Infrastructure.Common.Utilities;
using System.Data.Common;
using StandalonePOS.Controllers.EPayment;
using Newtonsoft.Json;
using Infrastructure.Common.Helpers;
using System.Net.Http.Headers;
using Infrastructure.Common.Structs;
using Infrastructure.Common;
using Logging;
using SBase;
using Infrastructure.Common.Enums;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace StandalonePOS.Controllers.SyncControllers
{

    /// <summary>
    /// Outer container for the local and hosted sync classes; both nested classes call its private
    /// writeLog helper.
    /// </summary>
    public class SyncUp
    {
        /// <summary>
        /// Every log entry is written against the venue ID of SdlCache.ActiveVenue, so that cache
        /// must be loaded before any sync method runs, even one that only fails.
        /// </summary>
        private static void writeLog(string pMessage, LordaliaLogType pLogType, Exception pException = null)
        {
            CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, pLogType, pMessage, pException, false);
        }

        public class SyncUpLocal
        {
            /// <summary>
            /// Shared by every static call in this class: the post methods build their request URLs
            /// from it, so it always holds the URL passed to the most recent entry-point call.
            /// </summary>
            private static string mLordaliaAPI { get; set; }

            /// <summary>
            /// Posts all pending bills together with all pending activities, both tagged and
            /// untagged. It returns true only when the server reports that the activities
            /// succeeded. A success for the bills alone still returns false, although the local
            /// bill rows have already been stamped by then.
            /// </summary>
            public static async Task<bool> SyncTimerData(string pLordaliaAPI)
            {
                //Get data, check if any and post to Web Api
                if (string.IsNullOrEmpty(pLordaliaAPI))
                {
                    // An empty URL, or no internet connection on the next line, returns false
                    // before any database read.
                    return false;
                }
                if (!Methods.IsConnectedToInternet()) return false;

                // The URL must be stored before postSyncUpDataAsync runs, because that method
                // reads the field and not a parameter.
                mLordaliaAPI = pLordaliaAPI;

                try
                {
                    StandalonePOS.Controllers.Sync_Controllers.Sync_Models.SyncUpModel syncData = new StandalonePOS.Controllers.Sync_Controllers.Sync_Models.SyncUpModel();

                    //Pack up the sync data
                    packTableDataToSync(ref syncData);
                    // The order matters here. packTableDataToSync replaces pData.Activities with
                    // the bill-tagged activities, so the untagged ones (pLinked false) have to be
                    // appended after it runs. Appended before it, they would be overwritten and
                    // never sent.
                    syncData.Activities.AddRange(getActivitiesToSync(false));

                    // When neither bills nor activities are pending, nothing is posted and the
                    // timer path returns false. SyncTableData returns true for the same case.
                    if (syncData == null || ((syncData.Tables == null || (syncData.Tables != null && syncData.Tables.Count <= 0)) && (syncData.Activities == null || (syncData.Activities != null && syncData.Activities.Count <= 0)))) return false;

                    var responseData = await postSyncUpDataAsync(syncData);
                    // Only the activities flag decides the result; TablesSucceeded is ignored on
                    // this path.
                    if (responseData.ActivitiesSucceeded) return true;
                }
                catch (Exception ex)
                {
                    // Errors from packing or posting are logged, and the method falls through to
                    // return false.
                    writeLog("Error Syncing up data: ", LordaliaLogType.Error, ex);
                } return false;
            }

            /// <summary>
            /// With pPosTabID at -1, every closed unsynced bill is packed; with a positive ID, only
            /// that bill is packed. Untagged activities are never sent from here. The result is
            /// true when either flag comes back true, and also when there is nothing to send.
            /// </summary>
            public static async Task<bool> SyncTableData(string pLordaliaAPI, int pPosTabID = -1)
            {
                //Get correct table data and send the synced data to the Web Api to be saved
                if (string.IsNullOrEmpty(pLordaliaAPI))
                {
                    // Task.FromResult wrapped in await only yields the plain bool; it behaves like
                    // returning false directly.
                    return await Task.FromResult(false);
                }
                if (!Methods.IsConnectedToInternet()) return await Task.FromResult(false);

                mLordaliaAPI = pLordaliaAPI;

                try
                {
                    StandalonePOS.Controllers.Sync_Controllers.Sync_Models.SyncUpModel syncData = new StandalonePOS.Controllers.Sync_Controllers.Sync_Models.SyncUpModel();

                    packTableDataToSync(ref syncData, pPosTabID);

                    // When there is nothing pending, for example because the requested bill is
                    // open or already synced, the method returns true without posting.
                    if (syncData == null || ((syncData.Tables == null || (syncData.Tables != null && syncData.Tables.Count <= 0)) && (syncData.Activities == null || (syncData.Activities != null && syncData.Activities.Count <= 0)))) return await Task.FromResult(true);

                    var responseData = await postSyncUpDataAsync(syncData);
                    if (responseData.TablesSucceeded || responseData.ActivitiesSucceeded) return await Task.FromResult(true);
                }
                catch (Exception ex)
                {
                    writeLog("Error Syncing Table data: ", LordaliaLogType.Error, ex);
                }

                // Reached after a logged exception, or when the server reports that both bills and
                // activities failed.
                return await Task.FromResult(false);
            }

            /// <summary>
            /// Fire-and-forget cashup sync: it returns nothing, and its errors are only logged, so
            /// callers cannot tell whether any cashup was accepted.
            /// </summary>
            public static async Task SyncCashupsTimerData(string pLordaliaAPI)
            {
                //Get all unsynced cashups and post them to the Web Api
                if (string.IsNullOrEmpty(pLordaliaAPI))
                {
                    return;
                }
                if (!Methods.IsConnectedToInternet()) return;

                mLordaliaAPI = pLordaliaAPI;

                try
                {
                    List<CashupSyncUpModel> cashupsToSync = new List<CashupSyncUpModel>();
                    // This replaces the empty list created on the line above. getCashupSyncData
                    // returns an empty list on error, so the Count check below also covers
                    // failures.
                    cashupsToSync = getCashupSyncData();
                    if (cashupsToSync.Count <= 0) return;

                    await postSyncUpCashupDataAsync(cashupsToSync);
                }
                catch (Exception ex)
                {
                    writeLog("Error Syncing cashups: ", LordaliaLogType.Error, ex);
                }
            }

            #region sync-up collect methods

            /// <summary>
            /// With pLinked true, selects unsynced activities whose Tag equals pPosTabID, and needs
            /// pPosTabID &gt; 0, otherwise it returns an empty list. With pLinked false, it selects
            /// unsynced activities with a NULL Tag. In the returned models, a NULL Tag becomes -1
            /// and a NULL PosSyncedDate becomes SqlDateTime.MinValue.
            /// </summary>
            private static List<ActivitySyncUpModel> getActivitiesToSync(bool pLinked, int pPosTabID = -1)
            {
                List<ActivitySyncUpModel> activitiesToSync = new List<ActivitySyncUpModel>();
                try
                {
                    string sql = "";
                    if (pLinked)
                    {
                        if (pPosTabID > 0)
                        {
                            // The date filter treats a PosSyncedDate that was set to the MinValue
                            // date the same as NULL, so such rows are picked up again.
                            sql = "SELECT A.ActivityID, A.UserID, A.Description, A.ActionDate, A.Category, A.Tag, A.PosSyncedDate FROM SdActivities A " +
                                  "WHERE (A.PosSyncedDate IS NULL OR CAST(A.PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.ToString() + "' AS date))" +
                                  " AND A.Tag IS NOT NULL AND A.Tag =" + pPosTabID.ToString();
                        }
                        else return activitiesToSync;
                    }
                    else
                    {
                        sql = "SELECT A.ActivityID, A.UserID, A.Description, A.ActionDate, A.Category, A.Tag, A.PosSyncedDate FROM SdActivities A " +
                              "WHERE (A.PosSyncedDate IS NULL OR CAST(A.PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.ToString() + "' AS date))" +
                              " AND A.Tag IS NULL";
                    }
                    // Both branches set sql, so this guard only matters if a branch is added that
                    // leaves it empty.
                    if (string.IsNullOrEmpty(sql)) return activitiesToSync;

                    using (var DB = DatabaseHandler.GetDatabaseHandler())
                    {
                        DB.CreateCommand(sql);
                        using (var rdr = DB.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // Rows with a NULL ActivityID are skipped rather than sent.
                                if (!rdr.IsDBNull(0))
                                {
                                    ActivitySyncUpModel activity = new ActivitySyncUpModel();
                                    activity.ActivityID = rdr.GetInt32(0);
                                    // UserID, Description, ActionDate and Category are read
                                    // without NULL checks, so a NULL in any of them throws. The
                                    // catch below logs it and returns the activities read before
                                    // that row.
                                    activity.UserID = rdr.GetInt32(1);
                                    activity.Description = rdr.GetString(2);
                                    activity.ActionDate = rdr.GetDateTime(3);
                                    activity.Category = rdr.GetInt32(4);
                                    // -1 stands for "not tagged to a bill". The hosted side writes
                                    // activities with Tag <= 0 as standalone ones.
                                    activity.Tag = rdr.IsDBNull(5) ? -1 : rdr.GetInt32(5);
                                    activity.PosSyncedDate = (rdr.IsDBNull(6) ? SqlDateTime.MinValue.Value : rdr.GetDateTime(6));

                                    activitiesToSync.Add(activity);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error loading activities to sync: ", LordaliaLogType.Error, ex);
                }
                // On error this still returns the activities collected before the failure, not an
                // empty list.
                return activitiesToSync;
            }

            /// <summary>
            /// Fills pData.Tables with each closed, unsynced bill and its unsynced transactions. It
            /// then replaces pData.Activities with the activities tagged to pPosTabID, or with -1 to
            /// each packed bill. A bill that fails to load is logged and left out, and the remaining
            /// bills are still packed.
            /// </summary>
            private static void packTableDataToSync(ref StandalonePOS.Controllers.Sync_Controllers.Sync_Models.SyncUpModel pData, int pPosTabID = -1)
            {
                // pData.Tables is reset on every call, so bills are never duplicated if the same
                // model is packed twice.
                try
                {
                    pData.Tables = new List<TablesSyncUpModel>();

                    // Only closed bills are selected, so open bills stay local until they close.
                    // The date test matches NULL and the MinValue date, just as the other unsynced
                    // filters do.
                    string sql = "SELECT PosTabID FROM SdPosTabs WHERE (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                                 " AND Closed=" + DatabaseHandler.SQLBoolean(true);
                    // A positive pPosTabID narrows the query to that single bill; if that bill is
                    // open or already synced, no rows come back.
                    if (pPosTabID > 0) sql += " AND PosTabID=" + pPosTabID.ToString();
                    

                    using (var DB = DatabaseHandler.GetDatabaseHandler())
                    {
                        DB.CreateCommand(sql);
                        using (var rdr = DB.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                if (!rdr.IsDBNull(0))
                                {
                                    int posTabID = rdr.GetInt32(0);
                                    // A bill ID of zero or less is ignored without a log entry.
                                    if (posTabID > 0)
                                    {
                                        // Each bill is loaded again through SdhPosTab.Load, so the
                                        // whole model is posted, not only the ID read here.
                                        SdhPosTabModel posTab = SdhPosTab.Load(posTabID);
                                        if (posTab != null && posTab.PosTabID > 0)
                                        {
                                            TablesSyncUpModel data = new TablesSyncUpModel();
                                            data.PosTab = posTab;
                                            // Only the bill's unsynced transactions are attached;
                                            // transactions already stamped are not sent again.
                                            data.TableTransactions = getTableTransactionsToSync(posTabID);

                                            pData.Tables.Add(data);
                                        }
                                        else
                                        {
                                            writeLog("Error loading Pos tab ID: " + posTabID, LordaliaLogType.Error);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only activities tagged with pPosTabID are included. When pPosTabID is -1
                    // those tagged with each packed bill are, and the timer path adds the
                    // untagged ones afterwards.
                    pData.Activities = pPosTabID > 0 ? getActivitiesToSync(true, pPosTabID) : pData.Tables.SelectMany(T => getActivitiesToSync(true, T.PosTab.PosTabID)).ToList();
                }
                catch (Exception ex)
                {
                    // An exception ends packing early. Bills already added stay in pData.Tables,
                    // and pData.Activities keeps whatever it held before the call.
                    writeLog("Error loading Pos Tabs to sync: ", LordaliaLogType.Error, ex);
                }
            }

            /// <summary>
            /// Returns the bill's unsynced transactions in ascending TransactionID order. A
            /// non-positive ID, a load error or a null result gives an empty list, never null.
            /// </summary>
            private static List<SdhTransactionModel> getTableTransactionsToSync(int pPosTabID)
            {
                List<SdhTransactionModel> transactions = new List<SdhTransactionModel>();

                if (pPosTabID <= 0) return transactions;

                try
                {
                    // The WHERE clause uses the same unsynced-date test as the bill and activity
                    // queries, so transactions are picked by the same rule as their bill.
                    transactions = SdhTransaction.LoadTransactions(" WHERE PosTabID=" + pPosTabID.ToString() + " AND (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.ToString() + "' AS date))", null);
                }
                catch (Exception ex)
                {
                    writeLog("Error loading Pos tab transactions to sync: ", LordaliaLogType.Error, ex);
                    return new List<SdhTransactionModel>();
                }

                if (transactions == null) return new List<SdhTransactionModel>();
                // Sorting by TransactionID means the hosted side inserts the copies in their
                // original local order, because saveOnlineTableTransactions walks the list front
                // to back.
                return transactions.OrderBy(T => T.TransactionID).ToList();
            }


            #endregion

            /// <summary>
            /// Builds one CashupSyncUpModel for each distinct cashup number found on bill
            /// transactions. Each model carries the cashup's bills, its SdCashupPayments rows and
            /// its SXCashUps float rows. Any exception throws away everything collected and returns
            /// an empty list, so a single bad cashup blocks all of them for that run.
            /// </summary>
            private static List<CashupSyncUpModel> getCashupSyncData()
            {
                List<CashupSyncUpModel> cashupsData = new List<CashupSyncUpModel>();
                try
                {
                    List<int> cashupIDs = new List<int>();
                    // Only transactions that have both a cashup number and a bill count. Sorting
                    // ascending makes the oldest cashup number first in the posted list.
                    string getCashups = "SELECT T.CashUpNumber FROM SdTransactions T " +
                                        "WHERE T.CashUpNumber IS NOT NULL AND T.PosTabID IS NOT NULL " +
                                        "GROUP BY T.CashUpNumber " +
                                        "ORDER BY T.CashUpNumber ASC;";

                    using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                    {
                        db.CreateCommand(getCashups);
                        using (var rdr = db.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                cashupIDs.Add(db.SQLGetId(rdr, 0));
                            }
                        }
                    }

                    // No cashed-up transactions means no cashups are sent.
                    if (cashupIDs.Count <= 0) return cashupsData;

                    foreach (int cashupID in cashupIDs)
                    {
                        // Grouping on PosTabID alone gives one row per bill, even when its
                        // transactions differ in date or user.
                        string sqlPosTabIDs = "SELECT T.PosTabID, MAX(T.DateCashedUp), MAX(T.UserID) " +
                                              "FROM SdTransactions T WITH (NOLOCK) " +
                                              "WHERE T.CashUpNumber IS NOT NULL AND T.PosTabID IS NOT NULL AND T.CashUpNumber = " + cashupID.ToString() + " " +
                                              "GROUP BY T.PosTabID";

                        // Each cashup is read with three separate connections: one for bills, one
                        // for payments and one for floats.
                        CashupSyncUpModel cashupData = new CashupSyncUpModel();
                        cashupData.PosTabs = new List<SdhPosTabModel>();

                        cashupData.CashupNumber = cashupID;
                        using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                        {
                            db.CreateCommand(sqlPosTabIDs);
                            using (var rd = db.ExecuteReader())
                            {
                                while (rd.Read())
                                {
                                    // A bill that fails to load is left out of PosTabs. The server
                                    // then neither renumbers its transactions nor reports it back,
                                    // so the local delete step does not remove it.
                                    SdhPosTabModel posTab = SdhPosTab.Load(db.SQLGetId(rd, 0));
                                    if (posTab != null && posTab.PosTabID > 0)
                                    {
                                        //Save all posTabs belonging to this cashup
                                        cashupData.PosTabs.Add(posTab);

                                        //Save the cashup date and UserID
                                        cashupData.CashupDate = db.SQLGetDateTime(rd, 1);
                                        // CashupDate and UserID are overwritten for every bill row
                                        // read, so the values kept come from whichever row the
                                        // reader returns last. For example, if bill 7 (10:00, user
                                        // 3) is read before bill 9 (11:00, user 5), the cashup
                                        // goes up with 11:00 and user 5.
                                        cashupData.UserID = db.SQLGetId(rd, 2);
                                    }
                                }
                            }
                        }

                        cashupData.CashupPayments = new List<UserCashupPayments>();
                        // Payments are matched on CashUpID, and the hosted side later filters them
                        // on the same number.
                        string sqlCashupPayments = "SELECT CashUpID,PaymentTypeID,Amount FROM SdCashupPayments WHERE CashUpID = " + cashupID.ToString() + "";
                        using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                        {
                            db.CreateCommand(sqlCashupPayments);
                            using (var rd = db.ExecuteReader())
                            {
                                while (rd.Read())
                                {
                                    UserCashupPayments cashupPayment = new UserCashupPayments();
                                    cashupPayment.CashupID = rd.GetInt32(0);
                                    cashupPayment.PaymentTypeID = rd.GetInt32(1);
                                    cashupPayment.Amount = rd.GetDecimal(2);

                                    cashupData.CashupPayments.Add(cashupPayment);
                                }
                            }
                        }

                        cashupData.CashupFloats = new List<UserCashupFloat>();
                        // Floats are matched on CashUpNumber in SXCashUps.
                        string sqlCashUpFloats = "SELECT CashUpNumber,FloatReceived,Total,UserFloatAmount,ClosedToAccAmount,ClosedToResAmount,UserCashOnHand FROM SXCashUps WHERE CashUpNumber = " + cashupID.ToString() + "";
                        using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                        {
                            db.CreateCommand(sqlCashUpFloats);
                            using (var rd = db.ExecuteReader())
                            {
                                while (rd.Read())
                                {
                                    UserCashupFloat cashUpFloat = new UserCashupFloat();
                                    cashUpFloat.CashUpNumber = rd.GetInt32(0);
                                    cashUpFloat.FloatReceived = rd.GetDecimal(1);
                                    cashUpFloat.Total = rd.GetDecimal(2);
                                    cashUpFloat.UserFloatAmount = rd.GetDecimal(3);
                                    cashUpFloat.ClosedToAccAmount = rd.GetDecimal(4);
                                    cashUpFloat.ClosedToResAmount = rd.GetDecimal(5);
                                    cashUpFloat.UserCashOnHand = rd.GetDecimal(6);

                                    cashupData.CashupFloats.Add(cashUpFloat);
                                }
                            }
                        }
                        // A cashup is added even when none of its bills loaded; its PosTabs list
                        // is then empty.
                        cashupsData.Add(cashupData);
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error getting cashup data to sync: ", LordaliaLogType.Error, ex);
                    return new List<CashupSyncUpModel>();
                }

                return cashupsData;
            }

            /// <summary>
            /// Posts all cashups in one request. For each cashup the server marks as succeeded, it
            /// deletes that cashup's local data in its own transaction. Cashups reported as failed,
            /// or missing from the response, are left untouched and are collected again on the next
            /// run.
            /// </summary>
            private static async Task postSyncUpCashupDataAsync(List<CashupSyncUpModel> pSyncData)
            {
                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        // Headers are set on a client created just for this request. The session
                        // token is the fixed prefix followed by the venue ID.
                        httpClient.DefaultRequestHeaders.Add("x-VenueID", SdlCache.ActiveVenue.VenueID.ToString());
                        httpClient.DefaultRequestHeaders.Add("x-api-key", "YOUR_API_KEY");
                        httpClient.DefaultRequestHeaders.Add("x-session-token", "ServerToken" + SdlCache.ActiveVenue.VenueID.ToString());
                        httpClient.DefaultRequestHeaders.Add("x-IsServer", "1");
                        var content = new StringContent(JsonConvert.SerializeObject(pSyncData), Encoding.UTF8, "application/json");

                        using (var response = await httpClient.PostAsync(mLordaliaAPI + "/POSApp/PostSyncUpCashupData?pVenueID=" + SdlCache.ActiveVenue.VenueID.ToString(), content))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                var responseData = JsonConvert.DeserializeObject<List<SyncUpCashupResponseModel>>(await response.Content.ReadAsStringAsync());
                                // An empty or missing response body deletes nothing.
                                if (responseData == null || responseData.Count <= 0) return;

                                foreach (SyncUpCashupResponseModel responseDataItem in responseData)
                                {
                                    if (responseDataItem.CashupSucceeded)
                                    {
                                        using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                                        {
                                            // The deletes for one cashup share this transaction,
                                            // so payments, floats, bills and transactions are
                                            // removed together or not at all.
                                            DbTransaction dbTran = null;

                                            dbTran = db.BeginTransaction();
                                            // Payments go first, then floats, then each synced
                                            // bill. A failure at any step rolls back the cashup
                                            // and moves on to the next response item.
                                            bool check = deleteCashupPayments(ref dbTran, responseDataItem.CashupNumber, db);

                                            if (!check)
                                            {
                                                dbTran.Rollback();
                                                continue;
                                            }

                                            check = deleteCashupFloats(ref dbTran, responseDataItem.CashupNumber, db);

                                            if (!check)
                                            {
                                                dbTran.Rollback();
                                                continue;
                                            }

                                            // The loop stops at the first bill that fails to
                                            // delete. For example, if bill 12 has already been
                                            // removed locally, its delete affects 0 rows, check
                                            // becomes false, and the whole cashup rolls back,
                                            // including the payments and floats of that cashup.
                                            foreach (int posTabID in responseDataItem.SyncedPosTabIDs)
                                            {
                                                check = deleteLocalCashupData(ref dbTran, posTabID, db);
                                                if (!check) break;
                                            }

                                            // With an empty SyncedPosTabIDs list, check is still
                                            // true from the floats delete, so only payments and
                                            // floats are removed and committed.
                                            if (check)
                                            {
                                                dbTran.Commit();
                                                continue;
                                            }

                                            dbTran.Rollback();
                                        }
                                    }
                                }
                                return;
                            }
                            else
                            {
                                // A non-success status only logs the error; nothing local is
                                // changed, so the same cashups are sent again next time.
                                writeLog("Standalone API Request Failed PostSyncUpCashupDataAsync. Status Code: " + response.StatusCode.ToString(), LordaliaLogType.Error);
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error posting cashup sync up data: ", LordaliaLogType.Error, ex);
                }
            }

            /// <summary>
            /// Posts bills and activities, then applies the echoed results locally: bills when
            /// TablesSucceeded is true, and activities when ActivitiesSucceeded is true. The
            /// returned model starts with both flags false, so an error status or an exception
            /// reports failure to the caller.
            /// </summary>
            private static async Task<SyncUpResponseModel> postSyncUpDataAsync(SyncUpModel pSyncData)
            {
                SyncUpResponseModel responseData = new SyncUpResponseModel();
                responseData.TablesSucceeded = false;
                responseData.ActivitiesSucceeded = false;

                try
                {
                    using (var httpClient = new HttpClient())
                    {
                        httpClient.DefaultRequestHeaders.Add("x-VenueID", SdlCache.ActiveVenue.VenueID.ToString());
                        httpClient.DefaultRequestHeaders.Add("x-api-key", "YOUR_API_KEY");
                        httpClient.DefaultRequestHeaders.Add("x-session-token", "ServerToken" + SdlCache.ActiveVenue.VenueID.ToString());
                        httpClient.DefaultRequestHeaders.Add("x-IsServer", "1");
                        var content = new StringContent(JsonConvert.SerializeObject(pSyncData), Encoding.UTF8, "application/json");

                        using (var response = await httpClient.PostAsync(mLordaliaAPI + "/POSApp/PostSyncUpData?pVenueID=" + SdlCache.ActiveVenue.VenueID.ToString(), content))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                //Load the response into the returning model
                                responseData = JsonConvert.DeserializeObject<SyncUpResponseModel>(await response.Content.ReadAsStringAsync());

                                // Bill stamping uses the dates in the echoed Tables list, not the
                                // ones originally sent.
                                if (responseData.TablesSucceeded)
                                {
                                    //Update Database with the updated responses
                                    updateLocalPostedTables(responseData.SyncData.Tables);
                                }

                                if (responseData.ActivitiesSucceeded)
                                {
                                    List<int> tags = new List<int>(); //Tags of tables whose activities were already updated with the tables above
                                    // Returns early when no activities were echoed; bill stamping
                                    // has already happened above.
                                    if (responseData.SyncData.Activities == null || (responseData.SyncData.Activities != null && responseData.SyncData.Activities.Count <= 0)) return responseData;

                                    //build tags to be excluded from the update activities method used below
                                    foreach (TablesSyncUpModel T in responseData.SyncData.Tables)
                                    {
                                        // A bill ID is added to the exclusion list only when some
                                        // echoed activity carries it as its tag. For example, with
                                        // bills 12 and 15 and activities tagged 12 and NULL, only
                                        // 12 is excluded.
                                        if (responseData.SyncData.Activities.FindIndex(A => A.Tag == T.PosTab.PosTabID) >= 0)
                                        {
                                            tags.Add(T.PosTab.PosTabID);
                                        }
                                    }

                                    // Runs after the bill stamping, so activities tagged to those
                                    // bills have already been stamped inside the bill
                                    // transactions.
                                    updateLocalActivities(responseData.SyncData.Activities, tags);
                                }
                                return responseData;
                            }
                            else
                            {
                                // A non-success status is logged, and the default model with both
                                // flags false is returned.
                                writeLog("Standalone API Request Failed PostSyncUpDataAsync. Status Code: " + response.StatusCode.ToString(), LordaliaLogType.Error);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error posting sync up data: ", LordaliaLogType.Error, ex);
                    return responseData;
                }
                return responseData;
            }

            #region post sync-up data methods

            /// <summary>
            /// For each echoed bill, stamps the local bill, its transactions and its tagged
            /// activities with the server's synced date in one transaction. A step that affects no
            /// rows rolls back all three, so the bill stays unsynced and is posted again.
            /// </summary>
            private static void updateLocalPostedTables(List<TablesSyncUpModel> pTablesResponse)
            {
                if (pTablesResponse == null || pTablesResponse.Count <= 0) return;

                try
                {
                    foreach (TablesSyncUpModel T in pTablesResponse)
                    {
                        DbTransaction DBTran = null;
                        try
                        {
                            // A bill echoed back with the MinValue date was not confirmed by the
                            // server, so it is left unsynced.
                            if (T.PosTab.PosSyncedDate == SqlDateTime.MinValue.Value) continue;

                            // Every UPDATE only touches rows that are still unsynced, so a row
                            // already stamped keeps its first synced date.
                            string sql = "UPDATE SdPosTabs SET PosSyncedDate=@PosSyncDate WHERE (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                                         " AND PosTabID=" + T.PosTab.PosTabID.ToString();
                            string postTransSql = "UPDATE SdTransactions SET PosSyncedDate=@PosSyncDate WHERE (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                                                  " AND PosTabID=" + T.PosTab.PosTabID.ToString();
                            string postActivitySql = "UPDATE SdActivities SET PosSyncedDate=@PosSyncDate WHERE (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                                                     " AND Tag=" + T.PosTab.PosTabID.ToString();

                            using (IDatabase DB = DatabaseHandler.GetDatabaseHandler())
                            {
                                DBTran = DB.BeginTransaction();

                                DB.CreateCommand(sql, DBTran);
                                // The server's date is stored locally, so both sides hold the same
                                // synced timestamp for the bill.
                                DB.AddParameter("@PosSyncDate", DbType.DateTime, T.PosTab.PosSyncedDate, ParameterDirection.Input);
                                bool update = DB.ExecuteNonQuery() > 0;

                                //Update the transactions for this table
                                if (update)
                                {
                                    // The transaction update only runs when the bill has
                                    // transactions at all. The count covers both synced and
                                    // unsynced rows, so if all of them are already stamped, the
                                    // UPDATE affects 0 rows and the bill rolls back.
                                    if (Utils.CountRows("SdTransactions", " WHERE PosTabID=" + T.PosTab.PosTabID.ToString()) > 0)
                                    {
                                        DB.CreateCommand(postTransSql, DBTran);
                                        DB.AddParameter("@PosSyncDate", DbType.DateTime, T.PosTab.PosSyncedDate, ParameterDirection.Input);
                                        update = DB.ExecuteNonQuery() > 0;
                                    }
                                }

                                if (update)
                                {
                                    // The same rule applies to activities: any row tagged to the
                                    // bill triggers the UPDATE, and zero affected rows then forces
                                    // a rollback.
                                    if (Utils.CountRows("SdActivities", " WHERE Tag=" + T.PosTab.PosTabID.ToString()) > 0)
                                    {
                                        DB.CreateCommand(postActivitySql, DBTran);
                                        DB.AddParameter("@PosSyncDate", DbType.DateTime, T.PosTab.PosSyncedDate, ParameterDirection.Input);
                                        update = DB.ExecuteNonQuery() > 0;
                                    }
                                }

                                if (update)
                                {
                                    DBTran.Commit();
                                }
                                else
                                {
                                    DBTran.Rollback();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error rolls back only the current bill; the outer loop goes on
                            // with the next one.
                            DBTran.Rollback();
                            writeLog("Error updating posted sync up data tables and transactions and activities: ", LordaliaLogType.Error, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error updating posted sync up data: ", LordaliaLogType.Error, ex);
                }
            }

            /// <summary>
            /// Stamps each echoed activity by its ActivityID. Activities tagged to a bill in
            /// pExcludeTags are left to the bill stamping. Each UPDATE runs alone, without a
            /// transaction, and a failing one is logged while the rest continue.
            /// </summary>
            private static void updateLocalActivities(List<ActivitySyncUpModel> pActivityResponse, List<int> pExcludeTags)
            {
                if (pActivityResponse == null || pActivityResponse.Count <= 0) return;

                string excludeString = "";

                try
                {
                    // With no tags to exclude, the clause below is not added and every echoed
                    // activity is matched by ID alone.
                    if (pExcludeTags.Count > 0)
                    {
                        excludeString = string.Join(", ", pExcludeTags);
                    }

                    foreach (ActivitySyncUpModel A in pActivityResponse)
                    {
                        try
                        {
                            // An activity echoed back with the MinValue date was not confirmed, so
                            // it stays unsynced and is sent again.
                            if (A.PosSyncedDate == SqlDateTime.MinValue.Value) continue;

                            string sql = "UPDATE SdActivities SET PosSyncedDate=@PosSyncDate WHERE (PosSyncedDate IS NULL OR CAST(PosSyncedDate AS date) = CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                                         " AND ActivityID=" + A.ActivityID.ToString();

                            // Example: with tags 12 and 15 the clause is "AND (Tag IS NULL OR Tag
                            // NOT IN (12, 15))". NULL NOT IN (...) is not true in SQL, so the IS NULL
                            // test is what marks the untagged activities.
                            if (!string.IsNullOrEmpty(excludeString)) sql += " AND (Tag IS NULL OR Tag NOT IN (" + excludeString + "))";

                            using (IDatabase DB = DatabaseHandler.GetDatabaseHandler())
                            {
                                DB.CreateCommand(sql);
                                DB.AddParameter("@PosSyncDate", DbType.DateTime, A.PosSyncedDate, ParameterDirection.Input);
                                // The affected-row count is ignored; matching zero rows, for
                                // example an activity already stamped, is not treated as an error.
                                DB.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            writeLog("Error updating posted sync up data activities: ", LordaliaLogType.Error, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error updating posted sync up data: ", LordaliaLogType.Error, ex);
                }
            }

            #endregion
            #region delete data locally 
            /// <summary>
            /// Runs inside the caller's transaction. Deleting zero rows still counts as success, so
            /// a cashup without payments does not block the rest of the cleanup.
            /// </summary>
            private static bool deleteCashupPayments(ref DbTransaction pDBTran, int pCashupID, IDatabase pDB)
            {
                bool success = true;

                try
                {
                    string deleteCashupPayments = "DELETE FROM SdCashupPayments WHERE CashUpID=" + pCashupID.ToString();
                    pDB.CreateCommand(deleteCashupPayments, pDBTran);
                    pDB.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    writeLog("Error deleting cashup payments: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }

            /// <summary>
            /// Same contract as deleteCashupPayments, applied to the cashup's SXCashUps rows
            /// matched on CashUpNumber.
            /// </summary>
            private static bool deleteCashupFloats(ref DbTransaction pDBTran, int pCashupID, IDatabase pDB)
            {
                bool success = true;

                try
                {
                    string deleteCashupFloats = "DELETE FROM SXCashUps WHERE CashUpNumber=" + pCashupID.ToString();
                    pDB.CreateCommand(deleteCashupFloats, pDBTran);
                    pDB.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    writeLog("Error deleting cashup payments: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }

            /// <summary>
            /// Deletes one local bill and the transactions tied to it, together with their invoices
            /// and invoice links, inside the caller's transaction. It returns false when the bill
            /// ID is not positive or no bill row is deleted, and the caller then rolls back the
            /// whole cashup.
            /// </summary>
            private static bool deleteLocalCashupData(ref DbTransaction pDBTran, int pPosTabID, IDatabase pDB)
            {
                bool success = true;

                if (pPosTabID <= 0) return false;

                // Selects the bill's transactions that either have a cashup number or are already
                // synced. An unsynced, un-cashed transaction of the same bill does not match and
                // is kept.
                string where = " WHERE (CashUpNumber IS NOT NULL AND PosTabID=" + pPosTabID.ToString() + ") OR (CashUpNumber IS NULL AND PosTabID=" + pPosTabID.ToString() + " AND PosSyncedDate IS NOT NULL AND CAST(PosSyncedDate AS date) != CAST('" + SqlDateTime.MinValue.Value.ToString() + "' AS date))";
                try
                {
                    string deleteLocalPosTab = "DELETE FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString();
                    string deleteLocalInvoice = "DELETE FROM SdInvoices WHERE InvoiceID IN (SELECT InvoiceID FROM SxInvoiceTransaction WHERE TransactionID IN (SELECT TransactionID FROM SdTransactions" + where + "))";
                    string deleteLocalInvoiceTransaction = "DELETE FROM SxInvoiceTransaction WHERE TransactionID IN (SELECT TransactionID FROM SdTransactions" + where + ")";
                    string deleteLocalTransactions = "DELETE FROM SdTransactions" + where;

                    pDB.CreateCommand(deleteLocalPosTab, pDBTran);
                    // The bill delete must remove a row; if the bill is already gone, the result
                    // is false and nothing more is deleted.
                    success = pDB.ExecuteNonQuery() > 0;

                    //Next delete the posTabs transactions - delete invoices before deleting the transactions
                    if (success)
                    {
                        // Invoices and links are removed first because both of their subqueries
                        // find their rows through the transactions. Deleting the transactions
                        // earlier would leave those invoices and links behind with nothing to
                        // match them.
                        if (Utils.CountRows("SdTransactions", where) > 0)
                        {
                            pDB.CreateCommand(deleteLocalInvoice, pDBTran);
                            // Zero affected rows is accepted here, because a transaction need not
                            // have an invoice.
                            success = pDB.ExecuteNonQuery() >= 0;
                            if (!success) return false;

                            pDB.CreateCommand(deleteLocalInvoiceTransaction, pDBTran);
                            success = pDB.ExecuteNonQuery() >= 0;
                            if (!success) return false;

                            pDB.CreateCommand(deleteLocalTransactions, pDBTran);
                            success = pDB.ExecuteNonQuery() >= 0;
                            if (!success) return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error deleting cashup data: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }
            #endregion
        }

        public class SyncUpHosted
        {
            /// <summary>
            /// Applies one sync-up request on the receiving side and returns pData itself as the
            /// echo, with synced dates filled in. Both flags start true. Any failure rolls back the
            /// current bill and returns with both flags false, yet bills committed earlier stay
            /// committed. The local side then stamps nothing, so those bills come back on the next
            /// sync and meet the duplicate check below.
            /// </summary>
            public static SyncUpResponseModel PostSyncUpData(SyncUpModel pData)
            {
                SyncUpResponseModel response = new SyncUpResponseModel();
                response.TablesSucceeded = true;
                response.ActivitiesSucceeded = true;
                response.SyncData = pData;

                // A null request returns both flags false and no SyncData.
                if (pData == null)
                {
                    response.TablesSucceeded = false;
                    response.ActivitiesSucceeded = false;
                    response.SyncData = null;
                    return response;
                }

                //Set up the automapper
                var mapper = new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile<MyMappingProfile>();
                }).CreateMapper();

                try
                {
                    // One timestamp is used for every bill, transaction and activity saved by this
                    // call.
                    DateTime syncedDate = Methods.GetCurrentDate();

                    if (response.SyncData.Tables != null)
                    {
                        foreach (TablesSyncUpModel T in response.SyncData.Tables)
                        {
                            if (T.PosTab != null && T.PosTab.PosTabID > 0)
                            {
                                // Each bill gets its own connection and transaction, so one
                                // failing bill cannot undo bills already committed.
                                using (IDatabase DB = DatabaseHandler.GetDatabaseHandler())
                                {
                                    DbTransaction DBTran = null;
                                    DBTran = DB.BeginTransaction();

                                    bool success = false;

                                    SdhPosTabModel newPosTab = new SdhPosTabModel();
                                    // newPosTab is a copy, so the ID and date changes made below
                                    // do not reach T.PosTab, which is echoed back with the local
                                    // ID.
                                    newPosTab = mapper.Map<SdhPosTabModel>(T.PosTab);

                                    int localPosTabID = T.PosTab.PosTabID;
                                    try
                                    {
                                        //Duplication check - use the stored PosTabID to check whether this synced data was already posted
                                        if (Utils.CountRows("SdPosTabs", T.PosTab.Closed_Date, " WHERE StandalonePosTabID=" + localPosTabID.ToString() + " AND Closed_Date=@Date", "@Date") > 0)
                                        {
                                            //Table already exists
                                            DateTime newSyncDate = getAlreadySyncedDate(localPosTabID);
                                            // A bill is skipped only when a stored copy with a
                                            // real synced date is found. If a copy matches on
                                            // StandalonePosTabID and Closed_Date but has no synced
                                            // date, the bill is inserted again.
                                            if (newSyncDate != DateTime.MinValue)
                                            {
                                                // Echoing the first stored date makes the local side
                                                // stamp the bill with the same time as the hosted
                                                // copy.
                                                T.PosTab.PosSyncedDate = newSyncDate; //update the posted time to the original time the online data was saved

                                                foreach (SdhTransactionModel S in T.TableTransactions)
                                                {
                                                    S.PosSyncedDate = newSyncDate; //update the posted time to the original time the online data was saved
                                                }

                                                if (response.SyncData.Activities != null && response.SyncData.Activities.Count > 0)
                                                {
                                                    List<ActivitySyncUpModel> tableActivities = new List<ActivitySyncUpModel>();
                                                    // newPosTab still holds the local ID at this point,
                                                    // because its PosTabID is only reset below, so this
                                                    // picks the activities tagged to this bill.
                                                    tableActivities = response.SyncData.Activities.Where(A => A.Tag == newPosTab.PosTabID).ToList();

                                                    if(tableActivities.Count > 0)
                                                    {
                                                        foreach(ActivitySyncUpModel A in tableActivities)
                                                        {
                                                            A.PosSyncedDate = newSyncDate;
                                                        }
                                                    }
                                                }

                                                // Nothing has been written in this bill's
                                                // transaction, so skipping it needs no rollback or
                                                // commit.
                                                continue;
                                            }
                                        }

                                        // StandalonePosTabID keeps the local ID, which the
                                        // duplicate check and the cashup renumbering use to find
                                        // the hosted copy later. The -1 ID goes to the save for
                                        // the new row.
                                        newPosTab.StandalonePosTabID = localPosTabID;
                                        newPosTab.PosTabID = -1;
                                        newPosTab.PosSyncedDate = syncedDate;

                                        //Save it
                                        success = saveOnlineTable(ref DBTran, ref newPosTab, DB);

                                        if (!success)
                                        {
                                            doRollBack(DBTran, ref response);
                                            return response;
                                        }

                                        //ok table is successfully saved, continue with trans
                                        if (T.TableTransactions.Count > 0)
                                        {
                                            // Transactions are inserted with newPosTab.PosTabID as
                                            // their bill ID and with the local ID as
                                            // StandalonePosTabID, in the same transaction as the
                                            // bill.
                                            success = saveOnlineTableTransactions(ref DBTran, ref T.TableTransactions, syncedDate, newPosTab.PosTabID, mapper, localPosTabID, DB);
                                            if (!success)
                                            {
                                                doRollBack(DBTran, ref response);
                                                return response; //rollback and return to return the defaults back to the caller as to which sections actually synced
                                            }
                                        }

                                        List<ActivitySyncUpModel> activities = new List<ActivitySyncUpModel>();
                                        // Activities tagged with the local bill ID are saved with
                                        // the bill, so a bill and its activities commit or roll
                                        // back together.
                                        activities = response.SyncData.Activities.Where(A => A.Tag == localPosTabID).ToList();

                                        if (activities.Count > 0)
                                        {
                                            success = saveOnlineTableActivities(ref DBTran, ref activities, syncedDate, DB);
                                            if (!success)
                                            {
                                                doRollBack(DBTran, ref response);
                                                return response; //rollback and return to return the defaults back to the caller as to which sections actually synced
                                            }
                                        }

                                        // The flag is still true here when the bill had no
                                        // transactions or tagged activities, because it was last
                                        // set by the bill save.
                                        if (success)
                                        {
                                            DBTran.Commit();

                                            // The invoice is created only after the commit,
                                            // outside the bill's transaction. It is skipped when
                                            // the bill has an account and the venue does not
                                            // auto-invoice debtors, or when it has an external
                                            // reservation. For example, AccountID 5 with
                                            // auto-invoicing off gives no invoice, while AccountID
                                            // 0 and no external reservation gives one.
                                            bool invoiceSuccess = true;
                                            if (newPosTab.AccountID > 0 && !SdlCache.ActiveVenue.AutoInvPostedDebtorsFromPOS)
                                            {
                                                invoiceSuccess = false;
                                            }

                                            if (newPosTab.ExternalReservationID > 0)
                                            {
                                                invoiceSuccess = false;
                                            }

                                            if (invoiceSuccess)
                                            {
                                                InvoicesController.CreateInvoice(newPosTab, newPosTab.UserID);
                                            }

                                            // The echoed bill carries this date back, and the
                                            // local side stamps its row with it.
                                            T.PosTab.PosSyncedDate = syncedDate;
                                            T.PosTab.PosTabID = localPosTabID; //Needed when returned; it needs to find the correct tableID
                                        }
                                        else
                                        {
                                            doRollBack(DBTran, ref response);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        writeLog("Error saving sync up data per table: ", LordaliaLogType.Error, ex);
                                        doRollBack(DBTran, ref response);
                                        return response;
                                    }
                                }
                            }
                        }
                    }

                    //write the activities only i.e not linked to a table. Tag will also be NULL
                    if (response.SyncData.Activities != null)
                    {
                        List<ActivitySyncUpModel> activities = new List<ActivitySyncUpModel>();
                        // Tag <= 0 selects activities sent without a bill, which the local side
                        // marks with -1. A tagged activity whose bill is not in Tables is not
                        // saved anywhere in this method.
                        activities = response.SyncData.Activities.Where(AA => AA.Tag <= 0).ToList();

                        if (activities.Count > 0)
                        {
                            bool result = false;

                            // All standalone activities share one transaction, so one failed
                            // insert discards all of them and clears both flags.
                            using (IDatabase DB = DatabaseHandler.GetDatabaseHandler())
                            {
                                DbTransaction DBTran = null;
                                DBTran = DB.BeginTransaction();
                                result = saveOnlineTableActivities(ref DBTran, ref activities, syncedDate, DB);
                                if (!result)
                                {
                                    doRollBack(DBTran, ref response);
                                    return response;
                                }

                                if (result)
                                {
                                    DBTran.Commit();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error saving sync up data: ", LordaliaLogType.Error, ex);
                    return response;
                }

                return response;
            }

            /// <summary>
            /// For each received cashup, picks a fresh cashup number and, in one transaction, moves
            /// the bills' hosted transactions onto it and inserts its payments and floats. Each
            /// cashup gets its own response entry, with CashupSucceeded true only after a commit.
            /// If no new number could be read, that cashup gets no entry at all.
            /// </summary>
            public static List<SyncUpCashupResponseModel> PostSyncUpCashupData(List<CashupSyncUpModel> pData)
            {
                List<SyncUpCashupResponseModel> syncResponse = new List<SyncUpCashupResponseModel>();
                if (pData == null || pData.Count <= 0) return syncResponse;


                try
                {
                    foreach (CashupSyncUpModel C in pData)
                    {
                        SyncUpCashupResponseModel cashupResponse = new SyncUpCashupResponseModel();
                        cashupResponse.CashupNumber = C.CashupNumber;
                        cashupResponse.CashupSucceeded = false;
                        int newCashupID = -1;

                        // The next number is one more than the highest cashup number on any
                        // transaction. For example, with a highest of 41, the new number is 42;
                        // with no cashed-up transactions, it is 1.
                        string cashupMaxSQL = "SELECT ISNULL(MAX(T.CashUpNumber + 1), 1) FROM SdTransactions T";
                        using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                        {
                            db.CreateCommand(cashupMaxSQL);
                            using (var rdr = db.ExecuteReader())
                            {
                                if (rdr.Read())
                                {
                                    newCashupID = db.SQLGetId(rdr, 0);
                                }
                            }
                        }

                        // The number is read on its own connection, before this cashup's
                        // transaction begins.
                        if (newCashupID > 0)
                        {
                            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                            {
                                DbTransaction dbTran = null;
                                bool success = false;
                                dbTran = db.BeginTransaction();

                                //Update the cashup transactions
                                success = updateCashupTransactions(C, newCashupID, ref dbTran, db);

                                if (!success)
                                {
                                    doCashupRollBack(dbTran, ref cashupResponse);
                                    syncResponse.Add(cashupResponse);
                                    continue;
                                }

                                //Store the synced posTabIDs
                                cashupResponse.SyncedPosTabIDs = C.PosTabs.Select(PT => PT.PosTabID).ToList();

                                //insert the cashup payments
                                var cashupPayments = C.CashupPayments.Where(D => D.CashupID == C.CashupNumber).ToList();
                                if (cashupPayments.Count > 0)
                                {
                                    success = insertCashupPayments(cashupPayments, newCashupID, ref dbTran, db);

                                    if (!success)
                                    {
                                        doCashupRollBack(dbTran, ref cashupResponse);
                                        syncResponse.Add(cashupResponse);
                                        continue;
                                    }
                                }

                                //insert the cashup floats
                                var cashupFloats = C.CashupFloats.Where(D => D.CashUpNumber == C.CashupNumber).ToList();
                                if (cashupFloats.Count > 0)
                                {
                                    success = insertCashupFloats(cashupFloats, newCashupID, ref dbTran, db);

                                    if (!success)
                                    {
                                        doCashupRollBack(dbTran, ref cashupResponse);
                                        syncResponse.Add(cashupResponse);
                                        continue;
                                    }
                                }

                                // success is still true here when there were no payments or
                                // floats, because it was last set by the transaction update.
                                if (success)
                                {
                                    dbTran.Commit();
                                    cashupResponse.CashupSucceeded = true;
                                    syncResponse.Add(cashupResponse);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error saving sync up cashup data: ", LordaliaLogType.Error, ex);
                    return syncResponse;
                }

                return syncResponse;
            }


            #region posting methods

            /// <summary>
            /// Sets the new cashup number and the cashup date on every non-cancelled hosted
            /// transaction of each bill. An update that matches zero rows still counts as success,
            /// and a cashup without bills returns true without any update.
            /// </summary>
            private static bool updateCashupTransactions(CashupSyncUpModel pSyncDataItem, int pNewCashupID, ref DbTransaction pDBTran, IDatabase pDB)
            {
                bool success = true;

                try
                {
                    if (pSyncDataItem.PosTabs.Count <= 0) return success;

                    //update the transactions for each posTab
                    foreach (SdhPosTabModel PT in pSyncDataItem.PosTabs)
                    {
                        // Rows with a Cancel_TransactionID are left out, so cancelled transactions
                        // keep their old cashup values.
                        string sql = "UPDATE SdTransactions SET CashUpNumber=@CashupNumber, DateCashedUp=@DateCashedUp WHERE StandalonePosTabID=" + PT.PosTabID.ToString() + " AND Cancel_TransactionID IS NULL";

                        pDB.CreateCommand(sql, pDBTran);
                        pDB.AddParameter("@CashupNumber", DbType.Int32, pNewCashupID, ParameterDirection.Input);
                        pDB.AddParameter("@DateCashedUp", DbType.DateTime, pSyncDataItem.CashupDate, ParameterDirection.Input);
                        success = pDB.ExecuteNonQuery() >= 0;

                        if (!success) break;
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error updating cashup transactions data: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }

            /// <summary>
            /// Inserts each payment under the new cashup number, inside the caller's transaction.
            /// The first insert that affects no row stops the loop and returns false, and a null or
            /// empty list returns true.
            /// </summary>
            private static bool insertCashupPayments(List<UserCashupPayments> pPayments, int pNewCashupID, ref DbTransaction pDBTran, IDatabase pDB)
            {
                bool success = true;

                try
                {
                    if (pPayments != null && pPayments.Count > 0)
                    {
                        foreach (UserCashupPayments UC in pPayments)
                        {
                            // The payment ID is computed within the INSERT as one more than the
                            // current highest, or 1 for an empty table.
                            string cashupPayments = "INSERT INTO SdCashupPayments (CashUpPaymentID, CashUpID, PaymentTypeID, Amount) VALUES ((SELECT ISNULL(MAX(CP.CashUpPaymentID + 1), 1) FROM SdCashupPayments CP), @CashupNumber, @PaymentTypeID, @Amount)";

                            pDB.CreateCommand(cashupPayments, pDBTran);
                            pDB.AddParameter("@CashupNumber", DbType.Int32, pNewCashupID, ParameterDirection.Input);
                            pDB.AddParameter("@PaymentTypeID", DbType.Int32, UC.PaymentTypeID, ParameterDirection.Input);
                            pDB.AddParameter("@Amount", DbType.Decimal, UC.Amount, ParameterDirection.Input);

                            success = pDB.ExecuteNonQuery() > 0;

                            if (!success) break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error inserting cashup payments data: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }

            /// <summary>
            /// Inserts each float row under the new cashup number, taking its LinkID from
            /// SdlSequence. It stops at the first insert that affects no row, and a null or empty
            /// list returns true.
            /// </summary>
            private static bool insertCashupFloats(List<UserCashupFloat> pFloats, int pNewCashupID, ref DbTransaction pDBTran, IDatabase pDB)
            {
                bool success = true;

                try
                {
                    if(pFloats != null && pFloats.Count > 0)
                    {
                        foreach(UserCashupFloat UF in pFloats)
                        {
                            string cashupFloats = "INSERT INTO SXCashUps (LinkID, CashUpNumber, FloatReceived, Total, UserFloatAmount, ClosedToAccAmount, ClosedToResAmount, UserCashOnHand) " +
                                                  "VALUES (" + SdlSequence.GetNextValue("SXCashUps").ToString() + ", @CashupNumber, @FloatReceived, @Total, @UserFloatAmount, @ClosedToAccAmount, @ClosedToResAmount, @UserCashOnHand)";

                            pDB.CreateCommand(cashupFloats, pDBTran);
                            pDB.AddParameter("@CashupNumber", DbType.Int32, pNewCashupID, ParameterDirection.Input);
                            pDB.AddParameter("@FloatReceived", DbType.Decimal, UF.FloatReceived, ParameterDirection.Input);
                            pDB.AddParameter("@Total", DbType.Decimal, UF.Total, ParameterDirection.Input);
                            pDB.AddParameter("@UserFloatAmount", DbType.Decimal, UF.UserFloatAmount, ParameterDirection.Input);
                            pDB.AddParameter("@ClosedToAccAmount", DbType.Decimal, UF.ClosedToAccAmount, ParameterDirection.Input);
                            pDB.AddParameter("@ClosedToResAmount", DbType.Decimal, UF.ClosedToResAmount, ParameterDirection.Input);
                            pDB.AddParameter("@UserCashOnHand", DbType.Decimal, UF.UserCashOnHand, ParameterDirection.Input);

                            success = pDB.ExecuteNonQuery() > 0;

                            if (!success) break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error inserting cashup floats data: ", LordaliaLogType.Error, ex);
                    return false;
                }

                return success;
            }

            /// <summary>
            /// Returns the synced date of the first stored copy of a local bill that has a real
            /// synced date. DateTime.MinValue means none was found or the read failed, and the
            /// caller then inserts the bill again.
            /// </summary>
            private static DateTime getAlreadySyncedDate(int pStandalonePosTabID)
            {
                DateTime alreadySyncedDate = DateTime.MinValue;

                // No ORDER BY is used, so if several copies match, whichever row comes back first
                // supplies the date.
                string sql = "SELECT PosSyncedDate FROM SdPosTabs WHERE (PosSyncedDate IS NOT NULL AND CAST(PosSyncedDate AS date) != CAST('" + SqlDateTime.MinValue.Value.Date.ToString() + "' AS date))" +
                             " AND StandalonePosTabID=" + pStandalonePosTabID.ToString();
                try
                {
                    using (IDatabase DB = DatabaseHandler.GetDatabaseHandler())
                    {
                        DB.CreateCommand(sql);
                        using (var rdr = DB.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                alreadySyncedDate = DB.SQLGetDateTime(rdr, 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    writeLog("Error getting already synced date for sync data: ", LordaliaLogType.Error, ex);
                    return DateTime.MinValue;
                }

                return alreadySyncedDate;
            }

            /// <summary>
            /// Rolls back the current transaction and clears both result flags. A rollback that
            /// throws is only logged.
            /// </summary>
            private static void doRollBack(DbTransaction pDBTran, ref SyncUpResponseModel pResponse)
            {
                try
                {
                    pDBTran.Rollback();
                    pResponse.TablesSucceeded = false;
                    pResponse.ActivitiesSucceeded = false;
                }
                catch (Exception ex)
                {
                    writeLog("Failing to rollback standalone data: ", LordaliaLogType.Error, ex);
                }
            }

            /// <summary>
            /// The cashup counterpart of doRollBack: rolls back and clears CashupSucceeded, logging
            /// a failed rollback.
            /// </summary>
            private static void doCashupRollBack(DbTransaction pDBTran, ref SyncUpCashupResponseModel pResponse)
            {
                try
                {
                    pDBTran.Rollback();
                    pResponse.CashupSucceeded = false;
                }
                catch (Exception ex)
                {
                    writeLog("Failing to rollback standalone cashup data: ", LordaliaLogType.Error, ex);
                }
            }

            /// <summary>
            /// Builds the bill INSERT through SdhPosTab.GetSavePosTabString and binds the three
            /// date parameters it uses. It sets pPosTab.Saved and returns true only when a row was
            /// inserted.
            /// </summary>
            private static bool saveOnlineTable(ref DbTransaction pDBTran, ref SdhPosTabModel pPosTab, IDatabase pDB)
            {
                bool success = false;
                try
                {
                    string sql = SdhPosTab.GetSavePosTabString(pPosTab, true);  //true to save posTabID e.g. 1000001
                    pDB.CreateCommand(sql, pDBTran);
                    pDB.AddParameter("@Closed_Date", DbType.DateTime, pPosTab.Closed_Date, ParameterDirection.Input);
                    pDB.AddParameter("@DateCreated", DbType.DateTime, pPosTab.DateCreated, ParameterDirection.Input);
                    pDB.AddParameter("@PosSyncedDate", DbType.DateTime, pPosTab.PosSyncedDate, ParameterDirection.Input);
                    pPosTab.Saved = success = pDB.ExecuteNonQuery() > 0;
                }
                catch (Exception ex)
                {
                    success = false;
                    writeLog("Error saving online table: ", LordaliaLogType.Error, ex);
                }
                return success;
            }

            /// <summary>
            /// Inserts a copy of each received transaction under the hosted bill, inside the
            /// caller's transaction, and stops at the first insert that affects no row. success
            /// starts false, so an empty list returns false; the caller only calls this when the
            /// list has items.
            /// </summary>
            private static bool saveOnlineTableTransactions(ref DbTransaction pDBTran, ref List<SdhTransactionModel> pTrans, DateTime pPosSyncDate, int pPosTabID, IMapper pMapper, int pLocalPosTabID, IDatabase pDB)
            {
                bool success = false;
                try
                {
                    foreach (SdhTransactionModel S in pTrans)
                    {
                        // The source model S is not changed before the insert; only the mapped
                        // copy gets the new IDs and dates.
                        SdhTransactionModel trans = pMapper.Map<SdhTransactionModel>(S);
                        trans.TransactionID = -1;
                        trans.PosSyncedDate = pPosSyncDate;
                        trans.PosTabID = pPosTabID;
                        trans.StandalonePosTabID = pLocalPosTabID;
                        // The meal category is recomputed on this side instead of being taken from
                        // the sent transaction.
                        trans.MealCategoryTimeID = SdhTransaction.GetMealCategoryEnum();

                        if (trans.ReservationID > 0 && SdhReservation.IsConferenceReservation(trans.ReservationID))
                        {
                            trans.ConfResID = trans.ReservationID;
                        }
                        
                        string sql = SdhTransaction.GetTransactionInsertString(trans, false, pDB, pDBTran); //false to not save the transaction ID e.g. 1000002
                        pDB.CreateCommand(sql, pDBTran);
                        // Transactions with no payment type get the current date as BankDate;
                        // payment transactions keep the BankDate that was sent.
                        if (trans.PaymentTypeID <= 0)
                        {
                            pDB.AddParameter("@BankDate", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                        }
                        else
                        {
                            pDB.AddParameter("@BankDate", DbType.DateTime, trans.BankDate, ParameterDirection.Input);
                        }
                        pDB.AddParameter("@DateCreated", DbType.DateTime, trans.DateCreated, ParameterDirection.Input);
                        pDB.AddParameter("@DateEffective", DbType.DateTime, trans.DateEffective, ParameterDirection.Input);
                        pDB.AddParameter("@DateChanged", DbType.DateTime, trans.DateChanged, ParameterDirection.Input);
                        // Only Amount is rounded, to 2 places with halves away from zero: 12.345
                        // becomes 12.35 and -12.345 becomes -12.35.
                        pDB.AddParameter("@Amount", DbType.Currency, decimal.Round(trans.Amount, 2, MidpointRounding.AwayFromZero), ParameterDirection.Input);
                        pDB.AddParameter("@Tax1", DbType.Currency, trans.Tax1, ParameterDirection.Input);
                        pDB.AddParameter("@AmountInclLevies", DbType.Currency, trans.AmountInclLevies, ParameterDirection.Input);
                        pDB.AddParameter("@UnitPrice", DbType.Currency, trans.UnitPrice, ParameterDirection.Input);
                        pDB.AddParameter("@ForexAmount", DbType.Currency, trans.ForexAmount, ParameterDirection.Input);
                        pDB.AddParameter("@ForexExchangeRate", DbType.Currency, trans.ForexExchangeRate, ParameterDirection.Input);
                        pDB.AddParameter("@CRS_DateCreated", DbType.DateTime, trans.CRS_DateCreated, ParameterDirection.Input);
                        pDB.AddParameter("@CostPrice", DbType.Currency, trans.CostPrice, ParameterDirection.Input);
                        pDB.AddParameter("@CashChangeAmount", DbType.Currency, trans.CashChangeAmount, ParameterDirection.Input);
                        pDB.AddParameter("@PromotionalValue", DbType.Currency, trans.PromotionalValue, ParameterDirection.Input);
                        pDB.AddParameter("@IsStockProcessed", DbType.Boolean, trans.IsStockProcessed, ParameterDirection.Input);
                        pDB.AddParameter("@ReturnedDate", DbType.DateTime, trans.ReturnedDate, ParameterDirection.Input);
                        string exclusionsString = string.Empty;
                        // Recipe exclusions are stored as one comma-joined string; for example, 3
                        // and 7 become "3,7", and no exclusions give an empty string.
                        if (trans.RecipeExclusions.Count > 0)
                        {
                            exclusionsString = string.Join(",", trans.RecipeExclusions.Select(x => x.ToString()).ToArray());
                        }
                        pDB.AddParameter("@RecipeExclusions", DbType.String, Utils.SQLStringPar(exclusionsString, true), ParameterDirection.Input);
                        pDB.AddParameter("@ExportDate", DbType.DateTime, trans.ExportDate, ParameterDirection.Input);
                        pDB.AddParameter("@PosSyncedDate", DbType.DateTime, trans.PosSyncedDate, ParameterDirection.Input);

                        S.Saved = success = pDB.ExecuteNonQuery() > 0;

                        if (!success)
                        {
                            break;
                        }
                        else
                        {
                            if (S.ReservationID > 0)
                            {
                                // Reservation balances are refreshed after each inserted
                                // transaction that has a reservation, on the same connection and
                                // transaction.
                                SdhTransaction.UpdateBalances(S.ReservationID, pDB, pDBTran);
                            }
                            // Setting the date on S puts it into the echoed response, which the
                            // local side uses to stamp its transactions.
                            S.PosSyncedDate = pPosSyncDate;
                        }
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    writeLog("Error saving online table transactions: ", LordaliaLogType.Error, e);
                }
                return success;
            }

            /// <summary>
            /// Inserts each activity with a new sequence ID inside the caller's transaction, and
            /// sets each one's PosSyncedDate so it is echoed back. An empty list returns true. A
            /// null list reaches the loop and throws, and the catch turns that into false. The Tag
            /// column is not written.
            /// </summary>
            private static bool saveOnlineTableActivities(ref DbTransaction pDBTran, ref List<ActivitySyncUpModel> pActivities, DateTime pPosSyncDate, IDatabase pDB)
            {
                bool success = false;

                try
                {
                    if (pActivities != null && (pActivities != null && pActivities.Count <= 0)) return true;

                    foreach (ActivitySyncUpModel A in pActivities)
                    {                        
                        // The sequence value is drawn through the same connection and transaction
                        // as the INSERT.
                        int linkID = SdlSequence.GetNextValue("SdActivities", pDB, pDBTran);
                        A.PosSyncedDate = pPosSyncDate;

                        string sql = "INSERT INTO SdActivities (ActivityID, UserID, Description, ActionDate, Category, PosSyncedDate) " +
                                     "VALUES(" + Utils.SQLSetIdStr(linkID) + "," + Utils.SQLSetIdStr(A.UserID) + "," + Tables.SQLString("SdActivities", "Description", A.Description, false) + ",@ActionDate," + Utils.SQLSetIdStr(A.Category) + ",@PosSyncedDate)";

                        pDB.CreateCommand(sql, pDBTran);
                        pDB.AddParameter("@ActionDate", DbType.DateTime, A.ActionDate, ParameterDirection.Input);
                        pDB.AddParameter("@PosSyncedDate", DbType.DateTime, A.PosSyncedDate, ParameterDirection.Input);

                        success = pDB.ExecuteNonQuery() > 0;
                        if (!success) break;
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    writeLog("Error saving online table activities: ", LordaliaLogType.Error, ex);
                }

                return success;
            }
        }
            #endregion



            //Mapping Profile
            public class MyMappingProfile : Profile
        {
            /// <summary>
            /// Maps each model onto its own type so that mapper.Map gives a copy, which lets the
            /// hosted side change IDs on the copy while the echoed model keeps the local values.
            /// </summary>
            public MyMappingProfile()
            {
                this.CreateMap<SdhPosTabModel, SdhPosTabModel>();
                this.CreateMap<SdhTransactionModel, SdhTransactionModel>();
            }
        }
    }
}
