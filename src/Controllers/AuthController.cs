/*
 * Logs a user into the standalone POS by matching the entered password against all loaded users.
 * If no user matches, it falls back to the venue super password, which logs in as the support
 * account. On a match, getSessionData builds a session with a fresh GUID token and a role. With no
 * match or after a caught error, an empty POSLoginSessionModel is returned rather than an
 * exception. Super-password logins also record a special-events activity naming the support
 * person, derived from the password through shiftString.
 */
using System;
using System.Linq;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using SBase = LordaliaLibrary.Base;
using Logging;
using StandalonePOS.Models;
using SdlUtils;

namespace StandalonePOS.Controllers
{
    public class AuthController
    {
        public static POSLoginSessionModel GetStandaloneLogin(int pVenueID, string pPassword)
        {
            var pReturnSessionModel = new POSLoginSessionModel();
            // Users are loaded outside the try, so a failure here reaches the caller instead of
            // producing an empty session.
            var mpUsers = UsersController.LoadAll(true);
            // The first user whose stored password equals the entered text wins; the login name
            // plays no part. Two users with the same password resolve to whichever comes first in
            // load order.
            var pActiveUser = mpUsers.FirstOrDefault(E => E.Password == pPassword);

            try
            {
                var pSuperPassword = "";
                if (pActiveUser == null)
                {
                    // The super password is only fetched when no ordinary user matched.
                    pSuperPassword = SBase.Utils.GetSuperPassword(SdlCache.ActiveVenue.VenueID);
                    if (!string.IsNullOrEmpty(pSuperPassword))
                    {
                        if (pPassword == pSuperPassword)
                        {
                            // This is null if no such login exists. Reading pActiveUser.UserID
                            // below then throws, and the outer handler returns an empty session.
                            pActiveUser = mpUsers.FirstOrDefault(E => E.LoginName == "LordaliaSupport");

                            //Group Password Characters to get Key Value
                            var pPasswordArray = pSuperPassword.ToCharArray();
                            var pKeyValue = 0;
                            // Digit characters are summed (digits 3, 5 and 1 give 9), and the
                            // negated sum is passed to shiftString, which moves each letter
                            // forward by that many places. The name initial is taken from
                            // character 1 of the shifted text, and the surname from character 3,
                            // dropping the last character. A super password shorter than 4
                            // characters makes Substring throw, and the outer handler then returns
                            // an empty session.
                            for (var i = 0; i < pSuperPassword.Length; i++)
                            {
                                if (char.IsNumber(pPasswordArray[i]))
                                {
                                    pKeyValue += int.Parse(pPasswordArray[i].ToString());
                                }
                            }

                            //Shift Password Characters
                            var pShiftedString = shiftString(pPassword, -pKeyValue);

                            //Support Name
                            var pSupportName = pShiftedString.Substring(1, 1) + ".";

                            //Support Surname
                            var pSupportSurname = pShiftedString.Substring(3, pShiftedString.Length - 4);

                            //Activity Description
                            var pActivityDescription = "Lordalia User " + pSupportName + " " + pSupportSurname + " logged in.";

                            //Save Activity
                            var pActivityData = new POSActivityModel
                            {
                                Description = pActivityDescription,
                                Category = ActivityCategory.SPECIALEVENTS,
                                Tag = -1,
                                ActiveUserID = pActiveUser.UserID
                            };

                            // A failure to log the activity is only logged, so the support login
                            // still succeeds.
                            try
                            {
                                ActivityLogsController.AddAppActivity(pActivityData);
                            }
                            catch (Exception ex)
                            {
                                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Standalone Super User Authenticate failed: ", ex);
                            }
                        }
                    }
                }

                // UserID must be positive; a matched user with ID 0 or less gets an empty session.
                if (pActiveUser != null && pActiveUser.UserID > 0)
                {
                    return getSessionData(pActiveUser.UserID, pPassword,
                            pVenueID, pSuperPassword);
                }
                // An empty model signals a failed login, so callers must check its fields rather
                // than wait for an exception.
                return new POSLoginSessionModel();
            }
            catch (Exception exc)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Standalone Authenticate failed: ", exc);
            }

            return pReturnSessionModel;
        }

        private static POSLoginSessionModel getSessionData(
            int pUserID, string pPassword, int pVenueID, string pSuperPassword)
        {
            var pRole = "User";
            // The role is worked out again from the password comparison. An ordinary user match
            // never fetches the super password, so it always gets "User"; only a super-password
            // login gets "SupportSuperUser".
            if (!string.IsNullOrEmpty(pSuperPassword) && pPassword == pSuperPassword)
            {
                pRole = "SupportSuperUser";
            }
            return new POSLoginSessionModel
            {
                SessionToken = Guid.NewGuid().ToString(),
                Role = pRole,
                SessionDateTime = Methods.GetCurrentDate(),
                SessionLordaliaUserID = pUserID,
                SessionLordaliaVenueID = pVenueID,
                SessionStatus = "Successful"
            };
        }

        public static bool MayExecuteApp(int pAppEnumID)
        {
            try
            {
                return Devices.MayExecuteApp(pAppEnumID);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not identify if client may use pos app: ", ex);
                // Any error denies use of the app instead of propagating.
                return false;
            }
        }

        /// <summary>
        /// Moves each letter backward by shiftAmount within its case, wrapping around the alphabet,
        /// and leaves non-letters unchanged. With a shift of 3, "a" becomes "x"; with a shift of
        /// -3, "x" becomes "a". After % 26 the shift lies between -25 and 25, and adding 26 keeps
        /// the value before the modulo non-negative.
        /// </summary>
        private static string shiftString(string input, int shiftAmount)
        {
            // Reduce the shift amount to less than a full alphabet
            shiftAmount = shiftAmount % 26;

            // Create a char array from the input string
            char[] chars = input.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                // If the character is a letter
                if (char.IsLetter(chars[i]))
                {
                    // Determine the base (A or a) for the current character
                    char baseChar = char.IsUpper(chars[i]) ? 'A' : 'a';

                    // Calculate the new, shifted character
                    int shiftedPos = (chars[i] - baseChar - shiftAmount + 26) % 26;

                    // Replace the old character with the new, shifted character
                    chars[i] = (char)(baseChar + shiftedPos);
                }
            }

            // Convert the char array back into a string and return it
            return new string(chars);
        }

    }
}
