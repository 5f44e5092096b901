/*
 * Venue-wide POS settings: currency symbol, default scale product and rate name, labels for three
 * child bands, debtor auto-invoicing from POS, the scale EAN code, the remote hosted POS address
 * and venue, and whether in-house table posting is enforced.
 */
namespace StandalonePOS.Models
{
    public class POSVenueModel
    {
        public string Name { get; set; }
        public int VenueID { get; set; }
        public bool PromptReason { get; set; }
        public bool AllocateSupervisorPaymentsToWaiter { get; set; }
        public string CurrencySymbol { get; set; }
        public int DefaultScaleProductID { get; set; }
        public int DefaultRateNameID { get; set; }
        public string Child1Text { get; set; }
        public string Child2Text { get; set; }
        public string Child3Text { get; set; }
        public bool AutoInvPostedDebtorsFromPOS { get; set; }
        public int ScaleEANCode { get; set; }
        public string ExpireValue { get; set; }
        public string RemotePOSHostedURL { get; set; }
        public int RemotePOSHostedVenueID { get; set; }
        public bool POSRemoteResPostCasualSales { get; set; }
        public string NightsBridgeBBID { get; set; }
        public bool EnforceInHouseTablePosting { get; set; }
    }
}
