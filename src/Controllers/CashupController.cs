/*
 * Thin facade for POS cash-up. Each method passes its arguments straight to SdlUtils Cashup,
 * CashupPayments or SdlUser and returns the result. There is no logging or error handling, so
 * exceptions reach the caller.
 */
using Infrastructure.Common.Structs;
using SBase = LordaliaLibrary.Base;
using SdlUtils;
using System.Collections.Generic;

namespace StandalonePOS.Controllers
{
    public class CashupController
    {
        public static bool AnyOutstandingPOSCashups(int pUserID)
        {
            return SdlUtils.Cashup.AnyOutstandingCashups(pUserID);
        }

        public static ResponseStruct PerformPOSCashup(int pActiveUserID, int pUserID, decimal pTotalCashOnHand)
        {
            return SdlUtils.Cashup.PerformCashup(pActiveUserID, pUserID, pTotalCashOnHand);
        }

        public static bool SavePOSCashupPayments(List<UserCashupPayments> pCashupUserPayments, int pCashupID)
        {
            // The argument order is swapped here: SaveCashupPayments takes the cash-up ID first.
            return SdlUtils.CashupPayments.SaveCashupPayments(pCashupID,pCashupUserPayments);
        }

        public static bool UpdatePOSFloatAmount(decimal pFloatAmount, int pUserID) 
        {
            return SdlUtils.SdlUser.UpdateFloatAmount(pFloatAmount, pUserID); 
        }

        public static CashUpTurnoverModel LoadPOSTurnOverAmounts(int pUserID)
        {
            return SdlUtils.Cashup.LoadTurnOverAmounts(pUserID);
        }

        public static List<CashOnHandModel> PopulatePOSCashOnHand()
        {
            return SdlUtils.Cashup.PopulateCashOnHand();
        }

        public static List<UsersModel> LoadCashUpUsers()
        {
            return SdlUtils.Cashup.LoadCashUpUsers();
        }
    }
}
