// Stand-in for SQL Server, part 2 of 3: turns the T-SQL this project issues into SQLite SQL.
// Only what the project uses is translated: TOP n -> LIMIT n, the dbo. prefix, N'..' literals,
// int identity(1,1) primary key, (max) sizes, and scalar functions made by CREATE FUNCTION
// (kept in the table StandIn_Function and expanded inline where they are called).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Landeria.Stubs.SqlServer
{
    public class SqlFunction
    {
        public string Name;
        public string[] Params;
        public string Body;
    }

    public static class SqlTranslator
    {
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        static readonly Regex CreateFunction = new Regex(
            @"^\s*create\s+function\s+(?:dbo\.)?(\w+)\s*\(\s*(.*?)\)\s*returns\s+\w+(?:\s*\([^)]*\))?\s+as\s+begin\s+return\s*(.*?);?\s*end\s*;?\s*$", I);

        /// <summary>Reads a CREATE FUNCTION statement, or returns null for any other statement.</summary>
        public static SqlFunction ParseFunction(string sql)
        {
            Match m = CreateFunction.Match(Regex.Replace(sql, @"^\s*(--[^\n]*\n\s*)*", ""));
            if (!m.Success) return null;
            List<string> names = new List<string>();
            foreach (string p in m.Groups[2].Value.Split(','))
            {
                string t = p.Trim();
                if (t.Length > 0) names.Add(t.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0]);
            }
            return new SqlFunction { Name = m.Groups[1].Value, Params = names.ToArray(), Body = m.Groups[3].Value.Trim() };
        }

        /// <summary>Splits a batch at the semicolons outside string literals.</summary>
        public static List<string> SplitStatements(string batch)
        {
            List<string> result = new List<string>();
            if (ParseFunction(batch) != null)
            {
                result.Add(batch);
                return result;
            }
            List<string> lits = new List<string>();
            foreach (string part in Mask(batch, lits, false).Split(';'))
            {
                if (part.Trim().Length > 0) result.Add(Unmask(part, lits));
            }
            return result;
        }

        public static string Translate(string sql, IDictionary<string, SqlFunction> functions)
        {
            List<string> lits = new List<string>();
            string s = Mask(sql, lits, true);
            s = ExpandFunctions(s, lits, functions);
            s = Regex.Replace(s, @"\bdbo\.", "", I);
            s = Regex.Replace(s, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?(\s+primary\s+key)?",
                "INTEGER PRIMARY KEY AUTOINCREMENT", I);
            s = Regex.Replace(s, @"\(\s*max\s*\)", "", I);
            Match top = Regex.Match(s, @"^(\s*select\s+(?:distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?\s+", I);
            if (top.Success)
            {
                s = top.Groups[1].Value + s.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            }
            return Unmask(s, lits);
        }

        /// <summary>Replaces every string literal with a numbered mark, so that rewrites never touch them.</summary>
        static string Mask(string sql, List<string> lits, bool dropN)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    // A -- comment runs to the end of the line; it is dropped.
                    while (i + 1 < sql.Length && sql[i + 1] != '\n') i++;
                    continue;
                }
                if (c != '\'')
                {
                    sb.Append(c);
                    continue;
                }
                int end = i + 1;
                while (end < sql.Length)
                {
                    if (sql[end] == '\'')
                    {
                        if (end + 1 < sql.Length && sql[end + 1] == '\'') { end += 2; continue; }
                        break;
                    }
                    end++;
                }
                // N'..' is a T-SQL Unicode literal; SQLite's text is Unicode already.
                if (dropN && sb.Length > 0 && char.ToUpperInvariant(sb[sb.Length - 1]) == 'N'
                    && (sb.Length == 1 || !IsWordChar(sb[sb.Length - 2])))
                {
                    sb.Length--;
                }
                lits.Add(sql.Substring(i, Math.Min(end + 1, sql.Length) - i));
                sb.Append('\u0001').Append(lits.Count - 1).Append('\u0001');
                i = end;
            }
            return sb.ToString();
        }

        static string Unmask(string s, List<string> lits)
        {
            return Regex.Replace(s, "\u0001(\\d+)\u0001", m => lits[int.Parse(m.Groups[1].Value)]);
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '.';
        }

        /// <summary>
        /// Writes each call of a known scalar function as its body, with the arguments in place of the
        /// parameters. A bare column argument is qualified with the statement's first FROM table, so
        /// that it keeps meaning the outer row inside the body's own subquery.
        /// </summary>
        static string ExpandFunctions(string s, List<string> lits, IDictionary<string, SqlFunction> functions)
        {
            if (functions == null || functions.Count == 0) return s;
            Match from = Regex.Match(s, @"\bfrom\s+(?:dbo\.)?(\w+)", I);
            string outer = from.Success ? from.Groups[1].Value : null;
            foreach (SqlFunction f in functions.Values)
            {
                Regex call = new Regex(@"(?<![\w.])(?:dbo\.)?" + Regex.Escape(f.Name) + @"\s*\(", I);
                Match m;
                int start = 0;
                while ((m = call.Match(s, start)).Success)
                {
                    List<string> args = new List<string>();
                    int depth = 1, pos = m.Index + m.Length, argStart = pos;
                    for (; pos < s.Length && depth > 0; pos++)
                    {
                        if (s[pos] == '(') depth++;
                        else if (s[pos] == ')') depth--;
                        if ((depth == 1 && s[pos] == ',') || depth == 0)
                        {
                            args.Add(s.Substring(argStart, pos - argStart).Trim());
                            argStart = pos + 1;
                        }
                    }
                    string body = Mask(f.Body, lits, true);
                    for (int i = 0; i < f.Params.Length && i < args.Count; i++)
                    {
                        string arg = args[i];
                        if (outer != null && Regex.IsMatch(arg, @"^[A-Za-z_]\w*$")) arg = outer + "." + arg;
                        body = Regex.Replace(body, Regex.Escape(f.Params[i]) + @"(?!\w)", "(" + arg.Replace("$", "$$") + ")", I);
                    }
                    string replacement = "(" + body + ")";
                    s = s.Substring(0, m.Index) + replacement + s.Substring(pos);
                    start = m.Index + replacement.Length;
                }
            }
            return s;
        }
    }
}
