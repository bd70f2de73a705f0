using System;
using System.Collections.Generic;
using System.Threading;

namespace Landeria.CommonLib.App
{
    /// <summary>
    /// Worker threads that call a callback with its parameter and then sleep SleepTimeout ms,
    /// while EnableRun is set and the manager is not paused. A callback returning false ends its
    /// thread.
    /// </summary>
    public class MultiThreadManager
    {
        public int SleepTimeout { get; set; }

        protected volatile bool mEnableRun = false;
        public bool EnableRun
        {
            get { return mEnableRun; }
            set { mEnableRun = value; }
        }

        protected volatile bool mPaused = false;

        /// <summary>
        /// Raised by RemoveAllThread; a thread runs only while the generation it started with is
        /// current.
        /// </summary>
        protected volatile int mGeneration = 0;
        protected List<Thread> mThreads = new List<Thread>();
        protected DataQuque<string> mMessages = new DataQuque<string>();

        public MultiThreadManager()
        {
            SleepTimeout = 100;
        }

        public void AddThread(ExecuteCallbackFunction function, object param, int threadCount)
        {
            int generation = mGeneration;
            for (int i = 0; i < threadCount; i++)
            {
                Thread thread = new Thread(() => Run(function, param, generation));
                thread.IsBackground = true;
                lock (mThreads)
                {
                    mThreads.Add(thread);
                }
                thread.Start();
            }
        }

        protected void Run(ExecuteCallbackFunction function, object param, int generation)
        {
            while (generation == mGeneration)
            {
                if (mEnableRun && !mPaused)
                {
                    try
                    {
                        if (!function(param)) return;
                    }
                    catch (Exception ex)
                    {
                        Log.OutputException(ex);
                    }
                }
                Thread.Sleep(SleepTimeout);
            }
        }

        public int GetThreadCount()
        {
            lock (mThreads)
            {
                return mThreads.Count;
            }
        }

        /// <summary>
        /// Ends every worker: each finishes the call it is in and then leaves its loop.
        /// </summary>
        public void RemoveAllThread()
        {
            List<Thread> threads;
            lock (mThreads)
            {
                mGeneration++;
                threads = new List<Thread>(mThreads);
                mThreads.Clear();
            }
            foreach (Thread thread in threads)
            {
                thread.Join(1000);
            }
        }

        public bool Start()
        {
            mEnableRun = true;
            return true;
        }

        public void PauseOrResume()
        {
            mPaused = !mPaused;
        }

        /// <summary>
        /// Drops threads whose callback has ended them.
        /// </summary>
        public void Monitor()
        {
            lock (mThreads)
            {
                mThreads.RemoveAll(t => !t.IsAlive);
            }
        }

        public void AddMessage(string message)
        {
            mMessages.Enqueue(message);
        }

        public List<string> GetMessage(int count)
        {
            return mMessages.DequeueData(count);
        }
    }
}
