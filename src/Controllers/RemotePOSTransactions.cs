/*
 * Parses a batch string posted by a remote POS and turns each tagged section into a venue
 * transaction. SaveRemotePOSPostedTable first resets the shared static state and checks that every
 * payment type in the batch exists. It then peels the leading <TAG>…<TAGEOF> chunk off the text,
 * one chunk per pass, and hands it to a save wrapper. Each wrapper picks a field parser (sale,
 * expense, payment or levy) and calls saveTran with the posting target (CAS, GST or ACC) and flags
 * for the kind of chunk. saveTran resolves the product type, employee, tax, reservation or account
 * and type id, persists through SdhTransaction.saveInterface and may swop a pre-charged
 * reservation transaction. Static fields hold the current reservation and transaction, a receipt
 * check made once per batch, and caches of reservations, employees and remote-to-local transaction
 * ids that outlive each call.
 */
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using StandalonePOS.Controllers.Remote_Reservation_Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Exposes only static members, so all state below is shared by every caller of
    /// SaveRemotePOSPostedTable for the lifetime of the process.
    /// </summary>
    public class RemotePOSTransactions
    {
        /// <summary>
        /// Captured once when the class is first used. Later changes to SdlCache.ActiveVenue are
        /// not seen here, although other lines read SdlCache.ActiveVenue directly.
        /// </summary>
        private static SdlVenueInfoModel mActiveVenue = SdlCache.ActiveVenue;
        /// <summary>
        /// Together with mReceiptExist, this field makes the duplicate-receipt lookup run at most
        /// once per batch. Both are reset at the start of SaveRemotePOSPostedTable, and
        /// receiptExist sets them on the first chunk that carries a receipt number.
        /// </summary>
        private static bool mReceiptChecked = false;
        private static bool mReceiptExist = false;
        /// <summary>
        /// Holds the reservation that getReservation found most recently. saveTran reads it
        /// straight after calling getReservation, so the two calls must stay in that order.
        /// </summary>
        private static SdhReservationModel mRes = null;
        /// <summary>
        /// Holds the transaction being built by saveTran. It is replaced with a fresh clone from a
        /// template before each save, so no field leaks from one chunk into the next.
        /// </summary>
        private static SdhTransactionModel mTran = null;
        private static POSInteraceInfoModel mPosInfo = null;
        private static RemotePOSTerminals mPosTerminals = new RemotePOSTerminals();
        /// <summary>
        /// Caches the default POS sales product type id once it has been fetched. The value -1
        /// means it has not been loaded yet.
        /// </summary>
        private static int mPOSProductTypeID = -1;
        /// <summary>
        /// Caches reservations by folio number across batches. Nothing in this class clears the
        /// dictionary, so a reservation loaded once is reused until the process ends.
        /// </summary>
        private static Dictionary<int, SdhReservationModel> mReserDictionary = new Dictionary<int, SdhReservationModel>();
        /// <summary>
        /// Maps a waiter name to an employee id across batches. A name that resolves to no employee
        /// is cached too, with whatever id the lookup returned.
        /// </summary>
        private static Dictionary<string, int> mEmployeesDictionary = new Dictionary<string, int>();
        /// <summary>
        /// Template transactions that getNewIncomeTran and getNewExpenseTran clone. Because they
        /// are built during static initialisation, SdlCache.ActiveVenue must already be set before
        /// the class is first touched, or initialisation fails.
        /// </summary>
        private static SdhTransactionModel mNewIncomeTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.TRANSTYPE_Income);
        private static SdhTransactionModel mNewExpenseTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.TRANSTYPE_Expense);

        //key = remote db transaction id, value = local socket saved transactionid
        private static Dictionary<int, int> mSavedProdTranIDMappings = new Dictionary<int, int>();

        /// <summary>
        /// Returns Saved=true only when every chunk in the batch saved. Chunks that saved before a
        /// failing chunk are not undone here, and the error message kept is the one from the last
        /// failure. Malformed text that throws, such as a missing EOF tag or a number that cannot
        /// be parsed, is logged and rethrown as a wrapped exception instead of being returned as
        /// Saved=false.
        /// </summary>
        public static PostedTableResponse SaveRemotePOSPostedTable(RemotePostedData data)
        {

            PostedTableResponse lHandleRes = new PostedTableResponse();

            string lData = data.StringData;
            // Resets the shared reservation, transaction, POS info and terminal list for this
            // call. getPosName and getPosRevenueGroupID read the terminals loaded here.
            mRes = new SdhReservationModel(SdlCache.ActiveVenue.VenueID);
            mTran = getNewIncomeTran();
            mPosInfo = new POSInteraceInfoModel();
            mPosTerminals = new RemotePOSTerminals();
            mPosInfo = POSInterfaceInfo.LoadAll();
            mPosTerminals.LoadAll();
            // Clearing both flags lets receiptExist query the database again for this batch's
            // receipt.
            mReceiptChecked = false;
            mReceiptExist = false;



            try
            {


                // Only text whose trimmed, upper-cased form begins with <BATCH> is processed.
                // Anything else returns "Command not found" without saving.
                if (lData.ToUpper().Trim().StartsWith("<BATCH>"))
                {
                    // Keeps the receipt of the last CASPAY chunk that saved. Each later CASPAY
                    // chunk overwrites it, so at most one casual-sale receipt is passed on to
                    // invoicing.
                    string pCasualSaleReceipt = "";
                    // Collects the receipts of account-posted chunks (ACC tips, sales, expenses,
                    // levies and payments) that saved. The list is handed to auto-debtor invoicing
                    // once the whole batch has succeeded.
                    List<string> pDebtorReceipts = new List<string>();
                    // Removes the batch markers wherever they occur, so the loop below sees only
                    // section chunks.
                    lData = lData.Replace("<BATCH>", "");
                    if (lData.IndexOf("<BATCHEOF>") > -1)
                    {
                        lData = lData.Replace("<BATCHEOF>", "");
                    }
                    int lCount = 0;
                    string lErrorText = "";
                    string lChunkText;
                    bool lResult = true;

                    // Checks payment types before anything is saved. If any CASPAY, GSTPAY or
                    // ACCPAY chunk names an unknown payment type, the data is emptied so the loop
                    // never runs, and the batch fails with nothing written.
                    if ((lData.ToUpper().Trim().Contains("<CASPAY>")) | (lData.ToUpper().Trim().Contains("<GSTPAY>")) | (lData.ToUpper().Trim().Contains("<ACCPAY>")))
                    {
                        if (!paymentExist(lData))
                        {
                            //payment type does not exist - do not save

                            lData = "";
                            lResult = false;
                            lErrorText = "Payment type not found";
                        }
                    }


                    // Each pass removes at least the leading chunk from lData, and an unknown tag
                    // clears lData, so the loop always ends. Tags are matched against the
                    // upper-cased text, while the chunk is cut out of the original text with
                    // case-sensitive IndexOf.
                    while (lData.Trim().Length > 0)
                    {
                        if (lData.ToUpper().Trim().StartsWith("<GSTTIP>"))
                        {
                            // Cuts the chunk from the opening tag up to the EOF tag and adds the
                            // EOF tag back. For example, "<GSTTIP>a;b<GSTTIPEOF>rest" gives the
                            // chunk "<GSTTIP>a;b<GSTTIPEOF>". A missing EOF tag makes IndexOf
                            // return -1 and Substring throw, which ends in the outer catch.
                            lChunkText = lData.Substring(lData.IndexOf("<GSTTIP>"), lData.IndexOf("<GSTTIPEOF>") - lData.IndexOf("<GSTTIP>")) + "<GSTTIPEOF>";
                            // Counts how many identical copies of this exact chunk exist anywhere
                            // in the remaining text. Replace then removes all of them at once, and
                            // the save loop below runs once per copy, so repeated identical lines
                            // are each saved.
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            // Strips both tags so the save method receives only the comma- or
                            // semicolon-separated fields.
                            lChunkText = lChunkText.Replace("<GSTTIP>", "");
                            lChunkText = lChunkText.Replace("<GSTTIPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    // A failing copy only clears lResult. The loop continues, and
                                    // later copies and chunks are still attempted.
                                    if (!saveGSTTipTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                // This branch is reached only when no copy of the chunk was
                                // counted in lData.
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<ACCTIP>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<ACCTIP>"), lData.IndexOf("<ACCTIPEOF>") - lData.IndexOf("<ACCTIP>")) + "<ACCTIPEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<ACCTIP>", "");
                            lChunkText = lChunkText.Replace("<ACCTIPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveACCTipTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // The chunk is parsed a second time only to read its
                                        // receipt for debtor invoicing, and only when the save
                                        // succeeded.
                                        pDebtorReceipts.Add(getNewTranDetails(lChunkText).Receipt);
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<CASPAY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<CASPAY>"), lData.IndexOf("<CASPAYEOF>") - lData.IndexOf("<CASPAY>")) + "<CASPAYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<CASPAY>", "");
                            lChunkText = lChunkText.Replace("<CASPAYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveCASPayTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // Payment chunks use the payment field layout, so the
                                        // receipt is read with getPayDetails rather than
                                        // getNewTranDetails.
                                        pCasualSaleReceipt = getPayDetails(lChunkText).Receipt;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<GSTPAY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<GSTPAY>"), lData.IndexOf("<GSTPAYEOF>") - lData.IndexOf("<GSTPAY>")) + "<GSTPAYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<GSTPAY>", "");
                            lChunkText = lChunkText.Replace("<GSTPAYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveGSTPayTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<ACCPAY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<ACCPAY>"), lData.IndexOf("<ACCPAYEOF>") - lData.IndexOf("<ACCPAY>")) + "<ACCPAYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<ACCPAY>", "");
                            lChunkText = lChunkText.Replace("<ACCPAYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveACCPayTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // ACC payment receipts are queued for debtor invoicing
                                        // alongside ACC sales, tips, expenses and levies.
                                        pDebtorReceipts.Add(getPayDetails(lChunkText).Receipt);
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<CASTIP>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<CASTIP>"), lData.IndexOf("<CASTIPEOF>") - lData.IndexOf("<CASTIP>")) + "<CASTIPEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<CASTIP>", "");
                            lChunkText = lChunkText.Replace("<CASTIPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveCASTipTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<CASSALE>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<CASSALE>"), lData.IndexOf("<CASSALEEOF>") - lData.IndexOf("<CASSALE>")) + "<CASSALEEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<CASSALE>", "");
                            lChunkText = lChunkText.Replace("<CASSALEEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveCASTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<GSTSALE>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<GSTSALE>"), lData.IndexOf("<GSTSALEEOF>") - lData.IndexOf("<GSTSALE>")) + "<GSTSALEEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<GSTSALE>", "");
                            lChunkText = lChunkText.Replace("<GSTSALEEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveGSTTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<ACCSALE>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<ACCSALE>"), lData.IndexOf("<ACCSALEEOF>") - lData.IndexOf("<ACCSALE>")) + "<ACCSALEEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<ACCSALE>", "");
                            lChunkText = lChunkText.Replace("<ACCSALEEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveACCTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // Like ACC tips, a successful ACC sale adds one receipt
                                        // per saved copy, so duplicate copies add the same receipt
                                        // more than once.
                                        pDebtorReceipts.Add(getNewTranDetails(lChunkText).Receipt);
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<CASEXP>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<CASEXP>"), lData.IndexOf("<CASEXPEOF>") - lData.IndexOf("<CASEXP>")) + "<CASEXPEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<CASEXP>", "");
                            lChunkText = lChunkText.Replace("<CASEXPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveCASExpTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<GSTEXP>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<GSTEXP>"), lData.IndexOf("<GSTEXPEOF>") - lData.IndexOf("<GSTEXP>")) + "<GSTEXPEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<GSTEXP>", "");
                            lChunkText = lChunkText.Replace("<GSTEXPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveGSTExpTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<ACCEXP>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<ACCEXP>"), lData.IndexOf("<ACCEXPEOF>") - lData.IndexOf("<ACCEXP>")) + "<ACCEXPEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<ACCEXP>", "");
                            lChunkText = lChunkText.Replace("<ACCEXPEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveACCExpTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // Expense chunks are read with the expense parser so the
                                        // receipt comes from the same field layout that the save
                                        // used.
                                        pDebtorReceipts.Add(getNewExpTranDetails(lChunkText).Receipt);
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<GSTLVY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<GSTLVY>"), lData.IndexOf("<GSTLVYEOF>") - lData.IndexOf("<GSTLVY>")) + "<GSTLVYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<GSTLVY>", "");
                            lChunkText = lChunkText.Replace("<GSTLVYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveGSTLevyTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<ACCLVY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<ACCLVY>"), lData.IndexOf("<ACCLVYEOF>") - lData.IndexOf("<ACCLVY>")) + "<ACCLVYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<ACCLVY>", "");
                            lChunkText = lChunkText.Replace("<ACCLVYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveACCLevyTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                    else
                                    {
                                        // Levy chunks use their own field layout, so
                                        // getLevyDetails supplies the receipt here.
                                        pDebtorReceipts.Add(getLevyDetails(lChunkText).Receipt);
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else if (lData.ToUpper().Trim().StartsWith("<CASLVY>"))
                        {
                            lChunkText = lData.Substring(lData.IndexOf("<CASLVY>"), lData.IndexOf("<CASLVYEOF>") - lData.IndexOf("<CASLVY>")) + "<CASLVYEOF>";
                            lCount = Regex.Matches(lData, Regex.Escape(lChunkText)).Count;
                            lData = lData.Replace(lChunkText, "");
                            lChunkText = lChunkText.Replace("<CASLVY>", "");
                            lChunkText = lChunkText.Replace("<CASLVYEOF>", "");

                            if (lCount > 0)
                            {
                                for (int i = 0; i < lCount; i++)
                                {
                                    if (!saveCASLevyTran(lChunkText, ref lErrorText))
                                    {
                                        lResult = false;
                                    }
                                }

                            }
                            else
                            {
                                lResult = false;
                                lErrorText = "Could not save Transaction";
                            }
                        }
                        else
                        {
                            //section tag not handled - do not save the rest
                            lData = "";
                            // An unrecognised leading tag stops the batch. The chunks processed so
                            // far stay saved, and the remaining text is discarded unread.
                            lResult = false;
                            lErrorText = "Command not found";
                        }

                    }

                    // Invoicing runs only when every chunk saved. A partly saved batch triggers no
                    // invoices.
                    if (lResult)
                    {
                        lHandleRes.Saved = true;

                        // Invoicing runs on a thread-pool task after the response is built, so its
                        // duration and any exception it throws do not reach this method's caller.
                        Task.Run(() =>
                        {
                            LordaliaRemoteReservationsController.GenerateCasualSaleInvoice(pCasualSaleReceipt);
                            LordaliaRemoteReservationsController.GenerateAutoDebtorInvoice(pDebtorReceipts);
                        });

                        
                    }
                    else
                    {
                        // lErrorText carries the message from the last failure, or "Payment type
                        // not found" when the pre-check rejected the batch.
                        lHandleRes.Saved = false;
                        lHandleRes.ErrorMessage = lErrorText;
                    }

                }
                else
                {
                    //command not found
                    lHandleRes.Saved = false;
                    lHandleRes.ErrorMessage = "Command not found";
                }

            }
            catch (Exception ex)
            {

                // Logs against the active venue before rethrowing, so the caller sees a wrapped
                // exception while the original cause stays in the venue error log.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_UPLOADS, "", ex);
                throw new Exception("Could not SaveRemotePOSPostedTable for remote POS", ex);

            }


            return lHandleRes;
        }

        /// <summary>
        /// Returns true only when every CASPAY, GSTPAY and ACCPAY chunk carries a payment type id
        /// present in SdlCache.PaymentTypes. Empty or null data, a missing cache, an unknown id or
        /// any parse exception gives false. pData is a local copy of the string, so removing chunks
        /// here leaves the caller's text untouched.
        /// </summary>
        private static bool paymentExist(string pData)
        {
            if (pData == null) { return false; }
            if (pData.Length <= 0) { return false; }
            if (SdlCache.PaymentTypes == null) { return false; }


            try
            {

                string lChunkText;
                NewTranStruct lTranDetails;

                // Each pass removes every identical copy of the chunk it checks, so the loop moves
                // forward through distinct CASPAY chunks until none remain.
                while (pData.ToUpper().Trim().Contains("<CASPAY>"))
                {
                    lChunkText = pData.Substring(pData.IndexOf("<CASPAY>"), pData.IndexOf("<CASPAYEOF>") - pData.IndexOf("<CASPAY>")) + "<CASPAYEOF>";
                    pData = pData.Replace(lChunkText, "");
                    lChunkText = lChunkText.Replace("<CASPAY>", "");
                    lChunkText = lChunkText.Replace("<CASPAYEOF>", "");

                    lTranDetails = getPayDetails(lChunkText);

                    bool lPaymentTypeFound = false;
                    // In payment chunks the Product field holds the numeric payment type id. Text
                    // that is not a number throws, and the catch below turns that into false.
                    int lPaymentTypeID = Convert.ToInt32(lTranDetails.Product);

                    foreach (SdlPaymentTypeModel lPaymentType in SdlCache.PaymentTypes)
                    {
                        if (lPaymentType.PaymentTypeID == lPaymentTypeID)
                        {
                            lPaymentTypeFound = true;
                            break;
                        }
                    }
                    // One unknown payment type is enough to reject the whole batch, so the method
                    // returns at once.
                    if (!lPaymentTypeFound)
                    {
                        return false;
                    }
                }

                while (pData.ToUpper().Trim().Contains("<GSTPAY>"))
                {
                    lChunkText = pData.Substring(pData.IndexOf("<GSTPAY>"), pData.IndexOf("<GSTPAYEOF>") - pData.IndexOf("<GSTPAY>")) + "<GSTPAYEOF>";
                    pData = pData.Replace(lChunkText, "");
                    lChunkText = lChunkText.Replace("<GSTPAY>", "");
                    lChunkText = lChunkText.Replace("<GSTPAYEOF>", "");

                    lTranDetails = getPayDetails(lChunkText);

                    bool lPaymentTypeFound = false;
                    int lPaymentTypeID = Convert.ToInt32(lTranDetails.Product);

                    foreach (SdlPaymentTypeModel lPaymentType in SdlCache.PaymentTypes)
                    {
                        if (lPaymentType.PaymentTypeID == lPaymentTypeID)
                        {
                            lPaymentTypeFound = true;
                            break;
                        }
                    }
                    if (!lPaymentTypeFound)
                    {
                        return false;
                    }



                }

                while (pData.ToUpper().Trim().Contains("<ACCPAY>"))
                {
                    lChunkText = pData.Substring(pData.IndexOf("<ACCPAY>"), pData.IndexOf("<ACCPAYEOF>") - pData.IndexOf("<ACCPAY>")) + "<ACCPAYEOF>";
                    pData = pData.Replace(lChunkText, "");
                    lChunkText = lChunkText.Replace("<ACCPAY>", "");
                    lChunkText = lChunkText.Replace("<ACCPAYEOF>", "");

                    lTranDetails = getPayDetails(lChunkText);

                    bool lPaymentTypeFound = false;
                    int lPaymentTypeID = Convert.ToInt32(lTranDetails.Product);

                    foreach (SdlPaymentTypeModel lPaymentType in SdlCache.PaymentTypes)
                    {
                        if (lPaymentType.PaymentTypeID == lPaymentTypeID)
                        {
                            lPaymentTypeFound = true;
                            break;
                        }
                    }
                    if (!lPaymentTypeFound)
                    {
                        return false;
                    }
                }



            }
            catch (Exception ex)
            {



                // Any failure while scanning, such as a missing EOF tag or bad numeric field, is
                // logged and treated as "payment type not found".
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_GENERAL, "", ex);
                return false;

            }



            return true;

        }


        /// <summary>
        /// Expense wrappers post through the expense template with the isExpense flag set, so
        /// saveTran resolves or creates an expense type from the Product field instead of a
        /// product.
        /// </summary>
        private static bool saveGSTExpTran(string tranText, ref string errorText)
        {

            return saveTran(getNewExpTranDetails(tranText), "GST", false, false, ref errorText, true);
        }

        private static bool saveACCExpTran(string tranText, ref string errorText)
        {

            return saveTran(getNewExpTranDetails(tranText), "ACC", false, false, ref errorText, true);
        }

        private static bool saveCASExpTran(string tranText, ref string errorText)
        {

            return saveTran(getNewExpTranDetails(tranText), "CAS", false, false, ref errorText, true);
        }

        /// <summary>
        /// Tip wrappers set pIsTip. saveTran then uses the expense template, skips tax, books the
        /// gratuity expense type and records the employee as the tip user.
        /// </summary>
        private static bool saveGSTTipTran(string tranText, ref string errorText)
        {
            return saveTran(getNewTranDetails(tranText), "GST", true, false, ref errorText, false);
        }

        private static bool saveACCTipTran(string tranText, ref string errorText)
        {

            return saveTran(getNewTranDetails(tranText), "ACC", true, false, ref errorText, false);
        }

        /// <summary>
        /// Sale wrappers set no flags. saveTran then looks up the product type by name, calculates
        /// tax from the first active tax of that type and posts against a product id.
        /// </summary>
        private static bool saveGSTTran(string tranText, ref string errorText)
        {
            return saveTran(getNewTranDetails(tranText), "GST", false, false, ref errorText, false);
        }

        private static bool saveACCTran(string tranText, ref string errorText)
        {
            return saveTran(getNewTranDetails(tranText), "ACC", false, false, ref errorText, false);
        }

        private static bool saveCASTran(string tranText, ref string errorText)
        {
            return saveTran(getNewTranDetails(tranText), "CAS", false, false, ref errorText, false);
        }

        private static bool saveCASTipTran(string tranText, ref string errorText)
        {

            return saveTran(getNewTranDetails(tranText), "CAS", true, false, ref errorText, false);
        }

        /// <summary>
        /// Payment wrappers use the payment field layout and set pIsPayment. saveTran negates a
        /// positive amount and skips tax.
        /// </summary>
        private static bool saveCASPayTran(string tranText, ref string errorText)
        {

            return saveTran(getPayDetails(tranText), "CAS", false, true, ref errorText, false);
        }

        private static bool saveGSTPayTran(string tranText, ref string errorText)
        {
            return saveTran(getPayDetails(tranText), "GST", false, true, ref errorText, false);
        }

        private static bool saveACCPayTran(string tranText, ref string errorText)
        {

            return saveTran(getPayDetails(tranText), "ACC", false, true, ref errorText, false);
        }

        /// <summary>
        /// Levy wrappers pass pIsLevy. saveTran splits "levy name|product" out of Product, takes
        /// VAT as supplied and may link the levy to a product sale saved earlier.
        /// </summary>
        private static bool saveCASLevyTran(string tranText, ref string errorText)
        {
            return saveTran(getLevyDetails(tranText), "CAS", false, false, ref errorText, false, true);
        }

        private static bool saveACCLevyTran(string tranText, ref string errorText)
        {

            return saveTran(getLevyDetails(tranText), "ACC", false, false, ref errorText, false, true);
        }

        private static bool saveGSTLevyTran(string tranText, ref string errorText)
        {
            return saveTran(getLevyDetails(tranText), "GST", false, false, ref errorText, false, true);
        }

        /// <summary>
        /// Builds one transaction from the parsed fields and saves it through
        /// SdhTransaction.saveInterface. pRef picks the target: CAS is a cash sale with no
        /// reservation, GST posts to the reservation whose folio is in GstRef, and ACC posts to the
        /// account id in AccRef. It returns true when the row saves, or when a tip or payment has a
        /// zero amount. Otherwise it returns false, with errorText set in most branches. The ACC
        /// branch returns false without changing errorText.
        /// </summary>
        private static bool saveTran(NewTranStruct tranStruct, string pRef, bool pIsTip, bool pIsPayment, ref string errorText, bool pIsExpense, bool pIsLevy = false)
        {

            int lResID = -1;
            int lPackageID = -1;
            // getPosName falls back to "POS Sale" when the terminal number is not in the terminal
            // list loaded for this batch.
            string lPosName = getPosName(tranStruct.TermNo);
            bool lisCasSale = false;
            int lEmpID;
            int lProdTypeID = -1;

            // Only the first receipt seen in the batch is checked. Once that receipt exists in the
            // venue, every later chunk in the same batch is refused here as well.
            receiptExist(tranStruct.Receipt);
            if (mReceiptExist)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_INFO_SALES, "Receipt already exist (" + tranStruct.Receipt + ")");
                return false;
            }

            // Only plain sales look up a product type from the product name. Tips, expenses,
            // payments and levies, and sales whose name matches no product, fall through to the
            // default POS product type.
            if (!pIsTip && !pIsExpense && !pIsPayment && !pIsLevy)
            {
                lProdTypeID = getProductTypeForProduct(tranStruct.Product);
            }

            if (lProdTypeID <= 0)
            {
                //get default pos type id (-20)
                lProdTypeID = getPOSProductType();
            }

            // Tips are booked as expenses, using the expense template, just like POS expenses.
            // Every other kind starts from the income template.
            if (pIsTip | pIsExpense)
            {
                mTran = getNewExpenseTran();
            }
            else
            {
                mTran = getNewIncomeTran();
            }

            //employee id
            lEmpID = getEmployeeID(tranStruct.WaiterName);
            // An empty or unmatched waiter name falls back to the venue's interface user. A
            // positive lEmpID is required further down before anything is saved.
            if (lEmpID <= 0)
            {
                lEmpID = mActiveVenue.InterfaceUserID;
            }

            mTran.UserID = lEmpID;
            mTran.DateEffective = Methods.GetCurrentDate();
            // A missing or non-positive quantity is stored as 1. The value is cast to short, so
            // the field holds quantities only up to 32767.
            mTran.Quantity = (short)(tranStruct.Qty <= 0 ? 1 : tranStruct.Qty);
            // The stored amount is gross. For example, ExclVAT 100 and VAT 15 give Amount 115, and
            // the tax lines below work from that gross figure.
            mTran.Amount = tranStruct.ExclVAT + tranStruct.VAT;
            mTran.ConfResID = -1;
            mTran.Tax1 = 0;
            mTran.Tax1ID = -1;
            mTran.Tax1Perc = 0;
            mTran.POSRevenueID = getPosRevenueGroupID(tranStruct.TermNo);
            mTran.POSTerminalID = tranStruct.TermNo;
            mTran.TerminalID = DefaultTerminalNo.REM.ToString();
            mTran.POSReceipt = tranStruct.Receipt;

            //tips dont have vat
            if ((pIsTip | pIsPayment))
            {
                // A zero-amount tip or payment counts as success but writes nothing, so it neither
                // fails the batch nor adds a row.
                if (mTran.Amount == 0)
                {
                    return true;
                }
            }
            else
            {
                List<TaxInfo> taxList;


                if (pIsLevy)
                {

                    // A levy carries tax only when the POS sent a positive VAT. The tax amount is
                    // then taken as sent rather than recalculated.
                    if (tranStruct.VAT > 0)
                    {
                        taxList = SdhTaxes.GetTaxInfos(lProdTypeID, -1, false);

                        //returns VAT tax type
                        if (taxList != null && taxList.Count > 0)
                        {
                            if (taxList[0].mIsActive)
                            {
                                mTran.Tax1ID = taxList[0].mTaxID;
                                mTran.Tax1 = tranStruct.VAT;
                                // The percentage is derived back from the amounts. For example,
                                // Tax1 15 on Amount 115 gives 15 / (115 - 15) × 100 = 15.0.
                                mTran.Tax1Perc = calcTaxPercentage(mTran.Tax1, mTran.Amount);
                            }
                        }
                    }
                }
                else
                {
                    // For sales, only the first tax info for the product type is used, and only
                    // when it is active. Its tax is calculated by SdhTaxes.CalculateTax on the
                    // gross amount.
                    taxList = SdhTaxes.GetTaxInfos(lProdTypeID, -1, false);

                    //returns VAT tax type
                    if (taxList != null)
                    {
                        for (int t = 0; t < taxList.Count; t++)
                        {
                            if (taxList[t].mIsActive && t == 0)
                            {
                                if (taxList[t].mIsActive)
                                {
                                    mTran.Tax1ID = taxList[t].mTaxID;
                                    mTran.Tax1 = SdhTaxes.CalculateTax(mTran.Amount, taxList[t].mTaxID);
                                    mTran.Tax1Perc = taxList[t].mPercentage;
                                }
                            }
                        }
                    }


                }

            }

            // CAS posts a cash sale with no reservation or package, so lResID and lPackageID stay
            // -1.
            if (pRef == "CAS")
            {
                lResID = -1;
                lPackageID = -1;
                lisCasSale = true;
            }
            else if (pRef == "GST")
            {
                // GstRef comes from field 0 of the chunk. A non-numeric value throws here and ends
                // up in the outer catch of SaveRemotePOSPostedTable.
                int lFolio = Convert.ToInt32(tranStruct.GstRef);

                if (lFolio <= 0)
                {
                    errorText = "Could not find Reservation for Folio " + lFolio;
                    return false;
                }
                if (!getReservation(lFolio))
                {
                    errorText = "Could not find Reservation for Folio " + lFolio;
                    return false;
                }

                // For conference reservations, the reservation's AgentID is passed as the resource
                // id instead of a contact or account.
                if (mRes.IsConference)
                {
                    lResID = mRes.AgentID;
                }
                else
                {
                    lResID = -1;
                    // A positive ResContactID sets the transaction's contact. Otherwise a positive
                    // ResAccountID sets both the account and lResID. When neither is positive,
                    // lResID stays -1.
                    if (!(tranStruct.ResContactID <= 0 && tranStruct.ResAccountID <= 0))
                    {
                        if (tranStruct.ResContactID > 0)
                        {
                            mTran.ContactID = tranStruct.ResContactID;
                        }
                        else
                        {
                            lResID = mTran.AccountID = tranStruct.ResAccountID;
                        }
                    }
                }

                lPackageID = mRes.ReservationID;
                mTran.ConfResID = mRes.ConfResID;
                // A split bill on a reservation that belongs to a group posts to the group folio
                // instead of the reservation itself.
                if ((mRes.GroupReservationFolio > 0) & (tranStruct.Split != 0))
                {
                    lPackageID = mRes.GroupReservationFolio;
                }
            }

            else if (pRef == "ACC")
            {
                //Get accref id
                if (!int.TryParse(tranStruct.AccRef, out lResID) || lResID <= 0)
                {

                    // An ACC chunk needs a positive numeric account reference in field 0 before
                    // anything is posted to the account.
                    return false;
                }

                lPackageID = -1;
            }

            int lProdID = -1;
            int lExpenseTypeID = -1;
            int lPaymentTypeID = -1;
            int lLevyTypeID = -1;

            if (pIsTip)
            {
                //split bill tips expense type
                lExpenseTypeID = (int)ExpenseTypeConsts.Gratuity;
            }
            else if (pIsExpense)
            {
                try
                {
                    // Looks up the expense type by name and creates it when missing. Any exception
                    // is logged and treated as not found.
                    lExpenseTypeID = getPOSExpenseTypeID(tranStruct.Product);
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_GENERAL, "", ex);
                    lExpenseTypeID = -1;
                }

                if (lExpenseTypeID <= 0)
                {
                    errorText = "Could not find Expense Type";
                    return false;
                }
            }
            else if (pIsPayment)
            {
                try
                {
                    // The payment type id is read again from Product. paymentExist has already
                    // checked that it exists before the batch started.
                    lPaymentTypeID = Convert.ToInt32(tranStruct.Product);
                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_GENERAL, "", ex);
                    lPaymentTypeID = -1;
                }

                if (lPaymentTypeID <= 0)
                {
                    errorText = "Could not find Payment Type";
                    return false;
                }

                // Payments are stored as negative amounts. For example, 50 becomes -50, while an
                // amount that is already negative is kept as it is.
                if (mTran.Amount > 0)
                {
                    mTran.Amount = mTran.Amount * -1;
                }

            }
            else if (pIsLevy)
            {
                try
                {
                    // The levy Product field has the form "levy name|product text". For example,
                    // "A|B" looks up levy "A" and keeps "B" as the product text used in Comments.
                    // Without a '|', indexing [1] throws, the levy id becomes -1 and the error
                    // message shows the unsplit text. tranStruct is a struct copy, so this rewrite
                    // stays inside this call.
                    string[] lLevyTypeSplit = tranStruct.Product.Split('|');
                   
                    string lLeviText = lLevyTypeSplit[0].Trim();
                    tranStruct.Product = lLevyTypeSplit[1].Trim();
                    
                    lLevyTypeID = SdlCache.GetLevyIDFromName(lLeviText);

                }
                catch (Exception ex)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_GENERAL, "", ex);
                    lLevyTypeID = -1;
                }

                if (lLevyTypeID <= 0)
                {
                    errorText = "Could not find Levy Type ('" + tranStruct.Product + "')";
                    return false;
                }

                try
                {
                    if (tranStruct.RemoteLevySource_TransactionID > 0)
                    {
                        // Links the levy to the local transaction id of the product sale it was
                        // charged on, using the mapping recorded when that sale saved. That sale
                        // may be earlier in this batch or in an earlier batch. With no mapping,
                        // the link is left unset.
                        int newLevySourceTransID = getMappedLevySourceTransactionID(tranStruct.RemoteLevySource_TransactionID);
                        if (newLevySourceTransID > 0)
                        {
                            mTran.LevySource_TransactionID = newLevySourceTransID;
                        }
                    }
                }
                catch (Exception e)
                {
                    CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA_LOG_VENUE_ERROR_GENERAL, "", e);
                }
                

            }
            else if (lProdTypeID > 0)
            {
                //check for pos product - does it exist in sdh product table
                lProdID = getPOSProductID(tranStruct.Product);
                // Reached only for plain sales, so the product type chosen above becomes the
                // transaction category.
                mTran.CategoryID = lProdTypeID;
            }

            // This default comment is kept only when no expense, payment, product or levy id was
            // resolved below. Otherwise the type name plus the revenue group replaces it.
            mTran.Comments = lPosName + " - " + tranStruct.Receipt + " - " + Methods.GetCurrentDate();
            string lPosRev = getPosRevenueGroupName(mTran.POSRevenueID);
            // The revenue group name is added as a " - name" suffix, or not at all when the
            // terminal has no group. For example, payment type "Cash" in group "Bar" gives "Cash -
            // Bar".
            lPosRev = string.IsNullOrEmpty(lPosRev) == false ? " - " + lPosRev : "";

            if (lExpenseTypeID > 0)
            {
                mTran.Comments = SdlExpenseType.GetExpenseTypeName(lExpenseTypeID) + lPosRev;
            }
            else if (lPaymentTypeID > 0)
            {
                mTran.Comments = SdlPaymentType.GetPaymentTypeName(lPaymentTypeID) + lPosRev;
            }
            else if (lProdID > 0)
            {
                mTran.Comments = SdhProduct.GetProductName(lProdID) + lPosRev;
            }
            else if (lLevyTypeID > 0)
            {
                mTran.Comments = tranStruct.Product + lPosRev;
            }

            if (pIsTip)
            {
                // Tips record the waiter as the tip recipient. lEmpID may be the interface user
                // when the waiter could not be matched.
                mTran.Tip_UserID = lEmpID;
            }

            if (lEmpID > 0)
            {
                // At least one resolved id is required. A sale whose product id could not be
                // resolved therefore ends in "Could not save Transaction".
                if (lProdID > 0 | lExpenseTypeID > 0 | lPaymentTypeID > 0 | lLevyTypeID > 0)
                {
                    mTran = SdhTransaction.saveInterface(mTran, lResID, lPackageID, lProdID, lExpenseTypeID, lPaymentTypeID, lLevyTypeID, lisCasSale, lEmpID);

                    if (mTran.Saved)
                    {
                        // Records remote-to-local ids for saved product sales only, so that levies
                        // can later find their source transaction. Only the first mapping for a
                        // remote id is kept.
                        if (lProdID > 0 && tranStruct.RemoteTransactionID > 0 && mTran.TransactionID > 0)
                        {
                            //mTran.TransactionID was saved in the venues db - (the remote db transactionid saved in the table
                            if(!mSavedProdTranIDMappings.ContainsKey(tranStruct.RemoteTransactionID))
                                mSavedProdTranIDMappings.Add(tranStruct.RemoteTransactionID, mTran.TransactionID);
                        }

                        // Runs after a successful save, so the swop can edit the saved row and
                        // cancel the reservation charge it replaces.
                        checkSwopTransaction(tranStruct.SwopForResTransactionID, mTran);
                        return true;
                    }
                }
            }

            // Reached when no employee or type id was found, or when saveInterface did not report
            // Saved.
            errorText = "Could not save Transaction";
            return false;


        }

        /// <summary>
        /// When the POS marks a sale as a swop for a reservation charge, this cancels that charge
        /// and moves the new POS transaction onto the cancelled charge's reservation, package,
        /// account, contact and date. It does nothing unless the POS transaction has a product,
        /// reservation and user. The original charge must also load and belong to the same
        /// reservation.
        /// </summary>
        private static void checkSwopTransaction(int pTranIDToSwopOnRes, SdhTransactionModel pSocketTran)
        {
            if (pTranIDToSwopOnRes <= 0) { return; }
            // Relies on saveInterface having filled ProductID and ReservationID on the saved
            // transaction. A cash sale has no reservation, so it is never swopped.
            if (pSocketTran.ProductID <= 0 || pSocketTran.ReservationID <= 0 || pSocketTran.UserID <= 0) { return; }

            SdhTransactionModel lTran = getNewIncomeTran();
            lTran = SdhTransaction.Load(pTranIDToSwopOnRes);
            // The swop applies only to a charge on the same reservation as the new POS
            // transaction. Any other id is ignored silently.
            if (lTran == null || lTran.ReservationID <= 0 || lTran.ReservationID != pSocketTran.ReservationID) { return; }
            // The cancellation is recorded under the POS transaction's user with the reason text
            // "Transaction swopped in POS".
            bool lIsCanceled = SdhTransaction.CancelTransaction(lTran, "Transaction swopped in POS", pSocketTran.UserID, -1);
            bool lIsLongStay = false;

            // The edit goes ahead when the charge already has a cancel transaction or when this
            // call cancelled it. Uses the non-short-circuit '|', so both sides are always
            // evaluated.
            if (lTran.CancelTransactionID > 0 | lIsCanceled)
            {
                pSocketTran.ConsumedIndicator = true;
                pSocketTran.PackageID = lTran.PackageID;
                pSocketTran.AccountID = lTran.AccountID;
                pSocketTran.ContactID = lTran.ContactID;
                pSocketTran.ReservationID = lTran.ReservationID;
                pSocketTran.ConfResID = lTran.ConfResID;
                pSocketTran.DateEffective = lTran.DateEffective;
                pSocketTran.IsCashSale = false;

                // If the product is consumed to a LS Res and there was not tax (becouse of the swop), calc tax percentage.
                if (lTran.PackageID > 0)
                {
                    // For package charges, the POS row takes the original amount and its unit
                    // price is recalculated. For example, amount 100 with quantity 4 gives a unit
                    // price of 25, and a zero quantity divides by 1.
                    pSocketTran.Amount = lTran.Amount;
                    pSocketTran.UnitPrice = lTran.Amount / (pSocketTran.Quantity > 0 ? pSocketTran.Quantity : 1);

                    // Tax is recalculated against the reservation using the category, or the
                    // product's type when no category was set. Only the first tax info, and only
                    // when active, affects the row.
                    List<TaxInfo> tiList = SdhTaxes.GetTaxInfos(pSocketTran.CategoryID > 0 ? pSocketTran.CategoryID : SdhProduct.GetProductTypeID(pSocketTran.ProductID), pSocketTran.ReservationID, false);

                    if (tiList != null)
                    {
                        for (int t = 0; t < tiList.Count; t++)
                        {
                            if (t == 0)
                            {
                                if (tiList[t].mIsActive)
                                {
                                    pSocketTran.Tax1ID = tiList[t].mTaxID;
                                    string taxlabel = pSocketTran.TaxLabel;

                                    // This overload also reports whether long-stay rules applied
                                    // and updates the tax label. Both values are copied back onto
                                    // the transaction below.
                                    pSocketTran.Tax1 = SdhTaxes.CalculateTax(ref lIsLongStay,
                                        pSocketTran.Amount, tiList[t].mTaxID,
                                        pSocketTran.ProductID,
                                        pSocketTran.DateEffective,
                                        pSocketTran.RateNameID,
                                        ref taxlabel,
                                        pSocketTran.Quantity,
                                        -1,
                                        false);

                                    pSocketTran.Tax1Perc = tiList[t].mPercentage;
                                    pSocketTran.IsLongStay = lIsLongStay;
                                    pSocketTran.TaxLabel = taxlabel;
                                }

                            }
                        }
                    }

                }

                // Persists the moved and recalculated fields. The returned transaction only
                // replaces the local parameter, so the caller keeps its own reference.
                pSocketTran = SdhTransaction.EditTransaction(pSocketTran, "Swopped for Pre-Charged Reservation Product in POS API", SdlCache.ActiveVenue.VenueID, false, -1);
            }


        }

        /// <summary>
        /// Queries the database at most once per batch and only for a non-empty receipt. An empty
        /// receipt leaves the check open, so a later chunk with a receipt number still triggers it.
        /// </summary>
        private static void receiptExist(string pReceipt)
        {
            if (mReceiptChecked) { return; }
            if (string.IsNullOrEmpty(pReceipt)) { return; }

            mReceiptChecked = true;
            mReceiptExist = SdhTransaction.CheckReceiptExists(pReceipt);
        }

        /// <summary>
        /// Linear search of the terminals loaded for this batch, with exact, case-sensitive
        /// terminal-number matching.
        /// </summary>
        private static string getPosName(string pTermNo)
        {
            string lRes = "POS Sale";

            if (mPosTerminals != null)
            {
                if (mPosTerminals.PosTerminals != null)
                {
                    foreach (RemotePOSTerminals.SdlPosTerminal pos in mPosTerminals.PosTerminals)
                    {
                        if (pos.TermNo == pTermNo)
                        {
                            lRes = pos.TermName;
                            break;
                        }
                    }
                }
            }

            return lRes;
        }

        private static string getPosRevenueGroupName(int pPOSRevenueID)
        {
            string lGroupName = "";

            if (pPOSRevenueID > 0)
            {
                // The revenue list is reloaded from SdhPosTerminals on every call, once per
                // transaction saved, because it is not cached.
                List<POSItem> lPosRevenues = SdhPosTerminals.LoadPOSRevenues();

                foreach (POSItem lPosRevenue in lPosRevenues)
                {
                    if (lPosRevenue.ID == pPOSRevenueID)
                    {
                        lGroupName = lPosRevenue.Name;
                        break;
                    }
                }

            }

            return lGroupName;
        }

        /// <summary>
        /// Returns the terminal's revenue group, or -1 when the terminal is unknown. A -1 makes
        /// getPosRevenueGroupName return an empty name, so no suffix is added.
        /// </summary>
        private static int getPosRevenueGroupID(string pTermNo)
        {

            if (mPosTerminals != null)
            {
                if (mPosTerminals.PosTerminals != null)
                {
                    foreach (RemotePOSTerminals.SdlPosTerminal pos in mPosTerminals.PosTerminals)
                    {
                        if (pos.TermNo == pTermNo)
                        {
                            return pos.RevGroup;
                        }
                    }
                }
            }




            return -1;
        }

        private static SdhTransactionModel getNewIncomeTran()
        {
            // Each call clones the template and stamps all five date fields with the current date,
            // so transactions in one batch carry the time they were built.
            SdhTransactionModel lTran = mNewIncomeTran.Clone();

            DateTime lCurrentDate = Methods.GetCurrentDate();

            lTran.CRS_DateCreated = lCurrentDate;
            lTran.BankDate = lCurrentDate;
            lTran.DateCreated = lCurrentDate;
            lTran.DateEffective = lCurrentDate;
            lTran.DateChanged = lCurrentDate;

            return lTran;
        }

        private static SdhTransactionModel getNewExpenseTran()
        {
            SdhTransactionModel lTran = mNewExpenseTran.Clone();
            DateTime lCurrentDate = Methods.GetCurrentDate();

            lTran.CRS_DateCreated = lCurrentDate;
            lTran.BankDate = lCurrentDate;
            lTran.DateCreated = lCurrentDate;
            lTran.DateEffective = lCurrentDate;
            lTran.DateChanged = lCurrentDate;

            return lTran;
        }

        /// <summary>
        /// Fetches the POS sales product type on first use and reuses it. A non-positive result is
        /// fetched again on the next call.
        /// </summary>
        private static int getPOSProductType()
        {
            if (mPOSProductTypeID <= 0)
            {
                mPOSProductTypeID = SalesProductType.GetPOSSalesProductType();
            }

            return mPOSProductTypeID;
        }

        /// <summary>
        /// Matches the whole product text against cached product names, ignoring case and outer
        /// spaces. For sales the text is "prefix - name" when field 9 is set, so only a product
        /// with that full name matches. A null name throws at Trim.
        /// </summary>
        private static int getProductTypeForProduct(string pProdName)
        {
            pProdName = pProdName.Trim();

            if (!string.IsNullOrEmpty(pProdName))
            {
                if (SdlCache.Products != null)
                {
                    foreach (SdhProductModel lProd in SdlCache.Products)
                    {
                        if (lProd.Name.Trim().ToUpper() == pProdName.Trim().ToUpper())
                        {
                            return lProd.ProductTypeID;
                        }
                    }

                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the interface user for an empty name. Otherwise it uses the cached id or asks
        /// SdlUser once per new name. The caller replaces any non-positive result with the
        /// interface user.
        /// </summary>
        private static int getEmployeeID(string pWaiterName)
        {
            int lRes = mActiveVenue.InterfaceUserID;

            if (!string.IsNullOrEmpty(pWaiterName))
            {



                bool lIsMapped = false;

                if (mEmployeesDictionary != null)
                {
                    if (mEmployeesDictionary.Count > 0)
                    {
                        // A failed TryGetValue sets lRes to 0, and the lookup below then
                        // overwrites it.
                        if (mEmployeesDictionary.TryGetValue(pWaiterName, out lRes))
                        {
                            lIsMapped = true;
                        }
                    }
                }

                if (!lIsMapped)
                {
                    lRes = SdlUser.GetEmployeeID(pWaiterName);
                    // The id is cached even when the lookup found no employee, so an unmatched
                    // name is not looked up again in this process.
                    mEmployeesDictionary.Add(pWaiterName, lRes);
                }



            }





            return lRes;
        }

        /// <summary>
        /// Converts a tax amount and a tax-inclusive amount into a percentage of the net amount,
        /// rounded to one decimal. It returns 0 when either input is zero or the net amount is
        /// zero, which avoids dividing by zero.
        /// </summary>
        private static double calcTaxPercentage(decimal pTax, decimal pAmountIncl)
        {
            if (pAmountIncl == 0) { return 0; }
            if (pTax == 0) { return 0; }

            if ((pAmountIncl - pTax) == 0) { return 0; }

            // For example, tax 12.5 on an inclusive amount of 112.5 gives 12.5 / 100 × 100 = 12.5.
            // The rounding is away from zero, so 14.95 becomes 15.0.
            return Convert.ToDouble(Math.Round(100 * (pTax / (pAmountIncl - pTax)), 1, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Sets mRes as a side effect and returns whether a reservation with a positive id is now
        /// in it. The folio cache is filled only on a successful load, so a miss is queried again
        /// next time.
        /// </summary>
        private static bool getReservation(int pFolio)
        {

            if (pFolio > 0)
            {
                bool lisMapped = false;

                if (mReserDictionary != null)
                {
                    if (mReserDictionary.Count > 0)
                    {
                        // TryGetValue writes mRes directly. On a miss it sets mRes to null before
                        // the load below replaces it.
                        if (mReserDictionary.TryGetValue(pFolio, out mRes))
                        {
                            lisMapped = true;
                        }
                    }
                }

                if (lisMapped)
                {
                    return true;
                }
                else
                {
                    mRes = SdlUtils.SdhReservation.Load(pFolio);
                    if (mRes.ReservationID > 0)
                    {
                        mReserDictionary.Add(pFolio, mRes);
                        return true;
                    }

                }

            }


            return false;
        }

        /// <summary>
        /// Finds an expense type by name, ignoring case. When none matches, it saves a new expense
        /// type with that name and reloads the cached list, so the next chunk with the same name
        /// finds it. Empty or blank names return -1.
        /// </summary>
        private static int getPOSExpenseTypeID(string pExpense)
        {
            if (string.IsNullOrEmpty(pExpense)) { return -1; }
            if (string.IsNullOrEmpty(pExpense.Trim())) { return -1; }

            if (SdlCache.ExpenseTypes != null)
            {
                //look for existing expense
                SdlExpenseTypeModel lExpense = SdlCache.ExpenseTypes.Find(E => E.Name.ToUpper() == pExpense.ToUpper());

                if (lExpense != null)
                {
                    if (lExpense.ExpenseTypeID > 0)
                    {
                        return lExpense.ExpenseTypeID;
                    }

                }

            }

            //create new expense and return id
            SdlExpenseTypeModel lNewExpense = new SdlExpenseTypeModel();
            lNewExpense.Name = pExpense;
            // The saved model is returned with its new id. The cache is then reloaded from
            // SdlExpenseType so later lookups see the new type.
            lNewExpense = SdlExpenseType.Save(lNewExpense);

            SdlCache.ExpenseTypes = SdlExpenseType.LoadAll(false);

            return lNewExpense.ExpenseTypeID;
        }

        /// <summary>
        /// Returns the local transaction id that was recorded when the product sale with this
        /// remote id saved, or -1 when no sale with that remote id has been saved yet.
        /// </summary>
        private static int getMappedLevySourceTransactionID(int pRemoteLevySource_TransactionID)
        {
            int toReturn;
            if (pRemoteLevySource_TransactionID > 0)
            {
                if (mSavedProdTranIDMappings != null)
                {
                    if (mSavedProdTranIDMappings.Count > 0)
                    {
                        if (mSavedProdTranIDMappings.TryGetValue(pRemoteLevySource_TransactionID, out toReturn))
                        {
                            return toReturn;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Resolves the product id by POS product name through SdhProduct. On success, the product
        /// cache is reloaded so that getProductTypeForProduct sees the current product table.
        /// </summary>
        private static int getPOSProductID(string pName)
        {
            int lRes = SdhProduct.GetSocketPOSProductID(pName);

            if (lRes > 0)
            {
                SdlCache.Products = SdhProduct.LoadAll(false);
            }

            return lRes;
        }

        /// <summary>
        /// Parses a sale or tip chunk split on both ';' and ','. Field 0 is the folio or account
        /// reference, 3 the receipt, 4 and 5 the net and VAT amounts, 6 the terminal, 7 the split
        /// flag and 8 the waiter. Fields 9 and 10 form the product name, while 11, 12, 13, 15 and
        /// 16 are optional. Fewer than 11 fields throws IndexOutOfRange, which reaches the outer
        /// catch.
        /// </summary>
        private static NewTranStruct getNewTranDetails(string tranString)
        {
            NewTranStruct res = new NewTranStruct();

            // Commas and semicolons both separate fields, so no field value can contain either
            // character.
            string[] datafields = tranString.Split(';', ',');
            // The same field feeds GstRef and AccRef. The pRef passed to saveTran decides which of
            // them is used.
            res.GstRef = datafields[0].Trim();
            res.AccRef = datafields[0].Trim();
            // Fields 1 and 2 are not read. Date and time are taken from the current date instead.
            res.Date = Methods.GetCurrentDate().ToShortDateString();
            res.Time = Methods.GetCurrentDate().ToShortTimeString();
            res.Receipt = datafields[3].Trim();
            // Convert.ToDecimal and Convert.ToInt32 parse with the current culture and throw on
            // empty or malformed text.
            res.ExclVAT = Convert.ToDecimal(datafields[4]);
            res.VAT = Convert.ToDecimal(datafields[5]);
            res.TermNo = datafields[6].Trim();
            res.Split = Convert.ToInt32(datafields[7]);
            res.WaiterName = datafields[8].Trim();
            // Joins the category prefix and the product name. For example, "Bar" and "Beer" give
            // "Bar - Beer", while an empty field 9 gives just "Beer".
            res.Product = datafields[9].Trim().Length > 0 ? datafields[9].Trim() + " - " : "";
            res.Product += datafields[10].Trim();
            res.SwopForResTransactionID = 0;

            // Field 11 is the id of a reservation charge to swop, used by checkSwopTransaction. 0
            // means no swop.
            if (datafields.Length > 11)
            {
                res.SwopForResTransactionID = Convert.ToInt32(datafields[11]);
            }

            res.Qty = 1;
            if (datafields.Length > 12)
            {
                res.Qty = Convert.ToInt32(datafields[12]);
            }


            // Field 13 is the POS's own transaction id, used to map later levies to this sale. -1
            // means no mapping is recorded.
            res.RemoteTransactionID = -1;
            if (datafields.Length > 13)
            {
                res.RemoteTransactionID = Convert.ToInt32(datafields[13]);
            }

            // Field 14 is skipped here. The levy layout uses it for the levy's source transaction.
            res.ResContactID = -1;
            if (datafields.Length > 15)
            {
                res.ResContactID = Convert.ToInt32(datafields[15]);
            }

            res.ResAccountID = -1;
            if (datafields.Length > 16)
            {
                res.ResAccountID = Convert.ToInt32(datafields[16]);
            }
            return res;
        }

        /// <summary>
        /// Parses an expense chunk with the same positions as a sale for the reference, receipt,
        /// amounts, terminal, split, waiter, quantity, contact and account. The Product it returns
        /// is field 10 alone. No swop id or remote transaction id is read, so RemoteTransactionID
        /// keeps the struct default of 0.
        /// </summary>
        private static NewTranStruct getNewExpTranDetails(string tranString)
        {
            NewTranStruct res = new NewTranStruct();

            string[] datafields = tranString.Split(';', ',');
            res.GstRef = datafields[0].Trim();
            res.AccRef = datafields[0].Trim();
            res.Date = Methods.GetCurrentDate().ToShortDateString();
            res.Time = Methods.GetCurrentDate().ToShortTimeString();
            res.Receipt = datafields[3].Trim();
            res.ExclVAT = Convert.ToDecimal(datafields[4]);
            res.VAT = Convert.ToDecimal(datafields[5]);
            res.TermNo = datafields[6].Trim();
            res.Split = Convert.ToInt32(datafields[7]);
            res.WaiterName = datafields[8].Trim();
            res.Product = datafields[9].Trim().Length > 0 ? datafields[9].Trim() + " - " : "";
            res.Product = datafields[10].Trim();
            res.SwopForResTransactionID = 0;
            res.Qty = 1;
            if (datafields.Length > 12)
            {
                res.Qty = Convert.ToInt32(datafields[12]);
            }

            res.ResContactID = -1;
            if (datafields.Length > 15)
            {
                res.ResContactID = Convert.ToInt32(datafields[15]);
            }

            res.ResAccountID = -1;
            if (datafields.Length > 16)
            {
                res.ResAccountID = Convert.ToInt32(datafields[16]);
            }
            return res;
        }

        /// <summary>
        /// Parses a payment chunk, whose layout differs from sales. Field 0 is the payment type id,
        /// 3 the receipt, 4 the terminal, 5 the amount and 6 the waiter. Optional fields are 7 for
        /// the folio or account reference, 8 the quantity, and 9 and 10 the contact and account.
        /// </summary>
        private static NewTranStruct getPayDetails(string tranString)
        {
            NewTranStruct res = new NewTranStruct();

            string[] datafields = tranString.Split(';', ',');

            res.GstRef = "";
            res.AccRef = "";
            res.Date = Methods.GetCurrentDate().ToShortDateString();
            res.Time = Methods.GetCurrentDate().ToShortTimeString();
            res.Receipt = datafields[3].Trim();
            // A payment has no VAT, so the whole amount goes into ExclVAT and the gross amount in
            // saveTran equals this value.
            res.ExclVAT = Convert.ToDecimal(datafields[5]);
            res.VAT = 0;
            res.TermNo = datafields[4].Trim();
            res.Split = 0;
            res.WaiterName = datafields[6].Trim();
            res.Product = datafields[0].Trim();
            res.SwopForResTransactionID = 0;

            // Without field 7, both references stay empty. A GST payment then fails on the empty
            // folio, and an ACC payment on the empty account reference.
            if (datafields.Length > 7)
            {
                res.GstRef = datafields[7].Trim();
                res.AccRef = datafields[7].Trim();
            }

            res.Qty = 1;
            if (datafields.Length > 8)
            {
                res.Qty = Convert.ToInt32(datafields[8]);
            }

            res.ResContactID = -1;
            if (datafields.Length > 9)
            {
                res.ResContactID = Convert.ToInt32(datafields[9]);
            }

            res.ResAccountID = -1;
            if (datafields.Length > 10)
            {
                res.ResAccountID = Convert.ToInt32(datafields[10]);
            }

            return res;
        }

        /// <summary>
        /// Parses a levy chunk with the sale positions for fields 0 to 8. Product comes from field
        /// 10 and holds "levy name|product", which saveTran splits. Field 14 is the remote id of
        /// the product sale the levy belongs to, and 15 and 16 are the contact and account.
        /// </summary>
        private static NewTranStruct getLevyDetails(string tranString)
        {
            NewTranStruct res = new NewTranStruct();

            string[] datafields = tranString.Split(';', ',');

            res.GstRef = datafields[0].Trim();
            res.AccRef = datafields[0].Trim();
            res.Date = Methods.GetCurrentDate().ToShortDateString();
            res.Time = Methods.GetCurrentDate().ToShortTimeString();
            res.Receipt = datafields[3].Trim();
            res.ExclVAT = Convert.ToDecimal(datafields[4]);
            res.VAT = Convert.ToDecimal(datafields[5]);
            res.TermNo = datafields[6].Trim();
            res.Split = Convert.ToInt32(datafields[7]);
            res.WaiterName = datafields[8].Trim();
            // The '|' inside this field is not a field separator, so it survives the split on ';'
            // and ',' and reaches saveTran intact.
            res.Product = datafields[10].Trim();
            res.RemoteLevySource_TransactionID = -1;
            if (datafields.Length > 14)
            {
                res.RemoteLevySource_TransactionID = Convert.ToInt32(datafields[14]);
            }


            res.ResContactID = -1;
            if (datafields.Length > 15)
            {
                res.ResContactID = Convert.ToInt32(datafields[15]);
            }

            res.ResAccountID = -1;
            if (datafields.Length > 16)
            {
                res.ResAccountID = Convert.ToInt32(datafields[16]);
            }

            return res;
        }


        /// <summary>
        /// A value type, so passing it to saveTran copies it. Changes made inside saveTran, such as
        /// the levy Product split, are not seen by the caller.
        /// </summary>
        private struct NewTranStruct
        {
            public string GstRef;
            public string AccRef;
            public string Date;
            public string Time;
            public string Receipt;
            public string TermNo;
            public decimal ExclVAT;
            public decimal VAT;
            /// <summary>
            /// A non-zero Split on a GST chunk routes the posting to the reservation's group folio
            /// when the reservation has one.
            /// </summary>
            public int Split;
            public string WaiterName;
            /// <summary>
            /// Holds a product name for sales, an expense name for expenses, a payment type id as
            /// text for payments, and "levy name|product" for levies.
            /// </summary>
            public string Product;
            /// <summary>
            /// 0 means no swop. A positive value is the local id of a reservation transaction that
            /// checkSwopTransaction cancels and replaces.
            /// </summary>
            public int SwopForResTransactionID;
            public int Qty;
            public int RemoteTransactionID;
            public int RemoteLevySource_TransactionID;
            public int ResContactID;
            public int ResAccountID;


        }


    }
}
