using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;
using System.Data;

namespace SdlUtils
{
    /// <summary>
    /// The library's cache of master data. Each list is loaded from the database on first read and
    /// may be set (null clears it so the next read reloads it).
    /// </summary>
    public static partial class SdlCache
    {
        /// <summary>The active venue (SdVenues, the VenueID of the settings).</summary>
        public static SdlVenueInfoModel ActiveVenue { get => throw new NotImplementedException("TODO"); set => throw new NotImplementedException("TODO"); }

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
        public static string GetSharedTableName(string pTableName) => throw new NotImplementedException("TODO");

        /// <summary>Runs SQL and returns what it selects.</summary>
        public static DataSet GetDataSet(string pSql) => throw new NotImplementedException("TODO");

        /// <summary>True when an amount is zero to the cent.</summary>
        public static bool IsZero(decimal pValue) => throw new NotImplementedException("TODO");

        /// <summary>True when the list is null or empty.</summary>
        public static bool ListIsNullOrEmpty<T>(List<T> pList) => throw new NotImplementedException("TODO");

        /// <summary>The LevyID of a levy name.</summary>
        public static int GetLevyIDFromName(string pLevyName) => throw new NotImplementedException("TODO");

        /// <summary>Clears every cached list, so each is reloaded on its next read.</summary>
        public static void ResetAll() => throw new NotImplementedException("TODO");
    }
}
