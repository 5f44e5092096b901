using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace SdlUtils
{
    /// <summary>
    /// Reads and writes transaction lines (table SdTransactions). Not static, because the sync
    /// mapping profile names it as a type; every member is static.
    /// </summary>
    public partial class SdhTransaction
    {
        /// <summary>Which ID column UpdateID sets.</summary>
        public enum UpdateType
        {
            PaymentTypeID
        }

        /// <summary>A revenue centre (SdlPOSRevenueCentres).</summary>
        public struct PosRevenueStruct
        {
            public int PosRevenueID { get; set; }
            public string Name { get; set; }
            public bool IsActive { get; set; }
            public bool Accomodation { get; set; }
            public bool Conference { get; set; }
            public bool POS { get; set; }
        }

        /// <summary>Loads one line; null when it does not exist.</summary>
        public static SdhTransactionModel Load(int pTransactionID) => throw new NotImplementedException("TODO");

        /// <summary>Loads one line through the given handler and transaction (null for a new connection).</summary>
        public static SdhTransactionModel Load(int pTransactionID, IDatabase pDB, DbTransaction pDBTran) => throw new NotImplementedException("TODO");

        /// <summary>SELECT ... FROM SdTransactions followed by pSqlTail (a WHERE clause, may start with WITH (NOLOCK) and end in ORDER BY).</summary>
        public static List<SdhTransactionModel> LoadTransactions(string pSqlTail, IDatabase pDB = null) => throw new NotImplementedException("TODO");

        /// <summary>The lines of a tab.</summary>
        public static List<SdhTransactionModel> LoadPosTableTransactions(int pPosTabID) => throw new NotImplementedException("TODO");

        /// <summary>The lines with the given IDs.</summary>
        public static List<SdhTransactionModel> GetTransactions(List<int> pTranIDs) => throw new NotImplementedException("TODO");

        /// <summary>Saves changes to a line and logs pLog; the result's Saved tells whether it did.</summary>
        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID) => throw new NotImplementedException("TODO");

        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag) => throw new NotImplementedException("TODO");

        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, int pSupervisorUserID) => throw new NotImplementedException("TODO");

        public static SdhTransactionModel EditTransaction(SdhTransactionModel pTran, string pLog, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, bool pFlag3) => throw new NotImplementedException("TODO");

        /// <summary>Cancels a line (a cancelling line is written); a supervisor, when given, is recorded as the one cancelling.</summary>
        public static bool CancelTransaction(SdhTransactionModel pTran, string pReason, int pUserID) => throw new NotImplementedException("TODO");

        public static bool CancelTransaction(SdhTransactionModel pTran, string pReason, int pUserID, int pSupervisorUserID) => throw new NotImplementedException("TODO");

        /// <summary>Cancels the expense modifiers of a modifier line, or the modifiers attached to a main line; returns the cancelled lines.</summary>
        public static List<SdhTransactionModel> CancelModifierExpenseTransaction(int pModifierTranID, string pReason, int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>Inserts a new line; the result's Saved tells whether it did.</summary>
        public static SdhTransactionModel SaveNew(SdhTransactionModel pTran, int pAccountID, int pResID, int pProductID, int pPaymentTypeID, bool pIsCashSale, int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>Inserts a new refund line.</summary>
        public static SdhTransactionModel SaveNewRefund(SdhTransactionModel pTran, int pAccountID, int pResID, int pProductID, int pPaymentTypeID, bool pIsCashSale, int pUserID) => throw new NotImplementedException("TODO");

        /// <summary>Inserts a line received from an interface (the remote POS).</summary>
        public static SdhTransactionModel saveInterface(SdhTransactionModel pTran, int pResID, int pPackageID, int pProductID, int pExpenseTypeID, int pPaymentTypeID, int pLevyTypeID, bool pIsCashSale, int pEmployeeID) => throw new NotImplementedException("TODO");

        /// <summary>Marks every line of a tab as printed (or not).</summary>
        public static void UpdatePOSPrinted(int pPosTabID, bool pPrinted = true) => throw new NotImplementedException("TODO");

        /// <summary>Sets one ID column of a line.</summary>
        public static bool UpdateID(UpdateType pWhat, int pTranID, int pValue, int pOriginalReservationID) => throw new NotImplementedException("TODO");

        /// <summary>True when the line is on an invoice.</summary>
        public static bool IsInvoiced(int pTranID) => throw new NotImplementedException("TODO");

        /// <summary>True when a line with this POS receipt exists.</summary>
        public static bool CheckReceiptExists(string pReceipt) => throw new NotImplementedException("TODO");

        /// <summary>The amount already refunded against a line.</summary>
        public static decimal GetAmountRefunded(int pTranID) => throw new NotImplementedException("TODO");

        /// <summary>The product of a line.</summary>
        public static int GetProductID(int pTranID) => throw new NotImplementedException("TODO");

        /// <summary>The meal category (time of day) a line made now falls in.</summary>
        public static int GetMealCategoryEnum() => throw new NotImplementedException("TODO");
    }
}
