/*
 * Maps data-center records to the tExcelReport_DataCenter table of the common database, whose
 * connection comes from CommonTableObject. insert takes a Model.DataCenter and gives its
 * serialized values to the base insert template. update builds an Update keyed on fID, passing
 * each value through sqlValue. getName and getConnString each read one column of the row found by
 * fID.
 */
using System.Collections;
using Landeria.CommonLib.Architecture;
using System.Data;
using Landeria.CommonLib.Database;
using Landeria.ExcelReport.Model;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 数据中心，数据表对象
    /// </summary>
    public class DataCenter : CommonTableObject
    {
        public DataCenter()
        {
            // ObjectName fills the {0} placeholder of every SQL template in this class.
            ObjectName = "tExcelReport_DataCenter";
        }

        #region 重载的函数
        public override bool insert(ModelObject data)
        {
            Model.DataCenter datacenter = data as Model.DataCenter;

            // The list must follow the column order named below, fNumber through fMemo, because it
            // fills the Values({1}) part.
            ArrayList slist = datacenter.serialize2ArrayList();
            return insert("Insert Into {0}(fNumber,fName,fType,fConnString,fMemo) Values({1})", slist);
        }

        public override bool update(ModelObject data)
        {
            Model.DataCenter datacenter = data as Model.DataCenter;

            // Placeholders are shifted by one: {1} is the id for the Where clause and {2} to {6}
            // are the set columns, in the same order as the Format arguments.
            string sSql = "Update {0} Set fNumber={2},fName={3},fType={4},fConnString={5},fMemo={6} Where fID={1}";
            sSql = string.Format(sSql, ObjectName,
                DBControll.DBConnect.sqlValue(datacenter.id),
                DBControll.DBConnect.sqlValue(datacenter.number),
                DBControll.DBConnect.sqlValue(datacenter.name),
                DBControll.DBConnect.sqlValue(datacenter.type),
                DBControll.DBConnect.sqlValue(datacenter.connString),
                DBControll.DBConnect.sqlValue(datacenter.memo));

            return DBControll.DBConnect.execute(sSql);
        }
        #endregion

        /// <summary>
        /// 数据中心名
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string getName(string id)
        {
            DataRow row = getByID(id);
            return row["fName"].ToString();
        }

        /// <summary>
        /// 定义的连接串
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string getConnString(string id)
        {
            DataRow row = getByID(id);
            return row["fConnString"].ToString();
        }
    }
}
