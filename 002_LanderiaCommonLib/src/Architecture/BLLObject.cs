/*
 * Generic business-logic base that forwards inserts, updates, deletes and queries to one
 * data-access object. That object is built lazily from the type argument T by Factory<T> and
 * cached in objDAL. Every public method goes through getDALObject first, so the object is created
 * on first use and reused afterwards, and the write methods also cast it to TableObject. Query
 * results come back either as DataSet/DataTable or as objects of a caller-chosen type U, which
 * Factory<U> builds from each DataRow.
 */
using System;
using System.Collections;
using Landeria.CommonLib.Database;
using System.Data;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.Architecture
{
    /// <summary>
    /// 模型层的业务逻辑对象
    /// </summary>
    [Serializable]
    abstract public class BLLObject<T>
    {
        /// <summary>
        /// Cached data-access object; it is public, so it can be assigned directly, and
        /// getDALObject only builds a new one while it is null.
        /// </summary>
        public Database.DALObject objDAL;

        public BLLObject()
        {

        }

        /// <summary>
        /// 获取数据库操作对象
        /// </summary>
        public Database.DALObject getDALObject()
        {
            // The first call builds the object through createDALObject and later calls return the
            // same instance, so all methods share its connection settings.
            if (objDAL == null)
            {
                objDAL = createDALObject();
            }
            return objDAL;
        }

        /// <summary>
        /// 创建TableObject
        /// </summary>
        protected TableObject createTableObject()
        {
            return Factory<T>.createInstance() as TableObject;
        }

        /// <summary>
        /// 创建DALObject
        /// </summary>
        protected Database.DALObject createDALObject()
        {
            // The as-cast yields null when the object Factory<T> produces is not a DALObject;
            // objDAL then stays null and creation is retried on every call.
            return Factory<T>.createInstance() as Database.DALObject;
        }

        /// <summary>
        /// 插入
        /// </summary>
        public bool insert(ModelObject data)
        {
            // Writes require the cached object to be a TableObject; for any other DALObject, such
            // as a ViewObject, the as-cast gives null and the next line throws
            // NullReferenceException.
            TableObject objTable = getDALObject() as TableObject;
            return objTable.insert(data);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public bool update(ModelObject data)
        {
            TableObject objTable = getDALObject() as TableObject;
            return objTable.update(data);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public bool delete(string pkValue)
        {
            TableObject objTable = getDALObject() as TableObject;
            return objTable.delete(pkValue);
        }


        /// <summary>
        /// 查询对象是否存在
        /// </summary>
        public bool hasRecord(string strWhere)
        {
            return getDALObject().hasRecord(strWhere);
        }

        /// <summary>
        /// 获取对象数据集
        /// </summary>
        public DataSet getDS(string strSelect, string strWhere, string strOrder)
        {
            return getDALObject().getDS(strSelect, strWhere, strOrder);
        }

        /// <summary>
        /// 获取对象数据表
        /// </summary>
        public DataTable getDT(string strSelect, string strWhere, string strOrder)
        {
            return getDALObject().getDT(strSelect, strWhere, strOrder);
        }

        public string getLastExceptionMessage()
        {
            return getDALObject().getLastExceptionMessage();
        }

        public Exception getLastException()
        {
            return getDALObject().getLastException();
        }

        /// <summary>
        /// 根据ID获取一条记录
        /// </summary>
        public U getByID<U>(string id)
        {
            DataRow row = getDALObject().getByID(id);
            return Factory<U>.createInstance(row);
        }

        /// <summary>
        /// 获取第一条记录对象
        /// </summary>
        public U getFirst<U>(string strSelect, string strWhere, string strOrder)
        {
            DataRow row = getDALObject().getFirst(strSelect, strWhere, strOrder);
            return Factory<U>.createInstance(row);
        }

        /// <summary>
        /// 根据查询条件获取ArrayList对象
        /// </summary>
        public ArrayList query<U>(string strSelect, string strWhere, string strOrder)
        {
            ArrayList list = new ArrayList();
            try
            {
                //获取表信息
                DataSet ds = getDALObject().getAll(strSelect, strWhere, strOrder);
                // Only the first table is read, and each row becomes one U via Factory<U>. If
                // getAll returns no tables or throws, the exception is logged and the list built
                // so far, often empty, is returned instead of failing.
                foreach (DataRow row in ds.Tables[0].Rows) 
                {
                    list.Add(Factory<U>.createInstance(row));
                }
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            return list;
        }
    }
}
