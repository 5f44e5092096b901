using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Taxes (SdlTaxes) and how they apply.
    /// </summary>
    public static partial class SdhTaxes
    {
        /// <summary>Tax in an amount for a tax.</summary>
        public static decimal CalculateTax(decimal pAmount, int pTaxID) => throw new NotImplementedException("TODO");

        /// <summary>Tax in an amount, with the long-stay rule; sets pIsLongStay and pTaxLabel.</summary>
        public static decimal CalculateTax(ref bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDate, ref string pTaxLabel, short pQty, bool pFlag = false, int pRateNameID = -1) => throw new NotImplementedException("TODO");

        /// <summary>Tax in an amount, with the long-stay rule (argument order of the remote POS).</summary>
        public static decimal CalculateTax(ref bool pIsLongStay, decimal pAmount, int pTaxID, int pProductID, DateTime pDate, int pRateNameID, ref string pTaxLabel, short pQty, int pValue, bool pFlag) => throw new NotImplementedException("TODO");

        /// <summary>The taxes of a product type, for a reservation.</summary>
        public static List<TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID, bool pFlag) => throw new NotImplementedException("TODO");

        /// <summary>The taxes of an expense type.</summary>
        public static List<TaxInfo> GetExpenseTaxInfos(int pExpenseTypeID) => throw new NotImplementedException("TODO");
    }
}
