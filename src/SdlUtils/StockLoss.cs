using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using Logging;
using System;
using System.Data;

namespace SdlUtils
{
    /// <summary>
    /// Stock losses (SdStockLosses): stock that left a storage area and is not coming back.
    /// </summary>
    public static partial class StockLoss
    {
        /// <summary>Records a stock loss, dated now.</summary>
        public static void Save(StockLossModel pLoss)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("INSERT INTO SdStockLosses (TransactionID, ProductID, StorageAreaID, SalesDepartmentID, PosTabID, Quantity, Reason, DateCreated) " +
                                      "VALUES (@TransactionID, @ProductID, @StorageAreaID, @SalesDepartmentID, @PosTabID, @Quantity, @Reason, @DateCreated)");
                    lDB.AddParameter("@TransactionID", DbType.Int32, pLoss.TransactionID, ParameterDirection.Input);
                    lDB.AddParameter("@ProductID", DbType.Int32, pLoss.ProductID, ParameterDirection.Input);
                    lDB.AddParameter("@StorageAreaID", DbType.Int32, pLoss.StorageAreaID, ParameterDirection.Input);
                    lDB.AddParameter("@SalesDepartmentID", DbType.Int32, pLoss.SalesDepartmentID, ParameterDirection.Input);
                    lDB.AddParameter("@PosTabID", DbType.Int32, pLoss.PosTabID, ParameterDirection.Input);
                    lDB.AddParameter("@Quantity", DbType.Decimal, pLoss.Quantity, ParameterDirection.Input);
                    lDB.AddParameter("@Reason", DbType.String, pLoss.Reason, ParameterDirection.Input);
                    lDB.AddParameter("@DateCreated", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save a stock loss of product " + pLoss.ProductID, ex);
                throw;
            }
        }
    }
}
