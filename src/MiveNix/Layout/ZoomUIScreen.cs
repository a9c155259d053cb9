/*
 * Hosts a ZoomUI on the screen's overlay layer and turns the ZoomUI's exit request into a Remove
 * request. Subscribers to RequestExitCalled take over exit handling from the base screen.
 */
using System;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Layout;

namespace MiveNix.Layout
{
	public class ZoomUIScreen : Screen
	{
		public ZoomUI ZoomUI { get; protected set; }
        private EventHandler<ExitRequestEventArgs> _fnRequestExit;

        public event EventHandler<ExitRequestEventArgs> RequestExitCalled
        {
            add
            {
                _fnRequestExit += value;
            }
            remove
            {
                _fnRequestExit -= value;
            }
        }

		public ZoomUIScreen (ScreenManager manager, SpriteFont font) : base(manager)
		{
            ZoomUI = new ZoomUI(OverlayLayer, font);
            ZoomUI.ExitRequested += OnZoomUIExit;

            // Runs from the constructor, so an override executes before any subclass constructor
            // body.
            HandleZoomUIAdd();
		}

        protected virtual void HandleZoomUIAdd()
        {
            OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
            // Updating layout once here gives the ZoomUI its size before the first frame.
            OverlayLayer.LayoutManager.Update(new MiveNix.Core.GameEngineTime());
        }

        protected virtual void OnZoomUIExit(object sender, EventArgs e)
        {
            OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Remove));
        }

        /// <summary>
        /// With any subscriber attached the base behaviour is skipped entirely, and the subscribers
        /// must carry out the exit themselves.
        /// </summary>
        public override void RequestExit(ExitRequestEventArgs args)
        {
            if (_fnRequestExit != null)
            {
                _fnRequestExit(this, args);
            }
            else
            {
                base.RequestExit(args);
            }
        }
	}
}
