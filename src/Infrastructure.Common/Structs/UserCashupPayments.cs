namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The amount a cashup took in one payment type.
    /// </summary>
    public class UserCashupPayments
    {
        public int CashupID { get; set; }
        public int PaymentTypeID { get; set; }
        public decimal Amount { get; set; }
    }
}
