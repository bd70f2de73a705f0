/*
 * Abstract base for a data-access object bound to one table or view, named by ObjectName, which
 * subclasses set. Each query passes the caller's select, where and order fragments plus ObjectName
 * to the connection chosen by this object's own DBControl, created in the constructor. Results
 * come back as DataSet, DataTable, DataRow collections, single rows, counts or distinct-value
 * lists. The last database error is read back from that same connection.
 */
using System;
using System.Data;
using System.Collections;
using Landeria.CommonLib.Architecture;

namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// 数据对象抽象类
    /// </summary>
    abstract public class DALObject
    {
        public DALObject()
        {
            // Each instance gets its own DBControl, so changing the connection type or connection
            // on one object does not affect others.
            DBControll = new DBControl();
        }

        protected string ObjectName { get; set; }

        public string ErrorMessage { get; set; }

        public DBControl DBControll { get; set; }

        /// <summary>
        /// 查询指定条件对象是否存在
        /// </summary>
        public bool hasRecord(string strWhere)
        {
            return DBControll.DBConnect.hasRecord(ObjectName, strWhere);
        }

        /// <summary>
        /// 根据ID获取对象
        /// </summary>
        public DataRow getByID(string id)
        {
            // The id is inserted as-is without quotes, so it must already be valid SQL for the fID
            // column, e.g. "42" gives "fID = 42".
            string strWhere = string.Format("fID = {0}", id);
            return getFirst("", strWhere, "");
        }

        /// <summary>
        /// 获取对象，只返回第一条数据
        /// </summary>
        public DataRow getFirst(string strSelect, string strWhere, string strOrder)
        {
            return DBControll.DBConnect.getFirstDR(strSelect, ObjectName, strWhere, strOrder);
        }

        /// <summary>
        /// 获取业务表对象
        /// </summary>
        public DataSet getAll(string strSelect, string strWhere, string strOrder)
        {
            return DBControll.DBConnect.getDS(strSelect, ObjectName, strWhere, strOrder);
        }

        /// <summary>
        /// 获取指定结构的数据集
        /// result = Select 字段表达式 From 对象表达式
        /// </summary>
        public DataSet getDS(string strSelect, string strWhere, string strOrder)
        {
            return DBControll.DBConnect.getDS(strSelect, ObjectName, strWhere, strOrder);
        }

        /// <summary>
        /// 获取指定结构的数据表（自定义结构的查询）
        ///     result = Select 字段表达式 From 对象表达式
        /// </summary>
        public DataTable getDT(string strSelect, string strWhere, string strOrder)
        {
            return DBControll.DBConnect.getDT(strSelect, ObjectName, strWhere, strOrder);
        }

        /// <summary>
        /// 获取指定结构的数据集
        /// result = Select 字段表达式 From 对象表达式
        /// </summary>
        public DataRowCollection getDRs(string strSelect, string strWhere, string strOrder)
        {
            return DBControll.DBConnect.getDRs(strSelect, ObjectName, strWhere, strOrder);
        }

        /// <summary>
        /// 根据指定的条件查询数目
        /// </summary>
        public int getCount(string strSelect, string strWhere)
        {
            return DBControll.DBConnect.queryByOP(ObjectName, strSelect, strWhere);
        }

        /// <summary>
        /// 根据指定的条件查询数目
        /// </summary>
        public int getCount(string strWhere)
        {
            return DBControll.DBConnect.countByOP(ObjectName, "Count", "*", strWhere);
        }

        /// <summary>
        /// 获取查询字段内容，以ArrayList格式返回
        /// </summary>
        public ArrayList getDifferentValue(string strField)
        {
            // The default filter skips null and empty values, e.g. for field City the condition
            // becomes "City is not null and City <> ''".
            string strWhere = string.Format("{0} is not null and {0} <> ''", strField);
            return getDifferentValue(strField, strWhere);
        }

        /// <summary>
        /// 获取查询字段内容，以ArrayList格式返回
        /// </summary>
        public ArrayList getDifferentValue(string strField, string strWhere)
        {
            return getDifferentValue(strField, strWhere, "");
        }

        public ArrayList getDifferentValue(string strField, string strWhere, string strOrder)
        {
            ArrayList list = new ArrayList();

            // Rows are read back by strField, so it must be a plain column name that the DISTINCT
            // result keeps as its column name.
            string strSelect = string.Format("DISTINCT {0}", strField);
            DataSet ds = getAll(strSelect, strWhere, strOrder);
            // Tools.getDSRowCount returns 0 when the set has no tables, so an empty result yields
            // an empty list instead of an indexing error.
            for (int i = 0; i < Tools.getDSRowCount(ds); i++)
            {
                list.Add(ds.Tables[0].Rows[i][strField].ToString());
            }

            return list;
        }

        /// <summary>
        /// 获取上一次异常情况
        /// </summary>
        public Exception getLastException()
        {
            return DBControll.DBConnect.LastException;
        }

        public string getLastExceptionMessage()
        {
            return DBControll.DBConnect.LastException.Message;
        }
    }
}
