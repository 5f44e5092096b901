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
    /// Takeout deliveries (SdPosDeliveries): one a tab, to a contact of SdContacts.
    /// </summary>
    public static partial class PosDelivery
    {
        /// <summary>The contact a delivery goes to; a blank one (ContactID -1) for an unknown contact.</summary>
        public static DeliveryContact GetDeliveryContact(int pContactID)
        {
            return searchContacts(" WHERE C.ContactID=@ID", ("@ID", pContactID)).FirstOrDefault() ?? new DeliveryContact { ContactID = -1 };
        }

        /// <summary>The other special requirements texts sent to the contact of a delivery, newest first, each once.</summary>
        public static List<string> GetPreviousPOSDeliveryTexts(int pDeliveryID)
        {
            return SdlCache.LoadList("SELECT SpecialRequirements FROM SdPosDeliveries WHERE DeliveryID<>@ID AND SpecialRequirements<>'' AND " +
                "ContactID=(SELECT ContactID FROM SdPosDeliveries WHERE DeliveryID=@ID) ORDER BY DateCreated DESC", (db, r) => db.SQLGetString(r, 0), ("@ID", pDeliveryID))
                .Distinct().ToList();
        }

        /// <summary>A tab's delivery with its contact; a new one (DeliveryID -1) for the tab when it has none.</summary>
        public static PosDeliveryModel LoadByPosTabID(int pPosTabID)
        {
            PosDeliveryModel lDelivery = loadDeliveries("PosTabID=@ID", pPosTabID).FirstOrDefault() ?? new PosDeliveryModel { DeliveryID = -1, PosTabID = pPosTabID, ContactID = -1, SpecialRequirements = "" };
            lDelivery.Contact = GetDeliveryContact(lDelivery.ContactID);
            return lDelivery;
        }

        /// <summary>The deliveries that pWhere (with its @ID set to pID) selects, newest first.</summary>
        private static List<PosDeliveryModel> loadDeliveries(string pWhere, int pID)
        {
            return SdlCache.LoadList("SELECT DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements FROM SdPosDeliveries " +
                "WHERE " + pWhere + " ORDER BY DateCreated DESC", (db, r) => new PosDeliveryModel
                {
                    DeliveryID = db.SQLGetId(r, 0),
                    PosTabID = db.SQLGetId(r, 1),
                    ContactID = db.SQLGetId(r, 2),
                    DateCreated = db.SQLGetDateTime(r, 3),
                    SpecialRequirements = db.SQLGetString(r, 4)
                }, ("@ID", pID));
        }

        /// <summary>The contacts not blocked from the POS whose names and cell number start with the criteria's, by name.</summary>
        public static List<DeliveryContact> PosDeliverySearchContact(ContactSearchCriteria pCriteria)
        {
            string lFirstname = "";
            string lLastname = "";
            string lCellNo = "";
            if (pCriteria != null)
            {
                lFirstname = pCriteria.Firstname ?? "";
                lLastname = pCriteria.Lastname ?? "";
                lCellNo = pCriteria.CellNo ?? "";
            }
            return searchContacts(" WHERE (C.BlockFromPOS IS NULL OR C.BlockFromPOS=" + DatabaseHandler.SQLBoolean(false) + ") AND ISNULL(C.Firstname, '') LIKE @First " +
                "AND ISNULL(C.Lastname, '') LIKE @Last AND ISNULL(C.TelNumberCell, '') LIKE @Cell ORDER BY C.Firstname, C.Lastname", ("@First", lFirstname.Trim() + "%"),
                ("@Last", lLastname.Trim() + "%"), ("@Cell", lCellNo.Trim() + "%"));
        }

        /// <summary>
        /// Saves a delivery and returns its ID (-1 when it could not). A tab has one delivery: one
        /// saved for a tab that has one already replaces it under its ID; a new one is dated now.
        /// </summary>
        public static int Save2(PosDeliveryModel pDelivery, int pUserID)
        {
            try
            {
                int lDeliveryID = pDelivery.DeliveryID > 0 ? pDelivery.DeliveryID : loadDeliveries("PosTabID=@ID", pDelivery.PosTabID).Select(d => d.DeliveryID).FirstOrDefault();
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    if (lDeliveryID <= 0)
                    {
                        lDeliveryID = SdlSequence.GetNextValue("SdPosDeliveries", lDB, null);
                        lDB.CreateCommand("INSERT INTO SdPosDeliveries (DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements) " +
                                          "VALUES (@DeliveryID, @PosTabID, @ContactID, @DateCreated, @SpecialRequirements)");
                        lDB.AddParameter("@DateCreated", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    }
                    else
                    {
                        lDB.CreateCommand("UPDATE SdPosDeliveries SET PosTabID=@PosTabID, ContactID=@ContactID, SpecialRequirements=@SpecialRequirements WHERE DeliveryID=@DeliveryID");
                    }
                    lDB.AddParameter("@DeliveryID", DbType.Int32, lDeliveryID, ParameterDirection.Input);
                    lDB.AddParameter("@PosTabID", DbType.Int32, pDelivery.PosTabID, ParameterDirection.Input);
                    lDB.AddParameter("@ContactID", DbType.Int32, Utils.SQLSetIdPar(pDelivery.ContactID), ParameterDirection.Input);
                    lDB.AddParameter("@SpecialRequirements", DbType.String, pDelivery.SpecialRequirements ?? "", ParameterDirection.Input);
                    return lDB.ExecuteNonQuery() > 0 ? lDeliveryID : -1;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save the delivery of tab " + pDelivery.PosTabID + " for user " + pUserID, ex);
                return -1;
            }
        }

        private static List<DeliveryContact> searchContacts(string pWhere, params (string Name, object Value)[] pParams)
        {
            return SdlCache.LoadList("SELECT C.ContactID, T.Name, C.Firstname, C.Lastname, C.TelNumberCell, C.EmailAddress FROM " + SdlCache.GetSharedTableName("SdContacts") +
                " C LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " T ON T.TitleID=C.TitleID" + pWhere, (db, r) => new DeliveryContact
                {
                    ContactID = db.SQLGetId(r, 0),
                    Title = db.SQLGetString(r, 1),
                    Firstname = db.SQLGetString(r, 2),
                    Lastname = db.SQLGetString(r, 3),
                    CellNo = db.SQLGetString(r, 4),
                    Email = db.SQLGetString(r, 5)
                }, pParams);
        }
    }
}
