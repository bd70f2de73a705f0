/*
 * Runs the typed SQL against a data center chosen in a drop-down and shows the first result table
 * read-only. On Load the list is filled with the valid data centers in fID order, and the first is
 * selected. run copies the selected model's type and connection string into a new ExcelData object
 * for each query.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Landeria.Framework.UI.Winform;

namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 在选择的数据中心上执行查询语句并显示结果
    /// </summary>
    public class SQLQuery : UserControl
    {
        private ComboBox comboBoxServer = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 240 };
        private TextBox textBoxSQL = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Top, Height = 100 };
        private DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };

        public SQLQuery()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            Button buttonRun = new Button { Text = "执行", AutoSize = true };
            buttonRun.Click += delegate { run(); };
            panel.Controls.Add(comboBoxServer);
            panel.Controls.Add(buttonRun);
            // With all three docked, the panel added last takes the very top, the SQL box sits
            // under it, and the grid fills the rest.
            Controls.Add(grid);
            Controls.Add(textBoxSQL);
            Controls.Add(panel);

            // The combo shows each model's name property, while SelectedItem stays the DataCenter
            // object.
            comboBoxServer.DisplayMember = "name";
            Load += delegate
            {
                foreach (Landeria.ExcelReport.Model.DataCenter item in new Landeria.ExcelReport.BLL.DataCenter().query<Landeria.ExcelReport.Model.DataCenter>("", "", "fID"))
                {
                    if (item.isValid) comboBoxServer.Items.Add(item);
                }
                if (comboBoxServer.Items.Count > 0) comboBoxServer.SelectedIndex = 0;
            };
        }

        public void run()
        {
            Landeria.ExcelReport.Model.DataCenter server = comboBoxServer.SelectedItem as Landeria.ExcelReport.Model.DataCenter;
            if (server == null) return;
            Landeria.ExcelReport.DAL.ExcelData data = new Landeria.ExcelReport.DAL.ExcelData();
            try
            {
                data.setServerInfo(server.type, server.connString);
                DataSet ds = data.getDS(textBoxSQL.Text);
                // Errors reported through getLastException rather than thrown are shown, and the
                // grid is still bound to the returned DataSet.
                if (data.getLastException() != null)
                {
                    MessageForm.showMessage(data.getLastException().Message);
                }
                // Only the first table is shown; a DataSet without tables clears the grid.
                grid.DataSource = ds.Tables.Count > 0 ? ds.Tables[0] : null;
            }
            catch (Exception ex)
            {
                MessageForm.showMessage(ex.Message);
            }
        }
    }
}
