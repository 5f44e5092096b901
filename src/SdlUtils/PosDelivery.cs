using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Takeout deliveries (SdPosDeliveries).
    /// </summary>
    public static partial class PosDelivery
    {
        /// <summary>The contact a delivery goes to.</summary>
        public static DeliveryContact GetDeliveryContact(int pContactID) => throw new NotImplementedException("TODO");

        /// <summary>Earlier special requirements texts.</summary>
        public static List<string> GetPreviousPOSDeliveryTexts(int pDeliveryID) => throw new NotImplementedException("TODO");

        /// <summary>A tab's delivery; an object even when there is none.</summary>
        public static PosDeliveryModel LoadByPosTabID(int pPosTabID) => throw new NotImplementedException("TODO");

        /// <summary>Contacts that match the criteria.</summary>
        public static List<DeliveryContact> PosDeliverySearchContact(ContactSearchCriteria pCriteria) => throw new NotImplementedException("TODO");

        /// <summary>Saves a delivery and returns its ID.</summary>
        public static int Save2(PosDeliveryModel pDelivery, int pUserID) => throw new NotImplementedException("TODO");
    }
}
