/*
 * Adds a connection test to the data-center editor; all columns are listed in fID order.
 */
using System.Data;
using Landeria.Framework.UI.Winform;

namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 数据中心维护
    /// </summary>
    public class DataCenterList : AdminList<Landeria.ExcelReport.DAL.DataCenter, Landeria.ExcelReport.Model.DataCenter>
    {
        public DataCenterList()
            : base(new Landeria.ExcelReport.BLL.DataCenter(), "", "", "fID")
        {
            addButton("测试连接", delegate { testConnect(); });
        }

        public void testConnect()
        {
            DataRow row = currentRow();
            if (row == null) return;
            Landeria.ExcelReport.BLL.ReportServer server = new Landeria.ExcelReport.BLL.ReportServer();
            // Uses the type and connection string as they stand in the grid, so edits can be
            // tested before they are saved.
            bool isConnected = server.testConnect(row["fType"].ToString(), row["fConnString"].ToString());
            MessageForm.showMessage(isConnected ? "连接成功。" : "连接失败。");
        }
    }
}
