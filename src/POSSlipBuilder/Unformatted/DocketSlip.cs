using System;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// Records what happens when a docket is printed.
    /// </summary>
    public static partial class DocketSlip
    {
        /// <summary>Logs that a tab's docket was printed.</summary>
        public static void LogDocketPrint(int pPosTabID, string pTableName, decimal pBalanceDue, int pActiveUserID, int pSupervisorID) => throw new NotImplementedException("TODO");

        /// <summary>Counts a docket print of a tab.</summary>
        public static void UpdateDocketPrintCount(int pPosTabID, bool pFlag) => throw new NotImplementedException("TODO");
    }
}
