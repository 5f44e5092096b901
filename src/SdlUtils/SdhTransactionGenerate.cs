using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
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

        /// <summary>
        /// Fills mChargeTransactions with the line (none when the product has no month rate) that
        /// charges a product on a date: a per-person rate charges each adult and child at their
        /// price of the day, any other rate the day's unit price. The line is taxed with the first
        /// tax of its category (the product's type when no category is given) when that tax is active.
        /// </summary>
        public void GetPerPersonPrice(int pRateNameID, int pProductID, DateTime pEffectiveDate, int pAdults, int pChild1, int pChild2, int pChild3, int pReservationID, int pCustomRateID, bool pIsFromCasualSaleWizard, int pCategoryID, bool pIsMainCategory)
        {
            mChargeTransactions = new List<SdhTransactionModel>();
            int lRateNameID = pRateNameID > 0 ? pRateNameID : SdlCache.ActiveVenue.DefaultRateNameID;
            SdhMonthRateValues lRate = SdhMonthRates.Load(lRateNameID, pEffectiveDate.Month, pEffectiveDate.Year).mRateVals.Find(v => v.mProductID == pProductID);
            if (lRate == null)
            {
                return;
            }
            int lDay = pEffectiveDate.Day - 1;
            decimal lAmount = (RateTypeConsts)lRate.mRateType == RateTypeConsts.PerPerson
                ? pAdults * lRate.mAdultpp[lDay] + pChild1 * lRate.mChild1pp[lDay] + pChild2 * lRate.mChild2pp[lDay] + pChild3 * lRate.mChild3pp[lDay]
                : lRate.mUnit[lDay];
            bool lPackage = SdhRateName.IsPackageFromDB(lRateNameID);
            SdhTerminalModel lTerminal = SdlCache.Terminals.Find(t => t.PosTerminalID == mActiveTerminalID);
            var lTran = new SdhTransactionModel(SdlCache.ActiveVenue.VenueID, TransactionTypes.Income)
            {
                ProductID = pProductID,
                CategoryID = pCategoryID > 0 ? pCategoryID : SdhProduct.GetProductTypeID(pProductID),
                Comments = SdhProduct.GetProductName(pProductID),
                Quantity = 1,
                UnitPrice = lAmount,
                Amount = lAmount,
                AmountInclLevies = lAmount,
                DateEffective = pEffectiveDate,
                ReservationID = pReservationID,
                PackageID = lPackage ? lRateNameID : -1,
                RateNameID = lPackage ? -1 : lRateNameID,
                POSTerminalID = lTerminal == null ? null : lTerminal.TermNo
            };
            List<TaxInfo> lTaxes = SdhTaxes.GetTaxInfos(lTran.CategoryID, pReservationID, false);
            if (lTaxes.Count > 0 && lTaxes[0].mIsActive)
            {
                bool lIsLongStay = false;
                string lTaxLabel = "";
                lTran.Tax1ID = lTaxes[0].mTaxID;
                lTran.Tax1 = SdhTaxes.CalculateTax(ref lIsLongStay, lAmount, lTran.Tax1ID, pProductID, pEffectiveDate, ref lTaxLabel, lTran.Quantity, false, lRateNameID);
                lTran.Tax1Perc = lTaxes[0].mPercentage;
                lTran.IsLongStay = lIsLongStay;
                lTran.TaxLabel = lTaxLabel;
            }
            mChargeTransactions.Add(lTran);
        }
    }
}
