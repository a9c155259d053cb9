/*
 * Runs the main menu: it draws an optional background image and plays optional looped music, then
 * builds the menu as a separate ZoomUIScreen from the "MainMenu\mainMenu" XML page. The menu
 * screen is built on the first update after this screen's own transition ends. It is then shown on
 * top through ZoomGame.TransitionToScreen. Exit requests from that menu screen are passed to this
 * screen's OnExitRequested, which removes the menu and raises this screen's own exit request.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using System.Xml.Linq;

namespace ZoomShell.Screens
{
	/// <summary>
	/// A screen with a ZoomUI ready to display the main menu.
	/// </summary>
	public class MainMenuScreen : Screen
	{
		#region Fields

		/// <summary>
		/// The menu screen stacked above this one; it stays null until the first update that runs
		/// outside a transition.
		/// </summary>
		protected ZoomUIScreen _mainMenuUI;

		#endregion

		/// <summary>Initializes a new instance of the <see cref="MainMenuScreen"/> class.</summary>
		public MainMenuScreen(ScreenManager manager)
			: base(manager)
		{
			// A virtual call made from the constructor, so an override of SetupVisuals runs before
			// the derived class's constructor body has set its fields.
			SetupVisuals();
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			// Music plays only when a subclass supplies an asset, looped at volume 0.5.
			if (BackgroundMusicEffectAsset != null)
				((ZoomGame)ScreenManager.Game).SoundManager.PlayEffect(BackgroundMusicEffectAsset, SoundEffectPlayFlags.Loop, 0.5f);
		}

        protected virtual string BackgroundMusicEffectAsset
        {
            get { return null; }
        }

		protected virtual void SetupVisuals()
		{
			// The background layer is made with the overlay layer's camera manager, so both layers
			// share one camera.
			BackgroundLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
			if (BackgroundImageContentPath != null)
			{
				Frame frame = new Frame(ScreenManager.Game.Content.Load<Texture2D>(BackgroundImageContentPath));
				BackgroundLayer.LayoutManager.RootElement.Children.Add(new MiveNix.Layout.Image(frame) { ShouldMaintainAspectRatio = false });
			}
			// One layout pass with a new time value sizes the background image before it is first
			// drawn.
			BackgroundLayer.LayoutManager.Update(new GameEngineTime());
		}

		protected override void OnUpdate(MiveNix.Core.GameEngineTime time)
		{
			// The null check builds the menu only once, and waiting for IsTransitioning to clear
			// keeps it from appearing during this screen's fade-in.
			if (!IsTransitioning && _mainMenuUI == null)
			{
				// Setup main menu        
				_mainMenuUI = new ZoomUIScreen(ScreenManager, ((ZoomGame)ScreenManager.Game).ZoomUIFont);
				_mainMenuUI.ZoomUI.IsTrialMode = ((ZoomGame)ScreenManager.Game).IsTrialMode;
				_mainMenuUI.ZoomUI.HasFocus = true;
				// open file for reading
				Stream file = ScreenManager.Game.Content.Load<Stream>("MainMenu\\mainMenu");
				// Rewinds the loaded stream, so the XML is parsed from its start even if the
				// stream was read before.
				file.Seek(0, SeekOrigin.Begin);
				XDocument doc = XDocument.Load(System.Xml.XmlReader.Create(file));
				Page menuPage = _mainMenuUI.ZoomUI.Parser.ParsePage(doc.Element("Page"), this);
				_mainMenuUI.ZoomUI.PushPage(menuPage);
				// Subclasses get their hook before the menu screen is added.
				OnZoomUILoaded();
                ((ZoomGame)ScreenManager.Game).TransitionToScreen(null, _mainMenuUI);
                // A plain exit from the menu maps to the Title exit type, while RequestExitCalled
                // passes its own arguments on unchanged.
                _mainMenuUI.ExitRequested += (s, e) => OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Title));
				_mainMenuUI.RequestExitCalled += (s, e) => OnExitRequested(e);
			}
			base.OnUpdate(time);
		}

		/// <summary>Called after the main menu ZoomUI is created and configured.</summary>
		protected virtual void OnZoomUILoaded()
		{
			// update other animations and layout to avoid glitches
			_mainMenuUI.ZoomUI.ScreenLayer.LayoutManager.Update(new GameEngineTime());
		}

		protected override void OnExitRequested(ExitRequestEventArgs args)
		{
			// The menu screen is removed only while it is active, and then the base class raises
			// this screen's own exit request.
			if (_mainMenuUI.IsActive)
				((ZoomGame)ScreenManager.Game).TransitionToScreen(_mainMenuUI, null);
			base.OnExitRequested(args);
		}

		protected virtual string BackgroundImageContentPath { get { return null; } }
		protected ScreenLayer BackgroundLayer { get; private set; }
		/// <summary>
		/// Reads _mainMenuUI, so it needs the first update to have built the menu.
		/// </summary>
		protected ScreenLayer MenuLayer { get { return _mainMenuUI.OverlayLayer; } }

	}
}
