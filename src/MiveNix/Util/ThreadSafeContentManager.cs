using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MiveNix.Util
{
    /// <summary>
    /// XNA's base ContentManager doesnt support multi-threading in the MonoGame version
    /// I found this hack online. Basically we lock the entire Load method. Far from ideal
    /// but it's content loading :-)
    /// </summary>
    public class ThreadSafeContentManager : ContentManager
    {
        /// <summary>
        /// Static, so loads are serialized across every instance of this manager, not just within
        /// one.
        /// </summary>
        static object loadLock = new object();

        public ThreadSafeContentManager(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public ThreadSafeContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            // Only Load is wrapped; the lock is released when base Load returns or throws.
            lock (loadLock)
            {
                return base.Load<T>(assetName);
            }
        }
    }
}
