using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Structs;
using Infrastructure.Common.Utilities;
using StandalonePOS.Controllers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace StandalonePOS.Tests
{
    public class PaymentTests : IDisposable
    {
        public PaymentTests()
        {
            TestDatabase.Create();
            // Devices: 1 PayWay, 2 XPIM, 3 PayWay Net, 4 an unknown provider, 5 a PayBay (SafeCharge) device.
            TestDatabase.Exec("INSERT INTO SdUsers (UserID, Firstname, Lastname, IsActive) VALUES (1, 'Ann', 'Lee', 1)",
                "INSERT INTO SdPosTerminals (PosTerminalID, VenueID, TerminalName, TerminalNo, IsActive) VALUES (1, 1, 'Bar', 'T1', 1)",
                "INSERT INTO SdPosTabs (PosTabID, UserID) VALUES (42, 1), (43, 1), (44, 1), (45, 1)",
                "INSERT INTO SdlPaymentTypes (PaymentTypeID, Name, Description, IsActive) VALUES (1, 'Cash', 'Cash', 1), (2, 'Card', 'Card', 1), (21, 'EFT', 'EFT Device Refund', 1)",
                "INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, Description, IsActive) VALUES (26, 'Gratuity', 'Gratuity', 1)",
                "INSERT INTO PaymentDevices (PaymentDeviceID, Name, ModelID, DeviceType, IsActive) VALUES (1, 'PayWay', 1, 0, 1), (2, 'XPIM', 2, 0, 1), " +
                "(3, 'PayWay Net', 3, 0, 1), (4, 'Other', 9, 0, 1), (5, 'SafeCharge', 0, 2, 1)");
        }

        public void Dispose() => Settings.Current.CardTerminalDeclines = false;

        private static POSPaymentStruct payment(int pTabID, int pTypeID, int pDeviceID, decimal pTendered, decimal pChange) => new POSPaymentStruct
        {
            PosTabID = pTabID, PaymentTypeID = pTypeID, Tendered = pTendered, Change = pChange, Description = pTypeID == 1 ? "Cash" : "Card",
            PosTerminalID = "T1", PaymentDeviceID = pDeviceID, PosTabUserID = 1
        };

        /// <summary>The columns of the first SdTransactions row pWhere selects, joined by '|'.</summary>
        private static string line(string pColumns, string pWhere)
        {
            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
            {
                lDB.CreateCommand("SELECT " + pColumns + " FROM SdTransactions WHERE " + pWhere);
                using (var lReader = lDB.ExecuteReader())
                    return lReader.Read() ? string.Join("|", Enumerable.Range(0, lReader.FieldCount).Select(i => lDB.SQLGetString(lReader, i))) : "";
            }
        }

        [Fact]
        public async Task AddPOSPayment_Cash_SavesTenderedLessChangeAsNegativeIncome_AndEditChangesItsType()
        {
            var lResult = await TransactionsController.AddPOSPayment(payment(42, 1, 0, 50, 5), 1);

            Assert.Equal((true, ""), (lResult.Result, lResult.ResponseMessage));
            Assert.Equal("-45|1|5", line("Amount, PaymentTypeID, CashChangeAmount", "PosTabID = 42"));

            int lTranID = int.Parse(line("TransactionID", "PosTabID = 42"));
            Assert.True(TransactionsController.EditPosPaymentTransaction(lTranID, 2, 42, 1));
            Assert.Equal("2", line("PaymentTypeID", "TransactionID = " + lTranID));
            // An unknown payment type is refused with a wrapped exception.
            Assert.Throws<Exception>(() => TransactionsController.EditPosPaymentTransaction(lTranID, 99, 42, 1));
        }

        [Fact]
        public async Task AddPOSPayment_Card_EachProviderChargesThroughItsDevice_AnUnknownOneIsRefused()
        {
            // PayWay, XPIM and PayWay Net: the terminal saves the line with its card reference.
            for (int lDevice = 1; lDevice <= 3; lDevice++)
            {
                var lResult = await TransactionsController.AddPOSPayment(payment(41 + lDevice, 2, lDevice, 45, 0), 1);
                Assert.Equal((true, "Approved"), (lResult.Result, lResult.ResponseMessage));
                Assert.Equal("-45|" + lDevice, line("Amount, PaymentDeviceID", "PosTabID = " + (41 + lDevice)));
                var lCheck = TransactionsController.DoRefundCheck(int.Parse(line("TransactionID", "PosTabID = " + (41 + lDevice))));
                Assert.Equal((true, 45m, lDevice), (lCheck.CanRefund, lCheck.AvailableToRefund, lCheck.RefundDeviceID));
            }
            Assert.StartsWith("1-T42-", line("CreditCardReference", "PosTabID = 42"));

            var lUnknown = await TransactionsController.AddPOSPayment(payment(45, 2, 4, 45, 0), 1);
            Assert.Equal((false, "Unable to determine Card Device Provider"), (lUnknown.Result, lUnknown.ResponseMessage));

            // PayBay charges the tendered 50 here: 45 is the payment and the 5 change a gratuity.
            var lPayBay = await TransactionsController.AddPOSPayment(payment(45, 2, 5, 50, 5), 1);
            Assert.True(lPayBay.Result);
            Assert.Equal("-45|5", line("SUM(CASE WHEN ExpenseTypeID = 26 THEN 0 ELSE Amount END), SUM(CASE WHEN ExpenseTypeID = 26 THEN Amount ELSE 0 END)", "PosTabID = 45"));
            // The payment keeps the gateway's transaction ID as its card reference.
            Assert.StartsWith("PB5-", line("CreditCardReference", "PosTabID = 45 AND IsIncome = 1"));
        }

        [Fact]
        public async Task AddPOSPayment_DeclinedCard_SavesNothing()
        {
            Settings.Current.CardTerminalDeclines = true;

            var lDevice = await TransactionsController.AddPOSPayment(payment(42, 2, 1, 45, 0), 1);
            var lPayBay = await TransactionsController.AddPOSPayment(payment(42, 2, 5, 45, 0), 1);

            Assert.Equal((false, "Declined"), (lDevice.Result, lDevice.ResponseMessage));
            Assert.Equal((false, "Could not process credit card transaction !"), (lPayBay.Result, lPayBay.ResponseMessage));
            Assert.Equal("0", line("COUNT(*)", "PosTabID = 42"));
        }

        [Fact]
        public void AddPOSRefund_SavesAPlainRefund_ButNotOfZero()
        {
            var lRefund = new POSRefundStruct { Amount = -20, PosTabID = 42, PosTerminalID = "T1", PaymentTypeID = 1, ActiveUserID = 1 };

            Assert.True(TransactionsController.AddPOSRefund(lRefund));
            Assert.Equal("-20|1|Cash", line("Amount, PaymentTypeID, Comments", "PosTabID = 42"));

            lRefund.Amount = 0;
            Assert.False(TransactionsController.AddPOSRefund(lRefund));
            Assert.Equal("1", line("COUNT(*)", "PosTabID = 42"));
        }

        [Fact]
        public async Task AddPOSDeviceRefund_RefundsPartOfACardPayment_NotMoreThanItWas()
        {
            await TransactionsController.AddPOSPayment(payment(42, 2, 2, 50, 0), 1);
            int lTranID = int.Parse(line("TransactionID", "PosTabID = 42"));
            var lCheck = TransactionsController.DoRefundCheck(lTranID);
            var lRefund = new DevicePaymentData { Amount = -60, PaymentDeviceID = lCheck.RefundDeviceID, PosTerminalID = 1, UserID = 1, PosTabID = 42, RefundTransactionReference = lCheck.RefundCCReference };

            Assert.Equal("Cannot Refund more than original payment", TransactionsController.AddPOSDeviceRefund(lRefund).ResponseMessage);

            lRefund.Amount = -20;
            var lResult = TransactionsController.AddPOSDeviceRefund(lRefund);
            Assert.Equal((true, "Refund Successful"), (lResult.Result, lResult.ResponseMessage));
            Assert.Equal("-20|21|" + lTranID, line("Amount, PaymentTypeID, RefundID", "RefundID > 0"));

            // The refundable balance is what is left; once it is all refunded, no more can be.
            Assert.Equal((true, 30m), (TransactionsController.DoRefundCheck(lTranID).CanRefund, TransactionsController.DoRefundCheck(lTranID).AvailableToRefund));
            lRefund.Amount = -30;
            Assert.True(TransactionsController.AddPOSDeviceRefund(lRefund).Result);
            Assert.Equal((false, 0m), (TransactionsController.DoRefundCheck(lTranID).CanRefund, TransactionsController.DoRefundCheck(lTranID).AvailableToRefund));

            // PayWay refunds under a reference of the venue, the table and the time.
            await TransactionsController.AddPOSPayment(payment(44, 2, 1, 40, 0), 1);
            int lPayWayID = int.Parse(line("TransactionID", "PosTabID = 44"));
            var lPayWay = TransactionsController.DoRefundCheck(lPayWayID);
            Assert.True(TransactionsController.AddPOSDeviceRefund(new DevicePaymentData { Amount = -40, PaymentDeviceID = lPayWay.RefundDeviceID, PosTerminalID = 1, UserID = 1, PosTabID = 44, RefundTransactionReference = lPayWay.RefundCCReference }).Result);
            Assert.StartsWith("-40|1-T44-", line("Amount, CreditCardReference", "RefundID = " + lPayWayID));
            // PayWay Net refunds as PayWay does, sending the amount in cents.
            await TransactionsController.AddPOSPayment(payment(43, 2, 3, 40, 0), 1);
            int lNetID = int.Parse(line("TransactionID", "PosTabID = 43"));
            var lNet = TransactionsController.DoRefundCheck(lNetID);
            Assert.True(TransactionsController.AddPOSDeviceRefund(new DevicePaymentData { Amount = -40, PaymentDeviceID = lNet.RefundDeviceID, PosTerminalID = 1, UserID = 1, PosTabID = 43, RefundTransactionReference = lNet.RefundCCReference }).Result);
            string lNetRef = line("CreditCardReference", "RefundID = " + lNetID);
            Assert.Equal((true, 40d), (lNetRef.StartsWith("1-T43-"), PaymentDevices.Entry.GetDevicePaymentInfo(lNetRef).AmountTotal));

            // A card line the terminal never approved has no device provider.
            TestDatabase.Exec("INSERT INTO SdTransactions (PosTabID, Amount, CreditCardReference, IsIncome) VALUES (43, -10, 'X1', 1)");
            lRefund.RefundTransactionReference = "X1";
            Assert.Equal("Payment type not supported for this action", TransactionsController.AddPOSDeviceRefund(lRefund).ResponseMessage);
        }
    }
}
