/*
 * Builds a store from a runtime type name and attaches a synchronization context.
 */
using System;
using System.Threading;

namespace ApolloLauncher
{
    public static class ApolloLauncher
    {
        public static StoreBase GetStoreInterface(string implementingType, SynchronizationContext sync)
        {
            StoreBase s = null;

            Type implementor = Type.GetType(implementingType);

            if (implementor != null)
            {
                s = Activator.CreateInstance(implementor) as StoreBase;
            }

            // The result is null when the name does not resolve or the created instance is not a
            // StoreBase.
            if (s != null)
            {
                s.SynchronizationContext = sync;
            }

            return s;
        }
    }
}
