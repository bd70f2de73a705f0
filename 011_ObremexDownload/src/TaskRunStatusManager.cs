/*
 * Lazily created singleton holding the task's run status, which starts at Planing, and the verify
 * counters that end-of-stage checks raise and reset.
 */
using Obremex.Download.Template;
using Obremex.CommonLib.Architecture;
using Landeria.CommonLib.IO;
using Landeria.CommonLib.App;

namespace Obremex.Download
{
    public class TaskRunStatusManager
    {
        protected static TaskRunStatusManager _Instance;
        public static TaskRunStatusManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new TaskRunStatusManager();
                }
                return TaskRunStatusManager._Instance;
            }
        }

        public int AnalysisOverVerifyCount { get; set; }

        /// <summary>
        /// Raised by GatherManager.IsOver on consecutive idle checks, and reset to 0 there and in
        /// GatherManager.Stop.
        /// </summary>
        public int GatherOverVerifyCount { get; set; }

        public TaskRunStatus Status { get; set; }

        public TaskRunStatusManager()
        {
            this.Status = TaskRunStatus.Planing;
        }
    }
}
