using System.Collections.Generic;

namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The products of an order that go to one printer; stored as JSON in the print queue.
    /// </summary>
    public class POSProductsPerPrinter
    {
        /// <summary>The printer the slip goes to.</summary>
        public string mPrinter;
        /// <summary>The products of the order printed on it.</summary>
        public List<int> mProductIDs;
        /// <summary>A message printed at the foot of the slip.</summary>
        public string mComment;
    }
}
