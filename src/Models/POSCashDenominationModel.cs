using System.ComponentModel.DataAnnotations;

namespace StandalonePOS.Models
{
    /// <summary>
    /// A note or coin value for cash counts; the type is an int code.
    /// </summary>
    public class POSCashDenominationModel
    {
        public int CashDenominationID { get; set; }
        public decimal Value { get; set; }
        public int CashDenominationType { get; set; }
        public bool IsActive { get; set; }
    }
}
