/*
 * A generic editor for one table. refresh loads rows through the BLL with the stored select, where
 * and order, calls the bind hook, then shows the table in the grid. add appends a blank row; save
 * turns the current row into a model and inserts or updates it; delete removes it by fID after
 * confirmation. The table exists only after the first refresh, which the Load event performs.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Landeria.CommonLib.Architecture;
using Landeria.Framework.UI.Winform;

namespace Landeria.ExcelReport.Admin
{
    /// <summary>
    /// 列表维护：表的记录显示在可编辑的表格中。
    /// 保存当前行（没有fID的为新增，否则更新），删除当前行。
    /// </summary>
    public class AdminList<TDAL, TModel> : UserControl where TModel : ModelObject
    {
        protected BLLObject<TDAL> bll;
        protected string select, where, order;
        protected DataTable table;
        protected DataGridView grid = new DataGridView();
        protected FlowLayoutPanel panelButtons = new FlowLayoutPanel();

        public AdminList(BLLObject<TDAL> bll, string select, string where, string order)
        {
            this.bll = bll;
            this.select = select;
            this.where = where;
            this.order = order;

            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            panelButtons.Dock = DockStyle.Top;
            panelButtons.Height = 32;
            // The grid is added before the button panel, so docking gives the panel its top strip
            // first and the grid fills what is left.
            Controls.Add(grid);
            Controls.Add(panelButtons);
            addButton("刷新", delegate { refresh(); });
            addButton("新增", delegate { add(); });
            addButton("保存", delegate { save(); });
            addButton("删除", delegate { delete(); });
            Load += delegate { refresh(); };
        }

        protected Button addButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            panelButtons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// 读取后、绑定前调整表
        /// </summary>
        protected virtual void bind() { }

        public void refresh()
        {
            table = bll.getDT(select, where, order);
            bind();
            grid.DataSource = table;
            // fID decides between insert and update, so it is kept out of editing.
            if (grid.Columns.Contains("fID")) grid.Columns["fID"].ReadOnly = true;
        }

        /// <summary>
        /// 当前行，编辑中的内容先提交
        /// </summary>
        protected DataRow currentRow()
        {
            // Both EndEdit calls are needed: the first pushes an open cell edit into the row view,
            // and the second commits the view into its DataRow, so a value just typed is part of
            // the save.
            grid.EndEdit();
            DataRowView view = grid.CurrentRow == null ? null : grid.CurrentRow.DataBoundItem as DataRowView;
            if (view == null) return null;
            view.EndEdit();
            return view.Row;
        }

        protected virtual bool saveModel(TModel model, bool isNew)
        {
            return isNew ? bll.insert(model) : bll.update(model);
        }

        protected string lastError()
        {
            Exception ex = bll.getLastException();
            return ex == null ? "" : ex.Message;
        }

        /// <summary>
        /// 新增一行，填写后保存
        /// </summary>
        public void add()
        {
            table.Rows.Add(table.NewRow());
            // The cursor goes to the second column of the new row when there is more than one
            // column, otherwise to the first.
            grid.CurrentCell = grid.Rows[grid.Rows.Count - 1].Cells[grid.Columns.Count > 1 ? 1 : 0];
            grid.Focus();
        }

        public void save()
        {
            DataRow row = currentRow();
            if (row == null) return;
            TModel model = Factory<TModel>.createInstance(row);
            // A row whose fID is still DBNull, such as one made by add, is inserted; any other row
            // is updated.
            if (!saveModel(model, row["fID"] == DBNull.Value))
            {
                MessageForm.showMessage("保存失败。" + lastError());
                return;
            }
            // Reloading replaces the table, so unsaved edits in other rows are discarded.
            refresh();
        }

        public void delete()
        {
            DataRow row = currentRow();
            if (row == null || row["fID"] == DBNull.Value) return;
            if (MessageForm.showMessage("确定要删除吗？", "", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            if (!bll.delete(row["fID"].ToString()))
            {
                MessageForm.showMessage("删除失败。" + lastError());
            }
            // The table is reloaded whether or not the delete succeeded.
            refresh();
        }
    }
}
