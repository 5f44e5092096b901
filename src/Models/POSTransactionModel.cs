/*
 * One POS transaction line: description, quantity, unit price and total, plus links to a modifier
 * transaction, payment type, expense type, levy and rate rule. It also carries plate-control
 * flags, selling options, a process message and the returned-type result.
 */
using Infrastructure.Common.Enums;
using System;

namespace StandalonePOS.Models
{
    public class POSTransactionModel
    {
        public int TransactionID { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// With decimal, 3 × 0.10 gives exactly 0.30, where a binary floating-point type would give
        /// an approximation.
        /// </summary>
        public decimal UnitPrice { get; set; } //MPT-2214 change it to decimal to avoid rounding issues
        public decimal Total { get; set; }     //MPT-2214 change it to decimal to avoid rounding issues
        public DateTime DateCreated { get; set; }
        public bool IsPOSPrinted { get; set; }
        public int Modifier_TransactionID { get; set; }
        public bool PlateControlled { get; set; }
        public bool HasBeenPlated { get; set; }
        public int PaymentTypeID { get; set; }
        public int ExpenseTypeID { get; set; }
        public int LevyID { get; set; }
        public string SellingOptions { get; set; }
        public int PosRateRuleID { get; set; }
        public string ProcessMessage { get; set; }
        public ReturnedTypes ReturnedType { get; set; }
        public int POSRateRuleTransactionID { get; set; }
    }
}
