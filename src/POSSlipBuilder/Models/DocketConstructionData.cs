using Infrastructure.Common.Models;
using System.Collections.Generic;

namespace POSSlipBuilder.Models
{
    /// <summary>
    /// What a formatted docket is built from, with the queue job it came from.
    /// </summary>
    public class DocketConstructionData
    {
        public int SlipQueueID { get; set; }
        public SdhPosTabModel PosTab { get; set; }
        public string TableName { get; set; }
        public decimal BalanceDue { get; set; }
        public int ActiveUserID { get; set; }
        public int SupervisorID { get; set; }
        /// <summary>The terminal's printer the docket prints on.</summary>
        public string PrinterName { get; set; }
        /// <summary>The waiter named on the docket.</summary>
        public string UserName { get; set; }
        /// <summary>The docket's lines (Quantity, Comments, Amount).</summary>
        public List<SdhTransactionModel> Lines { get; set; }
    }
}
