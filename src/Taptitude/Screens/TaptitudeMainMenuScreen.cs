/*
 * Builds the game's main menu: each Get method asks the game's UI builder (or a service) for one
 * button, group or page. The screen also reacts to store, background-mode and exit events. Most
 * getters return null until `_mainMenuUI` exists. OnActivated subscribes the store and
 * background-mode handlers and OnDeactivated removes them, so the two calls must stay paired. When
 * the menu UI finishes loading, a current level reopens the level select page, and can also reopen
 * that level's own subpage, reusing the page cached in `_levelSelectPage`.
 */
using System;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using ZoomShell;
using ZoomShell.Screens;

using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

using Taptitude.Descriptors;
using Taptitude.Store;
using Taptitude.Layout;

namespace Taptitude.Screens
{
	public class TaptitudeMainMenuScreen : MainMenuScreen
	{
		/// <summary>
		/// Stretched menu image placed in the background layer only while the background mode value
		/// is 0; it is kept here so the next mode change can remove it, and is null otherwise.
		/// </summary>
		Image _bgImage;
		readonly LevelManager _levelManager;
		/// <summary>
		/// Last level select page built; GetLevelSelectPage falls back to it when it cannot
		/// rebuild, so it may be stale or null.
		/// </summary>
		Page _levelSelectPage;
		public TaptitudeMainMenuScreen(ScreenManager manager, LevelManager lvlManager) : base (manager)
		{
			_levelManager = lvlManager;
		}
		
