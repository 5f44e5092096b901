using DatabaseHandlers.DatabaseInterface;
using System;
using System.Data.Common;

namespace SdlUtils
{
    /// <summary>
    /// Named ID sequences.
    /// </summary>
    public static partial class SdlSequence
    {
        /// <summary>The next value of a sequence.</summary>
        public static int GetNextValue(string pSequenceName) => throw new NotImplementedException("TODO");

        /// <summary>The next value of a sequence, drawn through an open transaction.</summary>
        public static int GetNextValue(string pSequenceName, IDatabase pDB, DbTransaction pDBTran) => throw new NotImplementedException("TODO");
    }
}
