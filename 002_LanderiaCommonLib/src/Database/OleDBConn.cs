/*
 * Runs SQL against an OLE DB source named by the inherited DBConnString, and turns values into SQL
 * literals. Each query method opens its own connection from getConn and stores the statement text
 * in LastSQL before running it. It closes the connection in a finally block, so no connection
 * stays open between calls. Exceptions from the provider reach the caller after the close. SQL
 * text is built by string concatenation, and sqlValue is available to format literals.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Landeria.CommonLib.Database
{
    public class OleDBConn : DBConn
    {
        /// <summary>
        /// Returns a new, unopened connection on each call; the callers open and close it
        /// themselves.
        /// </summary>
        public OleDbConnection getConn()
        {
            return new OleDbConnection(this.DBConnString);
        }

        /// <summary>
        /// 从数据库获取指定结构数据集
        /// </summary>
        public override DataSet getDSBySQL(string strSQL)
        {
            DataSet ds = new DataSet();
            OleDbConnection conn = getConn();
            if (conn != null)
            {
                this.LastSQL = strSQL;
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);

                try
                {
                    conn.Open();
                    OleDbDataAdapter adp = new OleDbDataAdapter(cmd);
                    // Fill loads the statement's results into the DataSet, and a select with no
                    // matching rows still leaves an empty table.
                    adp.Fill(ds);
                }
                finally
                {
                    conn.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// 根据条件查询一条
        /// </summary>
        public DataRow getDRBySQL(string strTableName, string strWhere, string strOrder)
        {
            DataSet ds = new DataSet();
            OleDbConnection conn = getConn();
            if (conn != null)
            {
                // Builds, for example, Select Top 1 * From Users Where Id=5 Order By Name from the
                // three arguments. An empty strWhere or strOrder leaves that clause out, but
                // neither may be null because Length is read.
                string strSQL = string.Format("Select Top 1 * From {0}", strTableName);
                if (strWhere.Length > 0)
                {
                    strSQL += " Where " + strWhere + " ";
                }
                if (strOrder.Length > 0)
                {
                    strSQL += " Order By " + strOrder + " ";
                }
                this.LastSQL = strSQL;
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);

                try
                {
                    conn.Open();
                    OleDbDataReader dr = cmd.ExecuteReader();
                    // The loaded table takes strTableName as its name.
                    ds.Load(dr, LoadOption.OverwriteChanges, new string[] { strTableName });
                }
                finally
                {
                    conn.Close();
                }
            }
            // No matching record gives null.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }

        /// <summary>
        /// 查询指定条件的记录是否存在
        /// </summary>
        public override bool hasRecord(string strTableName, string strWhere)
        {
            OleDbConnection conn = getConn();
            if (conn != null)
            {
                string strSQL = string.Format("Select Top 1 * From {0}", strTableName);
                if (strWhere.Length > 0)
                {
                    strSQL += " Where " + strWhere + " ";
                }
                this.LastSQL = strSQL;
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);

                try
                {
                    conn.Open();
                    OleDbDataReader dr = cmd.ExecuteReader();
                    // HasRows is read inside try, and the finally block still closes the
                    // connection after the value is returned.
                    return dr.HasRows;
                }
                finally
                {
                    conn.Close();
                }
            }
            return false;
        }

        public override bool execute(string strSQL)
        {
            OleDbConnection conn = getConn();
            if (conn != null)
            {
                this.LastSQL = strSQL;
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);

                try
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    conn.Close();
                }
                // True only means the statement ran without throwing; the affected row count from
                // ExecuteNonQuery is not kept.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 格式化数据库操作项
        /// </summary>
        public override string sqlValue(Object value)
        {
            string sqlValue = "";
            // The runtime type of value picks the format, so value must not be null.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.String:
                    {
                        // Single quotes are doubled, so it's becomes 'it''s'.
                        sqlValue = String.Format("'{0}'", value.ToString().Replace("'", "''"));
                        break;
                    }
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    {
                        sqlValue = String.Format("{0}", value);
                        break;
                    }
                case TypeCode.DateTime:
                    {
                        // The date is quoted in the current culture's default ToString form.
                        sqlValue = String.Format("'{0}'", value);
                        break;
                    }
                default:
                    {
                        // Decimal, double and boolean values are formatted as DBConn does.
                        return base.sqlValue(value);
                    }
            }
            return sqlValue;
        }

        public override bool ExecuteBinaryData(String strSQL, byte[] data)
        {
            return false;
        }
    }
}
