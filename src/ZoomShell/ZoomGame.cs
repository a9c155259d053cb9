/*
 * Drives a game's screen flow through overridable factories: a studio loading screen, then a title
 * screen, then the main menu. Each screen passed in as the new screen in TransitionToScreen gets
 * HandleExitRequest attached. That handler maps the exit type to the next screen, or quits on
 * Dashboard, and replaces the sender with that screen. GetTransition picks and starts a one-unit
 * fade for the Studio→Title change, any change into a MainMenuScreen, and MainMenu→Title; every
 * other change gets no transition. Initialize reads trial mode and loads the ZoomUI font before
 * starting the studio screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;
using ZoomShell.Effects;
using ZoomShell.Screens;

namespace ZoomShell
{
	/// <summary>
	/// ZoomGame is a <see cref="GameEngine"/>
	/// that provides screens for the intro, title, and main menu screens and other
	/// common game appearance.
	/// </summary>
	public abstract class ZoomGame : GameEngine
	{
		#region Constructor

		/// <summary>Initializes a new instance of the <see cref="ZoomGame"/> class.</summary>
		public ZoomGame(IGraphicsDeviceService device)
			: base(device)
		{
			// Content asset paths used by the screens are relative to this folder.
			Content.RootDirectory = "Content";
			IsDebugTraceOn = false;
		}

		#endregion

		#region DidTombstoneRecovery

		private bool _didTombstoneRecover;
		/// <summary>
		/// Gets a value indicating if the application recovered from being tombstoned.
		/// </summary>
		public bool DidTombstoneRecovery
		{
			get { return _didTombstoneRecover; }
			protected set { _didTombstoneRecover = value; }
		}

		#endregion


		/** Gets the default Font used for ZoomUI. */
		public SpriteFont ZoomUIFont { get; private set; }

		/** <summary>Gets or sets a value indicating whether this instance is in Trial mode.</summary> */
		public virtual bool IsTrialMode { get; set; }

		#region Manager Methods

		public override void Initialize()
		{
			// Trial mode is read from the platform Guide before base initialization.
			IsTrialMode = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;

			base.Initialize();
			// The font must be loaded here, before any title or menu screen is created, because
			// their factories and MainMenuScreen read ZoomUIFont.
			ZoomUIFont = Content.Load<SpriteFont>(GetZoomUIFontAsset());

			TransitionToScreen(null, CreateStudioScreen());
		}

		/// <summary>
		/// Subclasses may return another font asset name.
		/// </summary>
		protected virtual string GetZoomUIFontAsset()
		{
			return "Font";
		}

		/// <summary>
		/// Called from StudioScreen when its background load begins; it is empty here.
		/// </summary>
		public virtual void OnBackgroundLoadMainContent()
		{
		}

		/// <summary>
		/// Opens the Marketplace for the first player, ignores any exception it throws, and returns
		/// true.
		/// </summary>
		public bool TryUnlock()
		{
			IInputManager manager = ServiceCache<IInputManager>.Get(this);
			bool canUnlock = true;
			if (canUnlock)
			{
				try
				{
					Guide.ShowMarketplace(PlayerIndex.One);
				}
				catch (Exception)
				{ }
				return true;
			}
			else
			{
				XElement st;
				Stream file = Content.Load<Stream>("Errors\\UnlockError");
				file.Seek(0, SeekOrigin.Begin);
				st = XDocument.Load(System.Xml.XmlReader.Create(file)).Element("Text");
				MessageBoxScreen msg = new MessageBoxScreen(ScreenManager, st) { Title = "Error unlocking game!", Width = 400, Delay = 2 };
				msg.Show();
				return false;
			}
		}
		#endregion


		#region Transitions

		private void HandleExitRequest(object sender, ExitRequestEventArgs e)
		{
			// The sender must be a Screen, because the handler is attached only in
			// TransitionToScreen.
			Screen screen = (Screen)sender;
			Screen nextScreen = null;
			switch (e.ExitRequestType)
			{
				case ExitRequestType.MainMenu:
					nextScreen = CreateMainMenuScreen();
					break;
				case ExitRequestType.Title:
					nextScreen = CreateTitleScreen();
					break;
				// With Dashboard, nextScreen stays null, so after Exit the sender is also removed
				// without a replacement.
				case ExitRequestType.Dashboard:
					Exit();
					break;
				case ExitRequestType.Screen:
					nextScreen = e.Screen;
					break;
			}
			// Detaching before the transition means the screen no longer routes exits once it is
			// replaced.
			screen.ExitRequested -= HandleExitRequest;
			TransitionToScreen(screen, nextScreen);
		}


		/// Attempts to transition to a new screen.
		public override void TransitionToScreen(Screen oldScreen, Screen newScreen)
		{
			ScreenTransition transition = GetTransition(oldScreen, newScreen);
			if (newScreen != null)
			{
				// Every screen added through this method has its exit requests routed back to
				// HandleExitRequest.
				newScreen.ExitRequested += HandleExitRequest;
				// A null old screen means an add; otherwise the old screen is replaced. When the
				// new screen is null, the old one is only removed.
				if (oldScreen == null)
					ScreenManager.AddScreen(newScreen, transition);
				else
					ScreenManager.ReplaceScreen(oldScreen, newScreen, transition);
			}
			else
				ScreenManager.RemoveScreen(oldScreen, transition);
		}

		/// <summary>
		/// For example, Title→MainMenu and MainMenu→Title both get the Snake progress curve,
		/// Studio→Title gets Decelerate(2), and Title→Studio gets null; the animation is started
		/// here and runs on the screen manager's clock.
		/// </summary>
		protected override ScreenTransition GetTransition(Screen oldScreen, Screen newScreen)
		{
			if (oldScreen is StudioScreen && newScreen is TitleScreen)
			{
				Fade fade = new Fade(ScreenManager);
				ScreenTransitionProgressAnimation anim =
					new ScreenTransitionProgressAnimation(ScreenManager.ClockManager, fade, 1);
				anim.ProgressTransform = ProgressTransforms.Decelerate(2);
				anim.Start();
				return fade;
			}
			else if (newScreen is MainMenuScreen)
			{
				Fade fade = new Fade(ScreenManager);
				ScreenTransitionProgressAnimation anim =
					new ScreenTransitionProgressAnimation(ScreenManager.ClockManager, fade, 1);
				anim.ProgressTransform = ProgressTransforms.Snake;
				anim.Start();
				return fade;
			}
			else if (oldScreen is MainMenuScreen && newScreen is TitleScreen)
			{
				Fade fade = new Fade(ScreenManager);
				ScreenTransitionProgressAnimation anim =
					new ScreenTransitionProgressAnimation(ScreenManager.ClockManager, fade, 1);
				anim.ProgressTransform = ProgressTransforms.Snake;
				anim.Start();
				return fade;
			}
			else
				return null;
		}

		/// <summary>Gets the screen to use for the studio animation
		/// when the game starts.</summary>
		public virtual Screen CreateStudioScreen()
		{
			// Each factory is virtual, so a game can supply subclassed screens while keeping the
			// type checks in GetTransition.
			return new StudioScreen(ScreenManager);
		}

		/// <summary>Gets the screen to use for the title screen.</summary>
		public virtual Screen CreateTitleScreen()
		{
			return new TitleScreen(ScreenManager, ZoomUIFont);
		}

		public virtual Screen CreateMainMenuScreen()
		{
			return new MainMenuScreen(ScreenManager);
		}

		#endregion
	}

}
