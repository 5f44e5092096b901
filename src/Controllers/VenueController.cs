/*
 * Exposes the active venue's settings to the POS and runs database tasks for the venue.
 * GetDataAsync runs GetPOSVenueInfo on a thread-pool task, which merges SdlCache.ActiveVenue, its
 * POSRemoteRes settings and the cache's DefaultScaleProductID into one POSVenueModel. The backup
 * and restore methods wrap SBase.Utils calls in a MessagesResponseStruct. UpdateStandaloneIsHybrid
 * marks the venue as a hybrid database and then clears the cached venue. Failures are logged and
 * rethrown wrapped, and the restore and hybrid-flag paths log with venue ID -1 instead of reading
 * the active venue.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Helper;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading.Tasks;



namespace StandalonePOS.Controllers
{
    public class VenueController
    {
        #region Methods

        public async Task<POSVenueModel> GetDataAsync()
        {
            POSVenueModel venueInfo = new POSVenueModel();

            try
            {
                venueInfo = await Task.Run(() => GetPOSVenueInfo());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get app venue data async: ", ex);
                throw new Exception("Could not get app venue data async", ex);
            }
            return venueInfo;
        }

        public static POSVenueModel GetPOSVenueInfo()
        {
            SdlVenueInfoModel venueInfo = SdlCache.ActiveVenue;
            try
            {
                if (venueInfo != null)
                {
                    return mapToModel(venueInfo);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Could not get pos venue info: ", ex);
                throw new Exception("Could not get pos venue info", ex);
            }
            // Reached only when no venue is cached, so the caller gets an empty model instead of
            // null.
            return new POSVenueModel();
        }

        /// <summary>
        /// Returns the same remote-reservation object that mapToModel reads three fields from,
        /// without mapping it.
        /// </summary>
        public static POSRemoteRes GetPOSRemoteResSetup()
        {
            return SdlCache.ActiveVenue.POSRemoteRes;
        }

        /// <summary>
        /// Reads three fields through pVenue.POSRemoteRes and takes DefaultScaleProductID from
        /// SdlCache rather than from the venue. ExpiryValue is renamed ExpireValue in the model.
        /// </summary>
        private static POSVenueModel mapToModel(SdlVenueInfoModel pVenue)
        {
            return new POSVenueModel()
            {
                Name = pVenue.Name,
                VenueID = pVenue.VenueID,
                PromptReason = pVenue.PromptReason,
                AllocateSupervisorPaymentsToWaiter = pVenue.AllocateSupervisorPaymentsToWaiter,
                CurrencySymbol = pVenue.CurrencySymbol,
                DefaultScaleProductID = SdlCache.DefaultScaleProductID,
                DefaultRateNameID = pVenue.DefaultRateNameID,
                Child1Text = pVenue.Child1Text,
                Child2Text = pVenue.Child2Text,
                Child3Text = pVenue.Child3Text,
                AutoInvPostedDebtorsFromPOS = pVenue.AutoInvPostedDebtorsFromPOS,
                ScaleEANCode = pVenue.ScaleEANCode,
                ExpireValue = pVenue.ExpiryValue,
                RemotePOSHostedURL = pVenue.POSRemoteRes.RemotePOSHostedURL,
                RemotePOSHostedVenueID = pVenue.POSRemoteRes.RemotePOSHostedVenueID,
                POSRemoteResPostCasualSales = pVenue.POSRemoteRes.PostCasualSales,
                NightsBridgeBBID = pVenue.NightsBridgeBBID,
                EnforceInHouseTablePosting = pVenue.EnforceInHouseTablePosting
            };
        }

        /// <summary>
        /// On success it returns the backup call's result plus exactly two messages, the message
        /// text first and the errors text second, each of which starts as an empty string unless
        /// the backup call fills it.
        /// </summary>
        public static MessagesResponseStruct HybridPOSDataBaseBackUp(int pVenueID)
        {
            try
            {
                MessagesResponseStruct m = new MessagesResponseStruct();
                string message = "";
                string errors = "";

                m.Messages = new List<string>();
                // message and errors are passed by ref, and both are read only after
                // DataBaseBackup returns.
                m.Result = SBase.Utils.DataBaseBackup(pVenueID, false, ref message, ref errors);
                m.Messages.Add(message);
                m.Messages.Add(errors);

                return m;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.REST_API, "Error making Hybrid Database Backup: ", ex);
                throw new Exception("Error making Hybrid Database Backup", ex);
            }
        }

        /// <summary>
        /// m.Result is the fIsSdlDB flag set by SBase.Utils.DataBaseRestore, and the single message
        /// is the string that call returns.
        /// </summary>
        public static Infrastructure.Common.Structs.MessagesResponseStruct RestoreHybridPOSDatabase(string pFile)
        {
            try
            {
                Infrastructure.Common.Structs.MessagesResponseStruct m = new Infrastructure.Common.Structs.MessagesResponseStruct();

                bool fIsSdlDB = false;
                m.Messages = new List<string>()
                {
                    SBase.Utils.DataBaseRestore(pFile, ref fIsSdlDB)
                };
                m.Result = fIsSdlDB;
                return m;
            }
            catch (Exception ex)
            {
                // Logs with venue ID -1 rather than reading SdlCache.ActiveVenue, so logging here
                // does not depend on a cached venue.
                CustomLogger.CreateLog(-1, LordaliaLogType.REST_API, "Error restoring Hybrid Database Backup: ", ex);
                throw new Exception("Error restoring Hybrid Database Backup", ex);
            }
        }

        /// <summary>
        /// Returns true only when the update affects at least one row, and only then clears
        /// SdlCache.ActiveVenue. An unknown venue ID returns false and leaves the cache unchanged.
        /// </summary>
        public static bool UpdateStandaloneIsHybrid(int pVenueID)
        {
            bool Result = false;

            try
            {
                using (DatabaseHandlers.DatabaseInterface.IDatabase dbh = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // The true value is rendered by DatabaseHandler.SQLBoolean instead of being
                    // written as a literal, and the venue ID is concatenated in as its integer
                    // string.
                    string SQL = "UPDATE SdVenues SET IsHybridDB=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " WHERE VenueID=" + pVenueID.ToString();

                    dbh.CreateCommand(SQL);
                    Result = (dbh.ExecuteNonQuery() > 0);
                    if (Result)
                    {
                        //clear the cache so it will be refreshed
                        SdlCache.ActiveVenue = null;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(-1, LordaliaLogType.REST_API, "Error UpdateStandaloneIsHybrid: ", ex);
                throw new Exception("Error UpdateStandaloneIsHybrid", ex);
            }

            return Result;
        }

        #endregion
    }
}
