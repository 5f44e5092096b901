using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Reads and writes POS tabs (table SdPosTabs). Not static, because the sync mapping profile
    /// names it as a type; every member is static.
    /// </summary>
    public partial class SdhPosTab
    {
        /// <summary>Loads a tab by its ID.</summary>
        public static SdhPosTabModel Load(int pPosTabID) => throw new NotImplementedException("TODO");

        /// <summary>Inserts the tab when PosTabID is not set, else updates it; returns the tab to use afterwards, with Saved set.</summary>
        public static SdhPosTabModel Save(SdhPosTabModel pPosTab) => throw new NotImplementedException("TODO");

        /// <summary>Open (or closed) tabs in a date range; pUserID -1 means every user's.</summary>
        public static List<SdhPosTabModel> LoadPosTabs(bool pClosed, bool pIgnoreStartEnd, DateTime pStartDate, DateTime pEndDate, int pUserID, int pActiveUserID, PosTableType pType) => throw new NotImplementedException("TODO");

        /// <summary>A tab's name.</summary>
        public static string GetName(int pPosTabID) => throw new NotImplementedException("TODO");

        /// <summary>The user holding a tab.</summary>
        public static int GetHeldByUserID(int pPosTabID) => throw new NotImplementedException("TODO");

        /// <summary>Takes or releases the hold of a user on a tab.</summary>
        public static void UpdateHeldByUserID(int pPosTabID, bool pTakeHold, int pUserID) => throw new NotImplementedException("TODO");
    }
}
