using Infrastructure.Common.Models;
using LordaliaLibrary.Base;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    public static partial class SdhPosTab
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

            string[] lColumns = cColumns.Split(", ");
            object[] lValues = columnValues(pPosTab);
            var lLiterals = new List<string>();
            for (int i = pSavePosTabID ? 0 : 1; i < lColumns.Length; i++)
            {
                // The last three columns, the dates, are the parameters the callers bind.
                lLiterals.Add(i >= 23 ? "@" + lColumns[i] : Tables.SQLValue("SdPosTabs", lColumns[i], lValues[i]));
            }
            return "INSERT INTO SdPosTabs (" + string.Join(", ", lColumns.Skip(pSavePosTabID ? 0 : 1)) + ") VALUES (" + string.Join(", ", lLiterals) + ")";
        }
    }
}
