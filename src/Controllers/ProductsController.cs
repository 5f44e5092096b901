/*
 * Supplies product data to the POS and applies product-related changes to transactions.
 * GetDataAsync and GetProducts read products through the SdhProduct layer and pass each one
 * through the same visibility rules, which are written out in both mayShow overloads. They then
 * map the products that pass into sync or display models; GetProducts also orders them by terminal
 * display sequence and attaches current-date prices. The swop flow first lists unconsumed POS
 * transactions, then SwopPosProducts moves the chosen ones onto a reservation transaction's
 * account and cancels that reservation transaction. The recipe flow builds exclusion rows from a
 * recipe, then stores the excluded product IDs on a transaction, first creating a negative credit
 * transaction when any exclusion is credited. Methods with a try block log failures against
 * SdlCache.ActiveVenue and rethrow them wrapped, except mapToSyncModel, which returns null
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DatabaseHandlers;
using Infrastructure.Common.Descriptors;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using Logging;
using SdlUtils;
using StandalonePOS.Models;
using StockDisplaySequences;

namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Holds no fields of its own. GetDataAsync and the instance mayShow overload need an instance,
    /// and every other member is static. State shared between calls lives only in SdlCache: the
    /// active venue used for logging, the cached product list and the cached expense types.
    /// </summary>
    public class ProductsController
    {
        /// <summary>
        /// Gets products list for sync.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task<ProductToSyncModel> GetDataAsync()
        {
            // Both lists start out empty rather than null, so a caller gets empty lists when no
            // product passes the filter or when either source yields nothing.
            var productstoSync = new ProductToSyncModel
            {
                SalesProducts = new List<ProductSyncModel>(),
                Products = new List<ProductSyncModel>(),
            };

            try
            {
                // The database read runs on a thread-pool thread through Task.Run, so the caller
                // is not blocked while getSyncProducts executes.
                var results = await Task.Run(() => getSyncProducts().ToList());

                if (results != null)
                {
                    foreach (SdhProductModel result in results)
                    {
                        // A product goes into SalesProducts only if mayShow accepts it and mapping
                        // succeeds. Passing true makes mapToSyncModel resolve ReturnedType through
                        // the sales product type lookup, and a null result from mapping means the
                        // product is skipped.
                        var lProduct = mayShow(result) ? mapToSyncModel(result, true) : null;
                        if (lProduct != null)
                        {
                            productstoSync.SalesProducts.Add(lProduct);
                        }
                    }
                }

                // The second list comes from the in-memory cache, not from a database call. A null
                // cache leaves Products empty without raising an error.
                List<SdhProductModel> omniProducts = SdlCache.Products;

                if (omniProducts != null)
                {
                    foreach (SdhProductModel omniProduct in omniProducts)
                    {
                        // This uses the same visibility rules as the sales loop, but passing false
                        // makes ReturnedType come from SdhProductType.GetProductType instead of
                        // the sales type lookup.
                        var lProduct = mayShow(omniProduct) ? mapToSyncModel(omniProduct, false) : null;
                        if (lProduct != null)
                        {
                            productstoSync.Products.Add(lProduct);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure discards both partially filled lists. The caller receives a wrapped
                // exception with the original as its inner exception.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not get products data async: ", ex);
                throw new Exception("Could not get products data async", ex);
            }

            return productstoSync;
        }

        /// <summary>
        /// Maps to sync model.
        /// </summary>
        /// <param name="pProduct">Product</param>
        /// <param name="pIsSales">Is sales product.</param>
        /// <returns>Sync model, or null when it could not be mapped</returns>
        private ProductSyncModel mapToSyncModel(SdhProductModel pProduct, bool pIsSales)
        {
            // This placeholder is replaced inside the try block on success and set to null on
            // failure, so the method never returns it unchanged.
            var productToSync = new ProductSyncModel();

            try
            {
                // IsStockItem is true when the product is either a stock item or a small product.
                // ReturnedType is Returned only when the chosen type's IsReturnedCategory equals
                // true. If the type lookup yields null, the member access throws and the catch
                // below turns the result into null.
                productToSync = new ProductSyncModel
                {
                    ProductID = pProduct.ProductID,
                    ProductTypeID = pProduct.ProductTypeID,
                    Name = pProduct.Name,
                    Description = pProduct.Description,
                    SubCategoryID = pProduct.SubCategoryID,
                    SubCategoryID2 = pProduct.SubCategoryID2,
                    SubCategoryID3 = pProduct.SubCategoryID3,
                    SubCategoryID4 = pProduct.SubCategoryID4,
                    SubCategoryID5 = pProduct.SubCategoryID5,
                    IsStockItem = pProduct.IsStockItem || pProduct.IsSmallProduct,
                    NeverSold = pProduct.NeverSold,
                    IsSmallProduct = pProduct.IsSmallProduct,
                    IsRecipe = pProduct.IsRecipe,
                    OnlySoldSmallerUnits = pProduct.OnlySoldSmallerUnits,
                    MasterProductID = pProduct.MasterProductID,
                    CategoryID2 = pProduct.CategoryID2,
                    CategoryID3 = pProduct.CategoryID3,
                    CategoryID4 = pProduct.CategoryID4,
                    CategoryID5 = pProduct.CategoryID5,
                    IsPortioned = pProduct.IsPortioned,
                    PortionedProductID = pProduct.PortionedProductID,
                    SoldViaScale = pProduct.SoldViaScale,
                    SmallUnitsProductID = pProduct.SmallUnitsProductID,
                    IsBulkProduct = pProduct.IsBulkProduct,
                    MeasurementTypeID = pProduct.MeasurementTypeID,
                    SalesQuantity = pProduct.SalesQuantity,
                    ScaleProductID = pProduct.ScaleProductID,
                    RRP = pProduct.RRP,
                    SellingOptions = pProduct.SellingOptions,
                    CanBeSoldAsDouble = pProduct.CanBeSoldAsDouble,
                    BarCode = pProduct.BarCode,
                    ReturnedType = (pIsSales ? SdhProductType.GetSalesProductType(pProduct.ProductTypeID).IsReturnedCategory : SdhProductType.GetProductType(pProduct.ProductTypeID).IsReturnedCategory) == true ? ReturnedTypes.Returned : ReturnedTypes.None,
                    QuickCharge = pProduct.QuickCharge,
                    IsActive = pProduct.IsActive
                };
            }
            catch (Exception ex)
            {
                // On failure, null is returned and the caller leaves the product out of the sync list.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not map products to model with product: " + pProduct, ex);
                productToSync = null;
            }

            return productToSync;
        }

        /// <summary>
        /// Gets sync products.
        /// </summary>
        /// <returns>Products</returns>
        private List<SdhProductModel> getSyncProducts()
        {
            // Materialises the sales products into a list; GetDataAsync calls this inside Task.Run
            // and lists the result again.
            return SdhProduct.GetPOSSalesProducts(-1, -1, true).ToList();
        }

        /// <summary>
        /// Gets the pos product.
        /// </summary>
        /// <param name="pProductID">The p product ID.</param>
        /// <returns></returns>
        public static POSProductModel GetPOSProduct(int pProductID)
        {
            // Builds a display model with stock on hand 0 and an empty price text, which
            // mapToClass turns into Price 0. The product's own type ID becomes
            // SelectedProductTypeID.
            SdhProductModel product = SdhProduct.GetProduct(pProductID);
            // The rate type is looked up for this product at the current date, with -1 as the
            // second argument.
            return mapToClass(product, 0, "", product.ProductTypeID, SdhMonthRates.GetRateType(pProductID, -1, Methods.GetCurrentDate()));
        }

        /// <summary>
        /// Account POS Transaction
        /// </summary>
        /// <param name="pTerminalID">The p terminal id.</param>
        /// <param name="pRateNameID">The p rate name id.</param>
        /// <param name="pIncludeSubCategories">if set to <c>true</c> [p include sub categories].</param>
        /// <returns></returns>
        public static List<POSProductModel> GetProducts(int pTerminalID, int pRateNameID, bool pIncludeSubCategories)
        {
            // Returned empty when the terminal has no products, or when none of them is active and
            // visible.
            List<POSProductModel> list = new List<POSProductModel>();
            try
            {
                // Get products
                List<SdhProductModel> productModels = StockDisplaySequences.ProductSequences.GetProducts(pTerminalID, -1, -1, pIncludeSubCategories);
                // Order by sequence
                List<SdhProductModel> orderedProducts = StockDisplaySequences.ProductSequences.OrderBySequence(pTerminalID, -1, -1, productModels);

                // Prices for all ordered products are fetched in one call at the current date for
                // the given rate name. Each product is then matched to its price by ProductID
                // inside the loop.
                List<POSProductPrice> productPricesList = getProductPrices(orderedProducts.Select(P => P.ProductID).ToList(), pRateNameID);
                if (orderedProducts.Count > 0)
                {
                    foreach (SdhProductModel product in orderedProducts)
                    {
                        decimal availity;
                        // Inactive products and those rejected by mayShow are left out. The out
                        // value from mayShow is always 0, so every model built here has
                        // StockOnHand 0.
                        if(product.IsActive == true && mayShow(product, out availity))
                        {
                            // Find takes the first price entry with the same ProductID, so
                            // duplicate entries for one product are ignored after the first.
                            var prodPrice = productPricesList.Find(PP => PP.ProductID == product.ProductID);
                            // The decimal price is turned into text here and parsed back into
                            // Price by mapToClass. Both conversions use the current culture, so
                            // the value survives the round trip.
                            list.Add(mapToClass(product, availity, prodPrice.Price.ToString(), product.ProductTypeID, prodPrice.RateType));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not Get Products", ex);
                throw new Exception("Could not Get Products", ex);
            }
            return list;
        }

        /// <summary>
        /// Gets recipe product IDs
        /// </summary>
        /// <param name="pRecipeID">recipeID</param>
        /// <param name="pForDate">forDate</param>
        /// <returns>List of IDs</returns>
        public static List<int> GetPOSRecipeProductIDs(int pRecipeID, DateTime pForDate)
        {
            // Delegates to Recipes for the product IDs of the recipe as it stands on the given
            // date.
            return Recipes.GetRecipeProductIDs(pRecipeID, pForDate);
        }

        /// <summary>
        /// Gets the POS product descriptionl by name
        /// </summary>
        /// <param name="pRoomName">productName</param>
        /// <returns>roomDescription</returns>
        public static string GetPOSProductDescriptionByName(string pRoomName)
        {
            // Delegates the name lookup to SdhProduct; despite the parameter name, the value is
            // passed as a product name.
            return SdhProduct.GetProductDescriptionByName(pRoomName);
        }

        /// <summary>
        /// Check if product may show
        /// </summary>
        /// <param name="pProduct"></param>
        /// <param name="pAvail">Availity</param>
        /// <returns></returns>
        private static bool mayShow(SdhProductModel pProduct, out decimal pAvail)
        {
            // pAvail is set to 0 here and never changed on any path, so callers always receive 0.
            pAvail = 0;
            // Portioned products are always hidden, even if they are also recipes, because this
            // check runs before the recipe check.
            if (pProduct.IsPortioned)
            {
                return false;
            }
            // A never-sold product stays visible only when it is sold via scale. For example,
            // NeverSold true with SoldViaScale false is hidden, while NeverSold true with
            // SoldViaScale true goes on to the later checks.
            if (pProduct.NeverSold && !pProduct.SoldViaScale)
            {
                return false;
            }
            if (pProduct.OnlySoldSmallerUnits)
            {
                return false;
            }
            // A small product must have a master (MasterProductID above 0); without one it is
            // hidden.
            if (pProduct.IsSmallProduct && pProduct.MasterProductID <= 0)
            {
                return false;
            }

            // Show all recipes
            if (pProduct.IsRecipe)
            {
                // Recipes that pass the earlier checks are shown without the master-product check
                // below.
                return true;
            }

            // A product with a master is shown only if the master names it as its small-units or
            // portioned product. For example, if master 10 has SmallUnitsProductID 42, product 42
            // is shown but product 43 is hidden unless 43 is the master's PortionedProductID. If
            // the master cannot be loaded, the product is shown.
            if (pProduct.MasterProductID > 0)
            {
                // This costs one database lookup for each product that has a master, every time
                // the filter runs over a list.
                SdhProductModel mProduct = SdhProduct.GetProduct(pProduct.MasterProductID);
                if (mProduct != null)
                {
                    if (mProduct.SmallUnitsProductID != pProduct.ProductID && mProduct.PortionedProductID != pProduct.ProductID)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Check if product may show
        /// </summary>
        /// <param name="pProduct">Product</param>
        /// <returns>True/False</returns>
        private bool mayShow(SdhProductModel pProduct)
        {
            // Applies the same rules as the static overload, without the availability output;
            // GetDataAsync uses this one. Changing a rule in only one overload would make the sync
            // lists and the terminal product list disagree.
            if (pProduct.IsPortioned)
            {
                return false;
            }
            // A never-sold product passes only when it is sold via scale.
            if (pProduct.NeverSold && !pProduct.SoldViaScale)
            {
                return false;
            }
            if (pProduct.OnlySoldSmallerUnits)
            {
                return false;
            }
            // A small product with MasterProductID 0 or below is hidden.
            if (pProduct.IsSmallProduct && pProduct.MasterProductID <= 0)
            {
                return false;
            }

            // Show all recipes
            if (pProduct.IsRecipe)
            {
                return true;
            }

            // Shown only if the master's SmallUnitsProductID or PortionedProductID equals this
            // product's ID; a master that cannot be loaded leaves the product visible.
            if (pProduct.MasterProductID > 0)
            {
                SdhProductModel mProduct = SdhProduct.GetProduct(pProduct.MasterProductID);
                if (mProduct != null)
                {
                    if (mProduct.SmallUnitsProductID != pProduct.ProductID && mProduct.PortionedProductID != pProduct.ProductID)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the product prices.
        /// </summary>
        /// <param name="pProductIDs">The p product I ds.</param>
        /// <param name="pRateNameID">The p rate name id.</param>
        private static List<POSProductPrice> getProductPrices(List<int> pProductIDs, int pRateNameID)
        {
            // Prices are always taken for the current date; rate type and price come back together
            // per product.
            return SdhMonthRates.GetPOSProductsPricesForDate(pRateNameID, pProductIDs, Methods.GetCurrentDate());
        }

        /// <summary>
        /// Gets the stock units in storage area
        /// </summary>
        /// <param name="pProduct">the product</param>
        /// <param name="pStorageAreaID">The storage area.</param>
        private static decimal getStockUnits(SdhProductModel pProduct, int pStorageAreaID)
        {
            // Returns whole sellable units in a storage area, rounded down.
            decimal stockAvail;
            stockAvail = 0;
            // Small products read the smaller-unit balance, and that balance is never divided
            // below.
            if (pProduct.IsSmallProduct)
            {
                stockAvail = SdhProduct.GetCurrentBalanceInStorageAreaForSmaillerUnit(pProduct.ProductID, pStorageAreaID);
            }
            else
            {
                stockAvail = SdhProduct.GetCurrentBalanceInStorageArea(pProduct.ProductID, pStorageAreaID);
            }
            // For bulk products, the balance is divided by 1000 for measurement type 1 and by
            // 1,000,000 for type 2. Other types are left undivided. For example, a balance of 2500
            // with type 1 gives 2.5, which floors to 2.
            if (pProduct.IsBulkProduct)
            {
                if (pProduct.MeasurementTypeID == 1)
                {
                    stockAvail /= 1000;
                }
                else if (pProduct.MeasurementTypeID == 2)
                {
                    stockAvail /= 1000000;
                }
            }
            else if (pProduct.SalesQuantity > 0 && pProduct.IsSmallProduct == false)
            {
                stockAvail /= pProduct.SalesQuantity;
            }
            // Math.Floor rounds toward negative infinity, so a negative balance such as -0.5
            // becomes -1, not 0.
            return Math.Floor(stockAvail);
        }

        /// <summary>
        /// Loads the recipe exclusions list
        /// </summary>
        /// <param name="pRecipeID">The recipeID</param>
        /// <returns>The exclusions list</returns>
        public static List<RecipeExclusionsStruct> LoadRecipeExclusionsList(int pRecipeID)
        {
            // Instantiate new list
            List<RecipeExclusionsStruct> products = new List<RecipeExclusionsStruct>();

            // The recipe is loaded as at the current date. A product that cannot be loaded, or any
            // other failure, ends up as the wrapped exception below rather than a partial list.
            try
            {
                // Retrieve the ralavent recipe
                RecipeStruct recipe = Recipes.Load(pRecipeID, Methods.GetCurrentDate());

                // Iterate products
                foreach (RecipeProductDetails item in recipe.Products)
                {
                    // Instantiate product object
                    RecipeExclusionsStruct product = new RecipeExclusionsStruct();

                    // Map 
                    SdhProductModel POSProduct = SdhProduct.GetProduct(item.ProductId);
                    // Each row starts with Exclude and Credit false; the user sets them before the
                    // list is passed to CreateRecipeExclusions.
                    product.ProductID = item.ProductId;
                    product.Exclude = false;
                    product.Credit = false;
                    product.CostPrice = item.CostPrice;
                    product.Product = POSProduct.Name;
                    // UnitPrice holds the line total, not a per-unit price. For example, CostPrice
                    // 2.50 with 3 units gives 7.50.
                    product.UnitPrice = item.CostPrice * item.Units;

                    // Add to list
                    products.Add(product);
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not get recipe exclusions list: ", ex);
                throw new Exception("Could not get recipe exclusions list", ex);
            }

            return products;
        }

        /// <summary>
        /// Gets the product from bar code. 
        /// </summary>
        /// <param name="pBarCode">The bar code.</param>
        /// <param name="pEANCode">The EAN code.</param>
        /// <returns></returns>
        public static SdhProductModel GetProductFromBarCode(string pBarCode, int pEANCode)
        {
            // Instantiate product
            return SdhProduct.GetProductFromBarCode(pBarCode, pEANCode);
        }

        /// <summary>
        /// Loads the pos swop products.
        /// </summary>
        /// <param name="pTrans">The trans.</param>
        public static List<PosSwopDetails> LoadPosSwopProducts(List<SdhTransactionModel> pTrans)
        {
            // Instantiate new list
            List<PosSwopDetails> products = new List<PosSwopDetails>();

            // An exception thrown here is logged and rethrown; the early returns below just give
            // back an empty list.
            try
            {
                // A null or empty input returns an empty list without touching the database.
                if (pTrans == null || pTrans.Count <= 0)
                {
                    return products;
                }

                // Get all transactions that is forproducts
                pTrans = pTrans.Where(a => a.ProductID >= 1000).ToList();

                // If no items, return
                if (pTrans.Count <= 0)
                {
                    // If no transaction has a ProductID of at least 1000 after filtering, an empty
                    // list is returned.
                    return products;
                }

                // Iterate through each transaction
                foreach (SdhTransactionModel transaction in pTrans)
                {
                    // Load product
                    SdhProductModel product = SdhProduct.GetProduct(transaction.ProductID);

                    // Validate product
                    if (product != null && product.IsActive && !product.NeverSold && !transaction.ConsumedIndicator)
                    {
                        // Instantiate POSSwopDetials instance
                        PosSwopDetails swopDetails = new PosSwopDetails();

                        // Map
                        swopDetails.ProductID = product.ProductID;
                        // Only transactions whose product exists, is active and is not never-sold,
                        // and which are not already consumed, reach this mapping.
                        swopDetails.Name = product.Name;
                        // The cast drops any fractional part, so a quantity of 1.5 is shown as 1.
                        // UnitPrice and Amount are copied unchanged, so Qty times UnitPrice may
                        // differ from Amount.
                        swopDetails.Qty = (int)transaction.Quantity;
                        swopDetails.UnitPrice = transaction.UnitPrice;
                        swopDetails.Amount = transaction.Amount;
                        // TransactionID is what SwopPosProducts later uses to reload and consume
                        // this transaction.
                        swopDetails.TransactionID = transaction.TransactionID;

                        // Add to the list
                        products.Add(swopDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not get pos swop products: ", ex);
                throw new Exception("Could not get pos swop products", ex);
            }

            return products;
        }

        /// <summary>
        /// Swops the pos products.
        /// </summary>
        /// <param name="pPosProducts">The pos products.</param>
        /// <param name="pResTransactionsID">The res transactions ID.</param>
        /// <param name="pDoAutoAdjust">if set to <c>true</c> [do auto adjust].</param>
        /// <param name="pActiveUserID">The active user ID.</param>
        /// <returns></returns>
        public static bool SwopPosProducts(List<PosSwopDetails> pPosProducts, int pResTransactionsID, bool pDoAutoAdjust, int pActiveUserID)
        {
            // Instantiate transaction model and load the transaction
            SdhTransactionModel resTran = SdhTransaction.Load(pResTransactionsID, null, null);

            // Instantiate sdhtransaction model
            SdhTransactionModel posTran;

            // Instantiate taxInfos
            List<TaxInfo> taxInfos;

            // Variable to hold if taxable
            bool isLongStay = false;

            // Variale to save state
            bool result = false;

            // The reservation transaction is loaded before the try block, so a failure while
            // loading it is not logged by this method.
            try
            {
                // Iterate  products
                foreach (PosSwopDetails posTransactionToConsume in pPosProducts)
                {
                    // Load POS transaction
                    posTran = SdhTransaction.Load(posTransactionToConsume.TransactionID);

                    // Set new properties
                    posTran.ConsumedIndicator = true;
                    // Each POS transaction is reattached to the reservation's package,
                    // reservation, conference reservation, account, contact and effective date,
                    // and marked consumed and not a cash sale.
                    posTran.PackageID = resTran.PackageID;
                    posTran.ReservationID = resTran.ReservationID;
                    posTran.ConfResID = resTran.ConfResID;
                    // A conference reservation (ConfResID above 0) always gets terminal "Conf".
                    // Otherwise the device's licences decide: "Conf" when only the Conferences app
                    // may run, "Acc" in every other case.
                    if (resTran.ConfResID > 0)
                        posTran.TerminalID = "Conf";
                    else if (Devices.MayExecuteApp(AppID.ApplicationName_Conferences) && !Devices.MayExecuteApp(AppID.ApplicationName_AccountPOS))
                        posTran.TerminalID = "Conf"; // Conferences Only Account
                    else
                        posTran.TerminalID = "Acc"; // Normal Account

                    posTran.AccountID = resTran.AccountID;
                    posTran.ContactID = resTran.ContactID;
                    posTran.DateEffective = resTran.DateEffective;
                    posTran.IsCashSale = false;

                    // Set Amount and UnitPrice
                    if (pDoAutoAdjust)
                    {
                        // The swopped items share the reservation charge, so together they bill it once.
                        posTran.Amount = resTran.Amount / pPosProducts.Count;
                        // A quantity of 0 or less is treated as 1 to avoid dividing by zero. For
                        // example, a reservation amount of 90 split over 3 products gives 30 each;
                        // with quantity 2, the unit price is 15.
                        posTran.UnitPrice = posTran.Amount / (posTran.Quantity > 0 ? posTran.Quantity : 1);
                    }
                    else
                    {
                        // Without auto adjust, the amount is rebuilt from the swop row's Qty and
                        // UnitPrice, not from the transaction's own stored amount.
                        posTran.Amount = posTransactionToConsume.Qty * posTransactionToConsume.UnitPrice;
                        posTran.UnitPrice = posTransactionToConsume.UnitPrice;
                    }

                    // Set Taxes
                    taxInfos = null;

                    // Calculate new taxes
                    taxInfos = SdhTaxes.GetTaxInfos(posTran.CategoryID > 0 ? posTran.CategoryID : SdhProduct.GetProductTypeID(posTran.ProductID), posTran.ReservationID, false);
                    // Taxes are recalculated on the new amount, using the transaction's category
                    // when it has one and otherwise the product's type ID.
                    if (taxInfos != null)
                    {
                        // Only the first tax entry is ever applied, and only if it is active;
                        // later entries are skipped.
                        for (int j = 0; j < taxInfos.Count; j++)
                        {
                            if (j == 0)
                            {
                                if (taxInfos[j].mIsActive)
                                {
                                    // The label is copied into a local because C# cannot pass a
                                    // property by ref. isLongStay is also passed by ref and is
                                    // never reset inside the loop, so its value carries over from
                                    // one transaction to the next.
                                    string taxLabel = posTran.TaxLabel;
                                    posTran.Tax1ID = taxInfos[j].mTaxID;
                                    // The tax is calculated on the new Amount, so it has to run
                                    // after the amount step above.
                                    posTran.Tax1 = SdhTaxes.CalculateTax(ref isLongStay, posTran.Amount, taxInfos[j].mTaxID, posTran.ProductID, posTran.DateEffective, ref taxLabel, posTran.Quantity, false, posTran.RateNameID);
                                    posTran.Tax1Perc = taxInfos[j].mPercentage;
                                    posTran.IsLongStay = isLongStay;
                                    posTran.TaxLabel = taxLabel;
                                }
                            }
                        }
                    }

                    // Edit model
                    posTran = SdhTransaction.EditTransaction(posTran, "Swopped for Pre-Charged Reservation Product", pActiveUserID, false, -1);
                }

                // Reverse transaction
                result = SdhTransaction.CancelTransaction(resTran, "Replaced Product in POS", pActiveUserID, -1);
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not swop pos products: ", ex);
                throw new Exception("Could not swop pos products", ex);
            }

            // The reservation transaction is cancelled only after every POS transaction has been
            // edited. An exception partway through skips the cancellation, and the result is
            // whatever CancelTransaction returned.
            return result;
        }

        /// <summary>
        /// Creates the recipe exclusions.
        /// </summary>
        /// <param name="pRecipeList">The recipe list.</param>
        /// <param name="pProductID">The product ID.</param>
        /// <param name="pTranID">The tran ID.</param>
        /// <param name="pActiveUserID">The active user ID.</param>
        /// <param name="pTerminalNo">The terminal no.</param>
        /// <returns></returns>
        public static bool CreateRecipeExclusions(List<RecipeExclusionsStruct> pRecipeList, int pProductID, int pTranID, int pActiveUserID, string pTerminalNo)
        {
            // Instantiate state
            bool result = false;

            // Instantiate transaction model
            List<int> exclusions = new List<int>();
            // -1 means no credit transaction has been created; a value of 0 or below after
            // creation counts as failure.
            int creditTran = -1;
            bool hasCredit = false;

            // Load tran
            SdhTransactionModel tran = SdhTransaction.Load(pTranID);
            // A transaction that cannot be loaded returns false before the try block, so nothing
            // is logged.
            if (tran == null)
            {
                return result;
            }

            try
            {
                // Iterate exclusions, collect product IDs
                foreach (RecipeExclusionsStruct item in pRecipeList)
                {
                    // Only rows with a positive ProductID and Exclude set are collected. Credit
                    // only counts on an excluded row, and a duplicate product ID is added twice.
                    if (item.ProductID > 0)
                    {
                        if (item.Exclude)
                        {
                            exclusions.Add(item.ProductID);
                            if (item.Credit)
                            {
                                hasCredit = true;
                            }
                        }
                    }
                }

                // When nothing is excluded, no edit is made and the method returns false.
                if (exclusions.Count > 0)
                {
                    // Create credit transaction if need be.
                    if (hasCredit)
                    {
                        // The credit is created before the transaction is edited, so its ID can be
                        // stored on the transaction in the same edit.
                        creditTran = createCreditTransaction(pRecipeList, pProductID, tran, pActiveUserID, pTerminalNo);
                    }

                    // If credit tran has to be added, but not created: FATAL
                    if (hasCredit && creditTran <= 0)
                    {
                        // If a credit was needed but could not be saved, the method stops here
                        // without storing any exclusions.
                        return false;
                    }

                    // Set attributes
                    if (hasCredit)
                    {
                        // Links the original transaction to its credit transaction.
                        tran.RecipeCredit_TransactionID = creditTran;
                    }

                    // This replaces any exclusion list the transaction already held; it does not
                    // merge with it.
                    tran.RecipeExclusions = exclusions;

                    // Edit transaction
                    tran = SdhTransaction.EditTransaction(tran, "User added recipe exclusions", pActiveUserID);

                    // Get state
                    result = tran.Saved;
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not create recipe exclusions: ", ex);
                throw new Exception("Could not create recipe exclusions", ex);
            }

            return result;
        }

        /// <summary>
        /// Gets the POS product typel
        /// </summary>
        /// <param name="pTypeID">TypeID</param>
        /// <returns>SdhProductTypeModel</returns>
        public static SdhProductTypeModel GetPOSProductType(int pTypeID)
        {
            // Delegates to SdhProductType with no null handling of its own.
            return SdhProductType.GetProductType(pTypeID);
        }

        /// <summary>
        /// DB method to create an credit transaction
        /// </summary>
        /// <param name="pRecipeList">recipeList</param>
        /// <param name="pProductID">productID</param>
        /// <param name="pTran">transaction to credit</param>
        /// <param name="pActiveUserID">userID</param>
        /// <param name="pTerminalNo">terminalNo</param>
        /// <returns>TransactionID</returns>
        private static int createCreditTransaction(List<RecipeExclusionsStruct> pRecipeList, int pProductID, SdhTransactionModel pTran, int pActiveUserID, string pTerminalNo)
        {
            // Instantiate credit tranasction
            SdhTransactionModel creditTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Miscellaneous_Bill);

            // Instantiate quantity
            creditTran.Quantity = 1;

            // Construct comment
            creditTran.Comments = "(CR) " + pTran.Comments;

            // Construct terminal
            creditTran.IsPOSPrinted = true;
            // The credit is marked as already printed on the POS and tied to the calling terminal.
            creditTran.POSTerminalID = pTerminalNo;

            // Set effective date
            creditTran.DateEffective = Methods.GetCurrentDate();

            // Construct relations
            creditTran.PosTabID = pTran.PosTabID;
            // The credit copies the original transaction's tab, product, category, storage area,
            // room product, account and contact, so it lands on the same tab and account.
            creditTran.ProductID = pTran.ProductID;
            creditTran.CategoryID = pTran.CategoryID;
            creditTran.StorageAreaID = pTran.StorageAreaID;
            creditTran.Room_ProductID = pTran.Room_ProductID;
            creditTran.AccountID = pTran.AccountID;
            creditTran.ContactID = pTran.ContactID;

            // Do not update stock
            creditTran.StockUpdated = false;
            // These flags mark the credit as excluded from stock and already processed, so saving
            // it does not move stock for the excluded ingredients.
            creditTran.StockExcluded = true;
            creditTran.IsStockProcessed = true;

            // Iterate exclusions collect total amount to credit
            foreach (RecipeExclusionsStruct item in pRecipeList)
            {
                // Only rows that are both excluded and credited add to the amount. Each one
                // reloads the recipe through getRecipeProduct, with pProductID passed as the
                // recipe ID.
                if (item.Exclude && item.Credit)
                {
                    RecipeProductDetails? recProduct = getRecipeProduct(pProductID, item.ProductID);
                    if (recProduct.HasValue)
                    {
                        RecipeProductDetails product = recProduct.Value;
                        // Each credited ingredient adds CostPrice times Units. For example, 1.20 ×
                        // 2 plus 0.755 × 1 gives 3.155.
                        creditTran.Amount = creditTran.Amount + (product.CostPrice * product.Units);
                    }
                }
            }

            // Set amount
            creditTran.Amount = Math.Abs(creditTran.Amount) * -1;

            // Round amount off
            creditTran.Amount = Math.Round(creditTran.Amount, 2, MidpointRounding.AwayFromZero);

            // Set expense type
            if (creditTran.Amount != 0)
            {
                // A zero amount skips tax entirely, and so does a null expense type cache.
                if (SdlCache.ExpenseTypes != null)
                {
                    // Only cached expense types whose ID matches the credit's ExpenseTypeID are
                    // considered, and the break below stops after the first match.
                    foreach (SdlExpenseTypeModel expenseType in SdlCache.ExpenseTypes.Where(a => a.ExpenseTypeID == creditTran.ExpenseTypeID).ToList())
                    {
                        // Retrieve taxes
                        List<TaxInfo> taxInfos = SdhTaxes.GetExpenseTaxInfos(creditTran.ExpenseTypeID);

                        // Check if product is taxable, calculate tax
                        if (expenseType.IsTaxable && taxInfos != null)
                        {
                            for (int j = 0; j < taxInfos.Count; j++)
                            {
                                // As in SwopPosProducts, only the first tax entry is used, and
                                // only when it is active and the expense type is taxable.
                                if (taxInfos[j].mIsActive && j == 0)
                                {
                                    creditTran.Tax1ID = taxInfos[j].mTaxID;
                                    creditTran.Tax1 = SdhTaxes.CalculateTax(creditTran.Amount, taxInfos[j].mTaxID);
                                    creditTran.Tax1Perc = taxInfos[j].mPercentage;
                                }
                            }
                        }

                        break;
                    }
                }
            }

            // Set/reset active user
            int activeUserId = TransactionsController.SetChargedByUserID(ref creditTran, pTran.PosTabID, pActiveUserID);

            // Save new tran
            TransactionsController.SaveNewTransaction(ref creditTran, -1, -1, creditTran.ProductID, -1, true, activeUserId);

            // Read after the save; CreateRecipeExclusions treats a value of 0 or below as failure.
            return creditTran.TransactionID;
        }

        /// <summary>
        /// Gets a reciped product details
        /// </summary>
        /// <param name="pRecipeID">RecipeID</param>
        /// <param name="pProductID">ProductID</param>
        /// <returns>product details</returns>
        private static RecipeProductDetails? getRecipeProduct(int pRecipeID, int pProductID)
        {
            // The recipe is loaded as at the current date, so a credit reflects the current cost
            // prices, not those when the sale was made.
            RecipeStruct recipe = Recipes.Load(pRecipeID, Methods.GetCurrentDate());
            // Returns the first recipe line with the requested product ID, or null when the recipe
            // has no such line.
            foreach (RecipeProductDetails item in recipe.Products)
            {
                if (pProductID == item.ProductId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps to class.
        /// </summary>
        /// <param name="pProduct">The p product.</param>
        /// <param name="pStockOnHand">The p stock on hand.</param>
        /// <param name="pPriceText">The p price text.</param>
        /// <param name="pCategoryID">The p category ID.</param>
        /// <param name="pRateType">The rate type</param>
        private static POSProductModel mapToClass(SdhProductModel pProduct, decimal pStockOnHand, string pPriceText, int pCategoryID, RateTypeConsts pRateType)
        {
            try
            {
                // The display struct has no storage area (-1) and repeats the stock and price
                // values given to the model.
                ProductDisplayStruct productDisplay = new ProductDisplayStruct();
                productDisplay.Name = pProduct.Name;
                productDisplay.StorageAreaID = -1;
                productDisplay.IsStockItem = pProduct.IsStockItem || pProduct.IsSmallProduct;
                productDisplay.StockOnHand = pStockOnHand;
                productDisplay.PriceText = pPriceText;
                productDisplay.Barcode = pProduct.BarCode;

                // Unlike mapToSyncModel, a null sales product type here just gives
                // ReturnedTypes.None instead of failing.
                SalesProductTypeModel salesProductType = SalesProductType.GetSalesProductType(pProduct.ProductTypeID);

                // Price is parsed from pPriceText with the current culture, and an empty or null
                // text gives 0. SelectedProductTypeID comes from pCategoryID, not from the product
                // itself.
                var model = new POSProductModel()
                {
                    ProductID = pProduct.ProductID,
                    ProductTypeID = pProduct.ProductTypeID,
                    SelectedProductTypeID = pCategoryID,
                    Name = pProduct.Name,
                    Description = pProduct.Description,
                    SubCategoryID = pProduct.SubCategoryID,
                    SubCategoryID2 = pProduct.SubCategoryID2,
                    SubCategoryID3 = pProduct.SubCategoryID3,
                    SubCategoryID4 = pProduct.SubCategoryID4,
                    SubCategoryID5 = pProduct.SubCategoryID5,
                    IsStockItem = pProduct.IsStockItem || pProduct.IsSmallProduct,
                    StockOnHand = pStockOnHand,
                    NeverSold = pProduct.NeverSold,
                    IsSmallProduct = pProduct.IsSmallProduct,
                    IsRecipe = pProduct.IsRecipe,
                    OnlySoldSmallerUnits = pProduct.OnlySoldSmallerUnits,
                    MasterProductID = pProduct.MasterProductID,
                    CategoryID2 = pProduct.CategoryID2,
                    CategoryID3 = pProduct.CategoryID3,
                    CategoryID4 = pProduct.CategoryID4,
                    CategoryID5 = pProduct.CategoryID5,
                    IsPortioned = pProduct.IsPortioned,
                    PortionedProductID = pProduct.PortionedProductID,
                    SoldViaScale = pProduct.SoldViaScale,
                    SmallUnitsProductID = pProduct.SmallUnitsProductID,
                    IsBulkProduct = pProduct.IsBulkProduct,
                    MeasurementTypeID = pProduct.MeasurementTypeID,
                    SalesQuantity = pProduct.SalesQuantity,
                    ScaleProductID = pProduct.ScaleProductID,
                    RRP = pProduct.RRP,
                    SellingOptions = pProduct.SellingOptions,
                    CanBeSoldAsDouble = pProduct.CanBeSoldAsDouble,
                    PriceText = pPriceText,
                    BarCode = pProduct.BarCode,
                    ProductDisplay = productDisplay,
                    RateType = pRateType,
                    Price = string.IsNullOrEmpty(pPriceText) ? 0 : Convert.ToDecimal(pPriceText),
                    ReturnedType = salesProductType != null && salesProductType.IsReturnedCategory == true ? ReturnedTypes.Returned : ReturnedTypes.None,
                    QuickCharge = pProduct.QuickCharge
                };

                return model;
            }
            catch (Exception ex)
            {

                // A failure is logged and rethrown. In GetProducts it is logged and wrapped again
                // by that method's own catch block.
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.EXCEPTION, "Could not map product model to class: ", ex);
                throw new Exception("Could not map product model to class", ex);
            }
        }



        /// <summary>
        /// Gets the reservations un processed products.
        /// </summary>
        /// <param name="pReservationID">The p reservation ID.</param>
        /// <param name="pAccountID">The p account ID.</param>
        /// <param name="pContactID">The p contact ID.</param>
        /// <returns></returns>
        public static List<ReservationProductDetails> GetReservationsUnProcessedProducts(int pReservationID, int pAccountID, int pContactID)
        {
            // Delegates to SdhPosTab and returns its result unchanged.
            return SdhPosTab.GetResUnProcessedProducts(pReservationID, pAccountID, pContactID);
        }

    }
}
