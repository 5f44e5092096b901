/*
 * Static queries that build POS-facing views of reservations: lists of parties that charges can be
 * posted to, room tags, unprocessed products and room names. LoadPOSPostReservations does most of
 * the work: it reads one SQL row per reservation contact and expands it into ReserTagInfo entries
 * for each eligible account and contact, with an extra bill-account query for conference
 * reservations. Several queries accept reservation status 2, and also status 4 when the active
 * venue's ActiveOutsInPOS flag is set. The product methods rely on SdhPosTab and the SdlCache
 * product list. Query failures are mostly logged with CustomLogger and rethrown, while
 * CheckIfReservationProductsExist turns any exception into false.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Logging;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;
using SdlUtils;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Infrastructure.Common.Models;
using Base;

namespace StandalonePOS.Controllers
{
    public class ReservationsController
    {
        /// <summary>
        /// Builds the list of parties a POS charge can be posted to. Each entry carries the
        /// reservation ID, dates, a room label and an account and/or contact. A pFilterResID above
        /// zero limits the query to that reservation; zero or less returns every matching
        /// reservation.
        /// </summary>
        public static List<ReserTagInfo> LoadPOSPostReservations(int pFilterResID)
        {
            List<ReserTagInfo> list = new List<ReserTagInfo>();
            try
            {
                // Rows are read by position, so column order matters: 0 reservation ID, 1
                // IsConference, 2-3 product name and description, 4-5 dates, 6 reservation
                // contact, 7-9 other, agent and second-agent accounts, 10 group name, 11-12
                // contact first and last name, 13-15 block flags of those three accounts, 16 block
                // flag of the reservation's own contact, 17 Account_ContactID, 18 IsTentative.
                // Only active, unblocked, non-tentative reservations that are not conference rooms
                // qualify, and non-conference ones only through contacts marked HaveAccount.
                string lSql = "SELECT SdReservations.ReservationID,SdReservations.IsConference,SdlProducts.Name,SdlProducts.Description,SdReservations.DateArrival,SdReservations.DateDepart,SxReservationContacts.ContactID,SdReservations.Other_AccountID,SdReservations.Agent_AccountID,SdReservations.Agent2_AccountID,SdReservations.GroupName,(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),(SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SxReservationContacts.ContactID),(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) WHERE AccountID = SdReservations.Other_AccountID) AS BlockOtherFromPOS,(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) WHERE AccountID = SdReservations.Agent_AccountID) AS BlockAgentFromPOS,(SELECT BlockPOS FROM " + SdlCache.GetSharedTableName("SdAccounts") + " WITH (NOLOCK) WHERE AccountID = SdReservations.Agent2_AccountID) AS BlockAgent2FromPOS,(SELECT BlockFromPOS FROM " + SdlCache.GetSharedTableName("SdContacts") + " WITH (NOLOCK) WHERE ContactID = SdReservations.ContactID) AS BlockContactFromPOS,SdReservations.Account_ContactID ,SdReservations.IsTentative FROM SdReservations WITH (NOLOCK) INNER JOIN SxReservationContacts ON SxReservationContacts.ReservationID=SdReservations.ReservationID FULL OUTER JOIN SdlProducts ON SdlProducts.ProductID=SdReservations.ProductID WHERE SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(value: true) + " AND SdReservations.IsConfRoom=" + DatabaseHandler.SQLBoolean(value: false) + " AND SdReservations.POSBlock=" + DatabaseHandler.SQLBoolean(value: false) + " AND SdReservations.IsTentative=" + DatabaseHandler.SQLBoolean(value: false) + " AND (SdReservations.IsConference=" + DatabaseHandler.SQLBoolean(value: true) + " OR (SdReservations.IsConference=" + DatabaseHandler.SQLBoolean(value: false) + " AND SxReservationContacts.HaveAccount=" + DatabaseHandler.SQLBoolean(value: true) + "))";
                // Status 2 only, or 2 and 4 when the venue's ActiveOutsInPOS flag is set.
                lSql = ((!SdlCache.ActiveVenue.ActiveOutsInPOS) ? (lSql + " AND SdReservations.ReservationStatusID=" + 2.ToString()) : (lSql + " AND (SdReservations.ReservationStatusID=" + 2.ToString() + " OR SdReservations.ReservationStatusID=" + 4.ToString() + ")"));
                if (pFilterResID > 0)
                {
                    lSql = lSql + " AND SdReservations.ReservationID=" + pFilterResID;
                }
                // Numeric product names are left-padded with zeros to 21 characters so they sort
                // by value: "9" becomes twenty zeros then 9, which sorts before the padded "10".
                // Other names sort by their first 21 characters.
                lSql += "  ORDER BY Case When IsNumeric(SdlProducts.Name) = 1 then Right(Replicate('0',21) + SdlProducts.Name, 21) When IsNumeric(SdlProducts.Name) = 0 then Left(SdlProducts.Name + Replicate('',21), 21) Else SdlProducts.Name End";
                ReserTagInfo reserTagInfo = default(ReserTagInfo);
                // Reservation IDs already expanded. The join returns one row per reservation
                // contact, and only the first row of each reservation gets the full account and
                // contact expansion.
                List<int> checkResIds = new List<int>();
                using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(lSql);
                    using (DbDataReader dbDataReader = database.ExecuteReader())
                    {
                        while (dbDataReader.Read())
                        {
                            reserTagInfo = default(ReserTagInfo);
                            // These five values are read for every row, including later rows of a
                            // reservation already seen.
                            int lResID = database.SQLGetId(dbDataReader, 0);
                            bool isConf = database.SQLGetBoolean(dbDataReader, 1);
                            string room = database.SQLGetString(dbDataReader, 2).Trim() + " - " + database.SQLGetString(dbDataReader, 3).Trim();
                            DateTime arrival = database.SQLGetDateTime(dbDataReader, 4);
                            DateTime departure = database.SQLGetDateTime(dbDataReader, 5);
                            if (!checkResIds.Contains(lResID))
                            {
                                checkResIds.Add(lResID);
                                // Conference entries are labelled "Conference" instead of the
                                // product label. The agent-account block flag in column 14 gates
                                // the account and contact entries below, but not the bill-account
                                // query that follows them.
                                if (isConf)
                                {
                                    if (!database.SQLGetBoolean(dbDataReader, 14))
                                    {
                                        database.SQLGetId(dbDataReader, 6);
                                        int lOtherAccountID = database.SQLGetId(dbDataReader, 7);
                                        int lAgentAccountID = database.SQLGetId(dbDataReader, 8);
                                        // The agent account becomes an entry that also carries the
                                        // reservation contact.
                                        if (lAgentAccountID > 0)
                                        {
                                            reserTagInfo = default(ReserTagInfo);
                                            reserTagInfo.ResID = lResID;
                                            reserTagInfo.IsConference = isConf;
                                            reserTagInfo.Room = "Conference";
                                            reserTagInfo.Arrival = arrival;
                                            reserTagInfo.Departure = departure;
                                            reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                            reserTagInfo.AccountID = lAgentAccountID;
                                            reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                            reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                            list.Add(reserTagInfo);
                                        }
                                        // With an other account, it is added unless it equals the
                                        // agent account, and the reservation contact is added when
                                        // it differs from Account_ContactID. Without an other
                                        // account, the contact is added only when column 16 is
                                        // clear. Example: agent 5 and other 5 yield a single
                                        // account entry for 5.
                                        if (lOtherAccountID > 0)
                                        {
                                            if (lOtherAccountID != lAgentAccountID)
                                            {
                                                reserTagInfo = default(ReserTagInfo);
                                                reserTagInfo.ResID = lResID;
                                                reserTagInfo.IsConference = isConf;
                                                reserTagInfo.Room = "Conference";
                                                reserTagInfo.Arrival = arrival;
                                                reserTagInfo.Departure = departure;
                                                reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                                reserTagInfo.AccountID = lOtherAccountID;
                                                reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                                reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                                list.Add(reserTagInfo);
                                            }
                                            // Example: contact 40 with Account_ContactID 40 adds
                                            // no contact entry; with 41 it adds one named from
                                            // columns 11 and 12.
                                            if (database.SQLGetId(dbDataReader, 17) != database.SQLGetId(dbDataReader, 6))
                                            {
                                                reserTagInfo = default(ReserTagInfo);
                                                reserTagInfo.ResID = lResID;
                                                reserTagInfo.IsConference = isConf;
                                                reserTagInfo.Room = "Conference";
                                                reserTagInfo.Arrival = arrival;
                                                reserTagInfo.Departure = departure;
                                                reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                                reserTagInfo.AccountID = -1;
                                                reserTagInfo.Name = database.SQLGetString(dbDataReader, 11).Trim() + " " + database.SQLGetString(dbDataReader, 12).Trim();
                                                reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                                list.Add(reserTagInfo);
                                            }
                                        }
                                        else if (!database.SQLGetBoolean(dbDataReader, 16))
                                        {
                                            reserTagInfo = default(ReserTagInfo);
                                            reserTagInfo.ResID = lResID;
                                            reserTagInfo.IsConference = isConf;
                                            reserTagInfo.Room = "Conference";
                                            reserTagInfo.Arrival = arrival;
                                            reserTagInfo.Departure = departure;
                                            reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                            reserTagInfo.AccountID = -1;
                                            reserTagInfo.Name = database.SQLGetString(dbDataReader, 11).Trim() + " " + database.SQLGetString(dbDataReader, 12).Trim();
                                            reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                            list.Add(reserTagInfo);
                                        }
                                    }
                                    // Bill accounts of this reservation where either the contact
                                    // or the account is not POS-blocked; each returned row becomes
                                    // its own entry.
                                    string lBillAccountsSql = "SELECT S.ContactID,S.AccountID FROM SxReservationBillAccounts S WHERE S.ReservationID=" + SBase.Utils.SQLSetIdParm(lResID) + " AND (S.ContactID IN (SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=S.ContactID AND BlockFromPOS=" + DatabaseHandler.SQLBoolean(value: false) + ") OR S.AccountID IN (SELECT AccountID FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID=S.AccountID AND BlockPOS=" + DatabaseHandler.SQLBoolean(value: false) + "))";
                                    // A separate handler is used because the outer reader is still
                                    // open on the first one.
                                    using (IDatabase database2 = DatabaseHandler.GetDatabaseHandler())
                                    {
                                        database2.CreateCommand(lBillAccountsSql);
                                        using (DbDataReader dbDataReader2 = database2.ExecuteReader())
                                        {
                                            while (dbDataReader2.Read())
                                            {
                                                reserTagInfo = new ReserTagInfo
                                                {
                                                    ResID = lResID,
                                                    IsConference = isConf,
                                                    Room = "Conference",
                                                    Arrival = arrival,
                                                    Departure = departure,
                                                    ContactID = database.SQLGetId(dbDataReader2, 0),
                                                    AccountID = database.SQLGetId(dbDataReader2, 1)
                                                };
                                                // The name comes from the account when there is one,
                                                // otherwise from the contact as "First - Last"; with
                                                // neither, Name stays null. IsTentative is not set
                                                // on these entries, so it stays false.
                                                if (reserTagInfo.AccountID > 0)
                                                {
                                                    reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                                }
                                                else if (reserTagInfo.ContactID > 0)
                                                {
                                                    SdlContactModel sdlContactModel = SdlContact.getContact(reserTagInfo.ContactID);
                                                    if (sdlContactModel != null)
                                                    {
                                                        reserTagInfo.Name = sdlContactModel.Firstname + " - " + sdlContactModel.Lastname;
                                                    }
                                                }
                                                list.Add(reserTagInfo);
                                            }
                                        }
                                    }
                                    // Conference reservations skip the non-conference account
                                    // checks below.
                                    continue;
                                }
                                // Non-conference: the other, agent and second-agent accounts are
                                // each added only when positive, when their own block flag (13,
                                // 14, 15) is clear, and, for the later ones, when the ID differs
                                // from the earlier ones. Example: other 12, agent 12 and agent2 30
                                // give entries for 12 and 30. These entries use ContactID -1.
                                if (database.SQLGetId(dbDataReader, 7) > 0 && !database.SQLGetBoolean(dbDataReader, 13))
                                {
                                    reserTagInfo = default(ReserTagInfo);
                                    reserTagInfo.ResID = lResID;
                                    reserTagInfo.IsConference = isConf;
                                    reserTagInfo.Room = room;
                                    reserTagInfo.Arrival = arrival;
                                    reserTagInfo.Departure = departure;
                                    reserTagInfo.ContactID = -1;
                                    reserTagInfo.AccountID = database.SQLGetId(dbDataReader, 7);
                                    reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                    reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                    list.Add(reserTagInfo);
                                }
                                if (database.SQLGetId(dbDataReader, 8) > 0 && database.SQLGetId(dbDataReader, 7) != database.SQLGetId(dbDataReader, 8) && !database.SQLGetBoolean(dbDataReader, 14))
                                {
                                    reserTagInfo = default(ReserTagInfo);
                                    reserTagInfo.ResID = lResID;
                                    reserTagInfo.IsConference = isConf;
                                    reserTagInfo.Room = room;
                                    reserTagInfo.Arrival = arrival;
                                    reserTagInfo.Departure = departure;
                                    reserTagInfo.ContactID = -1;
                                    reserTagInfo.AccountID = database.SQLGetId(dbDataReader, 8);
                                    reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                    reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                    list.Add(reserTagInfo);
                                }
                                if (database.SQLGetId(dbDataReader, 9) > 0 && database.SQLGetId(dbDataReader, 9) != database.SQLGetId(dbDataReader, 7) && database.SQLGetId(dbDataReader, 9) != database.SQLGetId(dbDataReader, 8) && !database.SQLGetBoolean(dbDataReader, 15))
                                {
                                    reserTagInfo = default(ReserTagInfo);
                                    reserTagInfo.ResID = lResID;
                                    reserTagInfo.IsConference = isConf;
                                    reserTagInfo.Room = room;
                                    reserTagInfo.Arrival = arrival;
                                    reserTagInfo.Departure = departure;
                                    reserTagInfo.ContactID = -1;
                                    reserTagInfo.AccountID = database.SQLGetId(dbDataReader, 9);
                                    reserTagInfo.Name = SdlAccount.GetName(reserTagInfo.AccountID).Trim();
                                    reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                    list.Add(reserTagInfo);
                                }
                                // The reservation contact is added with the product-based room
                                // label when the flag in column 16 is clear.
                                if (!database.SQLGetBoolean(dbDataReader, 16))
                                {
                                    reserTagInfo = default(ReserTagInfo);
                                    reserTagInfo.ResID = lResID;
                                    reserTagInfo.IsConference = isConf;
                                    reserTagInfo.Room = room;
                                    reserTagInfo.Arrival = arrival;
                                    reserTagInfo.Departure = departure;
                                    reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                    reserTagInfo.AccountID = -1;
                                    reserTagInfo.Name = database.SQLGetString(dbDataReader, 11).Trim() + " " + database.SQLGetString(dbDataReader, 12).Trim();
                                    reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                    list.Add(reserTagInfo);
                                }
                            }
                            else
                            {
                                // Each later row of a reservation already seen adds one contact
                                // entry, without block-flag or account checks.
                                reserTagInfo = default(ReserTagInfo);
                                reserTagInfo.ResID = lResID;
                                reserTagInfo.IsConference = isConf;
                                reserTagInfo.Room = room;
                                reserTagInfo.Arrival = arrival;
                                reserTagInfo.Departure = departure;
                                reserTagInfo.ContactID = database.SQLGetId(dbDataReader, 6);
                                reserTagInfo.AccountID = -1;
                                reserTagInfo.IsTentative = database.SQLGetBoolean(dbDataReader, 18);
                                // The room keeps the product label unless the reservation is a
                                // conference.
                                if (isConf)
                                {
                                    reserTagInfo.Room = "Conference";
                                }
                                reserTagInfo.Name = database.SQLGetString(dbDataReader, 11).Trim() + " " + database.SQLGetString(dbDataReader, 12).Trim();
                                list.Add(reserTagInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The caught exception is kept as the inner exception of the one rethrown.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.SdlLog_Exception, "Could not find reservations from pos: ", ex);
                throw new Exception("Could not find reservations from pos", ex);
            }
            return list;
        }

        /// <summary>
        /// True when the reservation has at least one unprocessed product line that is unprinted
        /// and not blocked, whose cached product is active, not NeverSold and either small or not
        /// limited to smaller units, and that SdhProduct classes as non-accommodation. Any
        /// exception gives false.
        /// </summary>
        public static bool CheckIfReservationProductsExist(int pResID)
        {
            try
            {
                List<ReservationProductDetails> list = SdhPosTab.GetResUnProcessedProducts(pResID, -1, -1);
                // A list the helper reports as null or empty passes through unfiltered. The unit
                // test reduces to IsSmallProduct or not OnlySoldSmallerUnits, and a product ID
                // that is missing from SdlCache.Products drops the line.
                list = (SdlCache.ListIsNullOrEmpty(list) ? list : (from rr in list
                                                                   where rr.ReservationID > 0 && !rr.IsPOSPrinted && !rr.BlockPOS && SdlCache.Products.Any((SdhProductModel a) => a.ProductID == rr.ProductID && a.IsActive && !a.NeverSold && (a.IsSmallProduct || (!a.IsSmallProduct && !a.OnlySoldSmallerUnits)))
                                                                   select rr).ToList());
                if (SdlCache.ListIsNullOrEmpty(list))
                {
                    return false;
                }
                return list.Any((ReservationProductDetails resProd) => SdhProduct.IsNonAccommodation(resProd.ProductID));
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// True if any listed reservation is tentative. A null or empty list, or IDs with no
        /// matching row, give false. The IDs are joined into the IN list: [5, 9] gives "IN ( 5 , 9
        /// )".
        /// </summary>
        public static bool IsTableReservationsTentative(List<int> pResIDs)
        {
            if (pResIDs == null || pResIDs.Count <= 0)
            {
                return false;
            }
            bool result = false;
            string lSql = "SELECT IsTentative FROM SdReservations WHERE ReservationID IN ( ";
            for (int i = 0; i < pResIDs.Count; i++)
            {
                if (i > 0)
                {
                    lSql += " , ";
                }
                lSql += pResIDs[i];
            }
            lSql += " )";
            using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand(lSql);
                using (DbDataReader dbDataReader = database.ExecuteReader())
                {
                    while (dbDataReader.Read())
                    {
                        // Reading continues after a match; the result can only turn true, never
                        // back to false.
                        if (database.SQLGetBoolean(dbDataReader, 0))
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pass-through to SdhPosTab.LoadInHouseReservations.
        /// </summary>
        public static List<ReserTagInfo> LoadInHouseReservationsForPOS()
        {
            return SdhPosTab.LoadInHouseReservations();
        }

        /// <summary>
        /// Returns one RoomTag per matching non-conference reservation among pResIDs. IDs that fail
        /// the filters or do not exist are dropped, and the order follows the database. Tentative
        /// reservations are not excluded here, unlike in LoadPOSPostReservations.
        /// </summary>
        public static List<RoomTag> GetPosTabRoomsList(List<int> pResIDs)
        {
            List<RoomTag> list = new List<RoomTag>();
            if (pResIDs == null || pResIDs.Count <= 0)
            {
                return list;
            }
            try
            {
                // The guest name is first and last name joined by a space, with ISNULL covering a
                // missing contact. A reservation without a contact yields a single space, which
                // Trim turns into an empty string.
                string lSql = "SELECT SdReservations.ReservationID,isnull((SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Firstname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID), '') + ' ' + isnull((SELECT " + SdlCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + SdlCache.GetSharedTableName("SdContacts") + ".ContactID=SdReservations.ContactID), ''),SdReservations.GroupName,SdlProducts.Name FROM SdReservations FULL OUTER JOIN SdlProducts ON SdlProducts.ProductID=SdReservations.ProductID WHERE SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(value: true) + " AND SdReservations.IsConference=" + DatabaseHandler.SQLBoolean(value: false) + " AND SdReservations.IsConfRoom=" + DatabaseHandler.SQLBoolean(value: false) + " AND SdReservations.POSBlock=" + DatabaseHandler.SQLBoolean(value: false);
                lSql = ((!SdlCache.ActiveVenue.ActiveOutsInPOS) ? (lSql + " AND SdReservations.ReservationStatusID=" + 2.ToString()) : (lSql + " AND (SdReservations.ReservationStatusID=" + 2.ToString() + " OR SdReservations.ReservationStatusID=" + 4.ToString() + ")"));
                lSql += " AND SdReservations.ReservationID IN(";
                for (int i = 0; i < pResIDs.Count; i++)
                {
                    if (i > 0)
                    {
                        lSql += " , ";
                    }
                    lSql += pResIDs[i];
                }
                lSql += " )";
                using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(lSql);
                    using (DbDataReader dbDataReader = database.ExecuteReader())
                    {
                        while (dbDataReader.Read())
                        {
                            RoomTag item = default(RoomTag);
                            item.ReservationID = database.SQLGetId(dbDataReader, 0);
                            item.GuestName = database.SQLGetString(dbDataReader, 1).Trim();
                            item.GroupName = database.SQLGetString(dbDataReader, 2).Trim();
                            item.RoomName = database.SQLGetString(dbDataReader, 3).Trim();
                            list.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.SdlLog_Exception, "Could not GetPosTabRoomsList: ", ex);
                throw new Exception("Could not GetPosTabRoomsList", ex);
            }
            return list;
        }

        /// <summary>
        /// Collects unprocessed products for each requested reservation that is in-house. A
        /// reservation with several in-house entries is queried once per entry, using that entry's
        /// account and contact, and results are appended in pResIDs order. A repeated ID repeats
        /// its products, and IDs that are not in-house add nothing.
        /// </summary>
        public static List<ReservationProductDetails> GetPOSReservationProducts(List<int> pResIDs)
        {
            List<ReservationProductDetails> list = new List<ReservationProductDetails>();
            List<ReserTagInfo> lInHouseReservations = SdhPosTab.LoadInHouseReservations();
            if (pResIDs == null || pResIDs.Count <= 0)
            {
                // An empty ID list or an empty in-house list both give an empty result.
                return list;
            }
            if (lInHouseReservations == null || lInHouseReservations.Count <= 0)
            {
                return list;
            }
            try
            {
                foreach (int lResID in pResIDs)
                {
                    foreach (ReserTagInfo item in lInHouseReservations)
                    {
                        if (lResID != item.ResID)
                        {
                            continue;
                        }
                        foreach (ReservationProductDetails lProduct in SdhPosTab.GetResUnProcessedProducts(item.ResID, item.AccountID, item.ContactID))
                        {
                            list.Add(lProduct);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.SdlLog_Exception, "Could not GetPOSReservationProducts: ", ex);
                throw new Exception("Could not GetPOSReservationProducts", ex);
            }
            return list;
        }

        /// <summary>
        /// Returns "Name - Description" of the reservation's product without trimming, for example
        /// "101 - " when the description is null. Returns an empty string when no product matches.
        /// </summary>
        public static string GetRoomName(int pReservationID)
        {
            string result = string.Empty;
            try
            {
                string lSql = "SELECT (ISNULL(P.Name,'') + ' - ' + ISNULL(P.Description,'')) FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductId = (SELECT R.ProductId FROM SdReservations R WITH (NOLOCK) WHERE R.ReservationId=" + pReservationID + ")";
                using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(lSql);
                    using (DbDataReader dbDataReader = database.ExecuteReader())
                    {
                        if (dbDataReader.Read())
                        {
                            result = database.SQLGetString(dbDataReader, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.SdlLog_Exception, "Could not GetRoomName: ", ex);
                // Rethrown unchanged after logging, unlike the wrapping rethrows in the other
                // methods.
                throw;
            }
            return result;
        }
    }

}
