using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    /// <summary>
    /// Expense types (SdlExpenseTypes).
    /// </summary>
    public static partial class SdlExpenseType
    {
        /// <summary>An expense type's description.</summary>
        public static string GetExpenseTypeDescription(int pExpenseTypeID) => throw new NotImplementedException("TODO");

        /// <summary>An expense type's name.</summary>
        public static string GetExpenseTypeName(int pExpenseTypeID) => throw new NotImplementedException("TODO");

        /// <summary>Every expense type.</summary>
        public static List<SdlExpenseTypeModel> LoadAll(bool pIncludeInactive) => throw new NotImplementedException("TODO");

        /// <summary>Saves (creates) an expense type and returns it with its ID.</summary>
        public static SdlExpenseTypeModel Save(SdlExpenseTypeModel pExpenseType) => throw new NotImplementedException("TODO");
    }
}
