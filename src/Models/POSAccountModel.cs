using System.ComponentModel.DataAnnotations;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Account settings; the PosAcc fields hold how POS prices are worked out for this account.
    /// </summary>
    public class POSAccountModel
    {
        public int AccountID { get; set; }
        public int AccountTypeID { get; set; }
        public string Name { get; set; }
        public bool Taxed { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// float, unlike the decimal money fields in PosAccountsListModel.
        /// </summary>
        public float DepositPerc { get; set; }
        public bool ExcludeGratuities { get; set; }
        public bool BlockPos { get; set; }
        public bool IsDebtor { get; set; }
        public bool PosAccIsActive { get; set; }
        public int PosAccRateNameID { get; set; }
        public bool PosAccUseCostPrice { get; set; }
        public double PosAccPercIncrement { get; set; }
    }
    /// <summary>
    /// Account balances for POS selection; the Daily fields repeat the credit checks for a single
    /// day.
    /// </summary>
    public class PosAccountsListModel
    {
        public string AccountNumber { get; set; }
        public string Name { get; set; }
        public int AccountID { get; set; }
        public decimal CreditLimit { get; set; }
        public decimal BalanceAvail { get; set; }
        public decimal TotalAvail { get; set; }
        public bool HasCreditLimit { get; set; }
        public decimal DailyCreditLimit { get; set; }
        public decimal DailyBalanceAvail { get; set; }
        public decimal DailyTotalAvail { get; set; }
        public bool DailyHasCreditLimit { get; set; }
    }
}
