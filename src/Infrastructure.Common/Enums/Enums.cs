using System;

namespace Infrastructure.Common.Enums
{
    /// <summary>
    /// SdAccountTypes IDs, compared with the AccountTypeID column.
    /// </summary>
    public enum AccountTypes
    {
        Staff = 1,
        PSA = 2
    }

    /// <summary>
    /// What POS window an activity was logged from; stored as an int in SdActivities.Category.
    /// </summary>
    public enum ActivityCategory
    {
        POS,
        POSScreen,
        Payments,
        SPECIALEVENTS
    }

    /// <summary>
    /// The hosted API a Wrapper.CommunicationWrapper talks to.
    /// </summary>
    public enum APIs
    {
        Sdl
    }

    /// <summary>
    /// Kind of card terminal transaction, written as an int to DevicePaymentData.DeviceTransactionType.
    /// </summary>
    public enum CardType
    {
        Sale,
        Refund,
        Void
    }

    /// <summary>
    /// Terminal numbers used when no real terminal made the transaction; the member name is stored.
    /// </summary>
    public enum DefaultTerminalNo
    {
        REM
    }

    /// <summary>
    /// ESD (fiscal) devices, compared with the venue's ESDDeviceID; 0 means none.
    /// </summary>
    public enum ESDDevices
    {
        Quickpos = 1
    }

    /// <summary>
    /// Expense type IDs the code books itself: tips (26) and discounts (5).
    /// </summary>
    public enum ExpenseTypeConsts
    {
        Discount = 5,
        Gratuity = 26
    }

    /// <summary>
    /// How a levy's amount is given; stored as an int.
    /// </summary>
    public enum LevyAmountTypes
    {
    }

    /// <summary>
    /// The kind of a log entry written by Logging.CustomLogger. Members differing only in case are
    /// distinct.
    /// </summary>
    public enum LordaliaLogType
    {
        Both,
        POSApp,
        Error,
        Exception,
        POSSynchronisationException,
        ERROR,
        REST_API,
        GeneralError,
        UserAppSqliteException,
        LORDALIA,
        POS_Error,
        EXCEPTION,
        LordaliaGeneralError,
        POSCasualSalesException,
        LORDALIA_LOG_VENUE_ERROR_GENERAL,
        SdlLog_Exception,
        POS,
        LORDALIA_LOG_VENUE_ERROR_UPLOADS,
        LORDALIA_LOG_VENUE_INFO_SALES,
        Other
    }

    /// <summary>
    /// Kind of PayBay card terminal transaction.
    /// </summary>
    public enum PayBayTransactionType
    {
        Sale
    }

    /// <summary>
    /// Kind of POS tab to load.
    /// </summary>
    public enum PosTableType
    {
        Table
    }

    /// <summary>
    /// Reserved product IDs below the real products (which start at 1000).
    /// </summary>
    public enum ProductConsts
    {
        Levy = 1
    }

    /// <summary>
    /// The type of a product type (category); stored as an int.
    /// </summary>
    public enum ProductTypeTypes
    {
        /// <summary>Rooms: priced per product type in the month rates (value to be confirmed).</summary>
        Accommodation = 1
    }

    /// <summary>
    /// Which rate names to select.
    /// </summary>
    public enum RateConsts
    {
        Product
    }

    /// <summary>
    /// How a month rate is charged; the DB stores the int. Non-accommodation products default to
    /// None.
    /// </summary>
    public enum RateTypeConsts
    {
        None = 0,
        Unit = 1,
        PerPerson = 2
    }

    /// <summary>
    /// What a reason applies to. Void and PosVoid are one value: reasons are tagged with the one
    /// and selected with the other.
    /// </summary>
    public enum ReasonType
    {
        Void,
        PosVoid = Void,
        Discount
    }

    /// <summary>
    /// The remote reservation system a venue posts to.
    /// </summary>
    public enum RemoteResTypeEnum
    {
        Lordalia,
        NightsBridge
    }

    /// <summary>
    /// Whether a transaction line was returned; stored in a tinyint column.
    /// </summary>
    public enum ReturnedTypes : byte
    {
        None = 0,
        Returned = 1,
        Expense = 2
    }

    /// <summary>
    /// Applications a user may sign in to, as bit flags; the POS is the 2048 bit.
    /// </summary>
    [Flags]
    public enum ShAppTypes
    {
        SHPOS = 2048
    }

    /// <summary>
    /// Kind of print job in SlipQueue.SlipType. Jobs are written under one family of names and
    /// matched under another, so each pair shares one value.
    /// </summary>
    public enum SlipTypes
    {
        Order = 1,
        OrderSlip = Order,
        Cashup = 2,
        CashupSlip = Cashup,
        CashupSummary = 3,
        SummaryCashupSlip = CashupSummary,
        Payout = 4,
        PayoutSlip = Payout,
        Docket = 5,
        DocketSlip = Docket,
        CashDrawer = 6,
        Cashdrawer = CashDrawer,
        CashDrawerSlip = CashDrawer
    }

    /// <summary>
    /// Tax labels; the member name is stored as a transaction's TaxLabel.
    /// </summary>
    public enum TaxLabels
    {
        TAX
    }

    /// <summary>
    /// Kind of transaction. The TRANSTYPE_ names are the same values as Income and Expense.
    /// </summary>
    public enum TransactionTypes
    {
        Unknown = 0,
        Income = 1,
        Expense = 2,
        Payout = 3,
        Miscellaneous_Bill = 4,
        TRANSTYPE_Income = Income,
        TRANSTYPE_Expense = Expense
    }
}
