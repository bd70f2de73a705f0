/*
 * Builds JavaScript for a page opened as a popup. getCloseScript only returns text for the caller
 * to place. Each callOpenerFunction overload writes a script block straight into the current HTTP
 * response, and that block calls a function on the opening window. The overloads differ only in
 * taking one, two or three string arguments.
 */
using System.Web;

namespace Landeria.CommonLib.Web.Client
{
    public class Script
    {
        /// <summary>
        /// 生成关闭窗口的JS
        /// </summary>
        public static string getCloseScript(bool isConfirm)
        {
            string script = "";
            if (isConfirm)
            {
                string strMsg = "确认要关闭吗？";
                // The confirm text is a fixed string, so it is put into the script without
                // encoding.
                script = "if(confirm('" + strMsg + "')) {window.close();}";
            }
            else
            {
                script = string.Format("window.close();");
            }
            return script;
        }

        /// <summary>
        /// 调用Opener页面的函数
        /// </summary>
        public static void callOpenerFunction(string functionName, string param)
        {
            // Each argument passes through JavaScriptStringEncode, so quotes and backslashes in it
            // cannot end the single-quoted literal. Writing the block needs a live
            // HttpContext.Current.
            string script = string.Format("window.opener.{0}('{1}');", functionName, HttpUtility.JavaScriptStringEncode(param));
            //使用Response，输出js脚本
            HttpContext.Current.Response.Write("<script language=javascript>" + script + "</script>");
        }

        public static void callOpenerFunction(string functionName, string param1, string param2)
        {
            string script = string.Format("window.opener.{0}('{1}', '{2}');", functionName, HttpUtility.JavaScriptStringEncode(param1), HttpUtility.JavaScriptStringEncode(param2));
            //使用Response，输出js脚本
            HttpContext.Current.Response.Write("<script language=javascript>" + script + "</script>");
        }

        public static void callOpenerFunction(string functionName, string param1, string param2, string param3)
        {
            string script = string.Format("window.opener.{0}('{1}', '{2}', '{3}');", functionName, HttpUtility.JavaScriptStringEncode(param1), HttpUtility.JavaScriptStringEncode(param2), HttpUtility.JavaScriptStringEncode(param3));
            //使用Response，输出js脚本
            HttpContext.Current.Response.Write("<script language=javascript>" + script + "</script>");
        }
    }
}
