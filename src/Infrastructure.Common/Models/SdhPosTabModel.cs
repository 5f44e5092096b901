using System;
using System.Collections.Generic;

namespace Infrastructure.Common.Models
{
    /// <summary>
    /// One row of SdPosTabs: a POS table or tab, open or closed.
    /// </summary>
    public class SdhPosTabModel
    {
        public int AccountID { get; set; }
        public string BuyerAddress { get; set; }
        public string BuyerLPONumber { get; set; }
        public string BuyerRegName { get; set; }
        public string BuyerTaxAccName { get; set; }
        public string BuyerTPIN { get; set; }
        public bool Closed { get; set; }
        public DateTime Closed_Date { get; set; }
        public int Closed_UserID { get; set; }
        public int ContactID { get; set; }
        public int Covers { get; set; }
        public DateTime DateCreated { get; set; }
        public int ExternalAccountID { get; set; }
        public int ExternalReservationID { get; set; }
        public int ExternalResContactID { get; set; }
        public int ExternalResAccountID { get; set; }
        public int HeldByUserID { get; set; }
        public bool IsDeleted { get; set; }
        public string Name { get; set; }
        public int OnlineOrderID { get; set; }
        public string OpenTerminalID { get; set; }
        public DateTime PosSyncedDate { get; set; }
        public int PosTabID { get; set; }
        public List<int> Rooms { get; set; }
        public bool Saved { get; set; }
        public List<int> SeparatorIndexes { get; set; }
        public int StandalonePosTabID { get; set; }
        public int UserID { get; set; }

        // Read only by the NightsBridge post log.
        public int VenueID { get; set; }
        public string ExternalConfirmationNumber { get; set; }
        public int EmployeeID { get; set; }
        public int EmployeeID1 { get; set; }
        public int LocationID { get; set; }
        public int ReServationsID { get; set; }
        public string SaleType { get; set; }
        public string RoomNo { get; set; }
        public string GuestName { get; set; }
        public decimal Discount { get; set; }
        public DateTime InvcDate { get; set; }
        public string Status { get; set; }
        public string TableStatus { get; set; }
        public string Notes { get; set; }
        public int ActiveUserID { get; set; }
        public bool Orphaned { get; set; }
        public bool IsCorpAccount { get; set; }
        public bool IsPROaccount { get; set; }
        public bool IsGetSepReport { get; set; }
        public bool IsGetSepReport2 { get; set; }
        public string Reason { get; set; }
    }
}
