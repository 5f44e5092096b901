using Infrastructure.Common.Enums;
using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// One row of SdAccounts as the cache holds it.
    /// </summary>
    public struct AccountsStruct
    {
        public int mAccountID;
        public string mName;
        public int mAccountTypeID;
        public bool mIsActive;
    }

    /// <summary>
    /// Cash on hand counted at a cashup: the Quantity of one denomination.
    /// </summary>
    public class CashOnHandModel
    {
        public int CashDenominationID { get; set; }
        public decimal Value { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// A user's turnover for a cashup: the takings per payment type (a payout counts against
    /// its type), their Total, the sales closed to accounts and to reservations, and the float.
    /// </summary>
    public class CashUpTurnoverModel
    {
        public int UserID { get; set; }
        public List<UserCashupPayments> Payments { get; set; }
        public decimal Total { get; set; }
        public decimal ClosedToAccAmount { get; set; }
        public decimal ClosedToResAmount { get; set; }
        public decimal FloatAmount { get; set; }
    }

    /// <summary>
    /// A user who has something to cash up.
    /// </summary>
    public class UsersModel
    {
        public int UserID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One row of SdlLevies.
    /// </summary>
    public struct LevyInfo
    {
        public int mLevyID;
        public int mVenueID;
        public string mName;
        public string mDescription;
        public LevyAmountTypes mAmountType;
        public double mAmount;
        public bool mAccomOnly;
        public bool mIsActive;
        public bool mTransExist;
        public string mESDTaxCategoryCode;
    }

    /// <summary>
    /// One row of SdlTaxes, with its long-stay rule.
    /// </summary>
    public struct TaxInfo
    {
        public int mTaxID;
        public string mName;
        public double mPercentage;
        public int mRuleDays;
        public double mRulePercentage;
        public bool mRuleActive;
        public bool mRuleInclPackages;
        public bool mIsActive;
    }

    /// <summary>
    /// One row of SxLevyTax: a levy that a tax applies to.
    /// </summary>
    public class TaxLevyInfo
    {
        public int LinkID { get; set; }
        public int TaxID { get; set; }
        public int LevyID { get; set; }
    }

    /// <summary>
    /// One row of SxProductTypeTax: a tax of a category.
    /// </summary>
    public class ProductTypeTaxInfo
    {
        public int LinkID { get; set; }
        public int ProductTypeID { get; set; }
        public int TaxID { get; set; }
        public bool IsMainCategory { get; set; }
    }

    /// <summary>
    /// One row of SxRateNameLevy: a levy of a rate name.
    /// </summary>
    public class RateNameLevyInfo
    {
        public int LinkID { get; set; }
        public int RateNameID { get; set; }
        public int LevyID { get; set; }
        public int LevyRateType { get; set; }
    }

    /// <summary>
    /// One row of SxUserAppSecurity: a right a user holds.
    /// </summary>
    public class UserAppSecurityInfo
    {
        public int LinkID { get; set; }
        public int UserID { get; set; }
        public int AppSecurityID { get; set; }
    }

    /// <summary>
    /// A POS terminal as the remote POS host lists it; SalesDepartments and ProductTypes are
    /// comma-separated ID lists.
    /// </summary>
    public class POSTerminalsData
    {
        public int PosTerminalID { get; set; }
        public int VenueID { get; set; }
        public string TerminalName { get; set; }
        public string TerminalNo { get; set; }
        public int RevGroup { get; set; }
        public bool IsActive { get; set; }
        public string SalesDepartments { get; set; }
        public string ProductTypes { get; set; }
    }

    /// <summary>
    /// An ID and a name (e.g. a revenue centre).
    /// </summary>
    public class POSItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// An in-house reservation or conference a tab can be charged to.
    /// </summary>
    public struct ReserTagInfo
    {
        public int ResID { get; set; }
        public bool IsConference { get; set; }
        public string Room { get; set; }
        public DateTime Arrival { get; set; }
        public DateTime Departure { get; set; }
        public int ContactID { get; set; }
        public int AccountID { get; set; }
        public string Name { get; set; }
        public bool IsTentative { get; set; }
    }

    /// <summary>
    /// A room and the guest in it.
    /// </summary>
    public struct RoomTag
    {
        public int ReservationID { get; set; }
        public string GuestName { get; set; }
        public string GroupName { get; set; }
        public string RoomName { get; set; }
    }

    /// <summary>
    /// A product on a reservation that the POS has not processed yet; TransactionID is the charge a
    /// POS line is swopped for.
    /// </summary>
    public class ReservationProductDetails
    {
        public int TransactionID { get; set; }
        public int ReservationID { get; set; }
        public int ProductID { get; set; }
        public bool IsPOSPrinted { get; set; }
        public bool BlockPOS { get; set; }
    }

    /// <summary>
    /// A recipe and its ingredients.
    /// </summary>
    public class RecipeStruct
    {
        public List<RecipeProductDetails> Products { get; set; }
    }

    /// <summary>
    /// One ingredient of a recipe.
    /// </summary>
    public struct RecipeProductDetails
    {
        public int ProductId { get; set; }
        public decimal CostPrice { get; set; }
        public decimal Units { get; set; }
    }

    /// <summary>
    /// A product's price for a date under a rate name.
    /// </summary>
    public struct POSProductPrice
    {
        public int ProductID { get; set; }
        public decimal Price { get; set; }
        public RateTypeConsts RateType { get; set; }
    }

    /// <summary>
    /// The POS settings of a staff account.
    /// </summary>
    public struct sPosAccount
    {
        public bool IsActive { get; set; }
        public int RateNameID { get; set; }
        public bool UseCostPrice { get; set; }
        public decimal PercIncrement { get; set; }
    }
}
