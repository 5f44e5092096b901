using Infrastructure.Common.Models;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Controllers.Sync_Controllers.Sync_Models;
using StandalonePOS.Controllers.SyncControllers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace StandalonePOS.Tests
{
    public class SyncTests
    {
        private static readonly string mNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        /// <summary>Points the library at a database made before.</summary>
        private static void use(string pFile)
        {
            SdlCache.mStrDBConnectionString = "Data Source=" + pFile;
            SdlCache.ResetAll();
        }

        /// <summary>What the hosted side sends down from the library's database: every master-data call's answer.</summary>
        private static async Task<string> masterData() => JsonConvert.SerializeObject(await SyncDown.SyncDownHosted.FetchStandaloneData());

        [Fact]
        public async Task SyncData_FillsAnEmptyTerminalWithTheHostedMasterData()
        {
            string lHosted = TestDatabase.Create();
            TestDatabase.Exec(
                "INSERT INTO SdUsers (UserID, Firstname, Lastname, Username, Password, AuthApps, IsSuperUser, IsActive) VALUES " +
                "(1, 'Ann', 'Lee', 'ann', EncryptByPassPhrase('ann', CONVERT(nvarchar, '1234')), 2048, 1, 1)",
                "INSERT INTO SxUserAppSecurity (LinkID, UserID, AppSecuretyID) VALUES (1, 1, 1000)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1)",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, IsActive) VALUES (1, 'Tip', 1)",
                "INSERT INTO SdlPayoutReasons (PayoutID, Reason, IsActive) VALUES (2, 'Ice', 1)",
                "INSERT INTO SdlCashDenominations (CashDenominationID, Value, IsActive) VALUES (1, 10, 1)",
                "INSERT INTO SdlStorageAreas (AreaID, Name, IsActive) VALUES (1, 'Bar', 1)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1)",
                "INSERT INTO SdlLevies (LevyID, Name, Amount, IsActive) VALUES (1, 'Tourism', 1.5, 1)",
                "INSERT INTO SdlTitles (TitleID, Name, IsActive) VALUES (1, 'Mr', 1)",
                "INSERT INTO SdlPOSVoidReasons VALUES (1, 'Spilt', 1)", "INSERT INTO SdlDiscountReasons VALUES (1, 'Staff', 1)",
                "INSERT INTO [Pre-Defined Tables] (TableID, Name, IsActive) VALUES (1, 'Patio', 1)",
                "INSERT INTO PaymentDevices (PaymentDeviceID, Name, ModelID, IsActive) VALUES (1, 'Card', 2, 1)",
                "INSERT INTO SdlSalesProductTypes (SalesProductTypeID, Name, IsActive) VALUES (10, 'Food', 1)",
                "INSERT INTO SdlSalesSubCategories (SalesSubCategoryID, Name, SalesProductTypeID, IsActive) VALUES (20, 'Mains', 10, 1)",
                "INSERT INTO SdlProductTypes (ProductTypeID, Name, IsActive, SalesDepartments) VALUES (1, 'Rooms', 1, '3, 7')",
                "INSERT INTO SlCountries (CountryID, Name) VALUES (1, 'SA')",
                "INSERT INTO SdlProvinces (ProvinceID, Name, CountryID) VALUES (1, 'GP', 1)",
                "INSERT INTO SdlCities (CityID, ProvinceID, CountryID, Name) VALUES (1, 1, 1, 'Pta')",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalName, IsActive) VALUES (5, 'Bar', 1)",
                "INSERT INTO SxCategoryStorageArea (LinkID, TerminalID, CategoryID, StorageAreaID, Printer) VALUES (1, 5, 10, 1, 'P1')",
                "INSERT INTO SdAccounts (AccountID, AccountTypeID, Name, Taxed, IsActive, ExcludeGratuities, BlockPos, IsDebtor) VALUES (3, 5, 'Acme', 1, 1, 0, 0, 1)",
                "INSERT INTO SdlInterfaces (VenueID, EstID, ESDPort) VALUES (1, 9, 5)",
                "INSERT INTO SdlRateNames (RateNameID, Name, IsActive) VALUES (1, 'Std', 1)",
                "INSERT INTO SdMonthRates (MonthRateID, ProductID, RateNameID, MonthVal, YearVal, RateType, IsActive) VALUES (1, 1001, 1, 1, 2026, 1, 1)",
                "INSERT INTO SxPOSRateRules (POSRateRuleID, IsActive) VALUES (1, 1)",
                "INSERT INTO SxModifierRules (ModifierRuleID, IsActive) VALUES (1, 1)",
                "INSERT INTO SdlPOSComments (POSCommentID, POSComment, IsActive) VALUES (1, 'No ice', 1)",
                "INSERT INTO SxLevyTax VALUES (1, 1, 1)", "INSERT INTO SxProductTypeTax VALUES (1, 1, 1, 1)", "INSERT INTO SxRateNameLevy VALUES (1, 1, 1, 0)",
                "INSERT INTO SdlPOSRevenueCentres (POSRevenueID, Name, IsActive) VALUES (1, 'Bar', 1)",
                "INSERT INTO SdPosDeliveries (DeliveryID, PosTabID, ContactID, DateCreated) VALUES (1, 5, 3, '" + mNow + "')",
                "INSERT INTO SdlDisplaySequenceCategory VALUES (1, 10, 5, 1)", "INSERT INTO SdlDisplaySequenceSubCategory VALUES (1, 10, 5, 20, 1)",
                "INSERT INTO SdlDisplaySequenceProduct VALUES (1, 5, 10, 20, 1001, 1)",
                "INSERT INTO SdlProducts (ProductID, Name, IsActive, ProductTypeID) VALUES (1001, 'Coke', 1, 1)",
                "INSERT INTO SxSalesCategoryProducts (LinkID, ProductID, Name, SalesProductTypeID) VALUES (1, 1001, 'Coke', 10)");
            string lExpected = await masterData();

            TestDatabase.Create();
            using (var lServer = new HostedServerProcess(lHosted))
                Assert.True(await SyncDown.SyncDownLocal.SyncData(lServer.Url));

            // Every master-data call on the terminal now answers as it does on the hosted side.
            Assert.Equal(lExpected, await masterData());
            Assert.Contains("\"Password\":\"1234\"", lExpected);
            Assert.Contains("\"Printer\":\"P1\"", lExpected);
        }

        [Fact]
        public async Task Sync_GivesFalse_ForAnEmptyUrlOrAHostedSideThatSendsNothing()
        {
            Assert.False(await SyncDown.SyncDownLocal.SyncData(""));
            Assert.False(await SyncUp.SyncUpLocal.SyncTableData(""));
            Assert.False(await SyncUp.SyncUpLocal.SyncTimerData(null));

            // The hosted database has no rate names table, so its fetch fails and it answers
            // null; the terminal keeps what it has.
            string lHosted = TestDatabase.Create();
            TestDatabase.Exec("DROP TABLE SdlRateNames");
            TestDatabase.Create();
            TestDatabase.Exec("INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1)");
            using (var lServer = new HostedServerProcess(lHosted))
                Assert.False(await SyncDown.SyncDownLocal.SyncData(lServer.Url));
            Assert.Equal("Cash", TestDatabase.Scalar("SELECT Name FROM SdlPaymentTypes"));
        }

        /// <summary>A closed tab 42 of user 1 with a sale and its payment, and an activity tagged to it.</summary>
        private static void closedTab42(string pLineColumns = "", string pLineValues = "")
        {
            TestDatabase.Exec(
                "INSERT INTO SdPosTabs (PosTabID, Name, UserID, Closed, Closed_Date, DateCreated) VALUES (42, 'T1', 1, 1, '" + mNow + "', '" + mNow + "')",
                "INSERT INTO SdTransactions (PosTabID, UserID, ProductID, PaymentTypeID, Quantity, ReturnedType, Amount, DateCreated" + pLineColumns + ") VALUES " +
                "(42, 1, 1001, NULL, 1, 0, 30, '" + mNow + "'" + pLineValues + "), (42, 1, NULL, 1, 1, 0, -30, '" + mNow + "'" + pLineValues + ")",
                "INSERT INTO SdActivities (ActivityID, UserID, Description, ActionDate, Category, Tag) VALUES (1, 1, 'Table : T1 - Closed', '" + mNow + "', 1, 42)");
        }

        [Fact]
        public async Task SyncTimerData_StoresAClosedTableWithItsActivitiesOnceUnderANewId_AndStampsIt()
        {
            string lHosted = TestDatabase.Create();
            TestDatabase.Exec("INSERT INTO SdPosTabs (PosTabID, Name) VALUES (42, 'Another terminal''s')");
            TestDatabase.Create();
            closedTab42();
            ActivityLogsController.AddPosActivity("Float counted", -1, 22);

            using (var lServer = new HostedServerProcess(lHosted))
            {
                Assert.True(await SyncUp.SyncUpLocal.SyncTimerData(lServer.Url));
                string lSynced = TestDatabase.Scalar("SELECT PosSyncedDate FROM SdPosTabs");
                Assert.NotEqual("", lSynced);
                Assert.Equal("0", TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE PosSyncedDate IS NULL"));
                Assert.Equal(lSynced, TestDatabase.Scalar("SELECT PosSyncedDate FROM SdActivities WHERE Tag=42"));
                // The untagged activity is stamped too, so the next tick has nothing to send.
                Assert.Equal("0", TestDatabase.Scalar("SELECT COUNT(*) FROM SdActivities WHERE PosSyncedDate IS NULL"));
                Assert.False(await SyncUp.SyncUpLocal.SyncTimerData(lServer.Url));

                // Sent again, as when the answer was lost: the hosted side keeps its one copy and
                // answers with its first date.
                TestDatabase.Exec("UPDATE SdPosTabs SET PosSyncedDate=NULL", "UPDATE SdTransactions SET PosSyncedDate=NULL", "UPDATE SdActivities SET PosSyncedDate=NULL");
                Assert.True(await SyncUp.SyncUpLocal.SyncTableData(lServer.Url, 42));
                Assert.Equal(lSynced + "," + lSynced, TestDatabase.Scalar("SELECT PosSyncedDate FROM SdPosTabs") + "," + TestDatabase.Scalar("SELECT MIN(PosSyncedDate) FROM SdTransactions"));
            }

            use(lHosted);
            string lNewID = TestDatabase.Scalar("SELECT PosTabID FROM SdPosTabs WHERE StandalonePosTabID=42");
            Assert.Equal(("1", "43"), (TestDatabase.Scalar("SELECT COUNT(*) FROM SdPosTabs WHERE StandalonePosTabID=42"), lNewID));
            Assert.Equal("2", TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE StandalonePosTabID=42 AND PosTabID=" + lNewID));
            Assert.Equal("Table : T1 - Closed,Float counted", TestDatabase.Scalar("SELECT group_concat(Description) FROM (SELECT Description FROM SdActivities ORDER BY ActivityID)"));
            Assert.Equal("2", TestDatabase.Scalar("SELECT COUNT(*) FROM SxInvoiceTransaction"));
        }

        [Fact]
        public async Task SyncCashupsTimerData_NumbersTheCashupOnTheHostedSide_AndDeletesItOnTheTerminal()
        {
            string lHosted = TestDatabase.Create();
            // The tab is already up (as SyncTableData left it), and cash-up 7 is the hosted's last.
            TestDatabase.Exec("INSERT INTO SdPosTabs (PosTabID, StandalonePosTabID, Name) VALUES (50, 42, 'T1')",
                "INSERT INTO SdTransactions (PosTabID, StandalonePosTabID, Amount) VALUES (50, 42, 30), (9, 9, 5)",
                "UPDATE SdTransactions SET CashUpNumber=7 WHERE PosTabID=9");
            TestDatabase.Create();
            closedTab42(", CashUpNumber, DateCashedUp", ", 3, '" + mNow + "'");
            // A second waiter's line on the same tab: the tab is still sent once.
            TestDatabase.Exec("INSERT INTO SdTransactions (PosTabID, UserID, Amount, CashUpNumber, DateCashedUp) VALUES (42, 2, 0, 3, '" + mNow + "')",
                "INSERT INTO SdCashupPayments VALUES (1, 3, 1, 30)", "INSERT INTO SXCashUps VALUES (1, 3, 100, 130, 100, 0, 0, 30)");

            using (var lServer = new HostedServerProcess(lHosted))
                await SyncUp.SyncUpLocal.SyncCashupsTimerData(lServer.Url);

            Assert.Equal("0,0,0,0", string.Join(",", new[] { "SdPosTabs", "SdTransactions", "SdCashupPayments", "SXCashUps" }
                .Select(t => TestDatabase.Scalar("SELECT COUNT(*) FROM " + t))));
            use(lHosted);
            Assert.Equal(("8", "8:30", "8:130"), (TestDatabase.Scalar("SELECT CashUpNumber FROM SdTransactions WHERE PosTabID=50"),
                TestDatabase.Scalar("SELECT CashUpID || ':' || Amount FROM SdCashupPayments"), TestDatabase.Scalar("SELECT CashUpNumber || ':' || Total FROM SXCashUps")));
        }

        [Fact]
        public void PostSyncUpData_ChargesAConferenceLineToItsReservation_RoundedIntoTheBalance()
        {
            TestDatabase.Create();
            TestDatabase.Exec("INSERT INTO SdReservations (ReservationID, IsConference) VALUES (7, 1)");
            var lLine = new SdhTransactionModel { TransactionID = 5, PosTabID = 42, ReservationID = 7, Quantity = 1, Amount = 12.345m, RecipeExclusions = new List<int>() };
            var lTable = new TablesSyncUpModel { PosTab = new SdhPosTabModel { PosTabID = 42, Name = "T1", Closed = true, DateCreated = DateTime.Now }, TableTransactions = new List<SdhTransactionModel> { lLine } };

            Assert.True(SyncUp.SyncUpHosted.PostSyncUpData(new SyncUpModel { Tables = new List<TablesSyncUpModel> { lTable }, Activities = new List<ActivitySyncUpModel>() }).TablesSucceeded);

            Assert.Equal("7:12.35", TestDatabase.Scalar("SELECT Conf_ReservationID || ':' || Amount FROM SdTransactions WHERE StandalonePosTabID=42"));
            Assert.Equal("12.35", TestDatabase.Scalar("SELECT Balance FROM SdReservations"));
            Assert.False(SyncUp.SyncUpHosted.PostSyncUpData(null).TablesSucceeded);
        }
    }
}
