using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Tutorials;
using Taptitude.Upgrades;
using ZoomShell;

namespace Taptitude.Screens
{
	/// <summary>
	/// Base of every mini-game screen. The CountDownScreen drives its load: LoadLevel and
	/// ResetUpgrades run on the loading thread, OnLoadComplete on the update thread, and the
	/// countdown waits for IsCustomAsyncLoadComplete before it exits to this screen. The screen
	/// owns the score display, the upgrade hud, pausing through its ZoomUI, and the end of the
	/// level with its rewards (see TaptitudeGameScreen.Scoring.cs).
	/// </summary>
	public partial class TaptitudeGameScreen : ZoomUIScreen
	{
		/// <summary>The game's own coordinate space; layouts assume a 480x800 portrait screen.</summary>
		protected const float TAPTITUDE_SCREEN_WIDTH = 480f;
		protected const float TAPTITUDE_SCREEN_HEIGHT = 800f;

		private bool _loadComplete;
		private bool _wasPausedByTutorial;

		public TaptitudeGameScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, ((ZoomGame)manager.Game).ZoomUIFont)
		{
			LevelDescriptor = level;
			ElapsedTimeScale = 1f;
			IsScoreEnabled = true;
			BackgroundOpacityMultiplier = 1f;
			FinishTransitionLength = 2f;

			// Layers added here sit above every layer a game adds later, since AddLayer inserts
			// at the front of the draw order: the hud is drawn over the game, under the overlay.
			UpgradeHudLayer = AddLayer(CameraManager.CreateOverlay(manager.Game.GraphicsDevice.PresentationParameters));
			SetupScoreVisuals();

			UpgradeHud = new UpgradeHud(UpgradeHudLayer)
			{
				Orientation = Orientation.Horizontal,
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Top
			};
			UpgradeHud.EatInput += (s, e) => UpgradeHudHandledInput = true;
			UpgradeHud.InventorySelected += (s, e) => OnInventorySelected();
			UpgradeHud.UpgradeSelected += upgrade => OnUpgradeSelected(upgrade);
			UpgradeHudLayer.LayoutManager.RootElement.Children.Add(UpgradeHud);
			SetUpgradeHudMargin();

			EnabledUpgrades = new Dictionary<string, Upgrade>();
		}

		#region Level, game and layers

		/// <summary>The level this screen plays, as given by the descriptor's screen factory.</summary>
		public LevelDescriptor LevelDescriptor { get; private set; }

		public TaptitudeGame TaptitudeGame
		{
			get { return (TaptitudeGame)ScreenManager.Game; }
		}

		/// <summary>Holds the level's background image; a game may replace it with its own layer.</summary>
		protected ScreenLayer BackgroundLayer { get; set; }

		/// <summary>Holds the upgrade hud, the score and the reason text.</summary>
		public ScreenLayer UpgradeHudLayer { get; private set; }

		/// <summary>Name shown as the title of the pause and level complete pages.</summary>
		public virtual string GetName()
		{
			return LevelDescriptor.Name;
		}

		#endregion

		#region Load flow

		/// <summary>
		/// Runs on the countdown's loading thread. Games build their layers and sprites here.
		/// </summary>
		public virtual void LoadLevel()
		{
		}

		/// <summary>
		/// Runs on the update thread once LoadLevel is done: adds the background under the game's
		/// layers and starts recording stat changes for this play.
		/// </summary>
		public virtual void OnLoadComplete()
		{
			if (_loadComplete)
				return;
			_loadComplete = true;

			SetupBackground();
			UpdateScore();
			UpdateScoreText();

			var stats = ServiceCache<StatsService>.Get(TaptitudeGame);
			if (stats != null)
				stats.BeginRecordStatDeltas();
		}

		/// <summary>Games with loading of their own report it here; the countdown waits for it.</summary>
		public virtual bool IsCustomAsyncLoadComplete
		{
			get { return true; }
		}

