/*
 * Authenticated page that reports whether the action query value asks to add or to modify a
 * record.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Landeria.CommonLib.Web.Common;

namespace Landeria.Framework.BLL.Common
{
    public class ManagePage : AuthenticationPage
    {
        public ManagePage()
            : base()
        {
        }

        public Boolean isAdd()
        {
            // The comparison is exact and case-sensitive, so action=Add does not match.
            return (base.getQueryString("action") == "add");
        }

        public Boolean isModify()
        {
            return (base.getQueryString("action") == "modify");
        }
    }
}
