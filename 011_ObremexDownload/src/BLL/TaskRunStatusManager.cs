namespace Obremex.Download.BLL
{
    /// <summary>
    /// Same members as Obremex.Download.TaskRunStatusManager, the run state DrillManager,
    /// GatherManager and MainForm use; this separate instance is read by none of them.
    /// </summary>
    public class TaskRunStatusManager
    {
        protected static TaskRunStatusManager _Instance = null;
        public static TaskRunStatusManager Instance
        {
            get
            {
                if (_Instance == null)
                { 
                    _Instance = new TaskRunStatusManager();
                
                }
                return _Instance;
            }
        }

        public TaskRunStatusManager()
        {
            // A new run state begins in Planing.
            this.Status = TaskRunStatus.Planing;
        }

        public int AnalysisOverVerifyCount { set; get; }
        public int GatherOverVerifyCount { set; get; }
        public TaskRunStatus Status { set; get; }
    }
}
