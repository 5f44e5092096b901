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
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private const RegexOptions I = RegexOptions.IgnoreCase;
        private const string TextFunctions = @"(ifnull|replicate|right|left|sqlsrv_nvarchar)";

        /// <summary>Returns pSql with its T-SQL forms turned into SQLite.</summary>
        public static string Rewrite(string pSql)
        {
            if (string.IsNullOrEmpty(pSql))
                return pSql;

            // String literals are set aside as \u0001n\u0002, so that no rule looks inside them.
            var lLiterals = new List<string>();
            string mark(string pLiteral)
            {
                lLiterals.Add(pLiteral);
                return "\u0001" + (lLiterals.Count - 1) + "\u0002";
            }
            string s = Regex.Replace(pSql, "'(?:[^']|'')*'", m => mark(m.Value));

            if (Regex.IsMatch(s, @"\bCREATE\s+TABLE\b", I))
            {
                s = Regex.Replace(s, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
                // Text compares without regard to case, as under SQL Server's default collation.
                s = Regex.Replace(s, @"\bnvarchar\b(\s*\(\s*(\d+|max)\s*\))?", "nvarchar COLLATE NOCASE", I);
                s = Regex.Replace(s, @"\bvarbinary\s*\(\s*max\s*\)", "varbinary", I);
            }
            s = Regex.Replace(s, @"(\bWITH\s*)?\(\s*NOLOCK\s*\)", "", I);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "ifnull(", I);
            s = Regex.Replace(s, @"\bCONVERT\s*\(\s*nvarchar\s*,", "sqlsrv_nvarchar(", I);
            // CAST(.. AS date) compares as the date at midnight, in the stored text form.
            s = Regex.Replace(s, @"\bCAST\s*\(\s*\u0001(\d+)\u0002\s+AS\s+date\s*\)", m =>
            {
                string lText = lLiterals[int.Parse(m.Groups[1].Value)].Trim('\'');
                return DateTime.TryParse(lText, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime lDate)
                       || DateTime.TryParse(lText, CultureInfo.InvariantCulture, DateTimeStyles.None, out lDate)
                    ? mark("'" + lDate.Date.ToString(DateFormat, CultureInfo.InvariantCulture) + "'")
                    : m.Value;
            }, I);
            s = Regex.Replace(s, @"\bCAST\s*\(\s*([\w.\[\]\u0001\u0002]+)\s+AS\s+date\s*\)", "strftime('%Y-%m-%d 00:00:00.000', $1)", I);
            s = splitStatements(s);
            for (Match m; (m = Regex.Match(s, @"\bSELECT\s+TOP\s+(\d+)\s", I)).Success;)
            {
                int lEnd = endOfSelect(s, m.Index + m.Length);
                s = s.Substring(0, m.Index) + "SELECT " + s.Substring(m.Index + m.Length, lEnd - m.Index - m.Length)
                    + " LIMIT " + m.Groups[1].Value + s.Substring(lEnd);
            }
            // '+' joins strings when an operand is a literal or a function that returns text.
            s = Regex.Replace(s, @"\+", m => leftIsText(s, m.Index - 1) || Regex.IsMatch(s.Substring(m.Index + 1), @"^\s*(\u0001|" + TextFunctions + @"\s*\()", I) ? "||" : "+");

            return Regex.Replace(s, "\u0001(\\d+)\u0002", m => lLiterals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>Ends a SELECT where the next one starts, for SELECTs sent one after another with no ';'.</summary>
        private static string splitStatements(string s)
        {
            var lOut = new StringBuilder();
            int lDepth = 0;
            bool lInSelect = false;
            foreach (Match lToken in Regex.Matches(s, @"\w+|\s+|."))
            {
                string t = lToken.Value;
                if (t == "(") lDepth++;
                else if (t == ")") lDepth--;
                else if (t == ";") lInSelect = false;
                else if (lDepth == 0 && t.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    if (lInSelect)
                        lOut.Append(';');
                    lInSelect = true;
                }
                lOut.Append(t);
            }
            return lOut.ToString();
        }

        /// <summary>Where the SELECT whose list starts at pStart ends: its closing ')' or ';' or the end.</summary>
        private static int endOfSelect(string s, int pStart)
        {
            for (int i = pStart, lDepth = 0; i < s.Length; i++)
            {
                if (s[i] == '(') lDepth++;
                else if (s[i] == ')' && lDepth-- == 0) return i;
                else if (s[i] == ';' && lDepth == 0) return i;
            }
            return s.Length;
        }

        private static bool leftIsText(string s, int i)
        {
            while (i >= 0 && char.IsWhiteSpace(s[i])) i--;
            if (i < 0 || s[i] == '\u0002') return i >= 0;
            if (s[i] != ')') return false;
            for (int lDepth = 0; i >= 0; i--)
            {
                if (s[i] == ')') lDepth++;
                else if (s[i] == '(' && --lDepth == 0) break;
            }
            return i > 0 && Regex.IsMatch(s.Substring(0, i), @"\b" + TextFunctions + @"\s*$", I);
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
                decimal.TryParse(Convert.ToString(pValue, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out _) ? 1 : 0);
            pConnection.CreateFunction("Replicate", (string pText, int pCount) =>
                pText == null ? null : string.Concat(Enumerable.Repeat(pText, Math.Max(pCount, 0))));
            pConnection.CreateFunction("Right", (string pText, int pCount) => pText?.Substring(Math.Max(pText.Length - Math.Max(pCount, 0), 0)));
            pConnection.CreateFunction("Left", (string pText, int pCount) => pText?.Substring(0, Math.Min(Math.Max(pCount, 0), pText.Length)));
            // CONVERT(nvarchar, x); varbinary holds nvarchar text as UTF-16.
            pConnection.CreateFunction("sqlsrv_nvarchar", (object pValue) =>
                pValue is byte[] lBytes ? Encoding.Unicode.GetString(lBytes) : pValue == null ? null : Convert.ToString(pValue, CultureInfo.InvariantCulture));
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
