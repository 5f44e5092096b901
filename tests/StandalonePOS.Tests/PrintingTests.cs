using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using POSSlipBuilder.Models;
using StandalonePOS.Controllers;
using StandalonePOS.Controllers.Slip_Controllers;
using StandalonePOS.Controllers.Slip_Controllers.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace StandalonePOS.Tests
{
    /// <summary>
    /// The slip queue and printing. Real prints go to the cups-pdf queues POSKitchen and POSBar that
    /// .ci/run adds; each writes its PDFs under /var/spool/cups-pdf/QUEUE, read back with pdftotext.
    /// </summary>
    public class PrintingTests
    {
        private static readonly string mNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        private readonly DateTime mStart = DateTime.Now;

        public PrintingTests()
        {
            TestDatabase.Create();
            // Terminal 3 prints on POSKitchen, terminal 4 on a printer that is not installed.
            TestDatabase.Exec(
                "INSERT INTO SdUsers (UserID, Firstname, Lastname) VALUES (1, 'Anna', 'Smith'), (2, 'Ben', 'Cole')",
                "INSERT INTO SdPosTerminals (PosTerminalID, VenueID, TerminalName, TerminalNo, Printer, PrintRaw, IsActive) VALUES " +
                "(3, 1, 'Bar Till', 'T1', 'POSKitchen', 0, 1), (4, 1, 'Patio Till', 'T2', 'POSNowhere', 0, 1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name) VALUES (1, 'Cash'), (2, 'Card')",
                "INSERT INTO SdPosTabs (PosTabID, Name, UserID, HeldByUserID, Closed, IsDeleted) VALUES (42, 'Table 7', 1, 1, 0, 0)",
                "INSERT INTO SdTransactions (PosTabID, ProductID, Quantity, Comments, Amount, IsPOSPrinted, DateCreated) VALUES " +
                "(42, 101, 2, 'Burger', 30, 0, '" + mNow + "'), (42, 201, 1, 'Beer', 5, 0, '" + mNow + "')");
        }

        private static int queueCount() => int.Parse(TestDatabase.Scalar("SELECT COUNT(*) FROM SlipQueue"));

        private static void clearPdfs(params string[] pPrinters)
        {
            foreach (string lPrinter in pPrinters)
                if (Directory.Exists("/var/spool/cups-pdf/" + lPrinter))
                    foreach (string lFile in Directory.GetFiles("/var/spool/cups-pdf/" + lPrinter))
                        File.Delete(lFile);
        }

        /// <summary>The text of the PDF the printer's queue wrote since the test started, waiting up to a minute for it.</summary>
        private string printedText(string pPrinter)
        {
            for (int i = 0; i < 120; i++, Thread.Sleep(500))
            {
                string lFile = Directory.Exists("/var/spool/cups-pdf/" + pPrinter)
                    ? Directory.GetFiles("/var/spool/cups-pdf/" + pPrinter, "*.pdf").FirstOrDefault(F => File.GetLastWriteTime(F) >= mStart) : null;
                if (lFile == null)
                    continue;
                var lRun = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + lFile + "\" -") { RedirectStandardOutput = true, RedirectStandardError = true });
                string lText = lRun.StandardOutput.ReadToEnd();
                lRun.WaitForExit();
                if (lRun.ExitCode == 0 && lText.Trim().Length > 0)
                    return lText;
            }
            throw new TimeoutException("No PDF from " + pPrinter);
        }

        private static POSPrintDetails order(params (int ProductID, string Printer)[] pProducts)
        {
            return new POSPrintDetails
            {
                PosTabId = 42, UserId = 1, ActiveUserID = 1, PosTerminalID = 3,
                PosTerminal = new SdhTerminalModel { PrintRaw = false },
                Trans = new List<SdhTransactionModel> { new SdhTransactionModel { TransactionID = 1 }, new SdhTransactionModel { TransactionID = 2 } },
                PosProductsPerPrinterList = pProducts.Select(P => new POSProductsPerPrinter { mPrinter = P.Printer, mProductIDs = new List<int> { P.ProductID } }).ToList(),
                TransactionListViewDetails = new List<PosTransactionListViewDetails>(),
                ReturnsStruct = new List<POSReturnStock>()
            };
        }

        [Fact]
        public void StandaloneOrder_PrintsOneSlipOnEachPrinter_ClearsTheQueue_AndMarksItsLinesPrinted()
        {
            clearPdfs("POSKitchen", "POSBar");
            var lOrder = order((101, "POSKitchen"), (201, "POSBar"));
            lOrder.PosProductsPerPrinterList[0].mComment = "Allergy: nuts";

            Assert.True(StandalonePrintingController.ProcessStandaloneSlips(lOrder));

            string lKitchen = printedText("POSKitchen"), lBar = printedText("POSBar");
            Assert.Contains("Table: Table 7", lKitchen);
            Assert.Contains("2 x Burger", lKitchen);
            Assert.Contains("Allergy: nuts", lKitchen);
            Assert.DoesNotContain("Beer", lKitchen);
            Assert.Contains("Table: Table 7", lBar);
            Assert.Contains("1 x Beer", lBar);
            Assert.DoesNotContain("Burger", lBar);
            Assert.Equal(0, queueCount());
            // The order marks its lines printed, in the background.
            string unprinted() => TestDatabase.Scalar("SELECT COUNT(*) FROM SdTransactions WHERE PosTabID=42 AND IsPOSPrinted=0");
            for (int i = 0; i < 50 && unprinted() != "0"; i++)
                Thread.Sleep(100);
            Assert.Equal("0", unprinted());
        }

        [Fact]
        public void StandaloneDocket_PrintsTheTablesLinesAndBalance()
        {
            clearPdfs("POSKitchen");
            TestDatabase.Exec("INSERT INTO SdTransactions (PosTabID, PaymentTypeID, Quantity, Comments, Amount) VALUES (42, 1, 1, 'Cash', -10)");

            Assert.True(StandalonePrintingController.ProcessStandaloneDockets(new DocketModel { PosTabID = 42, POSTerminalID = 3, UserID = 1, UserFirstName = "Anna", UserLastName = "Smith" }));

            string lText = printedText("POSKitchen");
            Assert.Contains("Table: Table 7", lText);
            Assert.Contains("Served by: Anna Smith", lText);
            Assert.Matches(@"2 x Burger\s+30\.00", lText);
            Assert.Matches(@"1 x Beer\s+5\.00", lText);
            Assert.Matches(@"Balance Due\s+25\.00", lText);
            Assert.Equal(0, queueCount());

            // A docket still pending for a printer that is not installed fails in the next run, though the new one prints.
            Assert.True(SlipDocketController.Process(new DocketModel { PosTabID = 42, POSTerminalID = 4, UserID = 1 }, true));
            Assert.False(StandalonePrintingController.ProcessStandaloneDockets(new DocketModel { PosTabID = 42, POSTerminalID = 3, UserID = 1 }));
            Assert.Contains("POSNowhere", TestDatabase.Scalar("SELECT FailureReason FROM SlipQueue"));
        }

        [Fact]
        public void Reprint_PrintsTheRequestedDocketOrDrawer_WhileOthersArePending()
        {
            clearPdfs("POSKitchen");
            string lLog = Path.Combine(Settings.Current.CashDrawerFolder, "POSKitchen.log");
            if (File.Exists(lLog))
                File.Delete(lLog);
            // An earlier job of each kind waits for the printer that is not installed.
            Assert.True(SlipDocketController.Process(new DocketModel { PosTabID = 42, POSTerminalID = 4, UserID = 1 }, true));
            Assert.True(CashDrawerController.Process(1, 4, true));
            Assert.True(SlipDocketController.Process(new DocketModel { PosTabID = 42, POSTerminalID = 3, UserID = 1 }, true));
            Assert.True(CashDrawerController.Process(1, 3, true));
            var lIDs = SlipQueueController.LoadAll().Select(Q => Q.QueueID).ToList();

            Assert.True(StandalonePrintingController.ReprintSlipFromQueue(lIDs[2]));
            Assert.True(StandalonePrintingController.ReprintSlipFromQueue(lIDs[3]));

            Assert.Contains("Table: Table 7", printedText("POSKitchen"));
            Assert.Single(File.ReadAllLines(lLog));
            Assert.Equal(lIDs.Take(2), SlipQueueController.LoadAll().Select(Q => Q.QueueID));
            Assert.Equal("0", TestDatabase.Scalar("SELECT COUNT(*) FROM SlipQueue WHERE FailureReason IS NOT NULL"));
        }

        [Fact]
        public void StandaloneCashupAndPayout_PrintFromTheirRows_AndLeaveNoJob()
        {
            clearPdfs("POSKitchen");
            TestDatabase.Exec(
                "UPDATE SdTransactions SET CashUpNumber=7",
                "INSERT INTO SdTransactions (PosTabID, PaymentTypeID, Amount, CashUpNumber) VALUES (42, 1, -20, 7), (42, 2, -15, 7), (43, 1, -99, 8)",
                "INSERT INTO SdCashupPayments (CashUpPaymentID, CashUpID, PaymentTypeID, Amount) VALUES (1, 7, 1, 18)",
                "INSERT INTO SXCashUps (LinkID, CashUpNumber, FloatReceived, Total, UserFloatAmount, ClosedToAccAmount, ClosedToResAmount, UserCashOnHand) " +
                "VALUES (1, 7, 100, 135, 100, 0, 0, 118)");

            Assert.True(StandalonePrintingController.ProcessStandaloneCashups(new CashupPrintingModel { CashupID = 7, UserID = 1, POSTerminalID = 3 }));

            string lText = printedText("POSKitchen");
            Assert.Contains("CASH UP 7", lText);
            Assert.Contains("User: Anna Smith", lText);
            Assert.Matches(@"Sales\s+35\.00", lText);
            Assert.Matches(@"Cash\s+20\.00", lText);
            Assert.Matches(@"Card\s+15\.00", lText);
            Assert.Matches(@"Takings\s+35\.00", lText);
            Assert.Matches(@"Cash\s+18\.00", lText);
            Assert.Matches(@"Cash On Hand\s+118\.00", lText);
            Assert.Matches(@"Total\s+135\.00", lText);
            Assert.Equal(0, queueCount());
            Assert.Contains("User Printed POS Cash Up 7", TestDatabase.Scalar("SELECT Description FROM SdActivities"));

            // A payout prints the same way and leaves no job behind.
            clearPdfs("POSKitchen");
            TestDatabase.Exec("INSERT INTO SdTransactions (UserID, PaymentTypeID, Amount, PayoutReason) VALUES (1, 20, 12.5, 'Window cleaner')");
            int lPayoutID = int.Parse(TestDatabase.Scalar("SELECT MAX(TransactionID) FROM SdTransactions"));
            Assert.True(StandalonePrintingController.ProcessStandalonePayouts(new PayoutPrintModel { UserID = 1, POSTerminalID = 3, TransactionsIDs = new List<int> { lPayoutID } }));
            Assert.Matches(@"Window cleaner\s+12\.50", printedText("POSKitchen"));
            Assert.Equal(0, queueCount());
        }

        [Fact]
        public void SlipForAPrinterNotInstalled_StaysQueuedWithItsFailureReason()
        {
            Assert.False(StandalonePrintingController.ProcessStandaloneSlips(order((101, "POSNowhere"))));

            Assert.Equal(1, queueCount());
            Assert.Contains("POSNowhere", TestDatabase.Scalar("SELECT FailureReason FROM SlipQueue"));

            // A reprint rebuilds the job from its row and fails the same way.
            int lQueueID = int.Parse(TestDatabase.Scalar("SELECT QueueID FROM SlipQueue"));
            TestDatabase.Exec("UPDATE SlipQueue SET FailureReason=NULL");
            Assert.False(StandalonePrintingController.ReprintSlipFromQueue(lQueueID));
            Assert.Contains("POSNowhere", TestDatabase.Scalar("SELECT FailureReason FROM SlipQueue"));
            Assert.False(StandalonePrintingController.ReprintSlipFromQueue(0));
        }

        [Fact]
        public void UpdatePOSPrinterQueue_DeletesPrintedJobs_AndFlagsFailedOnes()
        {
            for (int i = 0; i < 3; i++)
                Assert.True(CashDrawerController.Process(1, 3));
            var lIDs = SlipQueueController.LoadAll().Select(Q => Q.QueueID).ToList();

            Assert.True(SlipQueueController.UpdatePOSPrinterQueue(new List<UpdateQueueModel>
            {
                new UpdateQueueModel { QueueID = lIDs[0], Printed = false, FailureReason = "" },
                new UpdateQueueModel { QueueID = lIDs[1], Printed = false, FailureReason = "Out of paper" },
                new UpdateQueueModel { QueueID = lIDs[2], Printed = true, DocketData = new DocketConstructionData { PosTab = new SdhPosTabModel { PosTabID = 42 }, TableName = "Table 7", BalanceDue = 35, ActiveUserID = 1, SupervisorID = 2 } }
            }));

            var lQueue = SlipQueueController.GetPrintingQueue();
            Assert.Equal(new[] { "Error Printing Slip", "Out of paper" }, lQueue.Select(Q => Q.FailureReason));
            Assert.Equal("1", TestDatabase.Scalar("SELECT DocketPrintCount FROM SdPosTabs WHERE PosTabID=42"));
            Assert.Equal("Table : Table 7 - Docket Printed. Balance Due: 35.00 (Supervisor: Ben Cole)", TestDatabase.Scalar("SELECT Description FROM SdActivities WHERE Tag=42"));
            // A job already gone gives false.
            Assert.False(SlipQueueController.UpdatePOSPrinterQueue(new List<UpdateQueueModel> { new UpdateQueueModel { QueueID = lIDs[2], Printed = true } }));
        }

        [Fact]
        public void Queue_LoadsOnlyTheLastHour_AndEachPollKeepsStandaloneJobsApart()
        {
            Assert.True(SlipPayoutController.Process(new PayoutPrintModel { UserID = 1, POSTerminalID = 3, TransactionsIDs = new List<int> { 1 } }, true));
            Assert.True(CashDrawerController.Process(1, 4, false));
            Assert.True(SlipDocketController.Process(new DocketModel { PosTabID = 42, POSTerminalID = 3, UserID = 1 }, true));
            TestDatabase.Exec("INSERT INTO SlipQueue (SlipType, DateQueued, IsStandalone, IsCashDrawer, PrintRaw) VALUES " +
                              "(4, '" + DateTime.Now.AddMinutes(-61).ToString("yyyy-MM-dd HH:mm:ss.fff") + "', 1, 0, 1), " +
                              "(6, '" + DateTime.Now.AddMinutes(-61).ToString("yyyy-MM-dd HH:mm:ss.fff") + "', 0, 1, 0)");

            Assert.Equal(3, SlipQueueController.LoadAll().Count);
            Assert.Equal(SlipTypes.Payout, Assert.Single(SlipQueueController.GetSlipsToPrint(new List<string> { "POSKitchen" }, true)).SlipType);
            Assert.Empty(SlipQueueController.GetSlipsToPrint(new List<string> { "POSKitchen" }, false));
            Assert.Equal("POSNowhere", Assert.Single(SlipQueueController.GetCashDrawerItemsToOpen(false)).PrinterName);
            Assert.Empty(SlipQueueController.GetCashDrawerItemsToOpen(true));
            var lDocket = Assert.Single(SlipQueueController.GetFormattedDocketSlipsToPrint(true));
            Assert.Equal(("Table 7", 35m, "POSKitchen", 2), (lDocket.TableName, lDocket.BalanceDue, lDocket.PrinterName, lDocket.Lines.Count));

            // An invoice's docket lists the invoice's lines; a docket of no tab or invoice is dropped.
            TestDatabase.Exec("INSERT INTO SxInvoiceTransaction (InvoiceID, TransactionID) VALUES (5, 2)");
            Assert.True(SlipDocketController.Process(new DocketModel { InvoiceID = 5, POSTerminalID = 3 }));
            Assert.True(SlipDocketController.Process(new DocketModel { POSTerminalID = 3 }));
            lDocket = Assert.Single(SlipQueueController.GetFormattedDocketSlipsToPrint(false));
            Assert.Equal(("Table 7", 5m, "Beer"), (lDocket.TableName, lDocket.BalanceDue, Assert.Single(lDocket.Lines).Comments));
            Assert.Equal(6, queueCount());
        }

        [Fact]
        public void ServicePoll_BuildsEachSlipTypeUnderItsOtherName()
        {
            TestDatabase.Exec("INSERT INTO SdTransactions (UserID, PaymentTypeID, Amount, PayoutReason) VALUES (1, 20, 12.5, 'Window cleaner')",
                              "INSERT INTO SdTransactions (UserID, PaymentTypeID, Amount, CashUpNumber, DateCashedUp) VALUES " +
                              "(1, 1, -40, 5, '" + mNow + "'), (2, 2, -25, 6, '" + mNow + "'), (2, 2, -9, 6, '2020-01-01 10:00:00.000')");
            Assert.True(SlipPayoutController.Process(new PayoutPrintModel { UserID = 1, POSTerminalID = 3, TransactionsIDs = new List<int> { 3 } }));
            Assert.True(SlipCashupController.Process(new CashupPrintingModel { CashupID = 5, UserID = 1, POSTerminalID = 3 }));
            Assert.True(SlipCashupController.ProcessSummary(new CashupSummaryPrintingModel
            {
                POSTerminalID = 3, CMIsSummaryCashup = true, CMStartDate = DateTime.Today, CMEndDate = DateTime.Today, CMSummaryUserIDs = new List<int> { 1, 2 }
            }));
            // A job that yields no slip (an order without lines) is deleted.
            Assert.True(SlipOrderController.Process(new POSPrintDetails { PosTerminal = new SdhTerminalModel(), Trans = new List<SdhTransactionModel>(), IsVoid = true, ReturnsStruct = new List<POSReturnStock>() }));

            var lSlips = SlipQueueController.GetSlipsToPrint(new List<string> { "POSKitchen" }, false);

            Assert.Equal(new[] { SlipTypes.PayoutSlip, SlipTypes.CashupSlip, SlipTypes.SummaryCashupSlip }, lSlips.Select(S => S.SlipType));
            Assert.All(lSlips, S => Assert.Equal("POSKitchen", S.PrinterName));
            Assert.Matches(@"Window cleaner\s+12\.50", lSlips[0].SlipText);
            Assert.Matches(@"Total Paid Out\s+12\.50", lSlips[0].SlipText);
            Assert.Matches(@"Cash\s+40\.00", lSlips[1].SlipText);
            Assert.Matches(@"Anna Smith\n\s*Cash\s+40\.00[\s\S]*Ben Cole\n\s*Card\s+25\.00\n", lSlips[2].SlipText.Replace("\r", ""));
            Assert.Equal(3, queueCount());
        }

        [Fact]
        public void CashDrawer_OpensTheTerminalsPrinter_AndRecordsIt()
        {
            string lLog = Path.Combine(Settings.Current.CashDrawerFolder, "POSKitchen.log");
            if (File.Exists(lLog))
                File.Delete(lLog);

            Assert.True(StandalonePrintingController.ProcessStandaloneCashDrawers(1, 3));
            Assert.Single(File.ReadAllLines(lLog));
            Assert.Equal(0, queueCount());

            // A drawer on a printer that is not installed fails and keeps its job.
            Assert.False(StandalonePrintingController.ProcessStandaloneCashDrawers(1, 4));
            Assert.Contains("POSNowhere", TestDatabase.Scalar("SELECT FailureReason FROM SlipQueue WHERE IsStandalone=1"));
            // That drawer fails again in the next run, though the new one opens.
            Assert.False(StandalonePrintingController.ProcessStandaloneCashDrawers(1, 3));
        }

        [Fact]
        public void QueueDisplay_NamesEachJobsTableAndUser_AndACashupHasNoTable()
        {
            Assert.True(SlipOrderController.Process(order((101, "POSKitchen"))));
            Assert.True(SlipCashupController.Process(new CashupPrintingModel { CashupID = 7, UserID = 9, POSTerminalID = 3 }));

            var lDisplay = SlipQueueDisplayController.GetPrintingQueueDisplay();

            Assert.Equal(("Table 7", "Anna Smith", SlipTypes.Order), (lDisplay[0].TableName, lDisplay[0].UserName, lDisplay[0].SlipType));
            Assert.Equal((null, "", SlipTypes.Cashup), (lDisplay[1].TableName, lDisplay[1].UserName, lDisplay[1].SlipType));
        }
    }
}
