/*
 * Screen that queues one background load when constructed and, once it finishes and no transition
 * is running, calls OnLoadComplete. Subclasses override OnBackgroundLoadBegin to do the loading
 * work.
 */
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Util;


namespace ZoomShell.Screens
{
    public class LoadingScreen : Screen
    {
        private bool _contentLoaded = false;
        private AsyncResultManager<LoadContentResult> _loadContentManager;

        public LoadingScreen(ScreenManager manager)
            : base(manager)
        {
            _loadContentManager = new AsyncResultManager<LoadContentResult>(ServiceCache<PlatformServices>.Get(ScreenManager.Game));
            _loadContentManager.AddPendingOperation(new LoadContentResult(this, r =>
                {
                    _contentLoaded = true;
                }));
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            _loadContentManager.Update();

            // Waiting for IsTransitioning to clear holds completion until any running transition
            // ends; resetting the flag afterwards makes OnLoadComplete run only once.
            if (_contentLoaded && !IsTransitioning)
            {
                OnLoadComplete();
                _contentLoaded = false;
            }

            base.OnUpdate(time);
        }

        public virtual void OnBackgroundLoadBegin() { }

        /// <summary>
        /// Overrides should call this base version, since it is what disposes the async manager.
        /// </summary>
        public virtual void OnLoadComplete() 
        {
            _loadContentManager.Dispose();
        }
    }
}
