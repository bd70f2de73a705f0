/*
 * Runs SQL against SQL Server and opens a new connection for each call through run. run records
 * the statement in LastSQL and clears LastException before executing. On any exception it logs the
 * SQL and the error, stores the exception and returns the failure value the caller passed in. Each
 * public method supplies its own work on the open command plus its failure result, so database
 * errors come back as that value instead of an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// SQL Server 数据库连接；出错时记入 LastException
    /// </summary>
    public class SqlDBConn : DBConn
    {
        public SqlConnection getConn()
        {
            return new SqlConnection(this.DBConnString);
        }

        private T run<T>(string strSQL, Func<SqlCommand, T> action, T failed)
        {
            this.LastSQL = strSQL;
            // Clearing it first means LastException afterwards belongs to this call only, which
            // testConnect relies on.
            this.LastException = null;
            try
            {
                using (SqlConnection conn = getConn())
                using (SqlCommand cmd = new SqlCommand(strSQL, conn))
                {
                    conn.Open();
                    return action(cmd);
                }
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                Log.OutputError(strSQL);
                Log.OutputException(ex);
                return failed;
            }
        }

        /// <summary>
        /// 从数据库获取指定结构数据集，出错时返回一张空表
        /// </summary>
        public override DataSet getDSBySQL(string strSQL)
        {
            DataSet failed = new DataSet();
            // The failure set holds one empty table, so getDT's Tables[0] and a row count of 0
            // still work after an error.
            failed.Tables.Add();
            return run(strSQL, cmd =>
            {
                DataSet ds = new DataSet();
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }, failed);
        }

        /// <summary>
        /// 查询指定条件的记录是否存在
        /// </summary>
        public override bool hasRecord(string strTableName, string strWhere)
        {
            string strSQL = string.Format("Select Top 1 * From {0}", strTableName);
            // strWhere must not be null here, since its Length is read before run; an empty string
            // means no Where clause.
            if (strWhere.Length > 0)
            {
                strSQL += " Where " + strWhere + " ";
            }
            return run(strSQL, cmd =>
            {
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    return dr.HasRows;
                }
            }, false);
        }

        public override bool execute(string strSQL)
        {
            return run(strSQL, cmd => { cmd.ExecuteNonQuery(); return true; }, false);
        }

        /// <summary>
        /// 执行带二进制参数 @data 的语句
        /// </summary>
        public override bool ExecuteBinaryData(string strSQL, byte[] data)
        {
            return run(strSQL, cmd =>
            {
                // A size of -1 maps to varbinary(max), and a null array is sent as DBNull so the
                // column gets NULL.
                cmd.Parameters.Add("@data", SqlDbType.VarBinary, -1).Value = (object)data ?? DBNull.Value;
                cmd.ExecuteNonQuery();
                return true;
            }, false);
        }
    }
}
