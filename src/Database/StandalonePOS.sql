-- StandalonePOS database schema (SQL Server).
-- Every table and column that the library reads or writes. The statements are separated by
-- semicolons and the script holds no GO lines, so a caller creates a new database by running the
-- whole file as one command through DatabaseHandler:
--     using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
--     { lDB.CreateCommand(File.ReadAllText("StandalonePOS.sql")); lDB.ExecuteNonQuery(); }
-- Ids that the database makes are IDENTITY columns; every other key is written by the code.

-- Transactions, tabs and cash-ups
CREATE TABLE SdTransactions (
    TransactionID int IDENTITY(1,1) PRIMARY KEY,
    TransactionType int, PosTabID int, StandalonePosTabID int, UserID int, Originator_UserID int, ChargedByUserID int,
    AccountID int, ReservationID int, ContactID int, Room_ProductID int, Conf_ReservationID int,
    OriginalReservationID int, ProductID int, CategoryID int, SubCategoryID int, PackageID int, RateNameID int,
    Cancel_TransactionID int, Modifier_TransactionID int, ModifierExpenseTranID int, ModifierRuleID int,
    LevySource_TransactionID int, RecipeCredit_TransactionID int, LevyID int,
    POSRateRuleID int, POSRateRuleLinkID int, POSRateRuleTransactionID int,
    PaymentTypeID int, PaymentDeviceID int, ExpenseTypeID int, InvoiceID int, MonthEndID int, SalesReconID int,
    Pastel_ExportID int, InDayEnd int, CashUpNumber int, POSRevenueID int, SalesDepartmentID int, StorageAreaID int,
    Tax1ID int, Tip_AccountID int, Tip_UserID int, RefundID int, MealCategoryTimeID int,
    Quantity smallint, ReturnedType tinyint, Tax1Perc float,
    UnitPrice money, Amount money, Tax1 money, AmountInclLevies money, ForexAmount money,
    ForexExchangeRate decimal(18,6), CostPrice money, CashChangeAmount money, PromotionalValue money,
    DateCreated datetime, DateCashedUp datetime, PosSyncedDate datetime, BankDate datetime, DateEffective datetime,
    DateChanged datetime, CRS_DateCreated datetime, ReturnedDate datetime, ExportDate datetime,
    Comments nvarchar(max), POSComment nvarchar(max), ProcessMessage nvarchar(max), PayoutReason nvarchar(255),
    ReturnedReason nvarchar(255), RecipeExclusions nvarchar(max), POSReceipt nvarchar(100),
    CreditCardReference nvarchar(100), Barcode nvarchar(100), POSTerminalID nvarchar(50), TerminalID nvarchar(50),
    TaxLabel nvarchar(50),
    IsPOSPrinted bit, HasBeenPlated bit, IsPOSDouble bit, IsPrePaid bit, IsTransferred bit, IsPostedToSocket bit,
    IsCashSale bit, IsIncome bit, IsExpense bit, IsLongStay bit, ConsumedIndicator bit, StockUpdated bit,
    StockExcluded bit, IsStockProcessed bit, PosRateRuleApplied bit
);
CREATE TABLE SdPosTabs (
    PosTabID int PRIMARY KEY,
    StandalonePosTabID int, UserID int, Closed_UserID int, HeldByUserID int, AccountID int, ContactID int,
    ExternalReservationID int, ExternalResContactID int, ExternalResAccountID int, ExternalAccountID int,
    CNOrigPosTabID int, OnlineOrderID int, Covers int,
    DocketPrintCount int,
    Name nvarchar(100), SeparatorIndexes nvarchar(max), OpenTerminalID nvarchar(50),
    BuyerAddress nvarchar(255), BuyerLPONumber nvarchar(100), BuyerRegName nvarchar(255),
    BuyerTaxAccName nvarchar(255), BuyerTPIN nvarchar(100),
    Closed bit, IsDeleted bit, Closed_Date datetime, DateCreated datetime, PosSyncedDate datetime
);
CREATE TABLE SdActivities (
    ActivityID int PRIMARY KEY, UserID int, Description nvarchar(max), ActionDate datetime, Category int, Tag int,
    PosSyncedDate datetime
);
CREATE TABLE SdCashupPayments (CashUpPaymentID int PRIMARY KEY, CashUpID int, PaymentTypeID int, Amount money);
CREATE TABLE SXCashUps (
    LinkID int PRIMARY KEY, CashUpNumber int, FloatReceived money, Total money, UserFloatAmount money,
    ClosedToAccAmount money, ClosedToResAmount money, UserCashOnHand money
);
CREATE TABLE SdInvoices (
    InvoiceID int IDENTITY(1,1) PRIMARY KEY, AccountID int, UserID int, DateCreated datetime, Comments nvarchar(max),
    BuyerAddress nvarchar(255), BuyerLPONumber nvarchar(100), BuyerRegName nvarchar(255),
    BuyerTaxAccName nvarchar(255), BuyerTPIN nvarchar(100), IsCancelled bit
);
CREATE TABLE SxInvoiceTransaction (InvoiceID int, TransactionID int, IsCancelled bit);
CREATE TABLE SlipQueue (
    QueueID int IDENTITY(1,1) PRIMARY KEY,
    PosTabID int, UserID int, POSTerminalID int, SlipType int, CashupID int, ReservationID int, SupervisorID int,
    InvoiceID int, CMUserID int,
    DateQueued datetime, CMStartDate datetime, CMEndDate datetime, CMCashupDate datetime,
    PrintRaw bit, ShowDeletedTables bit, IsVoid bit, IsCashDrawer bit, CMIsSummaryCashup bit, IsStandalone bit,
    TransactionIDs nvarchar(max), CMSummaryUserIDs nvarchar(max), AccountName nvarchar(255), RoomName nvarchar(255),
    UserFirstName nvarchar(100), UserLastName nvarchar(100), FailureReason nvarchar(max),
    ProductsPerPrinterList nvarchar(max), OrderItems nvarchar(max)
);
CREATE TABLE SdPosDeliveries (
    DeliveryID int PRIMARY KEY, PosTabID int, ContactID int, DateCreated datetime, SpecialRequirements nvarchar(max)
);
-- Stock on hand per product and storage area, stock losses, and recipe ingredients
CREATE TABLE SdStockOnHand (ProductID int, StorageAreaID int, Quantity decimal(18,4), PRIMARY KEY (ProductID, StorageAreaID));
CREATE TABLE SdStockLosses (
    StockLossID int IDENTITY(1,1) PRIMARY KEY, TransactionID int, ProductID int, StorageAreaID int, SalesDepartmentID int,
    PosTabID int, Quantity decimal(18,4), Reason nvarchar(255), DateCreated datetime
);
CREATE TABLE SdRecipeProducts (
    RecipeID int, ProductID int, Quantity decimal(18,4), CostPrice money, StartDate datetime, EndDate datetime
);

