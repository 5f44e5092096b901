using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace StandalonePOS.Tests
{
    public class MasterDataTests
    {
        private static readonly string mNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public MasterDataTests()
        {
            TestDatabase.Create();
            // Passwords are written as SyncDown writes them: encrypted with the login name.
            TestDatabase.Exec("INSERT INTO SdUsers (UserID, Firstname, Lastname, Username, Password, AuthApps, IsSuperUser, IsActive) VALUES " +
                "(1, 'Ann', 'Lee', 'ann', EncryptByPassPhrase('ann', CONVERT(nvarchar, '1234')), 2048, 1, 1), " +
                "(2, 'Bob', 'Ray', 'bob', EncryptByPassPhrase('bob', CONVERT(nvarchar, '5555')), 2048, 0, 0), " +
                "(3, 'Cy', 'Dee', 'cy', EncryptByPassPhrase('cy', CONVERT(nvarchar, '7777')), 0, 0, 1), " +
                "(4, 'Di', 'Fox', 'di', EncryptByPassPhrase('di', CONVERT(nvarchar, '8888')), 2048, 0, 1)",
                "INSERT INTO SxUserAppSecurity (LinkID, UserID, AppSecuretyID) VALUES (1, 4, 1000)");
        }

        private static string ids<T>(IEnumerable<T> pList, Func<T, object> pID) => string.Join(",", pList.Select(pID));

        [Fact]
        public void Login_TakesAnActivePosUsersPassword_ElseGivesAnEmptySession()
        {
            var lSession = AuthController.GetStandaloneLogin(1, "1234");
            Assert.Equal(("Successful", 1, "User", 1), (lSession.SessionStatus, lSession.SessionLordaliaUserID, lSession.Role, lSession.SessionLordaliaVenueID));
            Assert.False(string.IsNullOrEmpty(lSession.SessionToken));

            // Wrong, empty, an inactive user's, and a user's without the POS right (AuthApps & 2048).
            foreach (string lPassword in new[] { "9999", "", "5555", "7777" })
            {
                lSession = AuthController.GetStandaloneLogin(1, lPassword);
                Assert.Equal((0, null), (lSession.SessionLordaliaUserID, lSession.SessionStatus));
            }
            Assert.Equal("1,4", ids(UsersController.LoadAll(true), u => u.UserID));
            Assert.Equal(("Cy", "7777"), (UsersController.GetUser(3).Firstname, UsersController.GetUser(3).Password));
            Assert.Null(UsersController.GetUser(99));
            // A float update clears the users cache, so the next read shows it.
            Assert.True(UsersController.UpdateUserFloat(50, 1));
            Assert.Equal(50, UsersController.GetUser(1).FloatAmount);
            // A fractional float where the decimal separator is a comma.
            var lCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.True(UsersController.UpdateUserFloat(12.5m, 1)); }
            finally { CultureInfo.CurrentCulture = lCulture; }
            Assert.Equal(12.5m, UsersController.GetUser(1).FloatAmount);
            // A user whose stored password is empty logs in with it as a plain user.
            TestDatabase.Exec("INSERT INTO SdUsers (UserID, Firstname, Lastname, Username, Password, AuthApps, IsSuperUser, IsActive) VALUES (5, 'Ed', 'Gray', 'ed', EncryptByPassPhrase('ed', CONVERT(nvarchar, '')), 2048, 0, 1)");
            SdlCache.Users = null;
            Assert.Equal((5, "User"), (AuthController.GetStandaloneLogin(1, "").SessionLordaliaUserID, AuthController.GetStandaloneLogin(1, "").Role));
        }

        [Fact]
        public void Rights_PosAdminIsASuperUserOrHoldsRight1000_AndTheLicenceRefuses()
        {
            Assert.True(UsersController.IsPosAdmin(1));
            Assert.True(UsersController.IsPosAdmin(4));
            Assert.False(UsersController.IsPosAdmin(3));
            Assert.True(AppSecuritiesController.UserPOSAppSecurityExist(4, 1000));
            Assert.False(AppSecuritiesController.UserPOSAppSecurityExist(1, 1000));
            Assert.False(AuthController.MayExecuteApp(AppID.ApplicationName_AccountPOS));
        }

        [Fact]
        public async Task GetDataAsync_GivesTheActiveRowsOfEachTable_MappedAndFiltered()
        {
            TestDatabase.Exec(
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1), (2, 'Old', 0)",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, IsActive) VALUES (1, 'Tip', 1), (2, 'Old', 0)",
                "INSERT INTO SdlPayoutReasons (PayoutID, Reason, IsActive) VALUES (1, 'Old', 0), (2, 'Ice', 1)",
                "INSERT INTO SdlCashDenominations (CashDenominationID, Value, IsActive) VALUES (1, 10, 1), (2, 50, 0)",
                "INSERT INTO SdlStorageAreas (AreaID, Name, IsActive) VALUES (1, 'Bar', 1), (2, 'Old', 0)",
                "INSERT INTO SdlTaxes (TaxID, Name, Percentage, IsActive) VALUES (1, 'VAT', 15, 1), (2, 'Old', 5, 0)",
                "INSERT INTO SdlLevies (LevyID, Name, Amount, IsActive) VALUES (1, 'Tourism', 1.5, 1), (2, 'Old', 1, 0)",
                "INSERT INTO SdlTitles (TitleID, Name, IsActive) VALUES (1, 'Mr', 1), (2, 'Dr', 0)",
                "INSERT INTO [Pre-Defined Tables] (TableID, Name, IsActive) VALUES (1, 'Patio', 1), (2, 'Old', 0)",
                "INSERT INTO PaymentDevices (PaymentDeviceID, Name, ModelID, IsActive) VALUES (1, 'Card', 2, 1), (2, 'Old', 1, 0)",
                "INSERT INTO SdlSalesProductTypes (SalesProductTypeID, Name, IsActive) VALUES (10, 'Food', 1), (11, 'Drinks', 1), (12, 'Old', 0)",
                "INSERT INTO SdlSalesSubCategories (SalesSubCategoryID, Name, SalesProductTypeID, IsActive) VALUES (20, 'Mains', 10, 1), (21, 'Old', 10, 0)",
                "INSERT INTO SdlProductTypes (ProductTypeID, Name, IsActive, SalesDepartments) VALUES (1, 'Rooms', 1, '3, 7'), (2, 'Old', 0, '')",
                "INSERT INTO SlCountries (CountryID, Name) VALUES (1, 'SA')",
                "INSERT INTO SdlProvinces (ProvinceID, Name, CountryID) VALUES (1, 'GP', 1)",
                "INSERT INTO SdlCities (CityID, ProvinceID, CountryID, Name) VALUES (1, 1, 1, 'Pta')",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalName, IsActive) VALUES (1, 'Bar', 1), (2, 'Terminal 1', 1), (3, 'posadmin', 1), (4, 'Old', 0), (5, 'Alpha', 1)",
                "INSERT INTO SdAccounts (AccountID, AccountTypeID, Name, Taxed, IsActive, ExcludeGratuities, BlockPos, IsDebtor) VALUES " +
                "(1, 7, 'Staff tips', 0, 1, 0, 0, 0), (2, 7, 'Closed', 0, 0, 0, 0, 0), (3, 5, 'Acme', 1, 1, 0, 0, 1)",
                "INSERT INTO SdlInterfaces (VenueID, EstID, ESDPort) VALUES (1, 9, 5)",
                "INSERT INTO SdlRateNames (RateNameID, Name, IsActive) VALUES (1, 'Std', 1), (2, 'Bar', 1)",
                "INSERT INTO SdMonthRates (MonthRateID, ProductID, RateNameID, MonthVal, YearVal, RateType, IsActive) VALUES (1, 1001, 2, 1, 2026, 1, 1), (2, 1001, 2, 1, 2026, 1, 0)",
                "INSERT INTO SxPOSRateRules (POSRateRuleID, IsActive) VALUES (1, 1), (2, 0)",
                "INSERT INTO SxModifierRules (ModifierRuleID, IsActive) VALUES (1, 1), (2, 0)",
                "INSERT INTO SdlPOSComments (POSCommentID, POSComment, IsActive) VALUES (1, 'No ice', 1), (2, 'Old', 0)",
                "INSERT INTO SxLevyTax VALUES (1, 1, 1)", "INSERT INTO SxProductTypeTax VALUES (1, 1, 1, 1)", "INSERT INTO SxRateNameLevy VALUES (1, 2, 1, 0)",
                "INSERT INTO SdlPOSRevenueCentres (POSRevenueID, Name, IsActive) VALUES (1, 'Bar', 1), (2, 'Old', 0)",
                "INSERT INTO SdPosDeliveries (DeliveryID, PosTabID, ContactID, DateCreated) VALUES (1, 5, 3, '" + mNow + "')",
                "INSERT INTO SdlDisplaySequenceCategory VALUES (1, 10, 1, 1)", "INSERT INTO SdlDisplaySequenceSubCategory VALUES (1, 10, 1, 20, 1)",
                "INSERT INTO SdlDisplaySequenceProduct VALUES (1, 1, 10, 20, 1001, 1)",
                "INSERT INTO SdlProducts (ProductID, Name, IsActive, ProductTypeID) VALUES (1001, 'Coke', 1, 1), (1002, 'Old', 0, 1)",
                "INSERT INTO SxSalesCategoryProducts (LinkID, ProductID, Name, SalesProductTypeID) VALUES (1, 1001, 'Coke', 10)",
                "INSERT INTO SdlDiscountReasons (DiscountReasonID, DiscountReason, IsActive) VALUES (1, 'Staff', 1), (2, 'Old', 0)",
                "INSERT INTO SdlPOSVoidReasons (POSVoidReasonID, POSVoidReason, IsActive) VALUES (1, 'Spilt', 1), (2, 'Old', 0)");

            Assert.Equal("1", ids(await new PaymentTypesController().GetDataAsync(), m => m.PaymentTypeID));
            Assert.Equal("1", ids(await new ExpenseTypesController().GetDataAsync(), m => m.ExpenseTypeID));
            Assert.Equal("2,1", ids(await new PayoutReasonsController().GetDataAsync(), m => m.PayoutID));
            Assert.Equal("2,1", ids(await new CashDenominationsController().GetDataAsync(), m => m.CashDenominationID));
            Assert.Equal("1", ids(await new StorageAreasController().GetDataAsync(), m => m.AreaID));
            Assert.Equal("1:15", ids(await new TaxesController().GetDataAsync(), m => m.TaxID + ":" + m.Percentage));
            Assert.Equal("1:1.5", ids(await new LeviesController().GetDataAsync(), m => m.LevyID + ":" + m.Amount));
            Assert.Equal("2,1", ids(await new TitlesController().GetDataAsync(), m => m.ID));
            Assert.Equal("1", ids(await new PreDefinedTablesController().GetDataAsync(), m => m.TableID));
            Assert.Equal("1,2", ids(await new PaymentDevicesController().GetDataAsync(), m => m.PaymentDeviceID));
            Assert.Equal("11,10", ids(await new CategoriesController().GetDataAsync(), m => m.ProductTypeID));
            Assert.Equal("20", ids(await new SubCategoriesController().GetDataAsync(), m => m.SubCategoryID));
            Assert.Equal("1:3,7", ids(await new ProductTypesController().GetDataAsync(), m => m.ProductTypeID + ":" + string.Join(",", m.SalesDepartments)));
            var lCountry = Assert.Single(await new CountriesController().GetDataAsync());
            Assert.Equal(("GP", "Pta", "Pta"), (lCountry.Divisions[0].Name, lCountry.Divisions[0].Cities[0].Name, lCountry.Cities[0].Name));
            // Terminals: active ones by name, without TERMINAL 1, TERMINAL 2 and POSADMIN.
            Assert.Equal("5,1", ids(await new TerminalsController().GetDataAsync(), m => m.PosTerminalID));
            Assert.Equal("1,2,4", ids(await new UsersController().GetDataAsync(), m => m.UserID));
            // Tips: "<None>", the active users, then the active accounts of type 7.
            Assert.Equal("<None>,Ann Lee,Cy Dee,Di Fox,Staff tips", ids(await new TipUsersAccountsController().GetDataAsync(), m => m.Name));
            TestDatabase.Exec("UPDATE SdVenues SET DefaultScaleProductID=1001");
            var lVenue = await new VenueController().GetDataAsync();
            Assert.Equal(("Test Venue", 1001), (lVenue.Name, lVenue.DefaultScaleProductID));
            Assert.Equal(9, (await new InterfaceController().GetDataAsync()).EstID);
            Assert.Equal("2", ids(await new RatesController().GetDataAsync(), m => m.RateNameID));
            Assert.Equal("1", ids(await new RateRulesController().GetDataAsync(), m => m.POSRateRuleID));
            Assert.Equal("1", ids(await new ModifiersRulesController().GetDataAsync(), m => m.ModifierRuleID));
            Assert.Equal("1,2", ids(await new ModifiersController().GetDataAsync(), m => m.CommentID));
            Assert.Equal("1", ids(await new LevyTaxController().GetDataAsync(), m => m.LevyID));
            Assert.Equal("1", ids(await new ProductTypeTaxController().GetDataAsync(), m => m.TaxID));
            Assert.Equal("2", ids(await new RateNameLevyController().GetDataAsync(), m => m.RateNameID));
            Assert.Equal("1,2", ids(await new POSRevenueCentersController().GetDataAsync(), m => m.PosRevenueID));
            Assert.Equal("4:1000", ids(await new AppSecuritiesController().GetDataAsync(), m => m.UserID + ":" + m.AppSecurityID));
            Assert.Equal("3,2,1", ids(await new AccountsController().GetDataAsync(), m => m.AccountID));
            Assert.Equal("1", ids(await new DeliveryController().GetDataAsync(), m => m.DeliveryID));
            Assert.Equal("10", ids(await new DisplaySequencesController.CategorySequencesController().GetDataAsync(), m => m.CategoryID));
            Assert.Equal("20", ids(await new DisplaySequencesController.SubCategorySequencesController().GetDataAsync(), m => m.SubCategoryID));
            Assert.Equal("1001", ids(await new DisplaySequencesController.ProductSequencesController().GetDataAsync(), m => m.ProductID));
            Assert.Equal("1", ids(await new ProductRatesController().GetDataAsync(), m => m.MonthRateID));
            Assert.Equal("Void:Spilt,Discount:Staff", ids(await new ReasonsController().GetDataAsync(), m => m.ReasonType + ":" + m.ReasonName));
            var lProducts = await new ProductsController().GetDataAsync();
            Assert.Equal(("1001:10", "1001"), (ids(lProducts.SalesProducts, m => m.ProductID + ":" + m.ProductTypeID), ids(lProducts.Products, m => m.ProductID)));

            // The cache keeps what it read until it is cleared.
            TestDatabase.Exec("INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (3, 'Card', 1)");
            Assert.Single(PaymentTypesController.GetPOSPaymentTypes());
            SdlCache.ResetAll();
            Assert.Equal(2, PaymentTypesController.GetPOSPaymentTypes().Count);

            // No product rate and a default rate the cache lacks give no rates.
            TestDatabase.Exec("UPDATE SdMonthRates SET IsActive=0", "UPDATE SdVenues SET RateNameID=9");
            SdlCache.ResetAll();
            Assert.Empty(RatesController.LoadAll());
        }

        [Fact]
        public void Menu_FollowsTheTerminalsDisplayOrder_WithTodaysPrices()
        {
            // Product 1002's price on day d of this month is d.
            string lMonth = DateTime.Today.Month + ", " + DateTime.Today.Year + ", 1, 1, '";
            TestDatabase.Exec(
                "INSERT INTO SdlSalesProductTypes (SalesProductTypeID, Name, BlockPOS) VALUES (10, 'Food', 0), (11, 'Drinks', 0), (12, 'Blocked', 1), (13, 'Unmapped', 0)",
                "INSERT INTO SxCategoryStorageArea (LinkID, TerminalID, CategoryID, StorageAreaID) VALUES (1, 3, 10, 1), (2, 3, 11, 2), (3, 3, 12, 1)",
                "INSERT INTO SdlDisplaySequenceCategory VALUES (1, 11, 3, 1), (2, 10, 3, 2)",
                "INSERT INTO SdlSalesSubCategories (SalesSubCategoryID, Name, SalesProductTypeID) VALUES (20, 'A', 10), (21, 'B', 10)",
                "INSERT INTO SdlDisplaySequenceSubCategory VALUES (1, 10, 3, 21, 1)",
                "INSERT INTO SdPosTerminals (PosTerminalID, TerminalName) VALUES (3, 'Bar')",
                "INSERT INTO SdlProducts (ProductID, Name, IsActive, PortionedProductID, BarCode, SoldViaScale) VALUES (1001, 'Coke', 1, NULL, '600123', 0), " +
                "(1002, 'Burger', 1, NULL, NULL, 0), (1003, 'Beef', 1, 1001, NULL, 0), (1004, 'Old', 0, NULL, NULL, 0), (1005, 'Cheese', 1, NULL, '12345', 1)",
                "INSERT INTO SxSalesCategoryProducts (LinkID, ProductID, Name, SalesProductTypeID) VALUES (1, 1001, 'Coke', 10), (2, 1002, 'Burger', 10), (3, 1003, 'Beef', 10), (4, 1004, 'Old', 10)",
                "INSERT INTO SdlDisplaySequenceProduct VALUES (1, 3, 10, -1, 1002, 1), (2, 3, 10, -1, 1001, 2)",
                "INSERT INTO SdlRateNames (RateNameID, Name) VALUES (1, 'Std')",
                "INSERT INTO SdMonthRates (MonthRateID, ProductID, RateNameID, MonthVal, YearVal, RateType, IsActive, Unit) VALUES (1, 1001, 1, " + lMonth + "10'), " +
                "(2, 1002, 1, " + lMonth + string.Join(",", Enumerable.Range(1, 31)) + "')",
                "UPDATE SdlProducts SET Description='Cola 330ml' WHERE ProductID=1001",
                "INSERT INTO SdlProductTypes (ProductTypeID, Name, IsActive) VALUES (5, 'Drinks', 1)",
                "INSERT INTO [Pre-Defined Tables] (TableID, Name, IsActive) VALUES (1, 'Patio', 1), (2, 'Old', 0)");

            // Categories in display order, one per category printer; none when blocked or unmapped.
            Assert.Equal("11:2,10:1", ids(CategoriesController.GetCategories(3), c => c.ProductTypeID + ":" + c.StorageAreaID));
            Assert.Equal("21,20", ids(SubCategoriesController.GetSubCategories(3, 10), c => c.SubCategoryID));
            // Portioned and inactive products are left out.
            Assert.Equal("Burger:" + DateTime.Today.Day + ",Coke:10", ids(ProductsController.GetProducts(3, -1, true), p => p.Name + ":" + p.Price));
            Assert.Equal((10m, 7m, "Std"), (RatesController.GetPerUnitPrice(1, 1001, DateTime.Today, -1), RatesController.GetPerUnitPrice(1, 1001, DateTime.Today, 7), RatesController.GetPOSRateName(1)));
            Assert.Equal(RateTypeConsts.Unit, ProductsController.GetPOSProduct(1001).RateType);
            // A scale barcode (EAN code 21) names its product by the five digits after the code.
            Assert.Equal((1001, 1005), (ProductsController.GetProductFromBarCode("600123", 21).ProductID, ProductsController.GetProductFromBarCode("2112345015007", 21).ProductID));
            Assert.Equal(("Drinks", "Cola 330ml", ""), (ProductsController.GetPOSProductType(5).Name, ProductsController.GetPOSProductDescriptionByName("Coke"), ProductsController.GetPOSProductDescriptionByName("Tea")));
            // Predefined tables include the inactive ones.
            Assert.Equal("Old,Patio", ids(TablesController.GetPredefinedTables(), t => t.Name));
        }

        [Fact]
        public void Rules_ApplyOnTheirDaysTimesAndTerminals_AndRule1IsNeverOffered()
        {
            string lAll = "1,1,1,1,1,1,1", lNotToday = string.Join(",", Enumerable.Range(0, 7).Select(d => d == (int)DateTime.Today.DayOfWeek ? 0 : 1));
            TestDatabase.Exec($"INSERT INTO SxModifierRules (ModifierRuleID, ProductID, WeekDays, IsActive) VALUES (1, 1001, '{lAll}', 1), (2, 1001, '{lNotToday}', 1), (3, 1002, '{lAll}', 1)",
                $"INSERT INTO SxPOSRateRules (POSRateRuleID, WeekDays, TerminalNo, IsActive) VALUES (1, '{lAll}', '', 1), (2, '{lAll}', 'T1, T2', 1), (3, '{lAll}', 'T3', 1), (4, '{lNotToday}', '', 1), (5, '{lAll}', '', 0)",
                "INSERT INTO PaymentDevices (PaymentDeviceID, Name, IsActive) VALUES (1, 'Card', 1), (2, 'Old', 0)");

            // Rule 4 runs past midnight from an hour ago to two hours ago, so it holds now; rule 5 does not.
            string time(double pHours) => DateTime.Now.AddHours(pHours).ToString("HH:mm");
            TestDatabase.Exec($"INSERT INTO SxModifierRules (ModifierRuleID, ProductID, WeekDays, ValueFrom, ValueTo, IsActive) VALUES (4, 1001, '{lAll}', '{time(-1)}', '{time(-2)}', 1), (5, 1001, '{lAll}', '{time(1)}', '{time(-1)}', 1)");
            Assert.Equal("1,4", ids(ModifiersRulesController.GetValidModifierRules(1001), r => r.ModifierRuleID));
            Assert.Equal("1,2,4", ids(RateRulesController.LoadAllPOSRateRules(false, "T2"), r => r.POSRateRuleID));
            var lRules = new PosRateRulesStruct { PosRateRules = SdlPOSRateRules.LoadAll(-1, true, true, ""), POSTerminalID = "T2", DateEffective = DateTime.Now };
            Assert.Equal("2", ids(RateRulesController.GetValidPOSRateRules(lRules), r => r.POSRateRuleID));
            var lLunch = new Infrastructure.Common.Models.SdlPOSRateRulesModel { IsActive = true, WeekDays = lAll, ValueFrom = "12:00", ValueTo = "14:00" };
            Assert.True(RateRulesController.PosRateRuleValid(lLunch, "T1", DateTime.Today.AddHours(14), 1, 1));
            Assert.False(RateRulesController.PosRateRuleValid(lLunch, "T1", DateTime.Today.AddHours(14.1), 1, 1));
            var lLate = new Infrastructure.Common.Models.SdlPOSRateRulesModel { IsActive = true, WeekDays = lAll, ValueFrom = "22:00", ValueTo = "02:00" };
            Assert.Equal((true, false), (RateRulesController.PosRateRuleValid(lLate, "T1", DateTime.Today.AddHours(1), 1, 1), RateRulesController.PosRateRuleValid(lLate, "T1", DateTime.Today.AddHours(12), 1, 1)));
            Assert.Equal("1", ids(PaymentDevicesController.GetActivePaymentDevices(), d => d.PaymentDeviceID));
        }

        [Fact]
        public void SaveTerminalInfo_ChangesTheRowAndTheReloadedTerminal()
        {
            TestDatabase.Exec("INSERT INTO SdPosTerminals (PosTerminalID, VenueID, TerminalName) VALUES (3, 1, 'Bar')");
            Assert.Empty(SdlCache.Terminals.Single().TableTypeSelectionIDs);
            var lTerminal = new POSTerminalModel { PosTerminalID = 3, VenueID = 1, FooterInvoice = "Thank's", TableQuickClose = true, TableTypeSelectionIDs = new List<int> { 2, 5 } };

            Assert.True(TerminalsController.SaveTerminalInfo(lTerminal));
            var lSaved = SdlCache.Terminals.Single();
            Assert.Equal(("Thank's", true, "2,5", ""), (lSaved.FooterInvoice, lSaved.TableQuickClose, string.Join(",", lSaved.TableTypeSelectionIDs), lSaved.FooterProForma));
            lTerminal.PosTerminalID = 99;
            Assert.False(TerminalsController.SaveTerminalInfo(lTerminal));
        }
    }
}
