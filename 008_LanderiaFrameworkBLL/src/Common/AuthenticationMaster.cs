/*
 * Base class for master pages that need a login and draw the admin frame. Login state comes from
 * the current HttpContext user, and the logged-in name filters the menus that BLL.Admin.Menu
 * renders. showRootMenu gathers the root menu, the child menu of the selected root, the company
 * name and homepage, and the first leaf URL, then fills an HTML template with them. It reads the
 * template from the application folder first and from a Landeria folder under the site root
 * second.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Landeria.Framework.BLL.Admin;
using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;
using Landeria.CommonLib.IO.Template;

namespace Landeria.Framework.BLL.Common
{
    public class AuthenticationMaster : System.Web.UI.MasterPage
    {
        public AuthenticationMaster()
            : base()
        {
        }

        /// <summary>
        /// Title shown by ShowTitleBar; an empty value means no title bar.
        /// </summary>
        public String PageTitle{get;set;}
        /// <summary>
        /// Text shown by ShowTipBar; an empty value means no tip bar.
        /// </summary>
        public String Tip { get; set; }

        public String ShowTitleBar()
        {
            if (Landeria.CommonLib.Common.String.isEmpty(PageTitle))
            {
                return "";
            }

            // PageTitle is HTML-encoded before it goes into the div.
            return String.Format("<div class=\"title\">{0}</div>", HttpUtility.HtmlEncode(PageTitle));
        }

        public String ShowTipBar()
        {
            if (Landeria.CommonLib.Common.String.isEmpty(Tip))
            {
                return "";
            }

            return String.Format("<div class=\"tip\">{0}</div>", Tip);
        }

        /// <summary>
        /// 检查用户登录
        /// </summary>
        protected void checkLogin()
        {
            // Only the path goes into returnURL, so the current query string is not carried over
            // to the login page.
            String url = Request.Url.AbsolutePath;
            String strFullUrl = String.Format("~/Login.aspx?returnURL={0}", url);

            if (isLogined() == false)
            {
                // Response.Redirect with only a URL ends the current response, so nothing after
                // this call runs for a guest.
                Response.Redirect(strFullUrl);
            }
        }

        /// <summary>
        /// 检查用户是否登录
        /// </summary>
        /// <returns></returns>
        public Boolean isLogined()
        {
            // Relies on the ASP.NET authentication configured for the site; no database lookup is
            // done here.
            return HttpContext.Current.User.Identity.IsAuthenticated;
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
                // Callers must test for null or call isLogined first.
                return null;
            }

            String loginName = HttpContext.Current.User.Identity.Name;

            // The user record is loaded by the identity name on every call.
            return new BLL.Admin.User().getByLoginName(loginName);
        }

        public String getHtmlRootMenu(String productID)
        {
            // Guests get an empty login name, and "1" is passed as the isShow filter.
            String strName = isLogined() ? getLoginedUser().loginName : "";

            return new BLL.Admin.Menu().getHtmlMenuRoot(this.Page, strName, productID, "1");
        }

        public String getHtmlChildrenMenu(String productID, String parentID)
        {
            String strName = isLogined() ? getLoginedUser().loginName : "";
            return new BLL.Admin.Menu().getHtmlMenuChildren(this.Page, strName, productID, parentID, "1");
        }

        public String getHtmlChildrenMenu(String productID)
        {
            String strHtml = "";

            // 有rootID,地址栏中明确给出
            String rootID = Request.QueryString["rootID"];
            Int32 intID;
            // A rootID that is not an integer is dropped, so only numeric values reach the menu
            // query.
            if (!String.IsNullOrEmpty(rootID) && !Int32.TryParse(rootID, out intID))
            {
                rootID = null;
            }

            // 如果没有RootID则搜索MenuID对应的RootID
            if (String.IsNullOrEmpty(rootID))
            {
                // Without a usable rootID, a numeric menuID is mapped to its root through
                // getRootID; for example, ?menuID=15 calls getRootID("15").
                String menuID = Request.QueryString["menuID"];
                if (!String.IsNullOrEmpty(menuID) && Int32.TryParse(menuID, out intID))
                {
                    rootID=new BLL.Admin.Menu().getRootID(intID.ToString());
                }
            }

            // An empty result from getRootID falls through to the else branch, the same as a
            // missing rootID.
            if (!String.IsNullOrEmpty(rootID))
            {
                strHtml = getHtmlChildrenMenu(productID, rootID);
            }
            else
            {
                // 找到第1个根菜单下的子菜单
                String strWhere = String.Format("fProductID={0} And fParentID={1}"
                    , productID,BLL.Common.Setting.DB_DefaultParentID);

                // Takes the product's top-level menu with the lowest fOrder and shows its
                // children; when there is no such row, the result stays empty.
                DataRow firstRow = new Landeria.Framework.DAL.Admin.Menu().getFirst("", strWhere, "fOrder");
                if (firstRow != null && firstRow["fID"] != null)
                {
                    String firstRootID = firstRow["fID"].ToString();
                    strHtml = getHtmlChildrenMenu(productID, firstRootID);
                }
            }

            return strHtml;
        }

        /// <summary>
        /// 获取第1个子菜单的URL
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public String getHtmlFirstURL(System.Web.UI.Page oPage, String productID)
        {
            String url = "";

            // RootID may be absent, in which case getFirstLeafMenu starts from the top level.
            String rootID = Request.QueryString["RootID"];

            Landeria.Framework.Model.Menu menu = new BLL.Admin.Menu().getFirstLeafMenu(productID, rootID);

            // This overload returns an empty menu rather than null, so isValid alone tells whether
            // a leaf was found; without one, the frame URL stays empty.
            if (menu.isValid)
            {
                url = new BLL.Admin.Menu().getLeafURL(oPage, menu);
            }

            return url;
        }

        public String getHtmlCompanyName()
        {
            // Reads fName from the owner row of the company info.
            return new DAL.Admin.CompanyInfo().getOwner()["fName"].ToString();
        }

        public String getHtmlCompanyHomepage()
        {
            return new DAL.Admin.CompanyInfo().getOwner()["fHomePage"].ToString();
        }

        public String getHtmlSiteBottom()
        {
            // The site footer comes from the setting named Landeria_WebSite_Bottom.
            return new BLL.Admin.Setting().getValue("Landeria_WebSite_Bottom").ToString();
        }

        /// <summary>
        /// 生成页面
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public String showRootMenu(String productID)
        {
            // Every placeholder is filled before a template file is chosen, so all the menu and
            // company queries run even when no template exists.
            HTMLTemplate oTemplate = new HTMLTemplate();
            oTemplate.addReplaceWord("{$MenuRoot}", getHtmlRootMenu(productID));
            oTemplate.addReplaceWord("{$MenuChildren}", getHtmlChildrenMenu(productID));
            oTemplate.addReplaceWord("{$CompanyName}", getHtmlCompanyName());
            oTemplate.addReplaceWord("{$CompanyHomePage}", getHtmlCompanyHomepage());
            oTemplate.addReplaceWord("{$FrameURL}", getHtmlFirstURL(this.Page, productID));

            // The application-specific template is tried first; the second path points to a shared
            // copy under the site root.
            String filename = oTemplate.getFilename(this.Page.Server.MapPath("~"), "Common", "MainFrame");
            String filename2 = oTemplate.getFilename(this.Page.Server.MapPath("/") + "Landeria", "Common", "MainFrame");

            String html = "";

            // 1. 程序版本模板
            if (System.IO.File.Exists(filename))
            {
                html = oTemplate.doReplace(filename);
            }
            // 2. 通用版本模板
            else if (System.IO.File.Exists(filename2))
            {
                html = oTemplate.doReplace(filename2);
            }
            // 不存在模板
            else
            {
                // When neither file exists, this message is returned in place of the page and the
                // shared path is logged.
                html = "没有找到模板文件，请联系管理员";
                Landeria.CommonLib.Common.Log.OutputInfo(filename2);
            }

            return html;
        }
    }
}