		/// <summary>Content path of the full screen background, or null for none.</summary>
		public virtual string GetBackgroundImageAsset()
		{
			return "Images\\MainMenuBackground";
		}

		/// <summary>When true the background is culled against the viewport as it is drawn.</summary>
		protected virtual bool NeedsBackgroundCulling
		{
			get { return false; }
		}

		/// <summary>Opacity of the background image, 1 being fully opaque.</summary>
		protected float BackgroundOpacityMultiplier { get; set; }

		private void SetupBackground()
		{
			string asset = GetBackgroundImageAsset();
			if (BackgroundLayer == null && asset != null)
			{
				// Added after the game's layers, so it is drawn first, beneath all of them.
				BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
				var texture = Content.Load<Texture2D>(asset);
				var background = new FrameSprite(new Frame(texture))
				{
					Position = new Vector2(TAPTITUDE_SCREEN_WIDTH / 2f, TAPTITUDE_SCREEN_HEIGHT / 2f),
					Scale = new Vector2(TAPTITUDE_SCREEN_WIDTH / texture.Width, TAPTITUDE_SCREEN_HEIGHT / texture.Height),
					Color = Color.White * BackgroundOpacityMultiplier
				};
				BackgroundLayer.SpriteManager.Root.Children.Add(background);
			}

			if (BackgroundLayer != null)
				BackgroundLayer.SpriteManager.Root.ViewportCullingEnabled = NeedsBackgroundCulling;
		}

		#endregion

		#region Activation, focus and pausing

		/// <summary>Set by games that read the accelerometer; calibration then starts with the level.</summary>
		protected bool RequiresCalibration { get; set; }

		protected override void HandleZoomUIAdd()
		{
			// The ZoomUI is only shown while a menu is open; see BeginShowZoomUI.
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			TaptitudeGame.LevelManager.LastPlayed = LevelDescriptor;
			TaptitudeGame.SetGameStartCount(ServiceCache<TaptitudeGameStorage>.Get(TaptitudeGame).GameStartCount + 1);

			if (RequiresCalibration)
			{
				var input = ServiceCache<IInputManager>.Get(ScreenManager.Game);
				if (input.Accelerometer != null)
					input.Accelerometer.Start();
			}

			var tutorials = ServiceCache<TutorialService>.Get(TaptitudeGame);
			if (tutorials != null)
				tutorials.NotifyLevelActivated();
		}

		protected override void OnDeactivated()
		{
			if (RequiresCalibration)
			{
				var input = ServiceCache<IInputManager>.Get(ScreenManager.Game);
				if (input.Accelerometer != null)
					input.Accelerometer.Stop();
			}

			base.OnDeactivated();
		}

		protected override void OnGotFocus()
		{
			base.OnGotFocus();
		}

		/// <summary>Losing focus mid-level (a call, a popup) opens the pause menu.</summary>
		protected override void OnLostFocus()
		{
			base.OnLostFocus();
			if (!IsComplete && !IsPaused && _loadComplete)
				ShowPauseMenu(false);
		}

		public override void OnPhoneDeactivated()
		{
			base.OnPhoneDeactivated();
			if (!IsComplete && !IsPaused && _loadComplete)
				ShowPauseMenu(false);
		}

		public override void OnPhoneClosing()
		{
			base.OnPhoneClosing();
		}

		/// <summary>Called right after IsPaused turns true, before any menu shows.</summary>
		protected virtual void OnPaused()
		{
			UpgradeHudHandledInput = false;
		}

		/// <summary>
		/// Pauses the level and shows the pause page (resume, retry, upgrades, choose game). With
		/// fUpgradePage the level's upgrade page is opened on top of it.
		/// </summary>
		protected virtual void ShowPauseMenu(bool fUpgradePage)
		{
			if (IsComplete)
				return;

			IsPaused = true;
			OnPaused();

			BeginShowZoomUI();
			var builder = TaptitudeGame.ZoomUiBuilder;
			Page page = builder.BuildLevelCompletePage(OverlayLayer, this, false, true, UseEndGameInsteadOfRetry, ZoomUI, this);
			ZoomUI.PushPage(page);
			if (fUpgradePage)
			{
				ZoomUI.PushPage(builder.BuildUpgradesPage(OverlayLayer, LevelDescriptor, "Upgrades", false, ZoomUI.Parser, this));
			}
			FinishShowZoomUI();
		}

