/*
 * Print result for one queue row, sent to UpdatePOSPrinterQueue to delete the row or record its
 * failure.
 */
using Infrastructure.Common.Enums;
using POSSlipBuilder.Models;

namespace StandalonePOS.Controllers.Slip_Controllers.Models
{
    public class UpdateQueueModel
    {
        public int QueueID { get; set; }
        public bool Printed { get; set; }
        public string FailureReason { get; set; }
        /// <summary>
        /// Set only for dockets; when present, a successful print is also logged and the docket's
        /// print count is updated.
        /// </summary>
        public DocketConstructionData DocketData { get; set; }
    }
}
