using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using LordaliaLibrary.Base;
using Logging;
using Newtonsoft.Json;
using SdlUtils;
using StandalonePOS.Controllers.Slip_Controllers.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace StandalonePOS.Controllers.Slip_Controllers
{
    /// <summary>
    /// One print job of the queue (a row of SlipQueue). QueueID -1 marks a new job for Save.
    /// </summary>
    public partial class QueueItemController : IOrder, ICashup, IDocket, IPayout, ICashupSummary
    {
        // The columns of SlipQueue apart from QueueID, in the order Save binds and the constructor reads them.
        private const string cColumns = "PosTabID,UserID,POSTerminalID,SlipType,DateQueued,TransactionIDs,CashupID,ReservationID," +
                                        "AccountName,RoomName,PrintRaw,UserFirstName,UserLastName,SupervisorID,ShowDeletedTables,InvoiceID," +
                                        "FailureReason,ProductsPerPrinterList,OrderItems,IsVoid,IsCashDrawer,CMIsSummaryCashup,CMUserID," +
                                        "CMStartDate,CMEndDate,CMSummaryUserIDs,CMCashupDate,IsStandalone";

        public QueueItemController()
        {
        }

        /// <summary>Loads the job with this QueueID; an unknown id leaves QueueID -1 and no slip type.</summary>
        public QueueItemController(int pQueueID)
        {
            QueueID = -1;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT QueueID," + cColumns + " FROM SlipQueue WHERE QueueID=@QueueID");
                    lDB.AddParameter("@QueueID", DbType.Int32, pQueueID, ParameterDirection.Input);
                    using (var lReader = lDB.ExecuteReader())
                    {
                        if (!lReader.Read())
                            return;

                        int lIndex = 0;
                        QueueID = lDB.SQLGetId(lReader, lIndex++);
                        PosTabID = lDB.SQLGetId(lReader, lIndex++);
                        UserID = lDB.SQLGetId(lReader, lIndex++);
                        POSTerminalID = lDB.SQLGetId(lReader, lIndex++);
                        SlipType = (SlipTypes)lDB.SQLGetId(lReader, lIndex++);
                        DateQueued = lDB.SQLGetDateTime(lReader, lIndex++);
                        TransactionIDs = SdlCache.ToIDList(lDB.SQLGetString(lReader, lIndex++));
                        CashupID = lDB.SQLGetId(lReader, lIndex++);
                        ReservationID = lDB.SQLGetId(lReader, lIndex++);
                        AccountName = lDB.SQLGetString(lReader, lIndex++);
                        RoomName = lDB.SQLGetString(lReader, lIndex++);
                        PrintRaw = lDB.SQLGetBoolean(lReader, lIndex++);
                        UserFirstName = lDB.SQLGetString(lReader, lIndex++);
                        UserLastName = lDB.SQLGetString(lReader, lIndex++);
                        SupervisorID = lDB.SQLGetId(lReader, lIndex++);
                        ShowDeletedTables = lDB.SQLGetBoolean(lReader, lIndex++);
                        InvoiceID = lDB.SQLGetId(lReader, lIndex++);
                        FailureReason = lDB.SQLGetString(lReader, lIndex++);
                        ProductsPerPrinterList = GetObjectFromJson<List<POSProductsPerPrinter>>(lDB.SQLGetString(lReader, lIndex++));
                        OrderItems = GetObjectFromJson<List<PosTransactionListViewDetails>>(lDB.SQLGetString(lReader, lIndex++));
                        IsVoid = lDB.SQLGetBoolean(lReader, lIndex++);
                        IsCashDrawer = lDB.SQLGetBoolean(lReader, lIndex++);
                        CMIsSummaryCashup = lDB.SQLGetBoolean(lReader, lIndex++);
                        CMUserID = lDB.SQLGetId(lReader, lIndex++);
                        CMStartDate = lDB.SQLGetDateTime(lReader, lIndex++);
                        CMEndDate = lDB.SQLGetDateTime(lReader, lIndex++);
                        CMSummaryUserIDs = SdlCache.ToIDList(lDB.SQLGetString(lReader, lIndex++));
                        CMCashupDate = lDB.SQLGetDateTime(lReader, lIndex++);
                        IsStandalone = lDB.SQLGetBoolean(lReader, lIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "Could not load print queue item " + pQueueID, ex);
                throw;
            }
        }

        public int QueueID { get; set; }
        public int PosTabID { get; set; }
        public int UserID { get; set; }
        public int POSTerminalID { get; set; }
        public SlipTypes SlipType { get; set; }
        public DateTime DateQueued { get; set; }
        /// <summary>Stored as a comma-separated list.</summary>
        public List<int> TransactionIDs { get; set; }
        public int CashupID { get; set; }
        public int ReservationID { get; set; }
        public string AccountName { get; set; }
        public string RoomName { get; set; }
        public bool PrintRaw { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public int SupervisorID { get; set; }
        public bool ShowDeletedTables { get; set; }
        public int InvoiceID { get; set; }
        /// <summary>Why the job failed to print; set by PrintFailure.</summary>
        public string FailureReason { get; set; }
        /// <summary>Stored as JSON.</summary>
        public List<POSProductsPerPrinter> ProductsPerPrinterList { get; set; }
        /// <summary>Stored as JSON.</summary>
        public List<PosTransactionListViewDetails> OrderItems { get; set; }
        public bool IsVoid { get; set; }
        public bool IsCashDrawer { get; set; }
        public bool CMIsSummaryCashup { get; set; }
        public int CMUserID { get; set; }
        public DateTime CMStartDate { get; set; }
        public DateTime CMEndDate { get; set; }
        /// <summary>Stored as a comma-separated list.</summary>
        public List<int> CMSummaryUserIDs { get; set; }
        public DateTime CMCashupDate { get; set; }
        public bool IsStandalone { get; set; }

        /// <summary>Inserts the job (QueueID -1) or updates it.</summary>
        public bool Save()
        {
            try
            {
                string lSql = QueueID == -1
                    ? "INSERT INTO SlipQueue (" + cColumns + ") VALUES (@" + cColumns.Replace(",", ",@") + ")"
                    : "UPDATE SlipQueue SET " + string.Join(",", cColumns.Split(',').Select(C => C + "=@" + C)) + " WHERE QueueID=@QueueID";

                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(lSql);
                    lDB.AddParameter("@QueueID", DbType.Int32, QueueID, ParameterDirection.Input);
                    lDB.AddParameter("@PosTabID", DbType.Int32, PosTabID, ParameterDirection.Input);
                    lDB.AddParameter("@UserID", DbType.Int32, UserID, ParameterDirection.Input);
                    lDB.AddParameter("@POSTerminalID", DbType.Int32, POSTerminalID, ParameterDirection.Input);
                    lDB.AddParameter("@SlipType", DbType.Int32, (int)SlipType, ParameterDirection.Input);
                    lDB.AddParameter("@DateQueued", DbType.DateTime, Utils.SQLSetDatePar(DateQueued), ParameterDirection.Input);
                    lDB.AddParameter("@TransactionIDs", DbType.String, idText(TransactionIDs), ParameterDirection.Input);
                    lDB.AddParameter("@CashupID", DbType.Int32, CashupID, ParameterDirection.Input);
                    lDB.AddParameter("@ReservationID", DbType.Int32, ReservationID, ParameterDirection.Input);
                    lDB.AddParameter("@AccountName", DbType.String, AccountName, ParameterDirection.Input);
                    lDB.AddParameter("@RoomName", DbType.String, RoomName, ParameterDirection.Input);
                    lDB.AddParameter("@PrintRaw", DbType.Boolean, PrintRaw, ParameterDirection.Input);
                    lDB.AddParameter("@UserFirstName", DbType.String, UserFirstName, ParameterDirection.Input);
                    lDB.AddParameter("@UserLastName", DbType.String, UserLastName, ParameterDirection.Input);
                    lDB.AddParameter("@SupervisorID", DbType.Int32, SupervisorID, ParameterDirection.Input);
                    lDB.AddParameter("@ShowDeletedTables", DbType.Boolean, ShowDeletedTables, ParameterDirection.Input);
                    lDB.AddParameter("@InvoiceID", DbType.Int32, InvoiceID, ParameterDirection.Input);
                    lDB.AddParameter("@FailureReason", DbType.String, FailureReason, ParameterDirection.Input);
                    lDB.AddParameter("@ProductsPerPrinterList", DbType.String, ProductsPerPrinterList == null ? null : JsonConvert.SerializeObject(ProductsPerPrinterList), ParameterDirection.Input);
                    lDB.AddParameter("@OrderItems", DbType.String, OrderItems == null ? null : JsonConvert.SerializeObject(OrderItems), ParameterDirection.Input);
                    lDB.AddParameter("@IsVoid", DbType.Boolean, IsVoid, ParameterDirection.Input);
                    lDB.AddParameter("@IsCashDrawer", DbType.Boolean, IsCashDrawer, ParameterDirection.Input);
                    lDB.AddParameter("@CMIsSummaryCashup", DbType.Boolean, CMIsSummaryCashup, ParameterDirection.Input);
                    lDB.AddParameter("@CMUserID", DbType.Int32, CMUserID, ParameterDirection.Input);
                    lDB.AddParameter("@CMStartDate", DbType.DateTime, Utils.SQLSetDatePar(CMStartDate), ParameterDirection.Input);
                    lDB.AddParameter("@CMEndDate", DbType.DateTime, Utils.SQLSetDatePar(CMEndDate), ParameterDirection.Input);
                    lDB.AddParameter("@CMSummaryUserIDs", DbType.String, idText(CMSummaryUserIDs), ParameterDirection.Input);
                    lDB.AddParameter("@CMCashupDate", DbType.DateTime, Utils.SQLSetDatePar(CMCashupDate), ParameterDirection.Input);
                    lDB.AddParameter("@IsStandalone", DbType.Boolean, IsStandalone, ParameterDirection.Input);
                    return lDB.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "Could not save print queue item " + QueueID, ex);
                return false;
            }
        }

        /// <summary>Deletes a job; false when no row was deleted.</summary>
        public static bool Delete(int pQueueID)
        {
            return execute("DELETE FROM SlipQueue WHERE QueueID=@QueueID", pQueueID, null);
        }

        /// <summary>Keeps a job and flags it with the reason it failed to print.</summary>
        public static void PrintFailure(int pQueueID, string pReason)
        {
            execute("UPDATE SlipQueue SET FailureReason=@Reason WHERE QueueID=@QueueID", pQueueID, pReason);
        }

        /// <summary>Reads a JSON column; null or empty gives the default.</summary>
        public static T GetObjectFromJson<T>(string pJson)
        {
            return string.IsNullOrEmpty(pJson) ? default(T) : JsonConvert.DeserializeObject<T>(pJson);
        }

        private static bool execute(string pSql, int pQueueID, string pReason)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pSql);
                    lDB.AddParameter("@QueueID", DbType.Int32, pQueueID, ParameterDirection.Input);
                    lDB.AddParameter("@Reason", DbType.String, pReason, ParameterDirection.Input);
                    return lDB.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LordaliaGeneralError, "Could not update print queue item " + pQueueID, ex);
                return false;
            }
        }

        private static string idText(List<int> pIDs)
        {
            return pIDs == null ? null : string.Join(",", pIDs);
        }
    }
}
