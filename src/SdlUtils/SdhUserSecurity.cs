using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// The rights users hold (SxUserAppSecurity).
    /// </summary>
    public static partial class SdhUserSecurity
    {
        /// <summary>True when the user holds the right.</summary>
        public static bool UserMayExecute(int pUserID, int pSecurityID) => throw new NotImplementedException("TODO");

        /// <summary>Every SxUserAppSecurity row.</summary>
        public static IEnumerable<UserAppSecurityInfo> GetAllUsersSecurityValues() => throw new NotImplementedException("TODO");
    }
}