		/// <summary>
		/// Does nothing when the game is not the expected game type or no driver is registered for
		/// it.
		/// </summary>
		public void OnLoginFacebook(object sender, EventArgs e)
		{
			var game = ScreenManager.Game as TaptitudeGame;
			if (game != null)
			{
				var driver = ServiceCache<IFacebookDriver>.Get(game);
				if (driver != null)
				{
					driver.LoginFacebook();
				}
			}
		}
		public ItemBase GetCreditsSubpageButton()
		{
			ItemBase item = null;
			if (_mainMenuUI != null)
			{
				item = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildCreditsButton(_mainMenuUI.ZoomUI.ScreenLayer,
				                                                                            _mainMenuUI.ZoomUI.Parser, this);
			}
			return item;
		}
		public ItemBase GetRedeemNowSubpageButton()
		{
			ItemBase item = null;
			if (_mainMenuUI != null)
			{
				item = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildRedeemNowButton(_mainMenuUI.ZoomUI.ScreenLayer,
				                                                                            _mainMenuUI.ZoomUI, this);
			}
			return item;
		}
		/// <summary>
		/// Builds a fresh page on every call once the menu UI exists and levels are loaded; before
		/// that it returns the earlier page, which is null if none was ever built.
		/// </summary>
		public Page GetLevelSelectPage()
		{
			if (_mainMenuUI != null && _levelManager.IsLoaded)
			{
				_levelSelectPage = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildLevelSelectPage(_mainMenuUI.ZoomUI.ScreenLayer,
				                                                                            _mainMenuUI.ZoomUI.Parser, this);
			}
			return _levelSelectPage;
		}
		public ItemBase GetMessagesSubpageButton()
		{
			ItemBase item = null;
			if (_mainMenuUI != null)
			{
				item = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildMessagesButton(_mainMenuUI.ZoomUI.ScreenLayer,
				                                                                            _mainMenuUI.ZoomUI.Parser, this);
			}
			return item;
		}
		public ItemBase GetShareButton()
		{
			var service = ServiceCache<PlatformServices>.Get(ScreenManager.Game);
			return ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildShareButton(_mainMenuUI.ZoomUI.ScreenLayer, 
				"Get Taptitude!", 
				"Have you played #Taptitude?  It's an amazing game!",
			    new Uri("http://taptitude.example"));
		}
		public ItemBase GetShareViaEmailButton()
		{
			var service = ServiceCache<PlatformServices>.Get(ScreenManager.Game);
			
			var headline = "Check out this game!";
			// The body is already in escaped form and is joined into the link unchanged, whereas
			// the headline is joined without escaping.
			var body = "Have%20you%20tried%20Taptitude%3A%20Unlimited%3F%0D%0A%0D%0AIt's%20the%20best%20game%20ever...I%20bet%20you%20can't%20beat%20my%20scores%20on%20the%20leaderboard.%20%20%0D%0A%0D%0AYou%20can%20get%20it%20here%3A%0D%0A%20http%3A%2F%2Ftaptitude.example";
			
			// The link carries the recipient, subject and body as query parts, built from the two
			// strings above.
			var button = new HyperlinkZoomUIButton(_mainMenuUI.ZoomUI.ScreenLayer, 
			                                       "Share via email", 
			                                       "email://example.com?to=your_friend" +
			                                       	"&subject=" + headline +
			                                        "&body=" + body,
			                                       ((TaptitudeGame)ScreenManager.Game).ZoomUIFont);
			button.Icon = new Frame (Content.Load<Texture2D>("Icons\\email"));
			return button;
		}
		/// <summary>
		/// The level select page is passed as a lambda, so it is built only when the builder calls
		/// it, using the level manager's state at that moment.
		/// </summary>
		public Group GetPlayGroup()
		{
			Group group = null;
			if (_mainMenuUI != null)
			{
				var uiBuilder = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder;
				group = uiBuilder.BuildMainPlayGroup(_mainMenuUI.ZoomUI.ScreenLayer,
				                                       () => GetLevelSelectPage(),
				                                       _mainMenuUI.ZoomUI.Parser, this);
			}
			return group;
		}
		public ItemBase GetReleaseNameButton()
		{
			ItemBase item = null;
			if (_mainMenuUI != null)
			{
				item = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildReleaseNameButton(_mainMenuUI.ZoomUI.ScreenLayer);
			}
			return item;
		}
		public ItemBase GetTutorialButton()
		{
			var tutorialService = ServiceCache<Tutorials.TutorialService>.Get((TaptitudeGame)ScreenManager.Game);
			return tutorialService.BuildTutorialButton(null,
			                                           _mainMenuUI.ZoomUI.ScreenLayer);
		}
		public ItemBase GetVersionButton()
		{
			ItemBase item = null;
			if (_mainMenuUI != null)
			{
				item = ((TaptitudeGame)ScreenManager.Game).ZoomUiBuilder.BuildVersionButton(_mainMenuUI.ZoomUI.ScreenLayer);
			}
			return item;
		}
		/// <summary>
		/// The top margin is 85 when the game cannot use its top 80 pixels and 0 when it can.
		/// </summary>
		public override void OnClientSizeChanged()
		{
			if (((TaptitudeGame)ScreenManager.Game).CanUseTop80Pixels()) {
				_mainMenuUI.ZoomUI.Margin = new Thickness(0, 0, 0, 0);
			
			} else {
				_mainMenuUI.ZoomUI.Margin = new Thickness(0, 85, 0, 0);
			}
		}
		/// <summary>
		/// Reapplies the margin rule each time the store raises DurableActivated.
		/// </summary>
		public void OnStoreDurableActivated(object sender, EventArgs e)
		{
			OnClientSizeChanged();
		}
		/// <summary>
		/// In GameAreaOnly mode the full-screen background is clipped and a non-aspect-locked menu
		/// image is added behind the UI. In any other mode that image is removed. Each call in
		/// GameAreaOnly mode replaces any previous image.
		/// </summary>
		public void OnBackgroundModeChanged(object sender, EventArgs e)
		{
			var gameStorage =  ServiceCache<TaptitudeGameStorage>.Get(ScreenManager.Game);
			// A mode value of 0 is the game-area mode described above; any other value clears the
			// image and turns clipping off.
			var bGameAreaMode = gameStorage.BackgroundMode == 0;
			var renderer = ScreenManager.Game.SpacialManager.FullScreenBackground as FullScreenBackgroundRenderer;
			if (renderer != null)
			{
				renderer.ClipGameArea = bGameAreaMode;
			}
			if (bGameAreaMode)
			{
				// Removing the old image first keeps at most one copy in the layer, even across
				// repeated events.
				if (_bgImage != null) BackgroundLayer.LayoutManager.RootElement.Children.Remove(_bgImage);
				var frame = new Frame(ScreenManager.Game.Content.Load<Texture2D>("Images\\MainMenuBackground"));
				_bgImage = new Image(frame) { ShouldMaintainAspectRatio = false };
				BackgroundLayer.LayoutManager.RootElement.Children.Add(_bgImage);
			}
			else
			{
				if (_bgImage != null)
				{
					BackgroundLayer.LayoutManager.RootElement.Children.Remove(_bgImage);
					_bgImage = null;
				}
			}
		}
		protected override void OnActivated()
		{
			base.OnActivated();
			var service = ServiceCache<StoreService>.Get(ScreenManager.Game);
			// Unsubscribed in OnDeactivated; if that removal were dropped, each new activation
			// would add another handler and it would run several times.
			service.DurableActivated += OnStoreDurableActivated;

			((TaptitudeGame)ScreenManager.Game).BackgroundModeChanged += OnBackgroundModeChanged;
			// The event fires only on a change, so the current mode is applied directly at
			// activation.
			OnBackgroundModeChanged(this, EventArgs.Empty);
			
			// Runs one update at activation; OnUpdate skips the base work unless the levels are
			// loaded.
			OnUpdate(new GameEngineTime());
		}
		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			
			// Clipping is turned off on leaving, so later screens do not inherit this screen's
			// clipped background.
			var renderer = ScreenManager.Game.SpacialManager.FullScreenBackground as FullScreenBackgroundRenderer;
			if (renderer != null)
			{
				renderer.ClipGameArea = false;
			}
			var service = ServiceCache<StoreService>.Get(ScreenManager.Game);
			service.DurableActivated -= OnStoreDurableActivated;
			
