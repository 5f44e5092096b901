using Infrastructure.Common.Models;
using System;

namespace SdlUtils
{
    /// <summary>
    /// Users (SdUsers).
    /// </summary>
    public static partial class SdlUser
    {
        /// <summary>"Firstname Lastname" of a user.</summary>
        public static string GetUserFirstLastName(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>A user.</summary>
        public static SdlUserModel GetUserFromUserID(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>A user.</summary>
        public static SdlUserModel Load(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>Sets a user's float amount.</summary>
        public static bool UpdateFloatAmount(decimal pFloatAmount, int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>The name a user is shown by.</summary>
        public static string UserDisplayName(int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>The user a waiter name names.</summary>
        public static int GetEmployeeID(string pWaiterName) => throw new NotImplementedException("TODO");
    }
}
