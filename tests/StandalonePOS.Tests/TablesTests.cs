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
            Assert.False(SdhTransaction.CancelTransaction(TransactionsController.LoadPOSTransaction1(lBurger), "again", 1));
        }

        [Fact]
        public void VoidPOSTransactions_CancelsPrintedLines_ReturningStock_RecipesThroughTheirIngredients_OrBookingALoss()
        {
            TestDatabase.Exec("INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, IsRecipe, IsActive) VALUES (1003, 5, 'Mojito', 1, 1)",
                "INSERT INTO SdRecipeProducts (RecipeID, ProductID, Quantity, CostPrice) VALUES (1003, 1001, 2, 10)",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalNo) VALUES (3, 'T1')");
            int lTab = open("T5");
            int lCoke = charge(lTab, 1001, 2, 40);
            int lMojito = charge(lTab, 1003, 1, 60);
            int lBurger = charge(lTab, 1002, 1, 50);
            TransactionsController.UpdatePOSPrinted(lTab);

            var lResult = TransactionsController.VoidPOSTransactions(TransactionsController.GetPOSTransactions(new List<int> { lCoke, lMojito }), "", "Wrong order", true, lTab, 1, 3, 1, 0);
            Assert.Equal("- Void Transaction(s) : Coke, Mojito", lResult.VoidLog);
            Assert.Equal(2, lResult.Trans.Count);
            // 2 cokes back, and 2 more through the mojito's ingredients.
            Assert.Equal("4", stock(1001));
            TransactionsController.VoidPOSTransactions(TransactionsController.GetPOSTransactions(new List<int> { lBurger }), "", "Dropped", false, lTab, 1, 3, 1, 0);
            Assert.Equal(lBurger + "|1|Dropped", TestDatabase.Scalar("SELECT CONVERT(nvarchar, TransactionID) + '|' + CONVERT(nvarchar, Quantity) + '|' + Reason FROM SdStockLosses"));
            Assert.Equal("", rows(lTab));
            Assert.False(TablesController.HasTransactions(lTab));
        }
    }
}
