using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Builds the charge lines of a per-person (accommodation or package) price for a terminal.
    /// </summary>
    public partial class SdhTransactionGenerate
    {
        /// <summary>The lines GetPerPersonPrice built.</summary>
        public List<SdhTransactionModel> mChargeTransactions = new List<SdhTransactionModel>();

        public SdhTransactionGenerate(int pActiveTerminalID)
        {
            mActiveTerminalID = pActiveTerminalID;
        }

        private readonly int mActiveTerminalID;

        /// <summary>Fills mChargeTransactions with the lines that charge a product for the given guests and date.</summary>
        public void GetPerPersonPrice(int pRateNameID, int pProductID, DateTime pEffectiveDate, int pAdults, int pChild1, int pChild2, int pChild3, int pReservationID, int pCustomRateID, bool pIsFromCasualSaleWizard, int pCategoryID, bool pIsMainCategory) => throw new NotImplementedException("TODO");
    }
}
