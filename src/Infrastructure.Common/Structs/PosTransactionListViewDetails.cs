namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// One order line as the POS shows it; stored as JSON in the print queue.
    /// </summary>
    public class PosTransactionListViewDetails
    {
    }
}
