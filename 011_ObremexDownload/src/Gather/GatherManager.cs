/*
 * Runs a pool of worker threads that drain a queue of resources and hand each one to the current
 * template's processing entity to be saved. AppendData adds items and drops any resource URL
 * already recorded. Workers repeatedly call ExecuteImportFunction, which takes an item, saves it,
 * and then counts it finished, re-queues it for retry, or counts it failed. One lock guards the
 * queue and the URL table, and a second guards the working, finished and failed counters; Start
 * and Stop reset the counters, and IsOver is polled to tell when gathering has settled.
 */
using System;
using System.Collections.Generic;
using Landeria.CommonLib.App;
using System.Collections;
using Obremex.Download.Template;
using Obremex.Download.PlugIn;
using Obremex.Download.Process;
using Obremex.Download.Gather;

namespace Obremex.Download.Gather
{
    /// <summary>
    /// 下载
    /// </summary>
    public class GatherManager : MultiThreadManager
    {
        /// <summary>
        /// Created on first access, which also runs Init, so the sleep timeout is read from
        /// configuration before any thread is added.
        /// </summary>
        public static GatherManager Instance
        {
            get 
            {
                if (_Instance == null)
                {
                    _Instance = new GatherManager();
                    _Instance.Init();
                }                
                return _Instance; 
            }
        }

        protected static GatherManager _Instance;

        #region ====下载队列属性 代码段====

        protected DataQuque<ResourceSaveInfo> mDQResourceSave = new DataQuque<ResourceSaveInfo>();
        /// <summary>
        /// Keys are the resource URLs seen since the last Stop. Entries stay after dequeue, so a
        /// URL already taken by a worker still blocks duplicates until the retry path removes it.
        /// </summary>
        protected Hashtable htURL = new Hashtable();

        protected object mDownloadQuqueLock = new object();

        public int FinishedCount { get; set; }

        public int FailedCount { get; set; }

        /// <summary>
        /// 工作线程数
        /// </summary>
        protected int mWorkingCount;
        protected object mWorkingCountLock = new object();
        /// <summary>
        /// The setter takes no lock itself, so callers wrap each read-modify-write in
        /// mWorkingCountLock. The getter can take that lock again inside because Monitor locks are
        /// reentrant.
        /// </summary>
        public int WorkingCount
        {
            get
            {
                int count = 0;
                lock (mWorkingCountLock)
                {
                    count = mWorkingCount;
                }
                return count;
            }
            set { mWorkingCount = value; }
        }

        public int PlanCount
        {
            get
            {
                int count = 0;
                lock (mDownloadQuqueLock)
                {
                    count = mDQResourceSave.Count;
                }
                return count;
            }
        }
        #endregion

        #region ====下载队列方法 代码段====
        public void AppendData(List<ResourceSaveInfo> listModelGather)
        {
            foreach (ResourceSaveInfo model in listModelGather)
            {
                AppendData(model);
            }
        }
        public void AppendData(ResourceSaveInfo modelGather)
        {
            lock (mDownloadQuqueLock)
            {
                if (!htURL.ContainsKey(modelGather.resourceURL))
                {
                    mDQResourceSave.Enqueue(modelGather);
                    htURL.Add(modelGather.resourceURL, "");
                }
            }
        }

        /// <summary>
        /// Dequeues under the queue lock; the list can come back empty if another worker has just
        /// drained the queue.
        /// </summary>
        public List<ResourceSaveInfo> DequeueData(int count)
        {
            List<ResourceSaveInfo> list = new List<ResourceSaveInfo>();
            lock (mDownloadQuqueLock)
            {
                list = mDQResourceSave.DequeueData(1);
            }
            return list;
        }
        #endregion

