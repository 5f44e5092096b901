using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using SdlCommunication.NightsBridge.Models;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Controllers.Remote_Reservation_Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace StandalonePOS.Tests
{
    /// <summary>
    /// Posting a table from a terminal through a remote reservation system to the hosted
    /// server stand-in, which receives it; NightsBridge through the stand-in's /nightsbridge.
    /// </summary>
    public class RemoteReservationTests : IDisposable
    {
        private readonly string mHosted;
        private readonly HostedServerProcess mServer;

        public RemoteReservationTests()
        {
            mHosted = "Data Source=" + TestDatabase.Create();
            TestDatabase.Exec(
                "UPDATE SdVenues SET InterfaceUserID=1, NightsBridgeBBID='BB7'",
                "INSERT INTO SdUsers (UserID, Firstname, Lastname, IsActive) VALUES (1, 'Ann', 'Lee', 1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1)",
                "INSERT INTO SxProductTypeTax (LinkID, ProductTypeID, TaxID) VALUES (1, 5, 1)",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, Description, IsActive) VALUES (1001, 5, 'Coke', '', 1), (101, 1, '10', 'Sea view', 1)",
                "INSERT INTO SdlLevies (LevyID, Name, Amount, IsActive) VALUES (1, 'Tourism', 1, 1)",
                "INSERT INTO SdContacts (ContactID, Firstname, Lastname, BlockFromPOS) VALUES (55, 'Bob', 'Ray', 0)",
                "INSERT INTO SdReservations (ReservationID, ProductID, ContactID, ReservationStatusID, IsConference, IsConfRoom, POSBlock, IsTentative, IsActive) VALUES (1234, 101, 55, 2, 0, 0, 0, 0, 1)",
                "INSERT INTO SxReservationContacts (ReservationID, ContactID, HaveAccount) VALUES (1234, 55, 1)",
                "INSERT INTO SdAccounts (AccountID, AccountTypeID, AccountNumber, Name, IsActive, BlockPos, HasCreditLimit, CreditLimit) VALUES (7, 5, '7', 'Acme', 1, 0, 1, 500)",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalName, TerminalNo, RevGroup, IsActive) VALUES (1, 'Bar', 'T1', 1, 1)",
                "INSERT INTO SdlPOSRevenueCentres (POSRevenueID, Name, IsActive) VALUES (1, 'Drinks', 1)");
            mServer = new HostedServerProcess(mHosted.Substring("Data Source=".Length));

            TestDatabase.Create();
            TestDatabase.Exec(
                "UPDATE SdVenues SET RemotePOSHostedURL='" + mServer.Url + "', RemotePOSHostedVenueID=1, POSRemoteResPostCasualSales=1",
                "INSERT INTO SdUsers (UserID, Firstname, Lastname, IsSuperUser) VALUES (1, 'Ann', 'Lee', 1)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1)",
                "INSERT INTO SxProductTypeTax (LinkID, ProductTypeID, TaxID) VALUES (1, 5, 1)",
                "INSERT INTO SdlRateNames (RateNameID, Name, IsPackage, IsActive) VALUES (1, 'Rack', 0, 1)",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, StockItem, IsActive) VALUES (1001, 5, 'Coke', 0, 1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1)",
                "INSERT INTO SdlInterfaces (VenueID, ESDActive) VALUES (1, 0)");
        }

        public void Dispose()
        {
            Settings.Current.NightsBridgeURL = "";
            mServer.Dispose();
        }

        /// <summary>Opens table T5 on terminal T1 with two Cokes (40.00) and returns its ID.</summary>
        private static int tab(string pName = "T5")
        {
            int lTab = TablesController.CreateTable(new SdhPosTabModel { Name = pName, Covers = 2, UserID = 1 }, false, 1).Table.PosTabID;
            Assert.True(TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                ProductID = 1001, Product = new SdhProductModel { ProductID = 1001, Description = "Coke" }, CategoryID = 5, PosTabID = lTab, Qty = 2, Price = 40,
                StorageAreaID = 1, TranComment = "", Terminal = new POSChargeTerminal { TerminalNo = "T1", RateNameID = -1 }, ActiveUserID = 1
            }).Saved);
            return lTab;
        }

        private static LordaliaPostingsStruct posting(int pPosTabID, int pResID = -1, string pAccNumber = null) =>
            new LordaliaPostingsStruct { PosTabID = pPosTabID, Name = "T5", ReservationID = pResID, AccNumber = pAccNumber, ExternalResContID = -1, ExternalResAccID = -1 };

        private static string post(LordaliaPostingsStruct pPosting)
        {
            new LordaliaRemoteReservationsController().PostTable(pPosting, 1, "", out string lError);
            return lError;
        }

        /// <summary>Every row pSql selects on the terminal's database, or on pConnection's: columns joined by '|', rows by ';'.</summary>
        private static string rows(string pSql, string pConnection = null)
        {
            var lRows = new List<string>();
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler(pConnection ?? SdlCache.mStrDBConnectionString))
            {
                lDB.CreateCommand(pSql);
                using (var lReader = lDB.ExecuteReader())
                    while (lReader.Read())
                        lRows.Add(string.Join("|", Enumerable.Range(0, lReader.FieldCount).Select(i => lDB.SQLGetString(lReader, i))));
            }
            return string.Join(";", lRows);
        }

        private string hostedLines(string pColumns = "ReservationID, AccountID, ProductID, PaymentTypeID, Quantity, Amount, Tax1, IsCashSale, POSReceipt, UserID") =>
            rows("SELECT " + pColumns + " FROM SdTransactions WHERE Cancel_TransactionID IS NULL ORDER BY TransactionID", mHosted);

        private PostedTableResponse send(string pData) =>
            new Wrapper.CommunicationWrapper(APIs.Sdl, mServer.Url, 1, true).Post<PostedTableResponse>("/POSApp/RemoteRes/SaveRemotePOSPostedTable", new RemotePostedData { StringData = pData });

        [Fact]
        public void RemoteReservationsWrapper_ChoosesNightsBridgeForAVenueWithABBID_ElseLordalia()
        {
            Assert.Equal((RemoteResTypeEnum.Lordalia, true), (RemoteReservationsWrapper.GetResTypeEnum(), RemoteReservationsWrapper.GetResIsActive()));
            var lSetup = VenueController.GetPOSRemoteResSetup();
            Assert.Equal((mServer.Url, 1, true), (lSetup.RemotePOSHostedURL, lSetup.RemotePOSHostedVenueID, lSetup.PostCasualSales));
            Assert.Same(lSetup, InterfaceController.GetPOSRemoteResSetup());

            // Lordalia needs the hosted venue as well as the URL.
            TestDatabase.Exec("UPDATE SdVenues SET RemotePOSHostedVenueID=NULL");
            SdlCache.ResetAll();
            Assert.Equal((RemoteResTypeEnum.Lordalia, false), (RemoteReservationsWrapper.GetResTypeEnum(), RemoteReservationsWrapper.GetResIsActive()));

            TestDatabase.Exec("UPDATE SdVenues SET NightsBridgeBBID='BB7'");
            SdlCache.ResetAll();
            Assert.Equal((RemoteResTypeEnum.NightsBridge, true), (RemoteReservationsWrapper.GetResTypeEnum(), RemoteReservationsWrapper.GetResIsActive()));
        }

        [Fact]
        public void PostTable_ToAFolio_ArrivesOnTheHostedReservation_AndClosesTheTab()
        {
            int lTab = tab();
            Assert.Equal("", post(posting(lTab, 1234)));

            Assert.Equal("1234||1001||2|40|5.22|0|" + lTab + "-T5-1|1", hostedLines());
            Assert.Equal("1|1234|1|1", rows("SELECT Closed, ExternalReservationID, MIN(T.IsPostedToSocket), COUNT(*) FROM SdPosTabs P INNER JOIN SdTransactions T ON T.PosTabID=P.PosTabID WHERE P.PosTabID=" + lTab + " GROUP BY Closed, ExternalReservationID"));
            Assert.EndsWith("Table : T5 Posted to remote system. Reservation Folio # : 1234", rows("SELECT Description FROM SdActivities WHERE Tag=" + lTab));
        }

        [Fact]
        public void ReinstateClosedTable_ReversesThePostedBatch_SoTheTableMayBePostedAgain()
        {
            int lTab = tab();
            Assert.Equal("", post(posting(lTab, 1234)));

            var lResponse = TablesController.ReinstateClosedTable(lTab, 1);
            Assert.True(lResponse.Result, lResponse.ResponseMessage);
            Assert.Equal("", hostedLines());
            Assert.Equal("0||0", rows("SELECT P.Closed, P.ExternalReservationID, T.IsPostedToSocket FROM SdPosTabs P INNER JOIN SdTransactions T ON T.PosTabID=P.PosTabID WHERE P.PosTabID=" + lTab));

            // The receipt is no longer live on the hosted side, so the same table posts again; a
            // table never posted reverses as "No transactions found", which counts as done.
            Assert.Equal("", post(posting(lTab, 1234)));
            Assert.Equal("1234|2|40", hostedLines("ReservationID, Quantity, Amount"));
            int lOther = tab("T6");
            TablesController.CloseTable(TablesController.Load(lOther), 1, "", "").Wait();
            Assert.True(TablesController.ReinstateClosedTable(lOther, 1).Result);
        }

        [Fact]
        public void InHouseGuestsAndRemoteAccounts_ComeFromTheHostedSide_AndAnAccountPostingShowsInItsBalance()
        {
            var lController = new LordaliaRemoteReservationsController();
            Assert.Equal("1234|10 - Sea view|Bob Ray|55|-1", string.Join(";", lController.GetInHouseGuests().Select(g => string.Join("|", g.ResID, g.Room, g.Name, g.ContactID, g.AccountID))));
            Assert.Equal("7|Acme|500", string.Join(";", lController.GetRemoteAccounts(-1, false, new List<string> { "acm" }).Select(a => a.AccountNumber + "|" + a.Name + "|" + a.TotalAvail.ToString("0"))));
            Assert.Empty(lController.GetRemoteAccounts(-1, true, new List<string>()));

            int lTab = tab();
            Assert.Equal("", post(posting(lTab, pAccNumber: "7")));
            Assert.Equal("|7|1001||2|40", hostedLines("ReservationID, AccountID, ProductID, PaymentTypeID, Quantity, Amount"));
            Assert.Equal("1|7", rows("SELECT Closed, ExternalAccountID FROM SdPosTabs WHERE PosTabID=" + lTab));
            Assert.Equal(40m, lController.GetRemoteAccountBalance(7));
            // The bill of a tab closed to a remote account the hosted side no longer lists still shows.
            TestDatabase.Exec("UPDATE SdPosTabs SET ExternalAccountID=8 WHERE PosTabID=" + lTab);
            Assert.EndsWith("|Allocated To Remote Account:-40.00", string.Join("|", TransactionsController.GetTransactions(lTab, true, "").Select(t => t.Description + ":" + t.Total.ToString("0.00"))));
        }

        [Fact]
        public void PostTable_AsACasualSale_NeedsCasualPostingsOn_AndAZeroBalance()
        {
            int lTab = tab();
            Assert.Equal(lTab + "-T5-1 - Casual Sale Balances must be Zero!", post(posting(lTab)));
            var lPayment = new SdhTransactionModel(1, TransactionTypes.Income) { PosTabID = lTab, Amount = -40, Comments = "Cash", POSTerminalID = "T1" };
            Assert.True(TransactionsController.SaveNewTransaction(ref lPayment, -1, -1, -1, 1, true, 1));

            Assert.Equal("", post(posting(lTab)));
            Assert.Equal("||1001||2|40|5.22|1|" + lTab + "-T5-1|1;|||1|1|-40|0|1|" + lTab + "-T5-1|1", hostedLines());
            Assert.True(TablesController.IsTableClosed(lTab));
            // The hosted side invoices the casual sale in the background (waited for up to 20 s).
            for (int i = 0; i < 200 && rows("SELECT COUNT(*) FROM SdInvoices", mHosted) == "0"; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal("Cash Sale (Interface Receipt - " + lTab + "-T5-1)|2", rows("SELECT I.Comments, COUNT(*) FROM SdInvoices I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID GROUP BY I.Comments", mHosted));

            TestDatabase.Exec("UPDATE SdVenues SET POSRemoteResPostCasualSales=0");
            SdlCache.ResetAll();
            Assert.Equal("Casual Sale postings not activated", post(posting(tab("T6"))));

            // A receipt left with a balance is not invoiced.
            TestDatabase.Exec("INSERT INTO SdTransactions (ProductID, PaymentTypeID, Quantity, Amount, IsCashSale, POSReceipt) VALUES (1001, NULL, 2, 40, 1, '9-T9-1'), (NULL, 1, 1, -20, 1, '9-T9-1')");
            Assert.False(LordaliaRemoteReservationsController.GenerateCasualSaleInvoice("9-T9-1"));
            Assert.Equal("0", rows("SELECT COUNT(*) FROM SdInvoices WHERE Comments LIKE '%9-T9-1%'"));
        }

        [Fact]
        public void PostTable_RefusesNoTabAClosedTabOrNoHostedURL_AndReportsTheHostedRefusal()
        {
            Assert.Equal("POS Table does not exist!", post(posting(0, 1234)));

            int lTab = tab();
            Assert.Equal("Send Failed - Could not find Reservation for Folio 999", post(posting(lTab, 999)));
            Assert.Equal("0|0", rows("SELECT Closed, MAX(T.IsPostedToSocket) FROM SdPosTabs P INNER JOIN SdTransactions T ON T.PosTabID=P.PosTabID WHERE P.PosTabID=" + lTab + " GROUP BY Closed"));
            Assert.Equal("", hostedLines());

            TablesController.CloseTable(TablesController.Load(lTab), 1, "", "").Wait();
            Assert.Equal("Table is already Closed", post(posting(lTab, 1234)));

            TestDatabase.Exec("UPDATE SdVenues SET RemotePOSHostedURL=NULL");
            SdlCache.ResetAll();
            Assert.Equal("The remote servers Hosted URL is not set.", post(posting(tab("T6"), 1234)));
        }

        [Fact]
        public void NightsBridge_PostsATableToABooking_ClosesIt_AndRefusesToReinstateIt()
        {
            TestDatabase.Exec("UPDATE SdVenues SET NightsBridgeBBID='BB7'");
            SdlCache.ResetAll();
            var lController = new NightsBridgeRemoteReservationsController();
            Assert.Null(lController.GetInHouseGuests<NightsBridgeReservation>());

            Settings.Current.NightsBridgeURL = mServer.Url + "/nightsbridge";
            var lBooking = lController.GetInHouseGuests<NightsBridgeReservation>().Single();
            Assert.Equal((1234, "Bob Ray"), (lBooking.BookingID, lBooking.GuestName));

            int lTab = tab();
            Assert.False(lController.PostTable(new NightsBridgePostingsStruct { PosTabID = lTab, NightsBridgeRes = new NightsBridgeReservation() }, 1, "", out string lError));
            Assert.Equal("There must be a NightsBridge BookingID", lError);
            Assert.False(lController.PostTable(new NightsBridgePostingsStruct { PosTabID = lTab, NightsBridgeRes = new NightsBridgeReservation { BookingID = 999 } }, 1, "", out lError));
            Assert.Equal("Booking 999 not found", lError);

            Assert.True(lController.PostTable(new NightsBridgePostingsStruct { PosTabID = lTab, NightsBridgeRes = lBooking }, 1, "", out lError));
            Assert.Equal("1234|2|40|Coke", hostedLines("ReservationID, Quantity, Amount, Comments"));
            Assert.Equal("1|1234", rows("SELECT Closed, ExternalReservationID FROM SdPosTabs WHERE PosTabID=" + lTab));
            Assert.Equal("NightsBridge tables may not be re-instated.", TablesController.ReinstateClosedTable(lTab, 1).ResponseMessage);
        }

        [Fact]
        public void SaveRemotePOSPostedTable_SavesABatchsSaleLevyExpenseAndPayment_ToTheAccount()
        {
            string lReceipt = "42-T5-1";
            var lSale = new PosSocketAPIModel.SocketTranDetails { Reference = "7", Receipt = lReceipt, Date = "01/02/2026", Time = "9:05:00", ExclAmt = 34.78m, VATAmt = 5.22m, TermNo = "T1", WaiterName = "Ann Lee", Category = "Coke", Qty = 2, TransactionID = 900, ResContactID = -1, ResAccountID = -1 };
            var lLevy = new PosSocketAPIModel.SocketTranDetails { Reference = "7", Receipt = lReceipt, ExclAmt = 1, TermNo = "T1", WaiterName = "Ann Lee", Category = "Tourism | 2, Coke", Qty = 1, LevySource_TransactionID = 900, ResContactID = -1, ResAccountID = -1 };
            var lCorkage = new PosSocketAPIModel.SocketTranDetails { Reference = "7", Receipt = lReceipt, ExclAmt = 10, TermNo = "T1", WaiterName = "Ann Lee", Category = "Corkage", Qty = 1, ResContactID = -1, ResAccountID = -1 };
            var lPayment = new PosSocketAPIModel.SocketPayTranDetails { Reference = "7", Receipt = lReceipt, PaymentTypeID = 1, TermNo = "T1", Ammount = -20.5m, WaiterName = "Ann Lee", Qty = 1, ResContactID = -1, ResAccountID = -1 };
            string lBatch = PosSocketAPIModel.Batch(new List<string>
            {
                PosSocketAPIModel.SocketTranDetails.ToString("ACCSALE", lSale), PosSocketAPIModel.SocketTranDetails.ToString("ACCLVY", lLevy),
                PosSocketAPIModel.SocketTranDetails.ToString("ACCEXP", lCorkage), PosSocketAPIModel.SocketPayTranDetails.ToString("ACCPAY", lPayment)
            });
            Assert.StartsWith("<BATCH><ACCSALE>7;01/02/2026;9:05:00;42-T5-1;34.78;5.22;T1;0;Ann Lee;;Coke;0;2;900;0;-1;-1<ACCSALEEOF><ACCLVY>", lBatch);
            Assert.Contains("<ACCPAY>1;;;42-T5-1;T1;-20.5;Ann Lee;7;1;-1;-1<ACCPAYEOF><BATCHEOF>", lBatch);

            Assert.True(send(lBatch).Saved);
            string lSaleID = rows("SELECT TransactionID FROM SdTransactions WHERE ProductID=1001", mHosted);
            // The levy points at the hosted sale, an unknown expense type is created, and the
            // revenue centre of the terminal ends each comment.
            Assert.Equal("7|1001|||40|Coke - Drinks|;7||1||1|2  Coke - Drinks|" + lSaleID + ";7||||10|Corkage - Drinks|;7|||1|-20.5|Cash - Drinks|",
                hostedLines("AccountID, ProductID, LevyID, PaymentTypeID, Amount, Comments, LevySource_TransactionID"));
            Assert.Equal("Corkage|10", rows("SELECT E.Name, T.Amount FROM SdTransactions T INNER JOIN SdlExpenseTypes E ON E.ExpenseTypeID=T.ExpenseTypeID", mHosted));

            // The receipt already posted is refused whole.
            var lAgain = send(lBatch);
            Assert.False(lAgain.Saved);
            Assert.Equal("4", rows("SELECT COUNT(*) FROM SdTransactions", mHosted));
        }

        [Fact]
        public void SaveRemotePOSPostedTable_GivesTheAnswersItsChecksFor()
        {
            Assert.Equal((false, "Command not found"), answer(send("<CASPAY>1;d;t;42-T5-1;T1;5;Ann<CASPAYEOF>")));
            Assert.Equal((false, "Payment type not found"), answer(send("<BATCH><CASPAY>9;d;t;42-T5-1;T1;5;Ann<CASPAYEOF><BATCHEOF>")));
            Assert.Equal((false, "Could not find Reservation for Folio 999"), answer(send("<BATCH><GSTSALE>999;d;t;42-T5-1;10;0;T1;0;Ann;;Coke<GSTSALEEOF><BATCHEOF>")));
            Assert.Equal((false, "Could not find Levy Type ('x')"), answer(send("<BATCH><CASLVY>0;d;t;42-T5-1;1;0;T1;0;Ann;;Bed | x<CASLVYEOF><BATCHEOF>")));
            // A zero cash payment saves nothing and succeeds.
            Assert.Equal((true, null), answer(send("<BATCH><CASPAY>1;d;t;42-T5-1;T1;0.00;Ann<CASPAYEOF><BATCHEOF>")));
            Assert.Equal("0", rows("SELECT COUNT(*) FROM SdTransactions", mHosted));
            Assert.Equal((false, "Command not found"), answer(send("<BATCH><CASXYZ>1;d;t;42-T5-1;T1;5;Ann<CASXYZEOF><BATCHEOF>")));
            // Sections set apart by line breaks are read too.
            Assert.True(send("<BATCH>\r\n<CASPAY>1;d;t;43-T5-1;T1;-5;Ann<CASPAYEOF>\r\n<CASPAY>1;d;t;43-T5-1;T1;-7;Ann<CASPAYEOF>\r\n<BATCHEOF>").Saved);
            Assert.Equal("-5;-7", rows("SELECT Amount FROM SdTransactions ORDER BY TransactionID", mHosted));
        }

        private static (bool, string) answer(PostedTableResponse pResponse) => (pResponse.Saved, pResponse.ErrorMessage);
    }
}
