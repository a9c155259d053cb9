/*
 * Holds the layout state that rendering shares: the virtual sizes, the DrawingContext, and the
 * rectangles reserved for gameplay and for ads. Initialize must run before anything else. It sets
 * the gameplay virtual size to 480 by 800, creates the DrawingContext and runs the first layout
 * pass. That pass takes the ad manager's minimum space and picks the vertical alignment and clip
 * origin from platform features. It stores the resulting clip as GameReservedSpace, then notifies
 * the background renderer, the ad manager and the screen manager. Draw runs the pre-render
 * screens, then either the background or a black clear, then the drawable services, then the
 * post-services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Core;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Graphics
{
	public class SpacialManager
	{
		public SpacialManager(GameEngine game)
		{
			Game = game;
		}

		public void Initialize()
		{
			// When the Touch720pHack feature is on, the flag is recorded and the touch panel's
			// display height is set.
			if (ServiceCache<PlatformServices>.Get(this.Game).IsFeatureEnabled(PlatformFeatures.Touch720pHack))
			{
				Hack720pEnabled = true;
				TouchPanel.DisplayHeight = 853;
			}
			GameplayVirtualSize = new Vector2(480, 800);
			VirtualSize = GameplayVirtualSize;

			DrawingContext = new DrawingContext(this, Game.GraphicsDevice);
			// Runs the layout pass once now. The DrawingContext must exist first, because the pass
			// writes to it.
			OnClientSizeChanged(this, EventArgs.Empty);
		}

		private List<Screen> _preRenderScreens = new List<Screen>();

		public void Draw(GameEngineTime elapsedTime)
		{
			int n;
			// Pre-render screens get OnPreRender before anything else is drawn this frame, in the
			// order they were registered.
			for (n = 0; n < _preRenderScreens.Count; ++n)
				_preRenderScreens[n].OnPreRender(elapsedTime);

			if (FullScreenBackground != null)
			{
				FullScreenBackground.Draw(elapsedTime);
			}
			else
			{
				DrawingContext.GraphicsDevice.Clear(Color.Black);
			}

			GameEngineComponent service;
			// Services that are not a GameEngineComponent are skipped. Services draw in index
			// order, and all of them draw before any post-service.
			for (int index = 0; index < Game.Services.Count; ++index)
			{
				service = Game.Services.GetService(index) as GameEngineComponent;
				if (service != null)
					service.Draw(elapsedTime);
			}

			for (int index = 0; index < Game.PostServices.Count; ++index)
			{
				service = Game.PostServices.GetService(index) as GameEngineComponent;
				if (service != null)
					service.Draw(elapsedTime);
			}
		}

		public virtual void OnClientSizeChanged(object sender, EventArgs e)
		{
			var platSvcs = ServiceCache<PlatformServices>.Get(this.Game);
			var adMan = ServiceCache<AdManager>.Get(this.Game);
			
			// With no ad manager, MinimumNonGameSpace keeps whatever value it already had.
			if (adMan != null)
				DrawingContext.MinimumNonGameSpace = adMan.MinimumAdSpace;

			// With no reserved ad height the alignment is top. Otherwise ApplyMinimumAdSpaceBottom
			// selects center, and its absence selects bottom.
			var vAlign = DrawingContext.MinimumNonGameSpace.Height == 0 ? Layout.VerticalAlignment.Top : platSvcs.IsFeatureEnabled(PlatformFeatures.ApplyMinimumAdSpaceBottom) ? Layout.VerticalAlignment.Center : VerticalAlignment.Bottom;
			var clipOrigin = Vector2.Zero;
			if (platSvcs.IsFeatureEnabled(PlatformFeatures.ClipTop80Pixels))
				clipOrigin = new Vector2(0, 80);
			DrawingContext.GameplayVerticalAlignment = vAlign;
			DrawingContext.ClipOrigin = clipOrigin;
			
			DrawingContext.OnClientSizeChanged(this, e);
			// The clip the context computes after the change becomes GameReservedSpace, so the ad
			// manager and screens notified below see the new value.
			GameReservedSpace = DrawingContext.PeekClip();

			if (FullScreenBackground != null)
				FullScreenBackground.OnClientSizeChanged(sender, e);

			OnReservedSizeChanged();

			if (Game.ScreenManager != null)
			{
				Game.ScreenManager.OnClientSizeChanged();
			}
		}

		private void OnReservedSizeChanged()
		{
			var ad = ServiceCache<AdManager>.Get(this.Game);
			if (ad != null)
				ad.OnClientSizeChanged(this);
		}

		public void RegisterPreRenderScreen(Screen screen)
		{
			_preRenderScreens.Add(screen);
		}

		public void UnregisterPreRenderScreen(Screen screen)
		{
			_preRenderScreens.Remove(screen);
		}

		public Rectangle MinimumAdSpace { get; set; }

		private Rectangle _reservedSpaceExtended;
		public Rectangle GameReservedSpaceExtended
		{
			get { return _reservedSpaceExtended; }
			// Setting the extended space notifies the ad manager at once.
			set { _reservedSpaceExtended = value; OnReservedSizeChanged(); }
		}

		public Rectangle GameReservedSpace { get; set; }

		/// <summary>
		/// Builds four strips around the game area in back-buffer pixels: to its left, above it,
		/// right of the further of the two reserved right edges, and below the lower of the two
		/// bottoms. Example: a 480x853 buffer, a game space of (0,53,480,800) and an empty extended
		/// space give right = 480 and bottom = 853. The right, bottom and left strips then have
		/// zero size, and the top strip is 480x53.
		/// </summary>
		public List<Rectangle> NonGameSpaces
		{
			get
			{
				var pp = Game.GraphicsDevice.PresentationParameters;
				var ret = new List<Rectangle>();
				var left = Math.Min(_reservedSpaceExtended.Left, 0);
				var top = Math.Min(_reservedSpaceExtended.Top, 0);
				var right = Math.Max(_reservedSpaceExtended.Left + _reservedSpaceExtended.Width, GameReservedSpace.Left + GameReservedSpace.Width);
				var bottom = Math.Max(_reservedSpaceExtended.Top + _reservedSpaceExtended.Height, GameReservedSpace.Top + GameReservedSpace.Height);

				ret.Add(new Rectangle(left, top, GameReservedSpace.Left, pp.BackBufferHeight));
				ret.Add(new Rectangle(left, top, pp.BackBufferWidth, GameReservedSpace.Top));
				ret.Add(new Rectangle(right, top, pp.BackBufferWidth - right, pp.BackBufferHeight));
				ret.Add(new Rectangle(left, bottom, pp.BackBufferWidth, pp.BackBufferHeight - bottom));
				return ret;
			}
		}

		public GameEngine Game { get; private set; }
		public Vector2 VirtualSize { get; set; }
		public Vector2 GameplayVirtualSize { get; set; }
		public DrawingContext DrawingContext { get; private set; }
		public FullScreenRenderer FullScreenBackground { get; set; }
		public bool Hack720pEnabled { get; set; }
	}
}
