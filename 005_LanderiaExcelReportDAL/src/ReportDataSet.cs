/*
 * Maps report data sets, each holding a SQL statement tied to a catalog and a server, to the
 * tExcelReport_DataSet table of the common database. Unlike DataCenter, rows are looked up by
 * fNumber through getByPK, and both getName and getSQL use it. insert and update follow the same
 * pattern as the other table objects, with fID as the key for update.
 */
using System;
using System.Collections;
using Landeria.CommonLib.Architecture;
using System.Data;
using Landeria.CommonLib.Database;
using Landeria.ExcelReport.Model;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 查询集，数据表对象
    /// </summary>
    public class ReportDataSet : CommonTableObject
    {
        public ReportDataSet()
        {
            ObjectName = "tExcelReport_DataSet";
        }

        /// <summary>
        /// 通过主键查询
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public DataRow getByPK(string number)
        {
            // Single quotes are doubled so the number fits inside the quoted literal. For example,
            // O'Neil gives fNumber = 'O''Neil'. A null number becomes an empty string and so
            // searches for fNumber = ''.
            string sCondition = string.Format("fNumber = '{0}'", (number ?? "").Replace("'", "''"));
            return getFirst("", sCondition, "");
        }

        #region 重载的函数
        public override bool insert(ModelObject data)
        {
            Model.ReportDataSet dataset = data as Model.ReportDataSet;

            // The serialized values must follow the column order below, fNumber through fMemo,
            // because they fill Values({1}).
            ArrayList slist = dataset.serialize2ArrayList();
            return insert("Insert Into {0}(fNumber,fName,fCatalogID,fServerID,fSQL,fMemo) Values({1})", slist);
        }

        public override bool update(ModelObject data)
        {
            Model.ReportDataSet dataset = data as Model.ReportDataSet;

            // {1} is the id for the Where clause and {2} to {7} are the set columns, in the order
            // of the Format arguments. fSQL is written through sqlValue like every other column.
            string sSql = "Update {0} Set fNumber={2},fName={3},fCatalogID={4},fServerID={5},fSQL={6},fMemo={7} Where fID={1}";
            sSql = string.Format(sSql, ObjectName,
                DBControll.DBConnect.sqlValue(dataset.id),
                DBControll.DBConnect.sqlValue(dataset.number),
                DBControll.DBConnect.sqlValue(dataset.name),
                DBControll.DBConnect.sqlValue(dataset.catalogID),
                DBControll.DBConnect.sqlValue(dataset.serverID),
                DBControll.DBConnect.sqlValue(dataset.sql),
                DBControll.DBConnect.sqlValue(dataset.memo));

            return DBControll.DBConnect.execute(sSql);
        }
        #endregion

        /// <summary>
        /// 查询集名
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public string getName(string number)
        {
            DataRow row = getByPK(number);
            return row["fName"].ToString();
        }

        /// <summary>
        /// 查询语句
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public string getSQL(string number)
        {
            // The lookup is by number, not by fID, unlike getName in DataCenter and Template.
            DataRow row = getByPK(number);
            return row["fSQL"].ToString();
        }

    }

}
