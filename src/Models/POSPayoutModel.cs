using System;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Cash paid out of a till by a user; Closed marks whether it has been settled.
    /// </summary>
    public class POSPayoutModel
    {
        public int TransactionID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public DateTime DateCreated { get; set; }
        public decimal Amount { get; set; }
        public string PayoutReason { get; set; }
        public string TableName { get; set; }
        public bool Closed { get; set; }
    }
}
