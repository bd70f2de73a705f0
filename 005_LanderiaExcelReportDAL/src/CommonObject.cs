/*
 * Two abstract bases for table objects, which differ in where their database connection comes
 * from. CommonTableObject connects in its constructor from the "ConnectStringForLanderia" app
 * setting, always as SQL Server, and only logs a failed test. ExcelReportTableObject starts
 * unconnected and gets its connection later through setConnectInfo, which returns the test result
 * to the caller. Each of them replaces DBControll with a new DBControl, so the object uses
 * whatever connection was set last.
 */
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;

namespace Landeria.ExcelReport.DAL
{
    /// <summary>
    /// 连接公共库的数据表对象
    /// </summary>
    public abstract class CommonTableObject : TableObject
    {
        /// <summary>
        /// DataCenter, ReportDataSet and Template run this before their own constructors set
        /// ObjectName; a failed test only writes a log entry, so the object is still created and
        /// the caller is not told.
        /// </summary>
        public CommonTableObject()
        {
            //连接字串
            string sConnectString = Global.Instance.appConfig.getValue("ConnectStringForLanderia");

            this.DBControll = new DBControl();
            this.DBControll.DBConnType = DBControl.DBConnectType.DBConnectType_SQLDB;
            this.DBControll.DBConnect.DBConnString = sConnectString;

            if (!this.DBControll.DBConnect.testConnect())
            {
                Log.OutputError(string.Format("无法连接数据库，连接字串{0}。：", sConnectString));
            }
        }

    }


    /// <summary>
    /// 连接某数据库的表对象
    /// </summary>
    public abstract class ExcelReportTableObject : TableObject
    {
        public ExcelReportTableObject()
            : base()
        { }

        /// <summary>
        /// 设置连接串
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strConnString"></param>
        public bool setConnectInfo(string strType, string strConnString)
        {
            //连接字串
            string sConnectString = strConnString;

            // A new DBControl replaces any earlier one, so calling this again moves the object to
            // the new database.
            this.DBControll = new DBControl();
            // Only "SQLServer" and "Access"/"OLEDB" are matched; any other type leaves the connection
            // type at the DBControl default with no error.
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
                Log.OutputError(string.Format("无法连接数据库，连接字串{0}。：", sConnectString));
                // The string has already been applied, so on failure the object keeps the settings
                // that failed the test.
                return false;
            }

            return true;

        }
    }

}
