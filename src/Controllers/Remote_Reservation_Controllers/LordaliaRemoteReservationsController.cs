/*
 * Links the point-of-sale to a remote reservation host whose URL and venue ID come from the active
 * venue's POSRemoteRes settings. It fetches in-house guests, accounts and account balances, and it
 * posts or reverses a table's transactions as one batch keyed by a receipt string. PostTable
 * validates the request, and postTable records the external reservation or account on the tab and
 * turns each transaction into a tagged line. sendBatchRequest sends the batch, and only after a
 * confirmed send are the transactions flagged posted and the table closed. ReverseBatch undoes a
 * receipt on the host and clears the flags again, while two static methods build invoices from
 * transactions stored under a receipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandalonePOS.Controllers.Remote_Reservation_Controllers {
    /// <summary>
    /// Each remote call builds a new CommunicationWrapper from the three readonly fields, so every
    /// request made by one instance uses the host values captured in its constructor.
    /// </summary>
    public class LordaliaRemoteReservationsController : IRemoteReservations {
        #region Priv Fields
        /// <summary>
        /// Reports the Lordalia member of RemoteResTypeEnum as this implementation's system type.
        /// </summary>
        public Infrastructure.Common.Enums.RemoteResTypeEnum SystemType =>
            Infrastructure.Common.Enums.RemoteResTypeEnum.Lordalia;

        /// <summary>
        /// Host URL passed to every wrapper; it keeps its initial value unless the venue's
        /// configured URL is non-empty at construction.
        /// </summary>
        private readonly string _HOSTEDURL  = "";
        /// <summary>
        /// Host venue ID for every remote call; it stays -1 unless the configured ID is positive.
        /// </summary>
        private readonly int    _HOSTEDVENUEID = -1;
        /// <summary>
        /// Passed as the last wrapper argument on every call; nothing in this class changes it.
        /// </summary>
        private readonly bool   _ISSERVER = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the venue settings once, so later changes are not seen by this instance's remote
        /// calls, even though IsActive and PostTable read the settings afresh.
        /// </summary>
        public LordaliaRemoteReservationsController() {
            if (!string.IsNullOrEmpty(SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedURL)) {
                _HOSTEDURL = SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedURL;
            }

            // Zero or negative IDs are ignored, leaving the field at -1.
            if (SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedVenueID > 0) {
                _HOSTEDVENUEID = SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedVenueID;
            }

        }

        #endregion

        /// <summary>
        /// Returns true only when a non-empty host URL and a positive host venue ID are both
        /// configured. It reads the current venue settings rather than the captured fields, so its
        /// answer can differ from what this instance actually sends to.
        /// </summary>
        public bool IsActive() {
            if (string.IsNullOrEmpty(SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedURL)) {
                return false;
            }

            if (SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedVenueID <= 0) {
                return false;
            }

            return true;
        }

        #region GST

        /// <summary>
        /// Fetches the host's in-house guest list. The caller gets either a list, possibly empty,
        /// or an exception; any failure is logged against the active venue and rethrown.
        /// </summary>
        public List<Infrastructure.Common.Structs.POSRemoteResInHouseGuests> GetInHouseGuests() {
            var retVal = new List<Infrastructure.Common.Structs.POSRemoteResInHouseGuests>();
            try {
                retVal = new Wrapper.CommunicationWrapper(Infrastructure.Common.Enums.APIs.Sdl, _HOSTEDURL, _HOSTEDVENUEID, _ISSERVER)
                    .Get<List<Infrastructure.Common.Structs.POSRemoteResInHouseGuests>>(
                        "/reservations/GetRemotePOSGuestsAndAccounts"
                    );

                // A null body from the wrapper becomes an empty list rather than being returned.
                if (retVal == null) return new List<Infrastructure.Common.Structs.POSRemoteResInHouseGuests>();
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                // Wrapping keeps the original error available as InnerException.
                throw new Exception("Could not GetInHouseGuests for remote POS", ex);
            }

            return retVal;
        }

        #endregion

        #region ACC

        /// <summary>
        /// The type filter and staff flag go in the query string and the search values go as the
        /// posted body. For example, 3 and true give "?pAccTypeFilter=3&amp;pStaffOnly=True",
        /// because bool.ToString writes True with a capital letter.
        /// </summary>
        public List<Models.PosAccountsListModel> GetRemoteAccounts(int pAccTypeFilter,
            bool pStaffOnly, List<string> pSearchVals) {
            var retVal = new List<Models.PosAccountsListModel>();
            try {
                retVal = new Wrapper.CommunicationWrapper(Infrastructure.Common.Enums.APIs.Sdl, _HOSTEDURL, _HOSTEDVENUEID, _ISSERVER)
                    .Post<List<Models.PosAccountsListModel>>(
                        $"/accounts/GetRemotePOSVenueSupplierAccounts?pAccTypeFilter={pAccTypeFilter}&pStaffOnly={pStaffOnly}",
                        pSearchVals
                    );
                // A null reply becomes an empty list.
                if (retVal == null) return new List<Models.PosAccountsListModel>();
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                throw new Exception("Could not GetRemoteAccounts for remote POS", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the balance the host reports for one account. A failure is logged and rethrown
        /// rather than turned into zero, so callers never see a default balance from an error.
        /// </summary>
        public decimal GetRemoteAccountBalance(int pAccountID) {
            decimal retVal = default;
            try {
                retVal = new Wrapper.CommunicationWrapper(Infrastructure.Common.Enums.APIs.Sdl, _HOSTEDURL, _HOSTEDVENUEID, _ISSERVER)
                    .Get<decimal>(
                        $"/transactions/GetDebtorAgeingDebtorBalance?pAccountID={pAccountID}"
                    );
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                throw new Exception("Could not GetRemoteAccountBalance for remote POS", ex);
            }

            return retVal;
        }

        #endregion

        /// <summary>
        /// Posting category: GST when a reservation ID is given, ACC for an account number, and CAS
        /// for a casual sale. Its name text prefixes every batch line and is compared in
        /// getReference and getSwoppedTransactionID.
        /// </summary>
        private enum PostTag {
            GST,
            ACC,
            CAS
        }

        /// <summary>
        /// Asks the host to reverse all transactions stored under this tab's receipt string. On
        /// success, or on a "No transactions found" reply, it resets the tab's local
        /// IsPostedToSocket flags and then sets the four external IDs on the caller's tab to -1
        /// through the ref parameter. Any other failed reply returns false, and exceptions are
        /// logged and rethrown.
        /// </summary>
        public bool ReverseBatch(ref Infrastructure.Common.Models.SdhPosTabModel pPosTab, int pActiveUserID) {
            try {
                // Uses the same key builder as postTable, so the receipt sent here matches the one
                // written into each posted line.
                var receiptStr = getUniqueBatchRecieptNumber(pPosTab.PosTabID, pPosTab.Name);
                var retVal =
                    new Wrapper.CommunicationWrapper(Infrastructure.Common.Enums.APIs.Sdl, _HOSTEDURL, _HOSTEDVENUEID, _ISSERVER)
                        .Get<Infrastructure.Common.Structs.ResponseStruct>(
                            $"/POSApp/ReverseReceiptTransactions?pReceipt={receiptStr}&pUserID={pActiveUserID}");

                if (retVal.Result) {
                    revertPosTabTransAsPosted(pPosTab.PosTabID);
                }
                else {
                    // A "No transactions found" reply is turned into a success and its texts are
                    // cleared, so the local flags are reset even when the host held nothing for
                    // this receipt.
                    if (!retVal.Result && retVal.MessageText.Contains("No transactions found")) {
                        retVal.Result      = true;
                        retVal.CaptionText = "";
                        retVal.MessageText = "";
                        revertPosTabTransAsPosted(pPosTab.PosTabID);
                    }
                    else {
                        retVal.MessageText = "Client could not connect to Remote System!";
                        // Returns before the external IDs are cleared, so the tab keeps its links
                        // to the remote reservation or account.
                        return false;
                    }
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                throw new Exception("Could not ReverseBatch for remote POS", ex);
            }

            // Reached only after a successful or empty reversal. These changes touch only the
            // in-memory model; this method does not write the SdPosTabs row.
            pPosTab.ExternalAccountID     = -1;
            pPosTab.ExternalReservationID = -1;
            pPosTab.ExternalResContactID  = -1;
            pPosTab.ExternalResAccountID  = -1;

            return true;
        }

        /// <summary>
        /// Joins tab ID, tab name and venue ID with hyphens; tab 42 named Table5 in venue 7 gives
        /// "42-Table5-7". PostTable sets the tab name from the request before posting, so the key
        /// carries the name that was posted.
        /// </summary>
        private static string getUniqueBatchRecieptNumber(int pPosTabID, string pPosTableName) {
            return String.Format("{0}-{1}-{2}", pPosTabID, pPosTableName, SdlUtils.SdlCache.ActiveVenue.VenueID);
        }

        /// <summary>
        /// Sets IsPostedToSocket back to false for every transaction on the tab. Non-positive tab
        /// IDs are ignored, and zero affected rows or an exception are only logged, so ReverseBatch
        /// still reports success.
        /// </summary>
        private void revertPosTabTransAsPosted(int pPosTabID) {
            if (pPosTabID <= 0) return;

            try {
                var strSql = "UPDATE SdTransactions SET IsPostedToSocket=" +
                             DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                             " WHERE PosTabID = " + pPosTabID;

                using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(
                    SdlUtils.SdlCache.mStrDBConnectionString)) {
                    db.CreateCommand(strSql);
                    var rowsAffected = db.ExecuteNonQuery();
                    if (rowsAffected <= 0)
                        Logging.CustomLogger.CreateLog(
                            SdlUtils.SdlCache.ActiveVenue.VenueID,
                            Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                            $"Could not mark Transactions IsPostedToSocket field back to false for pos tab ({pPosTabID})"
                        );
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    $"Could not mark Transactions IsPostedToSocket field back to false for pos tab ({pPosTabID})",
                    ex
                );
            }
        }

        /// <summary>
        /// Entry point for posting one table. It loads the tab and applies the request's external
        /// reservation ID and name. It then rejects a missing host URL and, when casual postings
        /// are off, a request with neither reservation ID nor account number. After that it lets
        /// postTable send the batch. Only a successful send copies the external IDs onto the tab,
        /// closes it and writes an activity log, and pErrMessage is empty on that path.
        /// </summary>
        public bool PostTable(Infrastructure.Common.Structs.LordaliaPostingsStruct pPostingsObjct, int pActiveUserID,
            string pLordaliaAPI, out string pErrMessage) {
            var isPosted = false;
            try {
                // This default text is returned only by the early exit on a non-positive tab ID;
                // later paths overwrite it.
                pErrMessage = "POS Table does not exist!";
                if (pPostingsObjct.PosTabID <= 0) return isPosted;

                var posTab = SdlUtils.SdhPosTab.Load(pPostingsObjct.PosTabID);
                posTab.ExternalReservationID = pPostingsObjct.ExternalReservationID;
                posTab.Name                  = pPostingsObjct.Name;

                // Checks the current venue setting, while the send itself uses the URL captured in
                // the constructor.
                if (string.IsNullOrEmpty(SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.RemotePOSHostedURL)) {
                    pErrMessage = "The remote servers Hosted URL is not set.";
                    return false;
                }

                // No positive reservation ID and no account number means a casual sale; postTable
                // checks PostCasualSales again for the same case.
                if (SdlUtils.SdlCache.ActiveVenue.POSRemoteRes.PostCasualSales == false &&
                    pPostingsObjct.ReservationID <= 0 && string.IsNullOrEmpty(pPostingsObjct.AccNumber)) {
                    pErrMessage = "Casual Sale postings not activated";
                    return false;
                }

                isPosted = postTable(posTab, pPostingsObjct.ReservationID, pPostingsObjct.AccNumber, out pErrMessage,
                    pPostingsObjct.SwappedTransactions, pPostingsObjct.ExternalResContID,
                    pPostingsObjct.ExternalResAccID);

                if (isPosted) {
                    var logMessage = "Posted to remote system.";
                    // A reservation takes precedence over an account number here, matching
                    // postTable, where a positive reservation ID selects the GST tag.
                    if (pPostingsObjct.ReservationID > 0) {
                        logMessage += " Reservation Folio # : " + pPostingsObjct.ReservationID;
                        posTab.ExternalReservationID = pPostingsObjct.ReservationID;
                        posTab.ExternalResContactID  = pPostingsObjct.ExternalResContID;
                        posTab.ExternalResAccountID  = pPostingsObjct.ExternalResAccID;
                    }
                    else if (!string.IsNullOrEmpty(pPostingsObjct.AccNumber)) {
                        logMessage                   += " Account Number : " + pPostingsObjct.AccNumber;
                        // A non-numeric account number makes Convert.ToInt32 throw here, after the
                        // batch has been sent and marked posted. The exception is logged and
                        // rethrown, and the table is not closed.
                        posTab.ExternalAccountID = Convert.ToInt32(pPostingsObjct.AccNumber);
                    }

                    // Wait blocks until the close finishes; a faulted close surfaces as an
                    // AggregateException and lands in the catch below.
                    TablesController.CloseTable(posTab, pActiveUserID, string.Empty, pLordaliaAPI,
                        pPostingsObjct.DoInvoice).Wait();
                    ActivityLogsController.AddPosActivity(logMessage, posTab.PosTabID, pActiveUserID);
                    pErrMessage = string.Empty;
                    return true;
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                throw new Exception("Could not PostTable for remote POS", ex);
            }

            // Reached when postTable returns false, with pErrMessage holding the reason postTable
            // gave.
            return isPosted;
        }

        /// <summary>
        /// Builds and sends the batch for one tab. It refuses closed or deleted tabs, records the
        /// external account or reservation on the tab row and loads the tab's transactions. It then
        /// picks the tag and turns each transaction into at most one line. Errors while building
        /// return false with the exception message, and only a confirmed send marks the collected
        /// transaction IDs as posted.
        /// </summary>
        private bool postTable(Infrastructure.Common.Models.SdhPosTabModel pPosTab, int pResID, string pAccNumber,
            out string pErrMessage, Dictionary<int, int> pSwappedTransactions = null, int pRemoteResContID = -1,
            int pRemoteResAccID = -1) {
            pErrMessage = string.Empty;

            if (pPosTab.Closed || pPosTab.IsDeleted) {
                pErrMessage = "Table is already Closed";
                return false;
            }

            var tag = string.Empty;
            var pTranStrings = new List<string>();
            var pTranIDs = new List<int>();
            // The same receipt goes into every line and into the logged send error.
            var receiptStr = getUniqueBatchRecieptNumber(pPosTab.PosTabID, pPosTab.Name);
            try {
                // An account number wins over a reservation here, the opposite of the tag choice
                // below. A request carrying both stores the account on the tab row but posts with
                // the GST tag and the reservation reference.
                if (!string.IsNullOrEmpty(pAccNumber)) {
                    setPosTabExternalAccID(pPosTab.PosTabID, pAccNumber);
                }
                else if (pResID > 0) {
                    setPosTabExternalResID(pPosTab.PosTabID, pResID, pRemoteResContID, pRemoteResAccID);
                }

                var tableTransactions = SdlUtils.SdhTransaction.LoadPosTableTransactions(pPosTab.PosTabID);
                // Sorting by TransactionID fixes the line order in the batch regardless of the
                // order the loader returns.
                tableTransactions = tableTransactions.OrderBy(t => t.TransactionID).ToList();

                if (pResID > 0) {
                    tag = PostTag.GST.ToString();
                }
                else if (!string.IsNullOrEmpty(pAccNumber)) {
                    tag = PostTag.ACC.ToString();
                }
                else {
                    tag = PostTag.CAS.ToString();
                    var posReg = SdlUtils.SdlCache.ActiveVenue.POSRemoteRes;
                    if (!posReg.PostCasualSales) {
                        pErrMessage = "Cannot Post Casual Sales";
                        return false;
                    }

                    // Casual sale amounts must net to zero. A 50.00 line and a -50.00 line sum to
                    // 0 and pass, while a lone 50.00 line is rejected with the receipt in the
                    // message.
                    decimal balance = default;
                    tableTransactions.ForEach(t => balance += t.Amount);
                    if (!SdlUtils.SdlCache.IsZero(balance)) {
                        pErrMessage = receiptStr + " - Casual Sale Balances must be Zero!";
                        return false;
                    }
                }

                if (string.IsNullOrEmpty(tag)) {
                    pErrMessage = "<tag> may not be empty";
                    return false;
                }

                foreach (var T in tableTransactions) {
                    // First throws when the transaction's user is not in the cached users, and so
                    // do the expense, levy and product lookups below. The catch turns that into
                    // false with the exception message, before anything is sent.
                    var loggedOffUser =
                        SdlUtils.SdlCache.Users.First(u => u.UserID == T.UserID);

                    // The first positive ID among payment type, expense type, levy and product
                    // decides the line kind, checked in that order, and its name text follows the
                    // tag, e.g. GSTPAY or CASSALE.
                    if (T.PaymentTypeID > 0) {
                        // Payment lines carry the gross Amount with no tax split. The date is
                        // day-first, with '/' replaced by the current culture's date separator.
                        // The time is 24-hour with no leading zero on the hour, so 2:05:09 PM
                        // becomes 14:05:09 and 9:05:09 AM becomes 9:05:09.
                        var payDetails = new Infrastructure.Common.Models.PosSocketAPIModel.SocketPayTranDetails(){
                            Reference = getReference(tag, pResID, pAccNumber),
                            Receipt = receiptStr,
                            PaymentTypeID = T.PaymentTypeID,
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = T.DateEffective.ToString("H:mm:ss"),
                            TermNo = T.POSTerminalID,
                            Ammount = T.Amount,
                            WaiterName = (loggedOffUser.Firstname + " " + loggedOffUser.Lastname).Trim(),
                            Qty = (int)T.Quantity,
                            ResContactID = pRemoteResContID,
                            ResAccountID = pRemoteResAccID
                        };
                        pTranStrings.Add(
                            Infrastructure.Common.Models.PosSocketAPIModel.SocketPayTranDetails.ToString(tag + "PAY",
                                payDetails));
                    }
                    else if (T.ExpenseTypeID > 0) {
                        // Gratuity expenses go out as TIP lines and other expenses as EXP lines;
                        // both carry the same detail fields.
                        var isTip = (T.ExpenseTypeID == (int)Infrastructure.Common.Enums.ExpenseTypeConsts.Gratuity);
                        var expTypeName = SdlUtils.SdlCache.ExpenseTypes.First(e => e.ExpenseTypeID == T.ExpenseTypeID)
                            .Name;
                        // ExclAmt is Amount minus Tax1, so a 115.00 line with 15.00 tax is sent as
                        // 100.00 excluding and 15.00 VAT.
                        var expDetails = new Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails(){
                            Receipt = receiptStr,
                            Reference = getReference(tag, pResID, pAccNumber),
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = T.DateEffective.ToString("H:mm:ss"),
                            ExclAmt = T.Amount - T.Tax1,
                            VATAmt = T.Tax1,
                            TermNo = T.POSTerminalID,
                            Split = 0,
                            WaiterName = (loggedOffUser.Firstname + " " + loggedOffUser.Lastname).Trim(),
                            Category = expTypeName,
                            Qty = (int)T.Quantity,
                            ResContactID = pRemoteResContID,
                            ResAccountID = pRemoteResAccID
                        };
                        if (isTip) {
                            pTranStrings.Add(
                                Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails.ToString(tag + "TIP",
                                    expDetails));
                        }
                        else {
                            pTranStrings.Add(
                                Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails.ToString(tag + "EXP",
                                    expDetails));
                        }
                    }
                    else if (T.LevyID > 0) {
                        // The levy line's category joins the levy name and the transaction
                        // comments with " | ". It also carries LevySource_TransactionID, the
                        // levy's source transaction.
                        var levyName = SdlUtils.SdlCache.Levies.First(L => L.mLevyID == T.LevyID).mName;
                        var leviesDetails = new Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails(){
                            Receipt = receiptStr,
                            Reference = getReference(tag, pResID, pAccNumber),
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = T.DateEffective.ToString("H:mm:ss"),
                            ExclAmt = T.Amount - T.Tax1,
                            VATAmt = T.Tax1,
                            TermNo = T.POSTerminalID,
                            Split = 0,
                            WaiterName = (loggedOffUser.Firstname + " " + loggedOffUser.Lastname).Trim(),
                            Category = levyName + " | " + T.Comments,
                            Qty = (int)T.Quantity,
                            LevySource_TransactionID = T.LevySource_TransactionID,
                            ResContactID = pRemoteResContID,
                            ResAccountID = pRemoteResAccID
                        };
                        pTranStrings.Add(
                            Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails.ToString(tag + "LVY",
                                leviesDetails));
                    }
                    else if (T.ProductID > 0) {
                        var description = string.Empty;
                        description = SdlUtils.SdlCache.Products.First(pr => pr.ProductID == T.ProductID).Name;
                        // Product lines alone carry the local TransactionID and a swapped
                        // transaction ID, which is non-zero only for GST postings found in the
                        // swap map.
                        var productsDetails = new Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails(){
                            Receipt = receiptStr,
                            Reference = getReference(tag, pResID, pAccNumber),
                            Date = T.DateEffective.ToString("dd/MM/yyyy"),
                            Time = T.DateEffective.ToString("H:mm:ss"),
                            ExclAmt = T.Amount - T.Tax1,
                            VATAmt = T.Tax1,
                            TermNo = T.POSTerminalID,
                            Split = 0,
                            WaiterName = (loggedOffUser.Firstname + " " + loggedOffUser.Lastname).Trim(),
                            Category = description.Trim(),
                            SwoppedTransactionID = getSwoppedTransactionID(tag, T.TransactionID, pSwappedTransactions),
                            Qty = (int)T.Quantity,
                            TransactionID = T.TransactionID,
                            ResContactID = pRemoteResContID,
                            ResAccountID = pRemoteResAccID
                        };
                        pTranStrings.Add(
                            Infrastructure.Common.Models.PosSocketAPIModel.SocketTranDetails.ToString(tag + "SALE",
                                productsDetails));
                    }

                    // Every ID is collected, including a transaction that produced no line, so all
                    // of the tab's transactions are flagged posted after a successful send.
                    pTranIDs.Add(T.TransactionID);
                }
            }
            catch (Exception ex) {
                // Returns before anything is sent, but the external ID written to the tab row
                // above stays in place.
                pErrMessage = ex.Message;
                return false;
            }

            // The whole tab goes out in one request, and it is sent even when the list of lines is
            // empty. Exceptions from sendBatchRequest are not caught here and reach PostTable's
            // handler.
            var isPosted = sendBatchRequest(Infrastructure.Common.Models.PosSocketAPIModel.Batch(pTranStrings), out pErrMessage);
            // sendBatchRequest sets a message only on failure, so only failed sends are logged
            // here.
            if (!string.IsNullOrEmpty(pErrMessage)) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    receiptStr + " - " + pErrMessage
                );
            }

            if (isPosted) {
                // Flags are set only after the host confirms, so a failed send leaves
                // IsPostedToSocket unchanged on every transaction.
                markPosTabTransAsPosted(pTranIDs);
            }

            return isPosted;
        }

        /// <summary>
        /// Wraps the batch text in RemotePostedData and posts it to the host. A reply with Saved
        /// true returns true with an empty message. Otherwise the host's ErrorMessage, or "Server
        /// gave no reason" when that is empty, is prefixed with "Send Failed - ". Exceptions are
        /// logged and rethrown.
        /// </summary>
        private bool sendBatchRequest(string pData, out string pErrMessage) {
            var isSent = false;
            pErrMessage = string.Empty;
            try {
                var T = new Infrastructure.Common.Structs.RemotePostedData(){
                    StringData = pData
                };
                var retVal = new Wrapper.CommunicationWrapper(Infrastructure.Common.Enums.APIs.Sdl, _HOSTEDURL, _HOSTEDVENUEID, _ISSERVER)
                    .Post<Infrastructure.Common.Structs.PostedTableResponse>(
                        "/POSApp/RemoteRes/SaveRemotePOSPostedTable",
                        T);
                if (retVal.Saved) {
                    isSent = true;
                }
                else {
                    isSent = false;
                    pErrMessage = retVal.ErrorMessage;

                    if (string.IsNullOrEmpty(pErrMessage)) pErrMessage = "Server gave no reason";
                    pErrMessage = "Send Failed - " + pErrMessage;
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "",
                    ex
                );
                throw new Exception("Could not SaveRemotePOSPostedTable for remote POS", ex);
            }

            return isSent;
        }

        /// <summary>
        /// Builds an invoice from the uncancelled cash-sale transactions stored under the receipt
        /// that have neither reservation nor account. It needs at least one payment line, at least
        /// one product line and a zero total. Each failed check is logged and returns false, as
        /// does an empty match or a failed save. Quotes in the receipt are doubled for the WHERE
        /// clause, so O'Neil becomes O''Neil.
        /// </summary>
        public static bool GenerateCasualSaleInvoice(string pReceipt) {
            if (string.IsNullOrEmpty(pReceipt)) return false;

            var tInco = getNewIncomeTran();

            var assTransaction = SdlUtils.SdhTransaction.LoadTransactions("WHERE POSReceipt='" + pReceipt.Replace("'", "''") +
                "' AND ReservationID IS NULL AND AccountID IS NULL AND IsCashSale=" +
                DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND Cancel_TransactionID IS NULL");

            if (assTransaction != null && assTransaction.Count > 0) {
                if (!assTransaction.Any(T => T.PaymentTypeID > 0)) {
                    Logging.CustomLogger.CreateLog(
                        SdlUtils.SdlCache.ActiveVenue.VenueID,
                        Infrastructure.Common.Enums.LordaliaLogType.POSCasualSalesException,
                        $"Could not save Casual Sale Invoice: \nNo Payment exists for Receipt " + pReceipt
                    );
                    return false;
                }

                if (!assTransaction.Any(T => T.ProductID > 0)) {
                    Logging.CustomLogger.CreateLog(
                        SdlUtils.SdlCache.ActiveVenue.VenueID,
                        Infrastructure.Common.Enums.LordaliaLogType.POSCasualSalesException,
                        $"Could not save Casual Sale Invoice: \nNo Products exist for Receipt " + pReceipt
                    );
                    return false;
                }

                if (!SdlUtils.SdlCache.IsZero(assTransaction.Sum(T => T.Amount))) {
                    Logging.CustomLogger.CreateLog(
                        SdlUtils.SdlCache.ActiveVenue.VenueID,
                        Infrastructure.Common.Enums.LordaliaLogType.POSCasualSalesException,
                        $"Could not save Casual Sale Invoice: \nBalance is not Zero for Receipt " + pReceipt
                    );
                    return false;
                }

                // The comment records the receipt, and the invoice is saved under the venue's
                // InterfaceUserID.
                var invoice = new Infrastructure.Common.Models.SdhInvoiceModel(SdlUtils.SdlCache.ActiveVenue.VenueID){
                    Comments = "Cash Sale (Interface Receipt - " +  pReceipt + ")",
                    Transactions = assTransaction
                };

                if (invoice.Transactions != null && invoice.Transactions.Count > 0) {
                    var sIS = new Infrastructure.Common.Models.InvoiceSaveResponseStruct();

                    // When the model exposes TransIDs, its transaction list is reloaded from those
                    // IDs before saving.
                    if (invoice.TransIDs != null) invoice.Transactions = SdlUtils.SdhInvoice.GetTransactionList(invoice.TransIDs);
                    sIS.Invoice = invoice;
                    string errMessage;
                    // SaveInvoice returns the model to keep, but sIS.Invoice takes it only when no
                    // error message came back. On an error, the Saved check below reads the model
                    // built before the save.
                    invoice = SdlUtils.SdhInvoice.SaveInvoice(invoice, SdlUtils.SdlCache.ActiveVenue.InterfaceUserID, out errMessage);
                    if (string.IsNullOrEmpty(errMessage)) sIS.Invoice = invoice;
                    sIS.ErrorMessage = errMessage;
                    if (sIS.Invoice.Saved) return true;

                    Logging.CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID,
                        Infrastructure.Common.Enums.LordaliaLogType.POSCasualSalesException,
                        $"Could not save Casual Sale Invoice: \n" + sIS.ErrorMessage);
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a debtor invoice only when the venue has AutoInvPostedDebtorsFromPOS on. Null or
        /// empty receipts are dropped, and only the first remaining one is used, so ["", "R1",
        /// "R2"] invoices R1 alone. It loads that receipt's uncancelled transactions with an
        /// account and no reservation, then saves as GenerateCasualSaleInvoice does.
        /// </summary>
        public static bool GenerateAutoDebtorInvoice(List<string> pReciepts) {
            var receiptString = "";
            if (!SdlUtils.SdlCache.ActiveVenue.AutoInvPostedDebtorsFromPOS) return false;

            pReciepts = pReciepts.Where(s => !string.IsNullOrEmpty(s)).ToList();

            if (pReciepts.Count <= 0) return false;

            receiptString = pReciepts.First();

            var tInco = getNewIncomeTran();

            var assTransaction =
                SdlUtils.SdhTransaction.LoadTransactions("WHERE POSReceipt='" + receiptString.Replace("'", "''") +
                                                         "' AND ReservationID IS NULL AND AccountID IS NOT NULL AND Cancel_TransactionID IS NULL");

            if (assTransaction == null || assTransaction.Count <= 0)
                return false;

            var invoice = new Infrastructure.Common.Models.SdhInvoiceModel(SdlUtils.SdlCache.ActiveVenue.VenueID){
                Comments = "Cash Sale (Interface Receipt - " + receiptString + ")",
                Transactions = assTransaction
            };

            // Transactions are taken in load order, so the invoice account is the first positive
            // AccountID found; any other accounts on the receipt are not used.
            foreach (var t in assTransaction)
                if (t.AccountID > 0) {
                    invoice.AccountID = t.AccountID;
                    break;
                }

            if (invoice.Transactions == null || invoice.Transactions.Count <= 0) return false;

            var sIS = new Infrastructure.Common.Models.InvoiceSaveResponseStruct();
            if (invoice.TransIDs != null)
                invoice.Transactions = SdlUtils.SdhInvoice.GetTransactionList(invoice.TransIDs);

            sIS.Invoice = invoice;

            string errMessage;
            invoice = SdlUtils.SdhInvoice.SaveInvoice(invoice, SdlUtils.SdlCache.ActiveVenue.InterfaceUserID, out errMessage);
            if (string.IsNullOrEmpty(errMessage)) sIS.Invoice = invoice;

            sIS.ErrorMessage = errMessage;

            // As in the casual sale case, Saved is read from the returned model only when no error
            // message came back.
            if (sIS.Invoice.Saved) return true;

            Logging.CustomLogger.CreateLog(
                SdlUtils.SdlCache.ActiveVenue.VenueID,
                Infrastructure.Common.Enums.LordaliaLogType.POSCasualSalesException,
                $"Could not save Invoice: \n" + sIS.ErrorMessage);

            return false;
        }

        #region help methods

        /// <summary>
        /// Returns a clone of a new Unknown-type transaction for the active venue, with its
        /// creation, bank, effective and change dates all set to one reading of the current date.
        /// </summary>
        private static Infrastructure.Common.Models.SdhTransactionModel getNewIncomeTran() {
            var today = Infrastructure.Common.Utilities.Methods.GetCurrentDate();
            var tInco = new Infrastructure.Common.Models.SdhTransactionModel(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.TransactionTypes.Unknown)
                .Clone();
            tInco.CRS_DateCreated = today;
            tInco.BankDate        = today;
            tInco.DateCreated     = today;
            tInco.DateEffective   = today;
            tInco.DateChanged     = today;

            return tInco;
        }

        /// <summary>
        /// Gives the reference written into each line: the reservation ID for GST, the account
        /// number for ACC, and "0" for any other tag. For example, GST with reservation 1234 gives
        /// "1234".
        /// </summary>
        private string getReference(string pTag, int pResID, string pAccNumber) {
            if (pTag == PostTag.GST.ToString()) return pResID.ToString();

            if (pTag == PostTag.ACC.ToString()) return pAccNumber;

            return "0";
        }

        /// <summary>
        /// Sets IsPostedToSocket to true for the given IDs in one UPDATE. Non-positive IDs are
        /// dropped, so [12, 0, 15] gives "IN(12,15)". A null list, an empty list or one emptied by
        /// filtering does nothing. Zero affected rows or an exception are only logged, so postTable
        /// still reports success.
        /// </summary>
        private void markPosTabTransAsPosted(List<int> postedTranIDs) {
            var commaSplitString = string.Empty;
            try {
                if (postedTranIDs != null && postedTranIDs.Count > 0) {
                    commaSplitString = String.Join(",",
                        postedTranIDs.Where(n => n > 0).Select(n => n.ToString()).ToArray());
                }

                if (string.IsNullOrEmpty(commaSplitString)) return;

                var strSql = "UPDATE SdTransactions SET IsPostedToSocket=" +
                             DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                             " WHERE TransactionID IN(" + commaSplitString + ")";

                using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(
                    SdlUtils.SdlCache.mStrDBConnectionString)) {
                    db.CreateCommand(strSql);
                    var rowsAffected = db.ExecuteNonQuery();
                    if (rowsAffected <= 0)
                        Logging.CustomLogger.CreateLog(
                            SdlUtils.SdlCache.ActiveVenue.VenueID,
                            Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                            "Transactions not marked as Posted (" + commaSplitString + ")"
                        );
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    "Transactions not marked as Posted (" + commaSplitString + ")",
                    ex
                );
            }
        }

        /// <summary>
        /// Only GST postings send a swapped ID. A positive transaction ID found as a key in the map
        /// returns the mapped value, and anything else returns 0; with {101: 205}, transaction 101
        /// gives 205 and 102 gives 0.
        /// </summary>
        private int getSwoppedTransactionID(string pTag, int pPosTranID, Dictionary<int, int> pSwappedTransactions) {
            if (pTag == PostTag.GST.ToString()
                && pPosTranID > 0) {
                var retVal = 0;
                if (pSwappedTransactions != null
                    && pSwappedTransactions.TryGetValue(pPosTranID, out retVal)) {
                    return retVal;
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes the reservation ID and the remote contact and account IDs to the tab row.
        /// Non-positive contact or account IDs are handed to SQLSetIdStr as -1. A non-positive
        /// reservation ID writes nothing, and zero affected rows or an exception are only logged.
        /// </summary>
        private void setPosTabExternalResID(int posTabID, int pResID, int pRemoteResContID = -1,
            int pRemoteResAccID = -1) {
            try {
                if (pResID <= 0) return;

                var strSql = "UPDATE SdPosTabs SET " +
                             " ExternalReservationID = " + pResID +
                             " ,ExternalResContactID = " +
                             SBase.Utils.SQLSetIdStr(pRemoteResContID > 0 ? pRemoteResContID : -1) +
                             " ,ExternalResAccountID = " +
                             SBase.Utils.SQLSetIdStr(pRemoteResAccID > 0 ? pRemoteResAccID : -1) +
                             " WHERE PosTabID =" + posTabID;

                using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(
                    SdlUtils.SdlCache.mStrDBConnectionString)) {
                    db.CreateCommand(strSql);
                    var rowsAffected = db.ExecuteNonQuery();
                    if (rowsAffected <= 0)
                        Logging.CustomLogger.CreateLog(
                            SdlUtils.SdlCache.ActiveVenue.VenueID,
                            Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                            $"ExternalReservationID not set for Account ({posTabID})"
                        );
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    $"ExternalReservationID not set for Account ({posTabID})",
                    ex
                );
            }
        }

        /// <summary>
        /// Writes the account number to the tab row only when it parses as an integer: "1005"
        /// stores 1005, while "A1005" returns without writing or logging. Zero affected rows and
        /// exceptions are only logged.
        /// </summary>
        private void setPosTabExternalAccID(int posTabID, string pAccNumber) {
            try {
                if (string.IsNullOrEmpty(pAccNumber)) return;
                int accountID;
                if (!int.TryParse(pAccNumber, out accountID)) return;
                var strSql = "UPDATE SdPosTabs SET" +
                             " ExternalAccountID =" + accountID +
                             " WHERE PosTabID =" + posTabID;

                using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(
                    SdlUtils.SdlCache.mStrDBConnectionString)) {
                    db.CreateCommand(strSql);
                    var rowsAffected = db.ExecuteNonQuery();
                    if (rowsAffected <= 0)
                        Logging.CustomLogger.CreateLog(
                            SdlUtils.SdlCache.ActiveVenue.VenueID,
                            Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                            $"ExternalAccountID not set for Account ({posTabID})"
                        );
                }
            }
            catch (Exception ex) {
                Logging.CustomLogger.CreateLog(
                    SdlUtils.SdlCache.ActiveVenue.VenueID,
                    Infrastructure.Common.Enums.LordaliaLogType.POSSynchronisationException,
                    $"ExternalAccountID not set for Account ({posTabID})",
                    ex
                );
            }
        }

        #endregion
    }
}
