using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;
using Landeria.CommonLib.Architecture;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 报表服务器，数据表对象。
    /// </summary>
    public class ReportServer : ExcelReportTableObject
    {
        /// <summary>
        /// Insert and update always return false, so no server rows can be saved through this
        /// class.
        /// </summary>
        public ReportServer()
            : base()
        { }

        #region 重载的虚函数
        public override bool insert(ModelObject data)
        {
            return false;
        }

        public override bool update(ModelObject data)
        {
            return false;
        }
        #endregion//重载的虚函数

        /// <summary>
        /// 检验连接
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strConnectString"></param>
        /// <returns></returns>
        public bool testConnect(string strType, string strConnectString)
        {
            //连接字串
            string sConnectString = strConnectString;

            // Replaces any earlier DBControl, so the last string tested becomes the connection
            // this object uses afterwards.
            this.DBControll = new DBControl();
            // Type names must match exactly and are case-sensitive; "Access" and "OLEDB" map to
            // OleDb, as in ExcelData.
            if (strType == "SQLServer")
            {
                this.DBControll.DBConnType = DBControl.DBConnectType.DBConnectType_SQLDB;
            }
            else if (strType == "Access" || strType == "OLEDB")
            {
                this.DBControll.DBConnType = DBControl.DBConnectType.DBConnectType_OLEDB;
            }

            this.DBControll.DBConnect.DBConnString = sConnectString;

            if (!this.DBControll.DBConnect.testConnect())
            {
                // The password is masked so the log holds no credentials.
                Log.OutputError(string.Format("无法连接数据库，连接字串{0}。：", System.Text.RegularExpressions.Regex.Replace(sConnectString, @"(Password|Pwd)\s*=[^;]*", "$1=***", System.Text.RegularExpressions.RegexOptions.IgnoreCase)));
                return false;
            }

            return true;
        }
    }
}
