// Stand-in for Microsoft SQL Server: turns the T-SQL forms that the library sends into SQLite, and
// registers the T-SQL functions SQLite lacks. It is no T-SQL parser: it knows only these forms.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class TSql
    {
        /// <summary>How dates are stored and compared: as text that sorts as the date does.</summary>
        internal const string cDateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private const RegexOptions cIgnoreCase = RegexOptions.IgnoreCase;
        private const string cTextFunctions = @"(ifnull|replicate|right|left|sqlsrv_nvarchar)";

        /// <summary>Returns pSql with its T-SQL forms turned into SQLite.</summary>
        public static string Rewrite(string pSql)
        {
            if (string.IsNullOrEmpty(pSql))
                return pSql;

            // String literals are set aside as \u0001n\u0002, so that no rule looks inside them.
            var lLiterals = new List<string>();
            string lSql = Regex.Replace(pSql, "'(?:[^']|'')*'", m => mark(lLiterals, m.Value));

            if (Regex.IsMatch(lSql, @"\bCREATE\s+TABLE\b", cIgnoreCase))
            {
                lSql = Regex.Replace(lSql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", cIgnoreCase);
                // Text compares without regard to case, as under SQL Server's default collation.
                lSql = Regex.Replace(lSql, @"\bnvarchar\b(\s*\(\s*(\d+|max)\s*\))?", "nvarchar COLLATE NOCASE", cIgnoreCase);
                lSql = Regex.Replace(lSql, @"\bvarbinary\s*\(\s*max\s*\)", "varbinary", cIgnoreCase);
            }
            lSql = Regex.Replace(lSql, @"(\bWITH\s*)?\(\s*NOLOCK\s*\)", "", cIgnoreCase);
            lSql = Regex.Replace(lSql, @"\bISNULL\s*\(", "ifnull(", cIgnoreCase);
            lSql = Regex.Replace(lSql, @"\bCONVERT\s*\(\s*nvarchar\s*,", "sqlsrv_nvarchar(", cIgnoreCase);
            // CAST(.. AS date) compares as the date at midnight, in the stored text form.
            lSql = Regex.Replace(lSql, @"\bCAST\s*\(\s*\u0001(\d+)\u0002\s+AS\s+date\s*\)", m =>
            {
                string lText = lLiterals[int.Parse(m.Groups[1].Value)].Trim('\'');
                DateTime lDate;
                return DateTime.TryParse(lText, CultureInfo.CurrentCulture, DateTimeStyles.None, out lDate)
                       || DateTime.TryParse(lText, CultureInfo.InvariantCulture, DateTimeStyles.None, out lDate)
                    ? mark(lLiterals, "'" + lDate.Date.ToString(cDateFormat, CultureInfo.InvariantCulture) + "'")
                    : m.Value;
            }, cIgnoreCase);
            lSql = Regex.Replace(lSql, @"\bCAST\s*\(\s*([\w.\[\]\u0001\u0002]+)\s+AS\s+date\s*\)", "strftime('%Y-%m-%d 00:00:00.000', $1)", cIgnoreCase);
            lSql = splitStatements(lSql);
            for (Match lMatch; (lMatch = Regex.Match(lSql, @"\bSELECT\s+TOP\s+(\d+)\s", cIgnoreCase)).Success;)
            {
                int lEnd = endOfSelect(lSql, lMatch.Index + lMatch.Length);
                lSql = lSql.Substring(0, lMatch.Index) + "SELECT " + lSql.Substring(lMatch.Index + lMatch.Length, lEnd - lMatch.Index - lMatch.Length)
                    + " LIMIT " + lMatch.Groups[1].Value + lSql.Substring(lEnd);
            }
            // '+' joins strings when an operand is a literal or a function that returns text.
            lSql = Regex.Replace(lSql, @"\+", m => leftIsText(lSql, m.Index - 1) || Regex.IsMatch(lSql.Substring(m.Index + 1), @"^\s*(\u0001|" + cTextFunctions + @"\s*\()", cIgnoreCase) ? "||" : "+");

            return Regex.Replace(lSql, "\u0001(\\d+)\u0002", m => lLiterals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>Adds pLiteral to pLiterals and returns the mark that stands for it in the SQL.</summary>
        private static string mark(List<string> pLiterals, string pLiteral)
        {
            pLiterals.Add(pLiteral);
            return "\u0001" + (pLiterals.Count - 1) + "\u0002";
        }

        /// <summary>Ends a SELECT where the next one starts, for SELECTs sent one after another with no ';'.</summary>
        private static string splitStatements(string pSql)
        {
            var lOut = new StringBuilder();
            int lDepth = 0;
            bool lInSelect = false;
            foreach (Match lToken in Regex.Matches(pSql, @"\w+|\s+|."))
            {
                string lTokenText = lToken.Value;
                if (lTokenText == "(") lDepth++;
                else if (lTokenText == ")") lDepth--;
                else if (lTokenText == ";") lInSelect = false;
                else if (lDepth == 0 && lTokenText.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    if (lInSelect)
                        lOut.Append(';');
                    lInSelect = true;
                }
                lOut.Append(lTokenText);
            }
            return lOut.ToString();
        }

        /// <summary>Where the SELECT whose list starts at pStart ends: its closing ')' or ';' or the end.</summary>
        private static int endOfSelect(string pSql, int pStart)
        {
            for (int lIndex = pStart, lDepth = 0; lIndex < pSql.Length; lIndex++)
            {
                if (pSql[lIndex] == '(') lDepth++;
                else if (pSql[lIndex] == ')' && lDepth-- == 0) return lIndex;
                else if (pSql[lIndex] == ';' && lDepth == 0) return lIndex;
            }
            return pSql.Length;
        }

        private static bool leftIsText(string pSql, int pIndex)
        {
            while (pIndex >= 0 && char.IsWhiteSpace(pSql[pIndex])) pIndex--;
            if (pIndex < 0 || pSql[pIndex] == '\u0002') return pIndex >= 0;
            if (pSql[pIndex] != ')') return false;
            for (int lDepth = 0; pIndex >= 0; pIndex--)
            {
                if (pSql[pIndex] == ')') lDepth++;
                else if (pSql[pIndex] == '(' && --lDepth == 0) break;
            }
            return pIndex > 0 && Regex.IsMatch(pSql.Substring(0, pIndex), @"\b" + cTextFunctions + @"\s*$", cIgnoreCase);
        }

        /// <summary>Registers the T-SQL functions the library calls that SQLite does not have.</summary>
        public static void RegisterFunctions(SqliteConnection pConnection)
        {
            // SUM adds as SQL Server adds money and decimal, exactly, where SQLite would add the
            // stored REALs in floating point; it gives NULL when no row has a value.
            pConnection.CreateAggregate("sum", (decimal?)null,
                (decimal? pSum, double? pValue) => pValue == null ? pSum : (pSum ?? 0) + (decimal)pValue.Value,
                (decimal? pSum) => pSum == null ? null : (double?)pSum.Value);
            pConnection.CreateFunction("IsNumeric", (object pValue) =>
            {
                decimal lNumber;
                return decimal.TryParse(Convert.ToString(pValue, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out lNumber) ? 1 : 0;
            });
            pConnection.CreateFunction("Replicate", (string pText, int pCount) =>
                pText == null ? null : string.Concat(Enumerable.Repeat(pText, Math.Max(pCount, 0))));
            pConnection.CreateFunction("Right", (string pText, int pCount) => pText == null ? null : pText.Substring(Math.Max(pText.Length - Math.Max(pCount, 0), 0)));
            pConnection.CreateFunction("Left", (string pText, int pCount) => pText == null ? null : pText.Substring(0, Math.Min(Math.Max(pCount, 0), pText.Length)));
            // CONVERT(nvarchar, x); varbinary holds nvarchar text as UTF-16.
            pConnection.CreateFunction("sqlsrv_nvarchar", (object pValue) =>
            {
                byte[] lBytes = pValue as byte[];
                if (lBytes != null)
                    return Encoding.Unicode.GetString(lBytes);
                return pValue == null ? null : Convert.ToString(pValue, CultureInfo.InvariantCulture);
            });
            pConnection.CreateFunction("EncryptByPassPhrase", (string pPhrase, object pValue) =>
                pValue == null ? null : crypt(true, pPhrase, Encoding.Unicode.GetBytes(Convert.ToString(pValue, CultureInfo.InvariantCulture))));
            pConnection.CreateFunction("DecryptByPassPhrase", (string pPhrase, byte[] pValue) =>
                pValue == null || pValue.Length < 32 ? null : crypt(false, pPhrase, pValue));
        }

        /// <summary>AES with a key drawn from the pass phrase; a wrong phrase decrypts to NULL.</summary>
        private static byte[] crypt(bool pEncrypt, string pPhrase, byte[] pData)
        {
            using (Aes lAes = Aes.Create())
            {
                lAes.Key = SHA256.HashData(Encoding.Unicode.GetBytes(pPhrase ?? ""));
                if (pEncrypt)
                    return lAes.IV.Concat(lAes.EncryptCbc(pData, lAes.IV)).ToArray();
                try
                {
                    return lAes.DecryptCbc(pData.AsSpan(16), pData.AsSpan(0, 16));
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
        }
    }
}
