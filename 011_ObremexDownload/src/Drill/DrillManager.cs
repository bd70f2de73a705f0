/*
 * Runs the crawl: each URL becomes a SpiderObject in a table keyed by the MD5 of the URL and is
 * also queued in a multi-threaded downloader, which reports Begin, Complete and Failed events back
 * through DownloadEventCallbackFunction. A completed page is parsed by its SpiderObject, and its
 * child links are added as new entries and queued. A failed page is re-queued a limited number of
 * times. Init must run before Start so the downloader reports its events here. Start resets the
 * table and threads, and callers poll IsOver to decide when no work remains. The spider table is
 * read and written only under mSpiderEventLock, because download threads share it.
 */
namespace Obremex.Download.Drill
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Threading;
    using Landeria.CommonLib.Net;
    using Obremex.Download.Gather;
    using Obremex.Download.Template;
    using Landeria.CommonLib.App;
    using Landeria.CommonLib.Util;
    using Landeria.CommonLib.App.Cryptography;
    using Landeria.CommonLib.IO;
    using Obremex.Download.PlugIn;

    public class DrillManager : MultiThreadManager
    {
        #region 静态对象
        /// <summary>
        /// Created on first read of Instance; the setter lets callers replace the shared manager.
        /// </summary>
        protected static DrillManager _Instance = null;
        public static DrillManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DrillManager();
                }
                return _Instance;
            }

            set
            {
                _Instance = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called by mMTDownload for each download event, with the DownloadEntity as param. Any
        /// exception, for example from a null entity, is logged and not rethrown.
        /// </summary>
        protected void DownloadEventCallbackFunction(Landeria.CommonLib.Net.DownloadEvent Event, Object param)
        {
            
            try
            {
                // RequestSleep is in seconds, so 2 gives a 2000 ms pause. The sleep holds
                // mSpiderEventLock, so other events, AddSpider, IsOver and the count methods wait
                // behind it, which spaces out work across all download threads.
                if (TemplateManager.CurrentTemplate.RequestSleep > 0)
                {
                    lock (this.mSpiderEventLock)
                    {
                        Thread.Sleep(TemplateManager.CurrentTemplate.RequestSleep*1000);
                    }
                }
                switch (Event)
                {
                    case Landeria.CommonLib.Net.DownloadEvent.Begin:
                        // Marks the matching entry as Downloading; a URL that is not in the table
                        // is ignored.
                        DownloadEntity entityBegin = param as DownloadEntity;
                        string md5Begin = MD5.Encrypt(entityBegin.url);
                        lock (this.mSpiderEventLock)
                        {
                            if (this.mHTSpider.ContainsKey(md5Begin))
                            {
                                SpiderObject spiderBegin = this.mHTSpider[md5Begin] as SpiderObject;
                                if (spiderBegin != null)
                                {
                                    spiderBegin.downloading();
                                }
                            }
                        }
                        break;
                    case Landeria.CommonLib.Net.DownloadEvent.Complete:
                        {
                            DownloadEntity entity = param as DownloadEntity;
                            string md5 = MD5.Encrypt(entity.url);

                            List<SpiderObject> children = new List<SpiderObject>();
                            #region 目录下载完成
                            // The entry is looked up under the lock. Decoding, link extraction and
                            // DealResult then run outside the lock, so slow plug-in work does not
                            // block other threads.
                            SpiderObject spider = null;
                            lock (this.mSpiderEventLock)
                            {
                                if (this.mHTSpider.ContainsKey(md5))
                                {
                                    spider = this.mHTSpider[md5] as SpiderObject;
                                }
                            }

                            if (spider != null)
                            {
                                spider.downloaded(entity);
                                // Child links and DealResult run only when downloaded found a
                                // rule. Otherwise children stays empty and the AddSpider call
                                // below adds nothing.
                                if (spider.regex != null)
                                {
                                    children = spider.DetachChildLinks();
                                    spider.DealResult();
                                }
                                else
                                {
                                    Log.OutputError(
                                            spider.url + "未匹配到正则");
                                }
                            }

                            // Registers each child under this page's URL; children whose URL is
                            // already in the table are skipped.
                            this.AddSpider(entity.url, children);
                            #endregion
                        }
                        break;
                    case Landeria.CommonLib.Net.DownloadEvent.Failed:
                        DownloadEntity entityFailed = param as DownloadEntity;
                        string md5Failed = MD5.Encrypt(entityFailed.url);
                        // ReDownloadSpider either re-queues the page or marks it as failed.
                        ReDownloadSpider(md5Failed);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }

        }
        #endregion

        #region 属性
        protected MultiThreadDownload mMTDownload = new MultiThreadDownload();//多线程下载器

        /// <summary>
        /// Maps the MD5 of a URL to its SpiderObject; this key is what keeps each URL crawled once
        /// per run.
        /// </summary>
        protected Hashtable mHTSpider = new Hashtable();//目录解析对象表

        protected Object mSpiderEventLock = new Object();//目录锁

        protected DataQuque<SpiderObject> mResultPage = new DataQuque<SpiderObject>();//结果页队列
        #endregion

        #region 方法
        /// <summary>
        /// Must be called before Start, because it wires the download callback.
        /// SpiderThreadSleepTimeout defaults to 10 when missing, and a non-numeric value makes
        /// int.Parse throw.
        /// </summary>
        public bool Init()
        {
            string strSleepTimeout = Global.config.getValue("SpiderThreadSleepTimeout");
            if (!String.IsNullOrEmpty(strSleepTimeout))
            {
                this.SleepTimeout = int.Parse(strSleepTimeout);
            }
            else
            {
                this.SleepTimeout = 10;
            }
            

            this.mMTDownload.setEventCallbackFunction(this.DownloadEventCallbackFunction);

            return true;
        }

        public bool Start(string url, int threadCount)
        {
            List<string> urls = new List<string>();

            urls.Add(url);
            // A plug-in that forces a single thread overrides threadCount.
            if (TemplateManager.CurrentTemplate.PlugInEntity.IsForceSingleThread)
            {
                threadCount = 1;
            }

            return this.Start(urls, threadCount);
        }


        public bool Start(List<string> urls, int threadCount)
        {
            #region 1、删除所有的抓取进程
            // Threads, queue and table are cleared first so that a second Start does not mix in
            // pages from the earlier run.
            this.RemoveAllThread();
            lock (this.mSpiderEventLock)
            {
                this.mMTDownload.Clear();
                this.mHTSpider.Clear();
                // IsOver measures the new run's growth from its own empty table.
                this.LastTotalCount = 0;
            }
            #endregion

            #region 2、创建新的目录任务
            foreach (string url in urls)
            {
                // An empty parent makes each URL a root at level 0; a URL listed twice is added
                // once.
                this.AddSpider("", url);
            }
            #endregion

           
            #region 3、启动目录抓取进程
            if (TemplateManager.CurrentTemplate.PlugInEntity.IsForceSingleThread)
            {
                threadCount = 1;
            }
            // New threads are added only when none remain, so threadCount does not stack on top of
            // existing workers.
            if (this.GetThreadCount() == 0)
            {
                this.AddThread(MultiThreadDownload.ExecuteCallbackFunction, this.mMTDownload, threadCount);
            }
            #endregion
            this.Start();


            // Reset after Start so an idle streak from the old run cannot end the new run at once.
            TaskRunStatusManager.Instance.AnalysisOverVerifyCount = 0;
            return true;
        }

        public void Stop()
        {
            // EnableRun is cleared before the threads are removed; the table and queue are then
            // emptied under the lock.
            this.EnableRun = false;
            this.RemoveAllThread();
            #region 删除所有的目录对象和下载队列
            lock (this.mSpiderEventLock)
            {
                this.mHTSpider.Clear();
                this.mMTDownload.Clear();
            }
            #endregion
        }

        /// <summary>
        /// Adds urlChild as a child of a known parent, or as a root when urlParent is empty.
        /// Nothing is added when the URL is already in the table, or when a non-empty parent is not
        /// in it.
        /// </summary>
        public void AddSpider(string urlParent, string urlChild)
        {
            string md5Url = MD5.Encrypt(urlParent);
            string md5Child = MD5.Encrypt(urlChild);

            SpiderObject spiderChild = null;

            lock (this.mSpiderEventLock)
            {
                #region 通过AddSpider的方式添加的URL全部到未解析URL队列中
                if (this.mHTSpider.ContainsKey(md5Url))
                {
                    SpiderObject spiderParent = this.mHTSpider[md5Url] as SpiderObject;
                    

                    if (!this.mHTSpider.ContainsKey(md5Child))
                    {
                        spiderChild = SpiderObject.createChild(spiderParent, urlChild, md5Child);
                        this.mHTSpider.Add(md5Child, spiderChild);
                        this.mMTDownload.AddURL(urlChild);
                    }
                }


                else if (String.IsNullOrEmpty(urlParent) && !this.mHTSpider.ContainsKey(md5Child))
                {
                    spiderChild = SpiderObject.createRoot(urlChild, md5Child);
                    this.mHTSpider.Add(md5Child, spiderChild);
                    this.mMTDownload.AddURL(urlChild);
                }
                #endregion
            }

        }

        /// <summary>
        /// Follows the same rules as the string overload, but keeps the SpiderObject built by the
        /// plug-in, with its own parent and level, instead of calling createChild.
        /// </summary>
        public void AddSpider(string urlParent, SpiderObject child)
        {
            string md5Url = MD5.Encrypt(urlParent);
            string md5Child = MD5.Encrypt(child.url);

            lock (this.mSpiderEventLock)
            {
                if (this.mHTSpider.ContainsKey(md5Url))
                {
                    SpiderObject spiderParent = this.mHTSpider[md5Url] as SpiderObject;


                    if (!this.mHTSpider.ContainsKey(md5Child))
                    {
                        this.mHTSpider.Add(md5Child, child);
                        this.mMTDownload.AddURL(child.url);
                    }
                }


                else if (String.IsNullOrEmpty(urlParent) && !this.mHTSpider.ContainsKey(md5Child))
                {
                    this.mHTSpider.Add(md5Child, child);
                    this.mMTDownload.AddURL(child.url);
                }
            }
        }

        /// <summary>
        /// Adds each plug-in child in list order; when two children share a URL, the first one
        /// wins.
        /// </summary>
        public void AddSpider(string urlParent, List<SpiderObject> urlChildren)
        {
            foreach (SpiderObject child in urlChildren)
            {
                this.AddSpider(urlParent, child);
            }
        }

        /// <summary>
        /// Called for a failed download. DownloadFailCount starts at 0 and is checked before it is
        /// incremented, so failures 1 to 4 re-queue the URL and the fifth marks it Fail: five
        /// attempts in all. Unknown hashes are ignored.
        /// </summary>
        public void ReDownloadSpider(string md5)
        {
            lock (this.mSpiderEventLock)
            {
                if (this.mHTSpider.ContainsKey(md5))
                {
                    SpiderObject spider = this.mHTSpider[md5] as SpiderObject;

                    if (spider.DownloadFailCount > 3)
                    {
                        spider.status = DrillStatus.Fail;
                    }
                    else
                    {
                        spider.status = DrillStatus.Wait;
                        spider.DownloadFailCount++;
                        this.mMTDownload.AddURL(spider.url);
                    }
                }
            }
        }

        /// <summary>
        /// Counts entries that are neither Over nor Fail under one lock. If taken at the same
        /// moment as GetFinishedCount, the two counts would add up to the table size.
        /// </summary>
        public int GetUnfinishedCount()
        {
            int iResult = 0;

            lock (this.mSpiderEventLock)
            {
                foreach (SpiderObject spider in this.mHTSpider.Values)
                {
                    if (spider.status != DrillStatus.Over && spider.status != DrillStatus.Fail)
                    {
                        iResult++;
                    }
                }
            }

            return iResult;
        }

        /// <summary>
        /// Fail counts as finished, so pages that have used up their retries do not hold the crawl
        /// open.
        /// </summary>
        public int GetFinishedCount()
        {
            int iResult = 0;

            lock (this.mSpiderEventLock)
            {
                foreach (SpiderObject spider in this.mHTSpider.Values)
                {
                    if (spider.status == DrillStatus.Over || spider.status == DrillStatus.Fail)
                    {
                        iResult++;
                    }
                }
            }

            return iResult;
        }
        /// <summary>
        /// Table size seen by the previous IsOver call. It is only ever raised here and is reset to
        /// 0 by Start.
        /// </summary>
        int LastTotalCount = 0;
        /// <summary>
        /// The crawl counts as finished only when no new spiders have appeared and, while
        /// Searching, the download queue stays empty (no page queued or being taken apart) for more
        /// than 10 calls in a row.
        /// </summary>
        public bool IsOver()
        {
            int iTotalCount = 0;

            int iDownloadCount = 0;
            lock (this.mSpiderEventLock)
            {
                iTotalCount = this.mHTSpider.Count;
                iDownloadCount = this.mMTDownload.GetDownloadURLCount();
                // A page still being taken apart by its plug-in (which may be waiting on the
                // user's QQ sign-in) counts as pending work.
                foreach (SpiderObject spider in this.mHTSpider.Values)
                {
                    if (spider.status == DrillStatus.Detaching) iDownloadCount++;
                }
            }

            // Growth check: with LastTotalCount 5 and 7 entries now, it records 7, zeroes the idle
            // count and returns false.
            if (this.LastTotalCount < iTotalCount)
            {
                this.LastTotalCount = iTotalCount;
                TaskRunStatusManager.Instance.AnalysisOverVerifyCount = 0;
                return false;
            }


            // Only a Searching run accumulates idle calls. Calls 1 to 10 return false, and the
            // 11th consecutive idle call returns true.
            if (TaskRunStatusManager.Instance.Status == TaskRunStatus.Searching && iDownloadCount == 0)
            {
                TaskRunStatusManager.Instance.AnalysisOverVerifyCount++;
                if (TaskRunStatusManager.Instance.AnalysisOverVerifyCount > 10)
                {
                    return true;
                }
                return false;
            }

           
            // Any pending download, or a status other than Searching, breaks the idle streak.
            TaskRunStatusManager.Instance.AnalysisOverVerifyCount = 0;
            return false;

        }
        #endregion

        
    }
}
