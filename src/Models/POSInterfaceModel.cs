using System;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Per-venue settings for external interfaces, grouped by region.
    /// </summary>
    public class POSInterfaceModel
    {
        public int VenueID { get; set; }
        public int EstID { get; set; }

        #region Property CRSSEARCH
        public bool CRSSync { get; set; }
        public string CRSAddress { get; set; }
        public int CRSTimerSpeed { get; set; }
        #endregion

        #region Property ESD
        public bool ESDActive { get; set; }
        public int ESDDeviceID { get; set; }
        public string ESDHostName { get; set; }
        /// <summary>
        /// Nullable, so no port can be told apart from port 0.
        /// </summary>
        public int? ESDPort { get; set; }
        public string ESDPosSerialNumber { get; set; }
        public string ESDPosVendor { get; set; }
        public DateTime ESDStartDate { get; set; }
        public string ESDTerminalID { get; set; }
        public string ESDPortName { get; set; }
        public string ThirdPartyServer { get; set; }
        public string ESDCurrency { get; set; }
        #endregion
    }
}
