/*
 * Builds SELECT text from fragments the caller supplies and leaves execution to four abstract
 * members that a subclass implements. The query helpers build on each other: getDS builds the SQL,
 * getDT takes its first table, and getDRs takes that table's rows. getFirstDR, queryByOP and
 * countByOP then read from those rows. Table, where and order text is pasted in unchanged, so
 * callers must pass valid SQL fragments. sqlValue and sqlValues turn .NET values into SQL literals
 * for statements the caller writes.
 */
using System;
using System.Collections;
using System.Data;

namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// 数据库连接抽象类：查询语句在此拼装，执行由子类完成
    /// </summary>
    public abstract class DBConn
    {
        /// <summary>
        /// 连接字串
        /// </summary>
        public string DBConnString { get; set; }

        /// <summary>
        /// 最后执行的SQL
        /// </summary>
        public string LastSQL { get; set; }

        /// <summary>
        /// 最后一次异常
        /// </summary>
        public Exception LastException { get; set; }

        public abstract DataSet getDSBySQL(string strSQL);
        public abstract bool hasRecord(string strTableName, string strWhere);
        public abstract bool execute(string strSQL);
        public abstract bool ExecuteBinaryData(string strSQL, byte[] data);

        /// <summary>
        /// 测试连接
        /// </summary>
        public virtual bool testConnect()
        {
            try
            {
                // Succeeds only if getDSBySQL leaves LastException null, so it depends on the
                // subclass recording errors there. An exception that escapes is caught below
                // instead.
                getDSBySQL("Select 1");
                return LastException == null;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 拼装查询语句
        /// </summary>
        protected string buildSQL(string strSelect, string strTableName, string strWhere, string strOrder)
        {
            // Example: buildSQL("", "T", "Id>1", "Name") gives "Select * From T Where Id>1  Order
            // By Name ".
            string strSQL = string.Format("Select {0} From {1}", string.IsNullOrEmpty(strSelect) ? "*" : strSelect, strTableName);
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSQL += " Where " + strWhere + " ";
            }
            if (!string.IsNullOrEmpty(strOrder))
            {
                strSQL += " Order By " + strOrder + " ";
            }
            return strSQL;
        }

        public DataSet getDS(string strTableName, string strWhere, string strOrder)
        {
            return getDS("", strTableName, strWhere, strOrder);
        }

        public DataSet getDS(string strSelect, string strTableName, string strWhere, string strOrder)
        {
            return getDSBySQL(buildSQL(strSelect, strTableName, strWhere, strOrder));
        }

        public DataTable getDT(string strSelect, string strTableName, string strWhere, string strOrder)
        {
            // Tables[0] assumes the set holds at least one table; SqlDBConn returns a set with one
            // empty table on failure, so the index still works there.
            return getDS(strSelect, strTableName, strWhere, strOrder).Tables[0];
        }

        public DataRowCollection getDRs(string strSelect, string strTableName, string strWhere, string strOrder)
        {
            return getDT(strSelect, strTableName, strWhere, strOrder).Rows;
        }

        /// <summary>
        /// 根据条件查询第一条，没有时返回null
        /// </summary>
        public DataRow getFirstDR(string strSelect, string strTableName, string strWhere, string strOrder)
        {
            // Puts Top 1 (SQL Server syntax) in front of the select list so only one row is
            // fetched; for example, "Name" becomes "Top 1 Name".
            string strTop = "Top 1 " + (string.IsNullOrEmpty(strSelect) ? "*" : strSelect);
            DataRowCollection rows = getDRs(strTop, strTableName, strWhere, strOrder);
            return rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>
        /// 查询表达式的值，返回整数
        /// </summary>
        public int queryByOP(string strTableName, string strSelect, string strWhere)
        {
            DataRowCollection rows = getDRs(strSelect, strTableName, strWhere, "");
            // No row, or a NULL in the first cell (such as Max over no rows), gives 0, which looks
            // the same as a real zero.
            if (rows.Count == 0 || rows[0][0] == DBNull.Value)
            {
                return 0;
            }
            // Convert.ToInt32 throws for a value outside the int range, such as a bigint above
            // int.MaxValue.
            return System.Convert.ToInt32(rows[0][0]);
        }

        /// <summary>
        /// 聚合查询，如 Count(*)
        /// </summary>
        public int countByOP(string strTableName, string strOP, string strField, string strWhere)
        {
            // Example: countByOP("T", "Count", "*", "") runs "Select Count(*) From T".
            return queryByOP(strTableName, string.Format("{0}({1})", strOP, strField), strWhere);
        }

        /// <summary>
        /// 格式化数据库操作项
        /// </summary>
        public virtual string sqlValue(Object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.String:
                    // Strings become Unicode literals with single quotes doubled, so O'Neil
                    // becomes N'O''Neil'.
                    return String.Format("N'{0}'", value.ToString().Replace("'", "''"));
                case TypeCode.DateTime:
                    // Dates are written to the second, so any milliseconds are dropped.
                    return String.Format("'{0:yyyy-MM-dd HH:mm:ss}'", value);
                case TypeCode.Boolean:
                    return (bool)value ? "1" : "0";
                case TypeCode.Object:
                    // Values with TypeCode.Object, such as a byte array or a Guid, throw here;
                    // binary data can be sent as the @data parameter of ExecuteBinaryData.
                    throw new ArgumentException("不支持的数据类型：" + value.GetType());
                default:
                    // Numbers use the invariant culture, so 1.5 stays "1.5" whatever decimal
                    // separator the machine uses.
                    return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 格式化数据库操作项列表，以逗号分隔
        /// </summary>
        public string sqlValues(ArrayList listValue)
        {
            string[] values = new string[listValue.Count];
            for (int i = 0; i < listValue.Count; i++)
            {
                // The output keeps the list order; for example, {"a", 3, null} gives
                // "N'a',3,NULL".
                values[i] = sqlValue(listValue[i]);
            }
            return string.Join(",", values);
        }
    }
}
