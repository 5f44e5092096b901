using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Cash denominations (SdlCashDenominations).
    /// </summary>
    public static partial class SdlCashDenominations
    {
        /// <summary>Every denomination.</summary>
        public static List<SdlCashDenominationsModel> GetAllCashDenominations()
        {
            return SdlCache.LoadList("SELECT CashDenominationID, Value, CashDenominationType, IsActive FROM SdlCashDenominations ORDER BY Value DESC",
                (db, r) => new SdlCashDenominationsModel
                {
                    CashDenominationID = db.SQLGetId(r, 0),
                    Value = db.SQLGetDecimal(r, 1),
                    CashDenominationType = db.SQLGetId(r, 2),
                    IsActive = db.SQLGetBoolean(r, 3)
                });
        }
    }
}
