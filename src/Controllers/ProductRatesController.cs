/*
 * Loads every active monthly product rate from SdMonthRates for the POS, ordered by year, month,
 * product type and product. GetDataAsync runs the blocking reader on a thread-pool thread.
 * getAllProductRates builds the query, reads columns by position into POSProductRateModel objects
 * and returns them in query order. On failure the error is logged against the active venue and
 * rethrown wrapped, so a caller never receives a partial list.
 */
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Utilities;
using DatabaseHandlers;

namespace StandalonePOS.Controllers
{
    public class ProductRatesController
    {

        /// <summary>
        /// Get all product rates, asynchronously.
        /// </summary>
        /// <returns>
        /// The asynchronous task.
        /// </returns>
        public async Task<List<POSProductRateModel>> GetDataAsync()
        {
            var pProductRates = new List<POSProductRateModel>();
            try
            {
                // Exceptions from the loader arrive here already logged, then are logged again and
                // wrapped a second time.
                pProductRates = await Task.Run(() => getAllProductRates().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not get pos product rates async", ex);
                throw new Exception($"Could not get pos product rates async", ex);
            }
            return pProductRates;
        }

        private static List<POSProductRateModel> getAllProductRates()
        {
            var pProductRate = new List<POSProductRateModel>();
            try
            {
                // Rows without a product are excluded, and no date or venue condition is applied,
                // so every month and venue is returned. The 30 columns in this list fix the
                // ordinals 0 to 29 read below.
                var sqlStatement = "SELECT MonthRateID,ProductID,ProductTypeID,VenueID,MonthVal,YearVal,RateType,RateNameID,IsActive,IsPackage,InvoiceDescription,Adult1,Adult2,Adult3,Adult4,Adult5,Adult6,Adult7,Adult8,Adult9p,Child1,Child2,Child3,Unit,Adultpp,Child1pp,Child2pp,Child3pp,Quantity,ChargeExtrasOn FROM SdMonthRates (NOLOCK) WHERE ProductID IS NOT NULL AND IsActive =" + DatabaseHandler.SQLBoolean(true);
                // Ordering by year and then month puts the earliest periods first.
                sqlStatement += " ORDER BY YearVal,MonthVal,ProductTypeID,ProductID";

                using (var dbTrans = DatabaseHandler.GetDatabaseHandler())
                {
                    dbTrans.CreateCommand(sqlStatement, null);
                    dbTrans.SetCommandTimeout(0);
                    //Date
                    dbTrans.AddParameter("@StartDate", DbType.DateTime, Methods.GetCurrentDate(), ParameterDirection.Input);
                    using (var rsProductRate = dbTrans.ExecuteReader())
                    {
                        while (rsProductRate.Read())
                        {
                            var pModel = new POSProductRateModel();
                            pModel.MonthRateID = dbTrans.SQLGetId(rsProductRate, 0);
                            pModel.ProductID = dbTrans.SQLGetId(rsProductRate, 1);
                            pModel.ProductTypeID = dbTrans.SQLGetId(rsProductRate, 2);
                            pModel.VenueID = dbTrans.SQLGetId(rsProductRate, 3);
                            // MonthVal and RateType are read as bytes and YearVal as a 16-bit
                            // integer, all with no null check. A NULL or wider column type in any
                            // of them throws and aborts the load.
                            pModel.MonthVal = rsProductRate.GetByte(4);
                            pModel.YearVal = rsProductRate.GetInt16(5);
                            pModel.RateType = rsProductRate.GetByte(6);
                            pModel.RateNameID = dbTrans.SQLGetId(rsProductRate, 7);
                            pModel.IsActive = dbTrans.SQLGetBoolean(rsProductRate, 8);
                            pModel.IsPackage = dbTrans.SQLGetBoolean(rsProductRate, 9);
                            pModel.InvoiceDescription = dbTrans.SQLGetString(rsProductRate, 10);
                            // The per-occupant prices, from Adult1 through Quantity, are kept as
                            // the strings SQLGetString returns; none of them is parsed here.
                            pModel.Adult1 = dbTrans.SQLGetString(rsProductRate, 11);
                            pModel.Adult2 = dbTrans.SQLGetString(rsProductRate, 12);
                            pModel.Adult3 = dbTrans.SQLGetString(rsProductRate, 13);
                            pModel.Adult4 = dbTrans.SQLGetString(rsProductRate, 14);
                            pModel.Adult5 = dbTrans.SQLGetString(rsProductRate, 15);
                            pModel.Adult6 = dbTrans.SQLGetString(rsProductRate, 16);
                            pModel.Adult7 = dbTrans.SQLGetString(rsProductRate, 17);
                            pModel.Adult8 = dbTrans.SQLGetString(rsProductRate, 18);
                            pModel.Adult9p = dbTrans.SQLGetString(rsProductRate, 19);
                            pModel.Child1 = dbTrans.SQLGetString(rsProductRate, 20);
                            pModel.Child2 = dbTrans.SQLGetString(rsProductRate, 21);
                            pModel.Child3 = dbTrans.SQLGetString(rsProductRate, 22);
                            pModel.Unit = dbTrans.SQLGetString(rsProductRate, 23);
                            pModel.Adultpp = dbTrans.SQLGetString(rsProductRate, 24);
                            pModel.Child1pp = dbTrans.SQLGetString(rsProductRate, 25);
                            pModel.Child2pp = dbTrans.SQLGetString(rsProductRate, 26);
                            pModel.Child3pp = dbTrans.SQLGetString(rsProductRate, 27);
                            pModel.Quantity = dbTrans.SQLGetString(rsProductRate, 28);
                            // The ChargeExtrasOn column fills the ChargeOnExtra property, and NULL
                            // becomes 0.
                            pModel.ChargeOnExtra = rsProductRate.IsDBNull(29) ? 0 : rsProductRate.GetInt32(29);
                            pProductRate.Add(pModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.LORDALIA, "Could not getAllProductRates", ex);
                // The fixed message hides the database error text, which stays available in
                // InnerException.
                throw new Exception($"Could not getAllProductRates",ex);
            }
            return pProductRate;
        }
    }
}
