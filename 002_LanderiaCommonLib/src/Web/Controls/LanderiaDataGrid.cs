/*
 * A DataGrid subclass that binds DataSet, DataTable or DataView sources through a DataView sorted
 * by a stored expression. It replaces the contents of the built-in pager row with its own
 * controls: a page-size list, a record count, first/previous/next/last links, and either a page
 * list or a page-number box with a jump button. Settings and the record count are kept in
 * ViewState across postbacks. Paging, sorting and page-size changes first update the grid's state
 * and then call the AutoDataBind delegate through handlers wired in OnInit, so the hosting page
 * reloads its data there. Helper methods read one cell from the rows whose checkbox is checked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Drawing.Design;
using System.Data;

namespace Landeria.CommonLib.Web.Controls
{
    [ToolboxData("<{0}:LanderiaDataGrid runat=server></{0}:LanderiaDataGrid>")]
    [ParseChildren(true)]
    [ToolboxBitmap(typeof(LanderiaDataGrid), "LanderiaDataGrid.bmp")]
    public class LanderiaDataGrid : DataGrid
    {
        #region ILandeRia.DataBindDelegate Members
        public delegate void DataBindDelegate();

        /// <summary>
        /// Callback the page sets to reload and bind its data; the sort, page-index and page-size
        /// handlers call it whenever it is not null.
        /// </summary>
        public DataBindDelegate AutoDataBind;
        private bool IsDoneDataBind;

        #endregion
        #region ILandeRia.PagerShowMode Members
        /// <summary>
        /// None and JumpMode lay out the pager alike: every mode except DropListMode gets the
        /// page-number box and the jump button.
        /// </summary>
        public enum PagerShowMode
        {
            None = 0,
            DropListMode = 1,
            JumpMode = 2
        }

        #endregion
        #region ILandeRia.CSS属性 Members
        //属性
        private static readonly string css_table = "landeria_datagrid";
        /// <summary>
        /// Default class names; OnInit and OnItemCreated apply them only where the grid or the row
        /// has no non-blank CssClass of its own.
        /// </summary>
        private static readonly string css_title = "landeria_datagrid_title";
        private static readonly string css_row1 = "landeria_datagrid_row1";
        private static readonly string css_row2 = "landeria_datagrid_row2";
        private static readonly string css_footer = "landeria_datagrid_footer";
        private static readonly string css_pager = "landeria_datagrid_pager";
        private static readonly string css_hover = "landeria_datagrid_hover";
        private static readonly string css_page_input = "landeria_datagrid_page_input";
        private static readonly string css_page_jump = "landeria_datagrid_page_jump";

        #endregion
        #region ILandeRia.ResourceRoot Members
        public static string ResourceRoot = "";

        #endregion
        #region ILandeRia.Properties Members
        /// <summary>
        /// ID of the CheckBox looked up in each row, and the index of the cell read from a checked
        /// row; the constructor sets "checkbox" and 1, the second cell.
        /// </summary>
        public string defaultCheckBoxName { get; set; }
        public int defaultCheckBoxIndex { get; set; }

        public LanderiaDataGrid()
        {
            this.defaultCheckBoxName = "checkbox";
            this.defaultCheckBoxIndex = 1;
        }
        //字段
        System.Data.DataView dv = new DataView();
        /// <summary>
        /// Step between page-size choices. It starts at 1, and BuildPageSizeSelector widens it to
        /// 100 and then 1000 while filling the list. Afterwards it is set to 10, so a later build
        /// on the same grid counts 10, 20, and so on.
        /// </summary>
        private int pageSelectorPageSizeInterval = 1;
        /// <summary>
        /// 当触发pageSize发生改变时触发的事件。
        /// </summary>
        [Category("Action"),
        Description("在更改数据源中每页中要显示的项的数目时激发。")]
        public event EventHandler PageSizeChanged;

        /// <summary>
        /// 鼠标经过DataGrid时,行的样式
        /// </summary>
        [Category("Appearance"),
        Description("鼠标经过DataGrid时,行的样式")]
        public string HignLightCSS
        {
            // OnInit puts css_hover here when nothing was set.
            get { if (this.ViewState["HIGHLIGHTCSS"] != null)return this.ViewState["HIGHLIGHTCSS"].ToString(); return string.Empty; }
            set { this.ViewState["HIGHLIGHTCSS"] = value; }
        }

        /// <summary>
        /// 当前总记录条数
        /// </summary>
        [Category("Paging"),
        Description("记录本次查询的所有记录数")]
        private int RecordsCount
        {
            get
            {
                // Filled lazily from DataSource when ViewState has no count: a DataView counts its
                // rows, and a source that is not an ICollection, such as a DataSet, gives 0.
                // DataBind overwrites the value after normalising the source.
                if (this.ViewState["RecordsCount"] == null)
                    this.ViewState["RecordsCount"] = this.DataSource is ICollection ? (this.DataSource as ICollection).Count : 0;

                return (int)this.ViewState["RecordsCount"];
            }
            set { this.ViewState["RecordsCount"] = value; }
        }

        /// <summary>
        /// 多页显示的样式
        /// </summary>
        [Category("Paging"),
        Description("分页显示模式")]
        public PagerShowMode MultiPageShowMode
        {
            get
            {
                if (this.ViewState["PagerShowMode"] != null)
                    return (PagerShowMode)this.ViewState["PagerShowMode"];
                return PagerShowMode.None;
            }
            set
            {
                this.ViewState["PagerShowMode"] = value;
            }
        }
        /// <summary>
        /// 是否显示记录数。
        /// </summary>
        [Category("Paging"),
        Description("是否显示记录数。"),
        DefaultValue("true")]
        public bool ShowRecordsCount
        {
            get { object o = this.ViewState["ShowRecordsCount"]; return (o == null) || (bool)o; }
            set { this.ViewState["ShowRecordsCount"] = value; }
        }
        /// <summary>
        /// 当PagerShowMode 属性设置为JumpButton 是，指定跳转选项的CssClass
        /// </summary>
        [Category("Paging"),
        Description("跳转页数输入框样式名")]
        public string CSSClassForPagerInputPage { get { return css_page_input; } }
        /// <summary>
        /// 当PagerShowMode 属性设置为JumpButton 时，指定跳转按钮的CssClass
        /// </summary>
        [Category("Paging"),
        Description("跳转按钮样式名")]
        public string CSSClassForPagerButtonJump { get { return css_page_jump; } }

        /// <summary>
        /// 指定当数据源找不到任何数据时是否以EmptyDataTemplate模板内容来替换空数据显示。
        /// </summary>
        [Category("Misc"),
        Description("是否以EmptyDataTemplate模板内容来替换空数据显示。"),
        DefaultValue("false")]
        public bool ShowGridOnEmptyData
        {
            get
            {
                object b = ViewState["ShowGridOnEmptyData"];
                return (b == null) ? false : (bool)b;
            }
            set { ViewState["ShowGridOnEmptyData"] = value; }
        }

        public bool ShowPageSize
        {
            // Defaults to true. OnInit reads it to wire PageSizeChanged, and OnItemCreated reads
            // it to add the page-size list.
            get { object o = this.ViewState["ShowPageSize"]; return (o != null) ? (bool)o : true; }
            set { this.ViewState["ShowPageSize"] = value; }
        }

        /// <summary>
        /// 显示数据时的sql中排序的字段
        /// </summary>
        public string SORTEXPRESSION
        {
            // Sort expression applied to the DataView in DataBind; OnInit seeds it with "", and
            // OnSortCommand toggles it.
            get { if (this.ViewState["SORTEXPRESSION"] != null)return this.ViewState["SORTEXPRESSION"].ToString(); return string.Empty; }
            set { this.ViewState["SORTEXPRESSION"] = value; }
        }

        /// <summary>
        /// 当排序时,是否触发验证.
        /// </summary>
        [Category("Paging"),
        Description("排序时是否触发验证"),
        DefaultValue("false")]
        public bool CauseValidationWhenPaging
        {
            // Copied into CausesValidation of the page-size list, the page list, the four
            // navigation links and the page text box.
            get { object o = this.ViewState["CauseValidationWhenPaging"]; return (o == null) ? false : (bool)o; }
            set { this.ViewState["CauseValidationWhenPaging"] = value; }
        }

        /// <summary>
        /// 允许CheckBox
        /// </summary>
        [Category("Paging"),
        Description("允许CheckBox")]
        public bool EnableCheckBox
        {
            get { object o = this.ViewState["EnableCheckBox"]; return (o == null) ? false : (bool)o; }
            set { this.ViewState["EnableCheckBox"] = value; }
        }

        [System.Web.UI.Themeable(false), Category("Client Behavior"), Description("在客户段onclick上执行的客户端脚本。"), DefaultValue("")]
        public virtual string OnClientClick
        { get { string s = (string)this.ViewState["OnClientClick"]; return (s == null) ? string.Empty : s; } set { this.ViewState["OnClientClick"] = value; } }

        #endregion
        #region ILandeRia.Functions Members
        /// <summary>
        /// 比较一个对象是否是某个类型。
        /// srcType为要比较的对象类型。aimType为源类型。
        /// </summary>
        /// <param name="srcType"></param>
        /// <param name="aimType"></param>
        /// <returns></returns>
        private bool TypeCompare(System.Type srcType, string aimType)
        {
            // Walks up the BaseType chain comparing full type names. Past System.Object the base
            // is null, so ToString throws and the catch returns false; the result therefore means
            // "is aimType or derives from it".
            try
            {
                if (srcType.ToString() == aimType)
                {
                    return true;
                }
                else
                {
                    return this.TypeCompare(srcType.BaseType, aimType);
                }
            }
            catch
            {
                return false;
            }
        }

        public void GoToPage(int pageIndex)
        {
            // Binds once here. OnPageIndexChanged then sets the index again, raises
            // PageIndexChanged, whose handler calls AutoDataBind, and binds again, so one page
            // move can bind the grid several times.
            this.CurrentPageIndex = pageIndex;
            DataBind();
            this.OnPageIndexChanged(new DataGridPageChangedEventArgs(this, pageIndex));
        }

        // This method create Total Records to datagrid
        /// <summary>
        /// 创建总记录条数前端元素。
        /// </summary>
        /// <param name="cell">父级元素</param>
        private void BuildTotalRecorderCount(Control cell)
        {
            // Shows the count stored in ViewState, which reflects the last DataBind.
            cell.Controls.Add(new LiteralControl("共" + this.RecordsCount + "条 "));
        }

        /// <summary>
        /// 创建PageSize前端元素
        /// </summary>
        /// <param name="cell">父级元素</param>
        private void BuildPageSizeSelector(Control cell)
        {
            DropDownList cboPageSize = new DropDownList();
            cboPageSize.AutoPostBack = true;
            cboPageSize.CausesValidation = this.CauseValidationWhenPaging;
            // The bound reaches one step past RecordsCount, so the largest choice covers every
            // row. With RecordsCount 250 and step 1, the list is 1 to 100, then 200 and 300: the
            // step is 100 after 100, and 400 exceeds 250 + 100. With 0 records the list holds only
            // "1".
            for (int i = this.pageSelectorPageSizeInterval; i <= this.RecordsCount + this.pageSelectorPageSizeInterval; i = i + this.pageSelectorPageSizeInterval)
            {
                cboPageSize.Items.Add(i.ToString());
                if (i >= 100 && i < 1000)
                {
                    this.pageSelectorPageSizeInterval = 100;
                }
                if (i >= 1000)
                {
                    this.pageSelectorPageSizeInterval = 1000;
                }
            }
            this.pageSelectorPageSizeInterval = 10;
            // Choices are matched to PageSize by text; if PageSize is not among them (150 in the
            // example above), no item is marked selected.
            if ((cboPageSize.Items.FindByText(this.PageSize.ToString()) != null))
            {
                cboPageSize.Items.FindByText(this.PageSize.ToString()).Selected = true;
            }
            cell.Controls.Add(new Literal() { Text = "每页" });
            // Each item's value equals its text, which cboPageSize_SelectedIndexChanged parses
            // back into PageSize.
            cboPageSize.SelectedIndexChanged += new EventHandler(cboPageSize_SelectedIndexChanged);
            cell.Controls.Add(cboPageSize);
        }

        // This method creates the first and last page navigation links
        /// <summary>
        /// 创建上下页前端元素
        /// </summary>
        /// <param name="cell">父级元素</param>
        private void BuildNextPrevUI(Control cell)
        {
            // bHasPages holds when the index lies in 0..PageCount-1, so with no pages every link
            // is disabled. With PageCount 3 and index 2, first and previous are enabled, and next
            // and last are disabled.
            bool bHasPages = (this.CurrentPageIndex >= 0) &&
                              (!(this.CurrentPageIndex > (this.PageCount - 1)));
            bool bCanMovePrev = CurrentPageIndex > 0;
            bool bCanMoveNext = CurrentPageIndex < this.PageCount - 1;

            // This creates a bracket [ to begin the any nav links
            cell.Controls.Add(new LiteralControl("[ "));

            // The links carry command names rather than handlers: their commands bubble up through
            // the pager item and reach OnItemCommand, which maps each name to a page.
            LinkButton firstButton = new LinkButton();
            firstButton.ID = "First";
            firstButton.CommandName = "FirstPAGE";
            firstButton.ToolTip = "转到第一页";
            firstButton.Text = "首页";
            firstButton.CausesValidation = this.CauseValidationWhenPaging;
            firstButton.Enabled = (bHasPages && bCanMovePrev);
            cell.Controls.Add(firstButton);

            // delimiter pipe
            cell.Controls.Add(new LiteralControl(" | "));

            LinkButton prevButton = new LinkButton();
            // The IDs reuse the base class's previous/next command-argument constants;
            // OnItemCommand checks only CommandName.
            prevButton.ID = PrevPageCommandArgument;
            prevButton.CommandName = "PrevPAGE";
            prevButton.ToolTip = "转到前一页";
            prevButton.Text = "前页";
            prevButton.CausesValidation = this.CauseValidationWhenPaging;
            prevButton.Enabled = (bHasPages && bCanMovePrev);
            cell.Controls.Add(prevButton);

            // delimiter pipe
            cell.Controls.Add(new LiteralControl(" | "));

            LinkButton nextButton = new LinkButton();
            nextButton.ID = NextPageCommandArgument;
            nextButton.CommandName = "NextPAGE";
            nextButton.ToolTip = "转到下一页";
            nextButton.Text = "下页";
            nextButton.CausesValidation = this.CauseValidationWhenPaging;
            nextButton.Enabled = (bHasPages && bCanMoveNext);
            cell.Controls.Add(nextButton);
            // delimiter pipe
            cell.Controls.Add(new LiteralControl(" | "));

            LinkButton lastButton = new LinkButton();
            lastButton.ID = "Last";
            lastButton.CommandName = "LastPAGE";
            lastButton.ToolTip = "转到最后一页";
            lastButton.Text = "末页 ";
            lastButton.CausesValidation = this.CauseValidationWhenPaging;
            lastButton.Enabled = (bHasPages && bCanMoveNext);
            cell.Controls.Add(lastButton);

            // This creates a bracket ] to end the nav links
            cell.Controls.Add(new LiteralControl(" ] "));
        }

        /// <summary>
        /// 创建相应模式前端元素
        /// </summary>
        /// <param name="cell">父级元素</param>
        private void BuildNumericPagesForDropList(Control cell)
        {
            DropDownList pageList = new DropDownList();
            pageList.ID = "PageIndexList";
            pageList.AutoPostBack = true;
            pageList.EnableViewState = true;
            pageList.CausesValidation = this.CauseValidationWhenPaging;
            pageList.SelectedIndexChanged += new EventHandler(pageIndexList_SelectedIndexChanged);
            pageList.ApplyStyle(this.PagerStyle);

            Literal bList = new Literal();
            bList.Text = "第";
            Literal elist = new Literal();
            elist.Text = "";
            // With no pages, or an index of -1, the list shows a single disabled placeholder item.
            if ((this.PageCount <= 0) || (this.CurrentPageIndex == -1))
            {
                pageList.Items.Add("没有其他的页");
                pageList.Enabled = false;
                pageList.SelectedIndex = 0;
            }
            else
            {
                // Item text is one-based and item value zero-based. With PageCount 3 the items
                // read "1 / 3", "2 / 3" and "3 / 3", with values 0, 1 and 2, so page n sits at
                // list index n and the selection is set straight from CurrentPageIndex.
                for (int pc = 1; pc <= this.PageCount; pc++)
                {
                    int val = pc - 1;
                    ListItem pageItem = new ListItem(pc + " / " + this.PageCount, val.ToString());
                    pageList.Items.Add(pageItem);
                }
                pageList.SelectedIndex = this.CurrentPageIndex;
            }
            cell.Controls.Add(bList);
            cell.Controls.Add(pageList);
            cell.Controls.Add(elist);
        }

        /// <summary>
        /// 创建页数等的前端元素
        /// </summary>
        /// <param name="cell">父级</param>
        private void BuildNumericPagesForJump(Control cell)
        {
            Button jumpIt = new Button();
            jumpIt.Click += new EventHandler(JumpButton_Clicked);
            jumpIt.CssClass = CSSClassForPagerButtonJump;
            jumpIt.Text = "转至";

            // The box and the label show the page one-based: index 0 is displayed as 1.
            int currentPage = this.CurrentPageIndex + 1;


            TextBox txtPage = new TextBox();
            txtPage.Text = currentPage.ToString();
            txtPage.ID = "txtPage";
            txtPage.CausesValidation = this.CauseValidationWhenPaging;
            // Client-side key filter that sets keyCode to 0 for codes outside 45 to 57; the server
            // still parses the text in JumpButton_Clicked.
            txtPage.Attributes.Add("onkeypress", "if (event.keyCode<45 || event.keyCode>57) {event.keyCode=0;}");
            txtPage.CssClass = this.CSSClassForPagerInputPage;

            Literal currentPageLbl = new Literal();
            currentPageLbl.Text = "第：";
            Literal pageCountLbl = new Literal();
            pageCountLbl.Text = currentPage + " / " + PageCount;
            cell.Controls.Add(currentPageLbl);
            cell.Controls.Add(pageCountLbl);
            cell.Controls.Add(txtPage);
            cell.Controls.Add(jumpIt);
        }
        #endregion
        #region ILandeRia.重写事件 Members
        public override void DataBind()
        {
            // Normalises the source to a DataView. A DataSet becomes its first table's
            // DefaultView; with no tables, the method returns without binding. A DataTable becomes
            // its DefaultView. The count stored afterwards is the view's row count.
            if (this.DataSource != null)
            {
                if (this.DataSource is System.Data.DataSet)
                {
                    if ((this.DataSource as System.Data.DataSet).Tables.Count == 0) return;
                    this.DataSource = (this.DataSource as System.Data.DataSet).Tables[0].DefaultView;
                }
                else if (this.DataSource is System.Data.DataTable)
                {
                    this.DataSource = (this.DataSource as System.Data.DataTable).DefaultView;
                }
                else if (this.DataSource is System.Data.DataView)
                {
                    this.DataSource = (this.DataSource as System.Data.DataView);
                }

                RecordsCount = this.DataSource is ICollection ? (this.DataSource as ICollection).Count : 0;
            }

            if ((this.AllowSorting) && (DataSource != null))
            {
                if (TypeCompare(this.DataSource.GetType(), "System.Data.DataSet"))
                {
                    // Because DataBind has already replaced DataSet and DataTable sources with a
                    // DataView, only the DataView branch below can match; it takes the view of
                    // the current DataSource.
                    if (dv.Count == 0)
                    {
                        dv = ((System.Data.DataSet)this.DataSource).Tables[0].DefaultView;
                    }

                    if (this.ViewState["SORTEXPRESSION"] != null)
                    {
                        dv.Sort = this.ViewState["SORTEXPRESSION"].ToString();
                    }
                    this.DataSource = dv;
                }
                else if (TypeCompare(this.DataSource.GetType(), "System.Data.DataTable"))
                {
                    if (dv.Count == 0)
                    {
                        dv = ((System.Data.DataTable)this.DataSource).DefaultView;
                    }

                    if (this.ViewState["SORTEXPRESSION"] != null)
                    {
                        dv.Sort = this.ViewState["SORTEXPRESSION"].ToString();
                    }
                    this.DataSource = dv;
                }
                else if (TypeCompare(this.DataSource.GetType(), "System.Data.DataView"))
                {
                    // The view is taken as it is, so setting Sort here reorders that same view.
                    // Because OnInit seeds the expression with "", Sort is assigned on every bind,
                    // and it is the empty string while nothing has been sorted.
                    dv = (DataView)this.DataSource;
                    if (this.ViewState["SORTEXPRESSION"] != null)
                    {
                        dv.Sort = this.ViewState["SORTEXPRESSION"].ToString();
                    }
                    this.DataSource = dv;
                }
            }

            base.DataBind();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A blank CssClass takes the default class; a non-blank one is trimmed.
            this.CssClass = (this.CssClass.Trim() == string.Empty) ? css_table : this.CssClass.Trim();
            this.HignLightCSS = (this.HignLightCSS.Trim() == string.Empty) ? css_hover : this.HignLightCSS;
            if (this.ViewState["SORTEXPRESSION"] == null)
            {
                this.ViewState["SORTEXPRESSION"] = "";
            }

            // Handlers are wired only if AllowSorting, ShowPageSize and AllowPaging are already
            // true at Init, so those must be set in markup or before Init.
            if (AllowSorting)
            {
                SortCommand += new DataGridSortCommandEventHandler(this.LanderiaDataGrid_SortCommand);
            }

            if (ShowPageSize)
            {
                this.PageSizeChanged += new EventHandler(this.LanderiaDataGrid_PageSizeChanged);
            }
            if (AllowPaging)
            {
                PageIndexChanged += new DataGridPageChangedEventHandler(this.LanderiaDataGrid_PageIndexChanged);
            }
        }

        protected override void OnItemDataBound(DataGridItemEventArgs e)
        {

            base.OnItemDataBound(e);
        }

        protected override void OnPageIndexChanged(DataGridPageChangedEventArgs e)
        {
            // The index is set before the event is raised, so PageIndexChanged listeners,
            // AutoDataBind among them, see the new page; the grid is then bound with whatever
            // DataSource the listeners left.
            this.CurrentPageIndex = e.NewPageIndex;
            base.OnPageIndexChanged(e);
            if (!IsDoneDataBind)
                DataBind();
        }

        protected override void OnItemCommand(DataGridCommandEventArgs e)
        {
            // Maps the pager link commands to pages, clamped: Prev on page 0 stays at 0, and Next
            // on the last page stays there. Every command, pager or not, then goes to the base,
            // which raises ItemCommand.
            switch (e.CommandName)
            {
                case "FirstPAGE":
                    {
                        this.GoToPage(0);
                    }
                    break;
                case "PrevPAGE":
                    {
                        this.GoToPage(Math.Max(this.CurrentPageIndex - 1, 0));
                    }

                    break;
                case "NextPAGE":
                    {
                        this.GoToPage(Math.Min(this.CurrentPageIndex + 1, this.PageCount - 1));
                    }

                    break;
                case "LastPAGE":
                    {
                        this.GoToPage(this.PageCount - 1);
                    }

                    break;
            }
            base.OnItemCommand(e);
        }

        protected override void OnSortCommand(DataGridSortCommandEventArgs e)
        {

            // Clicking the same column twice adds DESC: "Name", then "Name DESC". A third click
            // compares "Name DESC" with "Name", finds them different, and goes back to "Name". A
            // different column replaces the expression.
            if (!string.IsNullOrEmpty(this.SORTEXPRESSION) && this.SORTEXPRESSION == e.SortExpression)
            {
                this.SORTEXPRESSION = e.SortExpression + " DESC";
            }
            else
            {
                this.SORTEXPRESSION = e.SortExpression;
            }
            // The base raises SortCommand, whose OnInit handler calls AutoDataBind so the page
            // reloads the source before DataBind applies the new Sort.
            base.OnSortCommand(e);
            if (!IsDoneDataBind)
                DataBind();
        }


        private void cboPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returning to page 0 first keeps the index inside the new page count. SelectedValue
            // is the item text, a number written by BuildPageSizeSelector.
            this.CurrentPageIndex = 0;
            DropDownList cboPageSize = (DropDownList)sender;
            this.PageSize = int.Parse(cboPageSize.SelectedValue);
            // The OnInit handler for PageSizeChanged calls AutoDataBind; the grid itself is not
            // rebound in this method.
            if (PageSizeChanged != null)
            {
                PageSizeChanged(sender, e);
            }
        }
        /// <summary>
        /// 取得渲染后的HTML代码。
        /// </summary>
        /// <returns></returns>
        private string getRenderHTML()
        {
            return "";
        }
        /// <summary>
        /// 绑定数据项时对数据项处理。
        /// 包括样式,总数据量,末页页数的处理。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemCreated(DataGridItemEventArgs e)
        {
            base.OnItemCreated(e);
            // Each row type gets its default class only when its own CssClass is blank.
            if (e.Item.ItemType == ListItemType.Header)
            {
                e.Item.CssClass = e.Item.CssClass.Trim() == string.Empty ? css_title : e.Item.CssClass;
            }
            else if (e.Item.ItemType == ListItemType.Item)
            {
                e.Item.CssClass = e.Item.CssClass.Trim() == string.Empty ? css_row1 : e.Item.CssClass;
            }
            else if (e.Item.ItemType == ListItemType.AlternatingItem)
            {
                e.Item.CssClass = e.Item.CssClass.Trim() == string.Empty ? css_row2 : e.Item.CssClass;
            }
            else if (e.Item.ItemType == ListItemType.Footer)
            {
                e.Item.CssClass = e.Item.CssClass.Trim() == string.Empty ? css_footer : e.Item.CssClass;
            }
            else if (e.Item.ItemType == ListItemType.Pager)
            {
                // The default pager contents are cleared and rebuilt on every item creation. Every
                // mode gets the page-size list first (when ShowPageSize), then the record count;
                // after that, DropListMode adds the links and then the page list, and every other
                // mode adds the jump box and then the links.
                TableCell pagerCell = e.Item.Cells[0];
                e.Item.Cells[0].Controls.Clear();
                if (ShowPageSize)
                    this.BuildPageSizeSelector(pagerCell);
                if (MultiPageShowMode == PagerShowMode.DropListMode)
                {
                    BuildTotalRecorderCount(pagerCell);
                    BuildNextPrevUI(pagerCell);
                    BuildNumericPagesForDropList(pagerCell);
                }
                else
                {
                    //分页时，改为更加自由的控制模式。
                    //在管理员用户表里，需要手动输入页数来达到快速页面定位的目的。
                    BuildTotalRecorderCount(pagerCell);
                    BuildNumericPagesForJump(pagerCell);
                    BuildNextPrevUI(pagerCell);
                }
                e.Item.CssClass = e.Item.CssClass.Trim() == string.Empty ? css_pager : e.Item.CssClass;
            }
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // The hover script calls a client object named after ClientID plus "_obj", wrapped
                // in try/catch so a page without that object shows no script error. Any handler
                // already on the row is appended after it, because Attributes.Add replaces the
                // stored value.
                e.Item.Attributes.Add("onmouseover", "try{" + this.ClientID + "_obj.execMouseOver(this)}catch(e){}" + e.Item.Attributes["onmouseover"]);
                e.Item.Attributes.Add("onmouseout", "try{" + this.ClientID + "_obj.execMouseOut(this)}catch(e){}" + e.Item.Attributes["onmouseout"]);
            }
        }

        protected override void CreateChildControls()
        {
            // Wipes the child controls, then rebuilds them through the base class, which gives the
            // rebuilt items their view state, and reapplies styling via PrepareControlHierarchy.
            this.Controls.Clear();

            base.CreateChildControls();

            this.PrepareControlHierarchy();
            this.TrackViewState();
            this.ChildControlsCreated = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter output)
        {
            // EnsureChildControls runs CreateChildControls if it has not yet run, so the rows
            // exist before the base renders them.
            this.EnsureChildControls();
            base.Render(output);

            output.Write(this.getRenderHTML());
        }
        #endregion
        #region ILandeRia.内部事件响应函数 Members

        /// <summary>
        /// 当触发按钮时。
        /// 跳转到指定的页面。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JumpButton_Clicked(object sender, EventArgs e)
        {
            Button goButton = (Button)sender;
            // The text box is found through the button's parent, the pager cell that both were
            // added to.
            TextBox textPage = (TextBox)goButton.Parent.FindControl("txtPage");
            int pageIndex;
            try
            {
                pageIndex = int.Parse(textPage.Text.Trim());

                // The one-based input becomes a zero-based index clamped to the pages: "0" or "-3"
                // give 0, "9" with PageCount 4 gives 3, and with no pages the index stays 0.
                // Numbers too large for int also end in the catch.
                pageIndex = (pageIndex - 1) < 0 ? 0 : (pageIndex - 1);
                if (pageIndex > this.PageCount - 1)
                    pageIndex = Math.Max(this.PageCount - 1, 0);

            }
            catch (Exception)
            {
                // On text that is not a number, the box is set to "0" and the grid stays on its
                // page.
                textPage.Text = "0";
                return;
            }
            this.GoToPage(pageIndex);
        }

        private void pageIndexList_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList cboPageList = (DropDownList)sender;
            // The value is the zero-based index written in BuildNumericPagesForDropList, so it
            // goes to GoToPage unchanged.
            int index = int.Parse(cboPageList.SelectedItem.Value);

            this.GoToPage(index);
        }

        private void LanderiaDataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
        {
            // All three handlers wired in OnInit do the same thing: they pass reloading to the
            // page through AutoDataBind and do nothing when it is not set.
            if (AutoDataBind != null)
                AutoDataBind();
        }

        private void LanderiaDataGrid_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            if (AutoDataBind != null)
                AutoDataBind();
        }
        private void LanderiaDataGrid_PageSizeChanged(object sender, EventArgs e)
        {
            if (AutoDataBind != null)
                AutoDataBind();
        }
        #endregion
        #region ILandeRia.常用函数 Members
        /// <summary>
        /// 获取第一个被选中的CheckBox所在行,定义为defaultCheckBoxIndex单元格的值
        /// </summary>
        /// <returns></returns>
        public string getFirstCheckID()
        {
            // Every row must contain a CheckBox with ID defaultCheckBoxName; in a row without one,
            // the as-cast gives null and reading Checked throws. Returns the cell text of the
            // first checked row in item order, or "" when no row is checked.
            string s = "";
            for (int i = 0; i < this.Items.Count; i++)
            {
                CheckBox ch = this.Items[i].FindControl(defaultCheckBoxName) as CheckBox;
                if (ch.Checked)
                {
                    s = this.Items[i].Cells[defaultCheckBoxIndex].Text;
                    break;
                }
            }
            return s;
        }

        /// <summary>
        /// 取得被选中行的列表
        /// </summary>
        public ArrayList getCheckedID()
        {
            // Collects the cell text of every checked row in item order, or an empty list when
            // none is checked; the same CheckBox requirement as getFirstCheckID applies.
            ArrayList ls = new ArrayList();
            foreach (DataGridItem i in this.Items)
            {
                CheckBox ch = i.FindControl(defaultCheckBoxName) as CheckBox;
                if (ch.Checked)
                {
                    ls.Add(i.Cells[defaultCheckBoxIndex].Text);
                }
            }
            return ls;
        }

        /// <summary>
        /// 判断是否选中了CheckBox
        /// </summary>
        /// <returns></returns>
        public bool existCheckID()
        {
            // Stops at the first checked row; a grid with no items returns false.
            for (int i = 0; i < this.Items.Count; i++)
            {
                CheckBox ch = this.Items[i].FindControl(defaultCheckBoxName) as CheckBox;
                if (ch.Checked)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
