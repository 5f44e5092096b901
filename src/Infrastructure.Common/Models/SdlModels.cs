using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Models
{
    /// <summary>
    /// One row of SdUsers.
    /// </summary>
    public class SdlUserModel
    {
        public int UserID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool IsActive { get; set; }
        public bool IsSuperUser { get; set; }
        public bool FloatControl { get; set; }
        public decimal FloatAmount { get; set; }
        public string LoginName { get; set; }
        public string LoginPassword { get; set; }
        public ShAppTypes AuthApps { get; set; }
    }

    /// <summary>
    /// One row of SdContacts (a guest or takeout contact).
    /// </summary>
    public class SdlContactModel
    {
        public int ContactID { get; set; }
        public int TitleID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string TelNumberCell { get; set; }
        public string EmailAddress { get; set; }
        public bool PersonalAuth { get; set; }
        public bool GuestConsent { get; set; }
        public bool Saved { get; set; }
    }

    /// <summary>
    /// The active venue (SdVenues) and its POS settings.
    /// </summary>
    public class SdlVenueInfoModel
    {
        public int VenueID { get; set; }
        public string Name { get; set; }
        public bool PromptReason { get; set; }
        public bool AllocateSupervisorPaymentsToWaiter { get; set; }
        public string CurrencySymbol { get; set; }
        public int DefaultRateNameID { get; set; }
        public string Child1Text { get; set; }
        public string Child2Text { get; set; }
        public string Child3Text { get; set; }
        public bool AutoInvPostedDebtorsFromPOS { get; set; }
        public int ScaleEANCode { get; set; }
        public string ExpiryValue { get; set; }
        public string NightsBridgeBBID { get; set; }
        public bool EnforceInHouseTablePosting { get; set; }
        public bool ActiveOutsInPOS { get; set; }
        public int InterfaceUserID { get; set; }
        /// <summary>The remote POS host this venue posts tables to.</summary>
        public POSRemoteRes POSRemoteRes { get; set; }
        /// <summary>True once the database is marked as a hybrid POS database.</summary>
        public bool IsHybridDB { get; set; }
    }

    /// <summary>
    /// One row of SdAccounts (a debtor or staff account).
    /// </summary>
    public class SdlAccountModel
    {
        public int AccountID { get; set; }
        public int AccountTypeID { get; set; }
        /// <summary>The POS settings of a staff account.</summary>
        public sPosAccount StaffPosAccount { get; set; }
    }

    /// <summary>
    /// One row of SdlPaymentTypes.
    /// </summary>
    public class SdlPaymentTypeModel
    {
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool DispSelection { get; set; }
        public bool PosSelectable { get; set; }
        public bool ShowAsRefund { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlExpenseTypes.
    /// </summary>
    public class SdlExpenseTypeModel
    {
        public int ExpenseTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsTaxable { get; set; }
        public bool ShowAsRefund { get; set; }
        public bool IsCredit { get; set; }
        public bool IsActive { get; set; }
        public int TaxID { get; set; }
        public string ESDGoodsCode { get; set; }
        public bool ESDIsService { get; set; }
        public string ESDMeasureUnit { get; set; }
        public string ESDName { get; set; }
    }

    /// <summary>
    /// One row of SxPOSRateRules: a POS special (rate rule).
    /// </summary>
    public class SdlPOSRateRulesModel
    {
        public int POSRateRuleID { get; set; }
        public string Description { get; set; }
        public int ActiveRuleID { get; set; }
        public int RateID { get; set; }
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public int SubCategoryID { get; set; }
        public string ValueFrom { get; set; }
        public string ValueTo { get; set; }
        public string ReplaceValue1 { get; set; }
        public string ReplaceValue2 { get; set; }
        public decimal ReplaceValue3 { get; set; }
        public decimal ReplaceValue4 { get; set; }
        public string WeekDays { get; set; }
        public string ProductName { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public bool IsActive { get; set; }
        public string TerminalNo { get; set; }
    }

    /// <summary>
    /// One row of SxModifierRules.
    /// </summary>
    public class SdlModifierRulesModel
    {
        public int ModifierRuleID { get; set; }
        public int ActiveRuleID { get; set; }
        public int ProductID { get; set; }
        public string ReplaceValueX { get; set; }
        public string ReplaceValueY { get; set; }
        public string ValueFrom { get; set; }
        public string ValueTo { get; set; }
        public string WeekDays { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A country (SlCountries) with its provinces and cities.
    /// </summary>
    public class SdlCountryModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Code { get; set; }
        public string ProvStateStr { get; set; }
        public bool HasDivisions { get; set; }
        public List<SdlDivisionModel> Divisions { get; set; }
        public List<SdlCityModel> Cities { get; set; }
    }

    /// <summary>
    /// A province or state (SdlProvinces).
    /// </summary>
    public class SdlDivisionModel
    {
        public int ID { get; set; }
        public int CountryID { get; set; }
        public string Name { get; set; }
        public List<SdlCityModel> Cities { get; set; }
    }

    /// <summary>
    /// A city (SdlCities).
    /// </summary>
    public class SdlCityModel
    {
        public int ID { get; set; }
        public int ProvinceID { get; set; }
        public int CountryID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The venue's interface settings (SdlInterfaces): CRS sync and the ESD fiscal device.
    /// </summary>
    public class SdlInterfacesModel
    {
        public int VenueID { get; set; }
        public int EstID { get; set; }
        public bool CRSSync { get; set; }
        public string CRSAddress { get; set; }
        public int CRSTimerSpeed { get; set; }
        public bool ESDActive { get; set; }
        public int ESDDeviceID { get; set; }
        public string ESDHostName { get; set; }
        public int? ESDPort { get; set; }
        public string ESDPosSerialNumber { get; set; }
        public string ESDPosVendor { get; set; }
        public DateTime ESDStartDate { get; set; }
        public string ESDTerminalID { get; set; }
        public string ESDPortName { get; set; }
        public string ThirdPartyServer { get; set; }
        public string ESDCurrency { get; set; }
    }

    /// <summary>
    /// One row of PaymentDevices (a card terminal).
    /// </summary>
    public class SdlPaymentDevicesModel
    {
        public int PaymentDeviceID { get; set; }
        public int ModelID { get; set; }
        public string Name { get; set; }
        public int PortNumber { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlCashDenominations.
    /// </summary>
    public class SdlCashDenominationsModel
    {
        public int CashDenominationID { get; set; }
        public decimal Value { get; set; }
        public int CashDenominationType { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One row of SdlPayoutReasons.
    /// </summary>
    public class SdlPayoutReasonModel
    {
        public int PayoutID { get; set; }
        public string Reason { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// One entry of a lookup list such as the titles.
    /// </summary>
    public class SdlLookupElement
    {
        public int ID { get; set; }
        public string name { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A lookup list (e.g. SdlTitles) as held by SdlCache.
    /// </summary>
    public class SdlLookup
    {
        public List<SdlLookupElement> List { get; set; }
    }
}
