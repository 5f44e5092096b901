/*
 * Fetches a venue's setup data over HTTP and replaces the matching local database tables with it,
 * and separately builds the same SyncDownModel from a set of controllers. SyncDownLocal.SyncData
 * checks the API address and the internet connection. getSyncDownDataAsync then sends one GET,
 * deserializes the JSON reply into the static mData and hands off to saveSyncDownDataAsync. That
 * method calls updateSyncData once for each category whose data arrived, and each call clears its
 * table or tables and reinserts the downloaded rows in its own transaction, committing only if
 * every row went in. The static mLordaliaAPI and mData carry state between these steps, and
 * SdlCache is reset only when every category succeeds. SyncDownHosted.FetchStandaloneData starts
 * 36 controller queries together and returns the filled model, or null if any of them fails.
 */
using SdlUtils;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using Logging;
using RestSharp;
using SBase;
using StandalonePOS.Controllers.Sync_Controllers.Sync_Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using DatabaseHandlers;
using StandalonePOS.Models;

namespace StandalonePOS.Controllers.SyncControllers
{
    /// <summary>
    /// Outer container for the two nested classes and the writeLog helper they share. It holds no
    /// state of its own; all sync state lives in the static members of SyncDownLocal.
    /// </summary>
    public class SyncDown
    {
        /// <summary>
        /// Logging helper used by both nested classes. It tags every entry with the venue ID read
        /// from SdlCache.ActiveVenue and passes the message, log type and optional exception to
        /// CustomLogger.CreateLog. Every caller in this file passes LordaliaLogType.Both. Because
        /// it reads SdlCache.ActiveVenue, logging depends on an active venue being set, in the same
        /// way the request URL and headers built in getSyncDownDataAsync do.
        /// </summary>
        private static void writeLog(string pMessage, LordaliaLogType pLogType, Exception pException = null)
        {
            var venueId = SdlCache.ActiveVenue.VenueID;
            CustomLogger.CreateLog(venueId, pLogType, pMessage, pException);
        }

        /// <summary>
        /// Downloads the sync-down payload and writes it into the local database. All of its
        /// members are static and share mLordaliaAPI and mData, so a downloaded payload stays in
        /// mData until a later successful download replaces it. SyncData is the only public member,
        /// and everything else runs beneath it in a fixed order: check, fetch, deserialize, save,
        /// then reset the cache.
        /// </summary>
        public class SyncDownLocal
        {
            /// <summary>
            /// One member for each category that updateSyncData can save, listed in the same order
            /// in which saveSyncDownDataAsync queues them. Each member has its own case in
            /// updateSyncData's switch. A value without a case would reach the default branch and
            /// count as a failure. The TipUserAccounts data that SyncDownHosted puts into the model
            /// has no member here, so this class never writes it locally.
            /// </summary>
            private enum SyncDataTypes
            {
                CashDenominations,
                PaymentTypes,
                PayoutReasons,
                StorageAreas,
                Taxes,
                Users,
                PreDefinedTables,
                Titles,
                Reasons,
                RateRules,
                ModifierRules,
                Modifiers,
                PaymentDevices,
                Terminals,
                Countries,
                CategoriesSequences,
                SubCategoriesSequences,
                Categories,
                SubCategories,
                Products,
                Accounts,
                Rates,
                Venue,
                Deliveries,
                ExpenseTypes,
                TaxLevies,
                ProductTypeTaxes,
                POSRevenueCenters,
                Levies,
                RateNameLevies,
                Interfaces,
                ProductTypes,
                ProductRates,
                UserSecurities,
                ProductsSequences
            }


            /// <summary>
            /// Base address of the API. SyncData sets it just before getSyncDownDataAsync appends
            /// the endpoint path and venue ID. Because it is static, it keeps the last address that
            /// passed the checks in SyncData, and a call rejected by those checks leaves it
            /// unchanged.
            /// </summary>
            private static string mLordaliaAPI { get; set; }
            
            /// <summary>
            /// The most recently downloaded payload. getSyncDownDataAsync assigns it only when
            /// deserialization gives a non-null object. Every updateSyncData case reads its rows
            /// from here rather than taking them as an argument, so it must be set before
            /// saveSyncDownDataAsync runs.
            /// </summary>
            private static SyncDownModel mData { get; set; }

            /// <summary>
            /// Public entry point for a sync-down. It returns false without sending a request when
            /// the address is null or empty, or when Methods.IsConnectedToInternet reports no
            /// connection. Otherwise it stores the address and returns the combined
            /// download-and-save result. True means the payload was fetched, every queued category
            /// was saved and the cache was reset.
            /// </summary>
            public static async Task <bool> SyncData(string pLordaliaAPI)
            {
                if (string.IsNullOrEmpty(pLordaliaAPI))
                {
                    return await Task.FromResult(false);
                }

                // The connection check runs before the address is stored, so a call made while
                // offline leaves mLordaliaAPI at its earlier value and mData holding the earlier
                // payload.
                if (!Methods.IsConnectedToInternet())
                {
                    return await Task.FromResult(false);
                }
                
                mLordaliaAPI = pLordaliaAPI;

                try
                {
                    // The address has to be stored on the line above first, because
                    // getSyncDownDataAsync reads it from the static field and not from a
                    // parameter.
                    return await getSyncDownDataAsync();
                }
                catch (Exception e)
                {
                    // getSyncDownDataAsync catches and logs its own exceptions and returns false,
                    // so this handler only sees failures raised outside that method's try block.
                    // Anything caught here is logged and then thrown on to the caller. The early
                    // checks above report false instead of throwing.
                    writeLog("Error Syncing Down Data locally: ", LordaliaLogType.Both, e);
                    throw e;
                }
            }

            /// <summary>
            /// Performs the download and then the save. It returns the save's result only for an
            /// HTTP 200 reply whose body can be read and deserializes to a non-null model. A null
            /// stream, a null model, or a non-200 status that does not throw all fall through to
            /// false. Any exception, including one from the save or from the cache reset, is logged
            /// and also gives false.
            /// </summary>
            private static async Task<bool> getSyncDownDataAsync()
            {
                Task.FromResult(false);

                try
                {
                    // The endpoint path is appended straight onto the stored base address, so the
                    // base is expected without a trailing slash. For venue 12 the request goes to
                    // the base address followed by /POSApp/GetSyncDownData?pVenueID=12. The cast
                    // to HttpWebRequest holds for http and https addresses.
                    var req = (HttpWebRequest)WebRequest.Create(mLordaliaAPI + "/POSApp/GetSyncDownData?pVenueID=" + SdlCache.ActiveVenue.VenueID);
                    
                    //Setup Lordalia API Headers
                    req.Headers.Add("x-VenueID", SdlCache.ActiveVenue.VenueID.ToString());
                    req.Headers.Add("x-api-key", "YOUR_API_KEY");
                    // The session token is a fixed text prefix with the active venue ID appended.
                    // The venue ID is therefore sent three times: in the query string, in
                    // x-VenueID, and inside this token. x-IsServer is sent as 1 on every request.
                    req.Headers.Add("x-session-token", "ServerToken" + SdlCache.ActiveVenue.VenueID);
                    req.Headers.Add("x-IsServer", "1");

                    // The request is a GET over HTTP/1.1 with no body and keep-alive turned off,
                    // so the connection closes after this single exchange. ContentLength 0 matches
                    // the empty body, and the JSON content type describes a body that is never
                    // sent.
                    req.KeepAlive = false;
                    req.ProtocolVersion = HttpVersion.Version11;
                    req.Method = "GET";
                    req.ContentType = "application/json";
                    req.ContentLength = 0;

                    // GetResponseAsync throws a WebException for most 4xx and 5xx replies. Those
                    // cases reach the catch below, not the else branch.
                    using var resp = await req.GetResponseAsync();

                    // Only status 200 leads to the save. Statuses that GetResponseAsync returns
                    // without throwing, such as 204, go to the else branch and are logged.
                    if (((HttpWebResponse)resp).StatusCode == HttpStatusCode.OK)
                    {
                        using (var stream = resp.GetResponseStream())
                        {
                            // GetResponseStream may give null here. In that case nothing is read,
                            // and control falls through to the final false return.
                            if (stream != null)
                            {
                                using (var reader = new StreamReader(stream))
                                {
                                    // ReadToEnd loads the whole JSON body into one string and runs
                                    // synchronously inside this async method, so the full payload
                                    // is held in memory before deserialization starts.
                                    var respString = reader.ReadToEnd();
                                    var response = new SyncDownModel();

                                    // The SyncDownModel created on the line above is always
                                    // replaced by this result. A body that is the JSON literal
                                    // null deserializes to null, which the check below catches.
                                    // Malformed JSON throws instead and ends in the catch at the
                                    // end of this method.
                                    response = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncDownModel>(respString);

                                    if (response != null)
                                    {
                                        // The payload is stored in the static field because every
                                        // updateSyncData case reads its rows from mData rather
                                        // than receiving them as an argument.
                                        mData = response;

                                        var result = await saveSyncDownDataAsync();

                                        if (result)
                                        {
                                            // SdlCache.ResetAll runs only when every category
                                            // reported success. After a partial failure the cache
                                            // is left as it was, even though some tables may
                                            // already hold new rows committed by their own
                                            // transactions.
                                            SdlCache.ResetAll();
                                        }

                                        // The save's result is passed back unchanged, so false
                                        // here means the payload arrived but at least one category
                                        // failed, or there was nothing to save.
                                        return result;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The status is logged by its enum name, for example NoContent for 204,
                        // and control then falls through to the final false return.
                        writeLog("HTTP request 'GetSyncDownData' was not successful. Status code: " + ((HttpWebResponse)resp).StatusCode, LordaliaLogType.Both);
                    }
                }
                catch (Exception e)
                {
                    // Network errors, 4xx and 5xx WebExceptions, JSON errors and failures from
                    // SdlCache.ResetAll all end here. They become a false return rather than an
                    // exception, so SyncData's own catch does not see them.
                    writeLog("Error posting sync up data: ", LordaliaLogType.Both, e);

                    return false;
                }

                // Reached when the status was not 200, the stream was null, or the payload
                // deserialized to null. In each of these cases nothing was saved.
                return await Task.FromResult(false);
            }

            /// <summary>
            /// Queues one updateSyncData call for each category that has data and combines their
            /// results. Most lists are queued only when they are non-null and non-empty, so an
            /// empty list leaves that table's current rows untouched instead of clearing it.
            /// Products, Venue and Interfaces are queued whenever they are non-null. The method
            /// returns false if mData is null or if any queued category failed.
            /// </summary>
            private static async Task<bool> saveSyncDownDataAsync()
            {
                var tasks = new List<Task<bool>>();

                // mData is checked before any call is queued, so no case can dereference a null
                // payload.
                if (mData == null) return false;

                #region Saving Sync Down data

                try
                {
                    // updateSyncData contains no await, so each call does all of its database work
                    // synchronously before it returns an already finished task. The categories are
                    // therefore written one after another, in the order of these checks, rather
                    // than in parallel, and Task.WhenAll below only collects their results.
                    if (mData.CashDenominations != null && mData.CashDenominations.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.CashDenominations));

                    if (mData.PaymentTypes != null && mData.PaymentTypes.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.PaymentTypes));

                    if (mData.PayoutReasons != null && mData.PayoutReasons.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.PayoutReasons));

                    if (mData.StorageAreas != null && mData.StorageAreas.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.StorageAreas));

                    if (mData.Taxes != null && mData.Taxes.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Taxes));

                    if (mData.Users != null && mData.Users.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Users));

                    if (mData.PreDefinedTables != null && mData.PreDefinedTables.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.PreDefinedTables));

                    if (mData.Titles != null && mData.Titles.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Titles));

