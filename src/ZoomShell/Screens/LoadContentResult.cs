/*
 * Async operation whose computation calls the owning loading screen's OnBackgroundLoadBegin hook;
 * the callback given to the constructor is handed to the AsyncResult base for completion.
 */
using System;
using MiveNix.Util;
using MiveNix.Screens;

namespace ZoomShell.Screens
{
    public class LoadContentResult : AsyncResult<LoadContentResult>
    {
        public LoadingScreen LoadingScreen { get; private set; }

        public LoadContentResult(LoadingScreen screen, Action<LoadContentResult> callback)
            : base(callback)
        {
            this.LoadingScreen = screen;
        }

        public override void ComputeResult()
        {
            LoadingScreen.OnBackgroundLoadBegin();
        }
    }
}
