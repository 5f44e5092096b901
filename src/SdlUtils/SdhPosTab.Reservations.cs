using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Structs;
using Logging;
using StandalonePOS.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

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
            var lProducts = new List<ReservationProductDetails>();
            string lSql = "SELECT T.TransactionID, T.ReservationID, T.ProductID, T.IsPOSPrinted, R.POSBlock FROM SdTransactions T " +
                          "INNER JOIN SdReservations R ON R.ReservationID=T.ReservationID WHERE T.ReservationID=@ReservationID " +
                          "AND T.Cancel_TransactionID IS NULL AND T.PosTabID IS NULL AND T.ProductID IS NOT NULL " +
                          "AND (T.ConsumedIndicator IS NULL OR T.ConsumedIndicator=" + DatabaseHandler.SQLBoolean(false) + ")" +
                          (pAccountID > 0 ? " AND T.AccountID=@AccountID" : pContactID > 0 ? " AND T.ContactID=@ContactID" : "") + " ORDER BY T.TransactionID";
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand(lSql);
                    lDB.AddParameter("@ReservationID", DbType.Int32, pResID, ParameterDirection.Input);
                    lDB.AddParameter("@AccountID", DbType.Int32, pAccountID, ParameterDirection.Input);
                    lDB.AddParameter("@ContactID", DbType.Int32, pContactID, ParameterDirection.Input);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lProducts.Add(new ReservationProductDetails
                            {
                                TransactionID = lDB.SQLGetId(lReader, 0),
                                ReservationID = lDB.SQLGetId(lReader, 1),
                                ProductID = lDB.SQLGetId(lReader, 2),
                                IsPOSPrinted = lDB.SQLGetBoolean(lReader, 3),
                                BlockPOS = lDB.SQLGetBoolean(lReader, 4)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not get the unprocessed products of reservation " + pResID, ex);
                throw;
            }
            return lProducts;
        }
    }
}
