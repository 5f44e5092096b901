using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Infrastructure.Common.Enums;
using Infrastructure.Common.Models;
using Logging;
using LordaliaLibrary.Base;
using System;
using System.Collections.Generic;
using System.Data;

namespace SdlUtils
{
    /// <summary>
    /// Expense types (SdlExpenseTypes).
    /// </summary>
    public static partial class SdlExpenseType
    {
        /// <summary>An expense type's description; "" for an unknown one.</summary>
        public static string GetExpenseTypeDescription(int pExpenseTypeID)
        {
            SdlExpenseTypeModel lExpenseType = SdlCache.ExpenseTypes.Find(e => e.ExpenseTypeID == pExpenseTypeID);
            return lExpenseType == null ? "" : lExpenseType.Description ?? "";
        }

        /// <summary>An expense type's name; "" for an unknown one.</summary>
        public static string GetExpenseTypeName(int pExpenseTypeID)
        {
            SdlExpenseTypeModel lExpenseType = SdlCache.ExpenseTypes.Find(e => e.ExpenseTypeID == pExpenseTypeID);
            return lExpenseType == null ? "" : lExpenseType.Name ?? "";
        }

        /// <summary>Every expense type (active only unless pIncludeInactive).</summary>
        public static List<SdlExpenseTypeModel> LoadAll(bool pIncludeInactive)
        {
            return SdlCache.LoadList("SELECT ExpenseTypeID, Name, Description, IsTaxable, ShowRefund, IsCredit, IsActive, TaxID, ESDGoodsCode, ESDISService, " +
                "ESDMeasureUnit, ESDName FROM SdlExpenseTypes" + (pIncludeInactive ? "" : " WHERE IsActive=" + DatabaseHandler.SQLBoolean(true)),
                (db, r) => new SdlExpenseTypeModel
                {
                    ExpenseTypeID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    Description = db.SQLGetString(r, 2),
                    IsTaxable = db.SQLGetBoolean(r, 3),
                    ShowAsRefund = db.SQLGetBoolean(r, 4),
                    IsCredit = db.SQLGetBoolean(r, 5),
                    IsActive = db.SQLGetBoolean(r, 6),
                    TaxID = db.SQLGetId(r, 7),
                    ESDGoodsCode = db.SQLGetString(r, 8),
                    ESDIsService = db.SQLGetBoolean(r, 9),
                    ESDMeasureUnit = db.SQLGetString(r, 10),
                    ESDName = db.SQLGetString(r, 11)
                });
        }

        /// <summary>Creates an active expense type and returns it with its new ID (-1 when it could not be saved).</summary>
        public static SdlExpenseTypeModel Save(SdlExpenseTypeModel pExpenseType)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    pExpenseType.ExpenseTypeID = SdlSequence.GetNextValue("SdlExpenseTypes", lDB, null);
                    pExpenseType.IsActive = true;
                    lDB.CreateCommand("INSERT INTO SdlExpenseTypes (ExpenseTypeID, Name, Description, IsTaxable, ShowRefund, IsCredit, IsActive, TaxID) " +
                                      "VALUES (@ExpenseTypeID, @Name, @Description, @IsTaxable, @ShowRefund, @IsCredit, @IsActive, @TaxID)");
                    lDB.AddParameter("@ExpenseTypeID", DbType.Int32, pExpenseType.ExpenseTypeID, ParameterDirection.Input);
                    lDB.AddParameter("@Name", DbType.String, pExpenseType.Name, ParameterDirection.Input);
                    lDB.AddParameter("@Description", DbType.String, pExpenseType.Description ?? pExpenseType.Name, ParameterDirection.Input);
                    lDB.AddParameter("@IsTaxable", DbType.Boolean, pExpenseType.IsTaxable, ParameterDirection.Input);
                    lDB.AddParameter("@ShowRefund", DbType.Boolean, pExpenseType.ShowAsRefund, ParameterDirection.Input);
                    lDB.AddParameter("@IsCredit", DbType.Boolean, pExpenseType.IsCredit, ParameterDirection.Input);
                    lDB.AddParameter("@IsActive", DbType.Boolean, true, ParameterDirection.Input);
                    lDB.AddParameter("@TaxID", DbType.Int32, Utils.SQLSetIdPar(pExpenseType.TaxID), ParameterDirection.Input);
                    lDB.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.Exception, "Could not save the expense type " + pExpenseType.Name, ex);
                pExpenseType.ExpenseTypeID = -1;
            }
            return pExpenseType;
        }
    }
}
