namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The products of an order that go to one printer; stored as JSON in the print queue.
    /// </summary>
    public class POSProductsPerPrinter
    {
        public string mComment;
    }
}
