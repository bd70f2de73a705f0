using System;
using System.Data;

using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;
using Landeria.CommonLib.Architecture;
using Landeria.ExcelReport.Model;
using DALObject = Landeria.CommonLib.Database.DALObject;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 服务器Excel表查询用,Excel在服务器上才用。
    /// </summary>
    public class ExcelData : DALObject
    {
        public ExcelData()
            : base()
        { }

        /// <summary>
        /// 设置表名
        /// </summary>
        public void setTableName(string name)
        {
            this.ObjectName = name;
        }

        /// <summary>
        /// 设置连接信息。在其他之前设置。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strConn"></param>
        public void setServerInfo(string type, string strConn)
        {
            // Call this before getDS; the type must be "SQLServer", "OLEDB" or "Access" exactly,
            // and any other value throws.
            switch (type)
            {
                case "SQLServer":
                    this.DBControll.DBConnType = DBControl.DBConnectType.DBConnectType_SQLDB;
                    break;
                case "OLEDB":
                case "Access":
                    this.DBControll.DBConnType = DBControl.DBConnectType.DBConnectType_OLEDB;
                    break;
                default:
                    // The exception carries no message, so callers see only a generic failure.
                    throw (new Exception());
            }

            this.DBControll.DBConnect.DBConnString = strConn;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet getDS(string sql)
        {
            // The SQL runs unchanged against the configured source, with no connection test first.
            return DBControll.DBConnect.getDSBySQL(sql);
        }

    }

}
