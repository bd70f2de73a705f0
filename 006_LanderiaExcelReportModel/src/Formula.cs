/*
 * Parses a report formula that starts with "SQL:" into a dataset number, a column list, where
 * text, group-by text, order text and a group list. parse checks the prefix, splits the text into
 * six sections and passes each to one helper in fixed order, and sets isValid only when all six
 * succeed. serialize2ArrayList flattens the parsed values into one list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Architecture;
namespace Landeria.ExcelReport.Model
{
    public class Formula : ModelObject
    {
        public const string flag = "SQL:";

        public Formula()
        {
            columns = new ArrayList();
            groups = new ArrayList();
        }

        public string datasetNumber { get; set; }
        public ArrayList columns { get; set; }
        /// <summary>
        /// 此处WHERE并不包含WHERE关键字
        /// </summary>
        public string where { get; set; }
        public string order { get; set; }
        public string groupBy { get; set; }
        public ArrayList groups { get; set; }

        public bool parse(string formula)
        {
            string f = formula;

            const int fieldCount = 6;

            // @curDate is replaced before splitting, so the date text lands in whichever section
            // held it; the prefix checks below still read the unreplaced formula.
            f = f.Replace("@curDate", Landeria.CommonLib.Common.String.convertFrom(DateTime.Now));

            if (formula.Length <= Formula.flag.Length)
                return false;

            if (formula.Substring(0, Formula.flag.Length) != Formula.flag)
                return false;

            string[] seps = { "}," };
            string[] parts = f.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            // Every section but the last loses its "}," in the split; any other count, such as a
            // "}," inside a value, rejects the formula.
            if (parts.Length != fieldCount)
                return false;

            if (!getDataSetNumber(parts[0]))
                return false;

            if (!getColumns(parts[1]))
                return false;

            if (!getWhere(parts[2]))
                return false;

            if (!getGroupBy(parts[3]))
                return false;

            if (!getOrder(parts[4]))
                return false;

            if (!getGroup(parts[5]))
                return false;

            isValid = true;

            return true;
        }

        protected bool getDataSetNumber(string buffer)
        {
            // Skips the four-character flag plus two more characters and keeps the rest of the
            // first section.
            datasetNumber = buffer.Substring(flag.Length + 2);
            return true;
        }

        protected bool getColumns(string buffer)
        {
            buffer = buffer.Trim();

            // Drops the first character after trimming; empty entries from doubled or trailing
            // commas are skipped, and entries pile up if parse runs again on the same object.
            string col = buffer.Substring(1);

            string[] strs = col.Split(',');
            foreach(string str in strs)
            {
                if (str.Length > 0)
                    columns.Add(str);
            }

            return true;
        }

        protected bool getWhere(string buffer)
        {
            int left = buffer.IndexOf('{');
            where = buffer.Substring(left + 1);
            return true;
        }

        protected bool getOrder(string buffer)
        {
            buffer = buffer.Trim();
            order = buffer.Substring(1);
            return true;
        }

        protected bool getGroupBy(string buffer)
        {
            buffer = buffer.Trim();
            groupBy = buffer.Substring(1);
            return true;
        }

        protected bool getGroup(string buffer)
        {
            buffer = buffer.Trim();
            // The last section keeps its closing characters: "{a,b}}" (length 6) gives
            // Substring(1, 3) = "a,b". Unlike columns, empty entries are added here.
            string strGroup = buffer.Substring(1, buffer.Length-3);
            string[] tGroups = strGroup.Split(',');
            foreach (string tGroup in tGroups)
            {
                groups.Add(tGroup);
            }
            return true;
        }

        public override ArrayList serialize2ArrayList()
        {
            // Callers must read entries by position, since the column and group counts vary.
            ArrayList result = new ArrayList();
            result.Add(datasetNumber);
            result.AddRange(columns);
            result.Add(where);
            result.Add(order);
            result.AddRange(groups);
            return result;
        }
    }
}
