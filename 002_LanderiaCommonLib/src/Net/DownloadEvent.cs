namespace Landeria.CommonLib.Net
{
    /// <summary>
    /// Events of App.MultiThreadDownload, as DrillManager handles them.
    /// </summary>
    public enum DownloadEvent
    {
        Begin,
        Complete,
        Failed,
    }
}
