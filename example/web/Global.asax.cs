using System;
using Landeria.CommonLib.App;

namespace Landeria.WebExample
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // config.xml beside the pages holds the connection string the DAL reads.
            Landeria.CommonLib.App.Global.config.appType = AppType.WebForm;
            Landeria.CommonLib.App.Global.config.loadConfig();
        }
    }
}
