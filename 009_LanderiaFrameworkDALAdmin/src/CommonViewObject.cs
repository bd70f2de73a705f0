/*
 * Base for the admin view accessors, set up the same way as the table base. Each instance gets its
 * own DBControl, configured from the ConnectStringForLanderia setting and tested once.
 */
using Landeria.CommonLib.Common;
using Landeria.CommonLib.Database;
using Landeria.CommonLib.Architecture;

namespace Landeria.Framework.DAL.Admin
{
    public abstract class CommonViewObject : ViewObject
    {
        public CommonViewObject()
        {
            string ConntectString = Global.Instance.appConfig.getValue("ConnectStringForLanderia");
            this.DBControll = new Landeria.CommonLib.Database.DBControl();
            this.DBControll.DBConnType = Landeria.CommonLib.Database.DBControl.DBConnectType.DBConnectType_SQLDB;
            this.DBControll.DBConnect.DBConnString = ConntectString;

            // A failed connection test is logged but does not stop construction, so later queries
            // meet the same unreachable database.
            if (!this.DBControll.DBConnect.testConnect())
            {
                Landeria.CommonLib.Common.Log.OutputError("无法连接数据库。");
            }
        }
    }
}
