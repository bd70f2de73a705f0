/*
 * Login page of the web example: it checks the name and password through the DAL User class. On
 * success it issues a forms-authentication ticket; otherwise it shows an error through BasePage.
 */
using System;
using System.Web.Security;
using System.Web.UI.WebControls;
using Landeria.CommonLib.Web.Common;

namespace Landeria.WebExample
{
    public class LoginPage : BasePage
    {
        protected TextBox txtLogin;
        protected TextBox txtPassword;

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            Landeria.Framework.DAL.Admin.User user = new Landeria.Framework.DAL.Admin.User();
            // The name put in the ticket is user.LoginName, not the typed text; false keeps the
            // cookie to the browser session.
            if (user.Authentication(txtLogin.Text, txtPassword.Text))
            {
                // Back to ?returnURL= (set by AuthenticationPage), else to Default.aspx.
                FormsAuthentication.RedirectFromLoginPage(user.LoginName, false);
            }
            else
            {
                showMessage("用户名或密码错误");
            }
        }
    }
}
