using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace StandalonePOS.Tests
{
    /// <summary>Accounts, staff accounts, takeout and delivery, payouts, cash-ups, specials, returns, recipe exclusions, discounts and gratuities.</summary>
    public class SpecialsTests
    {
        private static readonly string mNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public SpecialsTests()
        {
            TestDatabase.Create();
            TestDatabase.Exec("INSERT INTO SdUsers (UserID, Firstname, Lastname, Username, FloatControl, FloatAmount, IsActive) VALUES " +
                "(1, 'Ann', 'Lee', 'ann', 1, 100, 1), (2, 'Bob', 'Ray', 'bob', 0, 0, 1)",
                // Tab 42 was closed today; tab 43 is open.
                $"INSERT INTO SdPosTabs (PosTabID, Name, UserID, Closed, Closed_Date, DateCreated) VALUES (42, 'T5', 1, 1, '{mNow}', '{mNow}'), (43, 'T6', 1, 0, NULL, '{mNow}')",
                "INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, IsRecipe, IsActive) VALUES (1001, 5, 'Coke', 0, 1), (1500, 5, 'Burger', 1, 1), (2001, 5, 'Onion', 0, 1), (2002, 5, 'Bun', 0, 1)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1)",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, Description, IsTaxable, TaxID, IsActive) VALUES (5, 'Discount', 'Discount', 1, 1, 1), (26, 'Gratuity', 'Gratuity', 0, NULL, 1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description, IsActive) VALUES (20, 'Payout', 'Payout', 1)");
        }

        /// <summary>A line of tab 43 as the POS charges it: product, category 5, storage area 1.</summary>
        private static int sale(int pProductID, decimal pAmount, int pQty = 1, string pComments = "Coke") =>
            line("PosTabID, UserID, ProductID, CategoryID, StorageAreaID, Amount, UnitPrice, Quantity, CostPrice, Comments, IsPrePaid", $"43, 1, {pProductID}, 5, 1, {pAmount}, {pAmount / pQty}, {pQty}, 4, '{pComments}', 0");

        private static string column(string pColumn, int pTranID) => TestDatabase.Scalar($"SELECT {pColumn} FROM SdTransactions WHERE TransactionID={pTranID}");

        /// <summary>Inserts a line; returns its TransactionID.</summary>
        private static int line(string pColumns, string pValues)
        {
            TestDatabase.Exec($"INSERT INTO SdTransactions (DateCreated, {pColumns}) VALUES ('{mNow}', {pValues})");
            return int.Parse(TestDatabase.Scalar("SELECT MAX(TransactionID) FROM SdTransactions"));
        }

        [Fact]
        public void Accounts_ListsUnblockedActiveAccountsWithTheirCreditAndDailyAvailability()
        {
            TestDatabase.Exec("INSERT INTO SdAccounts (AccountID, AccountTypeID, AccountNumber, Name, IsActive, BlockPos, HasCreditLimit, CreditLimit, HasDailyCreditLimit, DailyCreditLimit) VALUES " +
                "(77, 3, 'D77 ', 'Smith Traders', 1, 0, 1, 1000, 1, 300), (78, 1, 'S1', 'Sam Smith', 1, 0, 0, 0, 0, 0), " +
                "(79, 3, 'D79', 'Smithy', 1, 1, 0, 0, 0, 0), (80, 2, 'P1', 'Smith PSA', 1, 0, 0, 0, 0, 0), (81, 3, 'D81', 'Jones', 1, 0, 0, 0, 0, 0)");
            // 100 on the tab closed today counts for the day; the 250 on the open tab only for the balance.
            line("PosTabID, AccountID, Amount, Quantity", "42, 77, 100, 1");
            line("PosTabID, AccountID, Amount, Quantity", "43, 77, 250, 1");

            var lAccounts = AccountsController.GetAccounts(new List<string> { "smith" }, -1, false);
            Assert.Equal("78,77", string.Join(",", lAccounts.Select(a => a.AccountID)));
            var lSmith = lAccounts[1];
            Assert.Equal(("D77", 200m, 350m, 650m), (lSmith.AccountNumber, lSmith.DailyBalanceAvail, lSmith.BalanceAvail, lSmith.TotalAvail));
            Assert.Equal("78", string.Join(",", AccountsController.GetAccounts(null, -1, true).Select(a => a.AccountID)));

            Assert.Equal(100m, AccountsController.GetDailyTransactionsTotal(77));
            Assert.Equal(-1m, AccountsController.GetDailyTransactionsTotal(0));
            // 350 + 150 stays within 1000 and 100 + 150 within 300; 100 + 250 passes the daily limit.
            Assert.False(AccountsController.GetAccountCreditLimit(77, 150));
            Assert.True(AccountsController.GetAccountCreditLimit(77, 250));
            Assert.False(AccountsController.GetAccountCreditLimit(0, 5000));
            Assert.Equal(("D77", "Smith Traders", ""), (AccountsController.GetPOSAccountNumber(77), AccountsController.GetPOSAccountName(77), AccountsController.GetPOSAccountName(5)));
        }

        [Fact]
        public void StaffAccounts_PriceAtCostPlusIncrementOrAtTheStaffRate_ForUsersWithTheRight()
        {
            TestDatabase.Exec("INSERT INTO SdAccounts (AccountID, AccountTypeID, Name, PosAccIsActive, PosAccUseCostPrice, PosAccPercIncrement, PosAccRateNameID) VALUES " +
                "(78, 1, 'Sam', 1, 1, 10, NULL), (79, 1, 'Sue', 1, 0, 0, 5), (80, 1, 'Old', 0, 1, 0, NULL), (77, 3, 'Debtor', 1, 1, 0, NULL)",
                $"INSERT INTO SdMonthRates (MonthRateID, ProductID, RateNameID, MonthVal, YearVal, RateType, IsActive, Unit) VALUES (1, 1001, 5, {DateTime.Now.Month}, {DateTime.Now.Year}, 1, 1, '" +
                string.Join(",", Enumerable.Repeat("7", 31)) + "')",
                "INSERT INTO SxUserAppSecurity (LinkID, UserID, AppSecuretyID) VALUES (1, 2, " + SdhSecurity.EmployeeAccount + ")",
                "UPDATE SdPosTabs SET AccountID=79 WHERE PosTabID=43");
            line("ProductID, CostPrice, Amount, Quantity", "1001, 4, 20, 1");

            Assert.Equal((false, true), (EmployeeAccountsController.AllowEmployeeAccount(1), EmployeeAccountsController.AllowEmployeeAccount(2)));
            Assert.Equal((true, false), (EmployeeAccountsController.IsStaffAcc(78), EmployeeAccountsController.IsStaffAcc(77)));
            // Cost 4 x 3 plus 10 %; the rate's unit price 7 x 3; an inactive staff account or a debtor keeps the price.
            Assert.Equal(13.2m, EmployeeAccountsController.GetStaffAmount(1001, 60, 3, 42, 1, 78));
            Assert.Equal(21m, EmployeeAccountsController.GetStaffAmount(1001, 60, 3, 42, 1, 79));
            Assert.Equal(60m, EmployeeAccountsController.GetStaffAmount(1001, 60, 3, 42, 1, 80));
            Assert.Equal(60m, EmployeeAccountsController.GetStaffAmount(1001, 60, 3, 42, 1, 77));
            // No staff account given: the tab's own account is used.
            Assert.Equal(21m, EmployeeAccountsController.GetStaffAmount(1001, 60, 3, 43, 1));
        }

        [Fact]
        public void Delivery_SavesOneDeliveryATab_AndFindsItsContact()
        {
            TestDatabase.Exec("INSERT INTO SdlTitles (TitleID, Name, IsActive) VALUES (1, 'Ms', 1)",
                "INSERT INTO SdContacts (ContactID, TitleID, Firstname, Lastname, TelNumberCell, BlockFromPOS) VALUES " +
                "(5, 1, 'Ann', 'Smith', '0821234567', 0), (6, NULL, 'Andy', 'Jones', NULL, 0), (7, NULL, 'Anne', 'Block', '082', 1)",
                "INSERT INTO OnlineOrders (OrderID, ContactID) VALUES (900, 6)");

            int lID = DeliveryController.SaveDelivery(new POSDeliveryModel { PosTabID = 42, ContactID = 5, SpecialRequirements = "Gate 2" }, 1);
            Assert.True(lID > 0);
            // A second delivery for the tab replaces the first under its ID.
            Assert.Equal(lID, DeliveryController.SaveDelivery(new POSDeliveryModel { PosTabID = 42, ContactID = 5, SpecialRequirements = "Gate 3" }, 1));
            int lOther = DeliveryController.SaveDelivery(new POSDeliveryModel { PosTabID = 43, ContactID = 5, SpecialRequirements = "Back door" }, 1);
            var lDelivery = DeliveryController.GetDelivery(42);
            Assert.Equal((lID, "Gate 3", "Ms", "0821234567"), (lDelivery.DeliveryID, lDelivery.SpecialRequirements, lDelivery.Contact.Title, lDelivery.Contact.CellNo));
            Assert.Equal(-1, DeliveryController.GetDelivery(99).DeliveryID);
            Assert.Equal("Back door", string.Join(",", DeliveryController.GetPreviousDeliveryTexts(lID)));
            Assert.Equal(2, DeliveryController.GetDeliveriesForContact(5, 0).Count);
            Assert.Equal(lOther, DeliveryController.GetDeliveriesForContact(5, 1)[0].DeliveryID);

            Assert.Equal("6,5", string.Join(",", DeliveryController.DeliveryPersonSearch(new ContactSearchCriteria { Firstname = "an" }).Select(c => c.ContactID)));
            Assert.Equal("5", string.Join(",", DeliveryController.DeliveryPersonSearch(new ContactSearchCriteria { CellNo = "082" }).Select(c => c.ContactID)));
            Assert.Equal(-1, DeliveryController.GetDeliveryContact(99).ContactID);
            Assert.Equal(("Ann Smith", ""), (ContactsController.GetPOSContactNameSurname(5), ContactsController.GetPOSContactNameSurname(99)));
            // An online order names the contact instead of the contact ID.
            Assert.Equal("Andy", TakeoutContactController.GetTakeOutContact(5, 900).FirstName);
            Assert.Equal((1, "Smith"), (TakeoutContactController.GetTakeOutContact(5, 0).TitleID, TakeoutContactController.GetTakeOutContact(5, 0).LastName));
        }

        [Fact]
        public void Cashup_NumbersTheUsersLinesOnClosedTabs_RecordsTheFloatAndThePayments()
        {
            TestDatabase.Exec("INSERT INTO SdlCashDenominations (CashDenominationID, Value, IsActive) VALUES (1, 10, 1), (2, 50, 0), (3, 100, 1)");
            line("PosTabID, UserID, ProductID, Amount, Quantity", "42, 1, 1001, 200, 1");
            line("PosTabID, UserID, AccountID, ProductID, Amount, Quantity", "42, 1, 77, 1001, 30, 1");
            line("PosTabID, UserID, PaymentTypeID, Amount, Quantity", "42, 1, 1, -200, 1");
            line("UserID, PaymentTypeID, Amount, Quantity", "1, 20, 50, 1");
            line("PosTabID, UserID, ProductID, Amount, Quantity", "43, 1, 1001, 80, 1");
            line("PosTabID, UserID, ProductID, Amount, Quantity", "42, 2, 1001, 10, 1");

            Assert.True(CashupController.AnyOutstandingPOSCashups(1));
            Assert.Equal("Ann Lee,Bob Ray", string.Join(",", CashupController.LoadCashUpUsers().Select(u => u.Name)));
            Assert.Equal("100,10", string.Join(",", CashupController.PopulatePOSCashOnHand().Select(c => c.Value)));
            var lTurnover = CashupController.LoadPOSTurnOverAmounts(1);
            // Cash 200 taken, the payout of 50 against it.
            Assert.Equal(("1:200,20:-50", 150m, 30m, 100m), (string.Join(",", lTurnover.Payments.Select(p => p.PaymentTypeID + ":" + p.Amount)), lTurnover.Total, lTurnover.ClosedToAccAmount, lTurnover.FloatAmount));

            var lResponse = CashupController.PerformPOSCashup(1, 1, 500);
            Assert.Equal((true, "1"), (lResponse.Result, lResponse.MessageText));
            Assert.Equal("4", TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE CashUpNumber=1 AND DateCashedUp IS NOT NULL"));
            Assert.Equal("100|150|500|30", TestDatabase.Scalar("SELECT CAST(FloatReceived AS int) || '|' || CAST(Total AS int) || '|' || CAST(UserCashOnHand AS int) || '|' || CAST(ClosedToAccAmount AS int) FROM SXCashUps WHERE CashUpNumber=1"));
            Assert.False(CashupController.AnyOutstandingPOSCashups(1));
            Assert.False(CashupController.PerformPOSCashup(1, 1, 500).Result);
            Assert.Equal("2", CashupController.PerformPOSCashup(1, 2, 0).MessageText);

            Assert.True(CashupController.SavePOSCashupPayments(new List<UserCashupPayments> { new UserCashupPayments { PaymentTypeID = 1, Amount = 195 } }, 1));
            Assert.Equal("1|1|195", TestDatabase.Scalar("SELECT CashUpID || '|' || PaymentTypeID || '|' || CAST(Amount AS int) FROM SdCashupPayments"));
            Assert.False(CashupController.SavePOSCashupPayments(new List<UserCashupPayments>(), 1));

            Assert.True(CashupController.UpdatePOSFloatAmount(75, 1));
            Assert.Equal(75m, SdlUser.Load(1).FloatAmount);
            Assert.False(UsersController.UpdateUserFloat(10, 0));
            Assert.False(UsersController.UpdateUserFloat(0, 1));
        }

        [Fact]
        public void StaffTable_AllocatedToAStaffAccount_IsRepricedAtStaffRates_AndADebtorInvoiceTakesItsLines()
        {
            TestDatabase.Exec("INSERT INTO SdAccounts (AccountID, AccountTypeID, Name, PosAccIsActive, PosAccUseCostPrice, PosAccPercIncrement) VALUES (78, 1, 'Sam', 1, 1, 0), (77, 3, 'Debtor', 1, 0, 0)");
            int lCoke = sale(1001, 40, 2);
            Assert.False(EmployeeAccountsController.ApplyStaffAmountToTable(43, 1));
            Assert.True(EmployeeAccountsController.AllocateTableToAccount(43, 78, "Sam", 1));
            Assert.Equal("78|", TestDatabase.Scalar("SELECT AccountID || '|' || ISNULL(ContactID, '') FROM SdPosTabs WHERE PosTabID=43"));
            // At cost: 2 x 4.
            Assert.True(EmployeeAccountsController.ApplyStaffAmountToTable(43, 1));
            Assert.Equal((8m, 4m), (SdhTransaction.Load(lCoke).Amount, SdhTransaction.Load(lCoke).UnitPrice));
            Assert.Equal("User chose to apply the staff rate to existing table transactions.", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=43 ORDER BY ActivityID DESC"));
            int lInvoice = InvoicesController.CreateDebtorInvoice(43, 1, 77);
            Assert.True(lInvoice > 0);
            Assert.Equal(lCoke.ToString(), TestDatabase.Scalar($"SELECT TransactionID FROM SxInvoiceTransaction WHERE InvoiceID={lInvoice}"));
            // A tab that does not exist loads as an empty tab, so its invoice takes no lines.
            Assert.Equal("0", TestDatabase.Scalar($"SELECT COUNT(*) FROM SxInvoiceTransaction WHERE InvoiceID={InvoicesController.CreateDebtorInvoice(99, 1, 77)}"));
        }

        [Fact]
        public void TakeoutContact_IsSavedAndLinkedToTheTab_ButNeverOverAnOnlineOrder()
        {
            Assert.True(TakeoutContactController.SaveTakeOutContact(43, 1, new POSTakeoutContactModel { ContactID = -1, FirstName = "Ann", CellNo = "0821234567", PersonalAuth = true }));
            int lContact = SdhPosTab.Load(43).ContactID;
            Assert.Equal(("Ann", "0821234567", true), (TakeoutContactController.GetTakeOutContact(lContact, 0).FirstName, TakeoutContactController.GetTakeOutContact(lContact, 0).CellNo, SdlContact.Load(lContact).GuestConsent));
            // Saving again updates the same contact.
            Assert.True(TakeoutContactController.SaveTakeOutContact(43, 1, new POSTakeoutContactModel { ContactID = lContact, FirstName = "Anna" }));
            Assert.Equal(("Anna", "1"), (SdlContact.GetNameSurname(lContact), TestDatabase.Scalar("SELECT COUNT(*) FROM SdContacts")));
            Assert.Equal(0, TakeoutContactController.GetTakeOutContact(99, 0).ContactID);

            TestDatabase.Exec("UPDATE SdPosTabs SET OnlineOrderID=900 WHERE PosTabID=42");
            Assert.False(TakeoutContactController.SaveTakeOutContact(42, 1, new POSTakeoutContactModel { ContactID = -1, FirstName = "Bob" }));
            Assert.Equal("1", TestDatabase.Scalar("SELECT COUNT(*) FROM SdContacts"));
        }

        [Fact]
        public void Payouts_AreListedForTheDayTheyWereMade_UntilReversed()
        {
            int lPayout = PayoutsController.SavePayout(new CreatePayoutModel { Amount = 50, Reason = " Ice ", TerminalNo = "T1", PosTabID = 0, ActiveUserID = 1 });
            Assert.True(lPayout > 0);
            var lPayouts = PayoutsController.GetPayouts(DateTime.Today, DateTime.Today);
            Assert.Equal((lPayout, 50m, "Ice", "ann", ""), (lPayouts.Single().TransactionID, lPayouts[0].Amount, lPayouts[0].PayoutReason, lPayouts[0].UserName, lPayouts[0].TableName));
            Assert.Empty(PayoutsController.GetPayouts(DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1)));

            Assert.Equal(-1, PayoutsController.SavePayout(new CreatePayoutModel { Amount = 0, Reason = "Ice", ActiveUserID = 1 }));
            Assert.Equal(-1, PayoutsController.SavePayout(new CreatePayoutModel { Amount = 10, Reason = "", ActiveUserID = 1 }));

            Assert.True(PayoutsController.ReversePayouts(new List<int> { 0, lPayout }, 1));
            Assert.Empty(PayoutsController.GetPayouts(DateTime.Today, DateTime.Today));
            Assert.Equal("User Reversed Payout Payment in POS", TestDatabase.Scalar($"SELECT Description FROM SdActivities WHERE Tag={lPayout}"));
        }

        [Fact]
        public void RateRules_ChargeAFreeLineForEverySetBought_AndAVoidFreesThePartnerLines()
        {
            int[] lCokes = Enumerable.Range(0, 4).Select(i => sale(1001, 20)).ToArray();
            var lRule = new SdlPOSRateRulesModel { POSRateRuleID = 3, ActiveRuleID = 7, ProductID = 1001, ReplaceValue1 = "2", ReplaceValue2 = "1", WeekDays = "1,1,1,1,1,1,1", IsActive = true };
            // Rule type 1 is never charged.
            var lType1 = new SdlPOSRateRulesModel { POSRateRuleID = 1, ActiveRuleID = 8, ProductID = 1001, ReplaceValue1 = "1", WeekDays = "1,1,1,1,1,1,1", IsActive = true };
            var lRules = new PosRateRulesStruct { PosRateRules = new List<SdlPOSRateRulesModel> { lType1, lRule }, POSTerminalID = "T1", PosTabID = 43, ActiveUserID = 1 };

            Assert.True(RateRulesController.ChargePosRateRules(lRules));
            var lFree = SdhTransaction.LoadTransactions(" WHERE POSRateRuleID IS NOT NULL ORDER BY TransactionID");
            Assert.Equal(2, lFree.Count);
            Assert.Equal((0m, 1, 7, 20m, lFree[0].TransactionID, "Coke (Special)"), (lFree[0].Amount, (int)lFree[0].Quantity, lFree[0].POSRateRuleLinkID, lFree[0].PromotionalValue, lFree[0].POSRateRuleTransactionID, lFree[0].Comments));
            Assert.Equal(lFree[1].TransactionID.ToString(), column("POSRateRuleTransactionID", lCokes[3]));
            Assert.True(TransactionsController.TransactionRateRuleApplied(43, new List<int> { lCokes[0] }));
            // Every line has been used.
            Assert.False(RateRulesController.ChargePosRateRules(lRules));

            // Voiding a line that earned a free line cancels the free line and frees its partner.
            TransactionsController.VoidPOSUnprocessed(new List<SdhTransactionModel> { SdhTransaction.Load(lCokes[0]) }, 43, 1, 0);
            Assert.NotEqual("", column("Cancel_TransactionID", lFree[0].TransactionID));
            Assert.Equal("0|", column("PosRateRuleApplied || '|' || ISNULL(POSRateRuleTransactionID, '')", lCokes[1]));
            sale(1001, 20);
            Assert.True(RateRulesController.ChargePosRateRules(lRules));

            // Withdrawing: 2 free lines left and 1 still due, so the newest is cancelled and its stock returned; then the other goes as a loss.
            var lVoid = new VoidRateRuleStruct { PosRateRule = lRule, Details = new VoidRateRuleDetails { DiscountsApplied = new List<SdhTransactionModel> { null, null } } };
            Assert.True(RateRulesController.VoidRateRulesSpecial(lVoid, 1, true, 43, 0, 1, 3));
            Assert.Equal("1", TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE POSRateRuleID=3 AND Amount=0 AND Cancel_TransactionID IS NULL"));
            Assert.Equal(1m, SdhProduct.GetCurrentBalanceInStorageArea(1001, 1));
            Assert.True(RateRulesController.VoidRateRulesSpecial(lVoid, 0, false, 43, 0, 1, 3));
            Assert.Equal("Special no longer applies|1", TestDatabase.Scalar("SELECT Reason || '|' || COUNT(*) FROM SdStockLosses GROUP BY Reason"));
            // Nothing left to withdraw.
            Assert.True(RateRulesController.VoidRateRulesSpecial(lVoid, 0, false, 43, 0, 1, 3));
        }

        [Fact]
        public void Returns_MarkLinesReturned_ThenRestockThemOrBookALoss()
        {
            int lCoke = sale(1001, 40, 2);
            int lCoke2 = sale(1001, 20);
            int lBurger = sale(1500, 50, 1, "Burger");
            line("ProductID, CostPrice, Amount, Quantity", "1001, 6, 20, 1");
            line("LevySource_TransactionID, LevyID, Amount, Quantity", $"{lCoke}, 1, 2, 1");

            Assert.False(TransactionsController.MarkTransactionsAsReturns(new List<int>(), 1));
            Assert.True(TransactionsController.MarkTransactionsAsReturns(new List<int> { lCoke, lBurger }, 1));
            var lLine = SdhTransaction.Load(lCoke);
            // The levy of 2 is absorbed and the last cost price taken.
            Assert.Equal((ReturnedTypes.Returned, "Coke (R)", 42m, 6m, false), (lLine.ReturnedType, lLine.Comments, lLine.Amount, lLine.CostPrice, lLine.IsPOSPrinted));
            Assert.Equal(ReturnedTypes.None, SdhTransaction.Load(lBurger).ReturnedType);

            Assert.False(TransactionsController.DoPOSReturns(new List<POSReturnStock>(), 1, 3));
            Assert.False(TransactionsController.DoPOSReturns(new List<POSReturnStock> { new POSReturnStock { TransID = lCoke, BringBack = true, ReturnReason = "Faulty" },
                new POSReturnStock { TransID = lCoke2, BringBack = false } }, 1, 3));
            Assert.Equal(2m, SdhProduct.GetCurrentBalanceInStorageArea(1001, 1));
            Assert.Equal("Faulty|1|1", column("ReturnedReason || '|' || StockUpdated || '|' || IsStockProcessed", lCoke));
            Assert.Equal($"{lCoke2}|Returned|1|1", TestDatabase.Scalar("SELECT S.TransactionID || '|' || S.Reason || '|' || CAST(S.Quantity AS int) || '|' || T.IsStockProcessed FROM SdStockLosses S JOIN SdTransactions T ON T.TransactionID=S.TransactionID"));
        }

        [Fact]
        public void RecipeExclusions_AreSavedOnTheLine_WithACreditLineForTheCreditedParts()
        {
            TestDatabase.Exec("INSERT INTO SdRecipeProducts (RecipeID, ProductID, Quantity, CostPrice) VALUES (1500, 2001, 2, 1.255), (1500, 2002, 1, 0.5)");
            int lBurger = sale(1500, 50, 1, "Burger");

            Assert.Equal("2001,2002", string.Join(",", ProductsController.GetPOSRecipeProductIDs(1500, DateTime.Now)));
            var lParts = ProductsController.LoadRecipeExclusionsList(1500);
            Assert.Equal("Onion:2.510,Bun:0.5", string.Join(",", lParts.Select(p => p.Product + ":" + p.UnitPrice)));

            lParts[0].Exclude = lParts[0].Credit = true;
            Assert.True(ProductsController.CreateRecipeExclusions(lParts, 1500, lBurger, 1, "T1"));
            var lLine = SdhTransaction.Load(lBurger);
            var lCredit = SdhTransaction.Load(lLine.RecipeCredit_TransactionID);
            Assert.Equal(("2001", "(CR) Burger", -2.51m, 43, true), (string.Join(",", lLine.RecipeExclusions), lCredit.Comments, lCredit.Amount, lCredit.PosTabID, lCredit.StockExcluded));

            Assert.False(ProductsController.CreateRecipeExclusions(lParts, 1500, 9999, 1, "T1"));
            Assert.False(ProductsController.CreateRecipeExclusions(ProductsController.LoadRecipeExclusionsList(1500), 1500, lBurger, 1, "T1"));
        }

        [Fact]
        public async Task DiscountAndGratuity_TakeAPercentageOfTheTabBalance_DiscountStoredNegativeAndTaxed_AndAnExactPaymentSettlesTheCents()
        {
            int lCoke = sale(1001, 64);
            sale(1001, 96);
            Assert.True(TransactionsController.AddPOSDiscount(new POSTenderedStruct { Amount = 0, Percentage = 12.5m }, 43, "T1", 1, "Loyalty", 0));
            var lDiscount = SdhTransaction.LoadTransactions(" WHERE ExpenseTypeID=5").Single();
            // VAT of 15 % within -20.
            Assert.Equal((-20m, -2.61m, "Loyalty", TransactionTypes.Expense), (lDiscount.Amount, lDiscount.Tax1, lDiscount.Comments, lDiscount.TransactionType));
            // Only the lines without a product are marked printed; the Coke still goes to the kitchen.
            Assert.False(SdhTransaction.Load(lCoke).IsPOSPrinted);
            Assert.Equal("Table : T6 Discount added by Ann Lee", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=43"));
            Assert.True(TransactionsController.AddPOSDiscount(new POSTenderedStruct { Amount = 15 }, 43, "T1", 1, "Loyalty", 0));
            Assert.Equal(125m, TablesController.GetTabBalanceFromDatabase(43));

            // 10 % of 125 to the tab's owner, signed in as user 2; a fixed 8.13 to a chosen tip user.
            Assert.True(TransactionsController.AddPOSGratuity(new POSTenderedStruct { Percentage = 10 }, 43, "T1", 2));
            Assert.True(TransactionsController.AddPOSGratuity(new POSTenderedStruct { Amount = 8.13m, TipUserID = 2 }, 43, "T1", 1));
            Assert.Equal("12.50|1|2|0,8.13|2||0", string.Join(",", SdhTransaction.LoadTransactions(" WHERE ExpenseTypeID=26 ORDER BY TransactionID")
                .Select(t => t.Amount.ToString("0.00") + "|" + t.Tip_UserID + "|" + (t.ChargedByUserID > 0 ? t.ChargedByUserID.ToString() : "") + "|" + t.Tax1.ToString("0"))));
            // A 0 amount at 0 % still saves a 0.00 discount.
            Assert.True(TransactionsController.AddPOSDiscount(new POSTenderedStruct(), 43, "T1", 1, "", 0));
            Assert.Equal("Discount", SdhTransaction.LoadTransactions(" WHERE ExpenseTypeID=5 AND Amount=0").Single().Comments);

            // Cash of exactly the balance settles it to 0, as SQL Server adds money, so the tab may close.
            Assert.Equal(145.63m, TablesController.GetTabBalanceFromDatabase(43));
            TestDatabase.Exec("INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description, IsActive) VALUES (1, 'Cash', 'Cash', 1)");
            Assert.True((await TransactionsController.AddPOSPayment(new POSPaymentStruct { PosTabID = 43, PaymentTypeID = 1, Tendered = 145.63m, Description = "Cash", PosTerminalID = "T1", PosTabUserID = 1 }, 1)).Result);
            Assert.Equal(0m, TablesController.GetTabBalanceFromDatabase(43));
            Assert.True(TablesController.MayCloseTable(43));
        }
    }
}
