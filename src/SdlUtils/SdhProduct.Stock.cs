using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Logging;
using System;
using System.Data;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// The stock of products (SdStockOnHand): the quantity on hand of each product in each storage area.
    /// </summary>
    public static partial class SdhProduct
    {
        /// <summary>
        /// Adds pQty (negative deducts) to the stock on hand of a product in a storage area. The
        /// second quantity, the texts, the cost price and the line are the caller's record only.
        /// </summary>
        public static void UpdateStockOnHand(int pProductID, int pStorageAreaID, decimal pQty, decimal pQty2, bool pFlag, int pUserID, decimal pCostPrice = 0, string pText = "", string pText2 = "", int pTranID = -1)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    foreach (string lSql in new[] { "UPDATE SdStockOnHand SET Quantity=Quantity+@Quantity WHERE ProductID=@ProductID AND StorageAreaID=@StorageAreaID",
                        "INSERT INTO SdStockOnHand (ProductID, StorageAreaID, Quantity) VALUES (@ProductID, @StorageAreaID, @Quantity)" })
                    {
                        lDB.CreateCommand(lSql);
                        lDB.AddParameter("@Quantity", DbType.Decimal, pQty, ParameterDirection.Input);
                        lDB.AddParameter("@ProductID", DbType.Int32, pProductID, ParameterDirection.Input);
                        lDB.AddParameter("@StorageAreaID", DbType.Int32, pStorageAreaID, ParameterDirection.Input);
                        if (lDB.ExecuteNonQuery() > 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not update the stock of product " + pProductID, ex);
                throw;
            }
        }

        /// <summary>Stock on hand of a product in a storage area; 0 when it has none.</summary>
        public static decimal GetCurrentBalanceInStorageArea(int pProductID, int pStorageAreaID)
        {
            return SdlCache.LoadList("SELECT Quantity FROM SdStockOnHand WHERE ProductID=@ProductID AND StorageAreaID=@StorageAreaID",
                (db, r) => db.SQLGetDecimal(r, 0), ("@ProductID", pProductID), ("@StorageAreaID", pStorageAreaID)).FirstOrDefault();
        }

        /// <summary>Stock on hand of a product sold in smaller units, which is counted in those units.</summary>
        public static decimal GetCurrentBalanceInStorageAreaForSmaillerUnit(int pProductID, int pStorageAreaID)
        {
            return GetCurrentBalanceInStorageArea(pProductID, pStorageAreaID);
        }
    }
}
