using DatabaseHandlers;
using Infrastructure.Common.Models;
using LordaliaLibrary.Base;
using System.Globalization;

namespace SdlUtils
{
    public partial class SdhPosTab
    {
        /// <summary>
        /// INSERT INTO SdPosTabs for a synced tab; the caller binds @Closed_Date, @DateCreated and
        /// @PosSyncedDate. pSavePosTabID true writes the tab's PosTabID, and a PosTabID of 0 or less
        /// first takes the next SdPosTabs id, which the tab then holds. The other columns are
        /// written as literals: ids of 0 or less as NULL, texts quoted.
        /// The callers bind only that fixed parameter list, so the other values are inlined through the SQL literal helpers.
        /// </summary>
        public static string GetSavePosTabString(SdhPosTabModel pPosTab, bool pSavePosTabID)
        {
            if (pSavePosTabID && pPosTab.PosTabID <= 0)
                pPosTab.PosTabID = SdlSequence.GetNextValue("SdPosTabs");

            string id(int pID) => Utils.SQLSetIdStr(pID);
            string text(string pColumn, string pValue) => Tables.SQLString("SdPosTabs", pColumn, pValue);

            return "INSERT INTO SdPosTabs (" + (pSavePosTabID ? "PosTabID, " : "") +
                   "StandalonePosTabID, UserID, Closed_UserID, HeldByUserID, AccountID, ContactID, ExternalReservationID, " +
                   "ExternalResContactID, ExternalResAccountID, ExternalAccountID, OnlineOrderID, Covers, Name, SeparatorIndexes, " +
                   "OpenTerminalID, BuyerAddress, BuyerLPONumber, BuyerRegName, BuyerTaxAccName, BuyerTPIN, Closed, IsDeleted, " +
                   "Closed_Date, DateCreated, PosSyncedDate) VALUES (" + (pSavePosTabID ? id(pPosTab.PosTabID) + ", " : "") +
                   string.Join(", ", id(pPosTab.StandalonePosTabID), id(pPosTab.UserID), id(pPosTab.Closed_UserID), id(pPosTab.HeldByUserID),
                       id(pPosTab.AccountID), id(pPosTab.ContactID), id(pPosTab.ExternalReservationID), id(pPosTab.ExternalResContactID),
                       id(pPosTab.ExternalResAccountID), id(pPosTab.ExternalAccountID), id(pPosTab.OnlineOrderID),
                       pPosTab.Covers.ToString(CultureInfo.InvariantCulture), text("Name", pPosTab.Name),
                       text("SeparatorIndexes", pPosTab.SeparatorIndexes == null ? "" : string.Join(",", pPosTab.SeparatorIndexes)),
                       text("OpenTerminalID", pPosTab.OpenTerminalID), text("BuyerAddress", pPosTab.BuyerAddress),
                       text("BuyerLPONumber", pPosTab.BuyerLPONumber), text("BuyerRegName", pPosTab.BuyerRegName),
                       text("BuyerTaxAccName", pPosTab.BuyerTaxAccName), text("BuyerTPIN", pPosTab.BuyerTPIN),
                       DatabaseHandler.SQLBoolean(pPosTab.Closed), DatabaseHandler.SQLBoolean(pPosTab.IsDeleted)) +
                   ", @Closed_Date, @DateCreated, @PosSyncedDate)";
        }
    }
}