-- Shared tables (SdlCache.GetSharedTableName) and reservations
CREATE TABLE SdAccounts (
    AccountID int PRIMARY KEY, AccountTypeID int, AccountNumber nvarchar(50), Name nvarchar(255),
    Taxed bit, IsActive bit, ExcludeGratuities bit, IsDebtor bit, BlockPos bit, PosAccIsActive bit,
    PosAccUseCostPrice bit, HasCreditLimit bit, HasDailyCreditLimit bit,
    DepositRequired real, PosAccRateNameID int, PosAccPercIncrement decimal(18,4),
    CreditLimit money, DailyCreditLimit money
);
CREATE TABLE SdContacts (
    ContactID int PRIMARY KEY, TitleID int, Firstname nvarchar(100), Lastname nvarchar(100),
    TelNumberCell nvarchar(50), EmailAddress nvarchar(255), PersonalAuth bit, GuestConsent bit, BlockFromPOS bit
);
CREATE TABLE SdlTitles (TitleID int PRIMARY KEY, Name nvarchar(50), IsActive bit);
CREATE TABLE OnlineOrders (OrderID int PRIMARY KEY, ContactID int);
CREATE TABLE SdReservations (
    ReservationID int PRIMARY KEY, ProductID int, ContactID int, Account_ContactID int, Other_AccountID int,
    Agent_AccountID int, Agent2_AccountID int, ReservationStatusID int,
    IsConference bit, IsConfRoom bit, POSBlock bit, IsTentative bit, IsActive bit,
    DateArrival datetime, DateDepart datetime, GroupName nvarchar(255),
    Balance money,
    ConfResID int, GroupReservationFolio int
);
CREATE TABLE SxReservationContacts (ReservationID int, ContactID int, HaveAccount bit);
CREATE TABLE SxReservationBillAccounts (ReservationID int, ContactID int, AccountID int);

