namespace Landeria.CommonLib.App
{
    /// <summary>
    /// 日志：即 Common.Log
    /// </summary>
    public class Log : Common.Log
    {
    }
}
