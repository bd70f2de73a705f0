/*
 * Business layer for the admin menu tree: it finds root and leaf menus and renders menus as HTML.
 * Menus form a tree through parentID, and a parentID equal to Setting.DB_DefaultParentID marks a
 * top-level (root) menu. getRootID walks upward through getByID, and the two getFirstLeafMenu
 * overloads walk downward by taking the first child in fOrder order. getHtmlMenuRoot and
 * getHtmlMenuChildren read rows from the DAL getMenu query for a login name, product and parent.
 * getHtmlMenuChildren uses createChildHref and getLeafURL to link the leaf menus.
 */
using System;
using System.Data;

using Landeria.CommonLib.Architecture;
using Landeria.Framework.DAL.Admin;
using Landeria.Framework.Model;
using System.Web.UI;

namespace Landeria.Framework.BLL.Admin
{
    /// <summary>
    /// 菜单
    /// </summary>
    [Serializable]
    public class Menu : BLLObject<DAL.Admin.Menu>
    {
        public Menu() { }

        #region 构造与初始化

        /// <summary>
        /// Does not read the row and always reports success.
        /// </summary>
        public bool fillData(DataRow dr)
        {
            return true;
        }

        #endregion

        #region 查询

        /// <summary>
        /// 根据菜单ID获取该菜单对应的根菜单ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public String getRootID(String id)
        {
            // Checks at most three levels: the menu itself, then its parent, then its grandparent.
            // The first of these whose parentID is the default parent gives the result; for
            // example, menu 15 with parent 7, where menu 7's parentID is the default, returns "7".
            // For a menu deeper than that, the result stays empty.
            String rootID = "";

            Model.Menu myMenu = getByID(id);

            // 如果正好是 根菜单
            if (myMenu != null && myMenu.parentID == BLL.Common.Setting.DB_DefaultParentID)
            {
                rootID = myMenu.id.ToString();
            }
            else
            {
                // 父菜单是根菜单
                Model.Menu parentMenu = getByID(myMenu.parentID.ToString());
                if (parentMenu != null && parentMenu.parentID == BLL.Common.Setting.DB_DefaultParentID)
                {
                    rootID = parentMenu.id.ToString();
                }
                else
                {
                    // 父菜单的父菜单是根菜单
                    Model.Menu parentParentMenu = getByID(parentMenu.parentID.ToString());
                    if (parentParentMenu != null && parentParentMenu.parentID == BLL.Common.Setting.DB_DefaultParentID)
                    {
                        rootID = parentParentMenu.id.ToString();
                    }
                }
            }

            return rootID;
        }

        /// <summary>
        /// Typed shortcut for the inherited generic lookup, used by getRootID for each level it
        /// checks.
        /// </summary>
        public Model.Menu getByID(String id)
        {
            return this.getByID<Model.Menu>(id);
        }

        /// <summary>
        /// Starts at the default parent (the top level). At each step it takes the product's first
        /// menu by fOrder among the current parent's children: a menu without children is returned,
        /// and a menu with children becomes the next parent. Returns null when a level yields no
        /// valid menu.
        /// </summary>
        public Model.Menu getFirstLeafMenu(String strProductCode)
        {
            // 根菜单
            Int32 rootID = BLL.Common.Setting.DB_DefaultParentID;

            while (true)
            {
                // The product code is read as a number, so no text reaches the SQL.
                String myWhere = String.Format("fProductID={0} And fParentID={1}"
                    , Int32.Parse(strProductCode), rootID);

                // Ordering by fOrder makes "first" the lowest-ordered child of the current parent.
                Model.Menu menu = getFirst<Model.Menu>("", myWhere, "fOrder");

                if (!menu.isValid)
                {
                    break;
                }

                if (menu.hasChild==false)
                {
                    return menu;
                }
                else
                {
                    rootID = menu.id;
                }
            }

            return null;
        }

        /// <summary>
        /// Same descent as the other overload, but it starts at rootID when one is given, and an
        /// empty rootID means the top level. It returns an empty Model.Menu instead of null, so
        /// callers can test isValid directly.
        /// </summary>
        public Model.Menu getFirstLeafMenu(String productID, String rootID)
        {
            // 根菜单
            Int32 intRootID = BLL.Common.Setting.DB_DefaultParentID;
            if (!Landeria.CommonLib.Common.String.isEmpty(rootID))
            {
                intRootID = Int32.Parse(rootID);
            }

            while (true)
            {
                // The product ID is read as a number, so no text reaches the SQL.
                String myWhere = String.Format("fProductID={0} And fParentID={1}"
                    , Int32.Parse(productID), intRootID);

                Model.Menu menu = getFirst<Model.Menu>("", myWhere, "fOrder");

                if (!menu.isValid)
                {
                    break;
                }

                if (menu.hasChild == false)
                {
                    return menu;
                }
                else
                {
                    intRootID = menu.id;
                }
            }

            return new Model.Menu();
        }

