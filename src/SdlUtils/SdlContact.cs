using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Contacts (SdContacts).
    /// </summary>
    public static partial class SdlContact
    {
        /// <summary>"Name Surname" of a contact.</summary>
        public static string GetNameSurname(int pContactID) => throw new NotImplementedException("TODO");

        /// <summary>A contact.</summary>
        public static SdlContactModel Load(int pContactID) => throw new NotImplementedException("TODO");

        /// <summary>Saves a contact; the result's Saved tells whether it did.</summary>
        public static SdlContactModel Save(SdlContactModel pContact, int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>A contact, or null.</summary>
        public static SdlContactModel getContact(int pContactID) => throw new NotImplementedException("TODO");
    }
}
