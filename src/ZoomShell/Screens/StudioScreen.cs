/*
 * Runs the intro loading screen: when it activates, it fades in a full-screen background image.
 * While it loads in the background, it asks the game to load its main content. Once loading
 * completes and the activation flag is set, each update requests an exit to the Title screen,
 * which ZoomGame turns into a fade transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace ZoomShell.Screens
{
    /// <summary>
    /// Represents an intro loading screen.
    /// </summary>
    public class StudioScreen : LoadingScreen
    {
		#region Fields and Constructor
	
		/// <summary>
		/// Set by OnLoadComplete.
		/// </summary>
		private bool _contentLoaded;
		/// <summary>
		/// Set when the screen activates.
		/// </summary>
		private bool _minLimitReached;

		/// <summary>Initializes a new instance of the <see cref="StudioScreen"/> class.</summary>
		public StudioScreen(ScreenManager manager)
			: base(manager)
		{
        }

		public override void OnBackgroundLoadBegin()
		{
			// Calls the base first, then lets the game subclass load its main content through
			// OnBackgroundLoadMainContent.
			base.OnBackgroundLoadBegin();
			((ZoomGame)ScreenManager.Game).OnBackgroundLoadMainContent();
		}

        public override void OnLoadComplete()
        {
			_contentLoaded = true;
			base.OnLoadComplete();
        }

		#endregion

		#region Properties and Methods

		/// <summary>Gets the visual background image content path.</summary>
        protected virtual string BackgroundImageContentPath
        {
			get { return "Images\\StudioBackground"; }
        }

		protected override void OnActivated()
		{
			Texture2D texture = Content.Load<Texture2D>(BackgroundImageContentPath);
			Frame frame = new Frame(texture);
			MiveNix.Layout.Image imageElem = new MiveNix.Layout.Image(frame) { ShouldMaintainAspectRatio = false };
			OverlayLayer.LayoutManager.RootElement.Children.Add(imageElem);
			// Fades the image in from transparent to white over 1, accelerating.
			ColorFromToAnimation colorAnim = new ColorFromToAnimation(ClockManager);
			colorAnim.From = Color.Transparent;
			colorAnim.To = Color.White;
			colorAnim.Duration = 1;
			colorAnim.ProgressTransform = ProgressTransforms.Accelerate(2);
			colorAnim.Apply = v => imageElem.Sprite.Color = v;
			colorAnim.Start();
			_minLimitReached = true;
			base.OnActivated();
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			bool anyPlayer = ServiceCache<IInputManager>.Get(ScreenManager.Game).GamePads.Any != null;
			// The exit is requested only after both flags are true, on every update from then on.
			if (_contentLoaded && _minLimitReached)
				OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Title));
			base.OnUpdate(time);
		}
		
		/// <summary>Returns a value indicating if this screen physics is updated.</summary>
		public override bool IsPhysicsEnabled
		{
			get { return false; }
		}

		#endregion
	}
}
