using Infrastructure.Common.Models;

namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// A card payment or refund to run on a payment device.
    /// </summary>
    public class DevicePaymentData
    {
        public decimal Amount { get; set; }
        /// <summary>A CardType value.</summary>
        public int DeviceTransactionType { get; set; }
        public int PaymentDeviceID { get; set; }
        public int PosTerminalID { get; set; }
        public string TransactionReference { get; set; }
        public int UserID { get; set; }
        public int ReservationID { get; set; }
        public int PosTabID { get; set; }
        public int AccountID { get; set; }
        public SdhTransactionModel TransactionData { get; set; }
        public string RefundTransactionReference { get; set; }
    }

    /// <summary>
    /// What the payment device answered.
    /// </summary>
    public class DevicePaymentResponse
    {
        public bool Successful { get; set; }
        public string TransactionResultMessage { get; set; }
        public string TransactionComment { get; set; }
        public string TransactionReference { get; set; }
    }

    /// <summary>
    /// A card payment as the device knows it; DeviceProvider 0 none, 1 PayWay, 2 XPIM.
    /// </summary>
    public class DevicePaymentInfo
    {
        public int PaymentDeviceID { get; set; }
        public int DeviceProvider { get; set; }
        public double AmountTotal { get; set; }
        public string TR { get; set; }
    }

    /// <summary>
    /// A payment device chosen for a payment.
    /// </summary>
    public class PaymentDevice
    {
        public int DeviceID { get; set; }
    }
}
