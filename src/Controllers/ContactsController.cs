/*
 * Exposes one static lookup that returns a contact's name and surname by ID, handing the work
 * entirely to SdlContact.
 */
using Base;
using Logging;

using StandalonePOS.Models;

using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers
{
    public class ContactsController
    {
        public static string GetPOSContactNameSurname(int pContactID)
        {
            return SdlContact.GetNameSurname(pContactID);
        }
    }
}