-- Master data rebuilt by SyncDown
CREATE TABLE SdVenues (
    VenueID int PRIMARY KEY, Name nvarchar(255), RateNameID int, Scale_EAN_Code int, RemotePOSHostedVenueID int,
    InterfaceUserID int, DefaultScaleProductID int, CurrencySymbol nvarchar(10), Child1Text nvarchar(50), Child2Text nvarchar(50),
    Child3Text nvarchar(50), ExpiryValue nvarchar(100), RemotePOSHostedURL nvarchar(255), NightsBridgeBBID nvarchar(50),
    PromptReason bit, AllocateSupervisorPaymentsToWaiter bit, AutoInvPostedDebtorsFromPOS bit,
    POSRemoteResPostCasualSales bit, EnforceInHouseTablePosting bit, ActiveOutsInPOS bit, IsHybridDB bit
);
CREATE TABLE SdUsers (
    UserID int PRIMARY KEY, Firstname nvarchar(100), Lastname nvarchar(100), Password varbinary(max),
    IsSuperUser bit, FloatControl bit, FloatAmount money, Username nvarchar(100), AuthApps int,
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE SxUserAppSecurity (LinkID int PRIMARY KEY, UserID int, AppSecuretyID int);
CREATE TABLE SdPosTerminals (
    PosTerminalID int PRIMARY KEY, VenueID int, TerminalName nvarchar(100), TerminalNo nvarchar(50), RevGroup int,
    SalesDepartments nvarchar(max), Printer nvarchar(255), ChequeReplacementID int, FooterProForma nvarchar(max),
    FooterInvoice nvarchar(max), TableTypeSelectionIDs nvarchar(max),
    ExcludeResSystem bit, IgnorePrintWarnings bit, TableQuickClose bit, ShowGratuityInvoice bit,
    ShowSignatureInvoice bit, ShowGratuityProForma bit, ShowSignatureProForma bit, PrintRaw bit,
    ProductTypes nvarchar(max),
    IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE SxCategoryStorageArea (
    LinkID int PRIMARY KEY, TerminalID int, CategoryID int, StorageAreaID int, Printer nvarchar(255),
    Printer2 nvarchar(255), CombinedPrint bit, UseRecipeStorageArea bit
);
CREATE TABLE PaymentDevices (
    PaymentDeviceID int PRIMARY KEY, Name nvarchar(100), PortNumber int, ModelID int, IsActive bit NOT NULL DEFAULT 1,
    DeviceType int
);
CREATE TABLE SdlInterfaces (
    VenueID int, EstID int, CRSTimerSpeed int, ESDDeviceID int, ESDPort int, CRSSync bit, ESDActive bit,
    CRSAddress nvarchar(255), ESDHostName nvarchar(255), ESDPosSerialNumber nvarchar(100), ESDPosVendor nvarchar(100),
    ESDTerminalID nvarchar(100), ESDPortName nvarchar(50), ThirdPartyServer nvarchar(255), ESDCurrency nvarchar(10),
    ESDStartDate datetime
);
CREATE TABLE [Pre-Defined Tables] (TableID int PRIMARY KEY, Name nvarchar(100), IsActive bit NOT NULL DEFAULT 1);
CREATE TABLE SdlCashDenominations (CashDenominationID int PRIMARY KEY, Value money, CashDenominationType int, IsActive bit);
CREATE TABLE SdlPaymentTypes (
    PaymentTypeID int PRIMARY KEY, Name nvarchar(100), Description nvarchar(255), DispSelection bit,
    PosSelectable bit, ShowRefund bit, IsActive bit
);
CREATE TABLE SdlPayoutReasons (PayoutID int PRIMARY KEY, Reason nvarchar(255), IsActive bit);
CREATE TABLE SdlPOSVoidReasons (POSVoidReasonID int PRIMARY KEY, POSVoidReason nvarchar(255), IsActive bit NOT NULL DEFAULT 1);
CREATE TABLE SdlDiscountReasons (DiscountReasonID int PRIMARY KEY, DiscountReason nvarchar(255), IsActive bit NOT NULL DEFAULT 1);
CREATE TABLE SdlStorageAreas (AreaID int PRIMARY KEY, Name nvarchar(100), IsActive bit);
CREATE TABLE SdlTaxes (
    TaxID int PRIMARY KEY, Name nvarchar(100), Percentage float, RuleDays int, RulePercentage float,
    RuleActive bit, RuleInclPackages bit, IsActive bit
);
CREATE TABLE SdlLevies (
    LevyID int PRIMARY KEY, VenueID int, Name nvarchar(100), Description nvarchar(255), Amount float, AmountType int,
    AccomOnly bit, IsActive bit, ESDTaxCategoryCode nvarchar(50)
);
CREATE TABLE SxLevyTax (LinkID int PRIMARY KEY, TaxID int, LevyID int);
CREATE TABLE SxRateNameLevy (LinkID int PRIMARY KEY, RateNameID int, LevyID int, LevyRateType int);
CREATE TABLE SxProductTypeTax (LinkID int PRIMARY KEY, ProductTypeID int, TaxID int, IsMainCategory bit);
CREATE TABLE SdlExpenseTypes (
    ExpenseTypeID int PRIMARY KEY, TaxID int, Name nvarchar(100), Description nvarchar(255), ESDGoodsCode nvarchar(50),
    ESDCategoryCode nvarchar(50), ESDMeasureUnit nvarchar(50), ESDName nvarchar(100),
    IsTaxable bit, ShowRefund bit, IsCredit bit, IsActive bit, ESDISService bit
);
CREATE TABLE SdlPOSRevenueCentres (
    POSRevenueID int PRIMARY KEY, Name nvarchar(100), IsActive bit, Accomodation bit, Conference bit, POS bit
);
CREATE TABLE SxPOSRateRules (
    POSRateRuleID int, LinkID int PRIMARY KEY, RateID int, ProductID int, ProductTypeID int, SubCategoryID int,
    ValueFrom nvarchar(50), ValueTo nvarchar(50), ReplaceValue1 nvarchar(50), ReplaceValue2 nvarchar(50),
    ReplaceValue3 decimal(18,4), ReplaceValue4 decimal(18,4), WeekDays nvarchar(50), TerminalNo nvarchar(max),
    IsActive bit
);
CREATE TABLE SxModifierRules (
    ModifierRuleID int PRIMARY KEY, LinkID int, ProductID int, ValueFrom nvarchar(50), ValueTo nvarchar(50),
    ReplaceValueX nvarchar(50), ReplaceValueY nvarchar(50), WeekDays nvarchar(50), IsActive bit
);
CREATE TABLE SdlPOSComments (
    POSCommentID int PRIMARY KEY, POSComment nvarchar(255), Price money, Quantity decimal(18,4), GroupID int,
    ProductID int, OnlineModifierDescription nvarchar(255), IsActive bit
);
CREATE TABLE SlCountries (
    CountryID int PRIMARY KEY, Name nvarchar(100), CountryCode int, ProvinceDisplayName nvarchar(100), HasDivisions bit
);
CREATE TABLE SdlProvinces (ProvinceID int PRIMARY KEY, Name nvarchar(100), CountryID int);
CREATE TABLE SdlCities (CityID int PRIMARY KEY, ProvinceID int, CountryID int, Name nvarchar(100));
CREATE TABLE SdlDisplaySequenceCategory (
    DisplaySequenceCategoryID int PRIMARY KEY, CategoryID int, TerminalID int, DisplayIndex int
);
CREATE TABLE SdlDisplaySequenceSubCategory (
    DisplaySequenceSubCategoryID int PRIMARY KEY, CategoryID int, TerminalID int, SubCategoryID int, DisplayIndex int
);
CREATE TABLE SdlDisplaySequenceProduct (
    DisplaySequenceProductID int PRIMARY KEY, TerminalID int, CategoryID int, SubCategoryID int, ProductID int,
    DisplayIndex int
);
CREATE TABLE SdlProductTypes (
    ProductTypeID int PRIMARY KEY, ProductTypeType int, VenueID int, Printer nvarchar(255), Name nvarchar(100),
    Description nvarchar(255), SalesDepartments nvarchar(max), StorageAreas nvarchar(max),
    IsActive bit, BlockPOS bit, IsMiniBar bit, IsReturnedCategory bit, PlateControl bit, DateCreated datetime
);
CREATE TABLE SdlSalesProductTypes (
    SalesProductTypeID int PRIMARY KEY, Name nvarchar(100), Description nvarchar(255), BlockPOS bit, VenueID int,
    IsActive bit NOT NULL DEFAULT 1, IsReturnedCategory bit
);
CREATE TABLE SdlSalesSubCategories (
    SalesSubCategoryID int PRIMARY KEY, Name nvarchar(100), Description nvarchar(255), SalesProductTypeID int,
    OnlineOrderingDisplayIndex int, IsActive bit NOT NULL DEFAULT 1
);
CREATE TABLE SdlProducts (
    ProductID int PRIMARY KEY, ProductTypeID int, SubCategoryID int, SubCategoryID2 int, SubCategoryID3 int,
    SubCategoryID4 int, SubCategoryID5 int, MasterProductID int, CategoryID2 int, CategoryID3 int, CategoryID4 int,
    CategoryID5 int, PortionedProductID int, SmallUnitProductID int, MeasurementTypeID int, Scale_ProductID int,
    Name nvarchar(255), Description nvarchar(255), SellingOptions nvarchar(max), BarCode nvarchar(100),
    StockItem bit, NeverSold bit, IsSmallProduct bit, IsRecipe bit, OnlySoldSmallerUnits bit, SoldViaScale bit,
    IsBulkProduct bit, CanBeSoldAsDouble bit, QuickCharge bit, IsActive bit,
    SalesQuantity decimal(18,4), RRP money
);
CREATE TABLE SxSalesCategoryProducts (
    LinkID int PRIMARY KEY, ProductID int, Name nvarchar(255), Description nvarchar(255), SalesProductTypeID int,
    SalesSubCategoryID int
);
CREATE TABLE SdlRateNames (
    RateNameID int PRIMARY KEY, VenueID int, Name nvarchar(100), Description nvarchar(255),
    PackageDetails nvarchar(max), WebGUIDno nvarchar(50), LinkedRateID int, LinkedWithRuleID int,
    ProductIDs nvarchar(max), ProductTypeIDs nvarchar(max), IsChargeMonthlyRate bit,
    IsActive bit, IsPackage bit, IsInternet bit, HasChanged bit, IsMonthRate bit, ConfOnlyRate bit
);
CREATE TABLE SdMonthRates (
    MonthRateID int PRIMARY KEY, ProductID int, ProductTypeID int, VenueID int, RateNameID int,
    MonthVal tinyint, YearVal smallint, RateType tinyint, IsActive bit, IsPackage bit,
    InvoiceDescription nvarchar(255), Adult1 nvarchar(50), Adult2 nvarchar(50), Adult3 nvarchar(50),
    Adult4 nvarchar(50), Adult5 nvarchar(50), Adult6 nvarchar(50), Adult7 nvarchar(50), Adult8 nvarchar(50),
    Adult9p nvarchar(50), Child1 nvarchar(50), Child2 nvarchar(50), Child3 nvarchar(50), Unit nvarchar(50),
    Adultpp nvarchar(50), Child1pp nvarchar(50), Child2pp nvarchar(50), Child3pp nvarchar(50), Quantity nvarchar(50),
    ChargeExtrasOn int
);
