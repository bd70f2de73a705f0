/*
 * Downloads URLs from a shared queue, one URL per call. AddURL wraps each URL in a DownloadEntity
 * and enqueues it under urlLock. Each Execute call takes the oldest entry, reports Begin to the
 * registered callback, fetches the bytes synchronously, stores them on the entity, and then
 * reports Complete or Failed with that same entity. Every queue access takes urlLock, so several
 * workers calling Execute each receive a distinct entry. The callback must be registered before
 * Execute runs, or no events are raised.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Landeria.CommonLib.App
{
    public class DownloadEntity
    {
        public String url; 

        /// <summary>
        /// Stays null until a download succeeds, so Failed callbacks see the entity with no data.
        /// </summary>
        public byte[] data;
    }

    public class MultiThreadDownload
    {
        protected EventCallbackFunction _EventCallbackFunction;

        public delegate void EventCallbackFunction(Landeria.CommonLib.Net.DownloadEvent Event, Object param);

        protected object urlLock = new object(); //用于操作url队列的线程锁        
        protected object runningLock = new object();
        protected Queue<DownloadEntity> listDownload = new Queue<DownloadEntity>();

        public MultiThreadDownload()
        {

        }

        ~MultiThreadDownload()
        {

        }

        public void setEventCallbackFunction(EventCallbackFunction function)
        {
            this._EventCallbackFunction = function;
        }
        /// <summary>
        /// Takes the downloader as an untyped parameter, for example as a worker entry point, and
        /// runs a single Execute, so it processes at most one URL.
        /// </summary>
        public static Boolean ExecuteCallbackFunction(Object param)
        {
            MultiThreadDownload download = param as MultiThreadDownload;

            return download.Execute();
        }

        public Boolean Execute()
        {
            DownloadEntity entity = DequeueDownloadEntity();
            
            // On an empty queue this returns true and raises no event, so the return value does
            // not tell an empty queue from a processed one.
            if (entity == null)
            {
                return true;
            }

            if (_EventCallbackFunction != null)
            {
                _EventCallbackFunction(Landeria.CommonLib.Net.DownloadEvent.Begin, entity);
            }

            Landeria.CommonLib.Net.DownloadEvent downloadEvent;
            byte[] data = null;
            // Blocks the calling thread for the whole transfer, and the callback then runs on that
            // same thread.
            if (GetRemoteRes(entity.url, out data))
            {
                downloadEvent = Landeria.CommonLib.Net.DownloadEvent.Complete;
                entity.data = data;
            }
            else
            {
                downloadEvent = Landeria.CommonLib.Net.DownloadEvent.Failed;
            }

            if (_EventCallbackFunction != null)
            {
                _EventCallbackFunction(downloadEvent, entity);
            }

            return true;
        }

        public void AddURL(String url)
        {
            DownloadEntity entity = new DownloadEntity();

            entity.url = url;

            lock (urlLock)
            {
                listDownload.Enqueue(entity);
            }
        }

        public void Clear()
        {
            lock (urlLock)
            {
                listDownload.Clear();
            }
        }

        protected DownloadEntity DequeueDownloadEntity()
        {
            DownloadEntity entity = null;
            // The count check and Dequeue sit inside one lock so another worker cannot empty the
            // queue between them.
            lock (urlLock)
            {
                if (listDownload.Count == 0)
                {
                    return null;
                }

                entity = listDownload.Dequeue();
            }

            return entity;
        }

        public Int32 GetDownloadURLCount()
        {
            // Only a snapshot: other threads may add or remove entries right after the lock is
            // released.
            Int32 cnt;

            lock (urlLock)
            {
                cnt = listDownload.Count;
            }

            return cnt;
        }

        public static Boolean GetRemoteRes(string strUrl, out byte[] data)
        {
            data = null;

            try
            {
                using (WebClient myWebClient = new WebClient())
                {
                    myWebClient.Proxy = null; //禁止系统加载代理             

                    data = myWebClient.DownloadData(strUrl);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as a malformed URL or a network error, is logged and turned
                // into false with data left null.
                Log.OutputException(e);
                return false;
            }
        }
    }
}