        #region ====属性方法 代码段====
        public bool Init()
        {
            SetSleepTimeOut();
            return true;
        }
        protected void SetSleepTimeOut()
        {
            // An empty or missing setting falls back to 100, and a non-numeric one makes int.Parse
            // throw.
            string sleepTimeOut = Global.config.getValue("GatherThreadSleepTimeout");
            if (!String.IsNullOrEmpty(sleepTimeOut))
            {
                this.SleepTimeout = int.Parse(sleepTimeOut);
            }
            else
            {
                this.SleepTimeout = 100;
            }
        }
        /// <summary>
        /// Thread callback that returns at once when the queue is empty. The count check and the
        /// dequeue are separate lock sections, so the dequeued list can still be empty, which the
        /// loop handles.
        /// </summary>
        public bool ExecuteImportFunction(object param)
        {
            int count = 0; ;
            lock (mDownloadQuqueLock)
            {
                count = mDQResourceSave.Count;
            }
            if (count == 0)
            {
                return true;
            }
            lock (mWorkingCountLock)
            {
                WorkingCount = WorkingCount + 1;
            }
            List<ResourceSaveInfo> list = Instance.DequeueData(1);
            foreach (ResourceSaveInfo p in list)
            {
                int result = 0;
                try
                {
                    result = TemplateManager.CurrentTemplate.ProcessEndity.saveResource(p);
                }
                catch (Exception e)
                {
                    // A save that throws (a network error, say) counts as a failed save below.
                    Landeria.CommonLib.App.Log.OutputException(e);
                }
                // Only results 1 and 2 count as success. Any other value, including the 0 left
                // when saveResource throws, goes to the retry path.
                if (result == 1 || result == 2)
                {
                    lock (mWorkingCountLock)
                    {
                        Instance.FinishedCount += 1;
                    }
                }
                else
                {
                    // An item is retried while its failedCount is 3 or less. Example: starting at
                    // 0, the failures at 0, 1, 2 and 3 each bump the count and re-queue the item,
                    // and the fifth failure, at 4, counts it as failed.
                    if (p.failedCount > 3)
                    {
                        lock (mWorkingCountLock)
                        {
                            Instance.FailedCount += 1;
                        }
                    }
                    else
                    {                            
                        p.failedCount += 1;
                        lock (mDownloadQuqueLock)
                        {
                            // The URL has to leave htURL first, or AppendData would treat the
                            // retry as a duplicate and drop it.
                            htURL.Remove(p.resourceURL);
                        }
                        Instance.AppendData(p);                            
                    }                         
                }
            }
            lock (mWorkingCountLock)
            {
                WorkingCount = WorkingCount - 1;
            }
            return true;
        }
        #endregion

        #region === 方法代码段 ===

        public bool Start(int threadCount)
        {
            FinishedCount = 0;
            FailedCount = 0;
            WorkingCount = 0;
            LastFinishedCount = 0;
            // Threads are added only when none exist, so a restart while threads are still
            // registered ignores threadCount.
            if (this.GetThreadCount() == 0)
            {
                this.AddThread(new ExecuteCallbackFunction(ExecuteImportFunction), this, threadCount);
            }            
            base.Start();
            return true;
        }
        public void Stop()
        {
            this.EnableRun = false;
            this.RemoveAllThread();
            lock (this.mDownloadQuqueLock)
            {
                mDQResourceSave.Clear();
                this.htURL.Clear();
            }
            this.WorkingCount = 0;
            this.FailedCount = 0;
            this.FinishedCount = 0;
            TaskRunStatusManager.Instance.GatherOverVerifyCount = 0;
        }

        public void AddThread(int threadCount)
        {
            this.AddThread(new ExecuteCallbackFunction(ExecuteImportFunction), this, threadCount);
        }

        int LastFinishedCount = 0;
        /// <summary>
        /// Polled repeatedly. A rise in FinishedCount since the last call resets the verification
        /// counter and returns false. Otherwise the counter rises when the status is Downloading,
        /// the queue is empty, no worker is busy and at least one item has finished or failed, and
        /// the fourth such call in a row returns true. Any other state resets the counter.
        /// </summary>
        public bool IsOver()
        {
            if (LastFinishedCount < FinishedCount)
            {
                LastFinishedCount = FinishedCount;
                TaskRunStatusManager.Instance.GatherOverVerifyCount = 0;
                return false;
            }
            if (TaskRunStatusManager.Instance.Status == TaskRunStatus.Downloading
                && this.PlanCount == 0
                && this.WorkingCount == 0
                && this.FinishedCount + this.FailedCount>0)
            {
                TaskRunStatusManager.Instance.GatherOverVerifyCount +=1;
                if (TaskRunStatusManager.Instance.GatherOverVerifyCount > 3)
                {
                    return true;
                }
                return false;
            }
            TaskRunStatusManager.Instance.GatherOverVerifyCount = 0;
            return false;
        }
        #endregion
    }
}
