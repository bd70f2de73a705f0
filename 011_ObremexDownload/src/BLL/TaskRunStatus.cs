namespace Obremex.Download.BLL
{
    /// <summary>
    /// Same members and order as Obremex.Download.TaskRunStatus but a separate type, so values
    /// cannot be assigned across without a cast.
    /// </summary>
    public enum TaskRunStatus
    {
        Planing,
        Searching,
        Downloading,
        Over
    }
}
