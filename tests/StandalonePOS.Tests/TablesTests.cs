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
                ProductID = pProductID, Product = new SdhProductModel { ProductID = pProductID, Description = pProductID == 1001 ? "Coke" : "Burger" },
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
    }
}
