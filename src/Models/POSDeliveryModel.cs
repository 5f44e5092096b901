using Infrastructure.Common.Structs;
using Infrastructure.Common.Structs.PosStructs;
using System;

namespace StandalonePOS.Models
{
    /// <summary>
    /// Delivery details for a POS tab; Contact holds the same contact in full where ContactID is
    /// only its ID.
    /// </summary>
    public class POSDeliveryModel
    {
        public int DeliveryID { get; set; }
        public int PosTabID { get; set; }
        public int ContactID { get; set; }
        public DateTime DateCreated { get; set; }
        public string SpecialRequirements { get; set; }

        /// <summary>
        /// DeliveryContact type that is defined in <see cref="DeliveryContact"/>
        /// </summary>
        public DeliveryContact Contact { get; set; }
    }
}
