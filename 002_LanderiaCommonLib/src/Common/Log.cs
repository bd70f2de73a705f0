using System;
using log4net;

// The log4net section of the running program's .config file (App.config) sets where the log goes.
[assembly: log4net.Config.XmlConfigurator]

namespace Landeria.CommonLib.Common
{
    public class Log
    {
        /// <summary>
        /// 获取带有类型信息的[ILog]日志记录器实例
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Log));

        /// <summary>
        /// 输出普通消息
        /// </summary>
        public static void OutputInfo(string strMessage)
        {
            log.Info(strMessage);
        }

        /// <summary>
        /// 输出错误消息
        /// </summary>
        public static void OutputError(string strMessage)
        {
            log.Error(strMessage);
        }

        public static void OutputException(Exception ex)
        {
            log.Fatal(ex.Message, ex);
        }
    }
}
