/*
 * Extends the ASP.NET GridView so that paging, page-size choice and sorting run through a
 * page-supplied AutoDataBind callback, while deferring to the base class when DataSourceID is set.
 * Pager commands, the page-number drop-down and the jump box go through GoToPage, which sets
 * PageIndex, calls BindData and writes the index into a pager text box. The page-size list and the
 * Reset link instead set page 0 and call BindData directly. BindData runs the callback at most
 * once per request and then recounts records, and the total, sort expression, pager mode and
 * validation flag live in ViewState so they survive postbacks. Rows get default CSS classes and
 * client handlers as they are created, Render appends a jQuery script after the table, and ToExcel
 * rebinds without paging and writes the rendered grid as an Excel download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Web.SessionState;

namespace Landeria.CommonLib.UI.WebForm
{
    /// <summary>
    /// GridView 自定义控件
    /// 自动实现了分页等功能
    /// </summary>
    [ToolboxData("<{0}:GridView runat=server></{0}:GridView>"),
    ToolboxBitmap(typeof(GridView), "GridView.bmp"),
    ParseChildren(true)]
    public class GridView : System.Web.UI.WebControls.GridView
    {
        #region const members
        /// <summary>
        /// Default CSS classes. Each applies only when the grid or the row being created has a
        /// blank class of its own. The last two are exposed through CSSClassForPagerButtonJump and
        /// CSSClassForPagerInputPage.
        /// </summary>
        static readonly string css_table = "gtjg_datagrid";
        static readonly string css_title = "gtjg_datagrid_title";
        static readonly string css_row1 = "gtjg_datagrid_row1";
        static readonly string css_row2 = "gtjg_datagrid_row2";
        static readonly string css_footer = "gtjg_datagrid_footer";
        static readonly string css_pager = "gtjg_datagrid_pager";

        static readonly string css_page_input = "gtjg_datagrid_page_input";
        static readonly string css_page_jump = "gtjg_datagrid_page_jump";

        public static string ResourceRoot = "";

        #endregion const members

        /// <summary>
        /// 分页显示模式
        /// </summary>
        public enum PagerShowMode
        {
            /// <summary>
            /// Read back by MultiPageShowMode, which also returns None when no mode is stored in
            /// ViewState.
            /// </summary>
            None = 0,
            DropListMode = 1,
            JumpMode = 2
        }

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        public GridView()
            : base()
        {
        }
        #endregion 构造方法
        #region 绑定数据

        /// <summary>
        /// AutoDataBind is the page-supplied callback that loads the data. BindData runs it once
        /// per request, while OnSorting and ToExcel call it directly, so those calls neither check
        /// nor set IsDoneDataBind.
        /// </summary>
        public delegate void DataBindDelegate();
        public  DataBindDelegate AutoDataBind;

        /// <summary>
        /// 重载OnInit方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // A blank or whitespace CssClass falls back to the grid table class; any other value
            // is kept, trimmed.
            this.CssClass = this.CssClass.Trim() == String.Empty ? css_table : this.CssClass.Trim();

            // Seeds the sort key with an empty string, so OnSorting's first comparison treats any
            // column as new.
            if (this.ViewState["SORTEXPRESSION"] == null)
            {
                this.ViewState["SORTEXPRESSION"] = "";
            }
        }        

        /// <summary>
        /// Guards BindData so the callback runs at most once per control instance. The control is
        /// rebuilt for each request, so this limit applies within one request.
        /// </summary>
        bool IsDoneDataBind = false;

        /// <summary>
        /// OnRowCommand has already moved to the page of this First/Prev/Next/Last command.
        /// </summary>
        bool IsDonePageCommand = false;

        /// <summary>
        /// 绑定数据
        /// </summary>
        protected void BindData()
        {
            #region 添加分页
            // When the callback already ran in this request, a later page or size change in the
            // same postback binds nothing new and only recounts records.
            if (!IsDoneDataBind)
            {

                if (AutoDataBind != null) AutoDataBind();
                IsDoneDataBind = true;
            }
            #endregion 添加分页
            // Runs even when the callback is skipped, refreshing the stored total from whatever
            // DataSource now holds.
            CalculateRecordsCount();
        }

        /// <summary>
        /// 重新计算记录数
        /// </summary>
        protected void CalculateRecordsCount()
        {
            // Normalises the source to a DataView so its Count is the full record total. For
            // example, a DataTable of 125 rows becomes its DefaultView and RecordsCount becomes
            // 125, even though only one page of rows is shown.
            if (this.DataSource != null)
            {
                if (this.DataSource is DataSet)
                {
                    // A DataSet with no tables returns here without touching the stored total, and
                    // DataSource stays a DataSet.
                    if ((this.DataSource as DataSet).Tables.Count == 0) return;
                    // Only the first table of a DataSet is used; DataSource is replaced by that
                    // table's DefaultView.
                    this.DataSource = (this.DataSource as DataSet).Tables[0].DefaultView;
                }
                else if (this.DataSource is DataTable)
                {
                    this.DataSource = (this.DataSource as DataTable).DefaultView;
                }
                else if (this.DataSource is DataView)
                {
                }

                // Sources that are not an ICollection fall back to Rows.Count, which counts only
                // the rows created for the current page.
                RecordsCount = this.DataSource is ICollection ? (this.DataSource as ICollection).Count : Rows.Count;
            }
            else if (this.ViewState["RecordsCount"] == null)
            {
                // Rows rebuilt from view state keep the total stored when the data was bound.
                RecordsCount = Rows.Count;
            }
        }
        #endregion 绑定数据

        #region 实现分页数据相关事件


        /// <summary>
        /// With no DataSourceID, paging happens here by setting PageIndex and rebinding through the
        /// callback. In that case base.OnPageIndexChanging is not called, so the page's
        /// PageIndexChanging event is not raised. With a DataSourceID the base class handles the
        /// change.
        /// </summary>
        protected override void OnPageIndexChanging(GridViewPageEventArgs e)
        {
            if (string.IsNullOrEmpty(this.DataSourceID))
            {
                // The base grid pages again after OnRowCommand handled the same command.
                if (IsDonePageCommand)
                {
                    // Clearing the flag makes it apply to one command only; cancelling keeps the
                    // base grid from moving the page a second time.
                    IsDonePageCommand = false;
                    e.Cancel = true;
                    return;
                }
                this.PageIndex = e.NewPageIndex;
                BindData();
            }
            else
            {
                base.OnPageIndexChanging(e);
            }
        }

        /// <summary>
        /// 页码变换事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Called by GoToPage. PageIndex changes here only when no DataSourceID is set; with
            // one, this only rebinds and updates the pager text box.
            if (string.IsNullOrEmpty(this.DataSourceID))
            {
                this.PageIndex = e.NewPageIndex;
            }
           
            
                // PageIndex is set before BindData, so the callback sees the target page.
                // SetCurPageIndex then writes the same index into the text box that
                // GetCurPageIndex reads.
                BindData();
                SetCurPageIndex(e.NewPageIndex);
           
        }

        /// <summary>
        /// 分页显示模式
        /// </summary>
        [Category("Paging"),
        Description("分页显示模式")]
        public PagerShowMode MultiPageShowMode
        {
            get
            {
                // Stored as the enum value in ViewState so it survives postbacks.
                return this.ViewState["PagerShowMode"] == null ? PagerShowMode.None : (PagerShowMode)this.ViewState["PagerShowMode"];
            }
            set
            {
                this.ViewState["PagerShowMode"] = value;
            }
        }

        /// <summary>
        /// 本次查询的记录总数
        /// </summary>
        [Category("Paging"),
        Description("记录本次查询的所有记录数")]
        int RecordsCount
        {
            get
            {
                // Recounts first. This writes a fresh total whenever DataSource is set or no total
                // is stored yet.
                CalculateRecordsCount();
                // Still null only when DataSource is a DataSet with no tables. A DataSet is not an
                // ICollection, so the total becomes 0.
                if (this.ViewState["RecordsCount"] == null)
                {
                        this.ViewState["RecordsCount"] = this.DataSource is ICollection ? (this.DataSource as ICollection).Count : 0;
                }
                return (int)this.ViewState["RecordsCount"];

            }
            set
            {
                this.ViewState["RecordsCount"] = value;
            }
        }
        /// <summary>
        /// 跳转按钮样式名
        /// </summary>
        [Category("Paging"),
        Description("跳转按钮样式名")]
        public string CSSClassForPagerButtonJump
        {
            get
            {
                return css_page_jump;
            }
        }

        /// <summary>
        /// 页码输入框样式名
        /// </summary>
        [Category("Paging"),
        Description("跳转页数输入框样式名")]
        public string CSSClassForPagerInputPage
        {
            get
            {
                return css_page_input;
            }
        }

        #endregion 实现分页数据相关事件

        #region 实现分页UI相关事件

       

        /// <summary>
        /// 重载OnRowCreated方法，为标题行、数据行、分隔行、页脚和分页行设置样式，
        /// 在分页行中添加每页记录数选择控件，并为数据行添加客户端事件。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            base.OnRowCreated(e);

            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    // Each row type gets its default class only when its own class is blank, so a
                    // class already on the row is kept.
                    e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_title : e.Row.CssClass;
                    break;
                case DataControlRowType.DataRow:
                    // Only a plain Normal state gets row1. Alternate and any combined state, such
                    // as Selected or Edit, get row2, the same class separators use.
                    if (e.Row.RowState == DataControlRowState.Normal)
                    {
                        e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_row1 : e.Row.CssClass;
                    }
                    else
                    {
                        e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_row2 : e.Row.CssClass;
                    }

                    break;
                case DataControlRowType.Separator:
                    e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_row2 : e.Row.CssClass;
                    break;
                case DataControlRowType.Footer:
                    e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_footer : e.Row.CssClass;
                    break;
                case DataControlRowType.Pager:
                    // The first pager cell holds the base pager's table, and BuildPageSizeSelector
                    // inserts into it. This runs for the top and bottom pager rows alike.
                    TableCell cell = e.Row.Cells[0];

                    BuildPageSizeSelector(cell);

                    e.Row.CssClass = e.Row.CssClass.Trim() == String.Empty ? css_pager : e.Row.CssClass;
                    break;

            }

            // Clicking a data row sets checked on the element named by the grid's ClientID and
            // calls the client function selectx. The mouse handlers call methods on an object
            // named ClientID plus _obj inside try/catch, so an error there is swallowed, and then
            // run any handler the row already had.
            if(e.Row.RowType== DataControlRowType.DataRow)
			{
				e.Row.Attributes.Add("onclick",this.ClientID.ToString() + ".checked=true;selectx(this)");						
				e.Row.Attributes.Add("onmouseover","try{" + this.ClientID + "_obj.execMouseOver(this)}" +"catch(e){}" + e.Row.Attributes["onmouseover"]);
				e.Row.Attributes.Add("onmouseout","try{" + this.ClientID + "_obj.execMouseOut(this)}" +"catch(e){}"  + e.Row.Attributes["onmouseout"]);
			}
        }

        /// <summary>
        /// 处理一些命令，暂时只有跳转
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRowCommand(GridViewCommandEventArgs e)
        {
            string commandName = e.CommandName;
            // A null command name returns without calling base.OnRowCommand, so no RowCommand
            // event is raised.
            if (commandName == null)
                return;

            //HANDLE Next Prev Page
            if (e.CommandName == "Page")
            {
                // The current page is read from the "txtBoxCurPageIndex" box in the bottom pager
                // row, and is PageIndex when the box is absent or empty.
                int curIndex = GetCurPageIndex();

                // An unrecognised argument such as a page number does nothing in this switch and
                // is paged by the base class.
                switch (e.CommandArgument.ToString())
                {
                    // Example with PageCount 5: Prev from index 0 stays at 0, Next from index 3
                    // goes to 4, and Next from 4 stays at 4, because Math.Max and Math.Min clamp
                    // to the first and last page.
                    case "First":
                        GoToPage(0);
                        break;
                    case "Prev":
                        GoToPage(Math.Max(curIndex - 1, 0));
                        break;
                    case "Next":
                        GoToPage(Math.Min(curIndex + 1, this.PageCount - 1));
                        break;
                    case "Last":
                        GoToPage(this.PageCount - 1);
                        break;
                    default:
                        return;
                }
                // The base GridView still runs its own paging for the same command afterwards;
                // OnPageIndexChanging cancels it.
                IsDonePageCommand = string.IsNullOrEmpty(this.DataSourceID);
                return;
            }

            base.OnRowCommand(e);
        }

        /// <summary>
        /// 添加显示总记录数的UI
        /// </summary>
        /// <param name="cell"></param>
        private void BuildTotalRecorderCount(Control cell)
        {
            // Reading RecordsCount recalculates it, so the text shows the total as of when the
            // cell is built.
            cell.Controls.Add(new LiteralControl("共" + RecordsCount + "条 "));
        }

        /// <summary>
        /// 创建当前页码显示框
        /// </summary>
        /// <param name="cell"></param>
        private void BuildCurPageIndex(Control cell)
        {
            TextBox box = new TextBox();
            // SetCurPageIndex and GetCurPageIndex look up this ID in the bottom pager row. The box
            // holds the zero-based PageIndex, not the page number users see.
            box.ID = "txtBoxCurPageIndex";
            box.Text = this.PageIndex.ToString();
            cell.Controls.Add(box);
        }

        /// <summary>
        /// 创建下拉控件作为每页记录数选择控件
        /// </summary>
        /// <param name="cell"></param>
        private void BuildPageSizeSelector(Control cell)
        {
            // AutoPostBack makes a selection post back at once, which raises
            // cboPageSize_SelectedIndexChanged.
            DropDownList box = new DropDownList()
            {
                AutoPostBack = true,
                CausesValidation = this.CauseValidationWhenPaging
            };

            ArrayList items = new ArrayList();

            items.Add("10");
            items.Add("20");
            items.Add("30");
            items.Add("50");
            items.Add("100");
            items.Add("200");
            items.Add("500");
            items.Add("999999");

            // A PageSize not in the fixed list is inserted first so it can still be selected. For
            // example, PageSize 15 gives 15, 10, 20 and so on.
            if (!items.Contains(PageSize.ToString()))
            {
                items.Insert(0, PageSize.ToString());
            }

            foreach (string item in items)
            {
                box.Items.Add(item);
            }

            // Matching is by item text, which equals the value for these plain string items.
            if (box.Items.FindByText(PageSize.ToString()) != null)
            {
                box.Items.FindByText(PageSize.ToString()).Selected = true;
            }

            // The handler is attached each time the pager row is created, including when rows are
            // rebuilt from view state on postback, so the change event can fire.
            box.SelectedIndexChanged += new EventHandler(cboPageSize_SelectedIndexChanged);

            // The base pager renders a nested table in the cell. The label, drop-down, record
            // total and a spacer are inserted at positions 0 to 3 of its first row's first cell,
            // ahead of the page links. The guards skip this when the cell has no child or the
            // table has no rows.
            if (cell.Controls.Count > 0)
            {
                ControlCollection pagerRows = cell.Controls[0].Controls;
                if (pagerRows.Count > 0)
                {
                    ControlCollection linkCellControls = pagerRows[0].Controls[0].Controls;
                    linkCellControls.AddAt(0, new Literal() { Text = "每页" });
                    linkCellControls.AddAt(1, box);
                    linkCellControls.AddAt(2, new Literal() { Text = string.Format("共{0}条记录 ", RecordsCount.ToString()) });
                    linkCellControls.AddAt(3, new Literal() { Text = "　" });
                }
            }
        }

        /// <summary>
        /// 添加上页-下页的UI
        /// </summary>
        /// <param name="cell"></param>
        private void BuildNextPrevUI(Control cell)
        {
            // Navigation is enabled only when PageIndex lies within 0 to PageCount minus 1, so
            // with PageCount 0 all four links are disabled. Example: PageIndex 0 of 3 disables
            // First and Prev and enables Next and Last.
            bool enableNavButton = this.PageIndex >= 0 && this.PageIndex <= this.PageCount - 1;

            bool thereIsPrevPage = this.PageIndex > 0;
            bool thereIsNextPage = this.PageIndex < this.PageCount - 1;

            //Go to First
            LinkButton firstButton = new LinkButton()
            {
                ID = "First",
                CommandName = "Page",
                CommandArgument = "First",
                ToolTip = "转到第一页",
                Text = "首页",
                CausesValidation = this.CauseValidationWhenPaging,
                Enabled = enableNavButton ? thereIsPrevPage : false
            };

            cell.Controls.Add(new LiteralControl("[ "));
            cell.Controls.Add(firstButton);

            //Go to Previous Page
            cell.Controls.Add(new LiteralControl(" | "));
            LinkButton prevButton = new LinkButton()
            {
                ID = "Prev",
                CommandName = "Page",
                CommandArgument = "Prev",
                ToolTip = "转到前一页",
                Text = "前页",
                CausesValidation = this.CauseValidationWhenPaging,
                Enabled = enableNavButton ? thereIsPrevPage : false
            };

            cell.Controls.Add(prevButton);

            //Element for Next page

            cell.Controls.Add(new LiteralControl(" | "));
            LinkButton nextButton = new LinkButton()
            {
                ID = "Next",
                CommandName = "Page",
                CommandArgument = "Next",
                ToolTip = "转到下一页",
                Text = "下页",
                CausesValidation = this.CauseValidationWhenPaging,
                Enabled = enableNavButton ? thereIsNextPage : false
            };

            cell.Controls.Add(nextButton);

            //Go to last Page
            cell.Controls.Add(new LiteralControl(" | "));
            LinkButton lastButton = new LinkButton()
            {
                ID = "Last",
                CommandName = "Page",
                CommandArgument = "Last",
                ToolTip = "转到最后一页",
                Text = "末页 ",
                CausesValidation = this.CauseValidationWhenPaging,
                Enabled = enableNavButton ? thereIsNextPage : false
            };

            cell.Controls.Add(lastButton);

            // Reset also carries CommandName Page, so it passes through OnRowCommand, where its
            // argument falls to the default case. Its Click handler does the actual reset.
            LinkButton resetButton = new LinkButton()
            {
                ID = "Reset",
                CommandName = "Page",
                CommandArgument = "Reset",
                ToolTip = "重置分页，分页不正常时可进行重置",
                Text = "重置 ",
                CausesValidation = this.CauseValidationWhenPaging,
                Enabled = true
            };

            resetButton.Click += new EventHandler(OnResetButton_Click);

            cell.Controls.Add(resetButton);

            cell.Controls.Add(new LiteralControl(" ] "));
        }

        void OnResetButton_Click(object sender, EventArgs e)
        {
            LinkButton lb = sender as LinkButton;

            if (lb != null)
            {
                // Acts only for a LinkButton whose command is Page with argument Reset. The index
                // is set to 0 before BindData, so the callback binds the first page.
                if (lb.CommandName == "Page")
                {
                    switch (lb.CommandArgument)
                    {
                        case "Reset":
                            this.SetCurPageIndex(0);
                            this.BindData();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 添加数字导航UI
        /// </summary>
        /// <param name="cell"></param>
        private void BuildNumericPagesForDropList(Control cell)
        {
            DropDownList PageIndexList = new DropDownList()
            {
                ID = "PageIndexList",
                AutoPostBack = true,
                EnableViewState = true,
                CausesValidation = this.CauseValidationWhenPaging
            };

            PageIndexList.SelectedIndexChanged += new EventHandler(pageIndexList_SelectedIndexChanged);

            // Copies the grid's pager style onto the drop-down so it matches the pager row.
            PageIndexList.ApplyStyle(this.PagerStyle);

            Literal PreControl = new Literal()
            {
                Text = "第"
            };
            Literal PostControl = new Literal()
            {
                Text = ""
            };

            // With no pages or PageIndex -1, the list shows a single disabled placeholder item.
            if (this.PageCount <= 0 || this.PageIndex == -1)
            {
                PageIndexList.Items.Add("没有其他的页");
                PageIndexList.Enabled = false;
                PageIndexList.SelectedIndex = 0;
            }
            else
            {
                // Item text is one-based and the value zero-based. With 3 pages the items read 1 /
                // 3, 2 / 3 and 3 / 3 with values 0, 1 and 2, so the item index equals the
                // PageIndex selected below.
                for (int i = 1; i <= this.PageCount; i++)
                {
                    int pageIndex = i - 1;
                    ListItem item = new ListItem(i + " / " + this.PageCount, pageIndex.ToString());
                    PageIndexList.Items.Add(item);
                }

                PageIndexList.SelectedIndex = this.PageIndex;
            }

            cell.Controls.Add(PreControl);
            cell.Controls.Add(PageIndexList);
            cell.Controls.Add(PostControl);
        }

        /// <summary>
        /// 添加数字导航UI
        /// </summary>
        /// <param name="cell"></param>
        private void BuildNumericPagesForJump(Control cell)
        {
            //GoTo Button
            Button btnGoTo = new Button();
            btnGoTo.Click += new EventHandler(JumpButton_Clicked);
            btnGoTo.CssClass = CSSClassForPagerButtonJump;
            btnGoTo.Text = "转至";


            //Text box to enter page number
            int pageIndex = this.PageIndex + 1;
            // The box shows the one-based page number, PageIndex plus 1, which JumpButton_Clicked
            // converts back to zero-based.
            TextBox txtJumpPageNo = new TextBox()
              {
                  Text = pageIndex.ToString(),
                  ID = "txtPage",
                  CausesValidation = this.CauseValidationWhenPaging
              };
            // On the client, any key whose keyCode lies outside 45 to 57 has its keyCode set to 0.
            txtJumpPageNo.Attributes.Add("onkeypress", "if (event.keyCode<45 || event.keyCode>57) {event.keyCode=0;}");
            txtJumpPageNo.CssClass = CSSClassForPagerInputPage;


            Literal PreControl = new Literal()
            {
                Text = "第："
            };
            Literal PostControl = new Literal()
            {
                Text = pageIndex.ToString() + " / " + this.PageCount
            };


            // Renders the label, the current page as n / PageCount, the input box and the button
            // in that order. The button finds the box by ID txtPage within the same parent.
            cell.Controls.Add(PreControl);
            cell.Controls.Add(PostControl);
            cell.Controls.Add(txtJumpPageNo);
            cell.Controls.Add(btnGoTo);
        }

        private void SetCurPageIndex(int pageIndex)
        {
            // Looks in the bottom pager row only. When the box is absent only PageIndex is
            // changed, and PageIndex is left alone when a DataSourceID is set.
            TextBox box = ((TextBox)this.BottomPagerRow.FindControl("txtBoxCurPageIndex"));
            if (box != null)
            {
                box.Text = pageIndex.ToString();
            }

            if (string.IsNullOrEmpty(this.DataSourceID))
            {
                this.PageIndex = pageIndex;
            }
        }

        private int GetCurPageIndex()
        {
            int curIndex = this.PageIndex;

            TextBox box = ((TextBox)this.BottomPagerRow.FindControl("txtBoxCurPageIndex"));
            if (box != null && !string.IsNullOrEmpty(box.Text))
            {
                // int.Parse throws FormatException on non-numeric text, and the exception
                // propagates out of OnRowCommand.
                curIndex = int.Parse(box.Text);
            }

            return curIndex;
        }

        /// <summary>
        /// 选择记录数变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Page 0 is set before the new size so the old index cannot outlast the new page
            // count. For example, with 125 records, index 4 at size 10 would not exist at size 50,
            // which has 3 pages.
            SetCurPageIndex(0);

            DropDownList ddl = (DropDownList)sender;
            this.PageSize = int.Parse(ddl.SelectedValue);
            this.BindData();
        }

        /// <summary>
        /// 页码框变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageIndexList_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = (DropDownList)sender;
            // The item value is already the zero-based index set by BuildNumericPagesForDropList.
            int pageIndex = int.Parse(ddl.SelectedItem.Value);
            GoToPage(pageIndex);
        }

        private void JumpButton_Clicked(object sender, EventArgs e)
        {
            Button GoButton = (Button)sender;
            TextBox txtJumpPageNo = (TextBox)GoButton.Parent.FindControl("txtPage");

            int pageToGo;
            try
            {
                // Converts the typed one-based page to zero-based and clamps at 0: 3 gives 2,
                // while 0 or -5 give 0.
                pageToGo = int.Parse(txtJumpPageNo.Text.Trim());
                pageToGo = pageToGo - 1 < 0 ? 0 : pageToGo - 1;
            }
            catch (Exception)
            {
                // For text that is not an integer, the box is reset to 0 and the exception is
                // rethrown, so GoToPage is not called.
                txtJumpPageNo.Text = "0";
                throw;
            }
            GoToPage(pageToGo);
        }

        public void GoToPage(int pageIndex)
        {
            // Calls GridView1_PageIndexChanging directly, so IsDonePageCommand is not consulted
            // and no PageIndexChanging event is raised.
            GridView1_PageIndexChanging(this, new GridViewPageEventArgs(pageIndex));
        }

        #endregion 实现分页UI相关事件

        #region 排序

        public string SortExpression
        {
            get
            {
                return this.ViewState["SORTEXPRESSION"] == null ? string.Empty : this.ViewState["SORTEXPRESSION"].ToString();
            }
            set
            {
                this.ViewState["SORTEXPRESSION"] = value;
            }
        }

        [
        Category("Paging"),
        Description("排序时是否触发验证"),
        DefaultValue("false")
        ]
        public bool CauseValidationWhenPaging
        {
            get
            {
                object obj = this.ViewState["CauseValidationWhenPaging"];
                // False when never set. Pager controls copy this into CausesValidation when they
                // are built.
                return obj != null ? (bool)obj : false;
            }
            set
            {
                this.ViewState["CauseValidationWhenPaging"] = value;
            }

        }

        /// <summary>
        /// Left empty, so the Sorted event is not raised.
        /// </summary>
        protected override void OnSorted(EventArgs e)
        {
        }

        /// <summary>
        /// 排序实现
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSorting(GridViewSortEventArgs e)
        {
            // Clicking the same column toggles direction. Name becomes Name DESC; a second click
            // compares Name DESC with Name, finds them different and sets Name again; another
            // column starts ascending.
            if (!string.IsNullOrEmpty(this.SortExpression) && this.SortExpression == e.SortExpression)
            {
                this.SortExpression = e.SortExpression + " DESC";
            }
            else
            {
                this.SortExpression = e.SortExpression;
            }
           
            // base.OnSorting is not called, so the page's Sorting event is not raised. The
            // callback can read the public SortExpression to order its results.
            if (AutoDataBind != null) AutoDataBind();
        }

        protected override void Render(HtmlTextWriter output)
        {
            // Child controls are ensured before rendering, and the script is written after the
            // table so its selectors find the rendered rows.
            this.EnsureChildControls();
            base.Render(output);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<script language=\"javascript\" >");
            // Uses jQuery's $ inline. Because :even is zero-based, the first tr and every second
            // one after it get the class even. gtjg_btn links and inputs are switched to separate
            // text and operation button classes, and the first span in the grid gets gtjg_buttons.
            sb.AppendLine(string.Concat("$('#", this.ClientID, "').find('tr:even').addClass('even');"));
            sb.AppendLine(string.Concat("$('#", this.ClientID, "').find('a.gtjg_btn').addClass('gtjg_text_btn').removeClass('gtjg_btn');"));
            sb.AppendLine(string.Concat("$('#", this.ClientID, "').find('input.gtjg_btn').addClass('gtjg_operation_btn').removeClass('gtjg_btn');"));
            sb.AppendLine(string.Concat("$('#", this.ClientID, "').find('span').eq(0).addClass('gtjg_buttons');"));
            sb.AppendLine("</script>");
            output.Write(sb.ToString());
        }

        #endregion

        #region ToExcel
        /// <summary>
        /// 临时将所有事件都取消，用来生成EXCEL
        /// </summary>
        /// <param name="gv"></param>
        private void DisableControls(Control gv)
        {
            // Rewrites the control tree in place. Each LinkButton, DropDownList and HyperLink
            // becomes a Literal holding its text at the same index, then any child with children
            // is walked recursively. The type test is exact, so subclasses of these controls stay
            // as they are.
            for (int i = 0; i < gv.Controls.Count; i++)
            {
                Literal l = new Literal();
                if (gv.Controls[i].GetType() == typeof(LinkButton))
                {
                    l.Text = ((LinkButton)gv.Controls[i]).Text;
                    gv.Controls.Remove(gv.Controls[i]);
                    gv.Controls.AddAt(i, l);
                }
                else if (gv.Controls[i].GetType() == typeof(DropDownList))
                {
                    // For a drop-down, only the selected item's text is kept.
                    l.Text = ((DropDownList)gv.Controls[i]).SelectedItem.Text;
                    gv.Controls.Remove(gv.Controls[i]);
                    gv.Controls.AddAt(i, l);
                }
                else if (gv.Controls[i].GetType() == typeof(HyperLink))
                {
                    l.Text = ((HyperLink)gv.Controls[i]).Text;
                    gv.Controls.Remove(gv.Controls[i]);
                    gv.Controls.AddAt(i, l);
                }
                if (gv.Controls[i].HasControls())
                {
                    DisableControls(gv.Controls[i]);
                }
            }
        }

        public void ToExcel(string FileName)
        {
            if (string.IsNullOrEmpty(FileName))
            {
                // With no name given, one is built from the current tick count and mapped under
                // ~/Temp. The value goes only into the Content-Disposition header as the download
                // name.
                string vFileName = System.DateTime.Now.Ticks.ToString() + ".xls";
                FileName = this.Parent.Page.Server.MapPath("~/Temp/" + vFileName);
            }

            // Paging and sorting are turned off before rebinding, so the callback fills every
            // record into one page and the headers render as plain text.
            AllowPaging = false;
            AllowSorting = false;

            AutoDataBind();

            // Runs after binding, so it sees the freshly created rows and cells.
            DisableControls(this);

            // Marks the response as a UTF-8 Excel attachment whose body is the grid's HTML table.
            HttpContext.Current.Response.Charset = "UTF-8";
            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
            HttpContext.Current.Response.ContentType = "application/ms-excel";
            HttpContext.Current.Response.AppendHeader("Content-Disposition",
            "attachment;filename=" + FileName);

            //EnableViewState是设置当前页面内（包括页面内的控件）是否开启ViewState功能。ViewState功能可以实现回送数据后数据不会消失。Request傳過來的數據分兩類：QueryString數據和Form數據。ViewState數據是Form數據的一部分
            Page.EnableViewState = false;

            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            // RenderControl goes through the Render override above, so the jQuery script block is
            // part of the captured markup.
            RenderControl(hw);
            string s = tw.ToString();


            // Strips remaining anchor tags, matching lazily from <a to the first > plus closing
            // </a>, case-insensitively, while the link text stays.
            s= Regex.Replace(s, @"(<a(.|\s)*?>)|</a>", "", RegexOptions.IgnoreCase);

            HttpContext.Current.Response.Write(s);
            // Response.End ends the request after the markup is written, so no other page output
            // is added to the download.
            HttpContext.Current.Response.End();

            AllowPaging = true;
            AllowSorting = true;

            AutoDataBind();
        }

        #endregion ToExcel

        #region 获取指定列号
        /// <summary>
        /// 取指定列标题的列索引
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public int GetColumnIndex(string fieldName)
        {
            int index = -1;
            foreach (DataControlField column in this.Columns)
            {
                if (column.HeaderText == fieldName)
                {
                    index = this.Columns.IndexOf(column);
                }
            }
            return index;
        }

        #endregion 获取指定列号
    }
}
