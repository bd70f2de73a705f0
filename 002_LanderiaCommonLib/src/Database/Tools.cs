/*
 * Counts the rows in a DataSet's first table, returning 0 when the set holds no tables instead of
 * throwing.
 */
using System.Data;

namespace Landeria.CommonLib.Database
{
    public class Tools
    {
        /// <summary>
        /// 获取数据集中第一张表的记录行数
        /// </summary>
        public static int getDSRowCount(DataSet ds)
        {
            int iCount = 0;
            if (ds.Tables.Count > 0)
            {
                iCount = ds.Tables[0].Rows.Count;
            }
            return iCount;
        }
    }
}
