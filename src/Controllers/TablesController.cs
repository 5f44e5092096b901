/*
 * Provides the static operations a point-of-sale screen uses on tabs and tables. These cover
 * loading open and closed tabs, creating, closing, renaming and re-covering a tab, moving its
 * lines to another waiter, splitting, combining, holding and reinstating tabs, and checking
 * whether a tab may be closed. Most methods either delegate to SdhPosTab and SdhTransaction or run
 * SQL against SdPosTabs and SdTransactions through a DatabaseHandler that is opened and disposed
 * within the call. A successful change is usually recorded with
 * ActivityLogsController.AddPosActivity. Most methods log any exception against the active venue
 * and rethrow it wrapped in a new Exception whose InnerException is the original. Lines that carry
 * a Cancel_TransactionID are left out of balances, counts and bulk updates.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using StandalonePOS.Controllers.Remote_Reservation_Controllers;
using SBase;
using SdlUtils;
using System.Data;

namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Has no fields, so it keeps no state between calls; everything it knows is read from the
    /// database, SdlCache or the arguments on each call.
    /// </summary>
    public class TablesController
    {
        #region Tables

        /// <summary>
        /// Returns the current day's open tabs of the requested type, either for every user or only
        /// for the active user, depending on that user's rights.
        /// </summary>
        public static List<SdhPosTabModel> LoadAll(int pActiveUserID, PosTableType pType)
        {
            var posTabs = new List<SdhPosTabModel>();

            try
            {
                // A POS admin, or a user allowed to close other users' tabs, gets -1, which
                // LoadAll and LoadAllClosed pass as the user filter meaning all users; anyone else
                // is limited to their own ID, for example 12 stays 12.
                var lUserID = UsersController.IsPosAdmin(pActiveUserID) || SdhUserSecurity.UserMayExecute(pActiveUserID, SdhSecurity.CloseOtherTab) ? -1 : pActiveUserID;
                const bool lClosedTables = false;
                const bool lIgnoreStartEnd = false;
			
                // Both ends are truncated to midnight, so a current time of 14:30 gives a window
                // from midnight today to midnight tomorrow, one calendar day wide.
                var lStartDate = Methods.GetCurrentDate().Date;
                var lEndDate = Methods.GetCurrentDate().Date.AddDays(1);

                posTabs = SdhPosTab.LoadPosTabs(lClosedTables, lIgnoreStartEnd, lStartDate, lEndDate, lUserID, pActiveUserID, pType);
            }
            catch (Exception e)
            {
                // The log entry and the wrapping exception carry the same text, so a caller's
                // message can be matched to the logged stack trace.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Load Table Info: ", e, false);
                throw new Exception("Could not Load Table Info", e);
            }
            return posTabs;
        }

        /// <summary>
        /// Same one-day window as LoadAll, but with -1 for both the user filter and the active user
        /// and only the Table type, so no security check is made here.
        /// </summary>
        public static List<SdhPosTabModel> LoadOpenTablesForAllUsers()
        {
            try
            {
                var lClosedTables = false;
                var lIgnoreStartEnd = false;
			
                var lStartDate = Methods.GetCurrentDate().Date;
                var lEndDate = Methods.GetCurrentDate().Date.AddDays(1);

                return SdhPosTab.LoadPosTabs(lClosedTables, lIgnoreStartEnd, lStartDate, lEndDate, -1, -1, PosTableType.Table);
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Load Table Info for all users: ", e, false);
                throw new Exception("Could not Load Table Info for all users", e);
            }
        }

        /// <summary>
        /// Thin wrapper whose only addition is the logging and wrapping of a failed load.
        /// </summary>
        public static SdhPosTabModel Load(int pPosTabID)
        {
            try
            {
                return SdhPosTab.Load(pPosTabID);
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Load Table Info: ", e, false);
                throw new Exception("Could not Load Table Info", e);
            }
        }

        /// <summary>
        /// Reports whether the tab's Closed flag is set.
        /// </summary>
        public static bool IsTableClosed(int pPosTabID)
        {
            // Starts as true, so an ID with no row in SdPosTabs is reported as closed rather than
            // open.
            var lClosed = true;

            try
            {
                // The ID is an int, so only a number can reach the statement text.
                var lSql = "SELECT Closed FROM SdPosTabs WHERE PosTabID = " + pPosTabID;

                using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                {
                    lDatabase.CreateCommand(lSql, null);
                    using (var lReader = lDatabase.ExecuteReader())
                    {
                        if (lReader.Read())
                        {
                            lClosed = lDatabase.SQLGetBoolean(lReader, 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Check if Table is closed: ", e, false);
                throw new Exception("Could not Check if Table is closed", e);
            }
            return lClosed;
        }

        /// <summary>
        /// Creates a tab unless an open tab with the same name already exists, and returns the
        /// saved model with a success flag and a message for the user.
        /// </summary>
        public static CreateTableStruct CreateTable(SdhPosTabModel pTable, bool pPermitDuplicates, int pActiveUserID)
        {
            CreateTableStruct lResult = new CreateTableStruct();
            lResult.Table = pTable;
            lResult.Response = true;
            lResult.ResponseMsg = "";

            // Any existing ID is cleared before the save, so the same model cannot be saved over
            // an existing tab's ID.
            lResult.Table.PosTabID = -1;

            // A duplicate name is a normal outcome, not an exception: Response becomes false with
            // a message, and the save block below is skipped.
            if(TableNameExists(lResult.Table.Name, pPermitDuplicates, pActiveUserID))
            {
                lResult.Response = false;
                lResult.ResponseMsg = "Tab/Table already exists! \n Please choose a different table name and try again.";
            }
            try
            {
                if (lResult.Response)
                {
                    // The return value of Save replaces the model, so the ID and Saved flag it
                    // sets are what end up in the result.
                    pTable = SdhPosTab.Save(pTable);
                    if (pTable.Saved)
                    {
                        lResult.Response = true;
                        lResult.Table = pTable;

                        //ActivityLogs
                        ActivityLogsController.AddPosActivity(" - Created", pTable.PosTabID, pTable.UserID);
                    }
                    else
                    {
                        lResult.Response = false;
                        lResult.ResponseMsg = "Error creating new table!";
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Create POS Table: ", e, false);
                throw new Exception("Could not Create POS Table", e);
            }
            return lResult;
        }

        /// <summary>
        /// Marks the tab as closed by the active user now, releases any hold and saves it. On
        /// success it reassigns the originator, optionally invoices, logs and syncs. It contains no
        /// await, so all of this finishes before the returned task completes.
        /// </summary>
        public static async Task<TableSaveStruct> CloseTable(SdhPosTabModel pTable, int pActiveUserID, string pActivityStr, string pLordaliaAPI, bool pSaveInvoice = false)
        {
            TableSaveStruct lResult = new TableSaveStruct { Saved = false, InvoiceID = -1 };
            try
            {
                pTable.Closed_UserID = pActiveUserID;
                pTable.Closed_Date = Methods.GetCurrentDate();
                pTable.Closed = true;
                pTable.IsDeleted = false;
                // Setting HeldByUserID to -1 releases the hold, so CheckHeldByUserID treats a
                // closed tab as free.
                pTable.HeldByUserID = -1;
                pTable = SdhPosTab.Save(pTable);
                lResult.Saved = pTable.Saved;
                if (lResult.Saved)
                {
                    // The task is neither awaited nor observed, so the originator update runs on
                    // the thread pool alongside the invoice creation below, and an exception it
                    // throws never reaches this method's catch.
                    var lTask = Task.Run(() => updateOriginatorUser(pTable.PosTabID, pActiveUserID));

                    // InvoiceID keeps its initial -1 unless an invoice was requested and the save
                    // succeeded.
                    if (pSaveInvoice)
                    {
                        lResult.InvoiceID = InvoicesController.CreateInvoice(pTable, pActiveUserID);
                    }

                    //ActivityLogs
                    ActivityLogsController.AddPosActivity(pActivityStr, pTable.PosTabID, pActiveUserID);

                    // The remote sync is skipped when no API address is supplied, so a blank
                    // string keeps the close local.
                    if (!string.IsNullOrEmpty(pLordaliaAPI))
                    {
                        SyncControllers.SyncUp.SyncUpLocal.SyncTableData(pLordaliaAPI, pTable.PosTabID);
                    }

                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Close POS Table: ", e, false);
                throw new Exception("Could not Close POS Table", e);
            }
            return lResult;
        }

        /// <summary>
        /// Stamps the closing user as Originator_UserID on every uncancelled line of the tab;
        /// CloseTable runs it in the background.
        /// </summary>
        private static void updateOriginatorUser(int pPosTabID, int pActiveUserID)
        {
            try
            {
                using (IDatabase dbConn = DatabaseHandler.GetDatabaseHandler())
                {
                    /*don't update transfers and combines and cancels*/
                    var lCmd = "UPDATE SdTransactions SET Originator_UserID=" + pActiveUserID + " WHERE PosTabID=" + pPosTabID + " AND Cancel_TransactionID IS NULL";
                    dbConn.CreateCommand(lCmd);
                    dbConn.SetCommandTimeout(0); //never timeout since this is background task
                    dbConn.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not updateOriginatorUser: ", e, false);
                throw new Exception("Could not updateOriginatorUser", e);
               
            }
        }

        /// <summary>
        /// Builds a display name for a tab, optionally prefixed by a header and followed by the
        /// cover count. For example, header and covers on, name "5" and covers 4 give "Table : 5
        /// Covers : 4".
        /// </summary>
        public static string GetTableName(bool pIncludeHeader, bool pIncludeCovers = false, int pPosTabID = -1, SdhPosTabModel pPosTab = null)
        {
            var lTablename = "";
            try
            {
                // The ID must be positive even when a model is passed in, so a model with
                // pPosTabID left at -1 yields an empty string.
                if (pPosTabID > 0)
                {
                    // With no model passed, Name and Covers are read from SdPosTabs; a missing row
                    // also leaves the result empty.
                    if (pPosTab == null)
                    {
                        var lSQL = "SELECT Name, Covers FROM SdPosTabs WHERE PosTabID = " + pPosTabID;

                        using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                        {
                            lDatabase.CreateCommand(lSQL, null);
                            using (var lReader = lDatabase.ExecuteReader())
                            {
                                if (lReader.Read())
                                {
                                    if (pIncludeHeader)
                                    {
                                        lTablename = "Table : ";
                                    }
                                    lTablename += lDatabase.SQLGetString(lReader, 0);
                                    if (pIncludeCovers)
                                    {
                                        lTablename = lTablename + "   Covers : " + lDatabase.SQLGetString(lReader, 1);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (pIncludeHeader)
                        {
                            lTablename = "Table : ";
                        }
                        lTablename += pPosTab.Name;
                        if (pIncludeCovers)
                        {
                            lTablename = lTablename + "   Covers : " + pPosTab.Covers;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not get table name: ", e, false);
                throw new Exception("Could not get table name", e);
            }
            return lTablename;
        }

        /// <summary>
        /// Saves the tab, which the caller has already given its new UserID, and then moves the
        /// tab's uncancelled lines to that user.
        /// </summary>
        public static bool ChangeStaff(SdhPosTabModel pPosTab, string pActivity, int pActiveUserID)
        {
            // A null tab returns false without touching the database; every other path that does
            // not throw returns true, whether or not the save reported Saved.
            if (pPosTab == null)
            {
                return false;
            }
            try
            {
                pPosTab = SdhPosTab.Save(pPosTab);

                if (pPosTab.Saved)
                {
                    //ActivityLogs
                    ActivityLogsController.AddPosActivity(pActivity, pPosTab.PosTabID, pActiveUserID);

                    // The lines are updated only after the tab itself saved, so the lines never
                    // point at a user the tab does not have.
                    using (IDatabase dbConn = DatabaseHandler.GetDatabaseHandler())
                    {
                        //Update all transactions to new staff/user
                        //don't update transfers and combines and cancels
                        var lCmd = "UPDATE SdTransactions SET UserID=" + pPosTab.UserID + " WHERE PosTabID=" + pPosTab.PosTabID + " AND Cancel_TransactionID IS NULL";
                        dbConn.CreateCommand(lCmd);
                        dbConn.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Change Table Staff: ", e, false);
                throw new Exception("Could not Change Table Staff", e);
            }
            return true;
        }

        /// <summary>
        /// Says whether the user owns any open tab, on any date.
        /// </summary>
        public static bool UserOpenTableExists(int pUserID)
        {
            // Zero and negative IDs return false without a query.
            if(pUserID <= 0)
            {
                return false;
            }
            try
            {
                if(Utils.CountRows("SdPosTabs", "WHERE UserID="+pUserID + " AND Closed="+ DatabaseHandler.SQLBoolean(false), null) > 0)
                {
                    return true;
                }
            }
            catch(Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Count user open tables: ", e, false);
                throw new Exception("Could not Count user open tables", e);
            }
            return false;
        }

        /// <summary>
        /// Sets the cover count directly in SdPosTabs without loading the model.
        /// </summary>
        public static bool ChangeCovers(int pPosTabID, int pCovers, int pActiveUserID)
        {
            var lChanged = false;
            var lCmd = string.Empty;
            try
            {
                using (IDatabase dbConn = DatabaseHandler.GetDatabaseHandler())
                {
                    lCmd = "UPDATE SdPosTabs SET Covers=" + pCovers + " WHERE PosTabID=" + pPosTabID;
                    dbConn.CreateCommand(lCmd);
                    // An affected row count of zero means no tab has that ID; the method then
                    // returns false and logs no activity.
                    if (dbConn.ExecuteNonQuery() > 0)
                    {
                        ActivityLogsController.AddPosActivity(" - Change Covers", pPosTabID, pActiveUserID);
                        lChanged = true;
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Change Table Covers: ", e, false);
                throw new Exception("Could not Change Table Covers", e);
            }
            return lChanged;
        }

        #endregion

        #region Split Table

        /// <summary>
        /// Moves lines from one tab to a new tab created from the struct's name and covers. A line
        /// with quantity on both sides is cut in two, and a line chosen in full is transferred
        /// whole. Returns false without changing anything when the new tab could not be created.
        /// </summary>
        public static bool SplitPosTable(SplitTableStruct pSplitStruct)
        {
            try
            {
                var lTransferTranIds = new List<int>();

                var lNewPosTab = createSplitTable(pSplitStruct);

                if (lNewPosTab > 0)
                {
                    // Each line is matched by TransactionID to its entry in FromTrans, what stays,
                    // and ToTrans, what moves.
                    foreach (var lTran in pSplitStruct.TransList)
                    {
                        var fTrans = pSplitStruct.FromTrans.FirstOrDefault(F => F.TransactionID == lTran.TransactionID);
                        var tTrans = pSplitStruct.ToTrans.FirstOrDefault(F => F.TransactionID == lTran.TransactionID);

                        // Modifier lines are not split on their own; the modifier transfer further
                        // down moves them with their parent.
                        if (tTrans.ModifierTransactionID > 0)
                        {
                            continue; // should not split off modifiers
                        }

                        // A line still on the source side with no entry on the destination side
                        // stays where it is.
                        if (fTrans.TransactionID > 0 && tTrans.TransactionID <= 0)
                        {
                            continue;
                        }

                        // The line keeps part of its quantity. The original is reduced to the kept
                        // amount, and a new line with the split quantity is created on the new
                        // tab.
                        if (fTrans.TransactionID > 0)
                        {
                            var lQty = Convert.ToInt16(fTrans.Quantity);
                            var uPrice = lTran.AmountInclLevies > 0.0m ? lTran.AmountInclLevies/lTran.Quantity : 0.0m;
                            lTran.Quantity = lQty;
                            lTran.Amount = uPrice > 0.0m ? uPrice * lQty : Convert.ToDecimal(fTrans.Amount);
                            lTran.Tax1 = SdhTaxes.CalculateTax(lTran.Amount, lTran.Tax1ID);

                            // The new line is only created if editing the original saved, so a
                            // failed edit cannot leave the quantity counted on both tabs.
                            var lEditedTran = SdhTransaction.EditTransaction(lTran, "Split Table", pSplitStruct.ActiveUserID,false);
                            
                            if (lEditedTran.Saved)
                            {
                                var lNewTran = lTran;
                                var qty = Convert.ToInt16(tTrans.SplitQty);
                                // An ID of -1 and the new tab's ID make SaveNewTransaction store
                                // this as a separate line on the new tab.
                                lNewTran.TransactionID = -1;
                                lNewTran.Quantity = qty;
                                lNewTran.PosTabID = lNewPosTab;
                                lNewTran.Amount = uPrice > 0.0m ? uPrice * qty : tTrans.UnitPrice * qty;
                                // The new line's levy-inclusive amount is cleared, and its tax is
                                // recalculated from its own amount.
                                lNewTran.AmountInclLevies = 0.0m;
                                lNewTran.Tax1 = SdhTaxes.CalculateTax(lNewTran.Amount, lNewTran.Tax1ID);
                                TransactionsController.SaveNewTransaction(ref lNewTran, -1, -1, lNewTran.ProductID, -1, true, pSplitStruct.ActiveUserID);
                            }
                        }
                        else if (tTrans.TransactionID > 0)
                        {
                            lTransferTranIds.Add(Convert.ToInt32(tTrans.TransactionID));
                        }

                        // This runs on each pass once an ID has been collected, passing the whole
                        // list gathered so far, and then moves any line whose
                        // Modifier_TransactionID points at one of those IDs.
                        if (lTransferTranIds.Count > 0)
                        {
                            SdhTransaction.TransferPOSTrans(lTransferTranIds, lNewPosTab, pSplitStruct.ActiveUserID, pSplitStruct.SuperVisorUserID);
                            //Also get any modifiers linked to the transactions
                            var lTransIds = pSplitStruct.TransList.Where(a => lTransferTranIds.Contains(a.Modifier_TransactionID)).Select(b => b.TransactionID).ToList();

                            if (lTransIds.Count > 0)
                            {
                                SdhTransaction.TransferPOSTrans(lTransIds, lNewPosTab, pSplitStruct.ActiveUserID, pSplitStruct.SuperVisorUserID);
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not split pos table: ", e, false);
                throw new Exception("Could not split pos table", e);
            }
            return false;
        }

        /// <summary>
        /// Saves an empty tab for a split, owned by the active user with no contact, account or
        /// rooms, and returns its ID.
        /// </summary>
        private static int createSplitTable(SplitTableStruct pSplitStruct)
        {
            var lNewPosTab = new SdhPosTabModel();
            try
            {
                // A blank name or a cover count of zero or below gives -1, which SplitPosTable
                // treats as failure.
                if (string.IsNullOrEmpty(pSplitStruct.NewName) || pSplitStruct.NewCovers <= 0)
                {
                    return -1;
                }
                lNewPosTab.Name = pSplitStruct.NewName;
                lNewPosTab.Covers = pSplitStruct.NewCovers;
                lNewPosTab.UserID = pSplitStruct.ActiveUserID;
                lNewPosTab.ContactID = -1;
                lNewPosTab.AccountID = -1;
                lNewPosTab.Rooms = new List<int>();
                lNewPosTab = SdhPosTab.Save(lNewPosTab);
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not create split table from struct: ", e, false);
                throw new Exception("Could not create split table from struct", e);
            }
            return lNewPosTab.PosTabID;
        }

        #endregion

        #region Combine Tables

        /// <summary>
        /// Lists open tabs, other than the given one, that it could be combined with, sorted by
        /// name and limited to one user when pUserID is positive.
        /// </summary>
        public static List<CombineTableListStruct> GetCombineTableList(int pPosTabID, int pUserID)
        {
            var lTables = new List<CombineTableListStruct>();
            try
            {
                var lCmd = "SELECT PosTabID, Name, UserID FROM SdPosTabs WHERE Closed=" + DatabaseHandler.SQLBoolean(false) + " AND PosTabID<>" + pPosTabID;
                if (pUserID > 0)
                {
                    lCmd += " AND UserID=" + pUserID;
                }
                lCmd += " ORDER BY Name";
                using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                {
                    lDatabase.CreateCommand(lCmd);
                    using (var lReader = lDatabase.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            var lTable = new CombineTableListStruct();
                            lTable.PosTabID = lDatabase.SQLGetId(lReader, 0);
                            lTable.UserID = lDatabase.SQLGetId(lReader, 2);
                            // When all users are listed, the owner's names are appended, as in
                            // "Bar 2 (first last)", so tabs with the same name can be told apart;
                            // each row looks the user up twice.
                            if (pUserID <= 0)
                            {
                                lTable.Name = lDatabase.SQLGetString(lReader, 1) + " (" + SdlUser.GetUserFromUserID(lDatabase.SQLGetId(lReader, 2)).Firstname + " " + SdlUser.GetUserFromUserID(lDatabase.SQLGetId(lReader, 2)).Lastname + ")";
                            }
                            else
                            {
                                lTable.Name = lDatabase.SQLGetString(lReader, 1);
                            }
                            lTables.Add(lTable);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not get combine tables list: ", e, false);
                throw new Exception("Could not get combine tables list", e);
            }
            return lTables;
        }

        /// <summary>
        /// Delegates the merge to SdhTransaction.CombinePOSTables and logs the source table's name
        /// against the destination tab only when that call returns true.
        /// </summary>
        public static bool CombineTables(int pOldTabID, int pNewTabID, string pTableName, int pActiveUserID)
        {
            try
            {
                if (SdhTransaction.CombinePOSTables(pOldTabID, pNewTabID, pActiveUserID))
                {
                    ActivityLogsController.AddPosActivity("Combined Table with - Table : " + pTableName, pNewTabID, pActiveUserID);
                    return true;
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Combine Tables: ", e, false);
                throw new Exception("Could not Combine Tables", e);
            }
            return false;
        }

        #endregion

        #region HeldByUserID

        /// <summary>
        /// Returns the name of whoever holds the tab when the active user may not take it, or an
        /// empty string when they may. Nothing here is wrapped in try/catch, so load failures reach
        /// the caller unwrapped.
        /// </summary>
        public static string CheckHeldByUserID(int pPosTabID, int pActiveUserID, string pTerminalNo)
        {
            var lPosTab = SdhPosTab.Load(pPosTabID);
            if (lPosTab.HeldByUserID <= 0)
            {
                return string.Empty;
            }
            // A hold by the same user still blocks when the tab was opened on another terminal.
            // For example, held by user 7 with OpenTerminalID "T2", user 7 on "T1" gets their own
            // name back. An empty OpenTerminalID lets the holder in from any terminal.
            if (lPosTab.HeldByUserID != pActiveUserID || (lPosTab.HeldByUserID == pActiveUserID && !string.IsNullOrEmpty(lPosTab.OpenTerminalID) && lPosTab.OpenTerminalID.Trim() != pTerminalNo.Trim()))
            {
                return SdlUser.GetUserFirstLastName(lPosTab.HeldByUserID);
            }
            return string.Empty;
        }

        /// <summary>
        /// Queues the hold change and returns at once; true means only that the IDs were valid and
        /// the thread started, not that the update succeeded.
        /// </summary>
        public static bool ChangeHeldByUserID(int pPosTabID, bool pTakeHold, int pActiveUserID)
        {
            if (pPosTabID <= 0 || pActiveUserID <= 0)
            {
                return false;
            }
            // IsBackground lets the process exit without waiting for the update, and BelowNormal
            // priority keeps it behind the UI thread.
            var lThread = new System.Threading.Thread(delegate () { SdhPosTab.UpdateHeldByUserID(pPosTabID, pTakeHold, pActiveUserID);}) { IsBackground = true, Priority = System.Threading.ThreadPriority.BelowNormal };
            lThread.Start();
            return true;
        }

        #endregion

        #region Closed Tables

        /// <summary>
        /// Loads closed tables for the active user, or for everyone if they have the rights,
        /// optionally limited to a date range.
        /// </summary>
        public static List<SdhPosTabModel> LoadAllClosed(int pActiveUserID, ClosedSearchStruct pSearchInfo)
        {
            var posTabs = new List<SdhPosTabModel>();

            try
            {
                var lUserID = UsersController.IsPosAdmin(pActiveUserID) || SdhUserSecurity.UserMayExecute(pActiveUserID, SdhSecurity.CloseOtherTab) ? -1 : pActiveUserID;
                const bool lClosedTables = true;
                // When ByClosed is false, the dates are still computed but passed with the ignore
                // flag set.
                var lIgnoreStartEnd = !pSearchInfo.ByClosed;
			
                var lStartDate = pSearchInfo.StartDate.Date;
                // One day is added so that the end date is included in full. For example, a search
                // from the 1st to the 3rd spans midnight on the 1st to midnight on the 4th.
                var lEndDate = pSearchInfo.EndDate.Date.AddDays(1);

                posTabs = SdhPosTab.LoadPosTabs(lClosedTables, lIgnoreStartEnd, lStartDate, lEndDate, lUserID, pActiveUserID, PosTableType.Table);
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Load Closed Table Info: ", e, false);
                throw new Exception("Could not Load Closed Table Info", e);
            }
            return posTabs;
        }

        /// <summary>
        /// Checks for an open tab with the same name, comparing the trimmed name with single quotes
        /// doubled.
        /// </summary>
        public static bool TableNameExists(string pTableName, bool pPermitDuplicates, int pActiveUserID)
        {
            try
            {
                // With pPermitDuplicates set, only the active user's tabs are searched, so
                // different users may reuse a name. A null name throws inside the try and is
                // rethrown wrapped.
                if (Utils.CountRows("SdPosTabs", "WHERE Closed=" + DatabaseHandler.SQLBoolean(false) + " AND Name='" + pTableName.Replace("'", "''").Trim() + "'" + (pPermitDuplicates ? " AND UserID=" + pActiveUserID : ""), null) > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not check for duplicate table names: ", e, false);
                throw new Exception("Could not check for duplicate table names", e);
            }
            return false;
        }

        /// <summary>
        /// Renames a tab using a bound parameter, with null stored as an empty string; it makes no
        /// duplicate check, so callers use TableNameExists first when that matters.
        /// </summary>
        public static bool UpdateTableName(string pTableName, int pPOSTabID, int pActiveUserID)
        {
            var lSql = string.Empty;
            var lUpdated = false;
            try
            {
                using (IDatabase dbConn = DatabaseHandler.GetDatabaseHandler())
                {
                    lSql = "UPDATE SdPosTabs SET Name=@Name WHERE PosTabID=" + pPOSTabID;
                    dbConn.CreateCommand(lSql);
                    dbConn.AddParameter("@Name", DbType.String, pTableName ?? string.Empty, ParameterDirection.Input);
                    if (dbConn.ExecuteNonQuery() > 0)
                    {
                        ActivityLogsController.AddPosActivity(" - Changed Table Name", pPOSTabID, pActiveUserID);
                        lUpdated = true;
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update POS Table Name: ", e, false);
                throw new Exception("Could not update POS Table Name", e);
            }
            return lUpdated;
        }

        /// <summary>
        /// Sums the amounts of the tab's uncancelled lines that are not charged to a reservation or
        /// an account, which is the amount still to be settled at the till; an ID of zero or below
        /// gives 0.
        /// </summary>
        public static decimal GetTabBalanceFromDatabase(int pPosTabID)
        {
            var lBal = 0.0m;

            try
            {
                if (pPosTabID > 0)
                {
                    var lSQL = "SELECT SUM(Amount) FROM SdTransactions WHERE PosTabID=" + pPosTabID + " AND Cancel_TransactionID IS NULL AND SdTransactions.ReservationID IS NULL AND SdTransactions.AccountID IS NULL";
                    using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDatabase.CreateCommand(lSQL, null);
                        using (var lReader = lDatabase.ExecuteReader())
                        {
                            // SUM returns a single row, so the loop sets the balance at most once.
                            while (lReader.Read())
                            {
                                lBal = lDatabase.SQLGetDecimal(lReader, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not get table balance from database: ", e, false);
                throw new Exception("Could not get table balance from database", e);
            }
            return lBal;
        }

        #endregion
        
        #region Reinstate Closed tables
        /// <summary>
        /// A tab may not be reinstated when the ESD interface is active, or when any uncancelled
        /// line already has a MonthEndId, an export ID or a SalesReconID.
        /// </summary>
        public static bool MayReinstateTable(int pPosTabID)
        {
            if(SdlCache.Interfaces.ESDActive)
            {
                return false;
            }

            return !Utils.RowsExist("SdTransactions", "PosTabId", "WHERE PosTabId="+pPosTabID+" AND Cancel_TransactionId IS NULL AND (MonthEndId IS NOT NULL OR Pastel_ExportId IS NOT NULL OR SalesReconID IS NOT NULL)");           
        }

        /// <summary>
        /// Reopens a closed tab after several checks. It refuses on a name clash or a remote-system
        /// refusal, then handles any invoice, saves the tab and turns eligible account or
        /// reservation lines back into cash sales.
        /// </summary>
        public static POSResponseStruct ReinstateClosedTable(int pPosTabID, int pActiveUserID)
        {
            var lResponse = new POSResponseStruct { Result = true, ResponseMessage = "" };

            //Re-Instate can be done from another signed in user
            var lPosTab = SdhPosTab.Load(pPosTabID);

            // Refuses when the active user already has an open tab with that name, since the
            // reopened tab would duplicate it.
            if(Utils.CountRows("SdPosTabs", "WHERE Closed="+ DatabaseHandler.SQLBoolean(false)+ " AND UserID="+pActiveUserID + " AND Name='" +lPosTab.Name.Trim().Replace("'", "''")+"'" , null) > 0)
            {
                lResponse.ResponseMessage = "Tab/Table already exists !";
                lResponse.Result = false;
                return lResponse;
            }

            // The remote checks run before the try, so failures here, and in the load and count
            // above, reach the caller unwrapped.
            var lRemoteRes = RemoteReservationsWrapper.GetRemoteReservations();

            if (lRemoteRes.IsActive())
            {
                // Tabs of this remote system type are never reinstated.
                if (lRemoteRes.SystemType == RemoteResTypeEnum.NightsBridge)
                {
                    lResponse.ResponseMessage = "NightsBridge tables may not be re-instated.";
                    lResponse.Result = false;
                    return lResponse;
                }

                if (lRemoteRes.SystemType == RemoteResTypeEnum.Lordalia)
                {
                    var lLordaliaRemoteRes = new LordaliaRemoteReservationsController();
                    // ReverseBatch takes the tab by ref and may change it; the method stops if the
                    // remote system could not be reached.
                    if (!lLordaliaRemoteRes.ReverseBatch(ref lPosTab, pActiveUserID))
                    {
                        lResponse.ResponseMessage = "Client could not connect to Remote System!";
                        lResponse.Result = false;
                        return lResponse;
                    }
                }
            }

            try
            {
                var lInvoiced = false;
                var lSql = string.Empty;
                var lDT = new DataTable();
                var lDsRes = new DataSet();
              
                // These reservation lines only decide below whether an invoice blocks the
                // reinstatement.
                lSql = "SELECT ReservationID FROM SdTransactions WHERE PosTabID = " + pPosTabID + " AND ReservationID IS NOT NULL";

                using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                {
                    lDatabase.CreateCommand(lSql);
                    lDatabase.SetCommandTimeout(0);
                    using (var lAdapter = lDatabase.CreateAdapter())
                    {
                        lAdapter.Fill(lDsRes);
                        if (lDsRes.Tables.Count > 0)
                        {
                            lDT = lDsRes.Tables[0];
                        }
                    }
                }

                // TOP 1 means the loop runs at most once, for the first uncancelled invoice linked
                // to any uncancelled line of the tab.
                lSql = "SELECT TOP 1 I.InvoiceID FROM SdInvoices I WHERE I.IsCancelled=" + DatabaseHandler.SQLBoolean(false) +
                       " AND I.InvoiceID IN (SELECT X.InvoiceID FROM SxInvoiceTransaction X WHERE X.IsCancelled="+ DatabaseHandler.SQLBoolean(false) +" AND X.TransactionID IN " +
                           "(SELECT T.Transactionid FROM SdTransactions T WHERE Cancel_TransactionID IS NULL AND T.PosTabID=" + pPosTabID + "))";

                using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                {
                    lDatabase.CreateCommand(lSql);
                    using (var lReader = lDatabase.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            var lInvoiceID = lDatabase.SQLGetId(lReader, 0);
                            // An invoice blocks only when the tab also has reservation lines; the
                            // user must cancel it first, and the tab stays closed.
                            if (lInvoiceID > 0 && lDT != null && lDT.Rows.Count > 0)
                            {
                                lResponse.ResponseMessage = "This table has been invoiced on invoice #" + lInvoiceID + ".Please cancel the invoice first !";
                                lResponse.Result = false;
                                lInvoiced = true;
                            }
                            else
                            {
                                //Void Invoice
                                var lInvoice = SdhInvoice.Load(lInvoiceID);
                                // Otherwise the invoice is voided and the tab is reopened here,
                                // which is why lInvoiced is set even though the invoice no longer
                                // stands.
                                SdhInvoice.VoidInvoice(ref lInvoice, lInvoiceID, "POS table re-instated", pActiveUserID, false);

                                lInvoiced = true;
                                lPosTab.Closed = false;
                                lPosTab.Closed_UserID = -1;
                                // Closed_Date is reset to the smallest value a SQL Server datetime
                                // accepts instead of null.
                                lPosTab.Closed_Date = SqlDateTime.MinValue.Value;
                                lResponse.ResponseMessage = "POS table re-instated";
                                lResponse.Result = true;
                            }
                        }
                    }
                }

                // Refused: the tab stays closed and its lines unchanged.
                if (!lResponse.Result)
                {
                    return lResponse;
                }

                //Not really invoiced, so continue and update the posTab
                if (!lInvoiced)
                {
                    lPosTab.Closed = false;
                    lPosTab.Closed_UserID = -1;
                    lPosTab.Closed_Date = SqlDateTime.MinValue.Value;
                }
                // The tab is saved in every path that reaches here, including after ReverseBatch
                // changed it.
                lPosTab = SdhPosTab.Save(lPosTab);
                if (lPosTab.Saved)
                {
                    ActivityLogsController.AddPosActivity("- re-instated", lPosTab.PosTabID,pActiveUserID);
                    // Only lines charged to a reservation, a confirmed reservation or an account
                    // are reverted.
                    var lTrans = SdhTransaction.LoadTransactions("WHERE PosTabID=" + lPosTab.PosTabID + " AND Cancel_TransactionID IS NULL AND (ReservationID IS NOT NULL OR Conf_ReservationID IS NOT NULL OR AccountID IS NOT NULL)");
                    if (lTrans != null && lTrans.Count > 0)
                    {
                        foreach (var lTran in lTrans)
                        {
                            // A line is left alone once it has been invoiced, reconciled, closed
                            // into a month end or exported, going by both its own fields and
                            // IsInvoiced.
                            if (lTran.InvoiceID <= 0 && lTran.SalesReconID <= 0 && lTran.MonthEndID <= 0 && lTran.Pastel_ExportID <= 0 && !SdhTransaction.IsInvoiced(lTran.TransactionID))
                            {
                                // The export column is read again from the database, in addition
                                // to the model's Pastel_ExportID.
                                if (Utils.CountRows("SdTransactions", "WHERE Pastel_ExportID IS NOT NULL AND TransactionID = " + lTran.TransactionID) <= 0)
                                {
                                    // The chained assignment sets all four links to -1 at once,
                                    // and the line becomes a cash sale on the reopened tab.
                                    lTran.ReservationID = lTran.ConfResID = lTran.AccountID = lTran.ContactID = -1;
                                    lTran.IsCashSale = true;
                                    SdhTransaction.EditTransaction(lTran, "POS table re-instated", pActiveUserID, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not re-instate table: ", e, false);
                throw new Exception("Could not re-instate table", e);
            }
            return lResponse;
        }
        #endregion

        #region Predefined Tables
        /// <summary>
        /// Reloads the predefined tables on every call and replaces the cached list, so the cache
        /// is only as fresh as the last call.
        /// </summary>
        public static List<PredefinedTableModel> GetPredefinedTables()
        {
            SdlCache.PredefinedTables = PredefinedTable.LoadAll();
            return SdlCache.PredefinedTables;
        }
        #endregion

        #region Seperator Indexes
        /// <summary>
        /// Stores the tab's separator positions as a comma-separated string. For example, [2, 5, 9]
        /// becomes "2,5,9"; a null or empty list stores an empty string rather than skipping the
        /// update.
        /// </summary>
        public static bool UpdatePosSeperatorIndexes(SdhPosTabModel pTable)
        {
            //Ignore closed column as it should only happen on non closed table
            var lSql = string.Empty;
            var lUpdated = false;
            try
            {
                var lSepIndex = string.Empty;
                if (pTable.SeparatorIndexes != null)
                {
                    foreach (var val in pTable.SeparatorIndexes)
                    {
                        lSepIndex += val + ",";
                    }
                    if (!string.IsNullOrEmpty(lSepIndex))
                    {
                        // Removes the trailing comma that the loop leaves after the last value.
                        lSepIndex = lSepIndex.Remove(lSepIndex.Length - 1);
                    }
                }
                

                using (IDatabase dbConn = DatabaseHandler.GetDatabaseHandler())
                {
                    // The value is turned into SQL text by Tables.SQLString for that column, not
                    // bound as a parameter.
                    lSql = "UPDATE SdPosTabs SET SeparatorIndexes=" + Tables.SQLString("SdPosTabs", "SeparatorIndexes", lSepIndex) + " WHERE PosTabID=" + pTable.PosTabID;
                    dbConn.CreateCommand(lSql);
                    if (dbConn.ExecuteNonQuery() > 0)
                    {
                        lUpdated = true;
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not Update Pos Seperator Indexes: ", e, false);
                throw new Exception("Could not Update Pos Seperator Indexes", e);
            }
            return lUpdated;
        }
        #endregion
        
        #region Table Transactions Check

        /// <summary>
        /// True when the tab has at least one uncancelled line; an ID of zero or below gives false
        /// without a query.
        /// </summary>
        public static bool HasTransactions(int pPosTabID)
        {
            var lHasTrans = false;

            try
            {
                if (pPosTabID > 0)
                {
                    var lSql = "SELECT COUNT(TransactionID) FROM SdTransactions WHERE PosTabID=" + pPosTabID + " AND Cancel_TransactionID IS NULL";
                    using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDatabase.CreateCommand(lSql);
                        using (var lReader = lDatabase.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lHasTrans = lDatabase.SQLGetId(lReader, 0) > 0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not check table transactions exist: ", e, false);
                throw new Exception("Could not check table transactions exist", e);
            }
            return lHasTrans;
        }

        /// <summary>
        /// A tab may close only when it has no reservation link and its till balance is exactly
        /// zero. It stays false for an ID of zero or below or when no count row is read.
        /// </summary>
        public static bool MayCloseTable(int pPosTabID)
        {
            var lMayClose = false;

            try
            {
                if (pPosTabID <= 0)
                {
                    return lMayClose;
                }

                //Check table links

                if (RemoteReservationsWrapper.GetRemoteReservations().IsActive())
                {
                    var lSql =
                    "SELECT COUNT(*) FROM SdPosTabs WHERE PosTabID=@PosTabID AND (ExternalReservationID IS NOT NULL)";

                    using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDatabase.CreateCommand(lSql);
                        lDatabase.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                        using (var lReader = lDatabase.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lMayClose = lDatabase.SQLGetId(lReader, 0) <= 0;
                            }
                        }
                    }
                }
                else
                {
                    // Without remote reservations, any uncancelled line charged to a reservation
                    // keeps the tab open.
                    const string lSql =
                        "SELECT COUNT(*) FROM SdTransactions WHERE PosTabID = @PosTabID AND ReservationID IS NOT NULL AND Cancel_TransactionID IS NULL";
                    using (var lDatabase = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDatabase.CreateCommand(lSql);
                        lDatabase.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                        using (var lReader = lDatabase.ExecuteReader())
                        {
                            if (lReader.Read())
                            {
                                lMayClose = lDatabase.SQLGetId(lReader, 0) <= 0;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not check MayCloseTable: ", e, false);
                throw new Exception("Could not check MayCloseTable", e);
            }

            // The balance check runs outside the try, so its own logging and wrapping apply. For
            // example, a 50 sale and a -50 payment give 0 and allow the close, while reservation
            // and account lines are left out of the sum.
            if (lMayClose)
            {
                lMayClose = (GetTabBalanceFromDatabase(pPosTabID) == 0.0m);
            }
            return lMayClose;
        }

        #endregion

    }
}