			((TaptitudeGame)ScreenManager.Game).BackgroundModeChanged -= OnBackgroundModeChanged;
		}
		protected override void OnExitRequested(ExitRequestEventArgs args)
		{
			base.OnExitRequested(args);	
			// Clearing the current level means the next OnZoomUILoaded will not reopen the level
			// select page.
			if (args.ExitRequestType == ExitRequestType.MainMenu) {
				_levelManager.CurrentLevel = null;
			}
		}
		public void OnExitPressed(object sender, EventArgs args)
		{
			// With the Quit feature disabled the request type is MainMenu, which clears the
			// current level; with it enabled the type is Dashboard.
			if (ServiceCache<PlatformServices>.Get(ScreenManager.Game).IsFeatureEnabled(PlatformFeatures.Quit) == false) {
				OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
			} else {
				OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Dashboard));
			}
		}
		public virtual void OnUnlockPressed(object sender, EventArgs e)
		{
			var game = (ZoomGame)ScreenManager.Game;
			game.TryUnlock();
			
			// In simulated trial mode, an unlock attempt is followed by a request to exit to the
			// dashboard.
			if (Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode) {
				OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Dashboard));
			}
		}
		protected override void OnUpdate(GameEngineTime time)
		{
			// Until the level manager is loaded, base updates are skipped entirely.
			if (_levelManager.IsLoaded) {
				base.OnUpdate(time);
			}
		}
		protected override void OnZoomUILoaded()
		{
			// For example, with ads on and the top 80 pixels unusable, the margin becomes 85;
			// otherwise it keeps its current value here.
			var hasMiddleAd = _levelManager.GameReleaseDescriptor.HasAds && !((TaptitudeGame)ScreenManager.Game).CanUseTop80Pixels();
			if (hasMiddleAd) {
				_mainMenuUI.ZoomUI.Margin = new Thickness(0, 85, 0, 0);
			}
			if (_levelManager.CurrentLevel != null) {
				_levelSelectPage = GetLevelSelectPage();
				if (_levelSelectPage != null) {
					_mainMenuUI.ZoomUI.PushPage(_levelSelectPage);
					// The flag is cleared before use, so the level's subpage is opened once only,
					// not on every reload.
					if (_levelManager.ShowCurrentLevelInMainMenu) {
						_levelManager.ShowCurrentLevelInMainMenu = false;
						PushFromLevelSelectToLevel(_levelSelectPage, _levelManager.CurrentLevel);
					}
				    // Ends the push animation at once, so the restored pages appear without
				    // scrolling in.
				    _mainMenuUI.ZoomUI.FinishHorizontalScrollAnimation();
				}
			}
			base.OnZoomUILoaded();
		}
		/// <summary>
		/// Searches groups and then items in order for the first SubPageButton whose Tag is this
		/// exact descriptor, and presses it. A matching item that is not such a button is passed
		/// over; if nothing matches, nothing happens.
		/// </summary>
		void PushFromLevelSelectToLevel(Page page, LevelDescriptor lvl)
		{
			for (var i=0; i<page.GroupCount; ++i) {
				var group = page.GroupAtIndex(i);
				for (var j=0; j<group.ItemCount; ++j) {
					var item = group.ItemAtIndex(j);
					var desc = item.Tag as LevelDescriptor;
					// Casting both sides to object forces a reference comparison, so any ==
					// overload on the descriptor type is ignored.
					if ((object)desc == (object)lvl) {
						var button = item as MiveNix.Layout.SubPageButton;
						if (button != null)
						{
							button.SimulatePressed();	
							return;
						}
					}
				}
			}
		}
	}
}
