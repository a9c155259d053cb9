/*
 * Runs a timed puzzle screen that keeps one board for each size from 5x5 to 11x11 and shows one
 * board at a time in the play area. OnActivated starts DoGame. Its loop waits until time runs out,
 * the shown board is complete, a fill-requirement toast is pending, or a prev/next button flag is
 * set, and then runs the matching transition. The touch handlers forward one main touch to the
 * current view. Each update counts down the timer only while the shown board is ready, and
 * prepares one unready board, nearest to the shown board first. Finishing a board adds score and
 * 30 seconds and swaps in a new random board of the same size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using MiveNix.Audio;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Upgrades;
using System.IO;

namespace Taptitude.Screens {
	public class JoinersGameScreen : TaptitudeGameScreen {
		List<int> _touchCaptures = new List<int>();
		/// <summary>
		/// _touchBegins and _touchEnds are cleared at the end of every update, so they only hold
		/// events from the current frame; _touchLocations holds every touch that is still down.
		/// </summary>
		Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
		Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
		Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();
		private TextSprite _sizeText;
		private Taptitude.Sprites.NotificationSprite _notificationSprite;
		/// <summary>
		/// Id of the touch that drives the board view, or -1 when there is none.
		/// </summary>
		int _mainTouchId = -1;

		/// <summary>
		/// Seconds left on the countdown; it starts at 90, gains 30 for each finished board and
		/// never drops below 0.
		/// </summary>
		float _time = 90;
		float _elapsedTime;

		public JoinersGameScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level) {
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = Orientation.Horizontal;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Top;
			UseEndGameInsteadOfRetry = true;
		}

		public override void UpdateScore() {
		}

		protected override void SetUpgradeHudMargin() {
			base.SetUpgradeHudMargin();
		}

		public override void LoadLevel() {
			base.LoadLevel();
			Score = 0;
			ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			// The 440 by 440 play area is the middle cell; the button area is the third row and
			// spans all three columns.
			mainLayout = new GridHelper(new float[] { float.NaN, 440, float.NaN }, new float[] { 200, 440, float.NaN }, new BoundingRect(Vector2.Zero, new Vector2(480, 800)));
			mainLayout.NameCell("playArea", 1, 1, 1, 1);
			mainLayout.NameCell("buttonArea", 0, 2, 3, 1);

			ReasonText.HorizontalAlignment = TextHorizontalAlignment.Center;
			// ReasonText shows the remaining time (set in OnUpdate) 40 pixels above the button
			// area's centre, and _sizeText shows the board size 40 pixels below it.
			ReasonText.Position = mainLayout.GetNamedCell("buttonArea").Center + new Vector2(0, -40);
			_sizeText = new TextSprite(TaptitudeGame.ZoomUIFont);
			_sizeText.HorizontalAlignment = TextHorizontalAlignment.Center;
			_sizeText.Position = mainLayout.GetNamedCell("buttonArea").Center + new Vector2(0, 40);
			MiddleLayer.SpriteManager.Root.Children.Add(_sizeText);

			_notificationSprite = new NotificationSprite(Content);
			_notificationSprite.Position = new Vector2(480, _sizeText.Position.Y);
			MiddleLayer.SpriteManager.Root.Children.Add(_notificationSprite);

			// The starting models must be loaded first, because LoadViewModels draws random boards
			// from them; viewIndex 0 is then the 5x5 board.
			LoadStartingModels();
			LoadViewModels();

			var viewRect = mainLayout.GetNamedCell("playArea");
			view = new JoinersView(viewModels[viewIndex], new Vector2(viewRect.Width, viewRect.Height), this);
			view.Position = viewRect.Min;
			_sizeText.Text = string.Format("{0} x {1}", viewModels[viewIndex].Width, viewModels[viewIndex].Height);
			MiddleLayer.SpriteManager.Root.Children.Add(view);

			var bottomButtonLayout = mainLayout.GetNamedCell("buttonArea");
			var prevNextLayout = new GridHelper(new float[] { 20, 40, 20, float.NaN, 20, 40, 20 }, new float[] { 20, float.NaN, float.NaN, 20 }, bottomButtonLayout);
			prevNextLayout.NameCell("prev", 1, 1, 1, 2);
			prevNextLayout.NameCell("next", 5, 1, 1, 2);
			prevNextLayout.NameCell("time", 3, 1, 1, 1);
			prevNextLayout.NameCell("checkout", 3, 2, 1, 1);

			var prevRect = prevNextLayout.GetNamedCell("prev");
			var prevButton = new GameButton(this, MiddleLayer) { Margin = new Thickness(prevRect.Left, prevRect.Top, 0, 0), Width = prevRect.Width, Height = prevRect.Height, SuperText = @"<Text Align=""Center"" Font=""Fonts\TaptitudeZoomUI"" Color=""White"" Scale=""0.50"">&lt;</Text>" };
			// The buttons only raise flags; MainGameSequence acts on them, so a slide never starts
			// while another one is running.
			prevButton.Pressed += (s, e) => needsPrev = true;
			MiddleLayer.LayoutManager.RootElement.Children.Add(prevButton);

			var nextRect = prevNextLayout.GetNamedCell("next");
			var nextButton = new GameButton(this, MiddleLayer) { Margin = new Thickness(nextRect.Left, nextRect.Top, 0, 0), Width = nextRect.Width, Height = nextRect.Height, SuperText = @"<Text Align=""Center"" Font=""Fonts\TaptitudeZoomUI"" Color=""White"" Scale=""0.50"">&gt;</Text>" };
			nextButton.Pressed += (s, e) => needsNext = true;
			MiddleLayer.LayoutManager.RootElement.Children.Add(nextButton);
		}

		JoinersView view;
		int viewIndex = 0;
		bool viewTransitioning;
		private ScreenLayer ForegroundLayer { get; set; }
		private ScreenLayer MiddleLayer { get; set; }
		private ScreenLayer BackgroundLayer { get; set; }
		/// <summary>
		/// The new view starts 480 pixels to the right, one screen width. As v goes from 0 to 480,
		/// the old view moves left and the new view moves into the play area. The old view is
		/// removed only after the clock finishes.
		/// </summary>
		IEnumerable<IOperation> NextView() {
			viewIndex = (viewIndex + 1) % viewModels.Count;
			UpdateViewModelProgressOrder();
			var viewRect = mainLayout.GetNamedCell("playArea");
			var oldView = view;
			view = new JoinersView(viewModels[viewIndex], new Vector2(viewRect.Width, viewRect.Height), this);
			view.Position = viewRect.Min + new Vector2(480, 0);
			_sizeText.Text = string.Format("{0} x {1}", viewModels[viewIndex].Width, viewModels[viewIndex].Height);
			MiddleLayer.SpriteManager.Root.Children.Add(view);
			viewTransitioning = true;
			var transition = new FloatFromToAnimation(ClockManager) {
				From = 0,
				To = 480,
				Duration = 0.5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => {
					oldView.Position = viewRect.Min - new Vector2(v, 0);
					view.Position = viewRect.Min + new Vector2(480 - v, 0);
				},
			};
			yield return BasicOps.RunClock(transition);
			MiddleLayer.SpriteManager.Root.Children.Remove(oldView);
			viewTransitioning = false;
		}

		IEnumerable<IOperation> PrevView() {
			// Adding Count before the modulo keeps the index non-negative: with seven boards,
			// index 0 goes to (0 - 1 + 7) % 7 = 6.
			viewIndex = (viewIndex - 1 + viewModels.Count) % viewModels.Count;
			UpdateViewModelProgressOrder();
			var viewRect = mainLayout.GetNamedCell("playArea");
			var oldView = view;
			view = new JoinersView(viewModels[viewIndex], new Vector2(viewRect.Width, viewRect.Height), this);
			view.Position = viewRect.Min - new Vector2(480, 0);
			_sizeText.Text = string.Format("{0} x {1}", viewModels[viewIndex].Width, viewModels[viewIndex].Height);
			MiddleLayer.SpriteManager.Root.Children.Add(view);
			viewTransitioning = true;
			var transition = new FloatFromToAnimation(ClockManager) {
				From = 0,
				To = 480,
				Duration = 0.5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => {
					oldView.Position = viewRect.Min + new Vector2(v, 0);
					view.Position = viewRect.Min - new Vector2(480 - v, 0);
				},
			};
			yield return BasicOps.RunClock(transition);
			MiddleLayer.SpriteManager.Root.Children.Remove(oldView);
			viewTransitioning = false;
		}

		void LoadViewModels() {
			// Widths 5 to 11 give seven models, one per size, in ascending order, and the inner
			// loop runs once. This order is what lets levelsBeat use Width - 5 as its index.
			for (int level = 5; level < 12; level++) {
				for (int i = 0; i < 1; i++) {
					var newModel = GetRandomStartingModel(level, level);
					viewModels.Add(new JoinersViewModel(newModel, ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.SixtyFPS)));
				}
			}
			UpdateViewModelProgressOrder();
		}

		void UpdateViewModelProgressOrder() {
			var zipped = viewModels.Zip(Enumerable.Range(0, viewModels.Count), (a, b) => new { ViewModel = a, Index = b });
			// Sorts the boards by distance from the shown index. OrderBy is stable, so ties keep
			// the lower index first: with seven boards and viewIndex 2 the order is 2, 1, 3, 0, 4,
			// 5, 6.
			viewModelProgressOrder = zipped.Select(p => new { p, dist = Math.Abs(p.Index - viewIndex) }).OrderBy(a => a.dist).Select(a => a.p.ViewModel).ToArray();
		}

		JoinersViewModel[] viewModelProgressOrder;
		List<JoinersViewModel> viewModels = new List<JoinersViewModel>();
		List<JoinersModel> startingModels = new List<JoinersModel>();
		/// <summary>
		/// One count per board size; set to null once every size has been beaten three times, so
		/// the triple-play stat is recorded at most once per screen.
		/// </summary>
		int[] levelsBeat = new int[7];
		GridHelper mainLayout;
		JoinersModel GetRandomStartingModel(int width, int height) {
			// Picks uniformly among the loaded boards whose width and height both match exactly.
			return MathUtil.RandomItem(startingModels.Where(m => m.Width == width && m.Height == height));
		}

		void LoadStartingModels() {
			var stream = Content.Load<Stream>(@"Levels\Joiners\boards");
			// Seeks to 0 so that parsing starts at the beginning whatever the stream's current
			// position; each FromStreamReader call consumes one board until the end of the stream.
			stream.Seek(0, SeekOrigin.Begin);
			var reader = new StreamReader(stream);
			while (!reader.EndOfStream) {
				var model = JoinersModel.FromStreamReader(reader);
				startingModels.Add(model);
			}
		}

		public override bool IsCustomAsyncLoadComplete {
			get {
				return base.IsCustomAsyncLoadComplete;
			}
		}

		public override void OnLoadComplete() {
			base.OnLoadComplete();
			IsScoreEnabled = true;
			ScoreSprite.Position = ScoreSprite.Position;
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory) {
			base.ResetUpgrades(inventory);
		}

		public override void OnLootCollected(Loot loot) {
			base.OnLootCollected(loot);
			// Loot gives bonus coins only while the level is still running: coin 1, dollar 5,
			// dollar stack 25, diamond 100.
			if (!IsComplete) {
				if (loot is CoinLoot) {
					BonusCoins += 1;
				} else if (loot is DollarLoot) {
					BonusCoins += 5;
				} else if (loot is DollarStackLoot) {
					BonusCoins += 25;
				} else if (loot is DiamondLoot) {
					BonusCoins += 100;
				} else if (loot is UpgradeLoot) {
					CollectUpgradeReward((UpgradeLoot)loot);
				}
			}
		}

		protected override void OnActivated() {
			base.OnActivated();
			ExecuteSequence(DoGame());
		}

		IEnumerable<IOperation> DoGame() {
			// Returns only when the countdown reaches zero, then ends the level.
			yield return BasicOps.SubSequence(MainGameSequence());
			OnLevelComplete();
		}

		IEnumerable<IOperation> MainGameSequence() {
			while (true) {
				// The time check comes first, so a board finished after time runs out does not
				// count. Completion comes before the button flags.
				if (_time <= 0) {
					break;
				}
				if (viewModels[viewIndex].IsComplete) {
					yield return BasicOps.SubSequence(FinishViewModel());
					continue;
				}
				if (viewModels[viewIndex].NeedsFillRequirementToast) {
					_notificationSprite.SetText("Must Fill All Cells", 1.0f, ClockManager);
					viewModels[viewIndex].NeedsFillRequirementToast = false;
					// The toast branch does not yield; it clears the flag and loops again at once.
					continue;
				}
				if (needsNext) {
					yield return BasicOps.SubSequence(NextView());
					// The flags are cleared only after the slide ends, so a press made during the
					// slide is dropped.
					needsNext = false;
					continue;
				}
				if (needsPrev) {
					yield return BasicOps.SubSequence(PrevView());
					needsPrev = false;
					continue;
				}

				// The wake-up conditions match the branches above, so the loop sleeps until one of
				// them applies.
				yield return BasicOps.WaitUntil(t =>
{
	return _time <= 0 || needsNext || needsPrev || viewModels[viewIndex].IsComplete || viewModels[viewIndex].NeedsFillRequirementToast;
});
			}
		}

		/// <summary>
		/// Completions since the last automatic move to the next size; it is reset only by that
		/// move.
		/// </summary>
		int countOnThisSize = 0;
		bool needsNext;
		bool needsPrev;
		IEnumerable<IOperation> FinishViewModel() {
			countOnThisSize++;
			var viewModel = viewModels[viewIndex];
			// Collects all loot still on the finished board.
			foreach (var loot in view.Loot) {
				loot.Collect();
			}
			if (viewModel.Width == 10) {
				ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("JoinersTenCompleted", 1);
			} else if (viewModel.Width == 11) {
				ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("JoinersElevenCompleted", 1);
			}
			if (levelsBeat != null) {
				levelsBeat[viewModel.Width - 5]++;
				if (levelsBeat.All(b => b >= 3)) {
					// The stat stores the reciprocal of the time, so a shorter run scores higher:
					// 200 seconds gives 0.005.
					ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("JoinersTriplePlay", 1 / _triplePlayTime);
					levelsBeat = null;
				}
			}
			// Score doubles with each step in size: a 5x5 board gives 32 and an 11x11 board gives
			// 2048.
			Score += (int)Math.Pow(2, viewModel.Width);
			_time += 30;
			var newModel = GetRandomStartingModel(viewModel.Width, viewModel.Height);
			// The list slot gets a new board at once, but the old view stays on screen until the
			// transition below replaces it.
			viewModels[viewIndex] = new JoinersViewModel(newModel, ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.SixtyFPS));
			ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\applause", SoundEffectPlayFlags.None);

			// After the third completion on a size smaller than the largest board, move on to the
			// next size. Otherwise step the index back so that ReplaceView's increment lands on
			// the same slot: index 3 goes to 2, then back to 3. Index 0 goes to -1, then (−1 + 1)
			// % 7 = 0.
			if (countOnThisSize >= 3 && viewModel.Width < viewModels.Last().Width) {
				countOnThisSize = 0;
				yield return BasicOps.SubSequence(NextView());
			} else {
				viewIndex--;
				yield return BasicOps.SubSequence(ReplaceView());
			}
		}

		IEnumerable<IOperation> ReplaceView() {
			// The old view slides 500 pixels up and out. The new view is then built from the
			// current slot, placed 500 pixels above, and slides down into the play area.
			viewIndex = (viewIndex + 1) % viewModels.Count;
			UpdateViewModelProgressOrder();
			var viewRect = mainLayout.GetNamedCell("playArea");
			viewTransitioning = true;
			var slideOut = new Vector2FromToAnimation(ClockManager) {
				From = view.Position,
				To = view.Position + new Vector2(0, -500),
				Duration = 0.5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => { view.Position = v; },
			};
			yield return BasicOps.RunClock(slideOut);
			MiddleLayer.SpriteManager.Root.Children.Remove(view);
			view = new JoinersView(viewModels[viewIndex], new Vector2(viewRect.Width, viewRect.Height), this);
			view.Position = viewRect.Min + new Vector2(0, -500);
			_sizeText.Text = string.Format("{0} x {1}", viewModels[viewIndex].Width, viewModels[viewIndex].Height);
			MiddleLayer.SpriteManager.Root.Children.Add(view);
			var slideIn = new Vector2FromToAnimation(ClockManager) {
				From = view.Position,
				To = view.Position + new Vector2(0, 500),
				Duration = 0.5,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v => { view.Position = v; },
			};
			yield return BasicOps.RunClock(slideIn);
			viewTransitioning = false;
		}

		protected override void OnDraw(GameEngineTime time) {
			base.OnDraw(time);
		}

		public override void OnPhoneDeactivated() {
			base.OnPhoneDeactivated();
			_touchBegins.Clear();
			_touchEnds.Clear();
			// A main touch held when the phone deactivates is ended at the origin, so the view
			// does not keep a half-made move.
			if (_mainTouchId >= 0) {
				if (view.OnTouchEnd(Vector2.Zero))
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
				_mainTouchId = -1;
			}
			_touchCaptures.Clear();
			_touchLocations.Clear();
		}

		protected override void OnTouchBegin(int id, Vector2 position) {
			base.OnTouchBegin(id, position);
			if (!IsPaused && !IsComplete && !UpgradeHudHandledInput) {
				_touchBegins[id] = position;
				_touchLocations[id] = position;
				// A touch becomes the main touch only if it is the only touch down and starts
				// inside the view's bounds.
				if (_touchLocations.Count == 1 && BoundingRect.ContainsPoint(new BoundingRect(view.Position, view.Position + view.Size), position)) {
					_mainTouchId = id;
				}
				if (_mainTouchId == id && view.OnTouchBegin(position))
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
			}
			// Reset after every touch event, so a HUD-handled flag blocks only the event it was
			// raised for.
			UpgradeHudHandledInput = false;
		}

		protected override void OnTouchMove(int id, Vector2 position) {
			base.OnTouchMove(id, position);
			if (!IsPaused && !IsComplete && !UpgradeHudHandledInput) {
				if (_touchLocations.ContainsKey(id)) {
					_touchLocations[id] = position;
				}
				if (_mainTouchId == id && view.OnTouchMove(position))
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
			}
			UpgradeHudHandledInput = false;
		}

		protected override void OnTouchEnd(int id, Vector2 position) {
			base.OnTouchEnd(id, position);
			// Runs even when paused or complete, so the main touch is always released.
			if (_touchLocations.ContainsKey(id))
				_touchLocations.Remove(id);
			if (_mainTouchId == id) {
				_mainTouchId = -1;
				if (view.OnTouchEnd(position))
					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
			}
			if (!IsPaused && !IsComplete) {
				_touchEnds.Add(id, position);
				if (_touchCaptures.Contains(id)) {
					_touchCaptures.Remove(id);
				}
			}
		}

		float _triplePlayTime = 0;
		protected override void OnUpdate(GameEngineTime time) {
			base.OnUpdate(time);
			// Board preparation goes on every update, even while paused.
			MakeProgressOnViewModels();

			if (!IsPaused && !IsComplete) {
				_elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;

				// The countdown and the triple-play timer stop while the shown board is still
				// being prepared.
				if (view != null && viewModels[viewIndex].IsReady) {
					var dt = (float)time.ElapsedGameTime.TotalSeconds;
					_triplePlayTime += dt;
					_time = (Math.Max(0, _time - dt));
				}
				// TimeConverter is given milliseconds, clamped at zero.
				ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _time * 1000));
			} else if (IsComplete) {
				// Once the level is complete, five particles are added every update at random
				// points across the 480 by 800 screen.
				for (int i = 0; i < 5; i++) {
					AddParticle(ForegroundLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
				}
			}
			_touchBegins.Clear();
			_touchEnds.Clear();
		}

		void MakeProgressOnViewModels() {
			// Advances at most one unready board per call, in the order set by
			// UpdateViewModelProgressOrder, so the boards nearest the shown one are ready first.
			foreach (var vm in viewModelProgressOrder) {
				if (!vm.IsReady) {
					vm.MakeProgress();
					break;
				}
			}
		}
	}
}
