/*
 * Carries the data a terminal receives when it syncs down, with one public field per kind of data,
 * such as users, payment types, taxes, levies, rates, modifiers, categories, products and their
 * display sequences. It holds no logic. Most fields are lists, while Products, Venue and
 * Interfaces each hold a single object.
 */
using System.Collections.Generic;
using StandalonePOS.Models;

namespace StandalonePOS.Controllers.Sync_Controllers.Sync_Models
{
    public class SyncDownModel
    {
        public List<POSCashDenominationModel> CashDenominations;
        public List<POSPaymentTypeModel> PaymentTypes;
        public List<POSPayoutReasonModel> PayoutReasons;
        public List<POSStorageAreaModel> StorageAreas;
        public List<POSTaxModel> Taxes;
        public List<POSUserModel> Users;
        public List<POSPreDefinedTableModel> PreDefinedTables;
        public List<POSTitleModel> Titles;
        public List<POSReasonModel> Reasons;
        public List<POSTipUserAccountsModel> TipUserAccounts;

        public List<POSRateRuleModel> RateRules;
        public List<ModifierRuleModel> ModifierRules;
        public List<POSModifierModel> Modifiers;
        public List<POSPaymentDeviceModel> PaymentDevices;
        public List<POSTerminalModel> Terminals;
        public List<POSCountryModel> Countries;
        /// <summary>
        /// The three display-sequence lists use types nested in POSDisplaySequenceModel, one each
        /// for categories, sub-categories and products.
        /// </summary>
        public List<POSDisplaySequenceModel.CategoryDisplaySequenceModel> CategoriesSequences;
        public List<POSDisplaySequenceModel.SubCategoryDisplaySequenceModel> SubCategoriesSequences;
        public List<POSCategoryModel> Categories;
        public List<POSSubCategoryModel> SubCategories;
        /// <summary>
        /// Products is one ProductToSyncModel rather than a list of product models.
        /// </summary>
        public ProductToSyncModel Products;
        public List<POSAccountModel> Accounts;
        public List<POSRateModel> Rates;
        public POSVenueModel Venue;
        public List<POSDeliveryModel> Deliveries;
        public List<POSExpenseTypeModel> ExpenseTypes;
        /// <summary>
        /// TaxLevies, Levies and RateNameLevies are three separate lists of three different model
        /// types.
        /// </summary>
        public List<LevyTaxModel> TaxLevies;
        public List<POSProductTypeTaxModel> ProductTypeTaxes;
        public List<POSRevenueCenterModel> POSRevenueCenters;
        public List<POSLevyModel> Levies;
        public List<RateNameLevyModel> RateNameLevies;
        public POSInterfaceModel Interfaces;
        public List<POSProductTypeModel> ProductTypes;
        public List<POSProductRateModel> ProductRates;
        public List<POSAppSecurityModel> UserSecurities;
        public List<POSDisplaySequenceModel.ProductsDisplaySequenceModel> ProductsSequences;

    }
}
