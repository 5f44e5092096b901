using DatabaseHandlers;
using Infrastructure.Common.Structs;
using StandalonePOS.Controllers;
using System.Collections.Generic;

namespace SdlUtils
{
    public static partial class SdhPosTab
    {
        /// <summary>
        /// The in-house reservations and conferences a tab can be charged to: the charge targets
        /// of every eligible reservation, as ReservationsController.LoadPOSPostReservations builds them.
        /// </summary>
        public static List<ReserTagInfo> LoadInHouseReservations()
        {
            return ReservationsController.LoadPOSPostReservations(-1);
        }

        /// <summary>
        /// The live product charges the reservation system put on a reservation (lines of no tab)
        /// that no POS line has consumed yet, oldest first. A positive pAccountID keeps the account's
        /// charges, else a positive pContactID the contact's; BlockPOS is the reservation's POSBlock.
        /// </summary>
        public static List<ReservationProductDetails> GetResUnProcessedProducts(int pResID, int pAccountID, int pContactID)
        {
            string lSql = "SELECT T.TransactionID, T.ReservationID, T.ProductID, T.IsPOSPrinted, R.POSBlock FROM SdTransactions T " +
                          "INNER JOIN SdReservations R ON R.ReservationID=T.ReservationID WHERE T.ReservationID=@ReservationID " +
                          "AND T.Cancel_TransactionID IS NULL AND T.PosTabID IS NULL AND T.ProductID IS NOT NULL " +
                          "AND (T.ConsumedIndicator IS NULL OR T.ConsumedIndicator=" + DatabaseHandler.SQLBoolean(false) + ")" +
                          (pAccountID > 0 ? " AND T.AccountID=@AccountID" : pContactID > 0 ? " AND T.ContactID=@ContactID" : "") + " ORDER BY T.TransactionID";
            return SdlCache.LoadList(lSql, (db, r) => new ReservationProductDetails
            {
                TransactionID = db.SQLGetId(r, 0),
                ReservationID = db.SQLGetId(r, 1),
                ProductID = db.SQLGetId(r, 2),
                IsPOSPrinted = db.SQLGetBoolean(r, 3),
                BlockPOS = db.SQLGetBoolean(r, 4)
            }, ("@ReservationID", pResID), ("@AccountID", pAccountID), ("@ContactID", pContactID));
        }
    }
}
