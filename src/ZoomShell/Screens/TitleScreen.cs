using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace ZoomShell.Screens
{
	/// <summary>
	/// A <see cref="ZoomUIScreen"/> with a simple background, ready to be shown while showing
	/// the SplashScreen on Windows Phone 7.
	/// </summary>
	public class TitleScreen : ZoomUIScreen
	{
		#region Constructor

		/// <summary>
		/// Title screen whose background is set up on each activation rather than in the
		/// constructor.
		/// </summary>
		public TitleScreen(ScreenManager manager, SpriteFont font)
			: base(manager, font)
		{
		}

		#endregion

		#region Methods

		protected override void OnActivated()
		{
			SetupVisuals();
			base.OnActivated();
		}

		/// <summary>
		/// Left empty so the ZoomUI is not added to this screen's layers.
		/// </summary>
		protected override void HandleZoomUIAdd()
		{
		}

		/// <summary>Setups the visual.</summary>
		protected virtual void SetupVisuals()
		{
			BackgroundLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
			if (BackgroundImageContentPath != null)
			{
				Frame frame = new Frame(Content.Load<Texture2D>(BackgroundImageContentPath));
				BackgroundLayer.LayoutManager.RootElement.Children.Add(new MiveNix.Layout.Image(frame) { ShouldMaintainAspectRatio = false });
			}
		}

		/// <summary>Gets a the title visual background image content path.</summary>
		protected virtual string BackgroundImageContentPath { get { return "Images\\TitleBackground"; } }
		
		protected override void OnTap(Vector2 position, TimeSpan timeStamp)
		{
			// Whoever taps becomes the first player for later input handling.
			ServiceCache<IInputManager>.Get(ScreenManager.Game).FirstPlayer = PlayerIndexEx.One;
			// Only leaves for the main menu when the ZoomUI is not attached elsewhere.
			if (ZoomUI.Parent == null) OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));


			base.OnTap(position, timeStamp);
		}

		/// <summary>Returns a value indicating if this screen physics is updated.</summary>
		public override bool IsPhysicsEnabled
		{
			get { return false; }
		}

		/// <summary>Gets a layer on wich the bacground image is placed.</summary>
		protected ScreenLayer BackgroundLayer { get; set; }

		#endregion
	}
}
