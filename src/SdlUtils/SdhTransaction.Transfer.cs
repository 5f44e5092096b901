using Infrastructure.Common.Models;
using System;
using System.Collections.Generic;

namespace SdlUtils
{
    public partial class SdhTransaction
    {
        /// <summary>Moves lines to another tab.</summary>
        public static void TransferPOSTrans(List<int> pTranIDs, int pNewPosTabID, int pUserID, int pSupervisorUserID) => throw new NotImplementedException("TODO");

        /// <summary>Moves lines (pTranIDs, or pTrans when given) to a reservation of a contact or an account; pResType is "Acc" or "Conf".</summary>
        public static void TransferPOSTrans(List<int> pTranIDs, int pContactID, int pAccountID, int pResID, int pUserID, bool pFlag, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans) => throw new NotImplementedException("TODO");

        /// <summary>Moves lines to a debtor account.</summary>
        public static void TransferToAccount(List<int> pTranIDs, int pAccountID, int pUserID, bool pFlag, bool pFlag2, int pSupervisorUserID, string pResType, List<SdhTransactionModel> pTrans) => throw new NotImplementedException("TODO");

        /// <summary>Moves one line to a reservation.</summary>
        public static void TransferToReservation(int pTranID, int pResID, int pUserID, int pSupervisorUserID) => throw new NotImplementedException("TODO");

        /// <summary>Moves every line of one tab to another.</summary>
        public static bool CombinePOSTables(int pOldPosTabID, int pNewPosTabID, int pUserID) => throw new NotImplementedException("TODO");
    }
}
