using Infrastructure.Common.Models;
using DatabaseHandlers;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Modifier rules (SxModifierRules).
    /// </summary>
    public static partial class SdlModifierRules
    {
        /// <summary>The rules of a product, or of every product for -1 (active only unless pInclInactive).</summary>
        public static List<SdlModifierRulesModel> LoadAll(int pProductID, bool pInclInactive)
        {
            return SdlCache.LoadList("SELECT ModifierRuleID, LinkID, ProductID, ReplaceValueX, ReplaceValueY, ValueFrom, ValueTo, WeekDays, IsActive FROM SxModifierRules" +
                " WHERE (@ProductID<=0 OR ProductID=@ProductID)" + (pInclInactive ? "" : " AND IsActive=" + DatabaseHandler.SQLBoolean(true)) + " ORDER BY ModifierRuleID",
                (db, r) => new SdlModifierRulesModel
                {
                    ModifierRuleID = db.SQLGetId(r, 0),
                    ActiveRuleID = db.SQLGetId(r, 1),
                    ProductID = db.SQLGetId(r, 2),
                    ReplaceValueX = db.SQLGetString(r, 3),
                    ReplaceValueY = db.SQLGetString(r, 4),
                    ValueFrom = db.SQLGetString(r, 5),
                    ValueTo = db.SQLGetString(r, 6),
                    WeekDays = db.SQLGetString(r, 7),
                    IsActive = db.SQLGetBoolean(r, 8)
                }, ("@ProductID", pProductID));
        }
    }
}
