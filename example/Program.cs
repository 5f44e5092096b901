// The library's example, as a POS front end uses it on a new terminal: it creates the terminal's
// database from the schema, syncs the venue's master data down from the hosted server, logs the
// user in, opens a table, charges two products, prints the order slip, takes a cash payment,
// closes the table and syncs it up. Each step prints what its call gave back.
// Start the hosted-server stand-in first (README), then:
//     dotnet run --project example -- http://127.0.0.1:5000
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using SdlUtils;
using StandalonePOS.Controllers;
using StandalonePOS.Controllers.Slip_Controllers;
using StandalonePOS.Controllers.SyncControllers;
using StandalonePOS.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace StandalonePOS.Example
{
    public static class Program
    {
        /// <summary>The POS password of the venue's user (stubs/HostedServer/SeedVenue.sql).</summary>
        private const string cPassword = "1234";

        public static async Task Main(string[] pArgs)
        {
            string lHostedURL = pArgs.Length > 0 ? pArgs[0] : "http://127.0.0.1:5000";

            // 1. The settings (StandalonePOS.json beside the program) name the terminal's database;
            // it is made new from the schema on each run, beside the program.
            _ = Settings.Current;
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            string lFile = Convert.ToString(new DbConnectionStringBuilder { ConnectionString = Settings.Current.ConnectionString }["Data Source"]);
            foreach (string lOld in new[] { "", "-wal", "-shm" })
                File.Delete(lFile + lOld);
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                lDB.CreateCommand(File.ReadAllText("StandalonePOS.sql"));
                lDB.ExecuteNonQuery();
            }
            show(true, "1. New terminal database " + Path.GetFullPath(lFile) + " from the schema: " + UsersController.LoadAll(true).Count + " users, " +
                SdlCache.Products.Count + " products");

            bool lSynced = await SyncDown.SyncDownLocal.SyncData(lHostedURL);
            show(lSynced, "2. Sync down from " + lHostedURL + ": " + lSynced + "; venue '" + SdlCache.ActiveVenue?.Name + "', " +
                UsersController.LoadAll(true).Count + " users, " + TerminalsController.GetTerminals().Count + " terminals, " +
                SdlCache.Products.Count + " products, payment types " + string.Join("/", PaymentTypesController.GetPOSPaymentTypes().Select(p => p.Name)));

            // 3. The POS signs a user in by password alone.
            POSLoginSessionModel lSession = AuthController.GetStandaloneLogin(Settings.Current.VenueID, cPassword);
            int lUserID = lSession.SessionLordaliaUserID;
            show(lUserID > 0, "3. Login with password " + cPassword + ": " + lSession.SessionStatus + ", user " + lUserID + " " +
                UsersController.GetUser(lUserID)?.Firstname + ", role " + lSession.Role + ", session " + lSession.SessionToken);

            // 4. This terminal is the venue's one terminal.
            POSTerminalModel lTerminal = TerminalsController.GetTerminals().First();
            CreateTableStruct lTable = TablesController.CreateTable(new SdhPosTabModel { Name = "Table 1", Covers = 2, UserID = lUserID, OpenTerminalID = lTerminal.TerminalNo }, false, lUserID);
            int lTabID = lTable.Table.PosTabID;
            show(lTable.Response, "4. Open 'Table 1' on terminal " + lTerminal.TerminalNo + ": " + lTable.Response + ", PosTabID " + lTabID + " " + lTable.ResponseMsg);

            // 5. The products the terminal shows, at today's prices; each is charged from the storage
            // area of its category on this terminal.
            var lTransIDs = new List<int>();
            foreach (POSProductModel lProduct in ProductsController.GetProducts(lTerminal.PosTerminalID, -1, true))
            {
                CategoryStoragePrinter lArea = lTerminal.CategoryStoragePrinterList.First(c => c.CategoryID == lProduct.SelectedProductTypeID);
                var lCharge = TransactionsController.ChargePOSTransactionProduct(new POSProductChargeStruct
                {
                    ProductID = lProduct.ProductID, Product = new SdhProductModel { ProductID = lProduct.ProductID, Description = lProduct.Description },
                    CategoryID = lProduct.SelectedProductTypeID, PosTabID = lTabID, Qty = 1, Price = lProduct.Price, TranComment = "",
                    StorageAreaID = lArea.StorageAreaID, ActiveUserID = lUserID,
                    Terminal = new POSChargeTerminal { PosterminalID = lTerminal.PosTerminalID, TerminalNo = lTerminal.TerminalNo, RateNameID = -1 }
                });
                lTransIDs.Add(lCharge.TransID);
                POSTransactionModel lLine = lCharge.Transactions.FirstOrDefault();
                show(lCharge.Saved, "5. Charge " + lProduct.Name + " at " + lProduct.Price.ToString("0.00") + ": saved " + lCharge.Saved + ", line " + lCharge.TransID +
                    " '" + lLine?.Description + "' " + lLine?.Quantity + " x " + lLine?.UnitPrice.ToString("0.00") + ", tax " + TransactionsController.LoadPOSTransaction1(lCharge.TransID).Tax1.ToString("0.00"));
            }

            // 6. The order slip goes to each category's printer on this terminal, through the slip queue.
            List<SdhTransactionModel> lLines = TransactionsController.GetPOSTransactions(lTransIDs);
            List<POSProductsPerPrinter> lPrinters = lTerminal.CategoryStoragePrinterList.GroupBy(c => c.Printer).Select(g => new POSProductsPerPrinter
            {
                mPrinter = g.Key, mProductIDs = lLines.Where(t => g.Any(c => c.CategoryID == t.CategoryID)).Select(t => t.ProductID).ToList()
            }).ToList();
            bool lPrinted = StandalonePrintingController.ProcessStandaloneSlips(new POSPrintDetails
            {
                PosTabId = lTabID, UserId = lUserID, ActiveUserID = lUserID, PosTerminalID = lTerminal.PosTerminalID,
                PosTerminal = SdhTerminal.Load(lTerminal.PosTerminalID), Trans = lLines, PosProductsPerPrinterList = lPrinters,
                TransactionListViewDetails = new List<PosTransactionListViewDetails>(), ReturnsStruct = new List<POSReturnStock>()
            });
            show(lPrinted, "6. Order slip of " + lLines.Count + " lines to " + string.Join(", ", lPrinters.Select(p => p.mPrinter)) + ": printed " + lPrinted);

            // 7. Cash for the balance, tendered in fifties.
            decimal lBalance = TablesController.GetTabBalanceFromDatabase(lTabID);
            decimal lTendered = Math.Ceiling(lBalance / 50) * 50;
            POSPaymentTypeModel lCash = PaymentTypesController.GetPOSPaymentTypes().First(p => p.Name == "Cash");
            POSResponseStruct lPaid = await TransactionsController.AddPOSPayment(new POSPaymentStruct
            {
                PosTabID = lTabID, PaymentTypeID = lCash.PaymentTypeID, Description = lCash.Description, Tendered = lTendered, Change = lTendered - lBalance,
                PosTerminalID = lTerminal.TerminalNo, PosTabUserID = lUserID
            }, lUserID);
            show(lPaid.Result, "7. Cash payment of " + lBalance.ToString("0.00") + " (" + lTendered.ToString("0.00") + " tendered, " + (lTendered - lBalance).ToString("0.00") +
                " change): " + lPaid.Result + ", balance now " + TablesController.GetTabBalanceFromDatabase(lTabID).ToString("0.00") + " " + lPaid.ResponseMessage);

            // 8. A table at zero balance may close; closing it saves its invoice.
            bool lMayClose = TablesController.MayCloseTable(lTabID);
            TableSaveStruct lClosed = await TablesController.CloseTable(TablesController.Load(lTabID), lUserID, " - Closed", "", true);
            show(lMayClose && lClosed.Saved, "8. Close the table: may close " + lMayClose + ", saved " + lClosed.Saved + ", invoice " + lClosed.InvoiceID);

            // 9. The closed table goes up to the hosted server, which stamps it synced.
            bool lSyncedUp = await SyncUp.SyncUpLocal.SyncTableData(lHostedURL, lTabID);
            show(lSyncedUp, "9. Sync the table up to " + lHostedURL + ": " + lSyncedUp + ", synced at " + TablesController.Load(lTabID).PosSyncedDate.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>Prints a step's line; a step that failed ends the example.</summary>
        private static void show(bool pDone, string pLine)
        {
            Console.WriteLine(pLine);
            if (!pDone)
                Environment.Exit(1);
        }
    }
}
