using System.Collections.Generic;

namespace Landeria.CommonLib.App
{
    /// <summary>
    /// A queue that may be used from several threads.
    /// </summary>
    public class DataQuque<T>
    {
        protected Queue<T> mQueue = new Queue<T>();

        public void Enqueue(T data)
        {
            lock (mQueue) { mQueue.Enqueue(data); }
        }

        /// <summary>
        /// Takes up to count items from the front.
        /// </summary>
        public List<T> DequeueData(int count)
        {
            List<T> list = new List<T>();
            lock (mQueue)
            {
                while (list.Count < count && mQueue.Count > 0)
                {
                    list.Add(mQueue.Dequeue());
                }
            }
            return list;
        }

        public int Count
        {
            get { lock (mQueue) { return mQueue.Count; } }
        }

        public void Clear()
        {
            lock (mQueue) { mQueue.Clear(); }
        }
    }
}
