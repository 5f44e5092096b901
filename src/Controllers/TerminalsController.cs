/*
 * Serves the list of POS terminals from SdlCache.Terminals and writes terminal settings back to
 * the SdPosTerminals table. GetTerminals keeps active terminals, drops three by name, sorts by
 * name and maps each to a POSTerminalModel. GetDataAsync runs GetTerminals on a background task
 * and wraps any failure. SaveTerminalInfo builds one UPDATE for the given terminal's settings.
 * When a row changes, it reloads SdlCache.Terminals so that later GetTerminals calls see the new
 * values.
 */
using System.Collections.Generic;
using Infrastructure.Common.Models;
using System;
using StandalonePOS.Models;
using System.Linq;
using Infrastructure.Common.Enums;
using System.Threading.Tasks;
using SdlUtils;
using Logging;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;
using SBase;


namespace StandalonePOS.Controllers
{
    public class TerminalsController
    {
        public async Task<List<POSTerminalModel>> GetDataAsync()
        {
            List<POSTerminalModel> terminalList = new List<POSTerminalModel>();
            try
            {
                terminalList = await Task.Run(() => GetTerminals().ToList());
            }
            catch (Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not get terminal data async: ", ex, false);
                throw new Exception("Could not get terminal data async",ex);
            }
            return terminalList;
        }

        public static List<POSTerminalModel> GetTerminals()
        {
            List<POSTerminalModel> terminalList = new List<POSTerminalModel>();
            List<SdhTerminalModel> terminalLists = new List<SdhTerminalModel>();
            // Names are compared after ToUpper, so "Terminal 1", "terminal 2" and "PosAdmin" are
            // all excluded. The remaining terminals are sorted ascending by TermName.
            terminalLists = SdlCache.Terminals.Where(T => T.IsActive && T.TermName.ToUpper() != "TERMINAL 1" && T.TermName.ToUpper() != "TERMINAL 2" && T.TermName.ToUpper() != "POSADMIN").OrderBy(a => a.TermName).ToList();
            if (terminalLists != null)
            {
                foreach (SdhTerminalModel item in terminalLists)
                {
                    terminalList.Add(mapToModel(item));

                }
            }
            return terminalList;
        }

        public static bool SaveTerminalInfo(POSTerminalModel pTerminal)
        {
            try
            {
                string tableTypeSelIDs = null;
                // The selected table type IDs are joined into a comma-separated string. For
                // example, [3, 7, 12] builds "3,7,12," and the trailing comma is then removed to
                // give "3,7,12". A null or empty list leaves the value null.
                if (pTerminal.TableTypeSelectionIDs != null && pTerminal.TableTypeSelectionIDs.Count > 0)
                {
                    foreach (int i in pTerminal.TableTypeSelectionIDs)
                    {
                        tableTypeSelIDs = tableTypeSelIDs + i.ToString() + ",";
                    }

                    if (!string.IsNullOrEmpty(tableTypeSelIDs))
                    {
                        tableTypeSelIDs = tableTypeSelIDs.Remove(tableTypeSelIDs.Length - 1);
                    }
                }

                // Only these thirteen columns are written; name, number, printers, revenue group
                // and sales departments stay as stored. IDs go through Utils.SQLSetIdStr, flags
                // through DatabaseHandler.SQLBoolean and text through Utils.SQLString.
                string q = "UPDATE SdPosTerminals SET " +
                    " ChequeReplacementID=" + Utils.SQLSetIdStr(pTerminal.ChequeReplacementID) +
                    ",ExcludeResSystem=" + DatabaseHandler.SQLBoolean(pTerminal.ExcludeResSystem) +
                    ",IgnorePrintWarnings=" + DatabaseHandler.SQLBoolean(pTerminal.IgnorePrintWarnings) +
                    ",TableQuickClose=" + DatabaseHandler.SQLBoolean(pTerminal.TableQuickClose) +
                    ",ShowGratuityInvoice=" + DatabaseHandler.SQLBoolean(pTerminal.ShowGratuityInvoice) +
                    ",ShowGratuityProForma=" + DatabaseHandler.SQLBoolean(pTerminal.ShowGratuityProForma) +
                    ",ShowSignatureProForma=" + DatabaseHandler.SQLBoolean(pTerminal.ShowSignatureProForma) +
                    ",ShowSignatureInvoice=" + DatabaseHandler.SQLBoolean(pTerminal.ShowSignatureInvoice) +
                    ",FooterInvoice=" + Utils.SQLString(pTerminal.FooterInvoice, true) +
                    ",FooterProForma=" + Utils.SQLString(pTerminal.FooterProForma, true) +
                    ",PrintRaw=" + DatabaseHandler.SQLBoolean(pTerminal.PrintRaw) +
                    ",VenueID=" + Utils.SQLSetIdStr(pTerminal.VenueID) +
                    ",TableTypeSelectionIDs=" + Utils.SQLString(tableTypeSelIDs, true) +
                    " WHERE PosTerminalID=" + pTerminal.PosTerminalID.ToString();

                using (IDatabase database = DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(q, null);
                    // A row count of zero, such as for an unknown PosTerminalID, skips the cache
                    // reload and falls through to return false.
                    if (database.ExecuteNonQuery() > 0)
                    {
                        // The cache is replaced with a fresh load, so the change shows up in
                        // GetTerminals. Any reads of the cache made before this point return the
                        // old values.
                        SdlCache.Terminals = SdhTerminal.LoadAll();
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                CustomLogger.CreateLog(SdlCache.ActiveVenue.VenueID, LordaliaLogType.ERROR, "Could not save posterminal info: ", ex, false);
                throw new Exception("Could not save posterminal info", ex);
            }
            return false;
        }

        /// <summary>
        /// RateNameID is always set to -1 here rather than read from the terminal. All other fields
        /// are copied as stored, including TableTypeSelectionIDs.
        /// </summary>
        private static POSTerminalModel mapToModel(SdhTerminalModel pTerminal)
        {
            return new POSTerminalModel()
            {
                PosTerminalID = pTerminal.PosTerminalID,
                VenueID = pTerminal.VenueID,
                TermName = pTerminal.TermName,
                TerminalNo = pTerminal.TermNo,
                RevGroup = pTerminal.RevGroup,
                SalesDepartments = pTerminal.SalesDepartments,
                Printer = pTerminal.Printer,
                CategoryStoragePrinterList = pTerminal.CategoryStoragePrinterList,
                ChequeReplacementID = pTerminal.ChequeReplacementID,
                ExcludeResSystem = pTerminal.ExcludeResSystem,
                IgnorePrintWarnings = pTerminal.IgnorePrintWarnings,
                TableQuickClose = pTerminal.TableQuickClose,
                ShowGratuityInvoice = pTerminal.ShowGratuityInvoice,
                ShowSignatureInvoice = pTerminal.ShowSignatureInvoice,
                ShowGratuityProForma = pTerminal.ShowGratuityProForma,
                ShowSignatureProForma = pTerminal.ShowSignatureProForma,
                FooterProForma = pTerminal.FooterProForma,
                FooterInvoice = pTerminal.FooterInvoice,
                PrintRaw = pTerminal.PrintRaw,
                RateNameID = -1,
                TableTypeSelectionIDs = pTerminal.TableTypeSelectionIDs
            };
        }
    }
}
