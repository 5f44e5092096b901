-- The master data of one venue, which the hosted-server stand-in writes into a database it creates
-- (after the schema), for terminals to sync down: venue 1 with its standard rate, user Ann (POS
-- password 1234, stored encrypted with her login name as the hosted side keeps it), terminal T1
-- printing on the CUPS queue POSKitchen, the category Food (product type and sales category 10) with VAT, two products with prices, and
-- the payment types.
INSERT INTO SdVenues (VenueID, Name, RateNameID, CurrencySymbol, PromptReason, AllocateSupervisorPaymentsToWaiter,
    AutoInvPostedDebtorsFromPOS, POSRemoteResPostCasualSales, EnforceInHouseTablePosting, ActiveOutsInPOS, IsHybridDB)
    VALUES (1, 'Harbour Grill', 1, 'R', 0, 0, 0, 0, 0, 0, 0);
INSERT INTO SdlRateNames (RateNameID, VenueID, Name, IsActive, IsPackage, IsInternet, HasChanged, IsMonthRate, ConfOnlyRate, IsChargeMonthlyRate)
    VALUES (1, 1, 'Standard', 1, 0, 0, 0, 1, 0, 0);
INSERT INTO SdlInterfaces (VenueID, ESDActive, CRSSync) VALUES (1, 0, 0);
INSERT INTO SdUsers (UserID, Firstname, Lastname, Username, Password, AuthApps, IsSuperUser, FloatControl, FloatAmount, IsActive)
    VALUES (1, 'Ann', 'Lee', 'ann', EncryptByPassPhrase('ann', CONVERT(nvarchar, '1234')), 2048, 0, 0, 0, 1);
INSERT INTO SdlStorageAreas (AreaID, Name, IsActive) VALUES (1, 'Kitchen', 1);
INSERT INTO SdPosTerminals (PosTerminalID, VenueID, TerminalName, TerminalNo, Printer, PrintRaw, IsActive)
    VALUES (1, 1, 'Bar Till', 'T1', 'POSKitchen', 0, 1);
INSERT INTO SxCategoryStorageArea (LinkID, TerminalID, CategoryID, StorageAreaID, Printer, CombinedPrint, UseRecipeStorageArea)
    VALUES (1, 1, 10, 1, 'POSKitchen', 0, 0);
INSERT INTO SdlProductTypes (ProductTypeID, ProductTypeType, VenueID, Name, Description, IsActive, BlockPOS, IsMiniBar, IsReturnedCategory, PlateControl)
    VALUES (10, 2, 1, 'Food', 'Food', 1, 0, 0, 0, 0);
INSERT INTO SdlSalesProductTypes (SalesProductTypeID, Name, Description, BlockPOS, VenueID, IsActive, IsReturnedCategory)
    VALUES (10, 'Food', 'Food', 0, 1, 1, 0);
INSERT INTO SdlTaxes (TaxID, Name, Percentage, RuleActive, IsActive) VALUES (1, 'VAT', 15, 0, 1);
INSERT INTO SxProductTypeTax (LinkID, ProductTypeID, TaxID, IsMainCategory) VALUES (1, 10, 1, 1);
INSERT INTO SdlProducts (ProductID, ProductTypeID, Name, Description, StockItem, NeverSold, IsSmallProduct, IsRecipe,
    OnlySoldSmallerUnits, SoldViaScale, IsBulkProduct, CanBeSoldAsDouble, QuickCharge, IsActive)
    VALUES (1001, 10, 'Burger', 'Burger', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1),
           (1002, 10, 'Chips', 'Chips', 0, 0, 0, 0, 0, 0, 0, 0, 0, 1);
INSERT INTO SxSalesCategoryProducts (LinkID, ProductID, Name, Description, SalesProductTypeID)
    VALUES (1, 1001, 'Burger', 'Burger', 10), (2, 1002, 'Chips', 'Chips', 10);
-- The unit prices (Burger 85.00, Chips 35.00) on the standard rate for every month of 2025-2035:
-- month rates hold one month each.
INSERT INTO SdMonthRates (MonthRateID, ProductID, VenueID, RateNameID, MonthVal, YearVal, RateType, IsActive, IsPackage, Unit)
    SELECT (Y.YearVal - 2000) * 100000 + M.MonthVal * 1000 + P.ProductID - 1000, P.ProductID, 1, 1, M.MonthVal, Y.YearVal, 1, 1, 0, P.Unit
    FROM (SELECT 1001 AS ProductID, '85.00' AS Unit UNION ALL SELECT 1002, '35.00') AS P
    CROSS JOIN (SELECT 1 AS MonthVal UNION ALL SELECT 2 UNION ALL SELECT 3 UNION ALL SELECT 4 UNION ALL SELECT 5 UNION ALL SELECT 6
        UNION ALL SELECT 7 UNION ALL SELECT 8 UNION ALL SELECT 9 UNION ALL SELECT 10 UNION ALL SELECT 11 UNION ALL SELECT 12) AS M
    CROSS JOIN (SELECT 2025 AS YearVal UNION ALL SELECT 2026 UNION ALL SELECT 2027 UNION ALL SELECT 2028 UNION ALL SELECT 2029
        UNION ALL SELECT 2030 UNION ALL SELECT 2031 UNION ALL SELECT 2032 UNION ALL SELECT 2033 UNION ALL SELECT 2034 UNION ALL SELECT 2035) AS Y;
INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description, DispSelection, PosSelectable, ShowRefund, IsActive)
    VALUES (1, 'Cash', 'Cash', 1, 1, 1, 1), (2, 'Card', 'Card', 1, 1, 1, 1), (21, 'EFT', 'EFT Device Refund', 0, 0, 0, 1);
