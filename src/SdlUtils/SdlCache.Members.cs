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
    /// The library's cache of master data. Each list is loaded from the database on first read and
    /// may be set (null clears it so the next read reloads it).
    /// </summary>
    public static partial class SdlCache
    {
        private static SdlVenueInfoModel mActiveVenue;

        /// <summary>The active venue (SdVenues, the VenueID of the settings); null when it has no row.</summary>
        public static SdlVenueInfoModel ActiveVenue
        {
            get => mActiveVenue ??= LoadList("SELECT VenueID, Name, PromptReason, AllocateSupervisorPaymentsToWaiter, CurrencySymbol, RateNameID, " +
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
                }, ("@VenueID", Settings.Current.VenueID)).FirstOrDefault();
            set => mActiveVenue = value;
        }

        /// <summary>SdUsers.</summary>
        public static List<SdlUserModel> Users { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlProducts.</summary>
        public static List<SdhProductModel> Products { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlExpenseTypes.</summary>
        public static List<SdlExpenseTypeModel> ExpenseTypes { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlPaymentTypes.</summary>
        public static List<SdlPaymentTypeModel> PaymentTypes { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdPosTerminals with their category printers.</summary>
        public static List<SdhTerminalModel> Terminals { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlRateNames.</summary>
        public static List<SdhRateNameModel> RateNames { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>[Pre-Defined Tables].</summary>
        public static List<PredefinedTableModel> PredefinedTables { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>PaymentDevices.</summary>
        public static List<SdlPaymentDevicesModel> PaymentDevices { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>The venue's SdlInterfaces row.</summary>
        public static SdlInterfacesModel Interfaces { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlPOSComments (selling options).</summary>
        public static List<SellingOptionsModel> SellingOptions { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlSalesSubCategories.</summary>
        public static List<SalesSubCategoryModel> SalesSubCategories { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>The sub-categories (only their count is read).</summary>
        public static List<SalesSubCategoryModel> SubCategories { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlLevies.</summary>
        public static List<LevyInfo> Levies { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlTaxes.</summary>
        public static List<TaxInfo> Taxes { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlSalesProductTypes.</summary>
        public static List<SalesProductTypeModel> SalesProductTypes { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlProductTypes.</summary>
        public static List<SdhProductTypeModel> ProductTypes { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlStorageAreas.</summary>
        public static List<StorageAreaModel> StorageAreas { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SlCountries with SdlProvinces and SdlCities.</summary>
        public static List<SdlCountryModel> Countries { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdAccounts.</summary>
        public static List<AccountsStruct> Accounts { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>SdlTitles.</summary>
        public static SdlLookup LuLookupTitles { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>The product a scale's barcode charges.</summary>
        public static int DefaultScaleProductID { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

        /// <summary>How a table of the shared database (SdContacts, SdAccounts, SdlTitles) is named in SQL.</summary>
        /// <summary>The plain name when Settings.SharedDatabase is empty, else the name qualified by that database.</summary>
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
        public static bool IsZero(decimal pValue) => throw new NotImplementedException("TODO");

        /// <summary>True when the list is null or empty.</summary>
        public static bool ListIsNullOrEmpty<T>(List<T> pList) => throw new NotImplementedException("TODO");

        /// <summary>The LevyID of a levy name.</summary>
        public static int GetLevyIDFromName(string pLevyName) => throw new NotImplementedException("TODO");

        /// <summary>Clears every cached list, so each is reloaded on its next read.</summary>
        public static void ResetAll()
        {
            mActiveVenue = null;
        }

        /// <summary>
        /// Reads every row pSql selects through pRead. pParams are bound by name (an int as Int32,
        /// anything else as String). A failure is logged and thrown.
        /// </summary>
        internal static List<T> LoadList<T>(string pSql, Func<IDatabase, DbDataReader, T> pRead, params (string Name, object Value)[] pParams)
        {
            var lList = new List<T>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(pSql);
                    foreach (var lParam in pParams)
                        lDB.AddParameter(lParam.Name, lParam.Value is int ? DbType.Int32 : DbType.String, lParam.Value, ParameterDirection.Input);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                        while (lReader.Read())
                            lList.Add(pRead(lDB, lReader));
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(Settings.Current.VenueID, LordaliaLogType.Exception, "Could not read: " + pSql, ex);
                throw;
            }
            return lList;
        }
    }
}
