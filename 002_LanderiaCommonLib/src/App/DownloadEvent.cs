namespace Landeria.CommonLib.App
{
    /// <summary>
    /// Values run from 0 in order; reordering changes them.
    /// </summary>
    public enum DownloadEvent
    {
        /// <summary>
        /// Default value, so an unset field reads as Plan.
        /// </summary>
        Plan,       //计划
        Start,      //开始
        Download,   //下载
        Success,    //完成
        Fail,       //失败
    }
}
