/*
 * Queues callbacks from any thread and runs them only inside Update, on whichever thread calls it.
 * Post enqueues and returns at once, while Send enqueues with an AutoResetEvent and blocks until
 * Update has run that callback, so Send must not be called from the thread that drives Update. One
 * lock object guards the shared queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MiveNix.Util {
	public class MiveNixSynchronizationContext : SynchronizationContext {
		#region Types

		private struct CallbackPair {
			public SendOrPostCallback Delegate;
			public object State;
			public AutoResetEvent Signal;
		}

		#endregion

		#region Variables

		private List<CallbackPair> _callbacks = new List<CallbackPair>();
		private object _syncObject = new object();

		#endregion

		#region Method Overrides

		public override void Post(SendOrPostCallback d, object state) {
			lock (_syncObject)
				_callbacks.Add(new CallbackPair {
					Delegate = d,
					State = state,
				});
		}

		public override void Send(SendOrPostCallback d, object state) {
			var item = new CallbackPair {
				Delegate = d,
				State = state,
				Signal = new AutoResetEvent(false),
			};

			lock (_syncObject)
				_callbacks.Add(item);

			item.Signal.WaitOne();
		}

		#endregion

		#region Methods

		public void Update() {
			List<CallbackPair> pending;

			lock (_syncObject) {
				// Snapshot and clear under the lock, then run outside it so callbacks can Post
				// without blocking; such new items wait for the next Update.
				pending = new List<CallbackPair>(_callbacks);
				_callbacks.Clear();
			}

			for (int i = 0; i < pending.Count; i++) {
				var callback = pending[i];

				try {
					callback.Delegate(callback.State);
				} catch {
					// Put the not-yet-run items back at the front before rethrowing; with three
					// pending and the second throwing, GetRange(2, 1) restores only the third.
					lock (_syncObject)
						_callbacks.InsertRange(0, pending.GetRange(i + 1, pending.Count - i - 1));
					throw;
				} finally {
					// Runs even when the callback throws, so a blocked Send caller is released
					// either way.
					if (callback.Signal != null)
						callback.Signal.Set();
				}
			}
		}

		#endregion
	}
}
