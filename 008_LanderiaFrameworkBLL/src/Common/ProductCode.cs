/*
 * Holds a static string code for each product, one field per product; the fields are writable
 * rather than constant, so any code can reassign them.
 */
namespace Landeria.Framework.BLL.Common
{
    public class ProductCode
    {
        public static string Common = "0";
        public static string WebSite = "1";
        public static string AdminWeb = "2";
        public static string WebSiteAdmin = "3";
        public static string DeviceWeb = "4";
        public static string MeetingWeb = "5";
        public static string TaskCooperation = "6";
    }
}
