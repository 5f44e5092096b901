/*
 * Runs the POS side of a tab against SdTransactions: it builds a tab's display rows, charges
 * products and modifiers, takes payments, gratuities, discounts and refunds, edits and voids
 * lines, returns stock, and moves a tab's lines to reservations or accounts. Reads open an
 * IDatabase command and reader for each call. Writes go through SdhTransaction helpers such as
 * SaveNew, EditTransaction and CancelTransaction, plus a few direct UPDATE statements. Display
 * rows use TransactionID -2 for comment or separator text and -1 for allocation credits, and
 * addLevyAmountToTotal folds levy child lines into shown totals. Several paths call
 * SetChargedByUserID before a save or edit, so that a line taken by someone other than the tab's
 * user records who charged it. Void and return paths also cancel linked rate-rule and modifier
 * lines, then either put product stock back or record a stock loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;

using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;

using Infrastructure.Common.Structs;

using Logging;
using Infrastructure.Common.Utilities;
using SdlUtils;

using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

using System.Data;
using StandalonePOS.Models;


namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Every method here is static and no fields are declared, so the only shared context is what
    /// SdlCache holds: the active venue, terminals, payment types, payment devices, expense types
    /// and selling options.
    /// </summary>
    public class TransactionsController
    {
        
        #region Methods
        #region "Methods-Public"

        /// <summary>
        /// Builds the rows a POS screen shows for one tab from three SELECTs sent as one batch and
        /// read in order: the tab's live charge lines, then credits allocated to reservations, then
        /// credits allocated to accounts. pClosedTable switches the second query to a form that
        /// also covers tabs closed to an external reservation or account. A non-empty
        /// pSeparatorText adds a separator row at the tab's stored separator positions.
        /// </summary>
        public static List<POSTransactionModel> GetTransactions(int pPosTabID, bool pClosedTable, string pSeparatorText)
        {
            // The resolved accounts table name is concatenated into the account-name subqueries of
            // the second and third statements, so it must name a table that has AccountID and Name
            // columns.
            string lDatabaseName = "";
            lDatabaseName = SdlUtils.SdlCache.GetSharedTableName("SdAccounts");
            
            var lTransactionList = new List<POSTransactionModel>();
            // First result set: the tab's lines that are not cancelled and are not levy lines,
            // oldest first. The reader below reads by ordinal, so column order matters: 5 is
            // TransactionID, 7 is POSComment, 21 is ReturnedType and 22 is
            // POSRateRuleTransactionID. ProcessMessage is selected twice, at 17 and 20, and the
            // reader uses 20.
            string lSqlStatement =

                " SELECT Comments "
                + " ,(SELECT ProductID FROM SdReservations (NOLOCK) WHERE ReservationId = Room_ProductID) AS ProductID "
                + " ,Quantity "
                + " ,UnitPrice "
                + " ,Amount "
                + " ,TransactionID "
                + " ,IsPOSPrinted "
                + " ,POSComment "
                + " ,DateCreated "
                + " ,(SELECT SellingOptions FROM SdlProducts P (NOLOCK) WHERE P.ProductID=SdTransactions.ProductID)  AS SellingOptions "
                + " ,ReservationID "
                + " ,LevyID "
                + " ,CategoryID "
                + " ,HasBeenPlated "
                + " ,Modifier_TransactionID "
                + " ,(SELECT PT.PlateControl FROM SdlProductTypes PT (NOLOCK) WHERE PT.ProductTypeID=SdTransactions.CategoryID) AS PlateControlled "
                + " ,PosRateRuleID "
                + " ,ProcessMessage "
                + " ,PaymentTypeID "
                + " ,ExpenseTypeID "
                + " ,ProcessMessage "
                + " ,ReturnedType "
                + " ,POSRateRuleTransactionID "
                + " FROM SdTransactions (NOLOCK) "
                + " WHERE PosTabID=@PosTabID"
                + " AND Cancel_TransactionID IS NULL"
                + " AND LevyID IS NULL "
                + " ORDER BY DateCreated";

            // Second result set, closed-tab form: untransferred, uncancelled lines summed per
            // reservation, account and rate-rule link. Lines are also admitted when the tab itself
            // carries an external reservation. The tab name is added at ordinal 5, which pushes
            // POSRateRuleTransactionID to 6.
            if (pClosedTable)
            {

                lSqlStatement = lSqlStatement

                    + " SELECT AccountID "
                    + " ,ReservationID "
                    + " ,SUM(UnitPrice) "
                    + " ,SUM(Amount) "
                    + " ,(CASE WHEN SdTransactions.AccountID IS NOT NULL  "
                    + " OR   "
                    + " (((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL))  "
                    + " THEN  "
                    + " (SELECT A.Name FROM " + lDatabaseName + " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID OR   "
                    + " ((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) "
                    + " IS NOT NULL))  "
                    + " END) AS AccountName "
                    + " ,(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID)  AS PosTabName "
                    + " ,POSRateRuleTransactionID "
                    + " FROM SdTransactions (NOLOCK) "
                    + " WHERE (ReservationID IS NOT NULL "
                    + " OR  "
                    + " ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL)) "
                    + " AND PosTabID=@PosTabID "
                    + " AND IsTransferred=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " "
                    + " AND Cancel_TransactionID IS NULL "
                    + " GROUP BY ReservationID,AccountID,POSRateRuleTransactionID";
            }
            else
            {
                // Second result set, open-tab form: the same grouping, limited to lines that carry
                // a reservation and without the tab name, so POSRateRuleTransactionID sits at
                // ordinal 5.
                lSqlStatement = lSqlStatement

                    + " SELECT AccountID "
                    + " ,ReservationID "
                    + " ,SUM(UnitPrice) "
                    + " ,SUM(Amount) "
                    + " ,(CASE WHEN SdTransactions.AccountID IS NOT NULL  "
                    + " THEN  "
                    + " (SELECT A.Name FROM " + lDatabaseName + " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID)  END) AS AccountName "
                    + " ,POSRateRuleTransactionID "
                    + " FROM SdTransactions (NOLOCK) "
                    + " WHERE ReservationID IS NOT NULL "
                    + " AND PosTabID=@PosTabID "
                    + " AND IsTransferred=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " "
                    + " AND Cancel_TransactionID IS NULL "

                    + " GROUP BY ReservationID,AccountID,POSRateRuleTransactionID";
            }

            // Third result set: lines with no reservation, on a tab with no external reservation,
            // that carry an account or sit on a tab with an external account, grouped per account
            // and rate-rule link. A tab whose CNOrigPosTabID is set returns no rows here. Ordinal
            // 0 is the local account name and ordinal 4 is the tab's external account ID.
            lSqlStatement = lSqlStatement

                + " SELECT (SELECT A.Name FROM " + lDatabaseName + " A (NOLOCK) WHERE A.AccountID=SdTransactions.AccountID) "
                + " ,SUM(UnitPrice) "
                + " ,SUM(Amount) "
                + " ,(SELECT Name FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID)  AS PosTabName "
                + " ,(SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) "
                + " ,POSRateRuleTransactionID "
                + " FROM SdTransactions (NOLOCK) "
                + " WHERE (ReservationID IS NULL "
                + " AND ((SELECT SdPosTabs.ExternalReservationID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NULL) ) "
                + " AND (AccountID IS NOT NULL "
                + " OR "
                + " ((SELECT SdPosTabs.ExternalAccountID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NOT NULL))"
                + " AND PosTabID=@PosTabID "
                + " AND IsTransferred=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " "
                + " AND Cancel_TransactionID IS NULL "
                + " AND ((SELECT SdPosTabs.CNOrigPosTabID FROM SdPosTabs WHERE SdPosTabs.PosTabID=@PosTabID) IS NULL) "
                + " GROUP BY AccountID,POSRateRuleTransactionID";

            // One connection and one command serve all three result sets, so they must be read in
            // the order the statements were appended.
            using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
            {


                //Reading Transactions
                lDatabase.CreateCommand(lSqlStatement);
                // The tab ID is the only bound parameter, and every @PosTabID reference across the
                // three statements shares it.
                lDatabase.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                {

                    // Each charge row adds one model to the list, then one row for each non-empty
                    // line of its POS comment and, when configured, a separator row.
                    while (lDbDataReader.Read())
                    {
                        
                        POSTransactionModel lTransaction = new POSTransactionModel();
                        lTransaction.Description = lDatabase.SQLGetString(lDbDataReader, 0);
                        // Quantity is read straight from the reader as a 16-bit integer, while the
                        // other columns go through the SQL helper methods.
                        lTransaction.Quantity = lDbDataReader.GetInt16(2);
                        lTransaction.TransactionID = lDatabase.SQLGetId(lDbDataReader, 5);

                        // The total includes any levy lines attached to this transaction. For
                        // example, an Amount of 20 with levy lines of 1.5 and 0.5 shows a total of
                        // 22.
                        lTransaction.Total = addLevyAmountToTotal(lTransaction.TransactionID, lDatabase.SQLGetDecimal(lDbDataReader, 4));
                        // The unit price is derived from the levy-inclusive total, not from the
                        // stored UnitPrice column. A total of 22 with quantity 2 shows 11; with
                        // quantity 1 or less the total itself is shown.
                        lTransaction.UnitPrice = lTransaction.Quantity > 1 ? lTransaction.Total / lTransaction.Quantity : lTransaction.Total;
                        lTransaction.DateCreated = lDatabase.SQLGetDateTime(lDbDataReader, 8);
                        lTransaction.IsPOSPrinted = lDatabase.SQLGetBoolean(lDbDataReader, 6);
                        lTransaction.PosRateRuleID = lDatabase.SQLGetId(lDbDataReader, 16);
                        
                        lTransaction.SellingOptions = lDatabase.SQLGetString(lDbDataReader, 9);
                        // The query filters out levy lines, so every charge row is given -1 as
                        // having no levy.
                        lTransaction.LevyID = -1;
                        lTransaction.Modifier_TransactionID = lDatabase.SQLGetId(lDbDataReader, 14);
                        lTransaction.PlateControlled = lDatabase.SQLGetBoolean(lDbDataReader, 15);
                        lTransaction.HasBeenPlated = lDatabase.SQLGetBoolean(lDbDataReader, 13);
                        lTransaction.PaymentTypeID = lDatabase.SQLGetId(lDbDataReader, 18);

                        lTransaction.ExpenseTypeID = lDatabase.SQLGetId(lDbDataReader, 19);
                        lTransaction.ProcessMessage = lDatabase.SQLGetString(lDbDataReader, 20);
                        
                        // ReturnedType is read as a raw byte and cast straight to the
                        // ReturnedTypes enum.
                        byte lRT = lDbDataReader.GetByte(21);
                        lTransaction.ReturnedType = (Infrastructure.Common.Enums.ReturnedTypes)lRT;
                        lTransaction.POSRateRuleTransactionID = lDatabase.SQLGetId(lDbDataReader, 22);

                        // The charge row is added before its comment rows so that the comments
                        // display directly under it.
                        lTransactionList.Add(lTransaction);

                        // POS comments are stored separated by newlines. Each non-empty line
                        // becomes its own row with TransactionID -2, the marker used here for
                        // text-only rows. Empty pieces, such as those left by a trailing newline,
                        // are skipped.
                        string[] lComments = lDatabase.SQLGetString(lDbDataReader, 7).Split(Convert.ToChar("\n"));
                        foreach (string lLine in lComments)
                        {
                            if (!string.IsNullOrEmpty(lLine))
                            {
                                POSTransactionModel lComment = new POSTransactionModel();
                                lComment.TransactionID = -2;
                                lComment.Description = lLine;
                                lTransactionList.Add(lComment);
                            }
                        }

                        //Add separator?
                        if (!string.IsNullOrEmpty(pSeparatorText))
                        {
                            // The tab is loaded again for every charge row while a separator text
                            // is given.
                            SdhPosTabModel lTab = new SdhPosTabModel();
                            lTab = SdlUtils.SdhPosTab.Load(pPosTabID);
                            // SeparatorIndexes are compared with the list count after this charge
                            // and its comment rows were added. A stored index of 3 therefore puts
                            // the separator fourth in the list.
                            if (lTab.SeparatorIndexes.Contains(lTransactionList.Count))
                            {
                                POSTransactionModel lSeparator = new POSTransactionModel();
                                lSeparator.TransactionID = -2;
                                lSeparator.Description = pSeparatorText;
                                lTransactionList.Add(lSeparator);
                            }
                        }
                    }
                




                    


                    //Read Reservations Credits
                    if (lDbDataReader.NextResult())
                    {
                        // Each row is one group of reservation-allocated lines and becomes a
                        // single negative credit row under the charges.
                        while (lDbDataReader.Read())
                        {
                            POSTransactionModel lTran = new POSTransactionModel();

                            int accountID = lDatabase.SQLGetId(lDbDataReader, 0);
                            int resID = lDatabase.SQLGetId(lDbDataReader, 1);

                            // Which ordinal holds the rate-rule link depends on the form of the
                            // second statement that ran, because the closed form inserts the tab
                            // name at 5.
                            if (pClosedTable)
                            {
                                lTran.POSRateRuleTransactionID = lDatabase.SQLGetId(lDbDataReader, 6);

                                // In the closed form, groups whose tab name ends in "(CN)" are
                                // left out of the list.
                                if (lDatabase.SQLGetString(lDbDataReader, 5).EndsWith("(CN)"))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                lTran.POSRateRuleTransactionID = lDatabase.SQLGetId(lDbDataReader, 5);
                            }

                            // The label names the account when the group has one, otherwise the
                            // guest of the reservation as returned by SdhReservation.
                            string lDescription = "Allocated To : ";

                            if (accountID > 0)
                            {
                                lDescription += lDatabase.SQLGetString(lDbDataReader, 4);
                            }
                            else if (resID > 0)
                            {
                                //Get Guest Name 
                                lDescription += SdlUtils.SdhReservation.GetGuestName(resID);
                            }
                            else
                            {
                                lDescription += lDatabase.SQLGetString(lDbDataReader, 5);
                            }
                            // TransactionID -1 marks allocation credit rows, distinct from the -2
                            // text rows. Credit rows show quantity 1 and count as printed.
                            lTran.TransactionID = -1;
                            lTran.Description = lDescription;
                            lTran.Quantity = 1;
                            // Both sums are negated so the allocation reduces the tab. A group
                            // summing to 150 shows as -150.
                            lTran.UnitPrice = lDatabase.SQLGetDecimal(lDbDataReader, 2) * -1;
                            lTran.Total = lDatabase.SQLGetDecimal(lDbDataReader, 3) * -1;
                            lTran.IsPOSPrinted = true;

                            lTransactionList.Add(lTran);

                        }
                    }

                    //Read Account Credits
                    if (lDbDataReader.NextResult())
                    {
                        
                        // Each row is one group of account-allocated lines, shown as a negative
                        // credit like the reservation credits above.
                        while (lDbDataReader.Read())
                        {

                            // A positive external account ID on the tab marks the credit as going
                            // to a remote account. Such a credit is labelled from the remote
                            // system instead of from the local account name.
                            int externalAccountID = lDatabase.SQLGetId(lDbDataReader, 4);
                            Boolean lIsRemoteAccount = externalAccountID > 0;

                            string lCurrentDescription = lDatabase.SQLGetString(lDbDataReader, 0);
                            string lDescription = "Allocated To : ";

                            if (lIsRemoteAccount)
                            {

                                // This generic label stays when no remote account matches the
                                // external ID.
                                lDescription = "Allocated To Remote Account";

                                Remote_Reservation_Controllers.IRemoteReservations lRemoteReservations =
                                    Remote_Reservation_Controllers
                                        .RemoteReservationsWrapper.GetRemoteReservations();

                                // Remote names are fetched only when the configured remote
                                // reservation system is the type checked here and reports itself
                                // active; otherwise the generic label is kept.
                                if (lRemoteReservations.SystemType == Infrastructure.Common.Enums.RemoteResTypeEnum.Lordalia &&
                                    lRemoteReservations.IsActive())
                                {
                                    var lAccountsList = new List<PosAccountsListModel>();

                                    //Gets Accounts
                                    if (lAccountsList.Count <= 0)
                                    {
                                        // The remote account list is fetched again for every
                                        // credit row that reaches this point, with -1, false and
                                        // an empty filter list as arguments.
                                        lAccountsList = new Controllers.Remote_Reservation_Controllers.LordaliaRemoteReservationsController()
                                            .GetRemoteAccounts(-1, false, new List<string>());
                                    }


                                    if (lAccountsList != null && lAccountsList.Count > 0)
                                    {
                                        // Account numbers are compared as text against the
                                        // external ID's decimal string, so ID 1024 matches an
                                        // AccountNumber of "1024".
                                        var lAct = lAccountsList.FirstOrDefault(A => A.AccountNumber == externalAccountID.ToString());

                                        if (lAct != null && !string.IsNullOrEmpty(lAct.AccountNumber.Trim()))
                                        {
                                            lDescription = "Allocated To : " + lAct.Name;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Local account groups whose name ends in "(CN)" are skipped, in
                                // the same way as the closed-form reservation filter.
                                if (lCurrentDescription.EndsWith("(CN)"))
                                {
                                    continue;
                                }

                                lDescription += lCurrentDescription;
                            }

                            POSTransactionModel lTran = new POSTransactionModel();
                            lTran.TransactionID = -1;
                            lTran.Description = lDescription;
                            lTran.Quantity = 1;
                            // Both sums are negated as for reservation credits. The rate-rule link
                            // is read from ordinal 5 of the third set.
                            lTran.UnitPrice = lDatabase.SQLGetDecimal(lDbDataReader, 1) * -1;
                            lTran.Total = lDatabase.SQLGetDecimal(lDbDataReader, 2) * -1;
                            lTran.IsPOSPrinted = true;
                            lTran.POSRateRuleTransactionID = lDatabase.SQLGetId(lDbDataReader, 5);

                            lTransactionList.Add(lTran);
                        }
                    }

                }
            }

            // The list is empty when none of the three result sets returned rows.
            return lTransactionList;
        }

        /// <summary>
        /// Records a tendered payment on a tab. A card payment through a payment device whose
        /// provider is known is handed to the device layer, and the method returns the device
        /// result. Other payments are saved here as a negative income line, with an optional card
        /// charge for one device type. Change kept by that charge and any gratuity entered are then
        /// saved as separate gratuity expense lines.
        /// </summary>
        public static async Task<POSResponseStruct> AddPOSPayment(POSPaymentStruct pPayment, int pActiveUserID)
        {
            var myReturn = new POSResponseStruct();
            myReturn.Result = true;
            myReturn.ResponseMessage = "";

            // The amount kept is tendered minus change, so 50 tendered with 10 change gives 40.
            decimal lPaymentAmount = (pPayment.Tendered - pPayment.Change);

            

            SdhTransactionModel paymentTrans = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID,
                TransactionTypes.Income);
            paymentTrans.Comments = pPayment.Description;
            paymentTrans.PaymentTypeID = pPayment.PaymentTypeID;
            // Payments are stored as negative amounts against the tab, so 40 becomes -40. A zero
            // or negative net amount is stored unchanged.
            if (lPaymentAmount > 0)
                paymentTrans.Amount = (lPaymentAmount*-1);
            else
                paymentTrans.Amount = lPaymentAmount;

            paymentTrans.CashChangeAmount = pPayment.Change;
            paymentTrans.PosTabID = pPayment.PosTabID;

            paymentTrans.DateEffective = Methods.GetCurrentDate();
            paymentTrans.IsPOSPrinted = true;

            paymentTrans.POSTerminalID = pPayment.PosTerminalID;
            

            // Device route: payment type 2 with a chosen device. When the device's provider number
            // is 0 or less, nothing here returns and the code continues on the non-device path
            // below.
            if (pPayment.PaymentTypeID == 2 && pPayment.PaymentDeviceID > 0)
            {
                int DevType = SdlPaymentDevices.GetPaymentDeviceProvider(pPayment.PaymentDeviceID);

                // From this point the amount sent to a device is the full tendered sum, not the
                // sum net of change, and it stays that way if the code falls through.
                lPaymentAmount = pPayment.Tendered;

                string lDeviceRef = "";
                if (DevType > 0)
                {
                    switch (DevType)
                    {
                        // Provider 1 gets the amount unscaled and a reference made of the venue
                        // ID, "-T", the tab ID, "-" and a yyMMddHHmmss timestamp. Venue 3 and tab
                        // 41 give "3-T41-" followed by twelve digits.
                        case 1: //PayWay
                            lDeviceRef = SdlUtils.SdlCache.ActiveVenue.VenueID.ToString() + "-T" + pPayment.PosTabID.ToString() + "-" +
                                         Methods.GetCurrentDate().ToString("yyMMddHHmmss");
                            break;

                        // Provider 2 gets the amount scaled by 100, so 40.00 becomes 4000, and no
                        // reference.
                        case 2: //XPIM
                            lPaymentAmount = lPaymentAmount * 100;
                            break;

                        // Provider 3 combines both: the amount scaled by 100 and the same
                        // timestamped reference as provider 1.
                        case 3: //PayWay Net
                            lPaymentAmount = lPaymentAmount * 100;
                            lDeviceRef = SdlUtils.SdlCache.ActiveVenue.VenueID.ToString() + "-T" + pPayment.PosTabID.ToString() + "-" +
                                         Methods.GetCurrentDate().ToString("yyMMddHHmmss");
                            break;

                        // Any other provider number returns a failure before anything is sent or
                        // saved.
                        default: //no device
                            myReturn.Result = false;
                            myReturn.ResponseMessage = "Unable to determine Card Device Provider";
                            return myReturn;
                    }

                    // The device request carries the unsaved payment line as TransactionData. On
                    // this route the method itself never calls SaveNewTransaction.
                    var devPayData = new DevicePaymentData();
                    devPayData.Amount = lPaymentAmount;
                    devPayData.DeviceTransactionType = (int)CardType.Sale;
                    devPayData.PaymentDeviceID = pPayment.PaymentDeviceID;
                    // The terminal number from the payment is mapped to the terminal record's ID
                    // through the cached terminal list.
                    devPayData.PosTerminalID =
                        SdlUtils.SdlCache.Terminals.FirstOrDefault(t => t.TermNo == pPayment.PosTerminalID).PosTerminalID;
                    devPayData.TransactionReference = lDeviceRef;
                    devPayData.UserID = pActiveUserID;
                    devPayData.ReservationID = -1;
                    devPayData.PosTabID = pPayment.PosTabID;
                    devPayData.AccountID = -1;
                    devPayData.TransactionData = paymentTrans;
                    devPayData.RefundTransactionReference = "";
                    // The call blocks until the device answers, and its success flag and message
                    // become the response.
                    var devPay = PaymentDevices.Entry.WaitedDevicePayment(devPayData);


                    myReturn.Result = devPay.Successful;
                    myReturn.ResponseMessage = devPay.TransactionResultMessage;

                    // A gratuity is recorded only after a successful device payment. Change is not
                    // turned into a gratuity on this route.
                    if (devPay.Successful && pPayment.Gratuity > 0)
                    {
                        addPaymentGratuity(paymentTrans, pPayment.Gratuity, pPayment.PosTabUserID, pPayment.BuyerLPONumber, pPayment.TipUserID, pPayment.TipAccountID);
                    }

                    return myReturn;
                }
            }

            // Non-device route. The device ID keeps the PaymentDevice default unless the card-type
            // and device conditions hold, and those conditions only reach this point when the
            // provider lookup gave 0 or less.
            var payData = new PaymentDevice();

            if (pPayment.PaymentTypeID == 2 && pPayment.PaymentDeviceID > 0)
                payData.DeviceID = pPayment.PaymentDeviceID;

            paymentTrans.PaymentDeviceID = payData.DeviceID;

            //If this is SafeCharge do the charge
            decimal change = 0;
            // When the line's device reports type 2, the card is charged through the device
            // interface before saving. A missing transaction ID returns a failure and nothing is
            // saved.
            if (SdlUtils.PayBayInterface.GetPaymentDeviceType(paymentTrans.PaymentDeviceID) == 2)
            {
                // charge credit card
                string sTransactionId = SdlUtils.PayBayInterface.StartTransaction(paymentTrans.PaymentDeviceID,
                    PayBayTransactionType.Sale, lPaymentAmount, pActiveUserID);

                if (!string.IsNullOrEmpty(sTransactionId))
                {
                    // If the charged amount is larger than the net payment, the difference becomes
                    // change that is later saved as a gratuity. Charging 50 against an Amount of
                    // -40 gives -50 < -40, so change = ((-50) - (-40)) * -1 = 10. Otherwise the
                    // line amount is set to the negated charged amount.
                    if ((lPaymentAmount*-1) < paymentTrans.Amount)
                    {
                        change = (((lPaymentAmount*-1) - paymentTrans.Amount)*-1);
                    }
                    else
                    {
                        paymentTrans.Amount = (lPaymentAmount*-1);
                    }

                    // The transaction ID returned by the device is kept as the card reference on
                    // the saved line.
                    paymentTrans.CreditCardReference = sTransactionId;
                }
                else
                {
                    myReturn.Result = false;
                    myReturn.ResponseMessage = "Could not process credit card transaction !";
                    return myReturn;
                }
            }
            // The venue setting decides whether a payment is recorded under the tab's waiter or
            // under the signed-in user.
            var userIDToSave = SdlCache.ActiveVenue.AllocateSupervisorPaymentsToWaiter
                ? pPayment.PosTabUserID
                : pActiveUserID;
            // The line is saved with no account, reservation or product, as a cash sale, and with
            // its payment type passed as the payment ID.
            if (!SaveNewTransaction(ref paymentTrans,
                -1,
                -1,
                -1,
                paymentTrans.PaymentTypeID,
                true, userIDToSave))
            {
                // The failure message mentions the card whenever the line has a device ID above 0,
                // and is generic otherwise.
                if (paymentTrans.PaymentDeviceID > 0)
                {
                    myReturn.Result = false;
                    myReturn.ResponseMessage = "Could not process credit card transaction !";
                }
                else
                {
                    myReturn.Result = false;
                    myReturn.ResponseMessage = "Could not add a payment !";
                }

                return myReturn;
            }

            // Change kept by a card charge is saved as a gratuity using the payment's tip and tab
            // details.
            if (change > 0)
            {
                //Add Change To Wage
                addPaymentGratuity(paymentTrans, change, pPayment.PosTabUserID, pPayment.BuyerLPONumber, pPayment.TipUserID, pPayment.TipAccountID);
                
            }

            // An explicit gratuity is saved as its own expense line after the payment,
            // independently of any change gratuity above.
            if (pPayment.Gratuity > 0)
            {
                //Add Change To Wage
                addPaymentGratuity(paymentTrans, pPayment.Gratuity, pPayment.PosTabUserID, pPayment.BuyerLPONumber, pPayment.TipUserID, pPayment.TipAccountID);

            }
            return myReturn;

        }

        /// <summary>
        /// Turns the given payment model into a gratuity expense and saves it as a new line under
        /// the tip user or the tab's user. The tip goes to the explicit tip user, else the tip
        /// account, else the tab's user. The first gratuity tax entry is applied when it is active.
        /// </summary>
        private static bool addPaymentGratuity(SdhTransactionModel pTran, decimal pAmount, int pPosTabUserID, string pBuyerLPONumber, int pTipUserID, int pTipAccountID)
        {

            var tran = pTran;
            // Both tip targets are reset first so that at most one of them is set below.
            tran.Tip_UserID = -1;
            tran.Tip_AccountID = -1;
            if (pTipUserID > 0 || pTipAccountID > 0)
            {
                if (pTipUserID > 0)
                {
                    tran.Tip_UserID = pTipUserID;
                }
                else if (pTipAccountID > 0)
                {
                    tran.Tip_AccountID = Convert.ToInt32(pTipAccountID);
                    
                }
            }
            else
            {
                tran.Tip_UserID = pPosTabUserID;
            }

            // Type, comment and expense type are switched to gratuity so the saved line is an
            // expense instead of an income payment.
            tran.TransactionType = TransactionTypes.Expense;

            tran.Comments = SdlUtils.SdlExpenseType.GetExpenseTypeDescription((int)ExpenseTypeConsts.Gratuity);
            // The transaction ID is reset to -1 before the model goes to SaveNewTransaction as a
            // new line.
            tran.TransactionID = -1;

            // Clears the links copied from the payment so the gratuity is not tied to its levy,
            // payment type, product or card reference.
            tran.LevyID = tran.PaymentTypeID = tran.ProductID = -1;
            tran.CreditCardReference = string.Empty;
            tran.ExpenseTypeID = (int)ExpenseTypeConsts.Gratuity;

            // The levy-inclusive amount is zeroed and the quantity set to 1, so the gratuity is a
            // single line of pAmount.
            tran.AmountInclLevies = 0;


            tran.Amount = pAmount;
            tran.Quantity = 1;

            tran.DateEffective = Methods.GetCurrentDate();
            tran.IsPOSPrinted = true;

            //Tax calc
            List<TaxInfo> taxIDList = SdhTaxes.GetExpenseTaxInfos((int)ExpenseTypeConsts.Gratuity);
            // Only the first tax entry is used, and only when it is active; later entries are
            // never read.
            if (taxIDList != null)
            {
                for (int i = 0; i < taxIDList.Count; i++)
                {


                    if (i == 0)
                    {
                        if (taxIDList[i].mIsActive)
                        {
                            tran.Tax1ID = taxIDList[i].mTaxID;
                            bool isLongStay = false;
                            string labels = tran.TaxLabel;
                            // Tax is computed on the gratuity amount for today's date.
                            // CalculateTax also hands back the long-stay flag and the tax labels
                            // through its ref parameters.
                            tran.Tax1 = SdhTaxes.CalculateTax(ref isLongStay, tran.Amount, taxIDList[i].mTaxID, tran.ProductID, Methods.GetCurrentDate().Date, ref labels, tran.Quantity);
                            tran.Tax1Perc = taxIDList[i].mPercentage;
                            tran.IsLongStay = isLongStay;
                            tran.TaxLabel = labels;

                            // With a buyer LPO number and the ESD device setting checked here, the
                            // computed tax is taken out of the amount and zeroed. For example, 10
                            // with tax 1.5 becomes 8.5 with tax 0, and the label is reset to TAX.
                            if (!string.IsNullOrEmpty(pBuyerLPONumber) && SdlCache.Interfaces.ESDDeviceID == (int)ESDDevices.Quickpos)
                            {
                                tran.Amount = tran.Amount - tran.Tax1;
                                tran.Tax1 = 0;
                                tran.Tax1Perc = 0;
                                tran.TaxLabel = TaxLabels.TAX.ToString();
                            }


                        }
                    }
                }

            }
            // The user passed to the save is the tip user, or the tab's user when no tip user is
            // set.
            return SaveNewTransaction(ref tran, -1, -1, -1, -1, true, tran.Tip_UserID != -1 ? tran.Tip_UserID : pPosTabUserID);

        }



        /// <summary>
        /// Adds a gratuity expense line to a tab from a fixed amount or a percentage of the tab's
        /// current balance. It is taxed by the first gratuity tax entry when that is active, tipped
        /// to the chosen user or account or else the tab's user, and saved under the signed-in
        /// user. Failures are logged and rethrown wrapped.
        /// </summary>
        public static bool AddPOSGratuity(POSTenderedStruct pTendered, int pPosTabID, string pPosTerminalNo, int pActiveUserID )
        {
            try
            {
                var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Expense);
                lTran.Comments = SdlUtils.SdlExpenseType.GetExpenseTypeDescription((int)ExpenseTypeConsts.Gratuity);
                lTran.ExpenseTypeID = (int)ExpenseTypeConsts.Gratuity;

                // A positive amount wins; otherwise the percentage is applied to the balance, so
                // 10 percent of 85 gives 8.5.
                if (pTendered.Amount > 0)
                {
                    lTran.Amount = pTendered.Amount;
                }
                else
                {
                    lTran.Amount = getPercentageBalance(pTendered.Percentage, pPosTabID);
                }
                
                // Rounding is to 2 places with midpoints away from zero, so 8.555 becomes 8.56 and
                // -8.555 becomes -8.56.
                lTran.Amount = Math.Round(lTran.Amount, 2, MidpointRounding.AwayFromZero);
                lTran.PosTabID = pPosTabID;
                lTran.DateEffective = Methods.GetCurrentDate();

                //Tax calc
                List<TaxInfo> taxIDList = SdhTaxes.GetExpenseTaxInfos((int)ExpenseTypeConsts.Gratuity);
                if (taxIDList != null)
                {
                    for (int i = 0; i < taxIDList.Count; i++)
                    {


                        if (i == 0)
                        {
                            if (taxIDList[i].mIsActive)
                            {
                                lTran.Tax1ID = taxIDList[i].mTaxID;
                                bool isLongStay = false;
                                string labels = lTran.TaxLabel;
                                // This overload also passes the line's rate name ID, which the
                                // payment gratuity path does not.
                                lTran.Tax1 = SdhTaxes.CalculateTax(ref isLongStay, lTran.Amount, taxIDList[i].mTaxID, lTran.ProductID, Methods.GetCurrentDate().Date, ref labels, lTran.Quantity, false, lTran.RateNameID);
                                lTran.Tax1Perc = taxIDList[i].mPercentage;
                                lTran.IsLongStay = isLongStay;
                                lTran.TaxLabel = labels;

                            }
                        }
                    }

                }

                // This must run before the tip assignment, because the tab user it returns is the
                // fallback tip user.
                int chargedByUserID = SetChargedByUserID(ref lTran, pPosTabID, pActiveUserID);

                lTran.IsPOSPrinted = true;

                lTran.Tip_UserID = -1;
                lTran.Tip_AccountID = -1;
                // An explicit tip user beats a tip account; with neither, the tab's user receives
                // the tip.
                if (pTendered.TipUserID > 0)
                {
                    lTran.Tip_UserID = pTendered.TipUserID;
                }
                else if (pTendered.TipAccountID > 0)
                {
                    lTran.Tip_AccountID = pTendered.TipAccountID;
                }
                else
                {

                    lTran.Tip_UserID = chargedByUserID;
                }
                lTran.POSTerminalID = pPosTerminalNo;

                return SaveNewTransaction(ref lTran, -1, -1, -1, -1, true, pActiveUserID);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not add POS gratuity: ", ex);
                throw new Exception("Could not add POS gratuity", ex);

            }
        }


        /// <summary>
        /// Writes each item's message into the ProcessMessage of its transaction, one UPDATE per
        /// item over one connection. It stops at the first item whose update touches no row. It
        /// returns true only when every item was written, and an empty list compares 0 with 0 and
        /// returns true.
        /// </summary>
        public static bool UpdatePOSTransProcessMessage(List<POSProccessMessageStruct> pProccessList)
        {
            int lSaved = 0;

            try
            {
                string lSqlStatement =
                    "UPDATE SdTransactions SET ProcessMessage=@ProcessMessage WHERE TransactionID=@TransactionID";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    if (pProccessList != null && pProccessList.Count > 0)
                    {
                        for (int i = 0; i < pProccessList.Count; i++)
                        {
                            lDatabase.CreateCommand(lSqlStatement);

                            // The message passes through SQLStringPar before it is bound.
                            lDatabase.AddParameter("@ProcessMessage", DbType.String, SBase.Utils.SQLStringPar(pProccessList[i].Message, true), ParameterDirection.Input);

                            lDatabase.AddParameter("@TransactionID", DbType.String, pProccessList[i].TransactionID,
                                ParameterDirection.Input);

                            // Counting successes lets the final comparison detect an early stop,
                            // so writing 2 of 3 items returns false.
                            if (lDatabase.ExecuteNonQuery() <= 0) { break; } else { lSaved += 1; }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not update pos trans process messages: ", ex);
                throw new Exception("Could not update pos trans process messages", ex);
            }

            return lSaved == pProccessList.Count;
        }
        

        /// <summary>
        /// Adds a discount expense line to a tab from a fixed amount or a percentage of the tab
        /// balance, always stored as a negative amount and taxed when the discount expense type is
        /// taxable. After a successful save it marks the tab's lines printed through
        /// UpdateNonProductPOSPrinted and logs the discount, naming the supervisor when one
        /// overrode. The result is that marking step's outcome, or false when the save fails.
        /// </summary>
        public static bool AddPOSDiscount(POSTenderedStruct pTendered, int pPosTabID, string pPosTerminalNo, int pActiveUserID, string pReason, int pSuperUserID)
        {
            bool myReturn = false;

            try
            {
                var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Expense);
                // A given reason replaces the default discount description as the comment.
                lTran.Comments = !string.IsNullOrEmpty(pReason) ? pReason : SdlUtils.SdlExpenseType.GetExpenseTypeDescription((int)ExpenseTypeConsts.Discount);
                lTran.ExpenseTypeID = (int)ExpenseTypeConsts.Discount;

                lTran.Amount = pTendered.Amount*-1; 

                if (pTendered.Amount > 0)
                {
                    lTran.Amount = pTendered.Amount;
                }
                else
                {
                    lTran.Amount = getPercentageBalance(pTendered.Percentage, pPosTabID);
                }

                // Positive amounts are negated so the discount lowers the tab: 10 percent of 120
                // is 12, stored as -12.
                if (lTran.Amount > 0)
                {
                    lTran.Amount = lTran.Amount * -1;
                }

                // Rounding comes after negation; away from zero turns -2.345 into -2.35.
                lTran.Amount = Math.Round(lTran.Amount, 2, MidpointRounding.AwayFromZero);
                lTran.PosTabID = pPosTabID;
                lTran.DateEffective = Methods.GetCurrentDate();

                //Tax calc
                if (lTran.Amount != 0 && SdlCache.ExpenseTypes != null)
                {
                    foreach (SdlExpenseTypeModel lET in SdlCache.ExpenseTypes.Where(a => a.ExpenseTypeID == lTran.ExpenseTypeID).ToList())
                    {
                        List<TaxInfo> taxIDList = SdhTaxes.GetExpenseTaxInfos(lTran.ExpenseTypeID);

                        // A non-taxable discount type, or a missing tax list, leaves the tax
                        // fields untouched.
                        if (!lET.IsTaxable || taxIDList == null) { break; }

                        // The loop stops at the first active entry, but tax is applied only when
                        // that entry is the first in the list.
                        for (var i = 0; i < taxIDList.Count; i++)
                        {
                            if (taxIDList[i].mIsActive)
                            {
                                if (i == 0)
                                {
                                    lTran.Tax1ID = taxIDList[i].mTaxID;
                                    // This uses the two-argument CalculateTax overload on the
                                    // already negative amount.
                                    lTran.Tax1 = SdhTaxes.CalculateTax(lTran.Amount, taxIDList[i].mTaxID);
                                    lTran.Tax1Perc = taxIDList[i].mPercentage;
                                }
                                break;
                            }
                        }

                        break;
                    }


                }

                lTran.POSTerminalID = pPosTerminalNo;

                // This runs before saving so that ChargedByUserID is set on the line. The tab user
                // it returns is the user the save is recorded under.
                int chargedByUserID = SetChargedByUserID(ref lTran, pPosTabID, pActiveUserID);


                //Log Change
                if (SaveNewTransaction(ref lTran, -1, -1, -1, lTran.PaymentTypeID, true, chargedByUserID))
                {
                    //All Orignal transaction must be set to IsPOSPrinted = 1
                    myReturn = UpdateNonProductPOSPrinted(pPosTabID);

                    // A supervisor override only changes the log wording; the line is saved under
                    // the same user either way.
                    if (pSuperUserID > 0)
                    {
                        string lSuperUserFirstLastName = SdlUtils.SdlUser.GetUserFirstLastName(pSuperUserID);
                        ActivityLogsController.AddPosActivity("Discount added. Supervisor Override by " + lSuperUserFirstLastName, pPosTabID, pActiveUserID);
                    }
                    else
                    {
                        string lUserFirstLastName = SdlUtils.SdlUser.GetUserFirstLastName(pActiveUserID);
                        ActivityLogsController.AddPosActivity("Discount added by " + lUserFirstLastName, pPosTabID, pActiveUserID);
                    }

                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not add POS discount: ", ex);
                throw new Exception("Could not add POS discount", ex);
            }
            return myReturn;
        }

        /// <summary>
        /// Passes straight through to SdhTransaction.GetProductID.
        /// </summary>
        public static int GetProductIDFromPOSTransaction(int pTranID)
        {
            return SdhTransaction.GetProductID(pTranID);
        }

        /// <summary>
        /// Passes straight through to SdhTransaction.Load.
        /// </summary>
        public static SdhTransactionModel LoadPOSTransaction1(int pTransactionID)
        {
            return SdhTransaction.Load(pTransactionID);
        }
        

        /// <summary>
        /// Result of charging a product: the new line's ID, the display rows built for it, the
        /// modifier list echoed back, and whether the main line saved.
        /// </summary>
        public struct POSChargeResponse
        {
            public List<ModifierDetailsStruct> ModifierList { get; set; }
            public int TransID { get; set; }
            public List<POSTransactionModel> Transactions { get; set; }
            public bool Saved { get; set; }
        }

        /// <summary>
        /// Has the transaction generator price a product per person for the given guest counts and
        /// returns the charge lines it left in mChargeTransactions.
        /// </summary>
        public static List<SdhTransactionModel> GetPOSPerPersonPrice(PriceParamsStruct pParams)
        {
            var lTransGenerator = new SdhTransactionGenerate(pParams.ActiveTerminalID);
            lTransGenerator.GetPerPersonPrice(pParams.RateNameID, pParams.ProductID, pParams.EffectiveDate, pParams.Adults, pParams.Child1, pParams.Child2, pParams.Child3, pParams.ReservationID, pParams.CustomRateID, pParams.IsFromCasualSaleWizard, pParams.CategoryID, pParams.IsMainCategory);

            return lTransGenerator.mChargeTransactions;
        }

        /// <summary>
        /// Passes straight through to SdhTransaction.GetTransactions.
        /// </summary>
        public static List<SdhTransactionModel> GetPOSTransactions(List<int> pTranIDs)
        {
            return SdhTransaction.GetTransactions(pTranIDs);
        }

        /// <summary>
        /// Percentage of the tab's balance as read from the database, so a balance of 200 at 12.5
        /// gives 25.
        /// </summary>
        private static decimal getPercentageBalance(decimal pPercentage, int pPosTabID)
        {
            return TablesController.GetTabBalanceFromDatabase(pPosTabID) * pPercentage / 100;
        }

        /// <summary>
        /// Returns true when any of the given transactions on the tab has PosRateRuleApplied set. A
        /// non-positive tab ID or an empty list returns false without a query.
        /// </summary>
        public static bool TransactionRateRuleApplied(int pPosTabID, List<int> pTransIDs)
        {
            bool lResult = false;

            if (pPosTabID <= 0 || pTransIDs.Count <= 0)
            {
                return lResult;
            }

            try
            {


                // The integer IDs are joined with commas into the IN list, so [4, 9] becomes
                // IN(4,9).
                string lSqlStatement = "SELECT PosRateRuleApplied FROM SdTransactions WHERE PosTabID=" + pPosTabID.ToString() + " AND TransactionID IN(" + string.Join(",", pTransIDs.Select(x => x.ToString()).ToArray()) + ")";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    //Reading Transactions
                    lDatabase.CreateCommand(lSqlStatement);
                    using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                    {
                        // Reading stops at the first row with the flag set; the row order does not
                        // matter for a test of whether any row matches.
                        while (lDbDataReader.Read())
                        {
                            lResult = lDatabase.SQLGetBoolean(lDbDataReader, 0);

                            if (lResult)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not check if transaction Rate Applied: ", ex);
                throw new Exception("Could not check if transaction Rate Applied", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Finds the tab's user and, when the signed-in user differs, stamps ChargedByUserID on the
        /// line. Returns the tab's user, or the signed-in user when the tab has none.
        /// </summary>
        public static int SetChargedByUserID(ref SdhTransactionModel refTran, int pPosTabID, int pActiveUserID, bool pIsCancelling = false)
        {
            int lPosTabUserID = -1;

            try
            {
                string lSqlStatement = "SELECT UserID FROM SdPosTabs WHERE PosTabID=" + pPosTabID.ToString() + "";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    //Reading Transactions
                    lDatabase.CreateCommand(lSqlStatement);
                    using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                    {
                        // A missing tab or a non-positive UserID falls back to the signed-in user,
                        // which makes the two users equal and skips the stamp.
                        if (lDbDataReader.Read())
                        {
                            lPosTabUserID = lDatabase.SQLGetId(lDbDataReader, 0);
                        }

                        if (lPosTabUserID <= 0)
                        {
                            lPosTabUserID = pActiveUserID;
                        }
                    }
                }

                // With tab user 7 and signed-in user 9, ChargedByUserID becomes 9 for a new charge
                // and 7 when pIsCancelling is set, which edits also pass; both cases return 7.
                if (pActiveUserID != lPosTabUserID)
                {
                    //The signed in user is different. Set charged by column
                    if (pIsCancelling)
                    {
                        refTran.ChargedByUserID = lPosTabUserID;
                    }
                    else
                    {
                        refTran.ChargedByUserID = pActiveUserID;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not set charged by user: ", ex);
                throw new Exception("Could not set charged by user", ex);
            }

            return lPosTabUserID;
        }

        /// <summary>
        /// Marks the tab's lines printed through SdhTransaction and then returns true; a failure
        /// can only show up as an exception.
        /// </summary>
        public static bool UpdatePOSPrinted(int pPOSTabID)
        {
            SdlUtils.SdhTransaction.UpdatePOSPrinted(pPOSTabID);
            return true;
        }
        /// <summary>
        /// Applies a price, quantity, quantity-and-price or repeat edit to each listed transaction,
        /// recalculates amount and tax, saves through EditTransaction and logs an activity for each
        /// saved line. For lines that were already printed, a quantity change also adjusts stock or
        /// records a stock loss. The return value is lSaved as left by the lines processed.
        /// </summary>
        public static bool EditPOSTransactions(POSEditTransStruct pTendered, bool pUpdateStock, int pActiveUserID)
        {
            string transLog = "";
            decimal lAmount = 0;
            decimal lPercentage = 0;
            bool lSaved = false;

            try
            {
                if (pTendered.TranIDs != null && pTendered.TranIDs.Count > 0)
                {
                    foreach (var lTranID in pTendered.TranIDs)
                    {
                        if (lTranID > 0)
                        {
                            lAmount = pTendered.Tendered.Amount;
                            lPercentage = pTendered.Tendered.Percentage;
                            // A quantity edit to zero or less is skipped for lines charged as
                            // doubles; every other edit goes ahead.
                            if (!pTendered.IsQty || pTendered.NewVal > 0 || !IsPOSDouble(lTranID))
                            {
                                SdhTransactionModel lTran = SdlUtils.SdhTransaction.Load(lTranID);
                                if (lTran.ReturnedType == ReturnedTypes.None)
                                {
                                    // For normal lines, a request with both amount and percentage
                                    // negative ends the whole loop, so later IDs are left
                                    // unedited.
                                    if (pTendered.Tendered.Amount < 0 && pTendered.Tendered.Percentage < 0)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // Returned lines carry negative prices, so the requested
                                    // amount is negated to match them.
                                    lAmount = lAmount*-1;
                                }


                                var lQty = lTran.Quantity;
                                // Current per-unit price: the levy-inclusive amount divided by the
                                // quantity when it is positive, so 33 over 3 gives 11; otherwise
                                // the stored unit price.
                                var lTotal = lTran.AmountInclLevies <= 0 ? lTran.UnitPrice : lTran.AmountInclLevies/lTran.Quantity;
                                var lNeg = (lTotal < 0);

                                // Price edits replace the unit price with the requested amount;
                                // pure quantity edits keep the current one.
                                if (pTendered.IsQty == false || pTendered.IsQtyAndPrice)
                                {
                                    lTotal = lAmount;
                                }

                                // For quantity edits the percentage field carries the new
                                // quantity, truncated to short, so 4.0 sets quantity 4; zero keeps
                                // the old quantity.
                                if ((short)lPercentage != 0)
                                {
                                    lTran.Quantity = (short)lPercentage;
                                }

                                // Sign rules: a negative original price stays negative, and a
                                // positive original on a line that is not returned stays positive,
                                // so -5 entered on a line priced 5 becomes 5.
                                if (lNeg && lTotal > 0)
                                {
                                    lTotal = lTotal*-1;
                                }

                                if (!lNeg && lTotal < 0 && lTran.ReturnedType == ReturnedTypes.None)
                                {
                                    lTotal = lTotal*-1;
                                }


                                // The amount is quantity times unit price, for example 4 x 11 =
                                // 44, and tax is recomputed from it with the line's existing tax
                                // ID.
                                lTran.Amount = lTran.Quantity*lTotal;
                                lTran.UnitPrice = lTotal;
                                lTran.Tax1 = SdlUtils.SdhTaxes.CalculateTax(lTran.Amount, lTran.Tax1ID);

                                // Expense-type returns also record the cost price as the negated
                                // unit price.
                                if (lTran.ReturnedType == ReturnedTypes.Expense)
                                {
                                    lTran.CostPrice = lTotal*-1;
                                }

                                if (pTendered.IsQtyAndPrice)
                                {
                                    transLog = " - Price and Qty changed";
                                }
                                else if(pTendered.IsRepeat)
                                {
                                    transLog = " - Product ";
                                }
                                else if (pTendered.IsQty)
                                {
                                    transLog = " - Qty changed";
                                }
                                else
                                {
                                    transLog = " - Price Override";
                                }

                                // Unprinted lines are only edited, and lSaved takes the edit's
                                // Saved flag.
                                if (!lTran.IsPOSPrinted)
                                {
                                    // Cancelling mode sets ChargedByUserID to the tab's user when
                                    // the signed-in user differs.
                                    SetChargedByUserID(ref lTran, pTendered.PosTabID, pActiveUserID, true);
                                    lTran = SdlUtils.SdhTransaction.EditTransaction(lTran, transLog, pActiveUserID, false, pTendered.SupervisorUserID);
                                    lSaved = lTran.Saved;
                                }
                                else
                                {
                                    // Printed lines are edited the same way, and after a
                                    // successful save their stock is adjusted for quantity changes
                                    // on product lines.
                                    SetChargedByUserID(ref lTran, pTendered.PosTabID, pActiveUserID, true);
                                    lTran = SdlUtils.SdhTransaction.EditTransaction(lTran, transLog, pActiveUserID, false, pTendered.SupervisorUserID);

                                    if (lTran.Saved)
                                    {
                                        lSaved = true;

                                        if (lTran.IsPOSPrinted)
                                        {
                                            if (pTendered.IsQtyAndPrice || pTendered.IsQty)
                                            {
                                                if (lTran.ProductID > 0)
                                                {
                                                    if (pUpdateStock)
                                                    {
                                                        // Stock moves by the old quantity minus the new one:
                                                        // going from 3 to 5 passes -2, and going from 5 to 3
                                                        // passes 2.
                                                        SdlUtils.SdhProduct.UpdateStockOnHand(lTran.ProductID, lTran.StorageAreaID, (lQty - lTran.Quantity), (lQty - lTran.Quantity), false, pActiveUserID);
                                                    }
                                                    else
                                                    {
                                                        // Without a stock update, the line's new quantity is
                                                        // recorded as a stock loss, with the edit
                                                        // description as the reason.
                                                        SdlUtils.StockLoss.Save(new StockLossModel { TransactionID = lTran.TransactionID, ProductID = lTran.ProductID, StorageAreaID = lTran.StorageAreaID, SalesDepartmentID = lTran.SalesDepartmentID, PosTabID = lTran.PosTabID, Quantity = lTran.Quantity, Reason = transLog });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Activity is logged for each saved line. A supervisor override
                                // names the supervisor and the product, and repeat edits get their
                                // own wording.
                                if (lSaved)
                                {
                                    if (pTendered.SupervisorUserID > 0)
                                    {
                                        string lSupUserFullName = SdlUtils.SdlUser.GetUserFirstLastName(
                                            pTendered.SupervisorUserID);
                                        if (pTendered.IsRepeat)
                                        {
                                            ActivityLogsController.AddPosActivity("Table: " + pTendered.PosTabID.ToString() + " - Product " + SdlUtils.SdhProduct.GetProduct(lTran.ProductID).Name + " repeated. Supervisor Override by " + lSupUserFullName + ".", pTendered.PosTabID, pActiveUserID);
                                        }
                                        else
                                        {
                                            ActivityLogsController.AddPosActivity(transLog + " on product " + SdlUtils.SdhProduct.GetProduct(lTran.ProductID).Name + ". Supervisor Override by " + lSupUserFullName, pTendered.PosTabID, pActiveUserID);
                                        }
                                    }
                                    else
                                    {
                                        ActivityLogsController.AddPosActivity(transLog, pTendered.PosTabID, pActiveUserID);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not edit POS transactions: ", ex);
                throw new Exception("Could not edit POS transactions", ex);
            }

            return lSaved;
        }

        /// <summary>
        /// Reads the IsPOSDouble flag of one transaction, giving false when no row matches.
        /// </summary>
        public static bool IsPOSDouble(int pTranID)
        {
            bool lResult = false;

            try
            {
                var lSqlStatement = "SELECT IsPOSDouble FROM SdTransactions (NOLOCK) WHERE TransactionID=" + pTranID.ToString() + "";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSqlStatement);
                    using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                    {
                        if (lDbDataReader.Read())
                        {
                            lResult = lDatabase.SQLGetBoolean(lDbDataReader, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not check pos double: ", ex);
                throw new Exception("Could not check pos double", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Moves a tab's unprepaid lines that are not yet on a reservation to the reservation or
        /// account described by pReserTag, then records the target on the tab and closes it with a
        /// descriptive name. The tab is closed even when there were no lines to move, and the
        /// result is whether the close saved.
        /// </summary>
        public static async Task<bool> TransferPOSTransToRoom(int pPosTabID, int pActiveUserID, string pLordaliaAPI, ReserTagInfo pReserTag)
        {

            try
            {
                List<SdhTransactionModel> lTransList = new List<SdhTransactionModel>();

                // Lines are loaded in transaction ID order, so they transfer in the order they
                // were created.
                lTransList = SdlUtils.SdhTransaction.LoadTransactions(" WITH (NOLOCK) WHERE SdTransactions.PosTabID=" + pPosTabID.ToString() + " AND IsPrePaid=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND SdTransactions.ReservationID IS NULL ORDER BY SdTransactions.TransactionID ASC");
                var lResType = string.Empty;

                // With a reservation, the tag decides between conference and accommodation. For an
                // account, the choice depends on which of the two applications this device may
                // run: "Conf" is used only when conference is allowed and accommodation is not.
                if (pReserTag.ResID > 0)
                {
                    lResType = pReserTag.IsConference ? "Conf" : "Acc";
                }
                else
                {
                    lResType = (Devices.MayExecuteApp(SdlConsts.ExecutableConsts.Conference) &&
                                !Devices.MayExecuteApp(SdlConsts.ExecutableConsts.Accomodation))
                        ? "Conf"
                        : "Acc";
                }

                if (lTransList != null && lTransList.Count > 0)
                {
                    if (pReserTag.ResID > 0)
                    {
                        // A reservation transfer goes through the tag's account when it has one
                        // and through its contact otherwise; the side not used is passed as -1.
                        if (pReserTag.AccountID > 0)
                        {
                            SdlUtils.SdhTransaction.TransferPOSTrans(new List<int>(), -1, pReserTag.AccountID, pReserTag.ResID,
                                pActiveUserID, false, -1, lResType, lTransList);
                        }
                        else
                        {

                            SdlUtils.SdhTransaction.TransferPOSTrans(new List<int>(), pReserTag.ContactID, -1, pReserTag.ResID,
                                pActiveUserID, false, -1, lResType, lTransList);
                        }
                    }
                    else //Is Account
                    {
                        // With no reservation ID the tag is an account, and the lines go straight
                        // to that account.
                        SdlUtils.SdhTransaction.TransferToAccount(new List<int>(), pReserTag.AccountID, pActiveUserID, false, false, -1, lResType,
                            lTransList);
                    }
                }

                SdhPosTabModel lTab = SdlUtils.SdhPosTab.Load(pPosTabID);
                // The target IDs are written onto the tab model that is handed to CloseTable.
                lTab.AccountID = pReserTag.AccountID;
                lTab.ExternalReservationID = pReserTag.ResID;

                // Tab name examples: reservation 5120 gives "Closed to reservation : folio# 5120",
                // and an account named " Bar Tab " gives "Closed to account : Bar Tab".
                string lTabName = "Closed to reservation";
                if (pReserTag.ResID > 0)
                {
                    lTabName = "Closed to reservation : folio# " + pReserTag.ResID;
                }
                else
                {
                    //It is account
                    lTabName = "Closed to account : " + pReserTag.Name.Trim();

                }

                // Closing is awaited, and its Saved flag becomes the method's result.
                TableSaveStruct lSaveStruct = await TablesController.CloseTable(lTab, pActiveUserID, lTabName, pLordaliaAPI);

                return lSaveStruct.Saved;


            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not close to reservation: ", ex);
                throw new Exception("Could not close to reservation", ex);
            }

        }




        /// <summary>
        /// Lists a tab's uncancelled lines as TranTag entries. TranID is the line, ResID is taken
        /// from Room_ProductID (the room allocation) and AlreadyLinkResID from ReservationID. A
        /// non-positive tab ID gives an empty list, and prepaid lines can be left out.
        /// </summary>
        private static List<TranTag> getTranIDs(int pPosTabID, bool ExludePrePaid)
        {
            var lTags = new List<TranTag>();

            try
            {
                if (pPosTabID > 0)
                {
                    string lSqlStatement = "SELECT TransactionID,Room_ProductID,ReservationID FROM SdTransactions WHERE PosTabID=" + pPosTabID.ToString() +
                                           " AND Cancel_TransactionID IS NULL";

                    if (ExludePrePaid)
                    {
                        lSqlStatement = lSqlStatement + " AND IsPrePaid=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false);
                    }

                    using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        //Reading Transactions
                        lDatabase.CreateCommand(lSqlStatement);
                        using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                        {
                            while (lDbDataReader.Read())
                            {
                                // TranTag is a struct local declared without new, so each of its
                                // fields must be assigned before it is added.
                                TranTag lTag;
                                lTag.TranID = lDatabase.SQLGetId(lDbDataReader, 0);
                                lTag.ResID = lDatabase.SQLGetId(lDbDataReader, 1);
                                lTag.AlreadyLinkResID = lDatabase.SQLGetId(lDbDataReader, 2);
                                lTags.Add(lTag);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the transactions", ex);
            }

            return lTags;
        }

        //These will be credited journals
        public static bool MarkTransactionsAsReturns(List<int> pTransIDs, int pActiveUserID)
        {
            // Marks each listed product line as returned and skips recipe products and lines whose
            // product does not load. Returns true when at least one edit saved, and false for a
            // null or empty list.
            bool lSaved = false;

            if (pTransIDs == null || pTransIDs.Count <= 0)
            {
                return lSaved;
            }

            try
            {
                foreach (int lTransID in pTransIDs)
                {
                    SdhTransactionModel lTran1 = SdhTransaction.Load(lTransID);

                    var lProduct = SdlUtils.SdhProduct.GetProduct(lTran1.ProductID);
                    if (lProduct != null && !lProduct.IsRecipe)
                    {
                        // Levies are folded into the line's own amount and the levy-inclusive
                        // amount is cleared, so 20 with a levy of 2 becomes 22 with
                        // AmountInclLevies 0.
                        lTran1.Amount = addLevyAmountToTotal(lTran1.TransactionID, lTran1.Amount);
                        lTran1.AmountInclLevies = 0;
                        lTran1.ReturnedType = ReturnedTypes.Returned;
                        lTran1.ReturnedDate = Methods.GetCurrentDate();
                        // IsPOSPrinted is cleared, the comment gains " (R)" and the cost price
                        // takes the product's last price before the edit is saved.
                        lTran1.IsPOSPrinted = false;
                        lTran1.ReturnedReason = "";
                        lTran1.Comments = lTran1.Comments + " (R)";
                        lTran1.CostPrice = SdlUtils.SdhProduct.GetProductLastPrice(lTran1.ProductID);
                        lTran1 = SdlUtils.SdhTransaction.EditTransaction(lTran1, " - Marked as Returned", pActiveUserID, false, true, -1, false);


                        if (lTran1.Saved)
                        {
                            lSaved = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not mark return transactions", ex);
            }

            return lSaved;
        }

        /// <summary>
        /// Transfers each unprepaid line that has a room allocation but no reservation yet to its
        /// allocated reservation, then closes the tab if it is open. Returns true only when that
        /// close saves; an already closed tab or a non-positive ID gives false.
        /// </summary>
        public static async Task<bool> TransferPOSTransDirectlyToRoom(int pPosTabID, int pActiveUserID, string pLordaliaAPI)
        {
            if (pPosTabID <= 0)
            {
                return false;
            }

            try
            {


                SdhPosTabModel lTab = SdlUtils.SdhPosTab.Load(pPosTabID);


                // Prepaid lines are excluded, so they stay on the tab.
                var lTags = getTranIDs(pPosTabID, true);



                foreach (var lTran in lTags)
                {
                    // ResID holds Room_ProductID, the value AllocateTransDirectlyToRoom writes.
                    // Lines already linked to a reservation are not transferred a second time.
                    if (lTran.TranID > 0 && lTran.ResID > 0 && lTran.AlreadyLinkResID <= 0)
                    {
                        SdlUtils.SdhTransaction.TransferToReservation(lTran.TranID, lTran.ResID, pActiveUserID, -1);
                    }
                }


                // The lines are transferred first, so an already closed tab still has its lines
                // moved but returns false.
                if (!lTab.Closed)
                {
                    TableSaveStruct lSaveStruct = await TablesController.CloseTable(lTab, pActiveUserID, "Closed to multiple reservations", pLordaliaAPI);
                    if (lSaveStruct.Saved)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not transfer transactions to multiple reservations: ", ex);
                throw new Exception("Could not transfer transactions to multiple reservations", ex);
            }

            return false;
        }

        /// <summary>
        /// Loads a tab's uncancelled lines, optionally only those not yet printed. It never returns
        /// null, and a non-positive tab ID gives an empty list.
        /// </summary>
        public static List<SdhTransactionModel> GetPosUnprocessedTransactions(bool pOnlyUnProcessed, int pPosTabID)
        {
            var Transactions = new List<SdhTransactionModel>();

            if (pPosTabID <= 0)
            {
                return Transactions;
            }

            try
            {
                String lTransWhereClause = "WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL";

                if (pOnlyUnProcessed)
                {
                    lTransWhereClause = lTransWhereClause + " AND IsPOSPrinted=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false);
                }

                Transactions = SdlUtils.SdhTransaction.LoadTransactions(lTransWhereClause);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not get pos unprecessed transactions: ", ex);
                throw new Exception("Could not get pos unprecessed transactions", ex);
            }

            return Transactions != null ? Transactions : new List<SdhTransactionModel>();
        }

        /// <summary>
        /// True when none of the tab's uncancelled lines lacks a room allocation, which includes a
        /// tab with no lines. Non-positive IDs give false.
        /// </summary>
        public static bool AllPOSTransactionsAllocated(int pPosTabID)
        {
            if (pPosTabID <= 0)
            {
                return false;
            }

            try
            {
                String lTransWhereClause = "WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND Room_ProductID IS NULL";
                int lCount = SBase.Utils.CountRows(
                        "SdTransactions",
                        lTransWhereClause);
                return lCount <= 0;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not check if pos transactions were allocated: ", ex);
                throw new Exception("Could not check if pos transactions were allocated", ex);
            }
        }

        /// <summary>
        /// Allocates each unallocated, uncancelled line of the tab to the given reservation by
        /// setting Room_ProductID and saving the edit. It returns true once the loop finishes,
        /// whatever each edit reported, and false for non-positive IDs.
        /// </summary>
        public static bool AllocateTransDirectlyToRoom(int pResID, int pPosTabID, int pActiveUserID)
        {
            if (pResID <= 0)
            {
                return false;
            }

            try
            {
                List<int> lResIDList = new List<int>();
                lResIDList.Add(pResID);

                if (pPosTabID <= 0)
                {
                    return false;
                }

                List<SdhTransactionModel> lTransList = SdhTransaction.LoadTransactions("WHERE PosTabID=" + pPosTabID.ToString() + " AND Cancel_TransactionID IS NULL AND Room_ProductID IS NULL");
                foreach (SdhTransactionModel lTran in lTransList)
                {
                    lTran.Room_ProductID = pResID;
                    SdlUtils.SdhTransaction.EditTransaction(lTran, "Allocated to room", pActiveUserID, false, -1);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not allocate pos transactions to room: ", ex);
                throw new Exception("Could not allocate pos transactions to room", ex);
            }

            return true;
        }

        /// <summary>
        /// A line counts as having modifiers when its POS comment starts with "*", the prefix
        /// buildModifierStr writes for modifier text, or when any uncancelled line names it as
        /// Modifier_TransactionID.
        /// </summary>
        public static bool TransactionHasModifiers(SdhTransactionModel pTran)
        {
            if (pTran.POSComment.StartsWith("*"))
            {
                return true;
            }

            var lCount = SBase.Utils.CountRows(
                    "SdTransactions",
                    "WHERE Cancel_TransactionID IS NULL AND Modifier_TransactionID="+ SBase.Utils.SQLSetIdStr(pTran.TransactionID)+"");

            return lCount > 0;
        }

        /// <summary>
        /// Saves an edited repeat line with ChargedByUserID set in cancelling mode, then logs the
        /// repeat. The log names the product, or the line comment when the product does not load,
        /// and names the supervisor when one overrode.
        /// </summary>
        public static bool EditRepeatTransaction(SdhTransactionModel pTran, int pPosTabID, int pActiveUserID, int pSuperUserID)
        {
            bool lSaved = false;
            try
            {
                SetChargedByUserID( ref pTran, pPosTabID, pActiveUserID, true);
                pTran = SdlUtils.SdhTransaction.EditTransaction(pTran, "Qty changed", pActiveUserID);
                lSaved = pTran.Saved;

                if (lSaved)
                {
                    SdhProductModel lProduct = SdlUtils.SdhProduct.GetProduct(pTran.ProductID);
                    string lAddedMsg = "";

                    if (pSuperUserID > 0)
                    {
                        string lSuperUserFirstLastName = SdlUtils.SdlUser.GetUserFirstLastName(pSuperUserID);
                        if (lProduct != null)
                        {
                            lAddedMsg = "Table : " + pPosTabID + " - Product " + lProduct.Name + " Repeated. Supervisor Override by " + lSuperUserFirstLastName + ".";
                        }
                        else
                        {
                            lAddedMsg = "Table : " + pPosTabID + " - " + pTran.Comments + " Repeated. Supervisor Override by " + lSuperUserFirstLastName + ".";
                        }

                        ActivityLogsController.AddPosActivity(lAddedMsg, pPosTabID, pActiveUserID);
                    }
                    else
                    {
                        string lUserFirstLastName = SdlUtils.SdlUser.GetUserFirstLastName(pActiveUserID);
                        if (lProduct != null)
                        {
                            lAddedMsg = "Table : " + pPosTabID + " - Product " + lProduct.Name + " Repeated.";
                        }
                        else
                        {
                            lAddedMsg = "Table : " + pPosTabID + " - " + pTran.Comments + " Repeated.";
                        }

                        ActivityLogsController.AddPosActivity(lAddedMsg, pPosTabID, pActiveUserID);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not edit a repeat transaction: ", ex);
                throw new Exception("Could not edit a repeat transaction", ex);
            }

            return lSaved;
        }
        
        /// <summary>
        /// Handles returned stock line by line. Items brought back go back into stock, recipes
        /// through their ingredients, and get their return reason; other items are written off as a
        /// stock loss with the reason "Returned". After that, each line is flagged StockUpdated and
        /// IsStockProcessed.
        /// </summary>
        public static bool DoPOSReturns(List<POSReturnStock> pReturns, int pActiveUserID, int pPosTerminalID)
        {
            bool myReturn = false;
            if (pReturns == null || pReturns.Count <= 0)
            {
                return myReturn;
            }

            try
            {
                foreach (POSReturnStock lReturn in pReturns)
                {
                    var lTran = SdlUtils.SdhTransaction.Load(lReturn.TransID);

                    if (lReturn.BringBack)
                    {
                        SdhProductModel lProduct = SdlUtils.SdhProduct.GetProduct(lTran.ProductID);

                        // A line whose product does not load is neither restocked nor given a
                        // reason, but it is still flagged below.
                        if (lProduct != null)
                        {
                            if (lProduct.IsRecipe)
                            {
                                UpdateRecipeStockOnHand(lTran.StorageAreaID, lTran.Quantity, lProduct.ProductID, false, pActiveUserID, pPosTerminalID, lTran.TransactionID);
                            }
                            else
                            {
                                // The line's positive quantity is passed at its cost price and
                                // linked to the transaction, as the recipe path does when it is
                                // not deducting.
                                SdlUtils.SdhProduct.UpdateStockOnHand(lTran.ProductID, lTran.StorageAreaID, lTran.Quantity, lTran.Quantity, false, pActiveUserID, lTran.CostPrice, "", "", lTran.TransactionID);
                            }
                            updateTransactionReturnReason(lTran.TransactionID, lReturn.ReturnReason);
                        }
                    }
                    else
                    {
                        SdlUtils.StockLoss.Save(new StockLossModel { TransactionID = lTran.TransactionID, ProductID = lTran.ProductID, StorageAreaID = lTran.StorageAreaID, SalesDepartmentID = lTran.SalesDepartmentID, PosTabID = lTran.PosTabID, Quantity = lTran.Quantity, Reason = "Returned" });
                    }
                    //No matter what once stock has been taken, or once a stock loss
                    SdlCache.GetDataSet("UPDATE SdTransactions SET StockUpdated=" + DatabaseHandler.SQLBoolean(true) + ", IsStockProcessed=" + DatabaseHandler.SQLBoolean(true) + " WHERE TransactionID=" + lTran.TransactionID);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not do returns: ", ex);
                throw new Exception("Could not do returns", ex);
            }
            return myReturn;
        }

        /// <summary>
        /// Stores the return reason on one transaction, with the text bound as a parameter; null
        /// becomes an empty string. Returns true when a row was updated.
        /// </summary>
        private static bool updateTransactionReturnReason(int pTranID, string pReason)
        {
            bool lSaved = false;

            try
            {
                string lSqlStatement;

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lSqlStatement = "UPDATE SdTransactions SET ReturnedReason = @ReturnedReason WHERE TransactionID = " + pTranID.ToString();

                    lDatabase.CreateCommand(lSqlStatement);
                    lDatabase.AddParameter("@ReturnedReason", DbType.String, pReason ?? "", ParameterDirection.Input);

                    if (lDatabase.ExecuteNonQuery() > 0)
                    {
                        lSaved = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not update transaction returned description: ", ex);
                throw new Exception("Could not update transaction returned description", ex);
            }
            return lSaved;
        }

        /// <summary>
        /// Saves a non-zero refund as an expense line through SaveNewRefund, with the payment
        /// type's description as the comment. The amount's sign is kept as given, and a zero amount
        /// saves nothing and returns false.
        /// </summary>
        public static bool AddPOSRefund(POSRefundStruct pRefund)
        {
            bool myReturn = false;

            try
            {
                if (pRefund.Amount != 0) //Not refunding 0
                {
                    var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Expense);
                    lTran.Amount = pRefund.Amount;
                    lTran.PosTabID = pRefund.PosTabID;
                    lTran.POSTerminalID = pRefund.PosTerminalID;
                    lTran.IsPOSPrinted = true;
                    lTran.PaymentTypeID = pRefund.PaymentTypeID;
                    lTran.DateEffective = Methods.GetCurrentDate();
                    lTran.DateCreated = Methods.GetCurrentDate();
                    lTran.TerminalID = pRefund.TerminalID;
                    lTran.IsExpense = true;
                    lTran.Comments = SdlUtils.SdlPaymentType.GetPaymentTypeDescription(pRefund.PaymentTypeID);

                    myReturn = SdlUtils.SdhTransaction.SaveNewRefund(lTran, -1, -1, -1, pRefund.PaymentTypeID, true, pRefund.ActiveUserID).Saved;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not do returns: ", ex);
                throw new Exception("Could not do returns", ex);
            }
            return myReturn;
        }

        /// <summary>
        /// Builds one discount expense line for each modifier rule, with charged-by set, and
        /// returns them without saving anything.
        /// </summary>
        public static List<SdhTransactionModel> ChargeRateRuleDiscount(List<ModifierRuleModel> pRules, int pProductID, int pRateNameID, int pPosTabID, string pTerminalNo, int pActiveUserID)
        {

            var lRetTransactions = new List<SdhTransactionModel>();

            try
            {
                // Falls back to the venue's default rate name when none is given.
                int lRateNameID = pRateNameID > 0 ? pRateNameID : SdlCache.ActiveVenue.DefaultRateNameID;

                for (int i = 0; i < pRules.Count; i++)
                {

                    SdhTransactionModel lDiscount;
                    lDiscount = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID,
                        TransactionTypes.Expense);
                    lDiscount.ExpenseTypeID = (int)ExpenseTypeConsts.Discount;
                    lDiscount.DateEffective = Methods.GetCurrentDate();
                    lDiscount.Comments = "Discount on modifiers";
                    lDiscount.ModifierRuleID = pRules[i].ModifierRuleID;
                    lDiscount.PosTabID = pPosTabID;
                    lDiscount.POSTerminalID = pTerminalNo;
                    lDiscount.IsPOSPrinted = true;
                    lDiscount.Quantity = 1;

                    //Add rule discount
                    //4 Addition of extra value
                    if (pRules[i].ModifierRuleID == 4)
                    {
                        // Rule 4 discounts a fixed value, so a ReplaceValueY of 2.5 gives -2.5.
                        lDiscount.Amount = ((-1) * Convert.ToDecimal(pRules[i].ReplaceValueY));
                    }
                    else
                    {
                        // Other rules discount a percentage of today's product price: a price of
                        // 12 with a ReplaceValueY of 25 gives -12 * 25 / 100 = -3.
                        decimal lProductPrice = getProductPrice(pProductID, lRateNameID);
                        lDiscount.Amount = ((-1) * lProductPrice * Convert.ToDecimal(pRules[i].ReplaceValueY) / 100);

                    }

                    // Discount lines built here carry no tax.
                    lDiscount.Tax1 = 0;
                    lDiscount.Tax1Perc = 0;

                    SetChargedByUserID(ref lDiscount, pPosTabID, pActiveUserID);

                    lRetTransactions.Add(lDiscount);

                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not charge rate rule discounts: ", ex);
                throw new Exception("Could not charge rate rule discounts", ex);

            }

            return lRetTransactions;
        }
        
        /// <summary>
        /// Charges one product to a tab. It works out quantity and price (doubles, staff pricing,
        /// returns), the description, category, promotional value and tax, saves the line, then
        /// saves any attached lines linked to it. Returns the new ID, the display rows and the
        /// modifier list. Errors while building the description are logged and passed over; others
        /// are logged and rethrown.
        /// </summary>
        public static POSChargeResponse ChargePOSTransactionProduct(POSProductChargeStruct pProductChargeStruct)
        {
            var lret = new POSChargeResponse
            {
                ModifierList = new List<ModifierDetailsStruct>(),
                TransID = -1,
                Transactions = new List<POSTransactionModel>(),
                Saved = false
            };

            var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID,
                        TransactionTypes.Income);

            try
            {
                // The terminal's rate name is used, else the venue default; a staff account may
                // replace it below.
                int lRateNameID = pProductChargeStruct.Terminal.RateNameID > 0 ? pProductChargeStruct.Terminal.RateNameID : SdlCache.ActiveVenue.DefaultRateNameID;
                lTran.POSComment = pProductChargeStruct.TranComment;
                // Quantity defaults to 1 when it is zero or negative.
                lTran.Quantity = (short)(pProductChargeStruct.Qty <= 0 ? 1 : pProductChargeStruct.Qty);

                //Keep Track of sub category zoning
                lTran.SubCategoryID = pProductChargeStruct.SubCategoryID;

                //Step 1: Check if it is to be charged as a double on POS
                if (pProductChargeStruct.ChargeAsDouble)
                {
                    // For doubles with rate rule 2 and more than one unit, the quantity is first
                    // halved by integer division and then doubled, so 3 becomes 1 and then 2;
                    // otherwise 3 becomes 6. The price is doubled in both cases.
                    if (pProductChargeStruct.PosRateRuleID == 2 && pProductChargeStruct.Qty > 1)
                    {
                        lTran.Quantity = (short)(lTran.Quantity / 2);
                    }

                    lTran.Quantity = (short)(lTran.Quantity * 2);
                    lTran.IsPOSDouble = true;
                    pProductChargeStruct.Price = pProductChargeStruct.Price * 2;
                }

                //Step 2: Determine the price applicable to the customer     
                if (pProductChargeStruct.Price != 0)
                {
                    //If Account is a staff account charge staff amount
                    if (pProductChargeStruct.TableAccountID > 0)
                    {

                        // Staff accounts switch to the staff account's rate name and a staff price
                        // from EmployeeAccountsController.
                        SdlAccountModel lAccount = SdlUtils.SdlAccount.Load(pProductChargeStruct.TableAccountID);

                        if (lAccount.AccountTypeID == (int) AccountTypes.Staff)
                        {
                            sPosAccount lStaffPosAccount = lAccount.StaffPosAccount;
                            lRateNameID = lStaffPosAccount.RateNameID;

                            //Get staff amount
                            pProductChargeStruct.Price = EmployeeAccountsController.GetStaffAmount(
                                pProductChargeStruct.ProductID, pProductChargeStruct.Price, lTran.Quantity,
                                pProductChargeStruct.PosTabID, lTran.StorageAreaID);
                        }
                    }
                }
                else if (pProductChargeStruct.ModifierList != null && pProductChargeStruct.ModifierList.Count > 0)
                {
                    //Initialize all prices to zero
                    for (int i = 0; i < pProductChargeStruct.ModifierList.Count; i++)
                    {
                        // A zero-priced product zeroes its modifiers' positive prices; each
                        // element is copied, changed and written back into the list.
                        var lMod = pProductChargeStruct.ModifierList[i];
                        if (lMod.Price > 0)
                        {
                            var lNewMod = pProductChargeStruct.ModifierList[i];
                            lNewMod.Price = 0;
                            pProductChargeStruct.ModifierList[i] = lNewMod;
                        }
                    }

                }
                //End Else .. If pPrice <> 0
                lTran.Amount = pProductChargeStruct.ReturnedType != ReturnedTypes.None ? pProductChargeStruct.Price * -1 : pProductChargeStruct.Price;
                // Lines that are not returned get the smallest SqlDateTime value as ReturnedDate;
                // returned lines get the current date.
                lTran.ReturnedDate = pProductChargeStruct.ReturnedType == ReturnedTypes.None ? System.Data.SqlTypes.SqlDateTime.MinValue.Value : Methods.GetCurrentDate();
                lTran.ReturnedType = pProductChargeStruct.ReturnedType;
                lTran.ProductID = pProductChargeStruct.ProductID;
                lTran.CategoryID = pProductChargeStruct.CategoryID;
                lTran.Barcode = pProductChargeStruct.Barcode;
                if (!String.IsNullOrEmpty(pProductChargeStruct.Barcode))
                {
                    // A scanned barcode may map to its own sales category for this terminal, which
                    // then replaces the category used for tax.
                    int lBCSalesCatID = SdlUtils.SdhProduct.GetBarcodeSalesCategory(pProductChargeStruct.Product.ProductID, pProductChargeStruct.Terminal.PosterminalID);
                    if (lBCSalesCatID > 0)
                    {
                        lTran.CategoryID = lBCSalesCatID;
                    }

                }
                lTran.POSRateRuleID = pProductChargeStruct.PosRateRuleID;
                lTran.POSRateRuleLinkID = pProductChargeStruct.POSRateRuleLinkID;

                //Check if the rate rule has already been applied for promo types that need to retain a value
                if (lTran.POSRateRuleID > 0)
                {
                    //Promotional Values
                    string lSqlStatement = "SELECT TOP 1 UnitPrice FROM SdTransactions (NOLOCK) WHERE PosTabID=" + pProductChargeStruct.PosTabID + " AND Cancel_TransactionID IS NULL AND ProductID=" + pProductChargeStruct.ProductID + " AND POSRateRuleID IS NULL ORDER BY DateCreated DESC";

                    using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        //Reading Transactions
                        lDatabase.CreateCommand(lSqlStatement);
                        using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                        {
                            if (lDbDataReader.Read())
                            {
                                // PromotionalValue takes the unit price of the newest uncancelled
                                // line of the same product on this tab that has no rate rule. When
                                // there is no such line it is left unset.
                                lTran.PromotionalValue =
                                    Convert.ToDecimal(lDatabase.SQLGetDecimal(lDbDataReader, 0));
                            }
                        }
                    }

                }

                var lSellingOption = new SellingOptionsModel();
                try
                {
                    // For a modifier product, the comment is built with quantity 0, giving "*" +
                    // text + newline. The text is the selling option comment, else the product
                    // description.
                    if (pProductChargeStruct.ModifierProdID > 0)
                    { 
                        lSellingOption = SdlCache.SellingOptions.FirstOrDefault(a => a.CommentID == pProductChargeStruct.ModifierID);
                        SdhProductModel lProduct = SdlUtils.SdhProduct.GetProduct(pProductChargeStruct.ModifierProdID);
                        lTran.Comments = buildModifierStr(0, lSellingOption != null && !string.IsNullOrEmpty(lSellingOption.Comment) ? lSellingOption.Comment : (pProductChargeStruct.Product != null && !string.IsNullOrEmpty(pProductChargeStruct.Product.Description) ? pProductChargeStruct.Product.Description : ""), lProduct != null && lProduct.ProductID > -1 && !string.IsNullOrEmpty(lProduct.Name) ? lProduct.Name : "", true);
                    }
                    else
                    {
                        lTran.Comments = pProductChargeStruct.Product.Description;
                    }

                    // Modifier_TransactionID links this line to the line it modifies, which is
                    // what the void paths follow.
                    lTran.Modifier_TransactionID = pProductChargeStruct.ModifierTranID;
                }
                catch (Exception ex)
                {
                    // Errors here are only logged, and the charge goes on with whatever comment
                    // was set.
                    CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not charge modifier with productID", ex);
                }
                if (!String.IsNullOrEmpty(pProductChargeStruct.AddedComment))
                {
                    lTran.Comments += pProductChargeStruct.AddedComment;
                }

                if (pProductChargeStruct.ReturnedType == ReturnedTypes.Expense)
                {
                    lTran.Comments += " (E)";
                    // Expense returns add " (E)" to the comment and record the price as the cost
                    // price.
                    lTran.CostPrice = pProductChargeStruct.Price;
                }


                //Tax calc
                List<TaxInfo> taxIDList = SdhTaxes.GetTaxInfos(lTran.CategoryID, -1, false);
                if (taxIDList != null)
                {
                    for (int i = 0; i < taxIDList.Count; i++)
                    {
                        if (i == 0)
                        {
                            if (taxIDList[i].mIsActive)
                            {
                                lTran.Tax1ID = taxIDList[i].mTaxID;
                                bool isLongStay = false;
                                string labels = lTran.TaxLabel;
                                // Tax uses the first category tax entry when it is active, on the
                                // possibly negative amount, for today's date and the chosen rate
                                // name.
                                lTran.Tax1 = SdhTaxes.CalculateTax(ref isLongStay, lTran.Amount, taxIDList[i].mTaxID, lTran.ProductID, Methods.GetCurrentDate().Date, ref labels, lTran.Quantity, false, lRateNameID);
                                lTran.Tax1Perc = taxIDList[i].mPercentage;
                                lTran.IsLongStay = isLongStay;
                                lTran.TaxLabel = labels;
                            }
                        }
                    }

                }

                lTran.PosTabID = pProductChargeStruct.PosTabID;

                lTran.DateEffective = Methods.GetCurrentDate();
                lTran.IsPOSPrinted = false;
               
               //Rate name reallocation
                if (SdhRateName.IsPackageFromDB(lRateNameID))
                {
                    // A rate name that is a package is stored as PackageID instead of RateNameID.
                    lTran.PackageID = lRateNameID;
                }
                else
                {
                    lTran.RateNameID = lRateNameID;
                }

                lTran.POSTerminalID = pProductChargeStruct.Terminal.TerminalNo;

                lTran.StorageAreaID = pProductChargeStruct.StorageAreaID;
                // New lines start with StockUpdated false and StockExcluded true.
                lTran.StockUpdated = false;
                lTran.StockExcluded = true;

                lTran.Room_ProductID = pProductChargeStruct.RoomProductID;

                var lActiveUserID = pProductChargeStruct.ActiveUserID;

                // The product ID is passed to the save as well as being set on the line.
                if (SaveNewTransaction(ref lTran, -1, -1, pProductChargeStruct.ProductID, -1, true, lActiveUserID))
                {
                    lret.Saved = true;
                    lret.TransID = lTran.TransactionID;

                    POSTransactionModel lNTran = mapChargeTransaction(lTran);

                    if (lNTran != null)
                    {
                        lret.Transactions.Add(lNTran);
                    }

                    //Add comments
                    string[] lComments = lTran.POSComment.Split(Convert.ToChar("\n"));

                    // POS comment lines become -2 text rows after the product row, as in
                    // GetTransactions.
                    foreach (string lLine in lComments)
                    {
                        if (!string.IsNullOrEmpty(lLine))
                        {
                            var lComment = new POSTransactionModel();
                            lComment.TransactionID = -2;
                            lComment.Description = lLine;
                            lret.Transactions.Add(lComment);
                        }
                    }

                    if (pProductChargeStruct.ModifierList != null && pProductChargeStruct.ModifierList.Count > 0)
                    {
                        lret.ModifierList = pProductChargeStruct.ModifierList;
                    }

                    if (pProductChargeStruct.Trans != null && pProductChargeStruct.Trans.Count > 0)
                    {
                        // Each extra line is linked to the new product line through
                        // ModifierExpenseTranID before saving. VoidModifierTransactions later
                        // follows that link, and lines that fail to save get no display row.
                        for (int i = 0; i < pProductChargeStruct.Trans.Count; i++)
                        {
                            SdhTransactionModel lModTrans = pProductChargeStruct.Trans[i];
                            lModTrans.ModifierExpenseTranID = lTran.TransactionID;
                            if (SaveNewTransaction(ref lModTrans, -1, -1, -1, -1, true, lActiveUserID))
                            {

                                POSTransactionModel lNTran1 = mapChargeTransaction(lModTrans);

                                if (lNTran1 != null)
                                {
                                    lret.Transactions.Add(lNTran1);
                                }
                            }
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not charge product transactions", ex);
                throw new Exception("Could not charge product transactions", ex);
            }
            return lret;
        }

        /// <summary>
        /// Maps a saved line to a display row with a levy-inclusive total and per-unit price, as
        /// GetTransactions does. PlateControlled is set to false, and a null line gives null.
        /// </summary>
        private static POSTransactionModel mapChargeTransaction(SdhTransactionModel pTran)
        {
            try
            {
                if (pTran != null)
                {
                    decimal lTotal = addLevyAmountToTotal(pTran.TransactionID, pTran.Amount);

                    return new POSTransactionModel
                    {
                        Description = pTran.Comments,
                        Quantity = pTran.Quantity,
                        Total = lTotal,
                        UnitPrice = pTran.Quantity > 1 ? lTotal / pTran.Quantity : lTotal,
                        TransactionID = pTran.TransactionID,
                        DateCreated = pTran.DateCreated,
                        IsPOSPrinted = pTran.IsPOSPrinted,
                        LevyID = pTran.LevyID,
                        Modifier_TransactionID = pTran.Modifier_TransactionID,
                        PlateControlled = false,
                        HasBeenPlated = pTran.HasBeenPlated,
                        PaymentTypeID = pTran.PaymentTypeID,
                        ReturnedType = pTran.ReturnedType,
                        ExpenseTypeID = pTran.ExpenseTypeID,
                        POSRateRuleTransactionID = pTran.POSRateRuleTransactionID
                    };
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not map POS Transaction Class: ", ex);
                throw new Exception("Could not map POS Transaction Class", ex);
            }
            return null;
        }

        /// <summary>
        /// Adds the amounts of all lines whose LevySource_TransactionID is this ID. An ID of 0 or
        /// less returns the amount unchanged, and so does an ID with no levy rows.
        /// </summary>
        private static decimal addLevyAmountToTotal(int pTranID, decimal pAmount)
        {
            if (pTranID <= 0) { return pAmount; }

            try
            {
                string lSqlStatement = "SELECT Amount FROM SdTransactions WHERE LevySource_TransactionID=" + pTranID.ToString();

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSqlStatement);
                    using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                    {
                        while (lDbDataReader.Read())
                        {
                            decimal lLevyAmt = lDatabase.SQLGetDecimal(lDbDataReader, 0);

                            pAmount = pAmount + lLevyAmt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not add POS levy amount to total: ", ex);
                throw new Exception("Could not add POS levy amount to total", ex);
            }

            return pAmount;
        }

        #endregion
        #region "Methods-Private"

        /// <summary>
        /// Builds a modifier comment line: the prefix "*" when the modifier has a product, else
        /// "**", then "qty X " when the quantity is positive, the text and a newline. For example,
        /// (2, "No ice", ..., false) gives "**2 X No ice" plus a newline.
        /// </summary>
        private static string buildModifierStr(decimal pQty, string pModifierText, string pProductName, bool pModifierHasProductID = false)
        {
            string lOut;
            lOut = (pModifierHasProductID ? "*" : "**") + (pQty > 0 ? pQty.ToString() + " X " : "") + pModifierText + "\n";
            return lOut;
        }

        /// <summary>
        /// Today's price of a product from the rate name's monthly rates. For each rate row of the
        /// product, per-person rates take the first positive value among adult, child1, child2 and
        /// child3 for today; other types take the unit rate. Matching rows are summed.
        /// </summary>
        private static decimal getProductPrice(int pProductID, int pRateNameID)
        {
            decimal lPrice = 0;

            //Load rate
            SdhMonthRatesModel lMonthRate = SdhMonthRates.Load(pRateNameID, Methods.GetCurrentDate().Month, Methods.GetCurrentDate().Year);

            //get rate type 
            RateTypeConsts lRateType = getRateType(lMonthRate, pProductID);


            if (lMonthRate != null && lMonthRate.mRateVals != null)
            {
                DateTime lDateToCharge = Methods.GetCurrentDate();

                foreach (var lRate in lMonthRate.mRateVals)
                {
                    if (lRate.mProductID == pProductID)

                        if (lRateType == RateTypeConsts.PerPerson)
                        {
                            // The daily arrays are indexed by day minus 1, so the 15th of the
                            // month reads element 14.
                            if (lRate.mAdultpp[lDateToCharge.Day - 1] > 0)
                            { lPrice += lRate.mAdultpp[lDateToCharge.Day - 1]; }
                            else if (lRate.mChild1pp[lDateToCharge.Day - 1] > 0)
                            { lPrice += lRate.mChild1pp[lDateToCharge.Day - 1]; }
                            else if (lRate.mChild2pp[lDateToCharge.Day - 1] > 0)
                            { lPrice += lRate.mChild2pp[lDateToCharge.Day - 1]; }
                            else if (lRate.mChild3pp[lDateToCharge.Day - 1] > 0)
                            { lPrice += lRate.mChild3pp[lDateToCharge.Day - 1]; }
                        }
                        else
                        {
                            lPrice += lRate.mUnit[lDateToCharge.Day - 1];
                        }


                }
            }

            return lPrice;
        }

        private static decimal GetProductPriceForDate(int pProductID, int pRateNameID)
        {
            
            return 0;
        }

        /// <summary>
        /// Decides how a product is priced from a month's rate rows. Accommodation products take
        /// the rate type of the first row whose product type matches theirs; other products take
        /// the type of the first row for their product ID, else None. With no rows the result is
        /// Unit.
        /// </summary>
        private static RateTypeConsts getRateType(SdhMonthRatesModel pMonthRate, int pProductID)
        {
            const RateTypeConsts cNonAcc = RateTypeConsts.None;
            RateTypeConsts lRateType = RateTypeConsts.Unit;

            if (pMonthRate.mRateVals != null)
            {
                if (pMonthRate.mRateVals.Count > 0)
                {
                    bool lIsAcc = !SdhProduct.IsNonAccommodation(pProductID);

                    for (int i = 0; i < pMonthRate.mRateVals.Count; i++)
                    {
                        if (lIsAcc)
                        {
                            // Rows without a product type, or of another type, are skipped; if
                            // none matches, the default Unit remains.
                            if (pMonthRate.mRateVals[i].mProductTypeID <= 0 ||
                                pMonthRate.mRateVals[i].mProductTypeID != SdhProduct.GetProductTypeID(pProductID))
                            {
                                continue;
                            }
                            else
                            {
                                lRateType = (RateTypeConsts)pMonthRate.mRateVals[i].mRateType;
                                break;
                            }
                        }
                        else
                        {
                            // Each non-matching row leaves None, so a non-accommodation product
                            // with no row of its own ends as None.
                            lRateType = cNonAcc;

                            if (pMonthRate.mRateVals[i].mProductID > 0 && pMonthRate.mRateVals[i].mProductID == pProductID)
                            {
                                lRateType = (RateTypeConsts)pMonthRate.mRateVals[i].mRateType;
                                break;
                            }
                        }
                    }
                }
            }

            return lRateType;
        }

        /// <summary>
        /// Void unprocessed transactions, also handles 'HoldForFuture' modifiers
        /// </summary>
        /// <param name="pTrans">List of Transactions to be voided</param>
        /// <param name="pPosTabID">POSTabID</param>
        /// <param name="pActiveUserID">Active userID</param>
        /// <param name="pSupervisorUserID"></param>
        public static POSVoidResponseStruct VoidPOSUnprocessed(List<SdhTransactionModel> pTrans, int pPosTabID, int pActiveUserID, int pSupervisorUserID)
        {
            // Only unprinted lines are cancelled here. Printed lines are returned in Trans, and
            // the activity log is written only when no printed lines were passed.
            var lRetStruct = new POSVoidResponseStruct
            {
                VoidLog = "",
                Trans = new List<SdhTransactionModel>()
            };

            var lModifierList = new List<SdhTransactionModel>();

            if (pTrans == null || pTrans.Count <= 0)
            {
                return lRetStruct;
            }

            // Lines without a saved ID are ignored.
            foreach (SdhTransactionModel lTran in pTrans)
            {
                if (lTran.TransactionID > 0)
                {
                    if (!lTran.IsPOSPrinted)
                    {
                        // Each voided comment is appended with " ," so that the final text can
                        // drop its last two characters.
                        lRetStruct.VoidLog = lRetStruct.VoidLog + lTran.Comments + " ,";
                        

                        // A line linked to a different rate-rule line has that rule's charged
                        // products reset and the rule line cancelled as well; a line that is its
                        // own rule line does not.
                        if (lTran.POSRateRuleTransactionID > 0 && (lTran.POSRateRuleTransactionID != lTran.TransactionID))
                        {
                            SdlPOSRateRules.ResetChargedRateRuleProducts(lTran.POSRateRuleTransactionID);
                            SdhTransaction.CancelTransaction(SdhTransaction.Load(lTran.POSRateRuleTransactionID), "Cancelled Rate Rule (Unprocessed)", pActiveUserID);
                        }

                        SdhTransaction.CancelTransaction(lTran, "Cancelled (Unprocessed)", pActiveUserID);

                        // A modifier line cancels its parent's modifier expense lines, and other
                        // lines cancel the modifiers attached to them. In both cases the cancelled
                        // lines are collected for the log.
                        if (lTran.Modifier_TransactionID > 0)
                        {
                            List<SdhTransactionModel> L = SdhTransaction.CancelModifierExpenseTransaction(lTran.Modifier_TransactionID, "Cancelled (Unprocessed)",
                                pActiveUserID);
                            if (L != null)
                            {
                                if (L.Count > 0)
                                {
                                    lModifierList.AddRange(L.ToArray());
                                }

                            }
                        }
                        else
                        {
                            VoidModifierTransactions(lTran.TransactionID, "Cancelled (Unprocessed)", ref lModifierList,
                                pActiveUserID, pSupervisorUserID);
                        }



                    }
                    else
                    {
                        lRetStruct.Trans.Add(lTran);
                    }
                }
            }

            if (lRetStruct.Trans.Count <= 0)
            {
                if (lModifierList != null)
                {
                    if (lModifierList.Count > 0)
                    {
                        foreach (SdhTransactionModel lTranx in lModifierList)
                        {
                            lRetStruct.VoidLog = lRetStruct.VoidLog + lTranx.Comments + ", ";
                        }
                    }
                }

                // The trailing separator is removed, so "Burger ,Chips, " ends as "Burger ,Chips".
                // An empty log adds nothing after the heading.
                ActivityLogsController.AddPosActivity("- Void Unprocessed Transaction(s)" + (lRetStruct.VoidLog.Length > 2 ? ": " + lRetStruct.VoidLog.Remove(lRetStruct.VoidLog.Length - 2) : ""), pPosTabID, pActiveUserID);              

                return lRetStruct;
            }
                
            return lRetStruct;
        }
        
        /// <summary>
        /// Cancels each uncancelled line that points to pTranID as its modifier parent or modifier
        /// expense parent, and adds it to pModefiers. Cancellations are recorded under the
        /// supervisor when one is given, else under the signed-in user.
        /// </summary>
        public static void VoidModifierTransactions(int pTranID, string pReason, ref List<SdhTransactionModel> pModefiers, int pActiveUserID, int pSupervisorUserID)
        {
            try
            {
                string lSqlStatement = "SELECT TransactionID FROM SdTransactions WHERE Cancel_TransactionID IS NULL AND (Modifier_TransactionID=" + SBase.Utils.SQLSetIdStr(pTranID) + " OR ModifierExpenseTranID = " + SBase.Utils.SQLSetIdStr(pTranID) + ")";
                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSqlStatement);
                    using (System.Data.Common.DbDataReader lDbDataReader = lDatabase.ExecuteReader())
                    {
                        while (lDbDataReader.Read())
                        {
                            SdhTransactionModel lTran = SdhTransaction.Load(lDatabase.SQLGetId(lDbDataReader, 0));
                            pModefiers.Add(lTran);
                            SdhTransaction.CancelTransaction(lTran, pReason, (pSupervisorUserID > 0 ? pSupervisorUserID : pActiveUserID));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not void modifiers transactions: ", ex);
                throw new Exception("Could not void modifiers transactions", ex);
            }
        }

        /// <summary>
        /// True when at least one line's product can go back into stock according to reEnterStock;
        /// checking stops at the first such line. Null or empty input gives false.
        /// </summary>
        public static bool ReEnterIntoStock(List<SdhTransactionModel> pTransList)
        {
            if (pTransList == null || pTransList.Count <= 0)
            {
                return false;
            }

            if (pTransList.Any(T => reEnterStock(T.TransactionID, T.ProductID)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A line can go back into stock when its product loads, it is not a recipe exclusion
        /// credit, and the product is a stock item, recipe or small product.
        /// </summary>
        private static bool reEnterStock(int pTransactionID, int pProductID)
        {
            
            if (pProductID <= 0)
            {
                return false; 
            }

            var lProduct = SdlUtils.SdhProduct.GetProduct(pProductID);

            if (lProduct == null)
            {
                return false;
            }

            if (isRecipeExclusionCreditTran(pTransactionID))
            {
                return false;
            }

            
            return (lProduct.IsStockItem || lProduct.IsRecipe || lProduct.IsSmallProduct);
        }

        /// <summary>
        /// True when any line names this transaction as its RecipeCredit_TransactionID.
        /// </summary>
        private static bool isRecipeExclusionCreditTran(int pTransactionID)
        {
            var lTranCount = SBase.Utils.CountRows(
                "SdTransactions",
                "WHERE RecipeCredit_TransactionID="+ pTransactionID);

            return lTranCount > 0;
        }

        /// <summary>
        /// Cancels processed lines with the given reason, together with their linked rate-rule
        /// lines and modifiers, and puts their stock back or records a stock loss. Returns in Trans
        /// the voided lines that have no expense or payment type plus the cancelled modifiers, and
        /// returns the activity log text in VoidLog.
        /// </summary>
        public static POSVoidResponseStruct VoidPOSTransactions(List<SdhTransactionModel> pTransList, string pTransLog,
            string pReason, bool pUpdateStock, int pPosTabID, int pPosTabUserID, int pPosTerminalID, int pActiveUserID, int pSuperVisorUserID)
        {
            POSVoidResponseStruct lResult = new POSVoidResponseStruct
            {
                VoidLog = "",
                Trans = new List<SdhTransactionModel>()

            };

            if (pTransList == null || pTransList.Count <= 0)
            {
                return lResult;
            }

            var lModifierList = new List<SdhTransactionModel>();

            try
            {
                foreach (var tran in pTransList)
                {
                    // Lines already cancelled as modifiers of an earlier line in this call are
                    // skipped.
                    if (!lModifierList.Any(T => (T.TransactionID == tran.TransactionID )) )
                    {
                        // The stock flags are set on the model before it is cancelled.
                        tran.StockUpdated = true;
                        tran.StockExcluded = true; //Added to ensure modifier stock is not taken as well
                        pTransLog = pTransLog + tran.Comments + ", ";
                        // When the signed-in user differs, the line is attributed to the tab's
                        // user.
                        if (pActiveUserID != pPosTabUserID)
                        {
                            //The signed in user is different. Set charged by column
                            tran.ChargedByUserID = pPosTabUserID;
                        }

                        if (tran.POSRateRuleTransactionID > 0 && (tran.POSRateRuleTransactionID != tran.TransactionID))
                        {
                            SdlPOSRateRules.ResetChargedRateRuleProducts(tran.POSRateRuleTransactionID);
                            SdhTransaction.CancelTransaction(SdhTransaction.Load(tran.POSRateRuleTransactionID), "Cancelled Rate Rule (processed)", pActiveUserID);
                        }

                        // Modifier handling and stock changes happen only when the cancellation
                        // succeeds.
                        if (SdhTransaction.CancelTransaction(tran, pReason, pActiveUserID, pSuperVisorUserID))
                        {
                            if (tran.Modifier_TransactionID > 0)
                            {
                                List<SdhTransactionModel> L = SdhTransaction.CancelModifierExpenseTransaction(
                                    tran.Modifier_TransactionID, "Cancelled (Unprocessed)",
                                    pActiveUserID);

                                if (L != null)
                                {
                                    if (L.Count > 0)
                                    {
                                        lModifierList.AddRange(L.ToArray());
                                    }

                                }

                            }
                            else
                            {
                                //Find modifers showing in postab
                                VoidModifierTransactions(tran.TransactionID, pReason, ref lModifierList, pActiveUserID,
                                    pSuperVisorUserID);
                            }

                            // Stock is changed only for real products other than the levy product,
                            // and never for gratuity lines; recipes restock through their
                            // ingredients.
                            if (tran.ProductID > 0 && tran.ProductID != (int) ProductConsts.Levy)
                            {
                                if (tran.ExpenseTypeID != (int) ExpenseTypeConsts.Gratuity)
                                {
                                    if (pUpdateStock)
                                    {
                                        SdhProductModel lProduct = SdlUtils.SdhProduct.GetProduct(tran.ProductID);

                                        if (lProduct != null)
                                        {
                                            if (lProduct.IsRecipe)
                                            {
                                                UpdateRecipeStockOnHand(tran.StorageAreaID, tran.Quantity, lProduct.ProductID, false, pActiveUserID, pPosTerminalID, tran.TransactionID);
                                            }
                                            else
                                            {
                                                SdlUtils.SdhProduct.UpdateStockOnHand(tran.ProductID, tran.StorageAreaID, tran.Quantity, tran.Quantity, false, pActiveUserID, tran.CostPrice);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SdlUtils.StockLoss.Save(new StockLossModel { TransactionID = tran.TransactionID, ProductID = tran.ProductID, StorageAreaID = tran.StorageAreaID, SalesDepartmentID = tran.SalesDepartmentID, PosTabID = tran.PosTabID, Quantity = tran.Quantity, Reason = pReason });
                                    }
                                }
                            }
                        }
                    }
                };

                // Payment and expense lines are left out of the returned list.
                lResult.Trans = pTransList.Where(T => T.ExpenseTypeID <= 0 && T.PaymentTypeID <= 0).ToList();

                if (lModifierList != null && lModifierList.Count > 0)
                {
                    foreach (SdhTransactionModel lTranz in lModifierList)
                    {
                        // Cancelled modifiers get the same stock treatment as the main lines.
                        if (lTranz.ProductID > 0 && lTranz.ProductID != (int)ProductConsts.Levy)
                        {
                            if (lTranz.ExpenseTypeID != (int)ExpenseTypeConsts.Gratuity)
                            {
                                if (pUpdateStock)
                                {
                                    SdhProductModel lProduct = SdlUtils.SdhProduct.GetProduct(lTranz.ProductID);
                                    if (lProduct != null)
                                    {
                                        if (lProduct.IsRecipe)
                                        {
                                            UpdateRecipeStockOnHand(lTranz.StorageAreaID, lTranz.Quantity, lProduct.ProductID, false, pActiveUserID, pPosTerminalID, lTranz.TransactionID);
                                        }
                                        else
                                        {
                                            SdlUtils.SdhProduct.UpdateStockOnHand(lTranz.ProductID, lTranz.StorageAreaID, lTranz.Quantity, lTranz.Quantity, false, pActiveUserID);
                                        }
                                    }
                                }
                                else
                                {
                                    SdlUtils.StockLoss.Save(new StockLossModel { TransactionID = lTranz.TransactionID, ProductID = lTranz.ProductID, StorageAreaID = lTranz.StorageAreaID, SalesDepartmentID = lTranz.SalesDepartmentID, PosTabID = lTranz.PosTabID, Quantity = lTranz.Quantity, Reason = pReason });
                                }
                            }
                        }
                    };

                }

                if (lModifierList != null && lModifierList.Count > 0)
                {
                    foreach (SdhTransactionModel lTMod in lModifierList)
                    {
                        pTransLog = pTransLog + lTMod.Comments + ", ";

                        // Each modifier is added to the result at most once.
                        if (!lResult.Trans.Any(T => T.TransactionID == lTMod.TransactionID))
                        {
                            lResult.Trans.Add(lTMod);
                        }
                    };
                }

                string lAddedMsg = "";


                if (pSuperVisorUserID > 0)
                {
                    string lSupUserFullName = SdlUtils.SdlUser.GetUserFirstLastName(pSuperVisorUserID);
                    // The trailing ", " is removed, and a log of two characters or fewer adds no
                    // detail.
                    lAddedMsg = "- Void Transaction(s)" + (pTransLog.Length <= 2 ? ""
                        : " : " + pTransLog.Remove(pTransLog.Length - 2)) + ". Supervisor Override by " + lSupUserFullName;
                }
                else
                {
                    lAddedMsg = "- Void Transaction(s)" + (pTransLog.Length <= 2 ? ""
                        : " : " + pTransLog.Remove(pTransLog.Length - 2));
                }

                ActivityLogsController.AddPosActivity(lAddedMsg, pPosTabID, pActiveUserID);
                lResult.VoidLog = lAddedMsg;

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not void pos app transactions: ", ex);
                throw new Exception("Could not void pos app transactions", ex);
            }

            return lResult;
        }

        /// <summary>
        /// Moves stock for each ingredient of a recipe sold pQty times, expanding sub-recipes
        /// inline as it goes. pIsDeductStock set to true takes stock out and false puts it back.
        /// Each ingredient's cost per stock unit is derived from the cost charged on the recipe
        /// transaction.
        /// </summary>
        public static void UpdateRecipeStockOnHand(int pStorageAreaID, int pQty, int pRecipeProductID, bool pIsDeductStock, int pActiveUserID, int pPosTerminalID, int pRecipeTransactionID)
        {
            int lStorageAreaID = pStorageAreaID;

            // These are the ingredients valid today; the list grows during the loop as sub-recipe
            // parts are inserted.
            List<int> lProductList = SdlUtils.Recipes.GetRecipeProductIDs(pRecipeProductID, Methods.GetCurrentDate());

            decimal lRecipeProdCost;

            List<RecipeProductStockStruct> lRecipeStruct = new List<RecipeProductStockStruct>();

            for (int i = 0; i < lProductList.Count; i++)
            {
                decimal lQtyUsed = Convert.ToDecimal(pQty);
                int lProdID = lProductList[i];


                //Get Cost Now
                lRecipeProdCost = SdlUtils.Recipes.GetChargedRecipeProductTransactionCostPrice(pRecipeTransactionID, lProdID);

                SdhProductModel lRecipeProduct = SdlUtils.SdhProduct.GetProduct(lProdID);

                decimal lRecipeProdQty;

                //Is this product part of a sub recipe?
                RecipeProductStockStruct lSubRecipe = lRecipeStruct.FirstOrDefault(x => x.ProductID.Equals(lRecipeProduct.ProductID));

                // Sub-recipe ingredient: the units used are the sub-recipe's quantity in the
                // recipe times pQty, and the per-unit quantity is the ingredient's quantity in the
                // sub-recipe.
                if (lSubRecipe.RecipeID > 0)
                {
                    //Qty of the sub recipe used in the recipe
                    lQtyUsed = SdlUtils.Recipes.GetRecipeProductQty(pRecipeProductID, lSubRecipe.RecipeID, Methods.GetCurrentDate()) * Convert.ToDecimal(pQty);

                    //This will be the qty of the sub item in the sub recipe
                    lRecipeProdQty = SdlUtils.Recipes.GetRecipeProductQty(lSubRecipe.RecipeID, lProdID, Methods.GetCurrentDate());
                }
                else //outside product
                {
                    // Direct ingredient: its quantity per recipe unit, used pQty times.
                    lRecipeProdQty = SdlUtils.Recipes.GetRecipeProductQty(pRecipeProductID, lProdID, Methods.GetCurrentDate());
                }

                lStorageAreaID = pStorageAreaID;

                // The quantity is converted to stock units. It is divided by the sales quantity
                // when one is set, so 0.5 with a sales quantity of 25 gives 0.02. Bulk products
                // divide by 1000 for measurement type 1 and by 1000000 for type 2, so 250 becomes
                // 0.25.
                if (lRecipeProduct.SalesQuantity > 0)
                {
                    lRecipeProdQty = lRecipeProdQty / lRecipeProduct.SalesQuantity;
                }
                else if (lRecipeProduct.IsBulkProduct)
                {
                    if (lRecipeProduct.MeasurementTypeID == 1)
                    {
                        lRecipeProdQty = lRecipeProdQty / (decimal)1000;
                    }
                    else if (lRecipeProduct.MeasurementTypeID == 2)
                    {
                        lRecipeProdQty = lRecipeProdQty / (decimal)1000000;
                    }
                }

                // The cost becomes a cost per stock unit by dividing it by the converted quantity.
                lRecipeProdCost = lRecipeProdCost / lRecipeProdQty;

                if (lRecipeProduct != null)
                {
                    // The terminal's category storage list can send the ingredient to another
                    // storage area; with several matches the last one wins. The stock change is
                    // units used times converted quantity, negative when deducting, so 3 sold at 2
                    // each gives -6.
                    foreach (var lCatPrinter in SdlUtils.SdhTerminal.Load(pPosTerminalID)
                        .CategoryStoragePrinterList.Where(a => a.CategoryID == lRecipeProduct.ProductTypeID))
                    {
                        lStorageAreaID = lCatPrinter.StorageAreaID;
                    }


                    //Update Outer Product
                    SdlUtils.SdhProduct.UpdateStockOnHand(lRecipeProduct.ProductID, lStorageAreaID,
                        (lQtyUsed * lRecipeProdQty) * (pIsDeductStock ? -1 : 1),
                        (lQtyUsed * lRecipeProdQty) * (pIsDeductStock ? -1 : 1), false, pActiveUserID,
                        lRecipeProdCost);
                }
                
                //Update here also to cater for sub recipes in sub recipes
                if (lRecipeProduct.IsRecipe)
                {
                    //Get all the down stream recipe productids
                    List<int> laProdList = SdlUtils.Recipes.GetRecipeProductIDs(lRecipeProduct.ProductID,
                        Methods.GetCurrentDate());

                    // Sub-recipe parts not already listed are inserted, in order, right after the
                    // current position in a copy of the list, each tagged with this sub-recipe as
                    // RecipeID. The copy then replaces the list, so the loop reaches them next.
                    List<int> laProdList1 = new List<int>();
                    laProdList1.AddRange(lProductList);

                    int lCounter = i;
                    foreach (int lProdID1 in laProdList)
                    {
                        if (!lProductList.Contains(lProdID1))
                        {
                            lCounter += 1;
                            var laRecipeStruct = new RecipeProductStockStruct();
                            laRecipeStruct.RecipeID = lRecipeProduct.ProductID;
                            laRecipeStruct.ProductID = lProdID1;
                            laProdList1.Insert(lCounter , lProdID1);
                            lRecipeStruct.Add(laRecipeStruct);
                        }
                    }

                    lProductList = laProdList1;

                }


               
            }
        }

        /// <summary>
        /// Pairs an inserted ingredient with the sub-recipe it belongs to.
        /// </summary>
        public struct RecipeProductStockStruct
        {
            public  int RecipeID;
            public int ProductID;
        }

        /// <summary>
        /// Changes a payment line's type. Only the payment type ID is passed to the update; the
        /// cached description is used for the activity message that runs from the old description
        /// to the new one.
        /// </summary>
        public static bool EditPosPaymentTransaction(int pTranID, int pPaymentTypeID, int pPosTabID, int pActiveUserID)
        {
            bool lReturn = false;

            try
            {
                var lTran = SdhTransaction.Load(pTranID);
                string lOldDesc = lTran.Comments;
                lTran.Comments = SdlCache.PaymentTypes.Find(PT => PT.PaymentTypeID == pPaymentTypeID).Description;
                string lLogMsg = "User changed payment type from " + lOldDesc + " to " + lTran.Comments;
                lTran.PaymentTypeID = pPaymentTypeID;
                lReturn = SdhTransaction.UpdateID(SdhTransaction.UpdateType.PaymentTypeID, lTran.TransactionID, lTran.PaymentTypeID, lTran.OriginalReservationID);
                ActivityLogsController.AddPosActivity(lLogMsg, pPosTabID, pActiveUserID);

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not update pos payment type: ", ex);
                throw new Exception("Could not update pos payment type", ex);
            }
            return lReturn;
        }

        #endregion

        /// <summary>
        /// Common save path for new lines: it sets the meal category and saves through SaveNew.
        /// </summary>
        public static bool SaveNewTransaction(ref SdhTransactionModel pTran, int pAccountID, int pResID, int pProductID, int pPaymentID, bool pIsCashSale, int pActiveUserID)
        {
            // A line without a card reference is saved with an empty one.
            pTran.CreditCardReference = pTran.CreditCardReference ?? string.Empty;
            pTran.MealCategoryTimeID = SdhTransaction.GetMealCategoryEnum();
            
            // The caller's reference is replaced with the returned model, which is how callers
            // such as ChargePOSTransactionProduct read TransactionID after a save.
            pTran = SdhTransaction.SaveNew(pTran, pAccountID, pResID, pProductID, pPaymentID, pIsCashSale, pActiveUserID);
            return pTran.Saved;
        }

        /// <summary>
        /// Marks the tab's lines printed through the two-argument UpdatePOSPrinted overload and
        /// returns true unless that call throws.
        /// </summary>
        public static bool UpdateNonProductPOSPrinted(int pPosTabID)
        {
            bool myReturn = false;
            
            try
            {
                SdlUtils.SdhTransaction.UpdatePOSPrinted(pPosTabID, true);
                myReturn = true;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not update POS Table Name: ", ex);
                throw new Exception("Could not update POS Table Name", ex);
            }
            return myReturn;
        }

        /// <summary>
        /// Works out how much of a payment can still be refunded and through which payment device.
        /// </summary>
        public static RefundPreCheck DoRefundCheck(int pTransID)
        {
            DevicePaymentInfo paymentDevice = new DevicePaymentInfo();
            RefundPreCheck returnData = new RefundPreCheck();
            SdhTransactionModel trans = null;
            decimal transAmt = 0;
            decimal refundedAmt = 0;

            try
            {
                trans = SdhTransaction.Load(pTransID);
                refundedAmt = Math.Abs(SdhTransaction.GetAmountRefunded(pTransID));
                transAmt = Math.Abs(trans.Amount);
                // A refund is possible when nothing has been refunded or some amount remains: 100
                // paid with 30 refunded leaves 70. When 100 or more has been refunded, no refund
                // is possible.
                if(refundedAmt == 0 || (transAmt - refundedAmt) > 0)
                { 
                    paymentDevice = PaymentDevices.Entry.GetDevicePaymentInfo(trans.CreditCardReference);

                    returnData.CanRefund = true;
                    returnData.AvailableToRefund = Math.Abs((refundedAmt == 0) ? trans.Amount : (transAmt - refundedAmt));
                    // The device name comes from the cached devices, looked up by the device ID
                    // that the device layer returns for the card reference.
                    returnData.RefundDeviceName = SdlCache.PaymentDevices.FirstOrDefault(pd => pd.PaymentDeviceID == paymentDevice.PaymentDeviceID).Name;
                    returnData.RefundDeviceID = paymentDevice.PaymentDeviceID;
                    returnData.RefundCCReference = trans.CreditCardReference;
                }
                else if(transAmt == refundedAmt || (transAmt - refundedAmt) < 0)
                {
                    returnData.CanRefund = false;
                    returnData.AvailableToRefund = 0;
                    returnData.RefundDeviceName = "";
                    returnData.RefundDeviceID = -1;
                    returnData.RefundCCReference = "";
                }
                

            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Error in DoRefundCheck: ", ex);
                throw new Exception("Error in DoRefundCheck" ,ex);
            }

            return returnData;
        }

        /// <summary>
        /// Refunds a card payment made through a device. It looks up the original payment and
        /// income line by card reference, checks the amount against the original and sends the
        /// refund to the device. On success it saves a refund expense line linked to the original
        /// through RefundID.
        /// </summary>
        public static POSResponseStruct AddPOSDeviceRefund(DevicePaymentData pRefund)
        {
            POSResponseStruct responseData = new POSResponseStruct { Result = false, ResponseMessage = "Unable to Perform Refund"};
            DevicePaymentData refundData = new DevicePaymentData();
            decimal amount = 0; 
            int transType = 0;
            string refundReference = "";

            try
            {

                DevicePaymentInfo origPaymentInfo = PaymentDevices.Entry.GetDevicePaymentInfo(pRefund.RefundTransactionReference);
                // Quotes in the reference are doubled before it is placed in the WHERE text, and
                // the first matching income line is used.
                SdhTransactionModel origTrans = SdhTransaction.LoadTransactions("WHERE SdTransactions.CreditCardReference = '" + (pRefund.RefundTransactionReference ?? "").Replace("'", "''") + "' AND SdTransactions.IsIncome = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ";")[0];
                
                //PAy wat id =1, xpim id =2
                //creditcardreference
                //there will always be be 2 transactions, in and out, find both

                if (origPaymentInfo.DeviceProvider == 0) //no device
                {
                    // Such payments are refused before any device call.
                    responseData.ResponseMessage = "Payment type not supported for this action";
                    return responseData;
                }

                // The comparison uses absolute values, so refunding -60 against a 50 payment is
                // refused.
                if (Math.Abs(pRefund.Amount) > (decimal)Math.Abs(origPaymentInfo.AmountTotal))
                {
                    responseData.ResponseMessage = "Cannot Refund more than original payment";
                    return responseData;
                }

                switch (origPaymentInfo.DeviceProvider)
                {
                    // Provider 1: unscaled amount, refund type and a new timestamped reference.
                    case 1: //PayWay                      
                        refundReference = SdlCache.ActiveVenue.VenueID.ToString() + "-T" + pRefund.PosTabID.ToString() + "-" + Methods.GetCurrentDate().ToString("yyMMddHHmmss");
                        amount = Math.Abs(pRefund.Amount);
                        transType = (int)CardType.Refund;
                        break;

                    // Provider 2: amount scaled by 100 and sent as a void, with no new reference.
                    case 2: //XPIM
                        amount = Math.Abs(pRefund.Amount) * 100;
                        transType = (int)CardType.Void;
                        break;

                    // Provider 3: amount scaled by 100, refund type and a timestamped reference.
                    case 3: //PayWay Net
                        refundReference = SdlCache.ActiveVenue.VenueID.ToString() + "-T" + pRefund.PosTabID.ToString() + "-" + Methods.GetCurrentDate().ToString("yyMMddHHmmss");
                        amount = Math.Abs(pRefund.Amount) * 100;
                        transType = (int)CardType.Refund;
                        break;
                }



                refundData.Amount = amount;
                refundData.DeviceTransactionType = transType;
                refundData.PaymentDeviceID = pRefund.PaymentDeviceID;
                refundData.PosTerminalID = pRefund.PosTerminalID;
                refundData.TransactionReference = refundReference;
                refundData.UserID = pRefund.UserID;
                refundData.ReservationID = -1;
                refundData.PosTabID = pRefund.PosTabID;
                refundData.AccountID = -1;
                refundData.TransactionData = null;
                // The device's own reference for the original payment is sent so the device can
                // locate it.
                refundData.RefundTransactionReference = origPaymentInfo.TR;
                

                DevicePaymentResponse refund = PaymentDevices.Entry.WaitedDevicePayment(refundData);

                // A declined refund returns the device message, with nothing saved or logged.
                if (!refund.Successful)
                {
                    responseData.ResponseMessage = refund.TransactionResultMessage;
                    return responseData;
                }

                string userFLName = SdlUtils.SdlUser.GetUserFirstLastName(pRefund.UserID);
                ActivityLogsController.AddPosActivity("Device Refund performed by " + userFLName, pRefund.PosTabID, pRefund.UserID);
                
                SdhTransactionModel lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Expense);
                // The refund line stores the requested amount as given, under the device-refund
                // payment type, with the reference and comment returned by the device.
                lTran.Amount = pRefund.Amount;
                lTran.PosTabID = pRefund.PosTabID;
                lTran.POSTerminalID = pRefund.PosTerminalID.ToString();
                lTran.IsPOSPrinted = true;
                lTran.PaymentTypeID = (int)SdlPaymentType.PaymentTypeID.EFTDeviceRefund;
                lTran.DateEffective = Methods.GetCurrentDate();
                lTran.DateCreated = Methods.GetCurrentDate();
                lTran.TerminalID = SdlUtils.SdhTerminal.Load(pRefund.PosTerminalID).TermNo;
                lTran.IsExpense = true;
                lTran.Comments = SdlUtils.SdlPaymentType.GetPaymentTypeDescription((int)SdlPaymentType.PaymentTypeID.EFTDeviceRefund) + refund.TransactionComment;                
                lTran.CreditCardReference = refund.TransactionReference;
                lTran.RefundID = origTrans.TransactionID;
               
                // The result reflects this save; the device refund has already completed at this
                // point even when the save fails.
                lTran = SdlUtils.SdhTransaction.SaveNewRefund(lTran, -1, -1, -1, (int)SdlPaymentType.PaymentTypeID.EFTDeviceRefund, true, pRefund.UserID);
                responseData.Result = lTran.Saved;
                if (lTran.Saved)
                {
                    responseData.ResponseMessage = "Refund Successful";
                }
                else
                {
                    responseData.ResponseMessage = "Unable to Save Refund to POSTab";
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlUtils.SdlCache.ActiveVenue.VenueID, LordaliaLogType.POSApp, "Could not perform POS Device Refund: ", ex);
                throw new Exception("Could not perform POS Device Refund", ex);
            }

            return responseData;
        }


        #endregion
    }
}
