/*
 * Shared enums and callback delegates for thread lifecycle events and execution callbacks, plus a
 * Global holder that keeps one static Config instance and resolves the application's base path.
 */
namespace Landeria.CommonLib.App
{
    /// <summary>
    /// 线程事件
    /// </summary>
    public enum ThreadEvent {
        Create,
        Start,
        Execute,
        Over,
        Clear,
    }

    /// <summary>
    /// 程序类
    /// </summary>
    public enum AppType {
        WinForm,
        WebForm,
        Both,
    }

    /// <summary>
    /// 执行回调函数
    /// </summary>
    public delegate bool ExecuteCallbackFunction(object param);

    /// <summary>
    /// 事件回调函数
    /// </summary>
    public delegate void EventCallbackFunction(ThreadEvent threadEvent, object param);

    public class Global
    {
        //获取当前程序运行所在的路径
        public static string getAppPath(AppType appType) {
            // Any type other than WinForm, including Both, takes the web branch, which needs a
            // current HttpContext request.
            if (appType == AppType.WinForm)
            {
                return System.Windows.Forms.Application.StartupPath;
            }
            else {
                return System.Web.HttpContext.Current.Request.PhysicalApplicationPath;
            }
        }

        //全局共享的配置文件
        public static Config config = new Config();
    }
}