        /// <summary>
        /// Renders one div per valid top-level menu. A root with children links to Default.aspx
        /// with its id as RootID, so the page can show that branch; a root without children links
        /// straight to its resolved url. isShow is passed through to the DAL query unchanged.
        /// </summary>
        public String getHtmlMenuRoot(Page oPage,String strLoginName, String productID,String isShow)
        {
            String strHtml = "";

            DAL.Admin.Menu oMenu = new DAL.Admin.Menu();
            DataSet ds=oMenu.getMenu(strLoginName, productID, BLL.Common.Setting.DB_DefaultParentID.ToString(),isShow);

            for (Int32 i = 0; i < Landeria.CommonLib.Database.Tools.getDSRowCount(ds); i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                Model.Menu menu = new Model.Menu(dr);

                if (menu.isValid)
                {
                    if (menu.hasChild)
                    {
                        strHtml += (String.Format("<div class=\"RootMenu\"><a href=\"{3}{0}\" target=\"{1}\">{2}</a></div>", menu.id, menu.target, menu.name, oPage.ResolveUrl("~/Default.aspx?RootID=")));
                    }
                    else
                    {
                        strHtml += (String.Format("<div class=\"RootMenu\"><a href=\"{0}\" target=\"{1}\">{2}</a></div>", oPage.ResolveUrl(menu.url), menu.target, menu.name));
                    }
                }
            }
            return strHtml;
        }

        public String getHtmlMenuChildren(Page oPage,String strLoginName, String productID, String parentID,String isShow)
        {
            // The menuID in the current request decides which lower-level entry gets the highlight
            // class.
            String menuID = oPage.Request["menuID"];

            String strHtml = "";

            DAL.Admin.Menu oMenu = new DAL.Admin.Menu();
            DataSet ds = oMenu.getMenu(strLoginName, productID, parentID, isShow);

            for (Int32 i = 0; i < Landeria.CommonLib.Database.Tools.getDSRowCount(ds); i++)
            {
                DataRow dr = ds.Tables[0].Rows[i];
                Model.Menu menu = new Model.Menu(dr);

                if (menu.isValid)
                {
                    // 菜单级别左侧一级
                    if (menu.level == 2)
                    {
                        // Level 2 entries get a clickable header that toggles the Level2Menu
                        // container opened on the next line. That container holds the entry's
                        // children and is closed at the end of the loop body.
                        strHtml += (String.Format("<div class=\"level2menu\" onclick=\"show_or_hide('Level2Menu{0}')\" onmouseover=\"level2menu_highlight(this)\" onmouseout=\"level2menu_highlight(this)\">{1}</div>", menu.id, menu.name));
                        strHtml += (String.Format("<div id=\"Level2Menu{0}\">", menu.id));
                    }
                    // 菜单级别左侧二级
                    else
                    {
                        String cssName = "";
                        // Entries at other levels open one Level3Menu div, highlighted when its id
                        // equals the request's menuID; for example, menuID=15 highlights
                        // Level3Menu15.
                        if (menuID == menu.id.ToString())
                        {
                            cssName = "level3menu_highlight";
                        }
                        else
                        {
                            cssName = "level3menu";
                        }

                        strHtml += (String.Format("<div id=\"Level3Menu{0}\" class=\"{1}\" onclick=\"level3menu_click('Level3Menu{0}')\">", menu.id, cssName));
                    }

                    // Only leaves get a link; entries with children act as headings for their
                    // nested entries.
                    if (!menu.hasChild)
                    {
                        strHtml += createChildHref(oPage, menu);
                    }

                    // Recurses with this row's fID as the parent, so the children are written
                    // inside the div opened above. The recursion stops at a parent for which
                    // getMenu returns no rows.
                    strHtml += (getHtmlMenuChildren(oPage,strLoginName, productID, dr["fID"].ToString(),isShow));

                    // Closes the single div opened by either branch, which keeps the markup
                    // balanced at every depth.
                    strHtml += "</div>";
                }
            }

            return strHtml;
        }

        /// <summary>
        /// Builds the leaf anchor, with its href from getLeafURL, the menu name as the link text
        /// and the description as the title.
        /// </summary>
        public String createChildHref(Page oPage,Model.Menu menu)
        {
            String rootID = oPage.Request["rootID"];

            String strHtml = "";

            // URL中已经包含 ?
            if (menu.url.Contains("?"))
            {
                strHtml = String.Format("<a href=\"{0}\" target=\"{1}\" title=\"{3}\">{2}</a>", getLeafURL(oPage, menu), menu.target, menu.name,menu.description);
            }
            else
            {
                strHtml = String.Format("<a href=\"{0}\" target=\"{1}\" title=\"{3}\">{2}</a>", getLeafURL(oPage, menu), menu.target, menu.name, menu.description);
            }

            return strHtml;
        }

        /// <summary>
        /// Appends MenuID and the URL-encoded name as Title to the resolved url, joining with &amp;
        /// when the url already has a query string and with ? otherwise. Example: url
        /// "~/Users.aspx?type=1", id 12 and name "User list" give
        /// ".../Users.aspx?type=1&amp;MenuID=12&amp;Title=User+list".
        /// </summary>
        public String getLeafURL(Page oPage, Model.Menu menu)
        {
            String leafURL = "";

            // URL中已经包含 ?
            if (menu.url.Contains("?"))
            {
                leafURL = String.Format("{0}&MenuID={1}&Title={2}", oPage.ResolveUrl(menu.url), menu.id,oPage.Server.UrlEncode(menu.name));
            }
            else
            {
                leafURL = String.Format("{0}?MenuID={1}&Title={2}", oPage.ResolveUrl(menu.url), menu.id, oPage.Server.UrlEncode(menu.name));
            }

            return leafURL;
        }

        #endregion
    }

    // 网站介质菜单
    [Serializable]
    public class WebAppMenu : Menu
    {
        /// <summary>
        /// Adds nothing to Menu beyond a public constructor.
        /// </summary>
        public WebAppMenu() { }
    }

    // 站点管理菜单
    [Serializable]
    public class WesiteMenu : Menu
    {
        /// <summary>
        /// Adds nothing to Menu beyond a public constructor.
        /// </summary>
        public WesiteMenu() { }
    }
}
