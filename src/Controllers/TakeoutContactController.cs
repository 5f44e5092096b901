/*
 * Reads and writes the contact details attached to a POS takeout tab. GetTakeOutContact builds a
 * SELECT over the shared contacts and titles tables and fills a POSTakeoutContactModel from the
 * first row. It finds the contact either directly by ID or through an online order.
 * SaveTakeOutContact loads the tab and returns false for tabs tied to an online order; otherwise
 * it saves the edited contact and then links it to the tab. Both methods log failures for the
 * active venue and rethrow them wrapped.
 */
using System;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;
using StandalonePOS.Models;
using Logging;
using SdlUtils;
using Infrastructure.Common.Enums;


namespace StandalonePOS.Controllers
{
    public class TakeoutContactController
    {
        public static POSTakeoutContactModel GetTakeOutContact(int pContactID, int pOnlineOrderID)
        {

            POSTakeoutContactModel  takeOutContact = new POSTakeoutContactModel();
            try
            {
                // Table names come from SdlCache.GetSharedTableName. The LEFT OUTER JOIN keeps a
                // contact that has no matching title; that row then has a null title column.
                string qStr = " SELECT C.ContactID,T.TitleID,C.Firstname,C.Lastname,C.TelNumberCell,C.EmailAddress,C.PersonalAuth FROM " + SdlCache.GetSharedTableName("SdContacts") + " C " +
                " LEFT OUTER JOIN " + SdlCache.GetSharedTableName("SdlTitles") + " T ON T.TitleID=C.TitleID WHERE C.ContactID=";
                // An online order ID above zero takes precedence over pContactID. For example,
                // pOnlineOrderID 42 makes the WHERE clause match the ContactID stored on order 42,
                // and pContactID is ignored.
                if (pOnlineOrderID > 0)
                {
                    qStr += "(SELECT OnlineOrders.ContactID FROM OnlineOrders WHERE OnlineOrders.OrderID = " + pOnlineOrderID.ToString() + ")";
                }
                else
                {
                    qStr += pContactID.ToString();
                }
                
                using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(qStr, null);
                    database.SetCommandTimeout(0);
                    using (DbDataReader reader = database.ExecuteReader())
                    {
                        // curPos is set to 0 on the first read and pre-incremented for each later
                        // one. The reads must therefore stay in the SELECT column order, positions
                        // 0 to 6.
                        int curPos;
                        // Only the first row is read. If no row matches, the empty model created
                        // above is returned.
                        if (reader.Read())
                        {
                            takeOutContact = new POSTakeoutContactModel();
                            takeOutContact.ContactID = database.SQLGetId(reader, curPos = 0);
                            takeOutContact.TitleID = database.SQLGetId(reader, ++curPos);
                            takeOutContact.FirstName = database.SQLGetString(reader, ++curPos);
                            takeOutContact.LastName = database.SQLGetString(reader, ++curPos);
                            takeOutContact.CellNo = database.SQLGetString(reader, ++curPos);
                            takeOutContact.Email = database.SQLGetString(reader, ++curPos);
                            takeOutContact.PersonalAuth = database.SQLGetBoolean(reader, ++curPos);                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not load POS takeout contact: ", ex, false);
                throw new Exception("Could not load POS takeout contact",ex);

            }
            return takeOutContact;
        }

        public static bool SaveTakeOutContact(int pPosTabID, int pActiveUserID,POSTakeoutContactModel pContact)
        {
            bool saved = false;
            try
            {

                Infrastructure.Common.Models.SdhPosTabModel posTab = SdhPosTab.Load(pPosTabID);

                // A tab tied to an online order keeps its contact: the method returns false
                // without saving anything.
                if(posTab.OnlineOrderID > 0)
                {
                    return false;
                }

                Infrastructure.Common.Models.SdlContactModel contact = SdlContact.Load(pContact.ContactID);
                contact.TitleID = pContact.TitleID;
                contact.Firstname = pContact.FirstName;
                contact.Lastname = pContact.LastName;
                contact.TelNumberCell = pContact.CellNo;
                contact.EmailAddress = pContact.Email;
                // The single PersonalAuth flag from the model sets both PersonalAuth and
                // GuestConsent on the stored contact.
                contact.PersonalAuth = contact.GuestConsent = pContact.PersonalAuth;
                contact = SdlContact.Save(contact, pActiveUserID);
                saved = contact.Saved;

                if(posTab.OnlineOrderID <= 0)
                {
                    posTab.ContactID = contact.ContactID;
                    posTab = SdhPosTab.Save(posTab);
                    saved = posTab.Saved;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not save POS takeout contact: ", ex, false);
                throw new Exception("Could not save POS takeout contact", ex); 
            }
            return saved;
        }
    }
}
