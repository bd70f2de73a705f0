/*
 * Exposes the application config through a singleton, so Common.Global.Instance.appConfig is the
 * same object as App.Global.config.
 */
using Landeria.CommonLib.App;

namespace Landeria.CommonLib.Common
{
    /// <summary>
    /// 全局对象：应用配置即 App.Global.config
    /// </summary>
    public class Global
    {
        public static readonly Global Instance = new Global();

        public Config appConfig
        {
            get { return App.Global.config; }
        }
    }
}
