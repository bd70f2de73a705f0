/*
 * Base class for Web Forms pages that supplies shared helpers. It shows alert boxes in one of two
 * ways: some end the response at once, and others queue a startup script. A doAction switch picks
 * among these by success flag and Action. It also reads the query string, follows a same-site
 * redirect, screens input, and adds link, script and meta tags to the page head. Helpers that call
 * Response.Write and then Response.End stop the rest of the page life cycle, so they must be the
 * last thing a handler does. The startup-script helpers let the page render normally.
 */
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Web.Common;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
namespace Landeria.CommonLib.Web.Common
{
    public abstract class BasePage : Page
    {
        /// <summary>
        /// The follow-up step after an operation, read by doAction. Action_None, and any value not
        /// listed, only shows the message.
        /// </summary>
        public enum Action
        {
            Action_None = 0,
            Action_Refresh,
            Action_Close,
            Action_Jump,
        }
        protected string Tip { get; set; }
        public BasePage()
        {
        }
        public void showMessageAndEnd(string strMessage)
        {
            // JavaScriptStringEncode escapes quotes and backslashes, so the message stays inside
            // the alert string. Response.End then stops the page from rendering any further.
            string script = string.Format("<script language='javascript'>alert('{0}');</script>", HttpUtility.JavaScriptStringEncode(strMessage));
            HttpContext.Current.Response.Write(script);
            HttpContext.Current.Response.End();
        }
        public void showMessageAndJump(string strMessage, string strURL)
        {
            string script = string.Format("<script language='javascript'>alert('{0}');location.href='{1}';</script>", HttpUtility.JavaScriptStringEncode(strMessage), HttpUtility.JavaScriptStringEncode(strURL));
            HttpContext.Current.Response.Write(script);
            HttpContext.Current.Response.End();
        }
        public void showMessageAndRefresh(string strMessage)
        {
            // Navigates to the full current URL, query string included, instead of reposting the
            // form.
            showMessageAndJump(strMessage, Request.Url.ToString());
        }
        public void showMessage(string strMessage)
        {
            string script = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(strMessage));
            // The script text is also the registration key, so the same message registered twice
            // in one request is sent only once. The true argument makes ASP.NET add the script
            // tags.
            Page.ClientScript.RegisterStartupScript(GetType(), script, script, true);
        }
        public void showMessageAndClose(string strMessage)
        {
            string script = string.Format("<script language='javascript'>alert('{0}');window.opener=null;window.open('','_self');window.close();</script>", HttpUtility.JavaScriptStringEncode(strMessage));
            HttpContext.Current.Response.Write(script);
            HttpContext.Current.Response.End();
        }
        public void close(bool isConfirm)
        {
            string script = Client.Script.getCloseScript(isConfirm);
            Page.ClientScript.RegisterStartupScript(GetType(), script, script, true);
        }
        public void showError(string strError)
        {
            showMessage(strError);
        }
        /// <summary>
        /// bSucces chooses the success or failure text, and strURL is used only for Action_Jump.
        /// Refresh, Jump and Close end the response. None, or any other value, just queues an alert
        /// and lets the page go on.
        /// </summary>
        public void doAction(bool bSucces, Action action, string strURL)
        {
            string message = string.Empty;
            message = (bSucces ? "操作成功" : "操作失败");
            if (action != Action.Action_Refresh)
            {
                if (action != Action.Action_Jump)
                {
                    if (action == Action.Action_Close)
                    {
                        showMessageAndClose(message);
                    }
                    else
                    {
                        showMessage(message);
                    }
                }
                else
                {
                    showMessageAndJump(message, strURL);
                }
            }
            else
            {
                showMessageAndRefresh(message);
            }
        }
        public void openWindow(string name, string url)
        {
            // Adding the current tick count gives every call a distinct window name, so each opens
            // a new window rather than reusing an old one. It also keeps the startup-script key
            // unique.
            name = name + "_" + DateTime.Now.Ticks.ToString();
            string script = string.Format("window.open('{0}','{1}','toolbar=no,status=no,height=500,resizable=yes')", HttpUtility.JavaScriptStringEncode(url), HttpUtility.JavaScriptStringEncode(name));
            Page.ClientScript.RegisterStartupScript(GetType(), script, script, true);
        }
        public string checkInputValue(string strValue)
        {
            string text = Landeria.CommonLib.Common.String.Instance.InputCheckForSQL(strValue);
            // An empty result from the check is treated as rejected input.
            if (text == "")
            {
                // Written before the response ends, so the page shows the message.
                showMessageAndEnd("参数非法！");
            }
            return text;
        }
        public string getQueryString(string strQueryString)
        {
            object obj = HttpContext.Current.Request.QueryString[strQueryString];
            if (obj == null)
            {
                // A missing key gives an empty string, never null, so callers can test Length.
                return "";
            }
            return obj.ToString();
        }
        public void jumpURLByQueryString(string strQueryString)
        {
            string text = getQueryString(strQueryString);
            // Only an address on this site is followed: a relative one, not "//host" or "/\host".
            if (text.Length == 0 || !Uri.IsWellFormedUriString(text, UriKind.Relative) || text.StartsWith("//") || text.StartsWith("/\\"))
            {
                return;
            }
            // Response.Redirect with one argument also ends the response.
            HttpContext.Current.Response.Redirect(text);
        }
        public bool isDebug()
        {
            return true;
        }
        public void setTitle(Page page, string strTitle)
        {
            page.Title = strTitle;
        }
        public void addCSS(string strCSSURL)
        {
            HtmlLink htmlLink = new HtmlLink();
            htmlLink.Attributes.Add("type", "text/css");
            htmlLink.Attributes.Add("rel", "stylesheet");
            htmlLink.Attributes.Add("href", strCSSURL);
            // Header is the server-side head element. It is null unless the page's head tag has
            // runat=server.
            Header.Controls.Add(htmlLink);
        }
        public void addJS(string strJSURL)
        {
            HtmlGenericControl htmlGenericControl = new HtmlGenericControl("script");
            htmlGenericControl.Attributes["type"] = "text/javascript";
            htmlGenericControl.Attributes["src"] = strJSURL;
            Header.Controls.Add(htmlGenericControl);
        }
        public void addMeta(string strName, string strContent)
        {
            HtmlMeta htmlMeta = new HtmlMeta();
            htmlMeta.Name = strName;
            htmlMeta.Content = strContent;
            Header.Controls.Add(htmlMeta);
        }
        /// <summary>
        /// Adds three meta tags, in the order keywords, description, author, each through the
        /// two-argument overload.
        /// </summary>
        public void addMeta(string keyword, string description, string author)
        {
            addMeta("keywords", keyword);
            addMeta("description", description);
            addMeta("author", author);
        }
    }
}
