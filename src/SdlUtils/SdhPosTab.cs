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
    /// Reads and writes POS tabs (table SdPosTabs).
    /// </summary>
    public static partial class SdhPosTab
    {
        /// <summary>The SdPosTabs columns a tab is read with, in the order readPosTab reads them.</summary>
        private const string cColumns = "PosTabID, StandalonePosTabID, UserID, Closed_UserID, HeldByUserID, AccountID, ContactID, ExternalReservationID, " +
            "ExternalResContactID, ExternalResAccountID, ExternalAccountID, OnlineOrderID, Covers, Name, SeparatorIndexes, OpenTerminalID, " +
            "BuyerAddress, BuyerLPONumber, BuyerRegName, BuyerTaxAccName, BuyerTPIN, Closed, IsDeleted, Closed_Date, DateCreated, PosSyncedDate";

        /// <summary>Loads a tab by its ID; for a tab that does not exist, a new tab whose PosTabID is 0.</summary>
        public static SdhPosTabModel Load(int pPosTabID)
        {
            return SdlCache.LoadList("SELECT " + cColumns + " FROM SdPosTabs WHERE PosTabID=@ID", readPosTab, ("@ID", pPosTabID)).FirstOrDefault() ?? new SdhPosTabModel();
        }

        /// <summary>
        /// Inserts the tab, with the next SdPosTabs ID, when PosTabID is not set, else updates it
        /// (all but DateCreated); returns the tab to use afterwards, with Saved set (a new tab that
        /// could not be saved keeps PosTabID -1). IDs of 0 or less are saved as NULL.
        /// </summary>
        public static SdhPosTabModel Save(SdhPosTabModel pPosTab)
        {
            bool lNew = pPosTab.PosTabID <= 0;
            try
            {
                if (lNew)
                {
                    pPosTab.PosTabID = SdlSequence.GetNextValue("SdPosTabs");
                    if (pPosTab.DateCreated == DateTime.MinValue)
                    {
                        pPosTab.DateCreated = Methods.GetCurrentDate();
                    }
                }
                string[] lColumns = cColumns.Split(", ");
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(lNew ? "INSERT INTO SdPosTabs (" + cColumns + ") VALUES (" + string.Join(", ", lColumns.Select(c => "@" + c)) + ")"
                        : "UPDATE SdPosTabs SET " + string.Join(", ", lColumns.Skip(1).Where(c => c != "DateCreated").Select(c => c + "=@" + c)) + " WHERE PosTabID=@PosTabID");
                    object[] lValues = columnValues(pPosTab);
                    for (int i = 0; i < lColumns.Length; i++)
                    {
                        lDB.AddParameter("@" + lColumns[i], i >= 23 ? DbType.DateTime : i >= 21 ? DbType.Boolean : i >= 13 ? DbType.String : DbType.Int32, lValues[i], ParameterDirection.Input);
                    }
                    pPosTab.Saved = lDB.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save POS tab " + pPosTab.Name, ex);
                pPosTab.Saved = false;
                if (lNew)
                {
                    pPosTab.PosTabID = -1;
                }
            }
            return pPosTab;
        }

        /// <summary>
        /// Open (or closed) tabs, by name; pUserID -1 means every user's. Unless pIgnoreStartEnd,
        /// only tabs created (closed tabs: closed) from pStartDate up to pEndDate are given.
        /// pActiveUserID and pType (tables are the only type) do not narrow the list.
        /// </summary>
        public static List<SdhPosTabModel> LoadPosTabs(bool pClosed, bool pIgnoreStartEnd, DateTime pStartDate, DateTime pEndDate, int pUserID, int pActiveUserID, PosTableType pType)
        {
            string lDateColumn = pClosed ? "Closed_Date" : "DateCreated";
            string lSql = "SELECT " + cColumns + " FROM SdPosTabs WHERE Closed=" + DatabaseHandler.SQLBoolean(pClosed) + (pUserID > 0 ? " AND UserID=@UserID" : "") +
                (pIgnoreStartEnd ? "" : " AND " + lDateColumn + ">=@StartDate AND " + lDateColumn + "<@EndDate") + " ORDER BY Name";
            return SdlCache.LoadList(lSql, readPosTab, ("@UserID", pUserID), ("@StartDate", pStartDate), ("@EndDate", pEndDate));
        }

        /// <summary>A tab's name; "" for an unknown tab.</summary>
        public static string GetName(int pPosTabID)
        {
            return Load(pPosTabID).Name ?? "";
        }

        /// <summary>The user holding a tab; -1 when none does.</summary>
        public static int GetHeldByUserID(int pPosTabID)
        {
            SdhPosTabModel lPosTab = Load(pPosTabID);
            return lPosTab.PosTabID > 0 ? lPosTab.HeldByUserID : -1;
        }

        /// <summary>Takes the hold of a user on a tab, or releases it when that user holds it.</summary>
        public static void UpdateHeldByUserID(int pPosTabID, bool pTakeHold, int pUserID)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pTakeHold ? "UPDATE SdPosTabs SET HeldByUserID=@UserID WHERE PosTabID=@PosTabID"
                        : "UPDATE SdPosTabs SET HeldByUserID=NULL WHERE PosTabID=@PosTabID AND HeldByUserID=@UserID");
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID, ParameterDirection.Input);
                    lDB.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update the hold on POS tab " + pPosTabID, ex);
            }
        }

        /// <summary>The values of a tab's cColumns, in their order: IDs of 0 or less and unset dates as null.</summary>
        private static object[] columnValues(SdhPosTabModel pPosTab)
        {
            return new object[] { pPosTab.PosTabID, Utils.SQLSetIdPar(pPosTab.StandalonePosTabID), Utils.SQLSetIdPar(pPosTab.UserID), Utils.SQLSetIdPar(pPosTab.Closed_UserID), Utils.SQLSetIdPar(pPosTab.HeldByUserID),
                Utils.SQLSetIdPar(pPosTab.AccountID), Utils.SQLSetIdPar(pPosTab.ContactID), Utils.SQLSetIdPar(pPosTab.ExternalReservationID), Utils.SQLSetIdPar(pPosTab.ExternalResContactID),
                Utils.SQLSetIdPar(pPosTab.ExternalResAccountID), Utils.SQLSetIdPar(pPosTab.ExternalAccountID), Utils.SQLSetIdPar(pPosTab.OnlineOrderID), pPosTab.Covers, pPosTab.Name,
                pPosTab.SeparatorIndexes == null ? "" : string.Join(",", pPosTab.SeparatorIndexes), pPosTab.OpenTerminalID,
                pPosTab.BuyerAddress, pPosTab.BuyerLPONumber, pPosTab.BuyerRegName, pPosTab.BuyerTaxAccName, pPosTab.BuyerTPIN,
                pPosTab.Closed, pPosTab.IsDeleted, Utils.SQLSetDatePar(pPosTab.Closed_Date), Utils.SQLSetDatePar(pPosTab.DateCreated), Utils.SQLSetDatePar(pPosTab.PosSyncedDate) };
        }

        /// <summary>A tab from the columns of cColumns.</summary>
        private static SdhPosTabModel readPosTab(IDatabase pDB, DbDataReader pReader)
        {
            return new SdhPosTabModel
            {
                PosTabID = pDB.SQLGetId(pReader, 0), StandalonePosTabID = pDB.SQLGetId(pReader, 1), UserID = pDB.SQLGetId(pReader, 2), Closed_UserID = pDB.SQLGetId(pReader, 3),
                HeldByUserID = pDB.SQLGetId(pReader, 4), AccountID = pDB.SQLGetId(pReader, 5), ContactID = pDB.SQLGetId(pReader, 6), ExternalReservationID = pDB.SQLGetId(pReader, 7),
                ExternalResContactID = pDB.SQLGetId(pReader, 8), ExternalResAccountID = pDB.SQLGetId(pReader, 9), ExternalAccountID = pDB.SQLGetId(pReader, 10),
                OnlineOrderID = pDB.SQLGetId(pReader, 11), Covers = Math.Max(pDB.SQLGetId(pReader, 12), 0), Name = pDB.SQLGetString(pReader, 13),
                SeparatorIndexes = SdlCache.ToIDList(pDB.SQLGetString(pReader, 14)), OpenTerminalID = pDB.SQLGetString(pReader, 15), BuyerAddress = pDB.SQLGetString(pReader, 16),
                BuyerLPONumber = pDB.SQLGetString(pReader, 17), BuyerRegName = pDB.SQLGetString(pReader, 18), BuyerTaxAccName = pDB.SQLGetString(pReader, 19),
                BuyerTPIN = pDB.SQLGetString(pReader, 20), Closed = pDB.SQLGetBoolean(pReader, 21), IsDeleted = pDB.SQLGetBoolean(pReader, 22),
                Closed_Date = pDB.SQLGetDateTime(pReader, 23), DateCreated = pDB.SQLGetDateTime(pReader, 24), PosSyncedDate = pDB.SQLGetDateTime(pReader, 25),
                Rooms = new List<int>()
            };
        }
    }
}
