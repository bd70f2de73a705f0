/*
 * Drives the report program's main window and its admin list controls in-process, against the
 * database started by SqlServerStandIn. The constructor starts that server and sets ProductID to
 * 1, the product whose menu rows the tests expect on the menu bar. Each test inserts the rows it
 * needs through the DAL classes, builds the window or control, and calls its loading or saving
 * method. It then inspects the menu bar, tree or grid, or reads the database back.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Landeria.CommonLib.WinForm.Controls;
using Landeria.ExcelReport;
using Landeria.ExcelReport.Admin;
using Xunit;
using App = Landeria.CommonLib.App;
using FrameworkModel = Landeria.Framework.Model;
using Report = Landeria.ExcelReport.DAL;
using ReportModel = Landeria.ExcelReport.Model;

namespace Landeria.Tests
{
    /// <summary>
    /// The report program's window and admin screens over the real DAL and the SQL Server stand-in.
    /// </summary>
    [Collection("SqlServerStandIn")]
    public class ReportProgramTests
    {
        public ReportProgramTests()
        {
            SqlServerStandIn.EnsureStarted();
            App.Global.config.setValue("ProductID", "1", false);
        }

        [Fact]
        public void MenuBarIsBuiltFromTheProductsMenuRows()
        {
            // A third-level row goes under its parent, wherever that parent stands.
            Landeria.Framework.DAL.Admin.Menu menus = new Landeria.Framework.DAL.Admin.Menu();
            // Finds the id of the existing product 1 menu row named 数据中心, used as the parent of
            // the new third-level row.
            int centerID = new FrameworkModel.Menu(menus.getFirst("", "fProductID = 1 And fName = '数据中心'", "")).id;
            // A level 3 row must appear as a submenu of its parent item, not on the bar.
            Assert.True(menus.insert(new FrameworkModel.Menu { name = "连接", url = "DataCenterManager", productID = 1, parentID = centerID, level = 3, target = "UserControl", order = 1, isShow = true, rightCode = "", description = "", memo = "" }));
            using (MainForm form = new MainForm())
            {
                form.initMenu();
                ToolStripItemCollection bar = form.MainMenuStrip.Items;
                ToolStripMenuItem manage = bar.OfType<ToolStripMenuItem>().Single(item => item.Text == "报表管理");
                Assert.Contains(bar.OfType<ToolStripMenuItem>(), item => item.Text == "工具");
                // The drop-down items must come in this order under 报表管理.
                Assert.Equal(new[] { "数据中心", "查询集", "目录", "报表模板" },
                    manage.DropDownItems.OfType<ToolStripMenuItem>().Select(item => item.Text).ToArray());
                // Each LanderiaMenuItem carries its menu row, so the url set in the database is
                // reachable from the item.
                Assert.Equal("DataCenterManager", ((MainForm.LanderiaMenuItem)manage.DropDownItems[0])._userData.url);
                Assert.Equal("连接", ((ToolStripMenuItem)manage.DropDownItems[0]).DropDownItems[0].Text);
                Assert.DoesNotContain(bar.OfType<ToolStripMenuItem>(), item => item.Text == "连接");
            }
            // Removing the added row leaves the menu table as the other tests expect it.
            Assert.True(menus.delete(new FrameworkModel.Menu(menus.getFirst("", "fName = '连接'", "")).id.ToString()));
        }

        [Fact]
        public void CatalogTreeHoldsTheCatalogsOfItsTypeWithTheirTemplates()
        {
            Landeria.Framework.DAL.Admin.Catalog catalogs = new Landeria.Framework.DAL.Admin.Catalog();
            // A root and a child of type TreeTest, plus a root of another type that the tree must
            // leave out.
            Assert.True(catalogs.insert(new FrameworkModel.Catalog { type = "TreeTest", name = "root", parentID = 0, level = 1, order = 1 }));
            int rootID = new FrameworkModel.Catalog(catalogs.getFirst("", "fType = 'TreeTest'", "")).id;
            Assert.True(catalogs.insert(new FrameworkModel.Catalog { type = "TreeTest", name = "child", parentID = rootID, level = 2, order = 1 }));
            Assert.True(catalogs.insert(new FrameworkModel.Catalog { type = "OtherType", name = "other", parentID = 0, level = 1, order = 1 }));
            int childID = new FrameworkModel.Catalog(catalogs.getFirst("", "fType = 'TreeTest' and fName = 'child'", "")).id;
            // The template hangs under the child catalog, so it must appear as the child's only
            // node.
            Assert.True(new Report.Template().insert(new ReportModel.Template { name = "tree report", catalogID = childID, excelFilePath = "tree.xls", excelFileData = new byte[] { 1 } }));

            // ExcelCatalogType picks the catalog type the tree shows. Single() on the roots fails
            // if the OtherType root is shown too.
            App.Global.config.setValue("ExcelCatalogType", "TreeTest", false);
            using (MainForm form = new MainForm())
            {
                form.refreshTreeCtrl();
                LanderiaTreeView tree = form.Controls.OfType<LanderiaTreeView>().Single();
                LanderiaTreeNode root = (LanderiaTreeNode)tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("root", root.Text);
                Assert.Equal(rootID, ((FrameworkModel.Catalog)root.UserData).id);
                LanderiaTreeNode child = (LanderiaTreeNode)root.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("child", child.Text);
                LanderiaTreeNode template = (LanderiaTreeNode)child.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("tree report", template.Text);
                // Catalog nodes carry a Catalog model and template nodes a Template model in
                // UserData.
                Assert.IsType<ReportModel.Template>(template.UserData);
            }
        }

        [Fact]
        public void ListSavesANewRowOnceAndThenUpdatesIt()
        {
            // The list is shown on a real form so the grid gets a handle and its data binding is
            // live.
            using (Form form = new Form())
            {
                DataCenterList list = new DataCenterList();
                form.Controls.Add(list);
                form.Show();
                DataGridView grid = list.Controls.OfType<DataGridView>().Single();

                // After add, the grid's current row is the new, unsaved row.
                list.add();
                DataRow row = ((DataRowView)grid.CurrentRow.DataBoundItem).Row;
                row["fNumber"] = "LIST";
                row["fName"] = "first";
                row["fType"] = "SQLServer";
                // The first save inserts the new row.
                list.save();

                Report.DataCenter centers = new Report.DataCenter();
                ReportModel.DataCenter saved = new ReportModel.DataCenter(centers.getFirst("", "fNumber = 'LIST'", ""));
                Assert.Equal("first", saved.name);

                DataGridViewRow savedRow = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["fNumber"].Value.ToString() == "LIST");
                // Making the saved row current points the next save at it.
                grid.CurrentCell = savedRow.Cells["fName"];
                ((DataRowView)savedRow.DataBoundItem).Row["fName"] = "second";
                list.save();

                // A count of one shows the second save updated the row instead of inserting it
                // again.
                Assert.Equal(1, centers.getCount("fNumber = 'LIST'"));
                Assert.Equal("second", new ReportModel.DataCenter(centers.getFirst("", "fNumber = 'LIST'", "")).name);
            }
        }

        [Fact]
        public void TemplateSavedWithoutANewFileKeepsItsWorkbook()
        {
            Report.Template templates = new Report.Template();
            byte[] data = { 7, 8, 9 };
            Assert.True(templates.insert(new ReportModel.Template { name = "keep", catalogID = 1, excelFilePath = "keep.xls", excelFileData = data }));

            using (Form form = new Form())
            {
                TemplateList list = new TemplateList();
                form.Controls.Add(list);
                form.Show();
                DataGridView grid = list.Controls.OfType<DataGridView>().Single();
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["fName"].Value.ToString() == "keep");
                grid.CurrentCell = row.Cells["fName"];
                ((DataRowView)row.DataBoundItem).Row["fDescription"] = "changed";
                list.save();
            }

            ReportModel.Template saved = new ReportModel.Template(templates.getFirst("", "fName = 'keep'", ""));
            Assert.Equal("changed", saved.description);
            // The stored workbook bytes must survive a save made without a new file.
            Assert.Equal(data, saved.excelFileData);
        }
    }
}
