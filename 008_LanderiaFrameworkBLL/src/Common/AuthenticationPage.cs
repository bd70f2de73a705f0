/*
 * Base page for pages that need a signed-in user. It redirects anonymous requests to the login
 * page during load and forwards showRootMenu to its AuthenticationMaster.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Landeria.Framework.BLL.Admin;
using Landeria.Framework.BLL.Common;

namespace Landeria.Framework.BLL.Common
{
    /// <summary>
    /// 所有授权访问的页面都从这个页面下继承
    /// 这个页面提供了用户登录功能，如果没有登录，则会跳转到登录页去进行登录
    /// </summary>
    public class AuthenticationPage : CommonPage
    {
        public AuthenticationPage()
        {
        }

        #region 系统级

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // 检查用户认证
            checkLogin();

            // checkLogin runs before base.OnLoad, so an anonymous request is redirected before
            // CommonPage registers its resources and before the page's own Load handlers run.
            base.OnLoad(e);
        }
        #endregion

        public String showRootMenu(String productID)
        {
            // The cast throws when the page's master is not an AuthenticationMaster.
            AuthenticationMaster myMasterPage = (AuthenticationMaster)this.Master;

            return myMasterPage.showRootMenu(productID);
        }
    }
}
