using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Structs;
using SdlUtils;
using StandalonePOS.Controllers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace StandalonePOS.Tests
{
    /// <summary>Charging a table to rooms and reservations and swopping pre-charged products.</summary>
    public class ReservationTests
    {
        public ReservationTests()
        {
            TestDatabase.Create();
            TestDatabase.Exec(
                "INSERT INTO SdUsers (UserID, Firstname, Lastname, IsActive) VALUES (1, 'Ann', 'Lee', 1)",
                "INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, Name, IsActive) VALUES (1, 1, 'Rooms', 1), (2, 2, 'Food', 1)",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, Description, IsActive, NeverSold, IsSmallProduct, OnlySoldSmallerUnits) VALUES " +
                "(101, 1, '10', 'Sea view', 1, 0, 0, 0), (102, 1, '9', 'Garden', 1, 0, 0, 0), (2001, 2, 'Dinner', '', 1, 0, 0, 0)",
                "INSERT INTO SdContacts (ContactID, Firstname, Lastname, BlockFromPOS) VALUES (55, 'Ann', 'Lee', 0), (56, 'Bob', 'Ray', 0), (57, 'Cy', 'Dee', 0)",
                "INSERT INTO SdAccounts (AccountID, Name, BlockPos) VALUES (70, 'Acme', 0)",
                // 1236 is tentative and 1237 has gone out (status 4).
                "INSERT INTO SdReservations (ReservationID, ProductID, ContactID, ReservationStatusID, IsConference, IsConfRoom, POSBlock, IsTentative, IsActive) VALUES " +
                "(1234, 101, 55, 2, 0, 0, 0, 0, 1), (1235, 102, 56, 2, 0, 0, 0, 0, 1), (1236, 101, 57, 2, 0, 0, 0, 1, 1), (1237, 102, 57, 4, 0, 0, 0, 0, 1)",
                "INSERT INTO SxReservationContacts (ReservationID, ContactID, HaveAccount) VALUES (1234, 55, 1), (1235, 56, 1), (1236, 57, 1), (1237, 57, 1)",
                "INSERT INTO SdPosTabs (PosTabID, Name, UserID, Closed, IsDeleted) VALUES (42, 'T5', 1, 0, 0), (43, 'T6', 1, 0, 0)",
                // Line 3 is prepaid.
                "INSERT INTO SdTransactions (TransactionID, PosTabID, ProductID, Quantity, UnitPrice, Amount, IsPrePaid, IsCashSale, IsTransferred, ConsumedIndicator, ReturnedType) VALUES " +
                "(1, 42, 2001, 1, 20, 20, 0, 1, 0, 0, 0), (2, 42, 2001, 2, 15, 30, 0, 1, 0, 0, 0), (3, 42, 2001, 1, 5, 5, 1, 1, 0, 0, 0), (4, 43, 2001, 1, 8, 8, 0, 1, 0, 0, 0)");
        }

        /// <summary>Every row pSql selects: columns joined by '|', rows by ';'.</summary>
        private static string rows(string pSql)
        {
            var lRows = new List<string>();
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                lDB.CreateCommand(pSql);
                using (var lReader = lDB.ExecuteReader())
                    while (lReader.Read())
                        lRows.Add(string.Join("|", Enumerable.Range(0, lReader.FieldCount).Select(i => lDB.SQLGetString(lReader, i))));
            }
            return string.Join(";", lRows);
        }

        private static string lines(string pWhere = "") => rows("SELECT TransactionID, ReservationID, ContactID, AccountID, Conf_ReservationID, IsCashSale, TerminalID FROM SdTransactions " + pWhere + " ORDER BY TransactionID");

        [Fact]
        public async Task TransferPOSTransToRoom_ChargesTheUnpostedLinesToTheFolio_AndClosesTheTable()
        {
            var lTargets = ReservationsController.LoadInHouseReservationsForPOS();
            Assert.Equal("1235 9 - Garden Bob Ray;1234 10 - Sea view Ann Lee", string.Join(";", lTargets.Select(t => t.ResID + " " + t.Room + " " + t.Name)));

            Assert.True(await TransactionsController.TransferPOSTransToRoom(42, 1, "", lTargets[1]));
            Assert.Equal("1|1234|55|||0|Acc;2|1234|55|||0|Acc;3|||||1|", lines("WHERE PosTabID=42"));
            Assert.Equal("1|1234|1", rows("SELECT Closed, ExternalReservationID, Closed_UserID FROM SdPosTabs WHERE PosTabID=42"));
            Assert.Equal("50", TestDatabase.Scalar("SELECT Balance FROM SdReservations WHERE ReservationID=1234"));
            Assert.Equal("Table : T5 Closed to reservation : folio# 1234", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=42"));
        }

        [Fact]
        public async Task TransferPOSTransToRoom_ToAnAccountOrAConference_ChargesItAndNamesTheClose()
        {
            Assert.True(await TransactionsController.TransferPOSTransToRoom(42, 1, "", new ReserTagInfo { ResID = 0, ContactID = -1, AccountID = 70, Name = "Acme " }));
            Assert.Equal("1|||70||0|Acc;2|||70||0|Acc", lines("WHERE PosTabID=42 AND IsPrePaid=0"));
            Assert.Equal("Table : T5 Closed to account : Acme", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=42"));

            // A conference charge is made on the "Conf" terminal and names the conference.
            Assert.True(await TransactionsController.TransferPOSTransToRoom(43, 1, "", new ReserTagInfo { ResID = 1235, IsConference = true, ContactID = 56, AccountID = 70 }));
            Assert.Equal("4|1235||70|1235|0|Conf", lines("WHERE PosTabID=43"));
        }

        [Fact]
        public async Task AllocatedLines_GoEachToItsRoom_AndTheTableClosesToMultipleReservations()
        {
            Assert.False(TransactionsController.AllocateTransDirectlyToRoom(0, 42, 1));
            TestDatabase.Exec("UPDATE SdTransactions SET Room_ProductID=1235 WHERE TransactionID=2");
            Assert.False(TransactionsController.AllPOSTransactionsAllocated(42));
            Assert.True(TransactionsController.AllocateTransDirectlyToRoom(1234, 42, 1));
            Assert.True(TransactionsController.AllPOSTransactionsAllocated(42));

            Assert.True(await TransactionsController.TransferPOSTransDirectlyToRoom(42, 1, ""));
            // The prepaid line stays allocated but is not charged.
            Assert.Equal("1|1234|55|||0|Acc;2|1235|56|||0|Acc;3|||||1|", lines("WHERE PosTabID=42"));
            Assert.Equal("Table : T5 Closed to multiple reservations", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=42"));
            Assert.Equal("Allocated To : Ann Lee", TransactionsController.GetTransactions(42, true, "").Select(t => t.Description).FirstOrDefault(d => d != null && d.Contains("Ann")));

            // A closed table gives false, though its allocated lines still move.
            TestDatabase.Exec("UPDATE SdTransactions SET ReservationID=NULL WHERE TransactionID=1");
            Assert.False(await TransactionsController.TransferPOSTransDirectlyToRoom(42, 1, ""));
            Assert.Equal("1234", TestDatabase.Scalar("SELECT ReservationID FROM SdTransactions WHERE TransactionID=1"));

            Assert.Equal(("10 - Sea view", ""), (ReservationsController.GetRoomName(1234), ReservationsController.GetRoomName(999)));
        }

        [Fact]
        public void SwopPosProducts_TheLineTakesOverThePreChargedProduct_WhichIsCancelled()
        {
            // 5555 is the guest's pre-charged dinner. 5556 is charged to an account, 5557 was
            // cancelled and 5558 is a POS line already on the folio: only the first two are unprocessed.
            TestDatabase.Exec("INSERT INTO SdTransactions (TransactionID, PosTabID, ReservationID, ContactID, AccountID, ProductID, PackageID, Quantity, UnitPrice, Amount, IsPOSPrinted, ConsumedIndicator, Cancel_TransactionID, DateEffective) VALUES " +
                "(5555, NULL, 1234, 55, NULL, 2001, 7, 1, 18, 18, 0, 0, NULL, '2026-01-05 00:00:00.000'), (5556, NULL, 1234, NULL, 70, 2001, 7, 1, 18, 18, 0, 0, NULL, NULL), " +
                "(5557, NULL, 1234, 55, NULL, 2001, 7, 1, 18, 18, 0, 0, 9999, NULL), (5558, 43, 1234, 55, NULL, 2001, NULL, 1, 8, 8, 0, 0, NULL, NULL)");
            string ids(List<ReservationProductDetails> pList) => string.Join(",", pList.Select(p => p.TransactionID));
            Assert.Equal("5555,5556", ids(ProductsController.GetReservationsUnProcessedProducts(1234, -1, -1)));
            Assert.Equal("5556", ids(ProductsController.GetReservationsUnProcessedProducts(1234, 70, 55)));
            Assert.Equal("5555", ids(ReservationsController.GetPOSReservationProducts(new List<int> { 1234, 999 })));
            Assert.True(ReservationsController.CheckIfReservationProductsExist(1234));

            var lSwop = ProductsController.LoadPosSwopProducts(SdhTransaction.GetTransactions(new List<int> { 1, 2 }));
            Assert.Equal("1:1:20,2:2:30", string.Join(",", lSwop.Select(s => s.TransactionID + ":" + s.Qty + ":" + s.Amount)));
            Assert.True(ProductsController.SwopPosProducts(lSwop.Take(1).ToList(), 5555, true, 1));
            Assert.Equal("1234|7|55|18|18|1|Acc|0|2026-01-05 00:00:00.000", rows("SELECT ReservationID, PackageID, ContactID, Amount, UnitPrice, ConsumedIndicator, TerminalID, IsCashSale, DateEffective FROM SdTransactions WHERE TransactionID=1"));
            Assert.NotEqual("", TestDatabase.Scalar("SELECT Cancel_TransactionID FROM SdTransactions WHERE TransactionID=5555"));
            Assert.Equal("5556", ids(ProductsController.GetReservationsUnProcessedProducts(1234, -1, -1)));

            // Without auto adjust the line is priced from the swop row; a consumed line is not offered again.
            Assert.True(ProductsController.SwopPosProducts(new List<PosSwopDetails> { new PosSwopDetails { TransactionID = 2, Qty = 2, UnitPrice = 12.5m } }, 5556, false, 1));
            Assert.Equal("25|12.5|70", rows("SELECT Amount, UnitPrice, AccountID FROM SdTransactions WHERE TransactionID=2"));
            Assert.Empty(ProductsController.LoadPosSwopProducts(SdhTransaction.GetTransactions(new List<int> { 1, 2 })));
            Assert.Empty(ProductsController.LoadPosSwopProducts(null));
            Assert.False(ReservationsController.CheckIfReservationProductsExist(1234));

            // With auto adjust, two lines swopped for one charge of 18 bill 18 together.
            TestDatabase.Exec("INSERT INTO SdTransactions (TransactionID, ReservationID, ContactID, ProductID, Quantity, UnitPrice, Amount, ConsumedIndicator) VALUES (6000, 1234, 55, 2001, 1, 18, 18, 0)");
            Assert.True(ProductsController.SwopPosProducts(new List<PosSwopDetails> { new PosSwopDetails { TransactionID = 3 }, new PosSwopDetails { TransactionID = 4 } }, 6000, true, 1));
            Assert.Equal("18", rows("SELECT SUM(Amount) FROM SdTransactions WHERE TransactionID IN (3, 4)"));
        }

        [Fact]
        public void ChargeTargets_FollowTheVenuesOutsSetting_AndTentativeOrUnknownReservationsAreNoRooms()
        {
            TestDatabase.Exec("UPDATE SdVenues SET ActiveOutsInPOS=1");
            SdlCache.ResetAll();
            Assert.Equal("1235,1237,1234", string.Join(",", ReservationsController.LoadPOSPostReservations(0).Select(t => t.ResID)));
            Assert.Equal("1234", string.Join(",", ReservationsController.LoadPOSPostReservations(1234).Select(t => t.ResID)));

            Assert.True(ReservationsController.IsTableReservationsTentative(new List<int> { 1234, 1236 }));
            Assert.False(ReservationsController.IsTableReservationsTentative(new List<int> { 1234 }));
            Assert.False(ReservationsController.IsTableReservationsTentative(null));
            var lRoom = Assert.Single(ReservationsController.GetPosTabRoomsList(new List<int> { 1234, 999 }));
            Assert.Equal(("Ann Lee", "10"), (lRoom.GuestName, lRoom.RoomName));
        }
    }
}
