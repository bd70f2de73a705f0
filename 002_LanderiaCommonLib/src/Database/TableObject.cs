/*
 * Abstract data-access base for writable tables. Subclasses supply insert and update for
 * ModelObject, and the helpers here build Update and Delete statements against ObjectName and run
 * them through the connection's execute. The update and clearAll helpers log errors and return
 * false. delete and the format-based insert let exceptions from execute reach the caller.
 */
using System;
using System.Collections;
using Landeria.CommonLib.Architecture;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// 数据表对象类
    /// </summary>
    abstract public class TableObject : DALObject
    {
        abstract public bool insert(ModelObject data);
        abstract public bool update(ModelObject data);

        /// <summary>
        /// 更新表字段
        /// </summary>
        public bool updateForString(string strFieldName, string strValue, string strWhere)
        {
            try
            {
                // A non-empty condition gets a Where prefix, while an empty one leaves the
                // statement unrestricted, so every row is updated. A null condition throws here
                // and ends in the catch with false.
                if (strWhere.Length>0)
                {
                    strWhere = " Where " + strWhere;
                }
                string strSQLFormat = "Update {0} Set {1} = '{2}' {3}";
                // The value is quoted with single quotes doubled and null treated as empty, e.g.
                // field Name, value O'Neil, condition fID=3 on table T gives "Update T Set Name =
                // 'O''Neil'  Where fID=3".
                string strSQL = string.Format(strSQLFormat, ObjectName, strFieldName, (strValue ?? "").Replace("'", "''"), strWhere);
                return DBControll.DBConnect.execute(strSQL);
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            return false;
        }

        /// <summary>
        /// 更新表字段
        /// </summary>
        public bool updateForInt(string strFieldName, string value, string strWhere)
        {
            try
            {
                if (strWhere.Length > 0)
                {
                    strWhere = " Where " + strWhere;
                }
                string strSQLFormat = "Update {0} Set {1} = {2} {3}";
                // The value goes in unquoted, so it must already be a valid numeric SQL literal.
                string strSQL = string.Format(strSQLFormat,ObjectName, strFieldName, value, strWhere);
                return DBControll.DBConnect.execute(strSQL);
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            return false;
        }

        /// <summary>
        /// 更新表字段
        /// </summary>
        public bool update(string strFieldName, Object objValue, string strWhere)
        {
            try
            {
                if (strWhere.Length > 0)
                {
                    strWhere = " Where " + strWhere;
                }
                string strSQLFormat = "Update {0} Set {1} = {2} {3}";
                // objValue.ToString() is used verbatim, so string values need their own quotes; a
                // null objValue throws and is caught.
                string strSQL = string.Format(strSQLFormat,ObjectName, strFieldName, objValue.ToString(), strWhere);
                return DBControll.DBConnect.execute(strSQL);
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            return false;
        }

        /// <summary>
        /// 删除所有
        /// </summary>
        public bool clearAll(string strWhere)
        {
            try
            {
                if (strWhere.Length > 0)
                {
                    strWhere = " Where " + strWhere;
                }
                // With an empty condition this deletes every row of the table.
                string strSQL = string.Format("Delete From {0} {1}", ObjectName, strWhere);
                return DBControll.DBConnect.execute(strSQL);
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            return false;
        }

        /// <summary>
        /// 根据ID删除记录
        /// </summary>
        public bool delete(string fID)
        {
            string strSQL = string.Format("Delete From {0} Where fID={1}", ObjectName, fID);
            return DBControll.DBConnect.execute(strSQL);
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        public bool insert(string strSQLFormat, ArrayList listValue)
        {
            // strSQLFormat must use {0} for the table name and {1} for the text
            // DBConnect.sqlValues produces from listValue.
            string strSQL = string.Format(strSQLFormat, ObjectName, DBControll.DBConnect.sqlValues(listValue));
            return DBControll.DBConnect.execute(strSQL);
        }
    }
}
