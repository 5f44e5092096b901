using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using SdlUtils;
using StandalonePOS.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace StandalonePOS.Tests
{
    /// <summary>Tables and their lines: open, show, charge, edit, void, close, reopen, split, combine.</summary>
    public class TablesTests
    {
        public TablesTests()
        {
            TestDatabase.Create();
            TestDatabase.Exec(
                "INSERT INTO SdUsers (UserID, Firstname, Lastname, IsSuperUser) VALUES (1, 'Ann', 'Lee', 1), (2, 'Bob', 'Ray', 0)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1)",
                "INSERT INTO SxProductTypeTax (LinkID, ProductTypeID, TaxID) VALUES (1, 5, 1)",
                "INSERT INTO SdlRateNames (RateNameID, Name, IsPackage, IsActive) VALUES (1, 'Rack', 0, 1)",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, StockItem, IsActive) VALUES (1001, 5, 'Coke', 1, 1), (1002, 5, 'Burger', 1, 1)",
                "INSERT INTO SdlInterfaces (VenueID, ESDActive) VALUES (1, 0)");
        }

        /// <summary>Opens a table for user 1 and returns its ID.</summary>
        private static int open(string pName, int pUserID = 1)
        {
            var lResult = TablesController.CreateTable(new SdhPosTabModel { Name = pName, Covers = 2, UserID = pUserID }, false, pUserID);
            Assert.True(lResult.Response, lResult.ResponseMsg);
            return lResult.Table.PosTabID;
        }

        /// <summary>Charges a product to a table as the POS does and returns the new line's ID.</summary>
        private static int charge(int pPosTabID, int pProductID, int pQty, decimal pPrice, string pComment = "")
        {
            var lResponse = TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                ProductID = pProductID, Product = new SdhProductModel { ProductID = pProductID, Description = SdhProduct.GetProductName(pProductID) },
                CategoryID = 5, PosTabID = pPosTabID, Qty = pQty, Price = pPrice, StorageAreaID = 1, TranComment = pComment,
                Terminal = new POSChargeTerminal { TerminalNo = "T1", RateNameID = -1 }, ActiveUserID = 1
            });
            Assert.True(lResponse.Saved);
            return lResponse.TransID;
        }

        private static string rows(int pPosTabID) => string.Join("|", TransactionsController.GetTransactions(pPosTabID, false, "")
            .Select(t => t.TransactionID + ":" + t.Description + ":" + t.Quantity + ":" + t.UnitPrice.ToString("0.00") + ":" + t.Total.ToString("0.00")));

        [Fact]
        public void CreateTable_OpensATab_AndRefusesANameAnOpenTabHas()
        {
            int lTab = open("T5");
            var lTab2 = TablesController.Load(lTab);
            Assert.Equal(("T5", 2, 1, false), (lTab2.Name, lTab2.Covers, lTab2.UserID, lTab2.Closed));
            Assert.Equal("Table : T5  - Created", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=" + lTab));

            var lDuplicate = TablesController.CreateTable(new SdhPosTabModel { Name = "t5", Covers = 1, UserID = 2 }, false, 2);
            Assert.False(lDuplicate.Response);
            Assert.StartsWith("Tab/Table already exists!", lDuplicate.ResponseMsg);
            // With duplicates permitted only the user's own open tabs count.
            Assert.True(TablesController.CreateTable(new SdhPosTabModel { Name = "T5", Covers = 1, UserID = 2 }, true, 2).Response);
            Assert.Equal("2", TestDatabase.Scalar("SELECT COUNT(*) FROM SdPosTabs"));
        }

        [Fact]
        public void ChargeAndShow_PricesTaxesAndSavesUnprinted_TheBillListsLinesAndComments()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40, "No ice\n");
            int lBurger = charge(lTab, 1002, 1, 50);

            var lLine = TransactionsController.LoadPOSTransaction1(lCoke);
            Assert.Equal((2, 40m, 20m, 5.22m, 1, false, true, 1, "T1"), ((int)lLine.Quantity, lLine.Amount, lLine.UnitPrice, lLine.Tax1, lLine.Tax1ID, lLine.IsPOSPrinted, lLine.StockExcluded, lLine.RateNameID, lLine.POSTerminalID));
            Assert.Equal(lCoke + ":Coke:2:20.00:40.00|-2:No ice:0:0.00:0.00|" + lBurger + ":Burger:1:50.00:50.00", rows(lTab));
            Assert.Equal(90m, TablesController.GetTabBalanceFromDatabase(lTab));

            // A double doubles quantity and price; the modifier expense lines given are saved linked to the line.
            var lDouble = TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                ProductID = 1001, Product = new SdhProductModel { ProductID = 1001, Description = "Coke" }, CategoryID = 5, PosTabID = lTab, Qty = 0, Price = 20,
                ChargeAsDouble = true, TranComment = "", Terminal = new POSChargeTerminal { TerminalNo = "T1" }, ActiveUserID = 1,
                Trans = new List<SdhTransactionModel> { new SdhTransactionModel(1, TransactionTypes.Expense) { PosTabID = lTab, ExpenseTypeID = 5, Comments = "Discount on modifiers", Amount = -2, Quantity = 1 } }
            });
            Assert.Equal("Coke:2:40.00|Discount on modifiers:1:-2.00", string.Join("|", lDouble.Transactions.Select(t => t.Description + ":" + t.Quantity + ":" + t.Total.ToString("0.00"))));
            Assert.True(TransactionsController.IsPOSDouble(lDouble.TransID));
            Assert.Equal(lDouble.TransID, TransactionsController.LoadPOSTransaction1(lDouble.Transactions[1].TransactionID).ModifierExpenseTranID);
            Assert.Equal((1001, false, false), (TransactionsController.GetProductIDFromPOSTransaction(lCoke), TransactionsController.IsPOSDouble(lCoke), TransactionsController.TransactionRateRuleApplied(lTab, new List<int> { lCoke })));
            Assert.Equal(4, TransactionsController.GetPosUnprocessedTransactions(true, lTab).Count);
            Assert.Empty(TransactionsController.GetPosUnprocessedTransactions(true, 0));
            Assert.Equal(lCoke + "," + lBurger, string.Join(",", TransactionsController.GetPOSTransactions(new List<int> { lBurger, lCoke }).Select(t => t.TransactionID)));

            // A line on an account is shown as allocated to it; a missing comment still saves the line, then throws.
            TestDatabase.Exec("INSERT INTO SdAccounts (AccountID, Name) VALUES (7, 'Acme')");
            line(lTab, 30, 7);
            Assert.EndsWith("|-1:Allocated To : Acme:1:0.00:-30.00", rows(lTab));
            Assert.Throws<Exception>(() => TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                ProductID = 1002, Product = new SdhProductModel { Description = "Burger" }, CategoryID = 5, PosTabID = lTab, Qty = 1, Price = 50, Terminal = new POSChargeTerminal(), ActiveUserID = 1
            }));
            Assert.Equal(90m + 40 - 2 + 50, TablesController.GetTabBalanceFromDatabase(lTab));

            // On a package rate the long-stay rule (0 % past 2 nights, not for packages) does not apply to 3 nights of a room.
            TestDatabase.Exec("INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, Name, IsActive) VALUES (6, 1, 'Rooms', 1)", "INSERT INTO SxProductTypeTax (LinkID, ProductTypeID, TaxID) VALUES (2, 6, 1)",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, IsActive) VALUES (1005, 6, 'Room', 1)", "INSERT INTO SdlRateNames (RateNameID, Name, IsPackage, IsActive) VALUES (2, 'B&B', 1, 1)",
                "UPDATE SdlTaxes SET RuleDays=2, RulePercentage=0, RuleActive=1, RuleInclPackages=0");
            SdlCache.ResetAll();
            var lRoom = TransactionsController.LoadPOSTransaction1(TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                ProductID = 1005, Product = new SdhProductModel { ProductID = 1005, Description = "Room" }, CategoryID = 6, PosTabID = lTab, Qty = 3, Price = 300,
                TranComment = "", Terminal = new POSChargeTerminal { TerminalNo = "T1", RateNameID = 2 }, ActiveUserID = 1
            }).TransID);
            Assert.Equal((39.13m, false, 2), (lRoom.Tax1, lRoom.IsLongStay, lRoom.PackageID));
        }

        private static string stock(int pProductID) => TestDatabase.Scalar("SELECT Quantity FROM SdStockOnHand WHERE ProductID=" + pProductID + " AND StorageAreaID=1");

        private static string activities(int pPosTabID) =>
            TestDatabase.Scalar("SELECT group_concat(Description, '|') FROM (SELECT Description FROM SdActivities WHERE Tag=" + pPosTabID + " ORDER BY ActivityID)");

        [Fact]
        public void EditPOSTransactions_ChangesQtyOrPrice_KeepsTheSign_AndMovesStockOfPrintedLines()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lBurger = charge(lTab, 1002, 1, 50);

            Assert.True(TransactionsController.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { lBurger }, PosTabID = lTab, IsQty = true, Tendered = new POSTenderedStruct { Percentage = 3 } }, true, 1));
            var lLine = TransactionsController.LoadPOSTransaction1(lBurger);
            Assert.Equal((3, 150m, 50m, 19.57m), ((int)lLine.Quantity, lLine.Amount, lLine.UnitPrice, lLine.Tax1));

            // A printed line: a negative price keeps the line positive; a quantity change moves stock, or books a loss.
            TransactionsController.UpdatePOSPrinted(lTab);
            Assert.True(TransactionsController.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { lCoke }, PosTabID = lTab, Tendered = new POSTenderedStruct { Amount = -25 } }, true, 1));
            Assert.Equal(50m, TransactionsController.LoadPOSTransaction1(lCoke).Amount);
            Assert.True(TransactionsController.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { lCoke }, PosTabID = lTab, IsQty = true, Tendered = new POSTenderedStruct { Percentage = 1 } }, true, 1));
            Assert.Equal("1", stock(1001));
            Assert.True(TransactionsController.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int> { lBurger }, PosTabID = lTab, IsQty = true, Tendered = new POSTenderedStruct { Percentage = 2 } }, false, 1));
            Assert.Equal("", stock(1002));
            Assert.Equal(lBurger + "|2| - Qty changed", TestDatabase.Scalar("SELECT CONVERT(nvarchar, TransactionID) + '|' + CONVERT(nvarchar, Quantity) + '|' + Reason FROM SdStockLosses"));
            Assert.Equal(lCoke + ":Coke:1:25.00:25.00|" + lBurger + ":Burger:2:50.00:100.00", rows(lTab));
            Assert.Equal("Table : T5  - Created|Table : T5  - Qty changed|Table : T5  - Price Override|Table : T5  - Qty changed|Table : T5  - Qty changed", activities(lTab));
            Assert.False(TransactionsController.EditPOSTransactions(new POSEditTransStruct { TranIDs = new List<int>(), PosTabID = lTab }, true, 1));

            // A repeat saves the line as given; a kitchen message is written per line.
            lLine = TransactionsController.LoadPOSTransaction1(lBurger);
            lLine.Quantity = 4;
            lLine.Amount = 200;
            Assert.True(TransactionsController.EditRepeatTransaction(lLine, lTab, 1, 0));
            Assert.True(TransactionsController.UpdatePOSTransProcessMessage(new List<POSProccessMessageStruct> { new POSProccessMessageStruct { TransactionID = lBurger, Message = "Rare" } }));
            var lBurgerRow = TransactionsController.GetTransactions(lTab, false, "").Single(t => t.TransactionID == lBurger);
            Assert.Equal((4, 200m, "Rare"), (lBurgerRow.Quantity, lBurgerRow.Total, lBurgerRow.ProcessMessage));
            Assert.EndsWith("Table : " + lTab + " - Product Burger Repeated.", activities(lTab));
        }

        [Fact]
        public void VoidPOSUnprocessed_CancelsUnprintedLinesWithTheirModifiers_AndHandsBackPrintedOnes()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            TransactionsController.UpdatePOSPrinted(lTab);
            int lBurger = charge(lTab, 1002, 1, 50);
            var lCheese = TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                Product = new SdhProductModel { Description = "Cheese" }, CategoryID = 5, PosTabID = lTab, Qty = 1, Price = 5, ModifierTranID = lBurger, TranComment = "",
                Terminal = new POSChargeTerminal { TerminalNo = "T1" }, ActiveUserID = 1
            }).TransID;
            Assert.True(TransactionsController.TransactionHasModifiers(TransactionsController.LoadPOSTransaction1(lBurger)));

            var lPrinted = TransactionsController.VoidPOSUnprocessed(new List<SdhTransactionModel> { TransactionsController.LoadPOSTransaction1(lCoke) }, lTab, 1, 0);
            Assert.Equal(lCoke, Assert.Single(lPrinted.Trans).TransactionID);
            var lVoid = TransactionsController.VoidPOSUnprocessed(new List<SdhTransactionModel> { TransactionsController.LoadPOSTransaction1(lBurger) }, lTab, 1, 0);
            Assert.Empty(lVoid.Trans);

            // Each cancelled line and its cancelling line point at each other and leave the bill and balance.
            Assert.Equal(lCoke + ":Coke:2:20.00:40.00", rows(lTab));
            Assert.Equal(40m, TablesController.GetTabBalanceFromDatabase(lTab));
            Assert.Equal("-50|-1|Cancelled (Unprocessed)|" + lBurger, TestDatabase.Scalar("SELECT CONVERT(nvarchar, C.Amount) + '|' + CONVERT(nvarchar, C.Quantity) + '|' + C.Comments + '|' + CONVERT(nvarchar, C.Cancel_TransactionID) " +
                "FROM SdTransactions T INNER JOIN SdTransactions C ON C.TransactionID=T.Cancel_TransactionID WHERE T.TransactionID=" + lBurger));
            Assert.Equal("-5", TestDatabase.Scalar("SELECT Amount FROM SdTransactions WHERE Cancel_TransactionID=" + lCheese));
            Assert.EndsWith("Table : T5 - Void Unprocessed Transaction(s): Burger ,Cheese", activities(lTab));
            // Voided again, the line gets no second cancelling line.
            TransactionsController.VoidPOSUnprocessed(new List<SdhTransactionModel> { TransactionsController.LoadPOSTransaction1(lBurger) }, lTab, 1, 0);
            Assert.Equal("1", TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE Cancel_TransactionID=" + lBurger));
        }

        [Fact]
        public void VoidPOSTransactions_CancelsPrintedLines_ReturningStock_RecipesThroughTheirIngredients_OrBookingALoss()
        {
            // The mojito's syrup is a recipe of coke, which the mojito already lists, and burger.
            TestDatabase.Exec("INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, IsRecipe, IsActive) VALUES (1003, 5, 'Mojito', 1, 1), (1004, 5, 'Syrup', 1, 1)",
                "INSERT INTO SdRecipeProducts (RecipeID, ProductID, Quantity, CostPrice) VALUES (1003, 1001, 2, 10), (1003, 1004, 1, 5), (1004, 1001, 1, 1), (1004, 1002, 1, 4)",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalNo) VALUES (3, 'T1')");
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lMojito = charge(lTab, 1003, 1, 60);
            int lBurger = charge(lTab, 1002, 1, 50);
            TransactionsController.UpdatePOSPrinted(lTab);

            var lResult = TransactionsController.VoidPOSTransactions(TransactionsController.GetPOSTransactions(new List<int> { lCoke, lMojito }), "", "Wrong order", true, lTab, 1, 3, 1, 0);
            Assert.Equal("- Void Transaction(s) : Coke, Mojito", lResult.VoidLog);
            Assert.Equal(2, lResult.Trans.Count);
            // 2 cokes back, and 2 more through the mojito's ingredients; a burger through its syrup.
            Assert.Equal(("4", "1"), (stock(1001), stock(1002)));
            TransactionsController.VoidPOSTransactions(TransactionsController.GetPOSTransactions(new List<int> { lBurger }), "", "Dropped", false, lTab, 1, 3, 1, 0);
            Assert.Equal(lBurger + "|1|Dropped", TestDatabase.Scalar("SELECT CONVERT(nvarchar, TransactionID) + '|' + CONVERT(nvarchar, Quantity) + '|' + Reason FROM SdStockLosses"));
            Assert.Equal("", rows(lTab));
            Assert.False(TablesController.HasTransactions(lTab));
        }

        /// <summary>Saves a line as the payment and other jobs do: pAmount on the tab, with an account or reservation when given.</summary>
        private static int line(int pPosTabID, decimal pAmount, int pAccountID = -1, int pResID = -1)
        {
            var lTran = new SdhTransactionModel(1, TransactionTypes.Income) { PosTabID = pPosTabID, Amount = pAmount, Comments = "Cash", IsPOSPrinted = true };
            Assert.True(TransactionsController.SaveNewTransaction(ref lTran, pAccountID, pResID, -1, 1, true, 1));
            return lTran.TransactionID;
        }

        private static string names(List<SdhPosTabModel> pTabs) => string.Join(",", pTabs.Select(t => t.Name));

        [Fact]
        public void LoadAll_ShowsAdminsEveryonesOpenTabs_OthersTheirOwn_AndTheFindersAnswer()
        {
            int lT1 = open("T1");
            int lT2 = open("T2", 2);
            Assert.Equal("T1,T2", names(TablesController.LoadAll(1, PosTableType.Table)));
            Assert.Equal("T2", names(TablesController.LoadAll(2, PosTableType.Table)));
            Assert.Equal("T1,T2", names(TablesController.LoadOpenTablesForAllUsers()));

            Assert.True(TablesController.CloseTable(TablesController.Load(lT1), 1, " - Closed", "").Result.Saved);
            var lToday = new ClosedSearchStruct { ByClosed = true, StartDate = DateTime.Today, EndDate = DateTime.Today };
            Assert.Equal("T1", names(TablesController.LoadAllClosed(1, lToday)));
            Assert.Equal("", names(TablesController.LoadAllClosed(1, new ClosedSearchStruct { ByClosed = true, StartDate = DateTime.Today.AddDays(-2), EndDate = DateTime.Today.AddDays(-1) })));
            Assert.Equal("T1", names(TablesController.LoadAllClosed(1, new ClosedSearchStruct { StartDate = DateTime.Today.AddDays(-2), EndDate = DateTime.Today.AddDays(-1) })));
            Assert.Equal("", names(TablesController.LoadAllClosed(2, lToday)));

            Assert.Equal(("Table : T2   Covers : 2", "T2", ""), (TablesController.GetTableName(true, true, lT2), TablesController.GetTableName(false, false, lT2), TablesController.GetTableName(false, false, -1)));
            Assert.Equal((true, false, true), (TablesController.IsTableClosed(lT1), TablesController.IsTableClosed(lT2), TablesController.IsTableClosed(999999)));
            Assert.Equal((true, false, false), (TablesController.UserOpenTableExists(2), TablesController.UserOpenTableExists(1), TablesController.UserOpenTableExists(0)));

            // The balance counts live lines that are not on a reservation or an account.
            Assert.False(TablesController.HasTransactions(lT2));
            charge(lT2, 1001, 2, 40);
            line(lT2, 30, 7);
            line(lT2, 20, -1, 8);
            Assert.True(TablesController.HasTransactions(lT2));
            Assert.Equal(40m, TablesController.GetTabBalanceFromDatabase(lT2));
        }

        [Fact]
        public void HeaderEdits_RenameCoversStaffSeparatorsAndHold()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lBurger = charge(lTab, 1002, 1, 50);
            Assert.True(TablesController.UpdateTableName("T9", lTab, 1));
            Assert.True(TablesController.ChangeCovers(lTab, 4, 1));
            Assert.False(TablesController.ChangeCovers(999, 4, 1));
            Assert.Equal("Table : T9   Covers : 4", TablesController.GetTableName(true, true, lTab));

            // The new waiter takes the tab and its live lines.
            TransactionsController.VoidPOSUnprocessed(new List<SdhTransactionModel> { TransactionsController.LoadPOSTransaction1(lBurger) }, lTab, 1, 0);
            var lPosTab = TablesController.Load(lTab);
            lPosTab.UserID = 2;
            Assert.True(TablesController.ChangeStaff(lPosTab, " - Changed Staff", 1));
            Assert.False(TablesController.ChangeStaff(null, "", 1));
            Assert.Equal((2, 2, 1), (TablesController.Load(lTab).UserID, TransactionsController.LoadPOSTransaction1(lCoke).UserID, TransactionsController.LoadPOSTransaction1(lBurger).UserID));

            // A separator follows the row that brings the bill to its index.
            int lCola = charge(lTab, 1001, 1, 20);
            lPosTab.SeparatorIndexes = new List<int> { 1 };
            Assert.True(TablesController.UpdatePosSeperatorIndexes(lPosTab));
            Assert.Equal(lCoke + ",-2," + lCola, string.Join(",", TransactionsController.GetTransactions(lTab, false, "----").Select(t => t.TransactionID)));

            Assert.True(TablesController.ChangeHeldByUserID(lTab, true, 2));
            for (int i = 0; i < 50 && TablesController.Load(lTab).HeldByUserID != 2; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(("Bob Ray", ""), (TablesController.CheckHeldByUserID(lTab, 1, "T1"), TablesController.CheckHeldByUserID(lTab, 2, "T1")));
            Assert.False(TablesController.ChangeHeldByUserID(0, true, 2));
        }

        [Fact]
        public void CloseTable_OnlyAtZeroBalanceWithoutReservation_SavesAnInvoiceOfTheLiveLines()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            Assert.False(TablesController.MayCloseTable(lTab));
            Assert.False(TablesController.MayCloseTable(0));
            int lPayment = line(lTab, -40);
            Assert.True(TablesController.MayCloseTable(lTab));

            var lResult = TablesController.CloseTable(TablesController.Load(lTab), 1, " - Closed", "", true).Result;
            Assert.Equal((true, 1), (lResult.Saved, lResult.InvoiceID));
            var lTab2 = TablesController.Load(lTab);
            Assert.Equal((true, 1, -1, DateTime.Today), (lTab2.Closed, lTab2.Closed_UserID, lTab2.HeldByUserID, lTab2.Closed_Date.Date));
            Assert.Equal("Sale : Table : T5   Covers : 2|0", TestDatabase.Scalar("SELECT Comments + '|' + CONVERT(nvarchar, IsCancelled) FROM SdInvoices"));
            Assert.Equal(lCoke + "," + lPayment, string.Join(",", SdhInvoice.Load(1).TransIDs));
            // Lines already on an invoice are not invoiced again.
            Assert.Equal(2, InvoicesController.CreateInvoice(lTab2, 1));
            Assert.Empty(SdhInvoice.Load(2).TransIDs);

            // A line on a reservation keeps a tab open whatever its balance.
            int lTab3 = open("T6");
            line(lTab3, 20, -1, 8);
            Assert.Equal(0m, TablesController.GetTabBalanceFromDatabase(lTab3));
            Assert.False(TablesController.MayCloseTable(lTab3));
        }

        [Fact]
        public void ReinstateClosedTable_VoidsTheInvoice_ReopensTheTab_AndMakesAccountLinesCashSales()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lAccount = line(lTab, -40, 7);
            TablesController.CloseTable(TablesController.Load(lTab), 1, " - Closed", "", true).Wait();

            Assert.True(TablesController.MayReinstateTable(lTab));
            var lResponse = TablesController.ReinstateClosedTable(lTab, 1);
            Assert.Equal((true, "POS table re-instated"), (lResponse.Result, lResponse.ResponseMessage));
            Assert.False(TablesController.IsTableClosed(lTab));
            Assert.Equal("1|1", TestDatabase.Scalar("SELECT CONVERT(nvarchar, I.IsCancelled) + '|' + CONVERT(nvarchar, MIN(X.IsCancelled)) FROM SdInvoices I INNER JOIN SxInvoiceTransaction X ON X.InvoiceID=I.InvoiceID"));
            var lLine = TransactionsController.LoadPOSTransaction1(lAccount);
            Assert.Equal((-1, true), (lLine.AccountID, lLine.IsCashSale));
            Assert.EndsWith("Table : T5 - re-instated", activities(lTab));

            // Invoiced again with a line charged to a reservation, it is refused and stays closed.
            TestDatabase.Exec("UPDATE SdTransactions SET ReservationID=1234 WHERE TransactionID=" + lCoke);
            int lInvoice = TablesController.CloseTable(TablesController.Load(lTab), 1, " - Closed", "", true).Result.InvoiceID;
            lResponse = TablesController.ReinstateClosedTable(lTab, 1);
            Assert.Equal((false, "This table has been invoiced on invoice #" + lInvoice + ".Please cancel the invoice first !"), (lResponse.Result, lResponse.ResponseMessage));
            Assert.True(TablesController.IsTableClosed(lTab));
            Assert.Equal("0", TestDatabase.Scalar("SELECT CONVERT(nvarchar, IsCancelled) FROM SdInvoices WHERE InvoiceID=" + lInvoice));
            Assert.EndsWith("Table : T5  - Closed", activities(lTab));

            // A name an open tab of the user has, ESD, and month-ended lines refuse it.
            TablesController.CloseTable(TablesController.Load(lTab), 1, " - Closed", "").Wait();
            int lOther = open("T5");
            lResponse = TablesController.ReinstateClosedTable(lTab, 1);
            Assert.Equal((false, "Tab/Table already exists !"), (lResponse.Result, lResponse.ResponseMessage));
            Assert.True(TablesController.IsTableClosed(lTab));
            TestDatabase.Exec("UPDATE SdTransactions SET MonthEndID=3 WHERE TransactionID=" + lCoke);
            Assert.False(TablesController.MayReinstateTable(lTab));
            TestDatabase.Exec("UPDATE SdlInterfaces SET ESDActive=1");
            SdlCache.ResetAll();
            Assert.False(TablesController.MayReinstateTable(lOther));
        }

        [Fact]
        public void SplitAndCombine_MoveQuantitiesAndLinesWithTheirModifiers()
        {
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lBurger = charge(lTab, 1002, 1, 50);
            int lCheese = TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
            {
                Product = new SdhProductModel { Description = "Cheese" }, CategoryID = 5, PosTabID = lTab, Qty = 1, Price = 5, ModifierTranID = lBurger, TranComment = "",
                Terminal = new POSChargeTerminal { TerminalNo = "T1" }, ActiveUserID = 1
            }).TransID;
            var lSplit = new SplitTableStruct
            {
                NewName = "T5b", NewCovers = 1, ActiveUserID = 1, TransList = TransactionsController.GetPosUnprocessedTransactions(false, lTab),
                FromTrans = new List<SplitTableTranStruct> { new SplitTableTranStruct { TransactionID = lCoke, Quantity = 1 } },
                ToTrans = new List<SplitTableTranStruct> { new SplitTableTranStruct { TransactionID = lCoke, SplitQty = 1 }, new SplitTableTranStruct { TransactionID = lBurger },
                    new SplitTableTranStruct { TransactionID = lCheese, ModifierTransactionID = lBurger } }
            };
            Assert.False(TablesController.SplitPosTable(new SplitTableStruct { NewName = "", NewCovers = 1 }));
            Assert.True(TablesController.SplitPosTable(lSplit));

            int lNewTab = TablesController.LoadAll(1, PosTableType.Table).Single(t => t.Name == "T5b").PosTabID;
            Assert.Equal(lCoke + ":Coke:1:20.00:20.00", rows(lTab));
            var lMoved = TransactionsController.GetTransactions(lNewTab, false, "");
            Assert.Equal("Coke:1:20.00|Burger:1:50.00|Cheese:1:5.00", string.Join("|", lMoved.Select(t => t.Description + ":" + t.Quantity + ":" + t.Total.ToString("0.00"))));
            Assert.Equal(lMoved[1].TransactionID, lMoved[2].Modifier_TransactionID);
            Assert.Equal((20m, 75m), (TablesController.GetTabBalanceFromDatabase(lTab), TablesController.GetTabBalanceFromDatabase(lNewTab)));

            // Combining moves the other tab's lines over and closes it as deleted.
            Assert.Equal("T5b (Ann Lee)", Assert.Single(TablesController.GetCombineTableList(lTab, 0)).Name);
            Assert.Empty(TablesController.GetCombineTableList(lTab, 2));
            Assert.False(TablesController.CombineTables(999, lTab, "T?", 1));
            Assert.True(TablesController.CombineTables(lNewTab, lTab, "T5b", 1));
            Assert.Equal("Coke:20.00|Coke:20.00|Burger:50.00|Cheese:5.00", string.Join("|", TransactionsController.GetTransactions(lTab, false, "").Select(t => t.Description + ":" + t.Total.ToString("0.00"))));
            Assert.Equal((95m, 0m), (TablesController.GetTabBalanceFromDatabase(lTab), TablesController.GetTabBalanceFromDatabase(lNewTab)));
            var lOld = TablesController.Load(lNewTab);
            Assert.Equal((true, true), (lOld.Closed, lOld.IsDeleted));
            Assert.EndsWith("Table : T5 Combined Table with - Table : T5b", activities(lTab));
        }
    }
}
