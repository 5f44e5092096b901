using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Pre-defined table names ([Pre-Defined Tables]).
    /// </summary>
    public static partial class PredefinedTable
    {
        /// <summary>Every pre-defined table.</summary>
        public static List<PredefinedTableModel> LoadAll()
        {
            return SdlCache.LoadList("SELECT TableID, Name, IsActive FROM [Pre-Defined Tables] ORDER BY Name", (db, r) => new PredefinedTableModel
            {
                TableID = db.SQLGetId(r, 0),
                Name = db.SQLGetString(r, 1),
                IsActive = db.SQLGetBoolean(r, 2)
            });
        }
    }
}
