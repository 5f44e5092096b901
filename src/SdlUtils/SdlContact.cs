using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Data;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Contacts (SdContacts, a shared table).
    /// </summary>
    public static partial class SdlContact
    {
        /// <summary>"Name Surname" of a contact; "" for an unknown contact.</summary>
        public static string GetNameSurname(int pContactID)
        {
            SdlContactModel lContact = getContact(pContactID);
            return lContact == null ? "" : (lContact.Firstname + " " + lContact.Lastname).Trim();
        }

        /// <summary>A contact; a new, unsaved one (ContactID -1) when there is none with this ID.</summary>
        public static SdlContactModel Load(int pContactID)
        {
            return getContact(pContactID) ?? new SdlContactModel { ContactID = -1, TitleID = -1 };
        }

        /// <summary>
        /// Inserts a contact whose ContactID is 0 or less (under the next free ID) or updates it;
        /// the result's Saved tells whether it did.
        /// </summary>
        public static SdlContactModel Save(SdlContactModel pContact, int pUserID)
        {
            string lTable = SdlCache.GetSharedTableName("SdContacts");
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    if (pContact.ContactID <= 0)
                    {
                        pContact.ContactID = Math.Max(SdlCache.LoadList("SELECT MAX(ContactID) FROM " + lTable, lDB, null, (db, r) => db.SQLGetId(r, 0)).FirstOrDefault(), 0) + 1;
                        lDB.CreateCommand("INSERT INTO " + lTable + " (ContactID, TitleID, Firstname, Lastname, TelNumberCell, EmailAddress, PersonalAuth, GuestConsent) " +
                                          "VALUES (@ContactID, @TitleID, @Firstname, @Lastname, @TelNumberCell, @EmailAddress, @PersonalAuth, @GuestConsent)");
                    }
                    else
                    {
                        lDB.CreateCommand("UPDATE " + lTable + " SET TitleID=@TitleID, Firstname=@Firstname, Lastname=@Lastname, TelNumberCell=@TelNumberCell, " +
                                          "EmailAddress=@EmailAddress, PersonalAuth=@PersonalAuth, GuestConsent=@GuestConsent WHERE ContactID=@ContactID");
                    }
                    lDB.AddParameter("@ContactID", DbType.Int32, pContact.ContactID, ParameterDirection.Input);
                    lDB.AddParameter("@TitleID", DbType.Int32, Utils.SQLSetIdPar(pContact.TitleID), ParameterDirection.Input);
                    lDB.AddParameter("@Firstname", DbType.String, pContact.Firstname ?? "", ParameterDirection.Input);
                    lDB.AddParameter("@Lastname", DbType.String, pContact.Lastname ?? "", ParameterDirection.Input);
                    lDB.AddParameter("@TelNumberCell", DbType.String, pContact.TelNumberCell ?? "", ParameterDirection.Input);
                    lDB.AddParameter("@EmailAddress", DbType.String, pContact.EmailAddress ?? "", ParameterDirection.Input);
                    lDB.AddParameter("@PersonalAuth", DbType.Boolean, pContact.PersonalAuth, ParameterDirection.Input);
                    lDB.AddParameter("@GuestConsent", DbType.Boolean, pContact.GuestConsent, ParameterDirection.Input);
                    pContact.Saved = lDB.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save contact " + pContact.ContactID + " for user " + pUserID, ex);
                pContact.Saved = false;
            }
            return pContact;
        }

        /// <summary>A contact, or null.</summary>
        public static SdlContactModel getContact(int pContactID)
        {
            return SdlCache.LoadList("SELECT ContactID, TitleID, Firstname, Lastname, TelNumberCell, EmailAddress, PersonalAuth, GuestConsent FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=@ID", (db, r) => new SdlContactModel
                {
                    ContactID = db.SQLGetId(r, 0),
                    TitleID = db.SQLGetId(r, 1),
                    Firstname = db.SQLGetString(r, 2),
                    Lastname = db.SQLGetString(r, 3),
                    TelNumberCell = db.SQLGetString(r, 4),
                    EmailAddress = db.SQLGetString(r, 5),
                    PersonalAuth = db.SQLGetBoolean(r, 6),
                    GuestConsent = db.SQLGetBoolean(r, 7)
                }, ("@ID", pContactID)).FirstOrDefault();
        }
    }
}
