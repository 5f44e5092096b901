using Infrastructure.Common.Models;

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
    }
}
