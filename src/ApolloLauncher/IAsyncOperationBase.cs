/*
 * Async operation contract: result getter plus a write-only completion callback.
 */
using System;

namespace ApolloLauncher
{
    public abstract class IAsyncOperationBase<T>
    {
        public abstract T GetResults();
        public abstract Action<IAsyncOperationBase<T>, ApolloAsyncStatus> Completed { set; }
    }
}
