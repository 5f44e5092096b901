using Infrastructure.Common.Models;
using LordaliaLibrary.Base;

namespace SdlUtils
{
    /// <summary>
    /// Lines received from an interface: the batches a remote POS posts to this (hosted) venue.
    /// </summary>
    public static partial class SdhTransaction
    {
        /// <summary>
        /// Inserts a line received from an interface (the remote POS), as SaveNew does; the
        /// result's Saved tells whether it did. Positive IDs given set the line's account (a
        /// debtor, a conference agent or a reservation's account), its reservation (the folio),
        /// product, expense type, payment type and levy; pEmployeeID becomes its user.
        /// </summary>
        public static SdhTransactionModel saveInterface(SdhTransactionModel pTran, int pAccountID, int pReservationID, int pProductID, int pExpenseTypeID, int pPaymentTypeID, int pLevyTypeID, bool pIsCashSale, int pEmployeeID)
        {
            if (pExpenseTypeID > 0) pTran.ExpenseTypeID = pExpenseTypeID;
            if (pLevyTypeID > 0) pTran.LevyID = pLevyTypeID;
            return SaveNew(pTran, pAccountID, pReservationID, pProductID, pPaymentTypeID, pIsCashSale, pEmployeeID);
        }

        /// <summary>
        /// True when a live line with this POS receipt exists. Lines cancelled (as a reversed
        /// receipt's are) do not count, so a reversed batch may be posted again.
        /// </summary>
        public static bool CheckReceiptExists(string pReceipt)
        {
            return Utils.CountRows("SdTransactions", "WHERE POSReceipt=@Receipt AND Cancel_TransactionID IS NULL", null, ("@Receipt", pReceipt)) > 0;
        }
    }
}
