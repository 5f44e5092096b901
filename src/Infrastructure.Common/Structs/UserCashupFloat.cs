namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// A user's float and cash on hand at one cashup.
    /// </summary>
    public class UserCashupFloat
    {
        public int CashUpNumber { get; set; }
        public decimal FloatReceived { get; set; }
        public decimal Total { get; set; }
        public decimal UserFloatAmount { get; set; }
        public decimal ClosedToAccAmount { get; set; }
        public decimal ClosedToResAmount { get; set; }
        public decimal UserCashOnHand { get; set; }
    }
}
