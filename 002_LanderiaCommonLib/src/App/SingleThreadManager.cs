/*
 * Stores the callbacks and parameter passed to CreateThread, which must be called before Start
 * because Run calls mExecuteCallback without a null check. EnableRun must also be set before
 * Start; otherwise the loop ends at once and Over is raised straight away. Messages pass through a
 * DataQuque, so a worker can add them while another thread reads them in batches.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Landeria.CommonLib.App
{
    /// <summary>
    /// One worker thread: CreateThread raises ThreadEvent.Create; after Start the thread calls the
    /// execute callback every SleepTimeout ms while EnableRun is set, until the callback returns
    /// false, and then raises ThreadEvent.Over (on the worker thread).
    /// </summary>
    public class SingleThreadManager
    {
        public int SleepTimeout { get; set; }

        protected volatile bool mEnableRun = false;
        public bool EnableRun
        {
            get { return mEnableRun; }
            set { mEnableRun = value; }
        }

        protected EventCallbackFunction mEventCallback;
        protected ExecuteCallbackFunction mExecuteCallback;
        protected object mParam;
        protected DataQuque<string> mMessages = new DataQuque<string>();

        public void CreateThread(EventCallbackFunction eventCallback, ExecuteCallbackFunction executeCallback, object param)
        {
            mEventCallback = eventCallback;
            mExecuteCallback = executeCallback;
            mParam = param;
            if (mEventCallback != null)
            {
                mEventCallback(ThreadEvent.Create, mParam);
            }
        }

        public bool Start()
        {
            // Each call starts a new thread over the same fields, so calling Start twice runs two
            // loops that share one callback and one parameter.
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        protected void Run()
        {
            // mEnableRun is volatile, so clearing EnableRun from another thread ends the loop
            // after the current call and sleep.
            while (mEnableRun)
            {
                try
                {
                    if (!mExecuteCallback(mParam)) break;
                }
                catch (Exception ex)
                {
                    Log.OutputException(ex);
                    // An exception is logged before the loop stops; a false return stops it
                    // without logging. Both paths still reach the Over event below.
                    break;
                }
                Thread.Sleep(SleepTimeout);
            }
            if (mEventCallback != null)
            {
                mEventCallback(ThreadEvent.Over, mParam);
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
