using System;
using System.IO;
using Landeria.CommonLib.App;
using Landeria.CommonLib.Database;

namespace Landeria.WebExample
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // config.xml beside the pages holds the connection string the DAL reads.
            Landeria.CommonLib.App.Global.config.appType = AppType.WebForm;
            Landeria.CommonLib.App.Global.config.loadConfig();

            // The example's own users, rights and menus, once, on a database that has no user yet.
            DBControl db = new DBControl();
            db.DBConnType = DBControl.DBConnectType.DBConnectType_SQLDB;
            db.DBConnect.DBConnString = Landeria.CommonLib.App.Global.config.getValue("ConnectStringForLanderia");
            if (db.DBConnect.testConnect() && !db.DBConnect.hasRecord("tUser", ""))
            {
                db.DBConnect.execute(File.ReadAllText(Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "App_Data", "example.sql")));
            }
        }
    }
}