                    if (mData.Reasons != null && mData.Reasons.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Reasons));

                    if (mData.RateRules != null && mData.RateRules.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.RateRules));

                    if (mData.ModifierRules != null && mData.ModifierRules.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ModifierRules));

                    if (mData.Modifiers != null && mData.Modifiers.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Modifiers));

                    if (mData.PaymentDevices != null && mData.PaymentDevices.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.PaymentDevices));

                    if (mData.Terminals != null && mData.Terminals.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Terminals));

                    if (mData.Countries != null && mData.Countries.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Countries));

                    if (mData.CategoriesSequences != null && mData.CategoriesSequences.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.CategoriesSequences));

                    if (mData.SubCategoriesSequences != null && mData.SubCategoriesSequences.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.SubCategoriesSequences));

                    if (mData.Categories != null && mData.Categories.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Categories));

                    if (mData.SubCategories != null && mData.SubCategories.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.SubCategories));

                    // Products is a container that holds two lists, Products and SalesProducts, so
                    // only null is tested here. The Products case then checks each inner list for
                    // itself.
                    if (mData.Products != null)
                        tasks.Add(updateSyncData(SyncDataTypes.Products));

                    if (mData.Accounts != null && mData.Accounts.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Accounts));
                    
                    if (mData.Rates != null && mData.Rates.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Rates));

                    // Venue is a single object rather than a list, and it is saved as one row
                    // whenever it is present.
                    if (mData.Venue != null)
                        tasks.Add(updateSyncData(SyncDataTypes.Venue));

                    if (mData.Deliveries != null && mData.Deliveries.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Deliveries));

                    if (mData.ExpenseTypes != null && mData.ExpenseTypes.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ExpenseTypes));

                    if (mData.TaxLevies != null && mData.TaxLevies.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.TaxLevies));

                    if (mData.ProductTypeTaxes != null && mData.ProductTypeTaxes.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ProductTypeTaxes));

                    if (mData.POSRevenueCenters != null && mData.POSRevenueCenters.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.POSRevenueCenters));

                    if (mData.Levies != null && mData.Levies.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.Levies));

                    if (mData.RateNameLevies != null && mData.RateNameLevies.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.RateNameLevies));

                    // Interfaces is also a single object, saved as one row whenever it is
                    // non-null.
                    if (mData.Interfaces != null)
                        tasks.Add(updateSyncData(SyncDataTypes.Interfaces));

                    if (mData.ProductTypes != null && mData.ProductTypes.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ProductTypes));

                    if (mData.ProductRates != null && mData.ProductRates.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ProductRates));

                    if (mData.UserSecurities != null && mData.UserSecurities.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.UserSecurities));

                    if (mData.ProductsSequences != null && mData.ProductsSequences.Count > 0)
                        tasks.Add(updateSyncData(SyncDataTypes.ProductsSequences));

                    // Because each queued call has already finished, WhenAll completes at once and
                    // returns the results in queue order. An empty queue gives an empty array.
                    var results = await Task.WhenAll(tasks);

                    // True only when no result is false. For results true, false, true, Any finds
                    // the false and the method returns false. With nothing queued the array is
                    // empty and the method returns true, so a payload with every list empty still
                    // counts as success and leads to a cache reset.
                    return !results.Any(R => !R);
                }
                catch (Exception e)
                {
                    // Each updateSyncData call catches its own exceptions and returns false, so
                    // reaching this handler means the failure came from this method's own property
                    // checks or task handling.
                    writeLog("Error Saving Sync Down Data:", LordaliaLogType.Both, e);

                    return false;
                }

                #endregion
            }

            /// <summary>
            /// Replaces the local rows of one category with the downloaded ones. Every case follows
            /// the same steps: open a handler, begin a transaction, DELETE the existing rows,
            /// insert each downloaded row with a parameterized INSERT, then commit if everything
            /// succeeded or roll back otherwise, and return that outcome. Each case uses its own
            /// handler and transaction, so a failure in one category does not undo another
            /// category's committed work.
            /// </summary>
            private static async Task<bool> updateSyncData(SyncDataTypes pType)
            {
                try
                {
                    // Each case returns from inside its own block, so no case falls through to the
                    // next one. An enum value without a case reaches default and returns false.
                    switch (pType)
                    {
                        case SyncDataTypes.CashDenominations:
                        {
                            //Save cash denominations here
                            DbTransaction cashDenominationsTransaction = null;

                            // The transaction variable is declared before the try so the catch
                            // block can still reach it and roll back. It stays null if creating
                            // the handler or starting the transaction fails, and the catch checks
                            // for that before calling Rollback.
                            try
                            {
                                // The using block disposes the handler when the case returns. On
                                // the success path that happens after Commit or Rollback has
                                // already run.
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    // The DELETE and every INSERT are attached to this one
                                    // transaction. The table is either fully replaced or, after a
                                    // rollback, left with its previous rows.
                                    cashDenominationsTransaction = database.BeginTransaction();

                                    string sqlCashDenominations = "DELETE FROM SdlCashDenominations;";
                                    // In the way it is used throughout this method, CreateCommand
                                    // sets the handler's current command, the AddParameter calls
                                    // that follow attach to it, and ExecuteNonQuery runs it. Each
                                    // statement therefore has to be created before its parameters
                                    // are added.
                                    database.CreateCommand(sqlCashDenominations, cashDenominationsTransaction);

                                    // The delete counts as successful with zero or more affected
                                    // rows, because clearing an already empty table affects 0
                                    // rows. Only a negative count would make result false.
                                    var result = database.ExecuteNonQuery() >= 0;

                                    // If the delete fails, the insert loop is skipped, result
                                    // stays false, and the transaction is rolled back below.
                                    if (result)
                                    {
                                        // An empty CashDenominations list never reaches this case,
                                        // because saveSyncDownDataAsync skips it. So when this
                                        // case runs, the delete is followed by at least one
                                        // insert.
                                        foreach (var denominationObj in mData.CashDenominations)
                                        {
                                            // The SQL text is the same for every row and is
                                            // rebuilt on each pass. Only the bound parameter
                                            // values change from row to row.
                                            string sqlDenomination =
                                                "INSERT INTO SdlCashDenominations(CashDenominationID, Value, CashDenominationType, IsActive) VALUES (@CashDenominationID, @Value, @CashDenominationType, @IsActive);";


                                            // Result is tested at the top of each pass, so after
                                            // one failed insert the loop stops before the next
                                            // row. The first pass always goes ahead, because
                                            // result had to be true to enter the loop.
                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlDenomination, cashDenominationsTransaction);

                                            //Setup parameters
                                            database.AddParameter("@CashDenominationID", DbType.Int32, denominationObj.CashDenominationID, ParameterDirection.Input);
                                            // Value is bound as Decimal, so amounts keep their
                                            // exact decimal digits. CashDenominationType and
                                            // IsActive are stored as an integer and a boolean.
                                            database.AddParameter("@Value", DbType.Decimal, denominationObj.Value, ParameterDirection.Input);
                                            database.AddParameter("@CashDenominationType", DbType.Int32, denominationObj.CashDenominationType, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, denominationObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    // Each insert must affect more than 0 rows to count. For
                                    // example, with three denominations where the second insert
                                    // reports 0 rows, result becomes false, the third row is never
                                    // tried, the rollback restores the old table, and the case
                                    // returns false.
                                    if (result)
                                        cashDenominationsTransaction.Commit();
                                    else
                                        cashDenominationsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                // Any exception from the delete, an insert or the commit ends
                                // here. The rollback undoes whatever part of the replacement had
                                // already run, and the case reports false instead of throwing.
                                if (cashDenominationsTransaction != null)
                                    cashDenominationsTransaction.Rollback();

                                writeLog("Error updating Cash Denominations:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlPaymentTypes, keyed by PaymentTypeID, using the same
                        // delete-then-insert sequence in one transaction. Each row also carries
                        // the Name, Description and display and refund flags.
                        case SyncDataTypes.PaymentTypes:
                        {
                            //Save payment types here
                            DbTransaction paymentTypesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    paymentTypesTransaction = database.BeginTransaction();

                                    string sqlPaymentTypes = "DELETE FROM SdlPaymentTypes;";

                                    database.CreateCommand(sqlPaymentTypes, paymentTypesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        // An empty PaymentTypes list is filtered out before this
                                        // case is called, so a successful run never leaves
                                        // SdlPaymentTypes empty.
                                        foreach (var paymentTypeObj in mData.PaymentTypes)
                                        {
                                            string sqlPaymentType =
                                                "INSERT INTO SdlPaymentTypes(PaymentTypeID, Name, Description, DispSelection, PosSelectable, ShowRefund, IsActive) VALUES (@PaymentTypeID, @Name, @Description, @DispSelection, @PosSelectable, @ShowRefund, @IsActive);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlPaymentType, paymentTypesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@PaymentTypeID", DbType.Int32, paymentTypeObj.PaymentTypeID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, paymentTypeObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, paymentTypeObj.Description, ParameterDirection.Input);
                                            database.AddParameter("@DispSelection", DbType.Boolean, paymentTypeObj.DispSelection, ParameterDirection.Input);
                                            database.AddParameter("@PosSelectable", DbType.String, paymentTypeObj.PosSelectable, ParameterDirection.Input);
                                            // The ShowRefund column is filled from the model's
                                            // ShowAsRefund property. Parameter names follow the
                                            // column names, not the model's property names.
                                            database.AddParameter("@ShowRefund", DbType.String, paymentTypeObj.ShowAsRefund, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.String, paymentTypeObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        paymentTypesTransaction.Commit();
                                    else
                                        paymentTypesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (paymentTypesTransaction != null)
                                    paymentTypesTransaction.Rollback();

                                writeLog("Error updating Payment Types:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlPayoutReasons. Each downloaded reason is stored under its
                        // PayoutID, with its Reason text and IsActive flag.
                        case SyncDataTypes.PayoutReasons:
                        {
                            //Save payout Reasons here
                            DbTransaction payoutReasonNamesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    payoutReasonNamesTransaction = database.BeginTransaction();

                                    string sqlpayoutReasonNames = "DELETE FROM SdlPayoutReasons;";

                                    database.CreateCommand(sqlpayoutReasonNames, payoutReasonNamesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        // Rows are inserted in list order. If one insert reports 0
                                        // rows, that reason and everything after it are dropped,
                                        // and the rollback discards the rows already inserted.
                                        foreach (var payoutReason in mData.PayoutReasons)
                                        {
                                            string sqlpayoutReasonName =
                                                "INSERT INTO SdlPayoutReasons(PayoutID, Reason, IsActive) VALUES (@PayoutID, @Reason, @IsActive);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlpayoutReasonName, payoutReasonNamesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@PayoutID", DbType.Int32, payoutReason.PayoutID, ParameterDirection.Input);
                                            database.AddParameter("@Reason", DbType.String, payoutReason.Reason, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, payoutReason.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        payoutReasonNamesTransaction.Commit();
                                    else
                                        payoutReasonNamesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (payoutReasonNamesTransaction != null)
                                    payoutReasonNamesTransaction.Rollback();

                                writeLog("Error updating Payout Reasons:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlStorageAreas, one row per downloaded area, with its AreaID,
                        // Name and IsActive flag.
                        case SyncDataTypes.StorageAreas:
                        {
                            //Save storage areas here
                            DbTransaction storageTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    storageTransaction = database.BeginTransaction();

                                    string sqlStorageAreas = "DELETE FROM SdlStorageAreas;";

                                    database.CreateCommand(sqlStorageAreas, storageTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        // In the INSERT the Name placeholder comes before AreaID,
                                        // while the parameters below are added with AreaID first.
                                        // Values are tied to the placeholders by name.
                                        foreach (var storageAreaObj in mData.StorageAreas)
                                        {
                                            string sqlStorageArea =
                                                "INSERT INTO SdlStorageAreas(Name, AreaID, IsActive) VALUES (@Name, @AreaID, @IsActive);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlStorageArea, storageTransaction);

                                            //Setup parameters
                                            database.AddParameter("@AreaID", DbType.Int32, storageAreaObj.AreaID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, storageAreaObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.String, storageAreaObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        storageTransaction.Commit();
                                    else
                                        storageTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (storageTransaction != null)
                                    storageTransaction.Rollback();

                                writeLog("Error updating Storage Areas:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlTaxes. Each tax stores its base Percentage together with its
                        // rule fields: RuleDays, RulePercentage, RuleActive and RuleInclPackages.
                        case SyncDataTypes.Taxes:
                        {
                            //Save taxes here
                            DbTransaction taxesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    taxesTransaction = database.BeginTransaction();

                                    string sqlTaxes = "DELETE FROM SdlTaxes;";

                                    database.CreateCommand(sqlTaxes, taxesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;
                                    
                                    if (result)
                                    {
                                        foreach (var taxObj in mData.Taxes)
                                        {
                                            string sqlTax =
                                                "INSERT INTO SdlTaxes(TaxID, Name, Percentage, RuleDays, RulePercentage, RuleActive, RuleInclPackages, IsActive) VALUES (@TaxID, @Name, @Percentage, @RuleDays, @RulePercentage, @RuleActive, @RuleInclPackages, @IsActive);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlTax, taxesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@TaxID", DbType.Int32, taxObj.TaxID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, taxObj.Name, ParameterDirection.Input);
                                            // Both percentage fields are bound as Double, and
                                            // RuleDays as an integer.
                                            database.AddParameter("@Percentage", DbType.Double, taxObj.Percentage, ParameterDirection.Input);
                                            database.AddParameter("@RuleDays", DbType.Int32, taxObj.RuleDays, ParameterDirection.Input);
                                            database.AddParameter("@RulePercentage", DbType.Double, taxObj.RulePercentage, ParameterDirection.Input);
                                            database.AddParameter("@RuleActive", DbType.Boolean, taxObj.RuleActive, ParameterDirection.Input);
                                            database.AddParameter("@RuleInclPackages", DbType.Boolean, taxObj.RuleInclPackages, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, taxObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        taxesTransaction.Commit();
                                    else
                                        taxesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (taxesTransaction != null)
                                    taxesTransaction.Rollback();

                                writeLog("Error updating taxes:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces the user table, SdUsers. The password is not stored in the form
                        // it was received: it goes through database functions inside the INSERT
                        // itself.
                        case SyncDataTypes.Users:
                        {
                            //Save users here
                            DbTransaction usersTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    usersTransaction = database.BeginTransaction();

                                    //Clear current users
                                    string sqlClearUsers = "DELETE FROM SdUsers;";

                                    database.CreateCommand(sqlClearUsers, usersTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var userObj in mData.Users)
                                        {
                                            // The Password column is computed in SQL: @Password is
                                            // converted to nvarchar and passed to SQL Server's
                                            // EncryptByPassPhrase, with the user's LoginName bound
                                            // as the pass phrase. The same LoginName also fills
                                            // the Username column, so decrypting a stored password
                                            // later needs that login name.
                                            string sqlUser =
                                                "INSERT INTO SdUsers(UserID, Firstname, Lastname, " +
                                                "Password, IsSuperUser, FloatControl, FloatAmount, Username, AuthApps) " +
                                                "VALUES (@UserID, @Firstname, @Lastname, " +

                                                //Username
                                                "EncryptByPassPhrase(@PassPhrase, " +

                                                //Password
                                                "CONVERT(nvarchar, @Password)), " +
                                                "@IsSuperUser, @FloatControl, @FloatAmount, @Username, @AuthApps);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlUser, usersTransaction);

                                            //Setup parameters
                                            database.AddParameter("@UserID", DbType.Int32, userObj.UserID, ParameterDirection.Input);
                                            database.AddParameter("@Firstname", DbType.String, userObj.Firstname, ParameterDirection.Input);
                                            database.AddParameter("@Lastname", DbType.String, userObj.Lastname, ParameterDirection.Input);
                                            // @PassPhrase and @Username are both bound to
                                            // LoginName. A user whose login name changes on the
                                            // server is therefore re-encrypted with the new name
                                            // on the next sync.
                                            database.AddParameter("@PassPhrase", DbType.String, userObj.LoginName, ParameterDirection.Input);
                                            database.AddParameter("@Password", DbType.String, userObj.Password, ParameterDirection.Input);
                                            database.AddParameter("@IsSuperUser", DbType.Boolean, userObj.IsSuperUser, ParameterDirection.Input);
                                            database.AddParameter("@FloatControl", DbType.Boolean, userObj.FloatControl, ParameterDirection.Input);
                                            // FloatAmount is bound as Decimal, and FloatControl as
                                            // a boolean flag next to it.
                                            database.AddParameter("@FloatAmount", DbType.Decimal, userObj.FloatAmount, ParameterDirection.Input);
                                            database.AddParameter("@Username", DbType.String, userObj.LoginName, ParameterDirection.Input);
                                            // AuthApps is an enum. It is bound as its integer value.
                                            database.AddParameter("@AuthApps", DbType.Int32, (int)userObj.AuthApps, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        usersTransaction.Commit();
                                    else
                                        usersTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (usersTransaction != null)
                                    usersTransaction.Rollback();

                                writeLog("Error updating users:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces the rows of the table named Pre-Defined Tables, storing only
                        // TableID and Name for each.
                        case SyncDataTypes.PreDefinedTables:
                        {
                            //Save PreDefinedTables here
                            DbTransaction preDefinedTablesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    preDefinedTablesTransaction = database.BeginTransaction();

                                    // The table name contains spaces and a hyphen, so it must stay
                                    // in square brackets in both the DELETE and the INSERT.
                                    string sqlPreDefinedTables = "DELETE FROM [Pre-Defined Tables];";

                                    database.CreateCommand(sqlPreDefinedTables, preDefinedTablesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var preDefinedTable in mData.PreDefinedTables)
                                        {
                                            string sqlPreDefinedTable =
                                                "INSERT INTO [Pre-Defined Tables](TableID, Name) VALUES (@TableID, @Name);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlPreDefinedTable, preDefinedTablesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@TableID", DbType.Int32, preDefinedTable.TableID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, preDefinedTable.Name, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        preDefinedTablesTransaction.Commit();
                                    else
                                        preDefinedTablesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (preDefinedTablesTransaction != null)
                                    preDefinedTablesTransaction.Rollback();

                                writeLog("Error updating PreDefinedTables:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlTitles, with TitleID, Name and IsActive for each downloaded
                        // title.
                        case SyncDataTypes.Titles:
                        {
                            //Save title here
                            DbTransaction titlesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    titlesTransaction = database.BeginTransaction();

                                    string sqlTitle = "DELETE FROM SdlTitles;";

                                    database.CreateCommand(sqlTitle, titlesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        // The TitleID column is filled from the model's ID
                                        // property, not from a property named TitleID.
                                        foreach (var titleObj in mData.Titles)
                                        {
                                            string sqlTitleRecord =
                                                "INSERT INTO SdlTitles(TitleID, Name, IsActive) VALUES (@TitleID, @Name, @IsActive);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlTitleRecord, titlesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@TitleID", DbType.Int32, titleObj.ID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, titleObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, titleObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        titlesTransaction.Commit();
                                    else
                                        titlesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (titlesTransaction != null)
                                    titlesTransaction.Rollback();

                                writeLog("Error updating titles:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Reasons arrive as one list of mixed types. This case splits the list by
                        // ReasonType into SdlPOSVoidReasons and SdlDiscountReasons and replaces
                        // both tables in one transaction, so a failure in either table rolls back
                        // both. Reasons of any other ReasonType are not written anywhere.
                        case SyncDataTypes.Reasons:
                        {
                            //Save reason here
                            DbTransaction reasonsTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    reasonsTransaction = database.BeginTransaction();

                                    string sqlReason = "DELETE FROM SdlPOSVoidReasons;";
                                    // Both DELETE statements are joined into one command text and
                                    // run in a single ExecuteNonQuery. The two tables are cleared
                                    // together even when the list holds only one type of reason,
                                    // so a list of only PosVoid reasons leaves the discount table
                                    // empty.
                                    sqlReason += "DELETE FROM SdlDiscountReasons;";

                                    database.CreateCommand(sqlReason, reasonsTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if(result)
                                    {
                                        // Void reasons are inserted first, and the discount loop
                                        // runs only if all of them succeeded. For example, two
                                        // PosVoid reasons and one Discount reason give two rows in
                                        // the void table and one in the discount table.
                                        if (mData.Reasons.Where(R => R.ReasonType == ReasonType.PosVoid).ToList().Count > 0)
                                        {
                                            foreach (var reasonObj in mData.Reasons.Where(R => R.ReasonType == ReasonType.PosVoid))
                                            {
                                                string sqlReasonRecord =
                                                    "INSERT INTO SdlPOSVoidReasons(POSVoidReasonID,POSVoidReason) VALUES (@POSVoidReasonID, @POSVoidReason);";

                                                if (!result) break;

                                                //create insert command
                                                database.CreateCommand(sqlReasonRecord, reasonsTransaction);

                                                //Setup parameters
                                                database.AddParameter("@POSVoidReasonID", DbType.Int32, reasonObj.ReasonID, ParameterDirection.Input);
                                                // Both target tables use the same model fields:
                                                // ReasonID becomes the table's ID column and
                                                // ReasonName its text column.
                                                database.AddParameter("@POSVoidReason", DbType.String, reasonObj.ReasonName, ParameterDirection.Input);

                                                //execute insert command
                                                result = database.ExecuteNonQuery() > 0;

                                            }
                                        }

                                        // If a void insert failed, the discount loop is skipped,
                                        // and the rollback below also restores the void table. A
                                        // list with no PosVoid reasons skips the first loop, and
                                        // result is still true from the delete, so the discount
                                        // rows go in.
                                        if (result)
                                        {
                                            if (mData.Reasons.Where(R => R.ReasonType == ReasonType.Discount).ToList().Count > 0)
                                            {
                                                foreach (var reasonObj in mData.Reasons.Where(R => R.ReasonType == ReasonType.Discount))
                                                {
                                                    string sqlReasonRecord =
                                                        "INSERT INTO SdlDiscountReasons(DiscountReasonID, DiscountReason) VALUES (@DiscountReasonID, @DiscountReason);";

                                                    if (!result) break;

                                                    //create insert command
                                                    database.CreateCommand(sqlReasonRecord, reasonsTransaction);

                                                    //Setup parameters
                                                    database.AddParameter("@DiscountReasonID", DbType.Int32, reasonObj.ReasonID, ParameterDirection.Input);
                                                    database.AddParameter("@DiscountReason", DbType.String, reasonObj.ReasonName, ParameterDirection.Input);

                                                    //execute insert command
                                                    result = database.ExecuteNonQuery() > 0;

                                                }
                                            }
                                        }
                                    }
                                    
                                    if (result)
                                        reasonsTransaction.Commit();
                                    else
                                        reasonsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (reasonsTransaction != null)
                                    reasonsTransaction.Rollback();

                                writeLog("Error updating reasons:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxPOSRateRules. Each rule links a rate to a product, product
                        // type or subcategory, and holds from/to values, four replacement values,
                        // weekdays and a terminal number.
                        case SyncDataTypes.RateRules:
                        {
                            //Save rate Rules here
                            DbTransaction rateRulesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    rateRulesTransaction = database.BeginTransaction();

                                    string sqlClearRateRules = "DELETE FROM SxPOSRateRules;";

                                    database.CreateCommand(sqlClearRateRules, rateRulesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var rateRuleObj in mData.RateRules)
                                        {
                                            string sqlRateRule =
                                                "INSERT INTO SxPOSRateRules(POSRateRuleID, LinkID, RateID, ProductID, ProductTypeID, SubCategoryID, ValueFrom, ValueTo, ReplaceValue1, " +
                                                "ReplaceValue2, ReplaceValue3, ReplaceValue4, WeekDays, IsActive, TerminalNo) VALUES (@POSRateRuleID, @LinkID, @RateID, @ProductID, @ProductTypeID, @SubCategoryID, " +
                                                "@ValueFrom, @ValueTo, @ReplaceValue1, @ReplaceValue2, @ReplaceValue3, @ReplaceValue4, @WeekDays, @IsActive, @TerminalNo);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlRateRule, rateRulesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@POSRateRuleID", DbType.Int32, rateRuleObj.POSRateRuleID, ParameterDirection.Input);
                                            // LinkID is filled from the model's ActiveRuleID
                                            // rather than from a separate link value.
                                            database.AddParameter("@LinkID", DbType.Int32, rateRuleObj.ActiveRuleID, ParameterDirection.Input);
                                            database.AddParameter("@RateID", DbType.Int32, rateRuleObj.RateID, ParameterDirection.Input);
                                            database.AddParameter("@ProductID", DbType.Int32, rateRuleObj.ProductID, ParameterDirection.Input);
                                            database.AddParameter("@ProductTypeID", DbType.Int32, rateRuleObj.ProductTypeID, ParameterDirection.Input);
                                            database.AddParameter("@SubCategoryID", DbType.Int32, rateRuleObj.SubCategoryID, ParameterDirection.Input);
                                            // ValueFrom, ValueTo, ReplaceValue1, ReplaceValue2 and
                                            // WeekDays are all bound as strings. Only
                                            // ReplaceValue3 and ReplaceValue4 are numeric, bound
                                            // as Decimal.
                                            database.AddParameter("@ValueFrom", DbType.String, rateRuleObj.ValueFrom, ParameterDirection.Input);
                                            database.AddParameter("@ValueTo", DbType.String, rateRuleObj.ValueTo, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValue1", DbType.String, rateRuleObj.ReplaceValue1, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValue2", DbType.String, rateRuleObj.ReplaceValue2, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValue3", DbType.Decimal, rateRuleObj.ReplaceValue3, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValue4", DbType.Decimal, rateRuleObj.ReplaceValue4, ParameterDirection.Input);
                                            database.AddParameter("@WeekDays", DbType.String, rateRuleObj.WeekDays, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, rateRuleObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@TerminalNo", DbType.String, rateRuleObj.TerminalNo, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        rateRulesTransaction.Commit();
                                    else
                                        rateRulesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (rateRulesTransaction != null)
                                    rateRulesTransaction.Rollback();

                                writeLog("Error updating rate rules:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxModifierRules. Each row holds a product, its from/to values,
                        // the two replacement values X and Y, and weekdays.
                        case SyncDataTypes.ModifierRules:
                        {
                            //Save modifier rules here
                            DbTransaction modifierRulesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    modifierRulesTransaction = database.BeginTransaction();

                                    string sqlClearmodifierRules = "DELETE FROM SxModifierRules;";

                                    database.CreateCommand(sqlClearmodifierRules, modifierRulesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var modRuleObj in mData.ModifierRules)
                                        {
                                            string sqlModRule =
                                                "INSERT INTO SxModifierRules(ModifierRuleID, LinkID, ProductID, ValueFrom, ValueTo, ReplaceValueX, " +
                                                "ReplaceValueY, WeekDays, IsActive) VALUES (@ModifierRuleID, @LinkID, @ProductID, @ValueFrom, @ValueTo, @ReplaceValueX, @ReplaceValueY, @WeekDays, @IsActive);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlModRule, modifierRulesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@ModifierRuleID", DbType.Int32, modRuleObj.ModifierRuleID, ParameterDirection.Input);
                                            // As with rate rules, LinkID is taken from the model's
                                            // ActiveRuleID.
                                            database.AddParameter("@LinkID", DbType.Int32, modRuleObj.ActiveRuleID, ParameterDirection.Input);
                                            database.AddParameter("@ProductID", DbType.Int32, modRuleObj.ProductID, ParameterDirection.Input);
                                            database.AddParameter("@ValueFrom", DbType.String, modRuleObj.ValueFrom, ParameterDirection.Input);
                                            database.AddParameter("@ValueTo", DbType.String, modRuleObj.ValueTo, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValueX", DbType.String, modRuleObj.ReplaceValueX, ParameterDirection.Input);
                                            database.AddParameter("@ReplaceValueY", DbType.String, modRuleObj.ReplaceValueY, ParameterDirection.Input);
                                            database.AddParameter("@WeekDays", DbType.String, modRuleObj.WeekDays, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, modRuleObj.IsActive, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        modifierRulesTransaction.Commit();
                                    else
                                        modifierRulesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (modifierRulesTransaction != null)
                                    modifierRulesTransaction.Rollback();

                                writeLog("Error updating modifier rules:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Modifiers are stored in SdlPOSComments. Each model's CommentID and
                        // Comment fill POSCommentID and POSComment, next to its price, quantity,
                        // group, product and online description.
                        case SyncDataTypes.Modifiers:
                        {
                            //Save comments here
                            DbTransaction commentsTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    commentsTransaction = database.BeginTransaction();

                                    string sqlComments = "DELETE FROM SdlPOSComments;";

                                    database.CreateCommand(sqlComments, commentsTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var commentObj in mData.Modifiers)
                                        {
                                            string sqlComment =
                                                "INSERT INTO SdlPOSComments(POSCommentID, POSComment, Price, Quantity, GroupID, ProductID, OnlineModifierDescription, IsActive) " +
                                                "VALUES (@POSCommentID, @POSComment, @Price, @Quantity, @GroupID, @ProductID, @OnlineModifierDescription, @IsActive);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlComment, commentsTransaction);

                                            //Setup parameters
                                            database.AddParameter("@POSCommentID", DbType.Int32, commentObj.CommentID, ParameterDirection.Input);
                                            database.AddParameter("@POSComment", DbType.String, commentObj.Comment, ParameterDirection.Input);
                                            // Price and Quantity are both bound as Decimal, so
                                            // fractional quantities are kept exactly as sent.
                                            database.AddParameter("@Price", DbType.Decimal, commentObj.Price, ParameterDirection.Input);
                                            database.AddParameter("@Quantity", DbType.Decimal, commentObj.Quantity, ParameterDirection.Input);
                                            database.AddParameter("@GroupID", DbType.Int32, commentObj.GroupID, ParameterDirection.Input);
                                            database.AddParameter("@ProductID", DbType.Int32, commentObj.ProductID, ParameterDirection.Input);
                                            database.AddParameter("@OnlineModifierDescription", DbType.String, commentObj.OnlineModifierDescription, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, commentObj.IsActive, ParameterDirection.Input);


                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        commentsTransaction.Commit();
                                    else
                                        commentsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (commentsTransaction != null)
                                    commentsTransaction.Rollback();

                                writeLog("Error updating modifiers:", LordaliaLogType.Both, e);

                                return false;
                            }

                        }

                        // Replaces the PaymentDevices table, storing each device's ID, name, port
                        // number and model ID.
                        case SyncDataTypes.PaymentDevices:
                        {
                            //Save devices here
                            DbTransaction devicesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    devicesTransaction = database.BeginTransaction();

                                    string sqlDevices = "DELETE FROM PaymentDevices;";

                                    database.CreateCommand(sqlDevices, devicesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var deviceObj in mData.PaymentDevices)
                                        {
                                            string sqlDevice =
                                                "INSERT INTO PaymentDevices(PaymentDeviceID, Name, PortNumber, ModelID) VALUES (@PaymentDeviceID, @Name, @PortNumber, @ModelID);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlDevice, devicesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@PaymentDeviceID", DbType.Int32, deviceObj.PaymentDeviceID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, deviceObj.Name, ParameterDirection.Input);
                                            // PortNumber and ModelID are bound as integers.
                                            database.AddParameter("@PortNumber", DbType.Int32, deviceObj.PortNumber, ParameterDirection.Input);
                                            database.AddParameter("@ModelID", DbType.Int32, deviceObj.ModelID, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        devicesTransaction.Commit();
                                    else
                                        devicesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (devicesTransaction != null)
                                    devicesTransaction.Rollback();

                                writeLog("Error updating payment devices:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdPosTerminals. For every terminal that sends a
                        // CategoryStoragePrinterList, it also replaces that terminal's rows in
                        // SxCategoryStorageArea. Terminal rows and link rows share
                        // terminalsTransaction, so one commit or rollback covers all of them.
                        case SyncDataTypes.Terminals:
                        {
                            //Save terminals here
                            DbTransaction terminalsTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    terminalsTransaction = database.BeginTransaction();

                                    string sqlTerminals = "DELETE FROM SdPosTerminals;";

                                    database.CreateCommand(sqlTerminals, terminalsTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var terminalObj in mData.Terminals)
                                        {
                                            // The terminal INSERT has 19 columns. Two of them,
                                            // SalesDepartments and TableTypeSelectionIDs, are
                                            // lists in the model and are stored as text.
                                            string sqlTerminal =
                                                "INSERT INTO SdPosTerminals(VenueID, TerminalName, PosTerminalID, TerminalNo, RevGroup, SalesDepartments, Printer, ChequeReplacementID, " +
                                                "ExcludeResSystem, IgnorePrintWarnings, TableQuickClose, ShowGratuityInvoice, ShowSignatureInvoice, ShowGratuityProForma, ShowSignatureProForma, " +
                                                "FooterProForma, FooterInvoice, PrintRaw, TableTypeSelectionIDs) VALUES" +
                                                "(@VenueID, @TerminalName, @PosTerminalID, @TerminalNo, @RevGroup, @SalesDepartments, @Printer, @ChequeReplacementID, @ExcludeResSystem, @IgnorePrintWarnings, @TableQuickClose, @ShowGratuityInvoice, @ShowSignatureInvoice, @ShowGratuityProForma, @ShowSignatureProForma, @FooterProForma, @FooterInvoice, @PrintRaw, @TableTypeSelectionIDs);";

                                            if (!result) break;

                                            // The list is flattened into one comma-separated
                                            // string. For example, sales departments 2 and 5
                                            // become "2, 5", and an empty list becomes an empty
                                            // string. A null list makes string.Join throw, which
                                            // the catch below turns into a rollback of all
                                            // terminals.
                                            var salesDepartments = string.Join(", ", terminalObj.SalesDepartments);

                                            // TableTypeSelectionIDs is flattened in the same way
                                            // as SalesDepartments above.
                                            var tableTypeSelectionIDs = string.Join(", ", terminalObj.TableTypeSelectionIDs);

                                            //create insert command
                                            database.CreateCommand(sqlTerminal, terminalsTransaction);

                                            //Setup parameters
                                            database.AddParameter("@VenueID", DbType.Int32, terminalObj.VenueID, ParameterDirection.Input);
                                            // The TerminalName column is filled from the model's
                                            // TermName. TerminalNo is stored as text, while
                                            // PosTerminalID is the integer key.
                                            database.AddParameter("@TerminalName", DbType.String, terminalObj.TermName, ParameterDirection.Input);
                                            database.AddParameter("@PosTerminalID", DbType.Int32, terminalObj.PosTerminalID, ParameterDirection.Input);
                                            database.AddParameter("@TerminalNo", DbType.String, terminalObj.TerminalNo, ParameterDirection.Input);
                                            database.AddParameter("@RevGroup", DbType.Int32, terminalObj.RevGroup, ParameterDirection.Input);
                                            database.AddParameter("@SalesDepartments", DbType.String, salesDepartments, ParameterDirection.Input);
                                            database.AddParameter("@Printer", DbType.String, terminalObj.Printer, ParameterDirection.Input);
                                            database.AddParameter("@ChequeReplacementID", DbType.Int32, terminalObj.ChequeReplacementID, ParameterDirection.Input);
                                            database.AddParameter("@ExcludeResSystem", DbType.Boolean, terminalObj.ExcludeResSystem, ParameterDirection.Input);
                                            database.AddParameter("@IgnorePrintWarnings", DbType.Boolean, terminalObj.IgnorePrintWarnings, ParameterDirection.Input);
                                            database.AddParameter("@TableQuickClose", DbType.Boolean, terminalObj.TableQuickClose, ParameterDirection.Input);
                                            database.AddParameter("@ShowGratuityInvoice", DbType.Boolean, terminalObj.ShowGratuityInvoice, ParameterDirection.Input);
                                            database.AddParameter("@ShowSignatureInvoice", DbType.Boolean, terminalObj.ShowSignatureInvoice, ParameterDirection.Input);
                                            database.AddParameter("@ShowGratuityProForma", DbType.Boolean, terminalObj.ShowGratuityProForma, ParameterDirection.Input);
                                            database.AddParameter("@ShowSignatureProForma", DbType.Boolean, terminalObj.ShowSignatureProForma, ParameterDirection.Input);
                                            database.AddParameter("@FooterProForma", DbType.String, terminalObj.FooterProForma, ParameterDirection.Input);
                                            database.AddParameter("@FooterInvoice", DbType.String, terminalObj.FooterInvoice, ParameterDirection.Input);
                                            database.AddParameter("@PrintRaw", DbType.Boolean, terminalObj.PrintRaw, ParameterDirection.Input);
                                            database.AddParameter("@TableTypeSelectionIDs", DbType.String, tableTypeSelectionIDs, ParameterDirection.Input);
                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;
                                            // Storage-area links are written only after the
                                            // terminal's own row has gone in.
                                            if (result)
                                            {
                                                // An exception from the link inserts is logged here
                                                // and sets result to false, so the terminal loop
                                                // ends and everything is rolled back.
                                                try
                                                {
                                                    // A terminal whose list is null keeps its existing
                                                    // SxCategoryStorageArea rows, because the delete
                                                    // below runs only for terminals that sent a list. A
                                                    // non-null empty list deletes the terminal's links
                                                    // and adds none.
                                                    if (terminalObj.CategoryStoragePrinterList != null)
                                                    {
                                                        //Delete current items
                                                        string sqlDeleteCategoryStoragePrinterList = "DELETE FROM SxCategoryStorageArea WHERE TerminalID=" +
                                                                                                     Utils.SQLSetIdStr(terminalObj
                                                                                                         .PosTerminalID);
                                                        // Unlike the other statements, this delete writes
                                                        // the terminal ID into the SQL text through
                                                        // Utils.SQLSetIdStr instead of binding it. It
                                                        // removes only this terminal's links, not the whole
                                                        // table.
                                                        database.CreateCommand(sqlDeleteCategoryStoragePrinterList, terminalsTransaction);
                                                        // The delete counts as a success with 0 affected
                                                        // rows, since a terminal may not have had any links
                                                        // yet.
                                                        result = (database.ExecuteNonQuery() >= 0);
                                                        //Add new ones
                                                        for (int i = 0;
                                                            i < terminalObj.CategoryStoragePrinterList.Count;
                                                            i++)
                                                        {
                                                            // Each link row gets its LinkID from a separate
                                                            // SdlSequence.GetNextValue call for
                                                            // SxCategoryStorageArea. The IDs and the two flags
                                                            // go into the SQL text through Utils.SQLSetIdStr and
                                                            // DatabaseHandler.SQLBoolean, while the two printer
                                                            // names are bound as parameters.
                                                            string sqlAddCategoryStoragePrinter =
                                                                "INSERT INTO SxCategoryStorageArea (LinkID,TerminalID, CategoryID, StorageAreaID, Printer, Printer2, CombinedPrint, UseRecipeStorageArea) VALUES (" +
                                                                SdlSequence.GetNextValue("SxCategoryStorageArea")
                                                                    .ToString() + "," +
                                                                Utils.SQLSetIdStr(terminalObj.PosTerminalID) + "," +
                                                                Utils.SQLSetIdStr(terminalObj.CategoryStoragePrinterList[i]
                                                                    .CategoryID) +
                                                                "," +
                                                                Utils.SQLSetIdStr(terminalObj.CategoryStoragePrinterList[i]
                                                                    .StorageAreaID) +
                                                                ",@Printer,@Printer2," + DatabaseHandlers.DatabaseHandler.SQLBoolean(terminalObj
                                                                    .CategoryStoragePrinterList[i].CombinedPrint) + "," +
                                                                DatabaseHandlers.DatabaseHandler.SQLBoolean(terminalObj
                                                                    .CategoryStoragePrinterList[i].UseRecipeStorageArea) +
                                                                ")";
                                                            database.CreateCommand(sqlAddCategoryStoragePrinter,
                                                                terminalsTransaction);
                                                            // Only Printer and Printer2 are parameters in this
                                                            // statement, so these are the only two AddParameter
                                                            // calls it needs.
                                                            database.AddParameter("@Printer", DbType.String, terminalObj.CategoryStoragePrinterList[i].Printer, ParameterDirection.Input);
                                                            database.AddParameter("@Printer2", DbType.String, terminalObj.CategoryStoragePrinterList[i].Printer2, ParameterDirection.Input);
                                                            result = database.ExecuteNonQuery() > 0;
                                                            if (!result)
                                                            {
                                                                // Stops adding links for this terminal at the first
                                                                // failed insert. The terminal loop then stops on its
                                                                // own result check at the start of its next pass.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    writeLog(e.ToString(), LordaliaLogType.Both, e);
                                                    result = false;
                                                }
                                            }
                                        }
                                    }

                                    if (result)
                                        terminalsTransaction.Commit();
                                    else
                                        terminalsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (terminalsTransaction != null)
                                    terminalsTransaction.Rollback();

                                writeLog("Error updating terminals:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces three related tables in one transaction: SlCountries,
                        // SdlProvinces and SdlCities. Each country carries its divisions and each
                        // division carries its cities. They are inserted depth-first, so a
                        // country's provinces and their cities go in straight after the country.
                        case SyncDataTypes.Countries:
                        {
                            //Save countries here
                            DbTransaction countriesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    countriesTransaction = database.BeginTransaction();

                                    // All three tables are cleared before any insert, so no
                                    // province or city from earlier data survives a successful
                                    // sync.
                                    string sqlCountries = "DELETE FROM SlCountries;";

                                    database.CreateCommand(sqlCountries, countriesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    //Clear Provinces
                                    string sqlClearProvinces = "DELETE FROM SdlProvinces;";

                                    database.CreateCommand(sqlClearProvinces, countriesTransaction);
                                    result = database.ExecuteNonQuery() >= 0;

                                    //Clear cities
                                    string sqlClearCities = "DELETE FROM SdlCities;";

                                    database.CreateCommand(sqlClearCities, countriesTransaction);
                                    result = database.ExecuteNonQuery() >= 0;
                                    
                                    if (result)
                                    {
                                        // The loop variables use explicit model types,
                                        // POSCountryModel here and DivisionModel and CityModel
                                        // below, matching the nested lists in the payload.
                                        foreach (POSCountryModel country in mData.Countries)
                                        {
                                            string sqlCountry =
                                                "INSERT INTO SlCountries(CountryID, Name, CountryCode, ProvinceDisplayName, HasDivisions) VALUES (@CountryID, @Name, @CountryCode, @ProvinceDisplayName, @HasDivisions);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlCountry, countriesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@CountryID", DbType.Int32, country.ID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, country.Name, ParameterDirection.Input);
                                            // CountryCode is bound as an integer from the model's
                                            // Code, and HasDivisions from HasDivs.
                                            database.AddParameter("@CountryCode", DbType.Int32, country.Code, ParameterDirection.Input);
                                            // A null Prov is stored as an empty string, so this
                                            // insert never passes a null ProvinceDisplayName.
                                            database.AddParameter("@ProvinceDisplayName", DbType.String, country.Prov == null ? "" : country.Prov, ParameterDirection.Input);
                                            database.AddParameter("@HasDivisions", DbType.Boolean, country.HasDivs, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                            // Divisions are written only when the country insert
                                            // succeeded. A country whose Divisions list is null
                                            // makes the foreach throw, and the catch below then
                                            // rolls back the whole case.
                                            if (result)
                                            {
                                                //Insert divisions
                                                foreach (DivisionModel division in country.Divisions)
                                                {
                                                    // ProvinceID and CountryID come from the division
                                                    // object itself, not from the country being looped
                                                    // over, so the link to the parent is whatever the
                                                    // payload put in the division.
                                                    sqlCountry = "INSERT INTO SdlProvinces(ProvinceID, Name, CountryID) VALUES (@ProvinceID, @Name, @CountryID);";
                                                    
                                                    if (!result) break;

                                                    //create insert command
                                                    database.CreateCommand(sqlCountry, countriesTransaction);

                                                    //Setup parameters
                                                    database.AddParameter("@ProvinceID", DbType.Int32, division.ID , ParameterDirection.Input);
                                                    database.AddParameter("@Name", DbType.String, division.Name, ParameterDirection.Input);
                                                    database.AddParameter("@CountryID", DbType.Int32, division.CountryID, ParameterDirection.Input);

                                                    //execute insert command
                                                    result = database.ExecuteNonQuery() > 0;

                                                    //Insert cities
                                                    foreach (CityModel city in division.Cities)
                                                    {
                                                        // The first city is tried only if its province
                                                        // insert succeeded, because the break below checks
                                                        // the result that insert left behind. A failure at
                                                        // any level stops all three loops at their next
                                                        // result check. For example, one country with 2
                                                        // divisions of 3 cities each needs 1 + 2 + 6 = 9
                                                        // inserts.
                                                        sqlCountry = "INSERT INTO SdlCities(CityID, ProvinceID, CountryID, Name) VALUES (@CityID, @ProvinceID, @CountryID, @Name);";

                                                        if (!result) break;

                                                        //create insert command
                                                        database.CreateCommand(sqlCountry, countriesTransaction);

                                                        //Setup parameters
                                                        database.AddParameter("@CityID", DbType.Int32, city.ID, ParameterDirection.Input);
                                                        database.AddParameter("@ProvinceID", DbType.Int32, city.ProvinceID, ParameterDirection.Input);
                                                        database.AddParameter("@CountryID", DbType.Int32, city.CountryID, ParameterDirection.Input);
                                                        database.AddParameter("@Name", DbType.String, city.Name, ParameterDirection.Input);
                                                        
                                                        //execute insert command
                                                        result = database.ExecuteNonQuery() > 0;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (result)
                                        countriesTransaction.Commit();
                                    else
                                        countriesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (countriesTransaction != null)
                                    countriesTransaction.Rollback();

                                writeLog("Error updating countries:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlDisplaySequenceCategory. Each row holds a CategoryID, a
                        // TerminalID and a DisplayIndex, keyed by the model's
                        // CategoryDisplaySequenceID.
                        case SyncDataTypes.CategoriesSequences:
                        {
                            //Save Categories Sequences here
                            DbTransaction categoriesSequencesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    categoriesSequencesTransaction = database.BeginTransaction();

                                    string sqlCatSquences = "DELETE FROM SdlDisplaySequenceCategory;";

                                    database.CreateCommand(sqlCatSquences, categoriesSequencesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var catSequenceObj in mData.CategoriesSequences)
                                        {
                                            string sqlCatSequence =
                                                "INSERT INTO SdlDisplaySequenceCategory(DisplaySequenceCategoryID, CategoryID, TerminalID, DisplayIndex) VALUES (@DisplaySequenceCategoryID, @CategoryID, @TerminalID, @DisplayIndex);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlCatSequence, categoriesSequencesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@DisplaySequenceCategoryID", DbType.Int32, catSequenceObj.CategoryDisplaySequenceID, ParameterDirection.Input);
                                            database.AddParameter("@CategoryID", DbType.Int32, catSequenceObj.CategoryID, ParameterDirection.Input);
                                            database.AddParameter("@TerminalID", DbType.Int32, catSequenceObj.TerminalID, ParameterDirection.Input);
                                            database.AddParameter("@DisplayIndex", DbType.Int32, catSequenceObj.DisplayIndex, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        categoriesSequencesTransaction.Commit();
                                    else
                                        categoriesSequencesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (categoriesSequencesTransaction != null)
                                    categoriesSequencesTransaction.Rollback();

                                writeLog("Error updating category sequences:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlDisplaySequenceSubCategory. These rows add a SubCategoryID
                        // to the category, terminal and index that the category sequence rows
                        // carry.
                        case SyncDataTypes.SubCategoriesSequences:
                        {
                            //Save Sub Categories Sequences here
                            DbTransaction subCategoriesSequencesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    subCategoriesSequencesTransaction = database.BeginTransaction();

                                    string sqlSubCatSquences = "DELETE FROM SdlDisplaySequenceSubCategory;";

                                    database.CreateCommand(sqlSubCatSquences, subCategoriesSequencesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var subcatSeqObj in mData.SubCategoriesSequences)
                                        {
                                            string sqlSubSeq =
                                                "INSERT INTO SdlDisplaySequenceSubCategory(DisplaySequenceSubCategoryID, CategoryID, TerminalID, SubCategoryID, DisplayIndex) " +
                                                "VALUES (@DisplaySequenceSubCategoryID, @CategoryID, @TerminalID, @SubCategoryID, @DisplayIndex);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlSubSeq, subCategoriesSequencesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@DisplaySequenceSubCategoryID", DbType.Int32, subcatSeqObj.SubCategoryDisplaySequenceID, ParameterDirection.Input);
                                            database.AddParameter("@CategoryID", DbType.Int32, subcatSeqObj.CategoryID, ParameterDirection.Input);
                                            database.AddParameter("@TerminalID", DbType.Int32, subcatSeqObj.TerminalID, ParameterDirection.Input);
                                            database.AddParameter("@SubCategoryID", DbType.Int32, subcatSeqObj.SubCategoryID, ParameterDirection.Input);
                                            database.AddParameter("@DisplayIndex", DbType.Int32, subcatSeqObj.DisplayIndex, ParameterDirection.Input);


                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        subCategoriesSequencesTransaction.Commit();
                                    else
                                        subCategoriesSequencesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (subCategoriesSequencesTransaction != null)
                                    subCategoriesSequencesTransaction.Rollback();

                                writeLog("Error updating sub-category sequences:", LordaliaLogType.Both, e);

                                return false;
                            }

                        }

                        // Categories are stored in SdlSalesProductTypes. Each category's
                        // ProductTypeID becomes SalesProductTypeID, the value that sales
                        // subcategories and sales products refer to.
                        case SyncDataTypes.Categories:
                        {
                            //Save catgories here
                            DbTransaction categoriesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    categoriesTransaction = database.BeginTransaction();

                                    string sqlClearCategories = "DELETE FROM SdlSalesProductTypes;";

                                    database.CreateCommand(sqlClearCategories, categoriesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var categoryObj in mData.Categories)
                                        {
                                            string sqlCategory =
                                                "INSERT INTO SdlSalesProductTypes(SalesProductTypeID, Name, Description, BlockPOS, VenueID) " +
                                                "VALUES (@SalesProductTypeID, @Name, @Description, @BlockPOS, @VenueID);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlCategory, categoriesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@SalesProductTypeID", DbType.Int32, categoryObj.ProductTypeID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, categoryObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, categoryObj.Description, ParameterDirection.Input);
                                            // BlockPOS is bound as a boolean and VenueID as an
                                            // integer taken from each category, not from the
                                            // active venue.
                                            database.AddParameter("@BlockPOS", DbType.Boolean, categoryObj.BlockPOS, ParameterDirection.Input);
                                            database.AddParameter("@VenueID", DbType.Int32, categoryObj.VenueID, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        categoriesTransaction.Commit();
                                    else
                                        categoriesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (categoriesTransaction != null)
                                    categoriesTransaction.Rollback();

                                writeLog("Error updating categories:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlSalesSubCategories. Each subcategory is linked to its parent
                        // through SalesProductTypeID, filled from the model's ProductTypeID.
                        case SyncDataTypes.SubCategories:
                        {
                            //Save sub-categpries here
                            DbTransaction subCategoriesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    subCategoriesTransaction = database.BeginTransaction();

                                    string sqlClearSubCategories = "DELETE FROM SdlSalesSubCategories;";

                                    database.CreateCommand(sqlClearSubCategories, subCategoriesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var subCategoryObj in mData.SubCategories)
                                        {
                                            string sqlSubCategory =
                                                "INSERT INTO SdlSalesSubCategories(SalesSubCategoryID, Name, Description, SalesProductTypeID, OnlineOrderingDisplayIndex) " +
                                                "VALUES (@SalesSubCategoryID, @Name, @Description, @SalesProductTypeID, @OnlineOrderingDisplayIndex);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlSubCategory, subCategoriesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@SalesSubCategoryID", DbType.Int32, subCategoryObj.SubCategoryID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, subCategoryObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, subCategoryObj.Description, ParameterDirection.Input);
                                            database.AddParameter("@SalesProductTypeID", DbType.Int32, subCategoryObj.ProductTypeID, ParameterDirection.Input);
                                            // OnlineOrderingDisplayIndex is bound as an integer
                                            // for each subcategory.
                                            database.AddParameter("@OnlineOrderingDisplayIndex", DbType.Int32, subCategoryObj.OnlineOrderingDisplayIndex, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        subCategoriesTransaction.Commit();
                                    else
                                        subCategoriesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (subCategoriesTransaction != null)
                                    subCategoriesTransaction.Rollback();

                                writeLog("Error updating sub-categories:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Products carries two lists that are saved in one transaction: full
                        // product rows into SdlProducts, then product-to-sales-category links into
                        // SxSalesCategoryProducts. Each list is handled only when it is non-null
                        // and non-empty, so either table can be left as it was while the other is
                        // replaced.
                        case SyncDataTypes.Products:
                        {
                            //Save products here
                            DbTransaction productsTransaction = null;
                            
                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    productsTransaction = database.BeginTransaction();

                                    // Result starts as true because the first step is conditional.
                                    // With an empty or null Products list, SdlProducts is neither
                                    // cleared nor refilled, and the sales-product step still runs.
                                    bool result = true;

                                    if (mData.Products.Products != null && mData.Products.Products.Count > 0)
                                    {
                                        string sqlClearProducts = "DELETE FROM SdlProducts;";

                                        database.CreateCommand(sqlClearProducts, productsTransaction);

                                        result = database.ExecuteNonQuery() >= 0;

                                        if (result)
                                        {
                                            foreach (var productObj in mData.Products.Products)
                                            {
                                                string sqlProduct =
                                                    "INSERT INTO SdlProducts(ProductID, ProductTypeID, Name, Description, SubCategoryID, SubCategoryID2, " +
                                                    "SubCategoryID3, SubCategoryID4, SubCategoryID5, StockItem, NeverSold, IsSmallProduct, IsRecipe, OnlySoldSmallerUnits, " +
                                                    "MasterProductID, CategoryID2, CategoryID3, CategoryID4, CategoryID5, PortionedProductID, SoldViaScale, SmallUnitProductID, " +
                                                    "IsBulkProduct, MeasurementTypeID, SalesQuantity, Scale_ProductID, RRP, SellingOptions, CanBeSoldAsDouble, BarCode, QuickCharge, IsActive) VALUES " +
                                                    "(@ProductID, @ProductTypeID, @Name, @Description, @SubCategoryID, @SubCategoryID2, @SubCategoryID3, @SubCategoryID4, " +
                                                    "@SubCategoryID5, @StockItem, @NeverSold, @IsSmallProduct, @IsRecipe, @OnlySoldSmallerUnits, @MasterProductID, @CategoryID2, " +
                                                    "@CategoryID3, @CategoryID4, @CategoryID5, @PortionedProductID, @SoldViaScale, @SmallUnitProductID, @IsBulkProduct, @MeasurementTypeID, @SalesQuantity, " +
                                                    "@Scale_ProductID, @RRP, @SellingOptions, @CanBeSoldAsDouble, @BarCode, @QuickCharge, @IsActive);";

                                                if (!result) break;

                                                // SellingOptions is joined into one comma-separated
                                                // string; for example, options 1 and 4 become "1,
                                                // 4", and an empty list stays "". The list must not
                                                // be null, because Count is read directly, and an
                                                // exception here rolls back the whole case.
                                                string sellingOptions = "";
                                                if (productObj.SellingOptions.Count > 0)
                                                {
                                                    sellingOptions = string.Join(", ", productObj.SellingOptions);
                                                }

                                                //create insert command
                                                database.CreateCommand(sqlProduct, productsTransaction);

                                                //Setup parameters
                                                database.AddParameter("@ProductID", DbType.Int32, productObj.ProductID, ParameterDirection.Input);
                                                database.AddParameter("@ProductTypeID", DbType.Int32, productObj.ProductTypeID, ParameterDirection.Input);
                                                database.AddParameter("@Name", DbType.String, productObj.Name, ParameterDirection.Input);
                                                database.AddParameter("@Description", DbType.String, productObj.Description, ParameterDirection.Input);
                                                database.AddParameter("@SubCategoryID", DbType.Int32, productObj.SubCategoryID, ParameterDirection.Input);
                                                database.AddParameter("@SubCategoryID2", DbType.Int32, productObj.SubCategoryID2, ParameterDirection.Input);
                                                database.AddParameter("@SubCategoryID3", DbType.Int32, productObj.SubCategoryID3, ParameterDirection.Input);
                                                database.AddParameter("@SubCategoryID4", DbType.Int32, productObj.SubCategoryID4, ParameterDirection.Input);
                                                database.AddParameter("@SubCategoryID5", DbType.Int32, productObj.SubCategoryID5, ParameterDirection.Input);
                                                // Several columns differ in name from the model:
                                                // StockItem comes from IsStockItem,
                                                // SmallUnitProductID from SmallUnitsProductID, and
                                                // Scale_ProductID from ScaleProductID.
                                                database.AddParameter("@StockItem", DbType.Boolean, productObj.IsStockItem, ParameterDirection.Input);
                                                database.AddParameter("@NeverSold", DbType.Boolean, productObj.NeverSold, ParameterDirection.Input);
                                                database.AddParameter("@IsSmallProduct", DbType.Boolean, productObj.IsSmallProduct, ParameterDirection.Input);
                                                database.AddParameter("@IsRecipe", DbType.Boolean, productObj.IsRecipe, ParameterDirection.Input);
                                                database.AddParameter("@OnlySoldSmallerUnits", DbType.Boolean, productObj.OnlySoldSmallerUnits, ParameterDirection.Input);
                                                database.AddParameter("@MasterProductID", DbType.Int32, productObj.MasterProductID, ParameterDirection.Input);
                                                database.AddParameter("@CategoryID2", DbType.Int32, productObj.CategoryID2, ParameterDirection.Input);
                                                database.AddParameter("@CategoryID3", DbType.Int32, productObj.CategoryID3, ParameterDirection.Input);
                                                database.AddParameter("@CategoryID4", DbType.Int32, productObj.CategoryID4, ParameterDirection.Input);
                                                database.AddParameter("@CategoryID5", DbType.Int32, productObj.CategoryID5, ParameterDirection.Input);
                                                database.AddParameter("@PortionedProductID", DbType.Int32, productObj.PortionedProductID, ParameterDirection.Input);
                                                database.AddParameter("@SoldViaScale", DbType.Boolean, productObj.SoldViaScale, ParameterDirection.Input);
                                                database.AddParameter("@SmallUnitProductID", DbType.Int32, productObj.SmallUnitsProductID, ParameterDirection.Input);
                                                database.AddParameter("@IsBulkProduct", DbType.Boolean, productObj.IsBulkProduct, ParameterDirection.Input);
                                                database.AddParameter("@MeasurementTypeID", DbType.Int32, productObj.MeasurementTypeID, ParameterDirection.Input);
                                                // SalesQuantity and RRP are bound as Decimal. All
                                                // the category and subcategory slots, 2 to 5, are
                                                // bound as integers.
                                                database.AddParameter("@SalesQuantity", DbType.Decimal, productObj.SalesQuantity, ParameterDirection.Input);
                                                database.AddParameter("@Scale_ProductID", DbType.Int32, productObj.ScaleProductID, ParameterDirection.Input);
                                                database.AddParameter("@RRP", DbType.Decimal, productObj.RRP, ParameterDirection.Input);
                                                database.AddParameter("@SellingOptions", DbType.String, sellingOptions, ParameterDirection.Input);
                                                database.AddParameter("@CanBeSoldAsDouble", DbType.Boolean, productObj.CanBeSoldAsDouble, ParameterDirection.Input);
                                                database.AddParameter("@BarCode", DbType.String, productObj.BarCode, ParameterDirection.Input);
                                                database.AddParameter("@QuickCharge", DbType.Boolean, productObj.QuickCharge, ParameterDirection.Input);
                                                database.AddParameter("@IsActive", DbType.Boolean, productObj.IsActive, ParameterDirection.Input);

                                                //execute insert command
                                                result = database.ExecuteNonQuery() > 0;

                                            }
                                        }
                                    }

                                    if (mData.Products.SalesProducts != null)
                                    {
                                        if (mData.Products.SalesProducts.Count > 0)
                                        {
                                            // The sales-product step runs only if the product step
                                            // succeeded or was skipped. A failed product insert
                                            // leaves SxSalesCategoryProducts untouched, and the
                                            // rollback restores SdlProducts.
                                            if (result)
                                            {
                                                string sqlClearSalesProducts = "DELETE FROM SxSalesCategoryProducts;";

                                                database.CreateCommand(sqlClearSalesProducts, productsTransaction);

                                                result = database.ExecuteNonQuery() >= 0;

                                                if (result)
                                                {
                                                    // LinkID values are generated here as 1, 2, 3 and so
                                                    // on in list order. They restart at 1 on every sync
                                                    // and do not come from the downloaded data.
                                                    int counter = 1;
                                                    foreach (var productObj in mData.Products.SalesProducts)
                                                    {
                                                        // In this loop the result check comes before the SQL
                                                        // text is built rather than after it. The effect is
                                                        // the same: nothing more is inserted after a
                                                        // failure.
                                                        if (!result) break;

                                                        string sqlSalesProduct =
                                                            "INSERT INTO SxSalesCategoryProducts(LinkID, ProductID, Name, Description, SalesProductTypeID, SalesSubCategoryID) VALUES " +
                                                            "(@LinkID, @ProductID, @Name, @Description, @SalesProductTypeID, @SalesSubCategoryID);";


                                                        //create insert command
                                                        database.CreateCommand(sqlSalesProduct, productsTransaction);

                                                        //Setup parameters
                                                        database.AddParameter("@LinkID", DbType.Int32, counter++, ParameterDirection.Input);
                                                        database.AddParameter("@ProductID", DbType.Int32, productObj.ProductID, ParameterDirection.Input);
                                                        database.AddParameter("@Name", DbType.String, productObj.Name, ParameterDirection.Input);
                                                        database.AddParameter("@Description", DbType.String, productObj.Description, ParameterDirection.Input);
                                                        database.AddParameter("@SalesProductTypeID", DbType.Int32, productObj.ProductTypeID, ParameterDirection.Input);
                                                        database.AddParameter("@SalesSubCategoryID", DbType.Int32, productObj.SubCategoryID, ParameterDirection.Input);

                                                        //execute insert command
                                                        result = database.ExecuteNonQuery() > 0;

                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Both product tables share productsTransaction, so they are
                                    // committed or rolled back together.
                                    if (result)
                                        productsTransaction.Commit();
                                    else
                                        productsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (productsTransaction != null)
                                    productsTransaction.Rollback();

                                writeLog("Error updating products:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdAccounts. Each row holds the account's type, name, tax and
                        // gratuity settings, and the POS account settings: active flag, rate name,
                        // cost-price use and percentage increment.
                        case SyncDataTypes.Accounts:
                        {
                            //Save accounts here
                            DbTransaction accountsTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    accountsTransaction = database.BeginTransaction();

                                    string sqlClearAccounts = "DELETE FROM SdAccounts;";

                                    database.CreateCommand(sqlClearAccounts, accountsTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var accountObj in mData.Accounts)
                                        {
                                            string sqlAccount =
                                                "INSERT INTO SdAccounts(AccountID, AccountTypeID, Name, Taxed, IsActive, DepositRequired, ExcludeGratuities, BlockPos," +
                                                "IsDebtor, PosAccIsActive, PosAccRateNameID, PosAccUseCostPrice, PosAccPercIncrement) " +
                                                "VALUES (@AccountID, @AccountTypeID, @Name, @Taxed, @IsActive, @DepositRequired, @ExcludeGratuities, @BlockPos, @IsDebtor," +
                                                "@PosAccIsActive, @PosAccRateNameID, @PosAccUseCostPrice, @PosAccPercIncrement);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlAccount, accountsTransaction);

                                            //Setup parameters
                                            database.AddParameter("@AccountID", DbType.Int32, accountObj.AccountID, ParameterDirection.Input);
                                            database.AddParameter("@AccountTypeID", DbType.Int32, accountObj.AccountTypeID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, accountObj.Name, ParameterDirection.Input);
                                            // Taxed, IsActive, DepositRequired and
                                            // ExcludeGratuities are bound as Int32, while the
                                            // other flags are Boolean. DepositRequired is filled
                                            // from the model's DepositPerc.
                                            database.AddParameter("@Taxed", DbType.Int32, accountObj.Taxed, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Int32, accountObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@DepositRequired", DbType.Int32, accountObj.DepositPerc, ParameterDirection.Input);
                                            database.AddParameter("@ExcludeGratuities", DbType.Int32, accountObj.ExcludeGratuities, ParameterDirection.Input);
                                            database.AddParameter("@BlockPos", DbType.Boolean, accountObj.BlockPos, ParameterDirection.Input);
                                            database.AddParameter("@IsDebtor", DbType.Boolean, accountObj.IsDebtor, ParameterDirection.Input);
                                            database.AddParameter("@PosAccIsActive", DbType.Boolean, accountObj.PosAccIsActive, ParameterDirection.Input);
                                            database.AddParameter("@PosAccRateNameID", DbType.Int32, accountObj.PosAccRateNameID, ParameterDirection.Input);
                                            database.AddParameter("@PosAccUseCostPrice", DbType.Boolean, accountObj.PosAccUseCostPrice, ParameterDirection.Input);
                                            // PosAccPercIncrement is bound with DbType.Currency,
                                            // unlike the Decimal type used for amounts elsewhere
                                            // in this method.
                                            database.AddParameter("@PosAccPercIncrement", DbType.Currency, accountObj.PosAccPercIncrement, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;
                                        }
                                    }

                                    if (result)
                                        accountsTransaction.Commit();
                                    else
                                        accountsTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (accountsTransaction != null)
                                    accountsTransaction.Rollback();

                                writeLog("Error updating accounts:", LordaliaLogType.Both, e);

                                return false;
                            }

                        }

                        // Replaces SdlRateNames. Each rate stores its flags, its descriptive text,
                        // its links to another rate and rule, and two ID lists stored as text.
                        case SyncDataTypes.Rates:
                        {
                            //Save rates here
                            DbTransaction ratesTransaction = null;
                            
                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    ratesTransaction = database.BeginTransaction();

                                    string sqlRates = "DELETE FROM SdlRateNames;";

                                    database.CreateCommand(sqlRates, ratesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var rateObj in mData.Rates)
                                        {
                                            string sqlRate =
                                                "INSERT INTO SdlRateNames(RateNameID, VenueID, IsActive, IsPackage, IsInternet, HasChanged, IsMonthRate, Name, Description, " +
                                                "WebGUIDno, ConfOnlyRate, PackageDetails, LinkedRateID, LinkedWithRuleID, IsChargeMonthlyRate, ProductIDs, ProductTypeIDs) VALUES " +
                                                "(@RateNameID, @VenueID, @IsActive, @IsPackage, @IsInternet, @HasChanged, @IsMonthRate, @Name, @Description, @WebGUIDno, @ConfOnlyRate, @PackageDetails, @LinkedRateID, @LinkedWithRuleID, @IsChargeMonthlyRate, @ProductIDs, @ProductTypeIDs);";


                                            if (!result) break;

                                            // ProductIDs and ProductTypeIDs are flattened into
                                            // comma-separated strings; for example, IDs 5, 8 and
                                            // 13 become "5, 8, 13", and empty lists give "". Both
                                            // lists must be non-null, because Count is read
                                            // directly.
                                            string productIds = "";
                                            if (rateObj.ProductIDs.Count > 0)
                                            {
                                                productIds = string.Join(", ", rateObj.ProductIDs);
                                            }

                                            string productTypeIds = "";
                                            if (rateObj.ProductTypeIDs.Count > 0)
                                            {
                                                productTypeIds = string.Join(", ", rateObj.ProductTypeIDs);
                                            }

                                            //create insert command
                                            database.CreateCommand(sqlRate, ratesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@RateNameID", DbType.Int32, rateObj.RateNameID, ParameterDirection.Input);
                                            database.AddParameter("@VenueID", DbType.Int32, rateObj.VenueID, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, rateObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@IsPackage", DbType.Boolean, rateObj.IsPackage, ParameterDirection.Input);
                                            database.AddParameter("@IsInternet", DbType.Boolean, rateObj.IsInternet, ParameterDirection.Input);
                                            database.AddParameter("@HasChanged", DbType.Boolean, rateObj.HasChanged, ParameterDirection.Input);
                                            database.AddParameter("@IsMonthRate", DbType.Boolean, rateObj.IsMonthRate, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, rateObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, rateObj.Description, ParameterDirection.Input);
                                            // The WebGUIDno column takes the model's WebGUID.
                                            // IsChargeMonthlyRate further down is bound as an
                                            // integer, not a boolean.
                                            database.AddParameter("@WebGUIDno", DbType.String, rateObj.WebGUID, ParameterDirection.Input);
                                            database.AddParameter("@ConfOnlyRate", DbType.Boolean, rateObj.ConfOnlyRate, ParameterDirection.Input);
                                            database.AddParameter("@PackageDetails", DbType.String, rateObj.PackageDetails, ParameterDirection.Input);
                                            database.AddParameter("@LinkedRateID", DbType.Int32, rateObj.LinkedRateID, ParameterDirection.Input);
                                            database.AddParameter("@LinkedWithRuleID", DbType.Int32, rateObj.LinkedWithRuleID, ParameterDirection.Input);
                                            database.AddParameter("@IsChargeMonthlyRate", DbType.Int32, rateObj.IsChargeMonthlyRate, ParameterDirection.Input);
                                            database.AddParameter("@ProductIDs", DbType.String, productIds, ParameterDirection.Input);
                                            database.AddParameter("@ProductTypeIDs", DbType.String, productTypeIds, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        ratesTransaction.Commit();
                                    else
                                        ratesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (ratesTransaction != null)
                                    ratesTransaction.Rollback();

                                writeLog("Error updating rates:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdVenues with the single downloaded venue. No loop is needed,
                        // so result goes straight from the delete to one insert.
                        case SyncDataTypes.Venue:
                        {
                            //Save venues here
                            DbTransaction venueTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    venueTransaction = database.BeginTransaction();

                                    // Every venue row is deleted and exactly one is written back,
                                    // so after a successful sync SdVenues holds only the
                                    // downloaded venue.
                                    string sqlVenue = "DELETE FROM SdVenues;";

                                    database.CreateCommand(sqlVenue, venueTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        sqlVenue = "INSERT INTO SdVenues(Name, VenueID, PromptReason, AllocateSupervisorPaymentsToWaiter, CurrencySymbol, RateNameID, Child1Text, " +
                                                   "Child2Text, Child3Text, AutoInvPostedDebtorsFromPOS, Scale_EAN_Code, ExpiryValue, RemotePOSHostedURL, RemotePOSHostedVenueID, POSRemoteResPostCasualSales, " +
                                                   "NightsBridgeBBID, EnforceInHouseTablePosting, IsHybridDB) VALUES (@Name, @VenueID, @PromptReason, @AllocateSupervisorPaymentsToWaiter, @CurrencySymbol, " +
                                                   "@RateNameID, @Child1Text, @Child2Text, @Child3Text, @AutoInvPostedDebtorsFromPOS, @Scale_EAN_Code, @ExpiryValue, " +
                                                   "@RemotePOSHostedURL, @RemotePOSHostedVenueID, @POSRemoteResPostCasualSales, @NightsBridgeBBID, @EnforceInHouseTablePosting, @IsHybridDB);";

                                        database.CreateCommand(sqlVenue, venueTransaction);

                                        database.AddParameter("@Name", DbType.String, mData.Venue.Name, ParameterDirection.Input);
                                        database.AddParameter("@VenueID", DbType.Int32, mData.Venue.VenueID, ParameterDirection.Input);
                                        database.AddParameter("@PromptReason", DbType.Boolean, mData.Venue.PromptReason, ParameterDirection.Input);
                                        database.AddParameter("@AllocateSupervisorPaymentsToWaiter", DbType.Boolean, mData.Venue.AllocateSupervisorPaymentsToWaiter, ParameterDirection.Input);
                                        database.AddParameter("@CurrencySymbol", DbType.String, mData.Venue.CurrencySymbol, ParameterDirection.Input);
                                        // The RateNameID column takes the venue's
                                        // DefaultRateNameID. Further down, Scale_EAN_Code comes
                                        // from ScaleEANCode and ExpiryValue from ExpireValue,
                                        // stored as text.
                                        database.AddParameter("@RateNameID", DbType.Int32, mData.Venue.DefaultRateNameID, ParameterDirection.Input);
                                        database.AddParameter("@Child1Text", DbType.String, mData.Venue.Child1Text, ParameterDirection.Input);
                                        database.AddParameter("@Child2Text", DbType.String, mData.Venue.Child2Text, ParameterDirection.Input);
                                        database.AddParameter("@Child3Text", DbType.String, mData.Venue.Child3Text, ParameterDirection.Input);
                                        database.AddParameter("@AutoInvPostedDebtorsFromPOS", DbType.Boolean, mData.Venue.AutoInvPostedDebtorsFromPOS, ParameterDirection.Input);
                                        database.AddParameter("@Scale_EAN_Code", DbType.Int32, mData.Venue.ScaleEANCode, ParameterDirection.Input);
                                        database.AddParameter("@ExpiryValue", DbType.String, mData.Venue.ExpireValue, ParameterDirection.Input);
                                        database.AddParameter("@RemotePOSHostedURL", DbType.String, mData.Venue.RemotePOSHostedURL, ParameterDirection.Input);
                                        database.AddParameter("@RemotePOSHostedVenueID", DbType.Int32, mData.Venue.RemotePOSHostedVenueID, ParameterDirection.Input);
                                        database.AddParameter("@POSRemoteResPostCasualSales", DbType.Boolean, mData.Venue.POSRemoteResPostCasualSales, ParameterDirection.Input);
                                        database.AddParameter("@NightsBridgeBBID", DbType.String, mData.Venue.NightsBridgeBBID, ParameterDirection.Input);
                                        database.AddParameter("@EnforceInHouseTablePosting", DbType.Boolean, mData.Venue.EnforceInHouseTablePosting, ParameterDirection.Input);
                                        // IsHybridDB is always written as true here rather than
                                        // taken from the downloaded venue, so every venue saved by
                                        // this sync is marked that way.
                                        database.AddParameter("@IsHybridDB", DbType.Boolean, true, ParameterDirection.Input);

                                        //execute insert command
                                        result = database.ExecuteNonQuery() > 0;
                                    }

                                    if (result)
                                        venueTransaction.Commit();
                                    else
                                        venueTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (venueTransaction != null)
                                    venueTransaction.Rollback();

                                writeLog("Error updating venue:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdPosDeliveries. Each delivery links a POS tab and a contact,
                        // with a creation date and any special requirements.
                        case SyncDataTypes.Deliveries:
                        {
                            //Save deliveries here
                            DbTransaction deliveriesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    deliveriesTransaction = database.BeginTransaction();

                                    string sqlDeliveries = "DELETE FROM SdPosDeliveries;";

                                    database.CreateCommand(sqlDeliveries, deliveriesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var deliveryObj in mData.Deliveries)
                                        {
                                            string sqlDelivery =
                                                "INSERT INTO SdPosDeliveries(DeliveryID, PosTabID, ContactID, DateCreated, SpecialRequirements) VALUES (@DeliveryID, @PosTabID, @ContactID, @DateCreated, @SpecialRequirements);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlDelivery, deliveriesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@DeliveryID", DbType.Int32, deliveryObj.DeliveryID, ParameterDirection.Input);
                                            database.AddParameter("@PosTabID", DbType.Int32, deliveryObj.PosTabID, ParameterDirection.Input);
                                            database.AddParameter("@ContactID", DbType.Int32, deliveryObj.ContactID, ParameterDirection.Input);
                                            // DateCreated is bound as DateTime, so the date is
                                            // stored as a date value rather than as text.
                                            database.AddParameter("@DateCreated", DbType.DateTime, deliveryObj.DateCreated, ParameterDirection.Input);
                                            database.AddParameter("@SpecialRequirements", DbType.String, deliveryObj.SpecialRequirements, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        deliveriesTransaction.Commit();
                                    else
                                        deliveriesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (deliveriesTransaction != null)
                                    deliveriesTransaction.Rollback();

                                writeLog("Error updating deliveries:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlExpenseTypes. Each row holds the type's tax and credit
                        // flags, its TaxID, and five ESD fields.
                        case SyncDataTypes.ExpenseTypes:
                        {
                            //Save Expense Types here
                            DbTransaction expenseTypesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    expenseTypesTransaction = database.BeginTransaction();

                                    string sqlExpensesTypes = "DELETE FROM SdlExpenseTypes;";

                                    database.CreateCommand(sqlExpensesTypes, expenseTypesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var expenseTypeObj in mData.ExpenseTypes)
                                        {
                                            string sqlExpenseType =
                                                "INSERT INTO SdlExpenseTypes(ExpenseTypeID, Name, Description, IsTaxable, ShowRefund, IsCredit, IsActive, TaxID, ESDGoodsCode, ESDISService, ESDCategoryCode, ESDMeasureUnit, ESDName) " +
                                                "VALUES (@ExpenseTypeID, @Name, @Description, @IsTaxable, @ShowRefund, @IsCredit, @IsActive, @TaxID, @ESDGoodsCode, @ESDISService, @ESDCategoryCode, @ESDMeasureUnit, @ESDName);";

                                           
                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlExpenseType, expenseTypesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@ExpenseTypeID", DbType.Int32, expenseTypeObj.ExpenseTypeID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, expenseTypeObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, expenseTypeObj.Description, ParameterDirection.Input);
                                            database.AddParameter("@IsTaxable", DbType.Boolean, expenseTypeObj.IsTaxable, ParameterDirection.Input);
                                            // The ShowRefund column comes from ShowAsRefund, and
                                            // ESDISService from ESDIsService.
                                            database.AddParameter("@ShowRefund", DbType.Boolean, expenseTypeObj.ShowAsRefund, ParameterDirection.Input);
                                            database.AddParameter("@IsCredit", DbType.Boolean, expenseTypeObj.IsCredit, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, expenseTypeObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@TaxID", DbType.Int32, expenseTypeObj.TaxID, ParameterDirection.Input);
                                            database.AddParameter("@ESDGoodsCode", DbType.String, expenseTypeObj.ESDGoodsCode, ParameterDirection.Input);
                                            database.AddParameter("@ESDISService", DbType.Boolean, expenseTypeObj.ESDIsService, ParameterDirection.Input);
                                            // ESDCategoryCode is the only field in this row that
                                            // is normalised: a null or empty value is stored as
                                            // "". The other ESD text fields are passed through
                                            // unchanged.
                                            database.AddParameter("@ESDCategoryCode", DbType.String, !string.IsNullOrEmpty(expenseTypeObj.ESDCategoryCode) ? expenseTypeObj.ESDCategoryCode : "", ParameterDirection.Input);
                                            database.AddParameter("@ESDMeasureUnit", DbType.String, expenseTypeObj.ESDMeasureUnit, ParameterDirection.Input);
                                            database.AddParameter("@ESDName", DbType.String, expenseTypeObj.ESDName, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        expenseTypesTransaction.Commit();
                                    else
                                        expenseTypesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (expenseTypesTransaction != null)
                                    expenseTypesTransaction.Rollback();

                                writeLog("Error updating Expense Types:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxLevyTax, the rows that link a levy to a tax. Each row keeps
                        // the LinkID sent in the payload.
                        case SyncDataTypes.TaxLevies:
                        {
                            //Save tax levies here
                            DbTransaction taxLeviesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    taxLeviesTransaction = database.BeginTransaction();

                                    string sqlTaxLevies = "DELETE FROM SxLevyTax;";

                                    database.CreateCommand(sqlTaxLevies, taxLeviesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var taxLevyObj in mData.TaxLevies)
                                        {
                                            string sqlTaxLevy =
                                                "INSERT INTO SxLevyTax(LinkID, TaxID, LevyID) VALUES (@LinkID, @TaxID, @LevyID);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlTaxLevy, taxLeviesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@LinkID", DbType.Int32, taxLevyObj.LinkID, ParameterDirection.Input);
                                            database.AddParameter("@TaxID", DbType.Int32, taxLevyObj.TaxID, ParameterDirection.Input);
                                            database.AddParameter("@LevyID", DbType.Int32, taxLevyObj.LevyID, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        taxLeviesTransaction.Commit();
                                    else
                                        taxLeviesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (taxLeviesTransaction != null)
                                    taxLeviesTransaction.Rollback();

                                writeLog("Error updating tax Levies:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxProductTypeTax, which links product types to taxes. Each row
                        // keeps its downloaded LinkID and an IsMainCategory flag.
                        case SyncDataTypes.ProductTypeTaxes:
                        {
                            //Save product type tax link here
                            DbTransaction productTypeTaxesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    productTypeTaxesTransaction = database.BeginTransaction();

                                    string sqlProdTypeTax = "DELETE FROM SxProductTypeTax;";

                                    database.CreateCommand(sqlProdTypeTax, productTypeTaxesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var prodTypeTax in mData.ProductTypeTaxes)
                                        {
                                            string sqlProdTypeTaxRe =
                                                "INSERT INTO SxProductTypeTax(LinkID, ProductTypeID, TaxID, IsMainCategory) VALUES (@LinkID, @ProductTypeID, @TaxID, @IsMainCategory);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlProdTypeTaxRe, productTypeTaxesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@LinkID", DbType.Int32, prodTypeTax.LinkID, ParameterDirection.Input);
                                            database.AddParameter("@ProductTypeID", DbType.Int32, prodTypeTax.ProductTypeID, ParameterDirection.Input);
                                            database.AddParameter("@TaxID", DbType.Int32, prodTypeTax.TaxID, ParameterDirection.Input);
                                            database.AddParameter("@IsMainCategory", DbType.Boolean, prodTypeTax.IsMainCategory, ParameterDirection.Input);


                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        productTypeTaxesTransaction.Commit();
                                    else
                                        productTypeTaxesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (productTypeTaxesTransaction != null)
                                    productTypeTaxesTransaction.Rollback();

                                writeLog("Error updating product type taxes:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlPOSRevenueCentres. Each centre stores its name, active flag,
                        // and the three area flags Accomodation, Conference and POS.
                        case SyncDataTypes.POSRevenueCenters:
                        {
                            //Save POS revenue centres here
                            DbTransaction posRevenueCentersTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    posRevenueCentersTransaction = database.BeginTransaction();

                                    string sqlPosRevCenter = "DELETE FROM SdlPOSRevenueCentres;";

                                    database.CreateCommand(sqlPosRevCenter, posRevenueCentersTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var posCenter in mData.POSRevenueCenters)
                                        {
                                            string sqlRevenueCenter =
                                                "INSERT INTO SdlPOSRevenueCentres(POSRevenueID, Name, IsActive, Accomodation, Conference, POS) VALUES (@POSRevenueID, " +
                                                "@Name, @IsActive, @Accomodation, @Conference, @POS);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlRevenueCenter, posRevenueCentersTransaction);

                                            //Setup parameters
                                            database.AddParameter("@POSRevenueID", DbType.Int32, posCenter.PosRevenueID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, posCenter.Name, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, posCenter.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@Accomodation", DbType.Boolean, posCenter.Accomodation, ParameterDirection.Input);
                                            database.AddParameter("@Conference", DbType.Boolean, posCenter.Conference, ParameterDirection.Input);
                                            database.AddParameter("@POS", DbType.Boolean, posCenter.POS, ParameterDirection.Input);
                                            

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        posRevenueCentersTransaction.Commit();
                                    else
                                        posRevenueCentersTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (posRevenueCentersTransaction != null)
                                    posRevenueCentersTransaction.Rollback();

                                writeLog("Error updating product type taxes:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlLevies. Each levy stores its venue, name, description,
                        // amount, amount type, accommodation-only flag, active flag and ESD tax
                        // category code.
                        case SyncDataTypes.Levies:
                        {
                            //Save levies here
                            DbTransaction leviesTransaction = null;
                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    leviesTransaction = database.BeginTransaction();

                                    string sqlLevsClear = "DELETE FROM SdlLevies;";

                                    database.CreateCommand(sqlLevsClear, leviesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var levyObj in mData.Levies)
                                        {
                                            string sqlLevy =
                                                "INSERT INTO SdlLevies(LevyID, VenueID, Name, Description, Amount, AmountType, AccomOnly, IsActive, ESDTaxCategoryCode) " +
                                                "VALUES (@LevyID, @VenueID, @Name, @Description, @Amount, @AmountType, @AccomOnly, @IsActive, @ESDTaxCategoryCode);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlLevy, leviesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@LevyID", DbType.Int32, levyObj.LevyID, ParameterDirection.Input);
                                            database.AddParameter("@VenueID", DbType.Int32, levyObj.VenueID, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, levyObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, levyObj.Description, ParameterDirection.Input);
                                            // Amount is bound as Double. Its meaning depends on
                                            // AmountType, which is stored next to it as an
                                            // integer.
                                            database.AddParameter("@Amount", DbType.Double, levyObj.Amount, ParameterDirection.Input);
                                            // AmountType is an enum. It is bound as its integer
                                            // value.
                                            database.AddParameter("@AmountType", DbType.Int32, (int)levyObj.AmountType, ParameterDirection.Input);
                                            database.AddParameter("@AccomOnly", DbType.Boolean, levyObj.AccomOnly, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, levyObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@ESDTaxCategoryCode", DbType.String, levyObj.ESDTaxCategoryCode, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        leviesTransaction.Commit();
                                    else
                                        leviesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (leviesTransaction != null)
                                    leviesTransaction.Rollback();

                                writeLog("Error updating levies:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxRateNameLevy, linking rate names to levies with a
                        // LevyRateType, and keeping each row's downloaded LinkID.
                        case SyncDataTypes.RateNameLevies:
                        {
                            //Save rate name levies here
                            DbTransaction rateNameLeviesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    rateNameLeviesTransaction = database.BeginTransaction();

                                    string sqlRateNameLev = "DELETE FROM SxRateNameLevy;";

                                    database.CreateCommand(sqlRateNameLev, rateNameLeviesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var rateNmLv in mData.RateNameLevies)
                                        {
                                            string sqlRateNameLv =
                                                "INSERT INTO SxRateNameLevy (LinkID, RateNameID, LevyID, LevyRateType) VALUES (@LinkID, @RateNameID, @LevyID, @LevyRateType);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlRateNameLv, rateNameLeviesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@LinkID", DbType.Int32, rateNmLv.LinkID, ParameterDirection.Input);
                                            database.AddParameter("@RateNameID", DbType.Int32, rateNmLv.RateNameID, ParameterDirection.Input);
                                            database.AddParameter("@LevyID", DbType.Int32, rateNmLv.LevyID, ParameterDirection.Input);
                                            database.AddParameter("@LevyRateType", DbType.Int32, rateNmLv.LevyRateType, ParameterDirection.Input);


                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        rateNameLeviesTransaction.Commit();
                                    else
                                        rateNameLeviesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (rateNameLeviesTransaction != null)
                                    rateNameLeviesTransaction.Rollback();

                                writeLog("Error updating rate name levies:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlInterfaces with the single downloaded settings row, which
                        // holds the CRS sync settings and the ESD device settings.
                        case SyncDataTypes.Interfaces:
                        {
                            //Save interface here
                            DbTransaction interfacesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    interfacesTransaction = database.BeginTransaction();

                                    //Clear current items
                                    string sqlClearInterface = "DELETE FROM SdlInterfaces;";

                                    database.CreateCommand(sqlClearInterface, interfacesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        // The row is written once, with no loop. mData.Interfaces
                                        // is known to be non-null, because saveSyncDownDataAsync
                                        // queued this case only in that situation.
                                        string sqlInterface =
                                            "INSERT INTO SdlInterfaces(VenueID, EstID, CRSSync, CRSAddress, CRSTimerSpeed, ESDActive, ESDDeviceID, ESDHostName, ESDPort, " +
                                            "ESDPosSerialNumber, ESDPosVendor, ESDStartDate, ESDTerminalID, ESDPortName, ThirdPartyServer, ESDCurrency) " +
                                            "VALUES (@VenueID, @EstID, @CRSSync, @CRSAddress, @CRSTimerSpeed, @ESDActive, @ESDDeviceID, @ESDHostName, @ESDPort, @ESDPosSerialNumber, @ESDPosVendor, @ESDStartDate, @ESDTerminalID, @ESDPortName, @ThirdPartyServer, @ESDCurrency);";

                                       
                                        //create insert command
                                        database.CreateCommand(sqlInterface, interfacesTransaction);

                                        //Setup parameters
                                        database.AddParameter("@VenueID", DbType.Int32, mData.Interfaces.VenueID, ParameterDirection.Input);
                                        database.AddParameter("@EstID", DbType.Int32, mData.Interfaces.EstID, ParameterDirection.Input);
                                        database.AddParameter("@CRSSync", DbType.Boolean, mData.Interfaces.CRSSync, ParameterDirection.Input);
                                        database.AddParameter("@CRSAddress", DbType.String, mData.Interfaces.CRSAddress, ParameterDirection.Input);
                                        database.AddParameter("@CRSTimerSpeed", DbType.Int32, mData.Interfaces.CRSTimerSpeed, ParameterDirection.Input);
                                        database.AddParameter("@ESDActive", DbType.Boolean, mData.Interfaces.ESDActive, ParameterDirection.Input);
                                        database.AddParameter("@ESDDeviceID", DbType.Int32, mData.Interfaces.ESDDeviceID, ParameterDirection.Input);
                                        database.AddParameter("@ESDHostName", DbType.String, mData.Interfaces.ESDHostName, ParameterDirection.Input);
                                        database.AddParameter("@ESDPort", DbType.Int32, mData.Interfaces.ESDPort, ParameterDirection.Input);
                                        database.AddParameter("@ESDPosSerialNumber", DbType.String, mData.Interfaces.ESDPosSerialNumber, ParameterDirection.Input);
                                        database.AddParameter("@ESDPosVendor", DbType.String, mData.Interfaces.ESDPosVendor, ParameterDirection.Input);
                                        // ESDStartDate is bound as DateTime. ESDPort and
                                        // ESDDeviceID are integers, and the remaining ESD fields
                                        // are text.
                                        database.AddParameter("@ESDStartDate", DbType.DateTime, mData.Interfaces.ESDStartDate, ParameterDirection.Input);
                                        database.AddParameter("@ESDTerminalID", DbType.String, mData.Interfaces.ESDTerminalID, ParameterDirection.Input);
                                        database.AddParameter("@ESDPortName", DbType.String, mData.Interfaces.ESDPortName, ParameterDirection.Input);
                                        database.AddParameter("@ThirdPartyServer", DbType.String, mData.Interfaces.ThirdPartyServer, ParameterDirection.Input);
                                        database.AddParameter("@ESDCurrency", DbType.String, mData.Interfaces.ESDCurrency, ParameterDirection.Input);

                                        //execute insert command
                                        result = database.ExecuteNonQuery() > 0;
                                    }
                                    if (result)
                                        interfacesTransaction.Commit();
                                    else
                                        interfacesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (interfacesTransaction != null)
                                    interfacesTransaction.Rollback();

                                writeLog("Error updating interfaces:", LordaliaLogType.Both, e);

                                return false;
                            }

                        }

                        // Replaces SdlProductTypes. Each row includes two lists stored as text,
                        // SalesDepartments and StorageAreas, together with its creation date and
                        // flags.
                        case SyncDataTypes.ProductTypes:
                        {
                            //Save product types here
                            DbTransaction productTypesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    productTypesTransaction = database.BeginTransaction();

                                    string sqlClearProductTypes = "DELETE FROM SdlProductTypes;";

                                    database.CreateCommand(sqlClearProductTypes, productTypesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var prodTypeObj in mData.ProductTypes)
                                        {
                                            string sqlProdType =
                                                "INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, VenueID, IsActive, Printer, Name, Description, BlockPOS, " +
                                                "DateCreated, SalesDepartments, StorageAreas, IsMiniBar, IsReturnedCategory) VALUES (@ProductTypeID, @ProductTypeType, @VenueID, @IsActive, @Printer, @Name, " +
                                                "@Description, @BlockPOS, @DateCreated, @SalesDepartments, @StorageAreas, @IsMiniBar, @IsReturnedCategory);";

                                            if (!result) break;

                                            // Both lists are joined with ", "; for example,
                                            // storage areas 1 and 3 become "1, 3", and empty lists
                                            // stay "". Both must be non-null, because Count is
                                            // read directly.
                                            string salesDepartments = "";
                                            if (prodTypeObj.SalesDepartments.Count > 0)
                                            {
                                                salesDepartments = string.Join(", ", prodTypeObj.SalesDepartments);
                                            }

                                            string storageAreas = "";
                                            if (prodTypeObj.StorageAreas.Count > 0)
                                            {
                                                storageAreas = string.Join(", ", prodTypeObj.StorageAreas);
                                            }

                                            //create insert command
                                            database.CreateCommand(sqlProdType, productTypesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@ProductTypeID", DbType.Int32, prodTypeObj.ProductTypeID, ParameterDirection.Input);
                                            // ProductTypeType is an enum. It is bound as its
                                            // integer value.
                                            database.AddParameter("@ProductTypeType", DbType.Int32, (int)prodTypeObj.ProductTypeType, ParameterDirection.Input);
                                            database.AddParameter("@VenueID", DbType.Int32, prodTypeObj.VenueID, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, prodTypeObj.IsActive, ParameterDirection.Input);
                                            database.AddParameter("@Printer", DbType.String, prodTypeObj.Printer, ParameterDirection.Input);
                                            database.AddParameter("@Name", DbType.String, prodTypeObj.Name, ParameterDirection.Input);
                                            database.AddParameter("@Description", DbType.String, prodTypeObj.Description, ParameterDirection.Input);
                                            database.AddParameter("@BlockPOS", DbType.Boolean, prodTypeObj.BlockPOS, ParameterDirection.Input);
                                            // DateCreated is bound as DateTime. IsMiniBar and
                                            // IsReturnedCategory are booleans.
                                            database.AddParameter("@DateCreated", DbType.DateTime, prodTypeObj.DateCreated, ParameterDirection.Input);
                                            database.AddParameter("@SalesDepartments", DbType.String, salesDepartments, ParameterDirection.Input);
                                            database.AddParameter("@StorageAreas", DbType.String, storageAreas, ParameterDirection.Input);
                                            database.AddParameter("@IsMiniBar", DbType.Boolean, prodTypeObj.IsMiniBar, ParameterDirection.Input);
                                            database.AddParameter("@IsReturnedCategory", DbType.Boolean, prodTypeObj.IsReturnedCategory, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        productTypesTransaction.Commit();
                                    else
                                        productTypesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (productTypesTransaction != null)
                                    productTypesTransaction.Rollback();

                                writeLog("Error updating product types:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Product rates are stored in SdMonthRates, one row for each product,
                        // month and year, carrying the adult, child, per-person, unit and quantity
                        // values.
                        case SyncDataTypes.ProductRates:
                        {
                            //Save Monthrates here
                            DbTransaction monthRatesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    monthRatesTransaction = database.BeginTransaction();

                                    string sqlMonthrates = "DELETE FROM SdMonthRates;";


                                    database.CreateCommand(sqlMonthrates, monthRatesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var monthRateObj in mData.ProductRates)
                                        {
                                            // ProductTypeID is written as a literal NULL in the
                                            // SQL, so no @ProductTypeID parameter is added and
                                            // every row saved by this case has no product type.
                                            string sqlMonthRate =
                                                "INSERT INTO SdMonthRates (MonthRateID, ProductID, ProductTypeID, VenueID, MonthVal, YearVal, RateType, RateNameID, IsActive, IsPackage, " +
                                                "Adult1, Adult2, Adult3, Adult4, Adult5, Adult6, Adult7, Adult8, Adult9p, Child1, Child2, Child3, Unit, Adultpp, Child1pp, Child2pp, Child3pp, Quantity, " +
                                                "InvoiceDescription, ChargeExtrasOn) VALUES (@MonthRateID, @ProductID, NULL, @VenueID, @MonthVal, @YearVal, @RateType, @RateNameID, @IsActive, " +
                                                "@IsPackage, @Adult1, @Adult2, @Adult3, @Adult4, @Adult5, @Adult6, @Adult7, @Adult8, @Adult9p, @Child1, @Child2, @Child3, @Unit, @Adultpp, @Child1pp, " +
                                                "@Child2pp, @Child3pp, @Quantity, @InvoiceDescription, @ChargeExtrasOn);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlMonthRate, monthRatesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@MonthRateID", DbType.Int32, monthRateObj.MonthRateID, ParameterDirection.Input);
                                            database.AddParameter("@ProductID", DbType.Int32, monthRateObj.ProductID, ParameterDirection.Input);
                                            database.AddParameter("@VenueID", DbType.Int32, monthRateObj.VenueID, ParameterDirection.Input);
                                            database.AddParameter("@MonthVal", DbType.Int32, monthRateObj.MonthVal, ParameterDirection.Input);
                                            database.AddParameter("@YearVal", DbType.Int32, monthRateObj.YearVal, ParameterDirection.Input);
                                            database.AddParameter("@RateType", DbType.Int32, monthRateObj.RateType, ParameterDirection.Input);
                                            database.AddParameter("@RateNameID", DbType.Int32, monthRateObj.RateNameID, ParameterDirection.Input);
                                            database.AddParameter("@IsActive", DbType.Boolean, monthRateObj.IsActive, ParameterDirection.Input);
                                            // IsPackage is bound as Int32 here, while IsActive is
                                            // bound as a boolean.
                                            database.AddParameter("@IsPackage", DbType.Int32, monthRateObj.IsPackage, ParameterDirection.Input);
                                            // The adult, child, unit, per-person and quantity
                                            // values are all bound as strings rather than numbers.
                                            database.AddParameter("@Adult1", DbType.String, monthRateObj.Adult1, ParameterDirection.Input);
                                            database.AddParameter("@Adult2", DbType.String, monthRateObj.Adult2, ParameterDirection.Input);
                                            database.AddParameter("@Adult3", DbType.String, monthRateObj.Adult3, ParameterDirection.Input);
                                            database.AddParameter("@Adult4", DbType.String, monthRateObj.Adult4, ParameterDirection.Input);
                                            database.AddParameter("@Adult5", DbType.String, monthRateObj.Adult5, ParameterDirection.Input);
                                            database.AddParameter("@Adult6", DbType.String, monthRateObj.Adult6, ParameterDirection.Input);
                                            database.AddParameter("@Adult7", DbType.String, monthRateObj.Adult7, ParameterDirection.Input);
                                            database.AddParameter("@Adult8", DbType.String, monthRateObj.Adult8, ParameterDirection.Input);
                                            database.AddParameter("@Adult9p", DbType.String, monthRateObj.Adult9p, ParameterDirection.Input);
                                            database.AddParameter("@Child1", DbType.String, monthRateObj.Child1, ParameterDirection.Input);
                                            database.AddParameter("@Child2", DbType.String, monthRateObj.Child2, ParameterDirection.Input);
                                            database.AddParameter("@Child3", DbType.String, monthRateObj.Child3, ParameterDirection.Input);
                                            database.AddParameter("@Unit", DbType.String, monthRateObj.Unit, ParameterDirection.Input);
                                            database.AddParameter("@Adultpp", DbType.String, monthRateObj.Adultpp, ParameterDirection.Input);
                                            database.AddParameter("@Child1pp", DbType.String, monthRateObj.Child1pp, ParameterDirection.Input);
                                            database.AddParameter("@Child2pp", DbType.String, monthRateObj.Child2pp, ParameterDirection.Input);
                                            database.AddParameter("@Child3pp", DbType.String, monthRateObj.Child3pp, ParameterDirection.Input);
                                            database.AddParameter("@Quantity", DbType.String, monthRateObj.Quantity, ParameterDirection.Input);
                                            database.AddParameter("@InvoiceDescription", DbType.String, monthRateObj.InvoiceDescription, ParameterDirection.Input);
                                            // The ChargeExtrasOn column takes the model's
                                            // ChargeOnExtra, bound as an integer.
                                            database.AddParameter("@ChargeExtrasOn", DbType.Int32, monthRateObj.ChargeOnExtra, ParameterDirection.Input);


                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        monthRatesTransaction.Commit();
                                    else
                                        monthRatesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (monthRatesTransaction != null)
                                    monthRatesTransaction.Rollback();

                                writeLog("Error updating rates:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SxUserAppSecurity, which links users to app security entries,
                        // keeping each row's downloaded LinkID.
                        case SyncDataTypes.UserSecurities:
                        {
                            //Save user securities here
                            DbTransaction userSecuritiesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    userSecuritiesTransaction = database.BeginTransaction();

                                    string sqlClearUserSec = "DELETE FROM SxUserAppSecurity;";

                                    database.CreateCommand(sqlClearUserSec, userSecuritiesTransaction);

                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var userSecObj in mData.UserSecurities)
                                        {
                                            string sqlUserSec =
                                                "INSERT INTO SxUserAppSecurity (LinkID, UserID, AppSecuretyID) VALUES (@LinkID, @UserID, @AppSecuretyID);";

                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlUserSec, userSecuritiesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@LinkID", DbType.Int32, userSecObj.LinkID, ParameterDirection.Input);
                                            database.AddParameter("@UserID", DbType.Int32, userSecObj.UserID, ParameterDirection.Input);
                                            // The table's column is spelled AppSecuretyID, and the
                                            // model's property AppSecurityID.
                                            database.AddParameter("@AppSecuretyID", DbType.Int32, userSecObj.AppSecurityID, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        userSecuritiesTransaction.Commit();
                                    else
                                        userSecuritiesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (userSecuritiesTransaction != null)
                                    userSecuritiesTransaction.Rollback();

                                writeLog("Error updating user securities:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Replaces SdlDisplaySequenceProduct. Each row places a product within a
                        // terminal, category and subcategory, at a DisplayIndex.
                        case SyncDataTypes.ProductsSequences:
                        {
                            //Save products sequences
                            DbTransaction productSequencesTransaction = null;

                            try
                            {
                                using (var database = DatabaseHandler.GetDatabaseHandler())
                                {
                                    productSequencesTransaction = database.BeginTransaction();

                                    string sqlClearProductSequences = "DELETE FROM SdlDisplaySequenceProduct;";

                                    database.CreateCommand(sqlClearProductSequences, productSequencesTransaction);
                                    var result = database.ExecuteNonQuery() >= 0;

                                    if (result)
                                    {
                                        foreach (var prodSeqObj in mData.ProductsSequences)
                                        {
                                            string sqlProdSeqs =
                                                "INSERT INTO SdlDisplaySequenceProduct (DisplaySequenceProductID, TerminalID, CategoryID, SubCategoryID, ProductID, DisplayIndex) VALUES (@DisplaySequenceProductID, " +
                                                "@TerminalID, @CategoryID, @SubCategoryID, @ProductID, @DisplayIndex);";


                                            if (!result) break;

                                            //create insert command
                                            database.CreateCommand(sqlProdSeqs, productSequencesTransaction);

                                            //Setup parameters
                                            database.AddParameter("@DisplaySequenceProductID", DbType.Int32, prodSeqObj.DisplaySequenceProductID, ParameterDirection.Input);
                                            database.AddParameter("@TerminalID", DbType.Int32, prodSeqObj.TerminalID, ParameterDirection.Input);
                                            database.AddParameter("@CategoryID", DbType.Int32, prodSeqObj.CategoryID, ParameterDirection.Input);
                                            database.AddParameter("@SubCategoryID", DbType.Int32, prodSeqObj.SubCategoryID, ParameterDirection.Input);
                                            database.AddParameter("@ProductID", DbType.Int32, prodSeqObj.ProductID, ParameterDirection.Input);
                                            database.AddParameter("@DisplayIndex", DbType.Int32, prodSeqObj.DisplayIndex, ParameterDirection.Input);

                                            //execute insert command
                                            result = database.ExecuteNonQuery() > 0;

                                        }
                                    }

                                    if (result)
                                        productSequencesTransaction.Commit();
                                    else
                                        productSequencesTransaction.Rollback();

                                    return result;
                                }
                            }
                            catch (Exception e)
                            {
                                if (productSequencesTransaction != null)
                                    productSequencesTransaction.Rollback();

                                writeLog("Error updating products sequences:", LordaliaLogType.Both, e);

                                return false;
                            }
                        }

                        // Reached only by an enum value with no case above. It reports failure
                        // without touching the database.
                        default:
                        {
                            return false;
                        }

                    }
                }
                catch (Exception e)
                {
                    // Each case catches its own exceptions, so this handler is reached only when
                    // something inside a case's catch throws, such as Rollback or writeLog.
                    writeLog("Error inserting sync down data:", LordaliaLogType.Both, e);

                    return false;
                }
            }
        }

        /// <summary>
        /// Assembles a SyncDownModel from one controller per category, calling each one's
        /// GetDataAsync, rather than from an HTTP reply. It fills the same model type that
        /// SyncDownLocal deserializes and saves.
        /// </summary>
        public class SyncDownHosted
        {
            /// <summary>
            /// Returns the filled model, or null if any controller call fails. The result is never
            /// partly filled, because every field is assigned only after all calls have succeeded.
            /// </summary>
            public static async Task<SyncDownModel> FetchStandaloneData()
            {
                // Starts as an empty model that the assignments below fill. If anything fails, it
                // is replaced by null.
                var data = new SyncDownModel();
                
                try
                {
                    // Every GetDataAsync call is started before any of them is awaited, so the 36
                    // queries can overlap instead of running one after another.
                    var cashDenominationsTask = new CashDenominationsController().GetDataAsync();
                    var paymentTypesTask = new PaymentTypesController().GetDataAsync();
                    var payoutReasonsTask = new PayoutReasonsController().GetDataAsync();
                    var storageAreasTask = new StorageAreasController().GetDataAsync();
                    var taxesTask = new TaxesController().GetDataAsync();
                    var usersTask = new UsersController().GetDataAsync();
                    var preDefinedTablesTask = new PreDefinedTablesController().GetDataAsync();
                    var titlesTask = new TitlesController().GetDataAsync();
                    var reasonsTask = new ReasonsController().GetDataAsync();
                    // Tip user accounts are fetched and put into the model, but SyncDownLocal has
                    // no category that saves them.
                    var tipUserAccountsTask = new TipUsersAccountsController().GetDataAsync();
                    var rateRulesTask = new RateRulesController().GetDataAsync();
                    var modRulesTask = new ModifiersRulesController().GetDataAsync();
                    var modifiersTask = new ModifiersController().GetDataAsync();
                    var devicesTask = new PaymentDevicesController().GetDataAsync();
                    var terminalsTask = new TerminalsController().GetDataAsync();
                    var countriesTask = new CountriesController().GetDataAsync();
                    // The three display-sequence controllers are nested classes of
                    // DisplaySequencesController.
                    var categoriesSequenceTask = new DisplaySequencesController.CategorySequencesController().GetDataAsync();
                    var subCategoriesSequenceTask = new DisplaySequencesController.SubCategorySequencesController().GetDataAsync();
                    var categoriesTask = new CategoriesController().GetDataAsync();
                    var subCategoriesTask = new SubCategoriesController().GetDataAsync();
                    var productsTask = new ProductsController().GetDataAsync();
                    var accountTask = new AccountsController().GetDataAsync();
                    var rateTask = new RatesController().GetDataAsync();
                    var venueTask = new VenueController().GetDataAsync();
                    var deliveriesTask = new DeliveryController().GetDataAsync();
                    var expensesTask = new ExpenseTypesController().GetDataAsync();
                    var taxLeviesTask = new LevyTaxController().GetDataAsync();
                    var productTypeTaxesTask = new ProductTypeTaxController().GetDataAsync();
                    var revenueCentersTask = new POSRevenueCentersController().GetDataAsync();
                    var leviesTask = new LeviesController().GetDataAsync();
                    var rateNameLeviesTask = new RateNameLevyController().GetDataAsync();
                    var interfacesTask = new InterfaceController().GetDataAsync();
                    var productTypesTask = new ProductTypesController().GetDataAsync();
                    var prodRatesTask = new ProductRatesController().GetDataAsync();
                    var userSecuritiesTask = new AppSecuritiesController().GetDataAsync();
                    var productDisplayTask = new DisplaySequencesController.ProductSequencesController().GetDataAsync();

                    // WhenAll waits for all 36 calls. If any fail, awaiting it throws one of their
                    // exceptions, and the catch below discards even the categories that succeeded.
                    await Task.WhenAll(cashDenominationsTask, paymentTypesTask, payoutReasonsTask, storageAreasTask, taxesTask, 
                        usersTask, preDefinedTablesTask, titlesTask, reasonsTask, tipUserAccountsTask, 
                        rateRulesTask, modRulesTask, modifiersTask, devicesTask, terminalsTask, 
                        countriesTask, categoriesSequenceTask, subCategoriesSequenceTask, 
                        categoriesTask, subCategoriesTask, productsTask, accountTask, 
                        rateTask, venueTask, deliveriesTask, expensesTask, 
                        taxLeviesTask, productTypeTaxesTask, revenueCentersTask, 
                        leviesTask, rateNameLeviesTask, interfacesTask, 
                        productTypesTask, prodRatesTask, userSecuritiesTask, productDisplayTask);

                    // Reading Result here does not block, because every task has already completed
                    // successfully by this point.
                    data.CashDenominations = cashDenominationsTask.Result;
                    data.PaymentTypes = paymentTypesTask.Result;
                    data.PayoutReasons = payoutReasonsTask.Result;
                    data.StorageAreas = storageAreasTask.Result;
                    data.Taxes = taxesTask.Result;
                    data.Users = usersTask.Result;
                    data.PreDefinedTables = preDefinedTablesTask.Result;
                    data.Titles = titlesTask.Result;
                    data.Reasons = reasonsTask.Result;
                    data.TipUserAccounts = tipUserAccountsTask.Result;
                    data.RateRules = rateRulesTask.Result;
                    data.ModifierRules = modRulesTask.Result;
                    data.Modifiers = modifiersTask.Result;
                    data.PaymentDevices = devicesTask.Result;
                    data.Terminals = terminalsTask.Result;
                    data.Countries = countriesTask.Result;
                    data.CategoriesSequences = categoriesSequenceTask.Result;
                    data.SubCategoriesSequences = subCategoriesSequenceTask.Result;
                    data.Categories = categoriesTask.Result;
                    data.SubCategories = subCategoriesTask.Result;
                    data.Products = productsTask.Result;
                    data.Accounts = accountTask.Result;
                    data.Rates = rateTask.Result;
                    data.Venue = venueTask.Result;
                    data.Deliveries = deliveriesTask.Result;
                    data.ExpenseTypes = expensesTask.Result;
                    data.TaxLevies = taxLeviesTask.Result;
                    data.ProductTypeTaxes = productTypeTaxesTask.Result;
                    data.POSRevenueCenters = revenueCentersTask.Result;
                    data.Levies = leviesTask.Result;
                    data.RateNameLevies = rateNameLeviesTask.Result;
                    data.Interfaces = interfacesTask.Result;
                    data.ProductTypes = productTypesTask.Result;
                    data.ProductRates = prodRatesTask.Result;
                    data.UserSecurities = userSecuritiesTask.Result;
                    data.ProductsSequences = productDisplayTask.Result;

                }
                catch (Exception e)
                {
                    writeLog("Error Getting Sync Down Data:", LordaliaLogType.Both, e);

                    // On failure callers receive null rather than an empty model, so they have to
                    // check for null before reading any category.
                    data = null;
                }

                return data;
            }
        }
    }
}
