using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// The library's cache of master data. Each list is loaded from the database on first read;
    /// ResetAll clears them all, and some may be set (null clears one so its next read reloads it).
    /// </summary>
    public static partial class SdlCache
    {
        private static SdlVenueInfoModel mActiveVenue;

        /// <summary>The active venue (SdVenues, the VenueID of the settings); only that ID while the venue has no row.</summary>
        public static SdlVenueInfoModel ActiveVenue
        {
            get
            {
                return cached(ref mActiveVenue, () => LoadList("SELECT VenueID, Name, PromptReason, AllocateSupervisorPaymentsToWaiter, CurrencySymbol, RateNameID, " +
                    "Child1Text, Child2Text, Child3Text, AutoInvPostedDebtorsFromPOS, Scale_EAN_Code, ExpiryValue, NightsBridgeBBID, " +
                    "EnforceInHouseTablePosting, ActiveOutsInPOS, InterfaceUserID, RemotePOSHostedURL, RemotePOSHostedVenueID, " +
                    "POSRemoteResPostCasualSales, IsHybridDB FROM SdVenues WHERE VenueID=@VenueID", (db, r) => new SdlVenueInfoModel
                    {
                        VenueID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        PromptReason = db.SQLGetBoolean(r, 2),
                        AllocateSupervisorPaymentsToWaiter = db.SQLGetBoolean(r, 3),
                        CurrencySymbol = db.SQLGetString(r, 4),
                        DefaultRateNameID = db.SQLGetId(r, 5),
                        Child1Text = db.SQLGetString(r, 6),
                        Child2Text = db.SQLGetString(r, 7),
                        Child3Text = db.SQLGetString(r, 8),
                        AutoInvPostedDebtorsFromPOS = db.SQLGetBoolean(r, 9),
                        ScaleEANCode = db.SQLGetId(r, 10),
                        ExpiryValue = db.SQLGetString(r, 11),
                        NightsBridgeBBID = db.SQLGetString(r, 12),
                        EnforceInHouseTablePosting = db.SQLGetBoolean(r, 13),
                        ActiveOutsInPOS = db.SQLGetBoolean(r, 14),
                        InterfaceUserID = db.SQLGetId(r, 15),
                        POSRemoteRes = new POSRemoteRes
                        {
                            RemotePOSHostedURL = db.SQLGetString(r, 16),
                            RemotePOSHostedVenueID = db.SQLGetId(r, 17),
                            PostCasualSales = db.SQLGetBoolean(r, 18)
                        },
                        IsHybridDB = db.SQLGetBoolean(r, 19)
                    }, ("@VenueID", Settings.Current.VenueID)).FirstOrDefault()
                    // A new terminal knows only the venue's ID from its settings until its first sync down.
                    ?? new SdlVenueInfoModel { VenueID = Settings.Current.VenueID, POSRemoteRes = new POSRemoteRes() });
            }
            set
            {
                mActiveVenue = value;
            }
        }

        private static List<SdlUserModel> mUsers;
        private static List<SdhProductModel> mProducts;
        private static List<SdlExpenseTypeModel> mExpenseTypes;
        private static List<SdlPaymentTypeModel> mPaymentTypes;
        private static List<SdhTerminalModel> mTerminals;
        private static List<SdhRateNameModel> mRateNames;
        private static List<PredefinedTableModel> mPredefinedTables;
        private static List<SdlPaymentDevicesModel> mPaymentDevices;
        private static SdlInterfacesModel mInterfaces;
        private static List<SellingOptionsModel> mSellingOptions;
        private static List<SalesSubCategoryModel> mSalesSubCategories;
        private static List<LevyInfo> mLevies;
        private static List<TaxInfo> mTaxes;
        private static List<SalesProductTypeModel> mSalesProductTypes;
        private static List<SdhProductTypeModel> mProductTypes;
        private static List<StorageAreaModel> mStorageAreas;
        private static List<SdlCountryModel> mCountries;
        private static List<AccountsStruct> mAccounts;
        private static SdlLookup mLuLookupTitles;

        /// <summary>SdUsers, with each password decrypted by the user's login name (the pass phrase SyncDown writes it with).</summary>
        public static List<SdlUserModel> Users
        {
            get
            {
                return cached(ref mUsers, () => LoadList("SELECT UserID, Firstname, Lastname, IsActive, IsSuperUser, FloatControl, FloatAmount, Username, " +
                    "CONVERT(nvarchar, DecryptByPassPhrase(Username, Password)), AuthApps FROM SdUsers", (db, r) => new SdlUserModel
                    {
                        UserID = db.SQLGetId(r, 0),
                        Firstname = db.SQLGetString(r, 1),
                        Lastname = db.SQLGetString(r, 2),
                        IsActive = db.SQLGetBoolean(r, 3),
                        IsSuperUser = db.SQLGetBoolean(r, 4),
                        FloatControl = db.SQLGetBoolean(r, 5),
                        FloatAmount = db.SQLGetDecimal(r, 6),
                        LoginName = db.SQLGetString(r, 7),
                        LoginPassword = db.SQLGetString(r, 8),
                        AuthApps = (ShAppTypes)db.SQLGetId(r, 9)
                    }));
            }
            set
            {
                mUsers = value;
            }
        }

        /// <summary>The active products of SdlProducts.</summary>
        public static List<SdhProductModel> Products
        {
            get
            {
                return cached(ref mProducts, () => SdhProduct.LoadAll(false));
            }
            set
            {
                mProducts = value;
            }
        }

        /// <summary>The active expense types of SdlExpenseTypes.</summary>
        public static List<SdlExpenseTypeModel> ExpenseTypes
        {
            get
            {
                return cached(ref mExpenseTypes, () => SdlExpenseType.LoadAll(false));
            }
            set
            {
                mExpenseTypes = value;
            }
        }

        /// <summary>SdlPaymentTypes.</summary>
        public static List<SdlPaymentTypeModel> PaymentTypes
        {
            get
            {
                return cached(ref mPaymentTypes, () => LoadList("SELECT PaymentTypeID, Name, Description, DispSelection, PosSelectable, ShowRefund, IsActive FROM SdlPaymentTypes",
                    (db, r) => new SdlPaymentTypeModel
                    {
                        PaymentTypeID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Description = db.SQLGetString(r, 2),
                        DispSelection = db.SQLGetBoolean(r, 3),
                        PosSelectable = db.SQLGetBoolean(r, 4),
                        ShowAsRefund = db.SQLGetBoolean(r, 5),
                        IsActive = db.SQLGetBoolean(r, 6)
                    }));
            }
        }

        /// <summary>SdPosTerminals with their category printers.</summary>
        public static List<SdhTerminalModel> Terminals
        {
            get
            {
                return cached(ref mTerminals, SdhTerminal.LoadAll);
            }
            set
            {
                mTerminals = value;
            }
        }

        /// <summary>SdlRateNames.</summary>
        public static List<SdhRateNameModel> RateNames
        {
            get
            {
                return cached(ref mRateNames, () => LoadList("SELECT RateNameID, VenueID, IsActive, IsPackage, IsInternet, HasChanged, IsMonthRate, Name, Description, " +
                    "WebGUIDno, ConfOnlyRate, PackageDetails, LinkedRateID, LinkedWithRuleID, IsChargeMonthlyRate, ProductIDs, ProductTypeIDs FROM SdlRateNames",
                    (db, r) => new SdhRateNameModel
                    {
                        RateNameID = db.SQLGetId(r, 0),
                        VenueID = db.SQLGetId(r, 1),
                        IsActive = db.SQLGetBoolean(r, 2),
                        IsPackage = db.SQLGetBoolean(r, 3),
                        IsInternet = db.SQLGetBoolean(r, 4),
                        HasChanged = db.SQLGetBoolean(r, 5),
                        IsMonthRate = db.SQLGetBoolean(r, 6),
                        Name = db.SQLGetString(r, 7),
                        Description = db.SQLGetString(r, 8),
                        WebGUID = Guid.TryParse(db.SQLGetString(r, 9), out Guid lGuid) ? lGuid : Guid.Empty,
                        ConfOnlyRate = db.SQLGetBoolean(r, 10),
                        PackageDetails = db.SQLGetString(r, 11),
                        LinkedRateID = db.SQLGetId(r, 12),
                        LinkedWithRuleID = db.SQLGetId(r, 13),
                        IsChargeMonthlyRate = db.SQLGetBoolean(r, 14),
                        ProductIDs = ToIDList(db.SQLGetString(r, 15)),
                        ProductTypeIDs = ToIDList(db.SQLGetString(r, 16))
                    }));
            }
        }

        /// <summary>[Pre-Defined Tables].</summary>
        public static List<PredefinedTableModel> PredefinedTables
        {
            get
            {
                return cached(ref mPredefinedTables, PredefinedTable.LoadAll);
            }
            set
            {
                mPredefinedTables = value;
            }
        }

        /// <summary>PaymentDevices.</summary>
        public static List<SdlPaymentDevicesModel> PaymentDevices
        {
            get
            {
                return cached(ref mPaymentDevices, () => LoadList("SELECT PaymentDeviceID, ModelID, Name, PortNumber, IsActive FROM PaymentDevices", (db, r) => new SdlPaymentDevicesModel
                {
                    PaymentDeviceID = db.SQLGetId(r, 0),
                    ModelID = db.SQLGetId(r, 1),
                    Name = db.SQLGetString(r, 2),
                    PortNumber = db.SQLGetId(r, 3),
                    IsActive = db.SQLGetBoolean(r, 4)
                }));
            }
        }

        /// <summary>The venue's SdlInterfaces row; null when it has none.</summary>
        public static SdlInterfacesModel Interfaces
        {
            get
            {
                return cached(ref mInterfaces, () => LoadList("SELECT VenueID, EstID, CRSSync, CRSAddress, CRSTimerSpeed, ESDActive, ESDDeviceID, ESDHostName, ESDPort, " +
                    "ESDPosSerialNumber, ESDPosVendor, ESDStartDate, ESDTerminalID, ESDPortName, ThirdPartyServer, ESDCurrency FROM SdlInterfaces WHERE VenueID=@VenueID",
                    (db, r) => new SdlInterfacesModel
                    {
                        VenueID = db.SQLGetId(r, 0),
                        EstID = db.SQLGetId(r, 1),
                        CRSSync = db.SQLGetBoolean(r, 2),
                        CRSAddress = db.SQLGetString(r, 3),
                        CRSTimerSpeed = db.SQLGetId(r, 4),
                        ESDActive = db.SQLGetBoolean(r, 5),
                        ESDDeviceID = db.SQLGetId(r, 6),
                        ESDHostName = db.SQLGetString(r, 7),
                        ESDPort = db.SQLGetId(r, 8),
                        ESDPosSerialNumber = db.SQLGetString(r, 9),
                        ESDPosVendor = db.SQLGetString(r, 10),
                        ESDStartDate = db.SQLGetDateTime(r, 11),
                        ESDTerminalID = db.SQLGetString(r, 12),
                        ESDPortName = db.SQLGetString(r, 13),
                        ThirdPartyServer = db.SQLGetString(r, 14),
                        ESDCurrency = db.SQLGetString(r, 15)
                    }, ("@VenueID", Settings.Current.VenueID)).FirstOrDefault());
            }
        }

        /// <summary>SdlPOSComments (selling options).</summary>
        public static List<SellingOptionsModel> SellingOptions
        {
            get
            {
                return cached(ref mSellingOptions, () => LoadList("SELECT POSCommentID, POSComment, Price, Quantity, GroupID, ProductID, OnlineModifierDescription, IsActive FROM SdlPOSComments",
                    (db, r) => new SellingOptionsModel
                    {
                        CommentID = db.SQLGetId(r, 0),
                        Comment = db.SQLGetString(r, 1),
                        Price = db.SQLGetDecimal(r, 2),
                        Quantity = db.SQLGetDecimal(r, 3),
                        GroupID = db.SQLGetId(r, 4),
                        ProductID = db.SQLGetId(r, 5),
                        OnlineModifierDescription = db.SQLGetString(r, 6),
                        IsActive = db.SQLGetBoolean(r, 7)
                    }));
            }
        }

        /// <summary>SdlSalesSubCategories.</summary>
        public static List<SalesSubCategoryModel> SalesSubCategories
        {
            get
            {
                return cached(ref mSalesSubCategories, () => LoadList("SELECT SalesSubCategoryID, Name, Description, SalesProductTypeID, OnlineOrderingDisplayIndex, IsActive FROM SdlSalesSubCategories",
                    (db, r) => new SalesSubCategoryModel
                    {
                        SalesSubCategoryID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Description = db.SQLGetString(r, 2),
                        SalesProductTypeID = db.SQLGetId(r, 3),
                        OnlineOrderingDisplayIndex = db.SQLGetId(r, 4),
                        IsActive = db.SQLGetBoolean(r, 5)
                    }));
            }
        }

        /// <summary>The sub-categories (only their count is read): those of SdlSalesSubCategories.</summary>
        public static List<SalesSubCategoryModel> SubCategories
        {
            get { return SalesSubCategories; }
        }

        /// <summary>SdlLevies; mTransExist tells whether a transaction carries the levy.</summary>
        public static List<LevyInfo> Levies
        {
            get
            {
                return cached(ref mLevies, () => LoadList("SELECT L.LevyID, L.VenueID, L.Name, L.Description, L.Amount, L.AmountType, L.AccomOnly, L.IsActive, L.ESDTaxCategoryCode, " +
                    "(SELECT COUNT(*) FROM SdTransactions T WHERE T.LevyID=L.LevyID) FROM SdlLevies L", (db, r) => new LevyInfo
                    {
                        mLevyID = db.SQLGetId(r, 0),
                        mVenueID = db.SQLGetId(r, 1),
                        mName = db.SQLGetString(r, 2),
                        mDescription = db.SQLGetString(r, 3),
                        mAmount = (double)db.SQLGetDecimal(r, 4),
                        mAmountType = (LevyAmountTypes)db.SQLGetId(r, 5),
                        mAccomOnly = db.SQLGetBoolean(r, 6),
                        mIsActive = db.SQLGetBoolean(r, 7),
                        mESDTaxCategoryCode = db.SQLGetString(r, 8),
                        mTransExist = db.SQLGetId(r, 9) > 0
                    }));
            }
        }

        /// <summary>SdlTaxes.</summary>
        public static List<TaxInfo> Taxes
        {
            get
            {
                return cached(ref mTaxes, () => LoadList("SELECT TaxID, Name, Percentage, RuleDays, RulePercentage, RuleActive, RuleInclPackages, IsActive FROM SdlTaxes",
                    (db, r) => new TaxInfo
                    {
                        mTaxID = db.SQLGetId(r, 0),
                        mName = db.SQLGetString(r, 1),
                        mPercentage = (double)db.SQLGetDecimal(r, 2),
                        mRuleDays = db.SQLGetId(r, 3),
                        mRulePercentage = (double)db.SQLGetDecimal(r, 4),
                        mRuleActive = db.SQLGetBoolean(r, 5),
                        mRuleInclPackages = db.SQLGetBoolean(r, 6),
                        mIsActive = db.SQLGetBoolean(r, 7)
                    }));
            }
        }

        /// <summary>SdlSalesProductTypes.</summary>
        public static List<SalesProductTypeModel> SalesProductTypes
        {
            get
            {
                return cached(ref mSalesProductTypes, () => LoadList("SELECT SalesProductTypeID, Name, Description, IsActive, BlockPOS, VenueID, IsReturnedCategory FROM SdlSalesProductTypes",
                    (db, r) => new SalesProductTypeModel
                    {
                        SalesProductTypeID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Description = db.SQLGetString(r, 2),
                        IsActive = db.SQLGetBoolean(r, 3),
                        BlockPOS = db.SQLGetBoolean(r, 4),
                        VenueID = db.SQLGetId(r, 5),
                        IsReturnedCategory = db.SQLGetBoolean(r, 6)
                    }));
            }
        }

        /// <summary>SdlProductTypes.</summary>
        public static List<SdhProductTypeModel> ProductTypes
        {
            get
            {
                return cached(ref mProductTypes, () => LoadList("SELECT ProductTypeID, ProductTypeType, VenueID, IsActive, Printer, Name, Description, BlockPOS, DateCreated, " +
                    "SalesDepartments, StorageAreas, IsMiniBar, IsReturnedCategory FROM SdlProductTypes", (db, r) => new SdhProductTypeModel
                    {
                        ProductTypeID = db.SQLGetId(r, 0),
                        ProductTypeType = (ProductTypeTypes)db.SQLGetId(r, 1),
                        VenueID = db.SQLGetId(r, 2),
                        IsActive = db.SQLGetBoolean(r, 3),
                        Printer = db.SQLGetString(r, 4),
                        Name = db.SQLGetString(r, 5),
                        Description = db.SQLGetString(r, 6),
                        BlockPOS = db.SQLGetBoolean(r, 7),
                        DateCreated = db.SQLGetDateTime(r, 8),
                        SalesDepartments = ToIDList(db.SQLGetString(r, 9)),
                        StorageAreas = ToIDList(db.SQLGetString(r, 10)),
                        IsMiniBar = db.SQLGetBoolean(r, 11),
                        IsReturnedCategory = db.SQLGetBoolean(r, 12)
                    }));
            }
        }

        /// <summary>SdlStorageAreas.</summary>
        public static List<StorageAreaModel> StorageAreas
        {
            get
            {
                return cached(ref mStorageAreas, () => LoadList("SELECT AreaID, Name, IsActive FROM SdlStorageAreas", (db, r) => new StorageAreaModel
                {
                    AreaID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2)
                }));
            }
        }

        /// <summary>SlCountries, each with its SdlProvinces (as divisions, with their cities) and its SdlCities.</summary>
        public static List<SdlCountryModel> Countries
        {
            get
            {
                if (mCountries == null)
                {
                    var lCities = LoadList("SELECT CityID, ProvinceID, CountryID, Name FROM SdlCities ORDER BY Name", (db, r) => new SdlCityModel
                    {
                        ID = db.SQLGetId(r, 0),
                        ProvinceID = db.SQLGetId(r, 1),
                        CountryID = db.SQLGetId(r, 2),
                        Name = db.SQLGetString(r, 3)
                    });
                    var lDivisions = LoadList("SELECT ProvinceID, CountryID, Name FROM SdlProvinces ORDER BY Name", (db, r) => new SdlDivisionModel
                    {
                        ID = db.SQLGetId(r, 0),
                        CountryID = db.SQLGetId(r, 1),
                        Name = db.SQLGetString(r, 2)
                    });
                    lDivisions.ForEach(d => d.Cities = lCities.Where(c => c.ProvinceID == d.ID).ToList());
                    mCountries = LoadList("SELECT CountryID, Name, CountryCode, ProvinceDisplayName, HasDivisions FROM SlCountries ORDER BY Name", (db, r) => new SdlCountryModel
                    {
                        ID = db.SQLGetId(r, 0),
                        Name = db.SQLGetString(r, 1),
                        Code = db.SQLGetId(r, 2),
                        ProvStateStr = db.SQLGetString(r, 3),
                        HasDivisions = db.SQLGetBoolean(r, 4)
                    });
                    mCountries.ForEach(c =>
                    {
                        c.Divisions = lDivisions.Where(d => d.CountryID == c.ID).ToList();
                        c.Cities = lCities.Where(t => t.CountryID == c.ID).ToList();
                    });
                }
                return mCountries;
            }
        }

        /// <summary>SdAccounts (of the shared database).</summary>
        public static List<AccountsStruct> Accounts
        {
            get
            {
                return cached(ref mAccounts, () => LoadList("SELECT AccountID, Name, AccountTypeID, IsActive FROM " + GetSharedTableName("SdAccounts"), (db, r) => new AccountsStruct
                {
                    mAccountID = db.SQLGetId(r, 0),
                    mName = db.SQLGetString(r, 1),
                    mAccountTypeID = db.SQLGetId(r, 2),
                    mIsActive = db.SQLGetBoolean(r, 3)
                }));
            }
        }

        /// <summary>SdlTitles (of the shared database).</summary>
        public static SdlLookup LuLookupTitles
        {
            get
            {
                return cached(ref mLuLookupTitles, () => new SdlLookup
                {
                    List = LoadList("SELECT TitleID, Name, IsActive FROM " + GetSharedTableName("SdlTitles") + " ORDER BY Name", (db, r) => new SdlLookupElement
                    {
                        ID = db.SQLGetId(r, 0),
                        name = db.SQLGetString(r, 1),
                        IsActive = db.SQLGetBoolean(r, 2)
                    })
                });
            }
        }

        private static int? mDefaultScaleProductID;

        /// <summary>The product a scale's barcode charges by default (SdVenues.DefaultScaleProductID of the active venue); 0 when none.</summary>
        public static int DefaultScaleProductID
        {
            get
            {
                return cached(ref mDefaultScaleProductID, () => (int?)Math.Max(0, LoadList("SELECT DefaultScaleProductID FROM SdVenues WHERE VenueID=@VenueID",
                    (db, r) => db.SQLGetId(r, 0), ("@VenueID", Settings.Current.VenueID)).FirstOrDefault())).Value;
            }
        }

        /// <summary>
        /// How a table of the shared database (SdContacts, SdAccounts, SdlTitles) is named in SQL: the
        /// plain name when Settings.SharedDatabase is empty, else the name qualified by that database.
        /// </summary>
        public static string GetSharedTableName(string pTableName)
        {
            string lShared = Settings.Current.SharedDatabase;
            return string.IsNullOrEmpty(lShared) ? pTableName : "[" + lShared + "].dbo." + pTableName;
        }

        /// <summary>Runs SQL and returns what it selects.</summary>
        public static DataSet GetDataSet(string pSql)
        {
            try
            {
                var lDataSet = new DataSet();
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pSql);
                    using (DbDataAdapter lAdapter = lDB.CreateAdapter())
                        lAdapter.Fill(lDataSet);
                }
                return lDataSet;
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not get the data set of: " + pSql, ex);
                throw;
            }
        }

        /// <summary>True when an amount is zero to the cent.</summary>
        public static bool IsZero(decimal pValue)
        {
            return Math.Round(pValue, 2) == 0;
        }

        /// <summary>True when the list is null or empty.</summary>
        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count == 0;
        }

        /// <summary>The LevyID of a levy name (case ignored); -1 when no levy has it.</summary>
        public static int GetLevyIDFromName(string pLevyName)
        {
            string lLevyName = pLevyName == null ? null : pLevyName.Trim();
            int lIndex = Levies.FindIndex(l => string.Equals(l.mName, lLevyName, StringComparison.OrdinalIgnoreCase));
            return lIndex >= 0 ? Levies[lIndex].mLevyID : -1;
        }

        /// <summary>Clears every cached list, so each is reloaded on its next read.</summary>
        public static void ResetAll()
        {
            mActiveVenue = null;
            mUsers = null;
            mProducts = null;
            mExpenseTypes = null;
            mPaymentTypes = null;
            mTerminals = null;
            mRateNames = null;
            mPredefinedTables = null;
            mPaymentDevices = null;
            mInterfaces = null;
            mSellingOptions = null;
            mSalesSubCategories = null;
            mLevies = null;
            mTaxes = null;
            mSalesProductTypes = null;
            mProductTypes = null;
            mStorageAreas = null;
            mCountries = null;
            mAccounts = null;
            mLuLookupTitles = null;
            mDefaultScaleProductID = null;
        }

        /// <summary>The IDs of a comma-separated list such as "3, 7,"; empty for an empty text.</summary>
        internal static List<int> ToIDList(string pList)
        {
            return (pList ?? "").Split(',').Select(s => int.TryParse(s.Trim(), out int lID) ? lID : 0).Where(i => i != 0).ToList();
        }

        /// <summary>pValue, first loaded through pLoad when it is null.</summary>
        private static T cached<T>(ref T pValue, Func<T> pLoad)
        {
            if (pValue == null)
            {
                pValue = pLoad();
            }
            return pValue;
        }

        /// <summary>
        /// Reads every row pSql selects through pRead. pParams are bound by name (an int as Int32,
        /// anything else as String). A failure is logged and thrown.
        /// </summary>
        internal static List<T> LoadList<T>(string pSql, Func<IDatabase, DbDataReader, T> pRead, params (string Name, object Value)[] pParams)
        {
            return LoadList(pSql, null, null, pRead, pParams);
        }

        /// <summary>LoadList on pDB in pDBTran; on a connection of its own when pDB is null.</summary>
        internal static List<T> LoadList<T>(string pSql, IDatabase pDB, DbTransaction pDBTran, Func<IDatabase, DbDataReader, T> pRead, params (string Name, object Value)[] pParams)
        {
            var lList = new List<T>();
            IDatabase lDB = pDB ?? DatabaseHandler.GetDatabaseHandler();
            try
            {
                lDB.CreateCommand(pSql, pDBTran);
                foreach (var lParam in pParams)
                    lDB.AddParameter(lParam.Name, lParam.Value is int ? DbType.Int32 : DbType.String, lParam.Value, ParameterDirection.Input);
                using (DbDataReader lReader = lDB.ExecuteReader())
                    while (lReader.Read())
                        lList.Add(pRead(lDB, lReader));
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not read: " + pSql, ex);
                throw;
            }
            finally
            {
                if (pDB == null)
                    lDB.Dispose();
            }
            return lList;
        }
    }
}
