using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Taxes (SdlTaxes) and how they apply. Prices include their tax, so the tax in an amount at
    /// p percent is amount × p / (100 + p), rounded to the cent.
    /// </summary>
    public static partial class SdhTaxes
    {
        /// <summary>Tax in an amount for a tax; 0 for an unknown or inactive tax.</summary>
        public static decimal CalculateTax(decimal pAmount, int pTaxID)
        {
            int lIndex = SdlCache.Taxes.FindIndex(t => t.mTaxID == pTaxID && t.mIsActive);
            return lIndex < 0 ? 0 : taxIn(pAmount, SdlCache.Taxes[lIndex].mPercentage);
        }

        /// <summary>
        /// Tax in an amount, with the long-stay rule: an accommodation line whose quantity (nights)
        /// is above the tax's rule days, on a rate that is not a package unless the rule includes
        /// packages, sets pIsLongStay; while it is set, an active rule's percentage applies.
        /// pTaxLabel becomes the tax's name.
        /// </summary>
        public static decimal CalculateTax(ref bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDate, ref string pTaxLabel, short pQty, bool pFlag = false, int pRateNameID = -1)
        {
            int lIndex = SdlCache.Taxes.FindIndex(t => t.mTaxID == pTaxID && t.mIsActive);
            if (lIndex < 0)
            {
                return 0;
            }
            TaxInfo lTax = SdlCache.Taxes[lIndex];
            pTaxLabel = lTax.mName;
            if (lTax.mRuleActive && lTax.mRuleDays > 0 && pQty > lTax.mRuleDays && !SdhProduct.IsNonAccommodation(pProductID)
                && (lTax.mRuleInclPackages || !SdhRateName.IsPackageFromDB(pRateNameID)))
            {
                pIsLongStay = true;
            }
            return taxIn(pAmount, pIsLongStay && lTax.mRuleActive ? lTax.mRulePercentage : lTax.mPercentage);
        }

        /// <summary>Tax in an amount, with the long-stay rule (argument order of the remote POS).</summary>
        public static decimal CalculateTax(ref bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDate, int pRateNameID, ref string pTaxLabel, short pQty, int pValue, bool pFlag)
        {
            return CalculateTax(ref pIsLongStay, pAmount, pTaxID, pProductID, pDate, ref pTaxLabel, pQty, pFlag, pRateNameID);
        }

        /// <summary>The taxes linked to a product type (SxProductTypeTax), in link order; inactive ones included.</summary>
        public static List<TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID, bool pFlag)
        {
            return taxes("SELECT TaxID FROM SxProductTypeTax WHERE ProductTypeID=@ID ORDER BY LinkID", pProductTypeID);
        }

        /// <summary>The tax of an expense type; empty when it has none.</summary>
        public static List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID)
        {
            return taxes("SELECT TaxID FROM SdlExpenseTypes WHERE ExpenseTypeID=@ID", pExpenseTypeID);
        }

        private static List<TaxInfo> taxes(string pSql, int pID)
        {
            return SdlCache.LoadList(pSql, (db, r) => db.SQLGetId(r, 0), ("@ID", pID))
                .SelectMany(id => SdlCache.Taxes.Where(t => t.mTaxID == id)).ToList();
        }

        private static decimal taxIn(decimal pAmount, double pPercentage)
        {
            decimal lPercentage = (decimal)pPercentage;
            return Math.Round(pAmount * lPercentage / (100 + lPercentage), 2, MidpointRounding.AwayFromZero);
        }
    }
}
