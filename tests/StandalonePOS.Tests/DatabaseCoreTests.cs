using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SdlUtils;
using StandalonePOS.Controllers;
using System;
using System.Collections.Generic;
using Xunit;

namespace StandalonePOS.Tests
{
    public class DatabaseCoreTests
    {
        private static readonly string mNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        private static readonly string mYesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss.fff");

        public DatabaseCoreTests()
        {
            TestDatabase.Create();
        }

        [Fact]
        public void FilesSql_WithHints_Top_IsNull_CastAsDate_ReadsTheInsertedRows()
        {
            TestDatabase.Exec(
                "INSERT INTO SdlProducts (ProductID, Name) VALUES (5, 'Room 5')",
                "INSERT INTO SdReservations (ReservationID, ProductID) VALUES (7, 5)",
                "INSERT INTO SdUsers (UserID, Username) VALUES (1, 'ann')",
                "INSERT INTO SdPosTabs (PosTabID, Name, Closed, Closed_Date) VALUES (1, 'T1', 1, '" + mNow + "'), (2, 'T2', 1, '" + mYesterday + "')",
                "INSERT INTO SdTransactions (PosTabID, UserID, PaymentTypeID, Amount, PayoutReason, DateCreated) VALUES (1, 1, 20, -15, 'Ice', '" + mYesterday + "')",
                "INSERT INTO SdTransactions (PosTabID, AccountID, Amount) VALUES (1, 3, 30), (2, 3, 20)",
                "INSERT INTO SdAccounts (AccountID, AccountTypeID, AccountNumber, Name, IsActive, BlockPos, DailyCreditLimit, HasDailyCreditLimit) " +
                "VALUES (3, 5, 'A3 ', 'Acme', 1, 0, 100, 1), (4, 5, 'A4', 'Blocked', 1, 1, 0, 0)");

            // ISNULL, '+' joining text and WITH (NOLOCK); a missing description gives ''.
            Assert.Equal("Room 5 - ", ReservationsController.GetRoomName(7));

            // SELECT TOP 1 sub-queries.
            var lPayout = Assert.Single(PayoutsController.GetPayouts(DateTime.Today.AddDays(-1), DateTime.Today));
            Assert.Equal(("ann", "T1", true, -15m), (lPayout.UserName, lPayout.TableName, lPayout.Closed, lPayout.Amount));

            // (NOLOCK) before an alias and CAST(.. AS DATE): only today's closed tab counts.
            var lAccount = Assert.Single(AccountsController.GetAccounts(new List<string> { "acm" }, -1, false));
            Assert.Equal(("A3", 70m), (lAccount.AccountNumber, lAccount.DailyBalanceAvail));
        }

        [Fact]
        public void AddPosActivity_WritesARowNamingTheTable_AndSkipsEmptyText()
        {
            TestDatabase.Exec("INSERT INTO SdPosTabs (PosTabID, Name) VALUES (42, 'T5')");

            ActivityLogsController.AddPosActivity(" - test", 42, 1);
            ActivityLogsController.AddPosActivity("", 42, 1);
            ActivityLogsController.AddAppActivity(new Models.POSActivityModel { Description = "Login", Category = Infrastructure.Common.Enums.ActivityCategory.SPECIALEVENTS, Tag = -1, ActiveUserID = 2 });

            Assert.Equal("2", TestDatabase.Scalar("SELECT COUNT(*) FROM SdActivities"));
            Assert.Equal("Table : T5  - test|42|1", TestDatabase.Scalar("SELECT Description + '|' + CONVERT(nvarchar, Tag) + '|' + CONVERT(nvarchar, UserID) FROM SdActivities WHERE ActivityID=1"));
            // An activity not tied to a table has no Tag, so it syncs up on its own.
            Assert.Equal("Login|3", TestDatabase.Scalar("SELECT Description + '|' + CONVERT(nvarchar, Category) FROM SdActivities WHERE ActivityID=2 AND Tag IS NULL"));
        }

        [Fact]
        public void GetNextValue_GivesDistinctValues_OutsideAndInsideAnOpenTransaction()
        {
            TestDatabase.Exec("INSERT INTO SXCashUps (LinkID) VALUES (4)");
            // Drawn outside the transaction that inserts the rows, values still do not repeat.
            Assert.Equal(5, SdlSequence.GetNextValue("SXCashUps"));
            Assert.Equal(6, SdlSequence.GetNextValue("SXCashUps"));

            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                var lTran = lDB.BeginTransaction();
                lDB.CreateCommand("INSERT INTO SdActivities (ActivityID) VALUES (9)", lTran);
                lDB.ExecuteNonQuery();
                Assert.Equal(10, SdlSequence.GetNextValue("SdActivities", lDB, lTran));
            }
        }
    }
}