		/// <summary>Starts a menu: a fresh ZoomUI on the overlay, which replaces any earlier one.</summary>
		protected void BeginShowZoomUI()
		{
			if (ZoomUI != null)
			{
				ZoomUI.ExitRequested -= OnZoomUIExit;
				if (ZoomUI.Parent != null)
					ZoomUI.Parent.Children.Remove(ZoomUI);
			}

			ZoomUI = new ZoomUI(OverlayLayer, TaptitudeGame.ZoomUIFont);
			ZoomUI.IsTrialMode = TaptitudeGame.IsTrialMode;
			ZoomUI.ExitRequested += OnZoomUIExit;
			if (!TaptitudeGame.CanUseTop80Pixels())
				ZoomUI.Margin = new Thickness(0f, 85f, 0f, 0f);
		}

		/// <summary>Shows the ZoomUI with its pushed pages and gives it the focus.</summary>
		protected void FinishShowZoomUI()
		{
			if (ZoomUI.Parent == null)
				OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
			ZoomUI.HasFocus = true;
			OverlayLayer.LayoutManager.Update(new GameEngineTime());
		}

		/// <summary>
		/// The menu closed: it leaves the overlay and play resumes. Once the level is complete a
		/// closed menu stays closed and the screen waits for a choice made through its buttons.
		/// </summary>
		protected override void OnZoomUIExit(object sender, EventArgs e)
		{
			if (ZoomUI != null && ZoomUI.Parent != null)
				ZoomUI.Parent.Children.Remove(ZoomUI);
			// Touches go to the focused control: a closed menu's button must not keep it.
			if (ZoomUI != null)
				ZoomUI.HasFocus = false;

			if (IsComplete && _resultsShown)
			{
				// Leaving the results goes back to the game selection.
				TaptitudeGame.LevelManager.ShowCurrentLevelInMainMenu = true;
				RequestExit(new ExitRequestEventArgs(new TaptitudeMainMenuScreen(ScreenManager, TaptitudeGame.LevelManager)));
				return;
			}

			IsPaused = false;
			UpgradeHudHandledInput = false;
			// Upgrades may have been bought or toggled in the menu.
			ResetUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));
		}

		/// <summary>Leaves this level for a new countdown of the same level.</summary>
		public void ExitToRetryScreen()
		{
			var stats = ServiceCache<StatsService>.Get(TaptitudeGame);
			if (stats != null && !IsComplete)
				stats.EndRecordStatDeltas();
			var next = LevelDescriptor.Create(ScreenManager, LevelDescriptor);
			RequestExit(new ExitRequestEventArgs(new CountDownScreen(ScreenManager, next)));
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			// A tutorial message pauses the game for as long as it is shown.
			var tutorials = ServiceCache<TutorialService>.Get(TaptitudeGame);
			if (tutorials != null)
			{
				if (tutorials.WantsGamePaused && !IsPaused)
				{
					_wasPausedByTutorial = true;
					IsPaused = true;
					OnPaused();
				}
			}

			if (!IsComplete && _loadComplete)
				UpdateScore();
			UpdateScoreText();

			base.OnUpdate(time);
		}

		protected override void OnPausedUpdate(GameEngineTime time)
		{
			base.OnPausedUpdate(time);
			// The screen's clocks stand still while paused: a menu's slide is ended at once and the
			// menu laid out again, so its pages show and take touches.
			if (ZoomUI != null && ZoomUI.Parent != null)
			{
				ZoomUI.FinishHorizontalScrollAnimation();
				OverlayLayer.LayoutManager.Update(new GameEngineTime());
			}

			if (_wasPausedByTutorial)
			{
				var tutorials = ServiceCache<TutorialService>.Get(TaptitudeGame);
				if (tutorials == null || !tutorials.WantsGamePaused)
				{
					_wasPausedByTutorial = false;
					IsPaused = false;
				}
			}
		}

		public override void OnPreRender(GameEngineTime time)
		{
			base.OnPreRender(time);
		}

		protected override void OnDraw(GameEngineTime time)
		{
			base.OnDraw(time);
		}

		#endregion

		#region Input

		/// <summary>
		/// Set when a touch landed on the upgrade hud, so games ignore it; games clear it at the
		/// end of the touch.
		/// </summary>
		public bool UpgradeHudHandledInput { get; set; }

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);
		}

		protected override void OnTap(Vector2 position, TimeSpan timeStamp)
		{
			base.OnTap(position, timeStamp);
		}

		protected override void OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			base.OnFlick(position, delta, timeStamp);
		}

		protected override void OnFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			base.OnFreeDrag(position, delta, timeStamp);
		}

		protected override void OnVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
		{
			base.OnVerticalDrag(position, delta, timeStamp);
		}

		protected override void OnBeginAction(object sender, ActionEventArgs e)
		{
			base.OnBeginAction(sender, e);
		}

		/// <summary>
		/// Back pauses a running level; on a finished level it leaves for the menu. A Back that an
		/// open menu takes is the menu's alone: on its root page it closes the menu and play resumes.
		/// </summary>
		protected override void OnEndAction(object sender, ActionEventArgs e)
		{
			bool menuShown = ZoomUI != null && ZoomUI.Parent != null;
			base.OnEndAction(sender, e);

			if (e.Action.Name == "Back" && !menuShown)
			{
				if (!IsComplete)
				{
					if (!IsPaused)
						ShowPauseMenu(false);
				}
				else if (_resultsShown)
				{
					OnZoomUIExit(this, EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Sequence helpers

		/// <summary>Shorthands of BasicOps for the games' coroutines.</summary>
		protected IOperation Wait()
		{
			return BasicOps.Wait();
		}

		protected IOperation Wait(float seconds)
		{
			return BasicOps.Wait(seconds);
		}

		protected IOperation WaitUntil(Func<float, bool> condition)
		{
			return BasicOps.WaitUntil(condition);
		}

		protected IOperation SubSequence(IEnumerable<IOperation> subSequence)
		{
			return BasicOps.SubSequence(subSequence);
		}

		protected IOperation Parallel(IEnumerable<IOperation> ops)
		{
			return BasicOps.Parallel(ops);
		}

		protected IOperation RunClock(Clock clock)
		{
			return BasicOps.RunClock(clock);
		}

		#endregion

		#region Particles

		/// <summary>
		/// A small ring that drifts from position, fades and removes itself.
		/// </summary>
		public void AddParticle(ScreenLayer layer, Vector2 position, Color color)
		{
			var particle = new CircleSprite()
			{
				Position = position,
				Radius = MathUtil.RandomFloat(2f, 5f),
				StrokeThickness = 2,
				StrokeColor = color,
				Color = Color.Transparent
			};
			layer.SpriteManager.Root.Children.Add(particle);

			var from = position;
			var to = position + MathUtil.RandomCircularVector2(20f, 60f);
			var animation = new FloatFromToAnimation(ClockManager)
			{
				From = 0f,
				To = 1f,
				Duration = MathUtil.RandomFloat(0.5f, 1f),
				ProgressTransform = ProgressTransforms.Decelerate(2f),
				Apply = v =>
				{
					particle.Position = Vector2.Lerp(from, to, v);
					particle.StrokeColor = color * (1f - v);
				}
			};
			animation.Complete += (s, e) =>
			{
				if (particle.Parent != null)
					particle.Parent.Children.Remove(particle);
			};
			animation.Start();
		}

		#endregion
	}
}
