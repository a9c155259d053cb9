/*
 * Operation finished by hand: the producer calls SetResult, and the completion callback runs then,
 * or at once if set after finishing.
 */
using System;
using System.Threading;

namespace ApolloLauncher
{
    public class ManagedAsyncOperation<T> : IAsyncOperationBase<T>
    {
        Action<IAsyncOperationBase<T>, ApolloAsyncStatus> _completed;
        T _result;

        SynchronizationContext _sync;
        ApolloAsyncStatus _status;

        public ManagedAsyncOperation(SynchronizationContext sync)
        {
            _sync = sync;
            _status = ApolloAsyncStatus.Started;
        }

        public void SetResult(T result, ApolloAsyncStatus status)
        {
            _status = status;
            _result = result;

            // With no callback yet, the stored status lets a later setter report it.
            if (_completed != null)
            {
                _completed(this, status);
            }
        }

        public override T GetResults()
        {
            return _result;
        }

        public override Action<IAsyncOperationBase<T>, ApolloAsyncStatus> Completed
        {
            set
            {
                if (value != null)
                {
                    // Only one callback is kept; setting another while Started replaces it.
                    if (_status == ApolloAsyncStatus.Started)
                    {
                        _completed = value;
                    }
                    else
                    {
                        // Already finished: the late callback runs immediately with the stored
                        // status.
                        value(this, _status);
                    }
                }
            }
        }
    }
}
