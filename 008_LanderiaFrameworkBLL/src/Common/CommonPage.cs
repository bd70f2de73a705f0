/*
 * Base page that adds shared CSS and script, sets the browser and title-bar titles, and offers
 * forms-authentication helpers for the current user. The lifecycle order matters: initUI runs
 * before the Load handlers, and doSetTitle runs at LoadComplete, after them. Pages can therefore
 * change Title, IsShowTitleBar or IsAddCompanyName in Page_Load. The title bar and tip are pushed
 * into an AuthenticationMaster, so the page's master must be of that type. A new License object is
 * created with every page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;
using Landeria.CommonLib.Web.Common;
using Landeria.Framework.BLL.Admin;
using Landeria.Framework.BLL.Common;

namespace Landeria.Framework.BLL.Common
{
    public class CommonPage : BasePage
    {
        #region 变量与属性

        /// <summary>
        /// 授权信息对象
        /// </summary>
        public License license { get; set; }

        #endregion

        public CommonPage()
        {
            // The License is only constructed here; its fields stay unset until load or parse is
            // called on it.
            license = new License();
        }

        #region 系统级

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Resources are registered before base.OnLoad raises Load, so page handlers run with
            // them already in place.
            initUI();
            base.OnLoad(e);
        }

        /// <summary>
        /// The title bar is shown unless a page turns it off.
        /// </summary>
        private Boolean _isShowTitleBar = true;

        protected override void OnLoadComplete(EventArgs e)
        {
            // 设置标题 
            doSetTitle();
            base.OnLoadComplete(e);
        }

        #endregion

        #region 界面相关

        /// <summary>
        /// 初始化前台界面
        /// </summary>
        protected void initUI()
        {
            this.addCSS("/Landeria/Resource/css/Common.css");

            this.addJS("/Landeria/Resource/js/Frame.js");
        }

        /// <summary>
        /// 设置标题
        /// </summary>
        protected void doSetTitle()
        {
            // A Title query value, as added by Menu.getLeafURL, overrides the page's own title and
            // is written back to Title. The master's title bar gets the title before the company
            // name is appended, so only the browser title carries that suffix. Example:
            // Title=Users with IsAddCompanyName set gives a browser title of "Users - " followed
            // by the owner's fName.
            String title = "";

            // 优先设置成用户指定的标题
            String urlTitle = getQueryString("Title");
            if (Landeria.CommonLib.Common.String.isEmpty(urlTitle))
            {
                title = base.Title;
            }
            else
            {
                title = urlTitle;
                base.Title = title;
            }

            // 是否要显示主页面标题条
            if (IsShowTitleBar)
            {
                // The cast throws if the master is not an AuthenticationMaster.
                AuthenticationMaster myMasterPage = (AuthenticationMaster)this.Master;

                myMasterPage.PageTitle = title;
            }

            // 是否要加上公司名
            if (IsAddCompanyName)
            {
                base.Title = base.Title + " - " + new DAL.Admin.CompanyInfo().getOwner()["fName"].ToString();
            }
        }

        public Boolean IsShowTitleBar
        {
            get { return _isShowTitleBar; }
            set { _isShowTitleBar = value; }
        }

        public Boolean IsAddCompanyName { get; set; }

        protected void doSetTip(String tip)
        {
            AuthenticationMaster myMasterPage = (AuthenticationMaster)this.Master;
            myMasterPage.Tip = tip;
        }

        public override void VerifyRenderingInServerForm(System.Web.UI.Control control)
        {
            // 不检查是否有Form，因为我们Form是写在Master中的
        }

        #endregion

        #region 登录相关

        /// <summary>
        /// 检查用户登录
        /// </summary>
        protected void checkLogin()
        {
            String url = Request.Url.AbsolutePath;
            String strFullUrl = String.Format("~/Login.aspx?returnURL={0}", url);

            if (isLogined() == false)
            {
                Response.Redirect(strFullUrl);
            }
        }

        /// <summary>
        /// 检查用户是否登录
        /// </summary>
        /// <returns></returns>
        public Boolean isLogined()
        {
            // Cookey名称
            String cookieName = FormsAuthentication.FormsCookieName;
            // A missing cookie makes cookie.Value throw, and the catch logs it and reports not
            // logged in, as it does for a cookie that fails to decrypt.
            HttpCookie cookie = this.Context.Request.Cookies[cookieName];

            FormsAuthenticationTicket ticket = null;
            try
            {
                // 获取Ticket
                ticket = FormsAuthentication.Decrypt(cookie.Value);

                // 如果为空则说明没有进行认证 
                if (ticket == null)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return false;
            }

            // A readable ticket is required as well as an authenticated identity.
            return User.Identity.IsAuthenticated;
        }

        /// <summary>
        /// 登出
        /// </summary>
        /// <returns></returns>
        public void loginOff()
        {
            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// 获取当前登录的用户
        /// </summary>
        /// <returns></returns>
        public Landeria.Framework.Model.User getLoginedUser()
        {
            // 如果没有登录则错误
            if (isLogined() == false)
            {
                return null;
            }

            // Cookey名称
            String cookieName = FormsAuthentication.FormsCookieName;
            HttpCookie cookie = this.Context.Request.Cookies[cookieName];

            FormsAuthenticationTicket ticket = null;
            try
            {
                // 获取Ticket
                ticket = FormsAuthentication.Decrypt(cookie.Value);
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return null;
            }

            String userID = ticket.UserData;

            // The user record is found by the identity name through User.getByLoginName.
            String loginName = User.Identity.Name;

            return new BLL.Admin.User().getByLoginName(loginName);
        }

        public String getLoginedName()
        {
            if (isLogined() == false)
            {
                return "";
            }

            return getLoginedUser().loginName;
        }

        public String getLoginedNickName()
        {
            if (isLogined() == false)
            {
                return "";
            }

            return getLoginedUser().nickName;
        }
        #endregion

        #region

        public String getLicenseKeyPath()
        {
            // Returns the physical site root followed by Landeria\Key\.
            return String.Format("{0}\\Landeria\\Key\\"
                ,Server.MapPath("/"));
        }

        /// <summary>
        /// 初始化验证域
        /// </summary>
        public Boolean checkLicense()
        {
            return false;
        }

        #endregion
    }
}
