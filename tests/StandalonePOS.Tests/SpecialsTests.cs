using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Linq;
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
                $"INSERT INTO SdPosTabs (PosTabID, Name, UserID, Closed, Closed_Date, DateCreated) VALUES (42, 'T5', 1, 1, '{mNow}', '{mNow}'), (43, 'T6', 1, 0, NULL, '{mNow}')");
        }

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
                "INSERT INTO SdlProducts (ProductID, Name, IsActive) VALUES (1001, 'Coke', 1)",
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
    }
}
