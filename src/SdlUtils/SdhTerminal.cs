using Infrastructure.Common.Models;
using Infrastructure.Common.Structs;
using System.Collections.Generic;
using System.Linq;

namespace SdlUtils
{
    /// <summary>
    /// Reads POS terminals (SdPosTerminals with SxCategoryStorageArea).
    /// </summary>
    public static partial class SdhTerminal
    {
        /// <summary>A terminal with its category printers, or null.</summary>
        public static SdhTerminalModel Load(int pPosTerminalID)
        {
            return load(" WHERE PosTerminalID=@PosTerminalID", pPosTerminalID).FirstOrDefault();
        }

        /// <summary>Every terminal.</summary>
        public static List<SdhTerminalModel> LoadAll()
        {
            return load("", -1);
        }

        private static List<SdhTerminalModel> load(string pWhere, int pPosTerminalID)
        {
            List<SdhTerminalModel> lTerminals = SdlCache.LoadList("SELECT PosTerminalID, VenueID, TerminalName, TerminalNo, RevGroup, SalesDepartments, Printer, " +
                "ChequeReplacementID, ExcludeResSystem, IgnorePrintWarnings, TableQuickClose, ShowGratuityInvoice, ShowSignatureInvoice, ShowGratuityProForma, " +
                "ShowSignatureProForma, FooterProForma, FooterInvoice, PrintRaw, TableTypeSelectionIDs, IsActive FROM SdPosTerminals" + pWhere, (db, r) => new SdhTerminalModel
                {
                    PosTerminalID = db.SQLGetId(r, 0),
                    VenueID = db.SQLGetId(r, 1),
                    TermName = db.SQLGetString(r, 2),
                    TermNo = db.SQLGetString(r, 3),
                    RevGroup = db.SQLGetId(r, 4),
                    SalesDepartments = SdlCache.ToIDList(db.SQLGetString(r, 5)),
                    Printer = db.SQLGetString(r, 6),
                    ChequeReplacementID = db.SQLGetId(r, 7),
                    ExcludeResSystem = db.SQLGetBoolean(r, 8),
                    IgnorePrintWarnings = db.SQLGetBoolean(r, 9),
                    TableQuickClose = db.SQLGetBoolean(r, 10),
                    ShowGratuityInvoice = db.SQLGetBoolean(r, 11),
                    ShowSignatureInvoice = db.SQLGetBoolean(r, 12),
                    ShowGratuityProForma = db.SQLGetBoolean(r, 13),
                    ShowSignatureProForma = db.SQLGetBoolean(r, 14),
                    FooterProForma = db.SQLGetString(r, 15),
                    FooterInvoice = db.SQLGetString(r, 16),
                    PrintRaw = db.SQLGetBoolean(r, 17),
                    TableTypeSelectionIDs = SdlCache.ToIDList(db.SQLGetString(r, 18)),
                    IsActive = db.SQLGetBoolean(r, 19)
                }, ("@PosTerminalID", pPosTerminalID));
            List<KeyValuePair<int, CategoryStoragePrinter>> lPrinters = SdlCache.LoadList("SELECT TerminalID, CategoryID, StorageAreaID, Printer, Printer2, CombinedPrint, UseRecipeStorageArea FROM SxCategoryStorageArea" +
                pWhere.Replace("PosTerminalID=", "TerminalID=") + " ORDER BY LinkID", (db, r) => new KeyValuePair<int, CategoryStoragePrinter>(db.SQLGetId(r, 0), new CategoryStoragePrinter
                {
                    CategoryID = db.SQLGetId(r, 1),
                    StorageAreaID = db.SQLGetId(r, 2),
                    Printer = db.SQLGetString(r, 3),
                    Printer2 = db.SQLGetString(r, 4),
                    CombinedPrint = db.SQLGetBoolean(r, 5),
                    UseRecipeStorageArea = db.SQLGetBoolean(r, 6)
                }), ("@PosTerminalID", pPosTerminalID));
            lTerminals.ForEach(t => t.CategoryStoragePrinterList = lPrinters.Where(p => p.Key == t.PosTerminalID).Select(p => p.Value).ToList());
            return lTerminals;
        }
    }
}
