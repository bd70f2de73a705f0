/*
 * Main window of an Excel report tool. On load it builds a tree of catalogs and their report
 * templates and a menu bar from database records, checks the license, and opens a home tab.
 * Opening a tree node, by double-click or the view button, goes through TreeClick, which runs a
 * menu target or fills a template through ExcelRW, reading from the TemplateFile folder and
 * writing to the TempFile folder under the startup path. Menu clicks go through Item_Click to
 * openUserControl, openWinForm or openShell according to the item's target. Tabs are owner-drawn
 * with a close box, and DrawItem and the Click handler compute its position the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Landeria.CommonLib.Architecture;
using Landeria.Framework.BLL;
using Landeria.Framework.BLL.Admin;
using Landeria.Framework.BLL.Common;
using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;
using Landeria.Framework.UI.Winform;
using Landeria.Framework.UI.Winform.Catalog;
using Landeria.CommonLib.WinForm.Controls;

using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using Landeria.CommonLib.Common;
using Landeria.CommonLib.IO;
using Landeria.ExcelReport.BLL;
using Landeria.ExcelReport.Admin;
using Landeria.CommonLib.Windows;

using Menu = Landeria.Framework.Model.Menu;
using Catalog = Landeria.Framework.Model.Catalog;
using License = Landeria.Framework.BLL.Common.License;
using WebBrowser = Landeria.Framework.UI.Winform.WebBrowser;
using File = System.IO.File;
using excelModel = Landeria.ExcelReport.Model;
using excelBLL = Landeria.ExcelReport.BLL;

namespace Landeria.ExcelReport
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The close box of a tab: DrawItem sets it for the tab it paints, tabControlRight_Click for
        /// the selected tab before testing the mouse against it.
        /// </summary>
        protected Rectangle myTabRect;
        /// <summary>
        /// Side in pixels of the square close box drawn on each tab. It is also used as the
        /// horizontal tab padding in MainForm_Load, so the tab text leaves room for the box.
        /// </summary>
        const int CLOSE_SIZE = 14;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here: the tree and menu are built before the license check. They are
        /// therefore filled even when verification fails, while the home tab and the title are only
        /// set when it succeeds.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Maximized;

            // Padding.X widens each tab horizontally by CLOSE_SIZE, which leaves space at the
            // right end for the box that tabControlRight_DrawItem paints there.
            this.tabControlRight.Padding = new System.Drawing.Point(CLOSE_SIZE, 3);
            initMenu();

            ERPLicense license = new ERPLicense();
            // When no license loads from the startup folder, the registration form is shown
            // modelessly, so execution continues straight into verify() without waiting for the
            // user to register.
            if (!license.load(Application.StartupPath))
            {
                RegProductForm regProductForm = new RegProductForm();
                regProductForm._rootpath = string.Format("{0}\\", Application.StartupPath);
                regProductForm.Show();
            }
            // Any reason other than Valid shows its description and returns, so no home tab is
            // added and the title keeps the designer text.
            License.AuthenticationReason reasone =  license.verify();
            if (reasone != License.AuthenticationReason.Valid)
            {
                MessageForm.showMessage(license.getReasonDescription(reasone));
                return;
            }

            // The tab's Name "MainPage" is also the key that openUserControl maps to a browser
            // control loading the MainPage URL from configuration.
            TabPage newTabPage = new TabPage("首页");
            newTabPage.Name = "MainPage";
            this.tabControlRight.TabPages.Add(newTabPage);
            Control userControl = openUserControl(newTabPage.Name);
            userControl.Parent = newTabPage;
            this.tabControlRight.SelectedTab = newTabPage;

            this.Text = Global.Instance.appConfig.getValue("Title");
        }

        /// <summary>
        /// Runs ExcelRW on fixed paths on drive C and opens the output with its associated program
        /// on success. A garbage collection is forced after the run whether it succeeded or not.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string template = "C:\\template.xls";
            string outputFilepath = "C:\\data.xls";
            ArrayList dataSetArray = new ArrayList();
            ReportDataSet ds = new ReportDataSet();
            DataSet ds1 = ds.getDS("", "", "fClass,fName");
            ds1.DataSetName = "DataSet1";
            dataSetArray.Add(ds1);
            ExcelRW excelRW = new ExcelRW();
            if (excelRW.doRun(template, outputFilepath))
            { 
                System.Diagnostics.Process.Start(outputFilepath);
            }
            else
            {
                MessageBox.Show("处理失败");
            }
            GC.Collect();
        }

        /// <summary>
        /// Closing the main window ends the whole application, including any modeless forms that
        /// are still open, such as the registration form.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }

        //目录功能
        public void CreateNodeCallback(LanderiaTreeNode parentNode)
        {
            // Passed to initTreeCtrl by refreshTreeCtrl and called with a catalog node. It adds
            // one child per valid template of that catalog, ordered by fID. parentNode.UserData
            // must be a Catalog; otherwise catalog is null and reading catalog.id throws.
            Catalog catalog = parentNode.UserData as Catalog;
            string condition = string.Format("fCatalogID={0}", catalog.id);

            //子节点
            Template templateBLL = new Template();
            ArrayList list = templateBLL.query<excelModel.Template>("", condition, "fID");
            foreach (excelModel.Template item in list)
            {
                if (item.isValid == false) continue;
                string text = item.name;
                string value = item.id.ToString();
                string fullpath = string.Format("{0}\\{1}", getTemplateFilepath(), item.excelFilePath); //文件名

                LanderiaTreeNode templateNode = new LanderiaTreeNode();
                // Grey text marks a template whose file is not yet in the local TemplateFile
                // folder. When such a node is opened, TreeClick offers to write the file from the
                // template's stored data.
                if (File.Exists(fullpath) == false)
                {
                    templateNode.ForeColor = Color.Gray;
                }
                templateNode.Text = text;
                templateNode.Value = value;
                // UserData holds the whole template record. TreeClick and the download button tell
                // node kinds apart by casting UserData to Menu, Catalog or Template.
                templateNode.UserData = item;

                templateNode.ImageIndex = 1;
                templateNode.SelectedImageIndex = 1;

                parentNode.Nodes.Add(templateNode);
            }
        }

        /// <summary>
        /// Handles every menu item built in initMenu. The item's Menu record decides the action
        /// through its target, and targets other than the three cases below do nothing.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            LanderiaMenuItem landeriaMenuItem = sender as LanderiaMenuItem;
            if (landeriaMenuItem != null)
            {
                Menu userData = landeriaMenuItem._userData;
                string target = userData.target;

                //TabPage绑定
                switch (target)
                {
                    // Each click adds a new tab named after the menu item. The url picks the
                    // control in openUserControl, and an unknown url still gives a blank control
                    // after a message.
                    case "UserControl":
                        TabPage newTabPage = new TabPage(userData.name);
                        newTabPage.Name = userData.name;
                        this.tabControlRight.TabPages.Add(newTabPage);
                        Control userControl = openUserControl(userData.url);
                        userControl.Parent = newTabPage;
                        this.tabControlRight.SelectedTab = newTabPage;
                        break;
                    case "WinForm":
                        openWinForm(userData.url);
                        break;
                    case "Shell":
                        openShell(userData.url);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree from scratch. The catalog type comes from the ExcelCatalogType
        /// setting, and initTreeCtrl calls CreateNodeCallback to hang templates under catalog
        /// nodes. Used at startup and by the refresh button.
        /// </summary>
        public void refreshTreeCtrl()
        {
            landeriaTreeViewMenu.Nodes.Clear();
            string strCatalogType = Global.Instance.appConfig.getValue("ExcelCatalogType"); ;
            Landeria.Framework.UI.Winform.Catalog.Common.initTreeCtrl(landeriaTreeViewMenu, strCatalogType, CreateNodeCallback);
        }

        /// <summary>
        /// Builds the tree first, then the menu bar. The menu bar is loaded only when a ProductID
        /// is configured.
        /// </summary>
        public void initMenu()
        {
            refreshTreeCtrl();


            //菜单功能
            string currentProductID = Global.Instance.appConfig.getValue("ProductID");
            if (string.IsNullOrEmpty(currentProductID))
            {
                return; //不菜单的话，要求必须手工指定需要加载的产品目录，不能全部加载，太晕
            }

            // Sorting by fLevel first means that, when parents have a lower level than their
            // children, each parent is already on the strip by the time its children are added.
            string condition =  string.Format("fProductID={0} and fIsShow=1", currentProductID);
            Landeria.Framework.BLL.Admin.Menu menuBLL = new Landeria.Framework.BLL.Admin.Menu();
            ArrayList list = menuBLL.query<Landeria.Framework.Model.Menu>("", condition, "fLevel, fParentID, fOrder");
            foreach (Menu item in list)
            {
                if (item.isValid == false) continue;
                string text = item.name;

                MenuStrip pMenuStrip = menuStrip1;
                LanderiaMenuItem menuItem = new LanderiaMenuItem();
                menuItem.Name = text;
                menuItem.Text = text;
                menuItem.Click += new EventHandler(Item_Click);
                menuItem._userData = item;

                //查找parent
                LanderiaMenuItem parentItem = LanderiaMenuItem.findItem(pMenuStrip, item.parentID);
                if (parentItem == null)
                {
                    pMenuStrip.Items.Add(menuItem);
                }
                else
                {
                    parentItem.DropDownItems.Add(menuItem);
                }
            }
        }

        public string getTemplateFilepath()
        {
            return string.Format("{0}\\TemplateFile", Application.StartupPath);
        }

        public string getTempFilepath()
        {
            return string.Format("{0}\\TempFile", Application.StartupPath);
        }

        private void landeriaTreeViewMenu_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
        }

        /// <summary>
        /// Only the url "RegisterManager" opens a form, shown modelessly. Any other url returns a
        /// new empty Form that is never shown.
        /// </summary>
        private Form openWinForm(string strURL)
        {
            Form frmTemp = new Form();

            #region RegManager
            switch (strURL)
            {
                case "RegisterManager":
                    RegProductForm form_RegisterManager = new RegProductForm();
                    frmTemp = form_RegisterManager;
                    form_RegisterManager._rootpath = string.Format("{0}\\", Application.StartupPath);
                    form_RegisterManager.Show();
                    break;
            }
            #endregion

            return frmTemp;
        }

        /// <summary>
        /// The url "TemplateFile" opens the template folder under the startup path. Any other url
        /// is passed to Process.Start as it is, which opens it with its associated program.
        /// </summary>
        private void openShell(string strURL)
        {
            switch (strURL)
            {
                case "TemplateFile":
                    //打开下载文件目录
                    string fileDir = Application.StartupPath + "\\" + strURL;
                    System.Diagnostics.Process.Start(fileDir);
                    break;
                default:
                    System.Diagnostics.Process.Start(strURL);
                    break;


            }
        }

        /// <summary>
        /// Maps a url key to a control docked to fill its tab. The default case shows a message and
        /// returns a blank UserControl, so callers still get a control to parent.
        /// </summary>
        private UserControl openUserControl(string strURL)
        {
            UserControl ucTemp = new UserControl();

            #region Admin

            switch (strURL)
            {
                case "DataCenterManager":
                    ucTemp = new DataCenterList();
                    break;
                case "DataSetManager":
                    ucTemp = new DataSetList();
                    break;
                case "CatalogManager":            //目录管理
                    string strCatalogType = Global.Instance.appConfig.getValue("ExcelCatalogType");
                    ucTemp = new CatalogControl(strCatalogType);
                    break;
                case "TemplateManager":
                    ucTemp = new TemplateList();
                    break;
                case "MainPage":          //系统主页
                    WebBrowser usclMainPage = new WebBrowser();
                    string strMainPage = Global.Instance.appConfig.getValue("MainPage");
                    usclMainPage.setURL(strMainPage);
                    ucTemp = usclMainPage;
                    break;
                case "SQLQuery":
                    ucTemp = new SQLQuery();
                    break;
                default:
                    MessageForm.showMessage("此功能尚未开放。");
                    break;
            }

            #endregion

            ucTemp.Dock = DockStyle.Fill;


            return ucTemp;
        }

        /// <summary>
        /// Called for each tab because DrawMode is OwnerDrawFixed. It draws the tab text inset by 2
        /// pixels, then shrinks the tab rectangle into the close box at its right end.
        /// </summary>
        private void tabControlRight_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Any exception while drawing is swallowed, so that tab is simply left partly drawn.
            try
            {

                myTabRect = this.tabControlRight.GetTabRect(e.Index);
                //写字
                e.Graphics.DrawString(this.tabControlRight.TabPages[e.Index].Text, this.Font, SystemBrushes.Highlight, myTabRect.X + 2, myTabRect.Y + 2);

                using (Pen closeRec = new Pen(SystemColors.ScrollBar))
                {
                    // For example, a tab at X 0 and width 80 is shifted by 80-17=63, giving a
                    // 14x14 box from X 63 to 77, 2 pixels below the tab top.
                    myTabRect.Offset(myTabRect.Width - (CLOSE_SIZE + 3), 2);
                    myTabRect.Width = CLOSE_SIZE;
                    myTabRect.Height = CLOSE_SIZE;
                    e.Graphics.DrawRectangle(closeRec, myTabRect);
                }

                Color closeBoxColor = e.State == DrawItemState.Selected ? SystemColors.ScrollBar : SystemColors.ScrollBar;
                using (Brush br = new SolidBrush(closeBoxColor))
                {
                    e.Graphics.FillRectangle(br, myTabRect);
                }

                using (Pen p = new Pen(Color.Black))
                {
                    // The cross is two diagonals inset 3 pixels from the box corners, drawn over
                    // the filled box.
                    Point pt1 = new Point(myTabRect.X + 3, myTabRect.Y + 3);
                    Point pt2 = new Point(myTabRect.X + myTabRect.Width - 3, myTabRect.Y + myTabRect.Height - 3);
                    e.Graphics.DrawLine(p, pt1, pt2);

                    Point pt3 = new Point(myTabRect.X + 3, myTabRect.Y + myTabRect.Height - 3);
                    Point pt4 = new Point(myTabRect.X + myTabRect.Width - 3, myTabRect.Y + 3);
                    e.Graphics.DrawLine(p, pt3, pt4);
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void tabControlRight_Click(object sender, EventArgs e)
        {
            //点击叉号
            Point p = this.PointToClient(System.Windows.Forms.Control.MousePosition);
            // The click position is in form coordinates, so each test first subtracts the tab
            // control's location. The box tested is the one of the selected (clicked) tab.
            if (this.tabControlRight.SelectedIndex < 0) return;
            // Recomputes the same geometry as tabControlRight_DrawItem, here for the selected tab,
            // because the box is not stored per tab.
            myTabRect = this.tabControlRight.GetTabRect(this.tabControlRight.SelectedIndex);
            myTabRect.Offset(myTabRect.Width - (CLOSE_SIZE + 3), 2);
            myTabRect.Size = new Size(CLOSE_SIZE, CLOSE_SIZE);
            // All four comparisons are strict, so the box edges do not count as hits. With the
            // control at 229,28 and a box at 63,4 of size 14, a form point of 300,40 maps to
            // 71,12; this lies inside 63..77 and 4..18, so the tab is removed.
            if (p.X - tabControlRight.Location.X > myTabRect.X)
            {
                if (p.X - tabControlRight.Location.X < myTabRect.X + myTabRect.Width)
                {
                    if (p.Y - tabControlRight.Location.Y > myTabRect.Y)
                    {
                        if (p.Y - tabControlRight.Location.Y < myTabRect.Y + myTabRect.Height)
                        {
                            this.tabControlRight.TabPages.Remove(this.tabControlRight.SelectedTab);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when the selected node carries a Template. It writes the local template file,
        /// first asking for confirmation if a file already exists at that path.
        /// </summary>
        private void toolStripButtonDownloadTemplate_Click(object sender, EventArgs e)
        {
            LanderiaTreeNode node = landeriaTreeViewMenu.SelectedNode as LanderiaTreeNode;
            if (node == null) return;
            excelModel.Template template = node.UserData as excelModel.Template;
            if (template == null) return;

            //处理模板
            //获取路径
            string fullpath = string.Format("{0}\\{1}", getTemplateFilepath(), template.excelFilePath); //文件名
            string outputFilepath = string.Format("{0}\\_{1}", getTempFilepath(), template.excelFilePath);
            if (File.Exists(fullpath))
            {
                DialogResult dr = MessageForm.showMessage("文件已存在，要覆盖吗？", "", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                    return;
            }
            excelBLL.Template templateBLL = new excelBLL.Template();
            // The bytes written come from the record fetched again by its id, not from the copy
            // held on the node.
            excelModel.Template storedTemplate = templateBLL.getByID<excelModel.Template>(template.id.ToString());
            if (FileTools.writeBinaryData(fullpath, storedTemplate.excelFileData) == false)
            {
                MessageBox.Show("文件创建失败，请查看日志。");
                return;
            }
            MessageBox.Show("文件下载成功。");

        }

        /// <summary>
        /// Shared by the view button and node double-click. It acts according to what the selected
        /// node's UserData holds: a Menu, a Catalog (which is ignored), or a Template.
        /// </summary>
        protected void TreeClick()
        {
            LanderiaTreeNode node = landeriaTreeViewMenu.SelectedNode as LanderiaTreeNode;
            if (node == null) return;
            string text = node.Text;

            Menu menu = node.UserData as Menu;
            if (menu != null)
            {

                if (menu.url == "#") return;

                //俯盖活动tabpage
                if (tabControlRight.TabPages.ContainsKey(text))
                {
                    tabControlRight.SelectedTab = tabControlRight.TabPages[text];
                }
                else
                {
                    if (menu.isValid == false) return;
                    switch (menu.target)
                    {
                        case "WinForm":
                            break;
                        // The menu url is used as the template file name. The output keeps the
                        // same name in TempFile and is opened directly with its associated
                        // program.
                        case "Excel":
                            ExcelRW excelRW = new ExcelRW();
                            string fullpath = string.Format("{0}\\{1}", getTemplateFilepath(), menu.url); //模板文件名
                            string outputFilepath = string.Format("{0}\\{1}", getTempFilepath(), menu.url); //目标文件名
                            if (excelRW.doRun(fullpath, outputFilepath))
                            {
                                System.Diagnostics.Process.Start(outputFilepath);
                            }
                            else
                            {
                                // On failure, shows the message of the last exception recorded by
                                // ExcelRW.
                                MessageBox.Show(excelRW.getLastException().Message);
                            }
                            GC.Collect();
                            break;
                    }
                }
                return;
            }

            Catalog catalog = node.UserData as Catalog;
            if (catalog != null) return;

            excelModel.Template template = node.UserData as excelModel.Template;
            if (template != null)
            {
                ExcelRW excelRW = new ExcelRW();
                string fullpath = string.Format("{0}\\{1}", getTemplateFilepath(), template.excelFilePath); //模板文件名
                // Template output gets a leading underscore, so report.xls becomes
                // TempFile\_report.xls. The menu Excel branch above keeps the bare name.
                string outputFilepath = string.Format("{0}\\_{1}", getTempFilepath(), template.excelFilePath); //目标文件名

                if (!File.Exists(fullpath))
                {
                    DialogResult dr = MessageForm.showMessage("文件不存在，要从服务器下载吗？", "", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.No)
                        return;
                    // Writes the data carried on the node, which was loaded by the query in
                    // CreateNodeCallback, whereas the download button refetches the record first.
                    if (FileTools.writeBinaryData(fullpath, template.excelFileData) == false)
                    {
                        MessageBox.Show("文件创建失败，请查看日志。");
                        return;
                    }
                }

                if (excelRW.doRun(fullpath, outputFilepath))
                {
                    //弹出输出页面，让用户选择打开
                    ProcessOverForm processOverForm = new ProcessOverForm();
                    processOverForm._filename = outputFilepath;
                    processOverForm.ShowDialog();

                }
                else
                {
                    MessageBox.Show(excelRW.getLastException().Message);
                }
                GC.Collect();
            }

        }

        private void toolStripButtonView_Click(object sender, EventArgs e)
        {
            TreeClick();
        }

        private void landeriaTreeViewMenu_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeClick();
        }

        #region LanderiaMenuItem 类
        /// <summary>
        /// Menu item that carries its Menu record. Item_Click uses the record to decide what to
        /// open, and findItem uses it to match ids.
        /// </summary>
        public class LanderiaMenuItem : ToolStripMenuItem
        {
            public Menu _userData { set; get; }

            /// <summary>
            /// Depth-first search that returns this item or a descendant whose Menu id matches. An
            /// item without _userData returns null without looking at its children.
            /// </summary>
            public LanderiaMenuItem findItem(int id)
            {
                Menu menu = _userData;
                if (menu == null) return null;
                // The item itself, then its DropDownItems at any depth.
                if (menu.id == id)
                {
                    return this;
                }
                foreach (ToolStripItem child in DropDownItems)
                {
                    // Children that are not LanderiaMenuItem, such as separators, give null
                    // through ?. and are skipped.
                    LanderiaMenuItem founditem = (child as LanderiaMenuItem)?.findItem(id);
                    if (founditem != null) return founditem;
                }
                return null;
            }

            public static LanderiaMenuItem findItem(MenuStrip menuStrip, int id)
            {
                // The foreach casts each strip item to ToolStripMenuItem, so any other item type
                // on the strip would throw an InvalidCastException here.
                foreach (ToolStripMenuItem item in menuStrip.Items)
                {
                    LanderiaMenuItem tsItem = item as LanderiaMenuItem;
                    if (tsItem != null)
                    {
                        LanderiaMenuItem founditem = tsItem.findItem(id);
                        if (founditem != null) return founditem;
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds only the tree; the menu bar stays as initMenu built it.
        /// </summary>
        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            refreshTreeCtrl();
        }
    }
}
