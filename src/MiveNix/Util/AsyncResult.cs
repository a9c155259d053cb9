/*
 * Forms the base for queued work items: each gets a process-wide increasing ID and an optional
 * callback that receives the item itself once its work is done. The T constraint lets the callback
 * take the concrete subclass without a cast at the call site.
 */
using System;
using MiveNix.Core;

namespace MiveNix.Util
{
    public abstract class AsyncResult<T> where T : AsyncResult<T>
    {
        long _id;
        protected Action<T> _resultCallback;
        // Source of unique task id
        private static int g_TaskIdNext;

        protected AsyncResult(Action<T> resultCallback)
        {
            // Interlocked.Increment makes IDs unique across threads. The first item created gets
            // 1.
            this._id = System.Threading.Interlocked.Increment(ref g_TaskIdNext);
            this._resultCallback = resultCallback;
        }

        public long ID
        {
            get { return this._id; }
        }

        public abstract void ComputeResult();

        public void ExecuteCallback()
        {
            if (_resultCallback != null)
            {
                // Since T must derive from AsyncResult<T>, this cast yields the concrete item for
                // any correctly declared subclass.
                _resultCallback(this as T);
            }
        }
    }
}
