/*
 * Runs queued work items on one background worker and hands them back to the caller's thread for
 * their callbacks. AddPendingOperation only queues an item. Update wakes the worker when items are
 * pending and runs the callbacks of finished ones, so callbacks run on whichever thread calls
 * Update, and queued items do nothing until Update is called. The worker drains a snapshot of the
 * pending list, computes each item, moves it to the processed list and sets the flush event.
 * Subclasses hook in through BeginProcessPending, PreProcessOperation and EndProcessPending.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MiveNix.Core;

namespace MiveNix.Util
{
    public class AsyncResultManager<T> : IDisposable where T : AsyncResult<T>
    {
        private volatile bool _fAbortRequested;
        private PlatformServices _platformServices;
        private List<T> _pendingOperations;
        private List<T> _processedOperations;
        private EventWaitHandle _workAvailableEvent;
        private EventWaitHandle _flushEvent;

        public AsyncResultManager(PlatformServices platformServices)
        {
            this._platformServices = platformServices;
            this._pendingOperations = new List<T>();
            this._processedOperations = new List<T>();

            // The flush event starts signalled, meaning nothing is in flight. It is reset when
            // work is signalled and set again after each worker pass.
            this._flushEvent = new ManualResetEvent(true);
            this._workAvailableEvent = new AutoResetEvent(false);
            platformServices.StartAsyncOperation(() => WorkerThreadProc());
        }

        /// <summary>
        /// The first wait lets an earlier pass finish. Update then runs finished callbacks and may
        /// start a new pass for items queued meanwhile, and the second wait blocks until that pass
        /// ends. Callbacks of items finished in that last pass run on a later Update.
        /// </summary>
        public void WaitForFlush()
        {
            _flushEvent.WaitOne();
            // Nothing's in the pipeline to be done, but let's scrape the last pending
            // response off anyway
            this.Update();
            _flushEvent.WaitOne();
        }

        public virtual void Update()
        {
            SignalPendingOperations();

            foreach (T op in GetProcessedOperations())
            {
                op.ExecuteCallback();
            }
        }

        protected virtual int ThreadAffinity { get { return -1; } }

        private void SignalPendingOperations()
        {
            lock(_pendingOperations)
            {
                // The auto-reset event wakes the worker once per signal, however many Update calls
                // happen before it runs.
                if (_pendingOperations.Count > 0)
                {
                    _workAvailableEvent.Set();
                    _flushEvent.Reset();
                }
            }
        }

        private T[] GetPendingOperations()
        {
            T[] ops = null;
            lock(_pendingOperations)
            {
                // The snapshot is taken and the list emptied under the lock, so items added during
                // processing wait for the next signal.
                ops = _pendingOperations.ToArray();
                _pendingOperations.Clear();
            }
            return ops;
        }

        private void SetPendingOperations(T[] ops)
        {
            lock(_pendingOperations)
            {
                // AddRange appends, so deferred items go behind anything queued while the worker
                // held them.
                _pendingOperations.AddRange(ops);
            }
        }

        public void AddPendingOperation(T op)
        {
            lock(_pendingOperations)
            {
                _pendingOperations.Add(op);
            }
        }

        private T[] GetProcessedOperations()
        {
            T[] ops = null;
            lock(_processedOperations)
            {
                // Callbacks run outside the lock on this copy, so a callback can queue new work
                // without deadlocking.
                ops = _processedOperations.ToArray();
                _processedOperations.Clear();
            }
            return ops;
        }

        private void AddProcessedOperation(T op)
        {
            lock(_processedOperations)
            {
                _processedOperations.Add(op);
            }
        }

        // This method can be called from any thread to abort the worker thread.
        public void Abort()
        {
            _fAbortRequested = true;
        }

        //
        // This is the worker thread proc.  It is started once, by the constructor.
        //
        private void WorkerThreadProc()
        {
            // When the platform feature is on, culture-sensitive parsing and formatting on the
            // worker thread follow en-US rules instead of the platform default.
            if (_platformServices.IsFeatureEnabled(PlatformFeatures.SetBackgroundThreadCulture))
            {
                var cultureEnUS = new System.Globalization.CultureInfo("en-US");
                _platformServices.ThreadCulture = cultureEnUS;
                _platformServices.ThreadUICulture = cultureEnUS;
            }

            //
            // While we haven't been asked to abort, continue to process
            // pending operations on this thread.
            //
            while(!_fAbortRequested)
            {
                // The 500 ms timeout bounds how long an abort request waits before the loop sees
                // it.
                if (_workAvailableEvent.WaitOne(500))
                {
                    T[] ops = this.GetPendingOperations();
                    // When a subclass declines the pass, the snapshot goes back to the pending
                    // list. The flush event is still set below, so a waiting caller is released
                    // even though nothing ran.
                    if (this.BeginProcessPending())
                    {
                        foreach (T op in ops)
                        {
                            PreProcessOperation(op);
                            op.ComputeResult();
                            this.AddProcessedOperation(op);
                        }
                        EndProcessPending();
                    }
                    else
                    {
                        this.SetPendingOperations(ops);
                    }
                    _flushEvent.Set();
                }
            }
        }

        protected virtual bool BeginProcessPending()
        {
            return true;
        }

        protected virtual void EndProcessPending()
        {
        }

        protected virtual void PreProcessOperation(T op)
        {
        }

        /// <summary>
        /// Runs the item on the calling thread, outside both lists, so Update never runs its
        /// callback. It calls EndProcessPending with no matching BeginProcessPending.
        /// </summary>
        internal virtual void ProcessSynchronousOperation(T op)
        {
            PreProcessOperation(op);
            op.ComputeResult();
            EndProcessPending();
        }

        public void Dispose()
        {
            // Disposal only asks the worker to stop. The loop exits after its current wait or
            // pass, and no callbacks are run.
            Abort();
        }
    }
}
