using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

#if !XNA_SAL

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#else

using Platform.Xna;

#endif

using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Screens.Games.HurdleHero;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public class TapAndFieldScreen : RunnerSpriteScreen
	{
		private Vector2 _rightJumpPos = new Vector2(410, 730);
		private Vector2 _leftJumpPos = new Vector2(70, 730);
		/// <summary>
		/// The location that stamina gain text moves to
		/// </summary>
		public Vector2 StaminaLocation { get; private set; }

		private int _pendingStaminaGained;
		private bool _fLoaded;
		private bool _fRaceStarted;
		private bool _fFlashingStamina;
		private bool _ignoreDeceleration = false;
		
		private TimeSpan _tapTimeout = TimeSpan.FromSeconds(0.1f);
		private TimeSpan _buttonTapTimeout;
		
		private List<TrackSprite> _tracks = new List<TrackSprite>();
		private float _trackOffsetY = 600;
		private float _trackSpawnOffsetXThreshold = 500;
		
		private TrackPool<DirtTrackSprite> _dirtTrackPool;
		
		private IEnumerator<TrackSprite> _trackSpawner;

		private List<TapAndFieldStage> _stages;

		private int _streak;
		private float _distance;
		
		private StackPanel _progressStack;
		private ProgressElement _staminaProgress;
		private ProgressElement _speedProgress;
		private TaptitudeCircleSprite _goButton;
		private TaptitudeCircleSprite _spellButton;
		private TaptitudeCircleSprite _jumpButton;
		private Color _buttonColor = Color.Blue;
		private Color _buttonPressedColor = Color.LightBlue;
		
		public TapAndFieldScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
		{
			_dirtTrackPool = new TrackPool<DirtTrackSprite>(this, s => new DirtTrackSprite(s));

			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = Orientation.Vertical;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
			UpgradeHud.ButtonMargin = 1;
			UpgradeHud.MaxUpgradesPerRow += 1;

			var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			UpgradeHUDOverrides = new Dictionary<Upgrade, bool>();
			UpgradeHUDOverrides[inventory.GetUpgrade("sandals")] = true;
		}
		
		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);
			
			if (IsComplete)
				return;
			
			if (loot is CoinLoot)
			{
				BonusCoins += 1;
			}
			else if (loot is DollarLoot)
			{
				BonusCoins += 5;
			}
			else if (loot is DollarStackLoot)
			{
				BonusCoins += 25;
			}
			else if (loot is DiamondLoot)
			{
				BonusCoins += 100;
			}
			else if (loot is UpgradeLoot)
			{
				CollectUpgradeReward(loot as UpgradeLoot);
			}
		}

		public override void ResetUpgrades (UpgradeInventoryService inventory)
		{
			base.ResetUpgrades (inventory);

			if (EnabledUpgrades.ContainsKey ("RightSideJump"))
			{
				_jumpButton.Position = _rightJumpPos;
			}
			else
			{
				_jumpButton.Position = _leftJumpPos;
			}
		}

		protected override void OnUpgradeSelected (Upgrade upgrade)
		{
			base.OnUpgradeSelected (upgrade);

			if (upgrade.SerializeName == "StaminaPotion" && upgrade.TryConsume(LevelDescriptor.ID, 1))
			{
				DoStaminaPotion ();
			}
			else if (upgrade.SerializeName == "sandals" && !_blockGo && upgrade.TryConsume(LevelDescriptor.ID, 1))
			{
				DoSandals();
			}
		}

		private void DoSandals()
		{
			RunnerSprite.DoSandalsBoost();

			for (int i = 0; i < 20; i++)
			{
				AddParticle(_effectsLayer, RunnerSprite.Position, Color.Yellow);
			}
		}
		
		#region Screen
		
		public override void OnLoadComplete()
		{
			base.OnLoadComplete();

			ScoreSprite.Position = new Vector2(TaptitudeConstants.ScreenWidth / 2, 245 - (TaptitudeGame.CanUseTop80Pixels() ? 80 : 0));
			ScoreSprite.Parent.Children.Remove(ScoreSprite);
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			var costume = new LittleDudeCostume
			{
				Head = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\head"), new Vector2(15, 24)),
				Body = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\body")),
				Hand = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\hand")),
				Foot = new Frame(Content.Load<Texture2D>(@"Images\HurdleHero\boot")),
			};

			RunnerSprite = new RunnerSprite(costume, this);
			RunnerSprite.IgnoreInitialJumpCost = true;
			RunnerSprite.MaintainVelocityDuringJump = true;
			RunnerSprite.StaminaBoostSpeedMultiplier = 1.2f;
			RunnerSprite.CutSpeedWhenNoStamina = true;
			
			RunnerOffsetYMax = _trackOffsetY - TrackSprite.BaseRadius - RunnerSprite.DistanceFromCenterToBottom;

			_goButton = new TaptitudeCircleSprite(Content)
			{
				Radius = 50f,
				Color = _buttonColor,
				StrokeColor = Color.White,
				StrokeThickness = 4f,
				Position = new Vector2(240, 730),
				TextScale = new Vector2(.6f),
				TextColor = Color.White,
				Text = "Go",
			};
			
			_spellButton = new TaptitudeCircleSprite(Content)
			{
				Radius = 50f,
				Color = _buttonColor,
				StrokeColor = Color.White,
				StrokeThickness = 4f,
				Position = new Vector2(240, 730),
				TextScale = new Vector2(.6f),
				TextColor = Color.White,
				Text = "Spell",
			};
			
			_jumpButton = new TaptitudeCircleSprite(Content)
			{
				Radius = 50f,
				Color = _buttonColor,
				StrokeColor = Color.White,
				StrokeThickness = 4f,
				Position = _rightJumpPos,
				TextScale = new Vector2(.6f),
				TextColor = Color.White,
				Text = "Jump",
			};
			
			_progressStack = new StackPanel
			{
				Orientation = Orientation.Vertical,
				Margin = new Thickness(20, 150 - (TaptitudeGame.CanUseTop80Pixels() ? 80 : 0), 20, 0),
				VerticalAlignment = VerticalAlignment.Center,
			};
			
			_staminaProgress = new ProgressElement(TaptitudeGame.Content)
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				Height = 25,
				Width = TaptitudeConstants.ScreenWidth - 20 * 2,
				Color = Color.Green,
			};
			_progressStack.Children.Add(_staminaProgress);
			
			_speedProgress = new ProgressElement(TaptitudeGame.Content)
			{
				HorizontalAlignment = HorizontalAlignment.Center,
				Height = 25,
				Width = TaptitudeConstants.ScreenWidth - 20 * 2,
				Color = Color.Yellow,
			};
			_progressStack.Children.Add(_speedProgress);

			var speedToStaminaSeperationLine = new TaptitudeRectangleSprite(Content)
			{
				Width = 4f,
				Height = 25,
				Color = Color.Red,
				StrokeThickness = 0,
				Position = new Vector2(_speedProgress.Width / RunnerSprite.StaminaBoostSpeedMultiplier, _speedProgress.Height / 2),
			};
			_speedProgress.Sprite.Children.Add(speedToStaminaSeperationLine);

			StaminaLocation = new Vector2(TaptitudeConstants.ScreenWidth / 2, 160);			

			LoadData();

			_stages = new List<TapAndFieldStage>
			{
				new TapAndFieldStage
				{
					DisplayName = "5000 Pixel Sprint",
					Tracks = GenerateSprintTracks(),
					Sequence = s => SprintSequence(s, 5000),
				},
				new TapAndFieldStage
				{
					DisplayName = "Long Jump",
					Tracks = GenerateLongJumpTracks(),
					Sequence = s => LongJumpSequence(s)
				},
				new TapAndFieldStage
				{
					DisplayName = "5000 Pixel Hurdles",
					Tracks = GenerateHurdleTracks(),
					Sequence = s => HurdleSequence(s, 5000)
				},
				new TapAndFieldStage
				{
					DisplayName = "Javalin Throw",
					Tracks = GenerateJavalinTracks(),
					Sequence = s => JavalinSequence(s)
				},
				new TapAndFieldStage
				{
					DisplayName = "Triple Jump",
					Tracks = GenerateTripleJumpTracks(),
					Sequence = s => TripleJumpSequence(s)
				},
			};
		}
		
		private void LoadData()
		{
			RunnerSprite.LoadAsync(() => { _fLoaded = true; } );
		}
		
		public override bool IsCustomAsyncLoadComplete
		{
			get { return base.IsCustomAsyncLoadComplete && _fLoaded; }
		}
		
		protected override void OnActivated()
		{
			base.OnActivated();
			
			UpgradeHud.Parent.Children.Remove (UpgradeHud);
			
			ShowMainMenu ();
		}
		
		protected override void OnDeactivated()
		{
			RunnerSprite.FlushState();
			base.OnDeactivated ();
		}

		public override void OnPhoneDeactivated ()
		{
			RunnerSprite.FlushState();
			base.OnPhoneDeactivated ();
		}

		public override void OnPhoneClosing ()
		{
			RunnerSprite.FlushState();
			base.OnPhoneClosing ();
		}
		
		protected override void OnPaused()
		{
			base.OnPaused ();
			_goButtonKeyboardPressed = _jumpButtonKeyboardPressed = _spellButtonKeyboardPressed = false;
		}
		
		#endregion
		
		#region Track Generation
		
		private IEnumerable<TrackSprite> GenerateSprintTracks ()
		{
			for (int i = 0; i < 50; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
			}
		}
		
		private IEnumerable<TrackSprite> GenerateLongJumpTracks ()
		{
			for (int i = 0; i < 150; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
			}
		}
		
		private IEnumerable<TrackSprite> GenerateTripleJumpTracks ()
		{
			for (int i = 0; i < 150; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
			}
		}
		
		private IEnumerable<TrackSprite> GenerateHurdleTracks()
		{
			yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
			yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
			yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
			yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.LowCoins));
			
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBoxSpeedHurdle, 1), CreateLoot(0, LootType.HighCoins));
			}
			
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBoxSpeedHurdle, 1), CreateLoot(0, LootType.HighCoins));
			}
			
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.MediumCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 1), CreateLoot(0, LootType.HighCoins));
			}
			
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
			}
			
			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
			}

			for (int i = 0; i < 3; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
			}

			for (int i = 0; i < 4; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 1), CreateLoot(0, LootType.CommonUpgrade));
				yield return CombineTrackParts(CreateDirtTrack(), SpawnMany(CreateSuperBoxSpeedHurdle, 2), CreateLoot(0, LootType.CommonUpgrade));
			}
			
			for (int i = 0; i < 50; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
			}
		}
		
		private IEnumerable<TrackSprite> GenerateJavalinTracks()
		{
			for (int i = 0; i < 50; i++)
			{
				yield return CombineTrackParts(CreateDirtTrack(), null, CreateLoot(0, LootType.HighCoins));
			}
		}
		
		#endregion
		
		#region Keyboard input
		
		protected override void OnBeginAction(object sender, ActionEventArgs e)
		{
			base.OnBeginAction (sender, e);
			OnAction(sender, e, false);
		}
		
		protected override void OnEndAction(object sender, ActionEventArgs e)
		{
			base.OnEndAction(sender, e);
			OnAction(sender, e, true);
		}
		
		private void OnAction(object sender, ActionEventArgs e, bool end)
		{
			if (IsPaused || IsComplete)
				return;
			
			if (e.Action.Name == "DPadRight" && (!GoButtonPressed || end))
			{
				_goButtonKeyboardPressed = !end;
				_goButton.Color = (end ? _buttonColor : _buttonPressedColor);
				_buttonTapTimeout = _tapTimeout;
			}
			else if (e.Action.Name == "A" && (!JumpButtonPressed || end))
			{
				_jumpButtonKeyboardPressed = !end;
				_jumpButton.Color = (end ? _buttonColor : _buttonPressedColor);

				if (end)
				{
					RunnerSprite.IgnoreJump = false;
				}
			}
			else if (e.Action.Name == "B" && (!SpellButtonPressed || end))
			{
				_spellButtonKeyboardPressed = !end;
				_spellButton.Color = (end ? _buttonColor : _buttonPressedColor);
				if (!end)
				{
					RunnerSprite.BeginSpell();
				}
				else
				{
					RunnerSprite.EndSpell();
				}
			}
		}
		
		#endregion
		
		#region Touch Input
		
		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);
			
			if (IsPaused || IsComplete)
				return;
			
			HitTestButtons(id, position);
		}
		
		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);
			
			if (IsPaused || IsComplete || _buttonTapTimeout <= TimeSpan.Zero)
				return;
			
			// if they slide from the go button to the jump button, they should be able to cancel their go button press and have the jump button work
			HitTestButtons(id, position);
		}
		
		private void HitTestButtons(int id, Vector2 position)
		{
			var sprite = _effectsLayer.SpriteManager.Root.HitTestPoint(position);
			if (sprite == _goButton && !GoButtonPressed && id != _spellTouchID && id != _jumpTouchID)
			{
				_goTouchID = id;
				_goButton.Color = _buttonPressedColor;
				_buttonTapTimeout = _tapTimeout;
			}
			else if (sprite == _spellButton && !SpellButtonPressed && id != _goTouchID && id != _jumpTouchID)
			{
				_spellTouchID = id;
				_spellButton.Color = _buttonPressedColor;
				RunnerSprite.BeginSpell();
			}
			else if (sprite == _jumpButton && !JumpButtonPressed && id != _goTouchID && id != _spellTouchID
			         && !RunnerSprite.IsJumping && !RunnerSprite.IgnoreJump)
			{
				_jumpTouchID = id;
				_jumpButton.Color = _buttonPressedColor;
			}
		}
		
		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);
			
			if (id == _goTouchID)
			{
				_goTouchID = -1;
				_goButton.Color = _buttonColor;
				_buttonTapTimeout = TimeSpan.Zero;
			}
			
			if (id == _spellTouchID)
			{
				_spellTouchID = -1;
				RunnerSprite.EndSpell();
				_spellButton.Color = _buttonColor;
			}
			
			if (id == _jumpTouchID)
			{
				RunnerSprite.IgnoreJump = false;
				_jumpTouchID = -1;
				_jumpButton.Color = _buttonColor;
			}
		}
		
		#endregion
		
		#region Helpers
		
		public void DoTextAnimation(string text, Color textColor, Vector2 startLocation, Vector2 finishLocation, float beginOffset)
		{
			var textSprite = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\Score"))
			{
				Text = text,
				Color = textColor,
				Position = startLocation,
				Scale = new Vector2(.75f),
			};
			_effectsLayer.SpriteManager.Root.Children.Add(textSprite);

			textSprite.MoveTo(finishLocation, beginOffset, ClockManager, () => _effectsLayer.SpriteManager.Root.Children.Remove(textSprite));
		}
		
		private void StartEvents()
		{
			_fRaceStarted = true;
			if (UpgradeHud.Parent == null)
			{
				UpgradeHudLayer.LayoutManager.RootElement.Children.Add (UpgradeHud);
			}
			ResetUpgrades (ServiceCache<UpgradeInventoryService>.Get (TaptitudeGame));
			ShowRunner();
			UpdateProgressBars();

			ExecuteSequence(EventsSequence());
		}
		
		private void HideHUD ()
		{
			if (_progressStack.Parent != null)
			{
				_progressStack.Parent.Children.Remove(_progressStack);
			}

			if (_goButton.Parent != null)
			{
				_goButton.Parent.Children.Remove(_goButton);
			}

			if (_spellButton.Parent != null)
			{
				_spellButton.Parent.Children.Remove(_spellButton);
			}

			if (_jumpButton.Parent != null)
			{
				_jumpButton.Parent.Children.Remove(_jumpButton);
			}
		}

		private void ShowRunner()
		{
			if (RunnerSprite.Parent == null)
			{
				_hurdleLayer.SpriteManager.Root.Children.Add(RunnerSprite);
			}
			
			RunnerSprite.Position = new Vector2(100, RunnerOffsetYMax);
		}
		
		public override void UpdateProgressBars()
		{
			if (_fRaceStarted)
			{
				UpdateStaminaProgress();
				UpdateSpeedProgress();
			}
		}

		public override void FlashStamina ()
		{
			if (!_fFlashingStamina)
			{
				_fFlashingStamina = true;

				var orig = _staminaProgress.StrokeColor;
				var anim = new ColorFromToAnimation(ClockManager)
				{
					From = orig,
					To = Color.Red,
					Duration = 0.15f,
					RepeatCount = 2,
					AutoReverse = true,
					Apply = v => _staminaProgress.StrokeColor = v,
				};
				anim.Start();

				anim.Complete += (s, e) =>
				{
					_fFlashingStamina = false;
					_staminaProgress.StrokeColor = orig;
				};
			}
		}
		
		private void UpdateStaminaProgress()
		{
			_staminaProgress.Progress = (float)RunnerSprite.CurrentStamina / (float)RunnerSprite.TotalStamina;
		}
		
		private void UpdateSpeedProgress()
		{
			float velX = RunnerSprite.HaltUntilJumpVelocity == 0 ? RunnerSprite.Velocity.X : RunnerSprite.HaltUntilJumpVelocity;
			_speedProgress.Progress = velX / ((float)RunnerSprite.GetMaxRunnerSpeed() * RunnerSprite.StaminaBoostSpeedMultiplier);
			if (!_ignoreDeceleration)
			{
				RunnerSprite.DecelerationMultiplier = _speedProgress.Progress;
			}
		}
		
		#endregion

		#region sequences
		
		private IEnumerable<IOperation> EventsSequence ()
		{
			foreach (var stage in _stages)
			{
				NotifyText (stage.DisplayName, 1.0f);
				yield return BasicOps.Race (StageSequenceParallel (stage));

				HideHUD ();
				ShowEventScores ();
				yield return BasicOps.WaitUntil (elapsed => !IsPaused);

				// In case the user quit before finishing the run
				RemoveAllTracks ();
				_trackSpawner = null;
				RunnerSprite.ConsumeStamina(-RunnerSprite.TotalStamina);
			}
			
			Score = 0f;
			foreach (var stage in _stages)
			{
				Score += stage.Points;
			}
			
			RunnerSprite.Parent.Children.Remove(RunnerSprite);

			OnLevelComplete ();
		}
		
		private IEnumerable<IOperation> StageSequenceParallel(TapAndFieldStage stage)
		{
			yield return BasicOps.SubSequence(stage.Sequence(stage));
			yield return BasicOps.SubSequence(TrackSpawnSequence (stage));
		}
		
		private IEnumerable<IOperation> TrackSpawnSequence(TapAndFieldStage stage)
		{
			while (true) {
				yield return BasicOps.WaitUntil(elapsed => NeedMoreTracks(elapsed));
				SpawnNextTrack(stage);
			}
		}
		
		private IEnumerable<IOperation> ShowHelperText(List<string> strings)
		{
			var textSize = new Vector2(0.4f);
			
			Rectangle bounds = new Rectangle(48, 192, 384, 528);

			foreach (var text in strings)
			{
				var textSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Taptitude"))
				{
					Text = text,
					Scale = textSize,
					Position = new Vector2(bounds.Center.X, bounds.Center.Y - 100),
					Color = Color.Transparent,
					DropShadow = new Vector2(-3, -3),
					DropShadowColor = Color.Transparent,
				};
				
				_effectsLayer.SpriteManager.Root.Children.Add(textSprite);
				yield return DoTextAnimationOperation(textSprite);
				yield return BasicOps.Wait (1.5f);
				_effectsLayer.SpriteManager.Root.Children.Remove(textSprite);
			}
		}
		
		private IOperation DoTextAnimationOperation(TextSprite textSprite)
		{
			var anim = new FloatFromToAnimation(ClockManager)
			{
				From = 0f,
				To = 1f,
				Duration = 1,
				ProgressTransform = ProgressTransforms.Snake,
				Apply = v =>
				{
					textSprite.Color = Color.White * v;
					textSprite.DropShadowColor = Color.Black * v;
				},
			};
			return BasicOps.RunClock(anim);
		}
		
		private IEnumerable<IOperation> SprintSequence(TapAndFieldStage stage, int dist)
		{
			float desiredDistance = dist;
			_distance = 0;

			_goButton.Text = "Step";

			// STEP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_goButton);

			// Stamina & Speed bars
			_effectsLayer.LayoutManager.RootElement.Children.Add (_progressStack);

			_blockGo = _blockJump = true;

			float lineHeight = 200;
			float startOffset = 100;
			Vector2 basePosStart = new Vector2(RunnerSprite.Position.X + startOffset, _trackOffsetY - lineHeight / 2);
			var startLine = new TaptitudeRectangleSprite(Content)
			{
				Width = 15,
				Height = lineHeight,
				Color = Color.White,
				StrokeColor = Color.Yellow,
				StrokeThickness = 2,
				Position = basePosStart,
			};
			_hurdleLayer.SpriteManager.Root.Children.Add(startLine);

			Vector2 basePosFinish = new Vector2(RunnerSprite.Position.X + desiredDistance, _trackOffsetY - lineHeight / 2);
			var finishLine = new TaptitudeRectangleSprite(Content)
			{
				Width = 15,
				Height = lineHeight,
				Color = Color.White,
				StrokeColor = Color.Yellow,
				StrokeThickness = 2,
				Position = basePosFinish,
			};
			_hurdleLayer.SpriteManager.Root.Children.Add(finishLine);

			float time = 0;
			var timeSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
			{
				Position = ScoreSprite.Position,
				Text = LevelManager.TimeConverter(time),
			};
			_effectsLayer.SpriteManager.Root.Children.Add(timeSprite);

			yield return BasicOps.Wait (1.5f);

			yield return BasicOps.SubSequence(ShowHelperText(new List<string>
			{
				"Tap the Step button repeatedly to run",
			}));

			if (ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Keyboard))
			{
				yield return BasicOps.SubSequence(ShowHelperText(new List<string>
				{
					"Or tap Right Arrow keyboard key to run",
				}));
			}

			yield return BasicOps.SubSequence(ShowHelperText (new List<string>
			{
				"Running too fast burns stamina"
			}));

			_blockGo = false;

			yield return BasicOps.WaitUntil (elapsed =>
			{
				startLine.Position = basePosStart - new Vector2(_distance, 0);
				finishLine.Position = basePosFinish - new Vector2(_distance, 0);
				return _distance >= startOffset;
			});

			yield return BasicOps.WaitUntil (elapsed =>
			{
				startLine.Position = basePosStart - new Vector2(_distance, 0);
				finishLine.Position = basePosFinish - new Vector2(_distance, 0);

				time = elapsed;
				timeSprite.Text = LevelManager.TimeConverter(time * 1000.0f);
				return _distance >= desiredDistance;
			});

			stage.DisplayScore = LevelManager.TimeConverter (time * 1000.0f);
			stage.Points = 4000f * (45f / time);

			var statsService = ServiceCache<StatsService>.Get (TaptitudeGame);
			statsService.SetValueIfBetter("TFBest5000Sprint", stage.Points);

			NotifyText ("Finished!", 1f);
			finishLine.Explode (ClockManager, 10, 1, 200f);

			yield return BasicOps.Wait (2);

			_effectsLayer.SpriteManager.Root.Children.Remove(timeSprite);

			RunnerSprite.Velocity = Vector2.Zero;
			_blockJump = false;
		}
		
		private IEnumerable<IOperation> LongJumpSequence(TapAndFieldStage stage)
		{
			_goButton.Text = "Step";
			_jumpButton.Text = "Jump";

			// STEP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_goButton);

			// JUMP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_jumpButton);

			// Stamina & Speed bars
			_effectsLayer.LayoutManager.RootElement.Children.Add (_progressStack);

			_blockGo = _blockJump = true;

			yield return BasicOps.Wait (1.5f);
			
			yield return BasicOps.SubSequence(ShowHelperText (new List<string>
			{
				"Run to the jump line then press Jump",
			}));

			if (ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Keyboard))
			{
				yield return BasicOps.SubSequence(ShowHelperText(new List<string>
				{
					"Or tap Spacebar keyboard key to jump",
				}));
			}

			_blockGo = _blockJump = false;
			
			float maxDist = 0;
			for (int i = 0; i < 3; i++)
			{
				RunnerSprite.ConsumeStamina(-RunnerSprite.TotalStamina);
				yield return BasicOps.Wait (1);

				NotifyText("Attempt " + (i + 1), 1);
				_distance = 0;
				
				float startOffset = 200;
				float jumpPos = 800;
				Vector2 basePosJump = new Vector2(RunnerSprite.Position.X  + jumpPos, _trackOffsetY - startOffset/2);
				var jumpLine = new TaptitudeRectangleSprite(Content)
				{
					Width = 15,
					Height = startOffset,
					Color = Color.White,
					StrokeColor = Color.Yellow,
					StrokeThickness = 2,
					Position = basePosJump,
				};
				_hurdleLayer.SpriteManager.Root.Children.Add(jumpLine);

				float dist = 0;
				var distSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
				{
					Position = ScoreSprite.Position,
					Text = LevelManager.CountConverter(dist),
				};
				_effectsLayer.SpriteManager.Root.Children.Add(distSprite);
				
				bool faulted = true;
				yield return BasicOps.WaitUntil (elapsed =>
				{
					jumpLine.Position = basePosJump - new Vector2(_distance, 0);

					if (_distance >= jumpPos && RunnerSprite.IsJumping)
					{
						faulted = false;
						dist = (_distance - jumpPos);
						distSprite.Text = LevelManager.CountConverter(dist);
					}

					return !RunnerSprite.IsJumping && _distance >= jumpPos;
				});
				
				if (faulted)
				{
					NotifyText("Fault!", 1f);
				}
				else
				{
					NotifyText(LevelManager.CountConverter(dist) + " Pixels!", 1f);
				}
				jumpLine.Explode(ClockManager, 10, 1, 200f);

				maxDist = Math.Max(maxDist, dist);
				RunnerSprite.Velocity = Vector2.Zero;
				_effectsLayer.SpriteManager.Root.Children.Remove(distSprite);
			}
			
			stage.DisplayScore = LevelManager.CountConverter(maxDist) + " Pixels";
			stage.Points = 22f * maxDist;
			
			var statsService = ServiceCache<StatsService>.Get (TaptitudeGame);
			statsService.SetValueIfBetter("TFBestLongJump", stage.Points);
			
			yield return BasicOps.Wait(2);
		}
		
		private IEnumerable<IOperation> TripleJumpSequence(TapAndFieldStage stage)
		{
			_goButton.Text = "Step";
			_jumpButton.Text = "Jump";
			
			// STEP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_goButton);
			
			// JUMP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_jumpButton);
			
			// Stamina & Speed bars
			_effectsLayer.LayoutManager.RootElement.Children.Add (_progressStack);
			
			_blockGo = _blockJump = true;

			yield return BasicOps.Wait (1.5f);
			
			yield return BasicOps.SubSequence(ShowHelperText (new List<string>
			{
				"Run to the jump line then press Jump",
			}));

			if (ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Keyboard))
			{
				yield return BasicOps.SubSequence(ShowHelperText(new List<string>
				{
					"Or tap Spacebar keyboard key to jump",
				}));
			}

			yield return BasicOps.SubSequence(ShowHelperText (new List<string>
			{
				"Jump again when the jump meter appears",
			}));
			
			_blockGo = _blockJump = false;
			
			float maxDist = 0;
			for (int i = 0; i < 3; i++)
			{
				RunnerSprite.ConsumeStamina(-RunnerSprite.TotalStamina);
				yield return BasicOps.Wait (1);

				NotifyText("Attempt " + (i + 1), 1);
				
				_distance = 0;
				
				float startOffset = 200;
				float jumpPos = 800;
				Vector2 basePosJump = new Vector2(RunnerSprite.Position.X  + jumpPos, _trackOffsetY - startOffset/2);
				var jumpLine = new TaptitudeRectangleSprite(Content)
				{
					Width = 15,
					Height = startOffset,
					Color = Color.White,
					StrokeColor = Color.Yellow,
					StrokeThickness = 2,
					Position = basePosJump,
				};
				_hurdleLayer.SpriteManager.Root.Children.Add(jumpLine);
				
				float dist = 0;
				var distSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
				{
					Position = ScoreSprite.Position,
					Text = LevelManager.CountConverter(dist),
				};
				_effectsLayer.SpriteManager.Root.Children.Add(distSprite);
				
				bool faulted = true;
				
				yield return BasicOps.WaitUntil (elapsed =>
				{
					jumpLine.Position = basePosJump - new Vector2(_distance, 0);
					
					if (_distance >= jumpPos && RunnerSprite.IsJumping)
					{
						faulted = false;
						dist = (_distance - jumpPos);
						distSprite.Text = LevelManager.CountConverter(dist);
					}
					
					return !RunnerSprite.IsJumping && _distance >= jumpPos;
				});

				float originalDecelerationMultiplier = RunnerSprite.DecelerationMultiplier;

				if (faulted)
				{
					NotifyText("Fault!", 1f);
				}
				else
				{
					var jumpPowerSprite = new TaptitudeRectangleSprite(Content)
					{
						Width = 130,
						Height = 7f,
						Color = Color.White,
						StrokeColor = Color.Yellow,
						StrokeThickness = 1.5f,
						Position = new Vector2(0f, -40f),
					};

					_ignoreDeceleration = true;
					_blockGo = true;
					RunnerSprite.DecelerationMultiplier = 0;
					RunnerSprite.HaltUntilJumpVelocity = RunnerSprite.Velocity.X;
					RunnerSprite.Children.Add(jumpPowerSprite);
					
					var jumpPowerFill = new TaptitudeRectangleSprite(Content)
					{
						Width = jumpPowerSprite.Width,
						Height = 5.5f,
						Color = Color.Red,
						StrokeThickness = 0f,
						Position = new Vector2(-jumpPowerSprite.Width/2, 0),
					};
					jumpPowerSprite.Children.Add(jumpPowerFill);

					float jumpMultiplier = 1f;
					Action<float> SetWidth = v =>
					{
						jumpMultiplier = v;
						jumpPowerFill.Width = jumpPowerSprite.Width * v;
						jumpPowerFill.Position = new Vector2(-jumpPowerSprite.Width / 2 + jumpPowerFill.Width / 2, 0);
					};

					var anim = new FloatFromToAnimation(ClockManager)
					{
						From = 1f,
						To = 0f,
						Duration = 1f + RunnerSprite.GetAbilityRatio("Constitution") * 5f,
						Apply = SetWidth
					};
					anim.Start();

					yield return BasicOps.WaitUntil(elapsed =>
					{
						jumpLine.Position = basePosJump - new Vector2(_distance, 0);
						RunnerSprite.JumpPowerMultiplier = jumpMultiplier;
						return RunnerSprite.IsJumping;
					});

					anim.Pause();

					jumpPowerSprite.Parent.Children.Remove(jumpPowerSprite);
					yield return BasicOps.WaitUntil(elapsed =>
					{
						jumpLine.Position = basePosJump - new Vector2(_distance, 0);
						dist = (_distance - jumpPos);
						distSprite.Text = LevelManager.CountConverter(dist);
						return !RunnerSprite.IsJumping;
					});

					jumpPowerFill.Width = jumpPowerSprite.Width;
					RunnerSprite.Children.Add(jumpPowerSprite);

					anim.SkipToBegin();
					anim.Start();

					yield return BasicOps.WaitUntil(elapsed =>
					{
						jumpLine.Position = basePosJump - new Vector2(_distance, 0);
						RunnerSprite.JumpPowerMultiplier = jumpMultiplier;
						return RunnerSprite.IsJumping;
					});

					anim.Stop();

					jumpPowerSprite.Parent.Children.Remove(jumpPowerSprite);
					yield return BasicOps.WaitUntil(elapsed =>
					{
						jumpLine.Position = basePosJump - new Vector2(_distance, 0);
						dist = (_distance - jumpPos);
						distSprite.Text = LevelManager.CountConverter(dist);
						return !RunnerSprite.IsJumping;
					});
				}
				
				RunnerSprite.JumpPowerMultiplier = 1;
				RunnerSprite.HaltUntilJumpVelocity = 0;
				_ignoreDeceleration = false;
				_blockGo = false;
				RunnerSprite.DecelerationMultiplier = originalDecelerationMultiplier;

				jumpLine.Explode(ClockManager, 10, 1, 200f);
				
				maxDist = Math.Max(maxDist, dist);
				RunnerSprite.Velocity = Vector2.Zero;
				_effectsLayer.SpriteManager.Root.Children.Remove(distSprite);
			}
			
			stage.DisplayScore = LevelManager.CountConverter(maxDist) + " Pixels";
			stage.Points = 9f * maxDist;
			
			var statsService = ServiceCache<StatsService>.Get (TaptitudeGame);
			statsService.SetValueIfBetter("TFBestTripleJump", stage.Points);
			
			yield return BasicOps.Wait(2);
		}
		
		private IEnumerable<IOperation> JavalinSequence(TapAndFieldStage stage)
		{
			_goButton.Text = "Step";
			_jumpButton.Text = "Throw";
			_throwEnabled = true;

			// STEP Button
			_effectsLayer.SpriteManager.Root.Children.Add(_goButton);
			
			// JUMP Button
			_effectsLayer.SpriteManager.Root.Children.Add(_jumpButton);
			
			// Stamina & Speed bars
			_effectsLayer.LayoutManager.RootElement.Children.Add(_progressStack);
			
			_blockGo = _blockJump = true;

			yield return BasicOps.Wait (1.5f);
			
			yield return BasicOps.SubSequence(ShowHelperText (new List<string>
			{
				"Run to the throw line then press Throw",
				"Press Throw to set Angle and Power",
			}));

			if (ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.Keyboard))
			{
				yield return BasicOps.SubSequence(ShowHelperText(new List<string>
				{
					"Or use Spacebar to Throw",
				}));
			}
			
			_blockGo = _blockJump = false;
			
			float maxDist = 0;
			for (int i = 0; i < 3; i++)
			{
				_blockJump = _blockGo = false;
				RunnerSprite.ConsumeStamina(-RunnerSprite.TotalStamina);
				yield return BasicOps.Wait (1);

				NotifyText("Attempt " + (i + 1), 1);
				_distance = 0;

				var javalinSprite = new TaptitudeRectangleSprite(Content)
				{
					Width = 130,
					Height = 7,
					Color = Color.White,
					StrokeColor = Color.Yellow,
					StrokeThickness = 1.5f,
				};
				RunnerSprite.AttachWeapon(javalinSprite);
				
				float throwLineOffset = 200;
				float throwPos = 800;
				Vector2 basePosThrow = new Vector2(RunnerSprite.Position.X  + throwPos, _trackOffsetY - throwLineOffset/2);
				var throwLine = new TaptitudeRectangleSprite(Content)
				{
					Width = 15,
					Height = throwLineOffset,
					Color = Color.White,
					StrokeColor = Color.Yellow,
					StrokeThickness = 2,
					Position = basePosThrow,
				};
				_hurdleLayer.SpriteManager.Root.Children.Add(throwLine);
				
				float dist = 0;
				var distSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
				{
					Position = ScoreSprite.Position,
					Text = LevelManager.CountConverter(dist),
				};
				_effectsLayer.SpriteManager.Root.Children.Add(distSprite);
				
				var runPowerSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
				{
					Position = ScoreSprite.Position + new Vector2(0, 40),
					Color = Color.Yellow,
				};
				_effectsLayer.SpriteManager.Root.Children.Add(runPowerSprite);
				
				float runPowerMultiplier = .4f;
				
				yield return BasicOps.WaitUntil (elapsed =>
				{
					throwLine.Position = basePosThrow - new Vector2(_distance, 0);
					runPowerSprite.Text = "Run Power:  " + String.Format("{0:000}", (RunnerSprite.Velocity.X * runPowerMultiplier));
					return ThrowButtonPressed || _distance >= throwPos;
				});
				
				if (_distance >= throwPos)
				{
					NotifyText ("Fault!", 1f);
					RunnerSprite.DetachWeapon (javalinSprite);
				}
				else
				{
					_blockJump = _blockGo = true;
					
					Vector2 javalinRootPosition = javalinSprite.GetRootPosition();
					
					// Detaching removes all rotation information
					RunnerSprite.DetachWeapon(javalinSprite);
					
					javalinSprite.Position = javalinRootPosition;
					javalinSprite.Rotation = 0f;
					RunnerSprite.Parent.Children.Add (javalinSprite);

					var velocity = RunnerSprite.Velocity * runPowerMultiplier;

					var runnerPosition = RunnerSprite.Position;
					RunnerSprite.Velocity = Vector2.Zero;
					
					_jumpTouchID = -1;
					_jumpButtonKeyboardPressed = false;
					_jumpButton.Color = _buttonColor;

					var angleSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
					{
						Position = ScoreSprite.Position + new Vector2(0, 80),
						Color = Color.LightBlue,
					};
					_effectsLayer.SpriteManager.Root.Children.Add(angleSprite);

					var anim1 = new FloatFromToAnimation(ClockManager)
					{
						From = 0f,
						To = -MathHelper.PiOver2,
						Duration = 0.1f + RunnerSprite.GetAbilityRatio("Intelligence") * 2f,
						Apply = v =>
						{
							javalinSprite.Rotation = v;
							angleSprite.Text = "Angle:  " + String.Format ("{0:F3}", MathHelper.ToDegrees (-javalinSprite.Rotation));
						}
					};
					anim1.AutoReverse = true;
					anim1.RepeatCount = int.MaxValue;
					anim1.Start();

					yield return BasicOps.WaitUntil (elapsed => ThrowButtonPressed);
					
					anim1.Stop();
					
					_jumpTouchID = -1;
					_jumpButtonKeyboardPressed = false;
					_jumpButton.Color = _buttonColor;

					var throwPowerSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
					{
						Position = ScoreSprite.Position + new Vector2(0, 120),
						Color = Color.LightGreen,
					};
					_effectsLayer.SpriteManager.Root.Children.Add(throwPowerSprite);

					var throwPowerFill = new TaptitudeRectangleSprite(Content)
					{
						Width = 0f,
						Height = 5.5f,
						Color = Color.Red,
						StrokeThickness = 0f,
						Position = new Vector2(-javalinSprite.Width/2, 0),
					};
					javalinSprite.Children.Add(throwPowerFill);
					
					const float minReachablePower = 50f;
					float power = 0f;
					float maxReachablePower = 350f * RunnerSprite.GetAbilityRatio("Constitution");
					var anim2 = new FloatFromToAnimation(ClockManager)
					{
						From = 0f,
						To = 1f,
						Duration = 0.1f + RunnerSprite.GetAbilityRatio("Intelligence") * 2f,
						Apply = v =>
						{
							power = minReachablePower + v * maxReachablePower;
							throwPowerFill.Width = javalinSprite.Width * v;
							throwPowerFill.Position = new Vector2(-javalinSprite.Width/2 + throwPowerFill.Width/2, 0);
							throwPowerSprite.Text = "Throw Power:  " + String.Format ("{0:000}", power);
						}
					};
					anim2.AutoReverse = true;
					anim2.RepeatCount = int.MaxValue;
					anim2.Start();
					
					yield return BasicOps.WaitUntil (elapsed => ThrowButtonPressed);
					
					anim2.Stop();
					
					var polar = Vector2.Transform (velocity + new Vector2(power, 0), Matrix.CreateRotationZ(javalinSprite.Rotation));
					velocity = polar;
					
					float startRotation = javalinSprite.Rotation;
					float startVelY = velocity.Y;
					yield return BasicOps.WaitUntil (elapsed =>
					{
						throwLine.Position = basePosThrow - new Vector2(_distance, 0);
						
						float distTravelled = velocity.X * elapsed;
						
						RunnerSprite.Position -= new Vector2(distTravelled, 0);
						javalinSprite.Position += new Vector2(0, velocity.Y * elapsed);
						
						velocity += new Vector2(0, 50 * elapsed);

						if (velocity.Y > 0)
						{
							// rotate the javalin till its flat, then continue descending
							javalinSprite.Rotation = MathHelper.Lerp(startRotation, 0, 1f - velocity.Y/startVelY);
						}
						else
						{
							// rotate the javalin upwards
							javalinSprite.Rotation = MathHelper.Lerp(0, -startRotation, -velocity.Y/startVelY);
						}
						UpdateTracks(new GameEngineTime { ElapsedGameTime = TimeSpan.FromSeconds(elapsed) }, distTravelled );
						
						if (_distance >= throwPos)
						{
							dist = (_distance - throwPos);
							distSprite.Text = LevelManager.CountConverter(dist);
						}

						// stop when you hit the ground
						var box = javalinSprite.BoundingRectangle(1);
						var transform = Matrix.CreateRotationZ(javalinSprite.Rotation);
						
						box.Min = Vector2.Transform (box.Min, transform);
						box.Max = Vector2.Transform (box.Max, transform);
						
						box.Min += javalinSprite.Position;
						box.Max += javalinSprite.Position;
						var hitY = _trackOffsetY - TrackSprite.BaseRadius + 7;
						if (hitY <= box.Bottom && velocity.Y > 0)
						{
							javalinSprite.Position = new Vector2(javalinSprite.Position.X, javalinSprite.Position.Y - (box.Bottom - hitY));
							velocity = Vector2.Zero;
						}
						
						return velocity == Vector2.Zero;
					});
					
					NotifyText(LevelManager.CountConverter(dist) + " Pixels!", 1f);
					yield return BasicOps.Wait (1);
					
					javalinSprite.Explode(ClockManager, 10, 1, 200f);
					throwPowerFill.Explode(ClockManager, 5, 1, 100f);
					_effectsLayer.SpriteManager.Root.Children.Remove(angleSprite);
					_effectsLayer.SpriteManager.Root.Children.Remove(throwPowerSprite);
					RunnerSprite.Position = runnerPosition;
				}
				
				throwLine.Explode(ClockManager, 10, 1, 200f);
				
				maxDist = Math.Max(maxDist, dist);
				RunnerSprite.Velocity = Vector2.Zero;
				
				if (javalinSprite.Parent != null)
				{
					javalinSprite.Explode(ClockManager, 10, 1, 200f);
				}
				
				_effectsLayer.SpriteManager.Root.Children.Remove(runPowerSprite);
				_effectsLayer.SpriteManager.Root.Children.Remove(distSprite);
			}
			
			_throwEnabled = false;
			
			stage.DisplayScore = LevelManager.CountConverter(maxDist) + " Pixels";
			stage.Points = 3f * maxDist;
			
			var statsService = ServiceCache<StatsService>.Get (TaptitudeGame);
			statsService.SetValueIfBetter("TFBestJavalinThrow", stage.Points);
			
			yield return BasicOps.Wait(2);

			_blockJump = _blockGo = false;
		}
		
		private IEnumerable<IOperation> HurdleSequence(TapAndFieldStage stage, int dist)
		{
			float desiredDistance = dist;
			_distance = 0;

			_goButton.Text = "Step";
			_jumpButton.Text = "Jump";

			// STEP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_goButton);

			// JUMP Button
			_effectsLayer.SpriteManager.Root.Children.Add (_jumpButton);

			// Stamina & Speed bars
			_effectsLayer.LayoutManager.RootElement.Children.Add (_progressStack);

			float lineHeight = 200;
			float startOffset = 100;
			Vector2 basePosStart = new Vector2(RunnerSprite.Position.X + startOffset, _trackOffsetY - lineHeight / 2);
			var startLine = new TaptitudeRectangleSprite(Content)
			{
				Width = 15,
				Height = lineHeight,
				Color = Color.White,
				StrokeColor = Color.Yellow,
				StrokeThickness = 2,
				Position = basePosStart,
			};
			_hurdleLayer.SpriteManager.Root.Children.Add(startLine);

			Vector2 basePosFinish = new Vector2(RunnerSprite.Position.X + desiredDistance, _trackOffsetY - lineHeight / 2);
			var finishLine = new TaptitudeRectangleSprite(Content)
			{
				Width = 15,
				Height = lineHeight,
				Color = Color.White,
				StrokeColor = Color.Yellow,
				StrokeThickness = 2,
				Position = basePosFinish,
			};
			_hurdleLayer.SpriteManager.Root.Children.Add(finishLine);

			float time = 0;
			var timeSprite = new TextSprite(Content.Load<SpriteFont>(@"Fonts\Score"))
			{
				Position = ScoreSprite.Position,
				Text = LevelManager.TimeConverter(time),
			};
			_effectsLayer.SpriteManager.Root.Children.Add(timeSprite);

			_blockGo = _blockJump = true;

			yield return BasicOps.Wait (1.5f);

			yield return BasicOps.SubSequence(ShowHelperText(new List<string>
			{
				"Run while jumping the hurdles",
				"Hitting hurdles reduces speed",
				"Jumping burns stamina",
			}));

			_blockGo = _blockJump = false;

			yield return BasicOps.WaitUntil (elapsed =>
			{
				startLine.Position = basePosStart - new Vector2(_distance, 0);
				finishLine.Position = basePosFinish - new Vector2(_distance, 0);
				return _distance >= startOffset;
			});

			yield return BasicOps.WaitUntil (elapsed =>
			{
				startLine.Position = basePosStart - new Vector2(_distance, 0);
				finishLine.Position = basePosFinish - new Vector2(_distance, 0);

				time = elapsed;
				timeSprite.Text = LevelManager.TimeConverter(time * 1000.0f);
				return _distance >= desiredDistance;
			});

			stage.DisplayScore = LevelManager.TimeConverter (time * 1000.0f);
			stage.Points = 4000f * (60f / time);

			var statsService = ServiceCache<StatsService>.Get (TaptitudeGame);
			statsService.SetValueIfBetter("TFBest5000Hurdles", stage.Points);

			NotifyText ("Finished!", 1f);
			finishLine.Explode (ClockManager, 10, 1, 200f);

			yield return BasicOps.Wait (2);

			_effectsLayer.SpriteManager.Root.Children.Remove(timeSprite);

			RunnerSprite.Velocity = Vector2.Zero;
		}
		
		private bool NeedMoreTracks (float elapsed)
		{
			return _tracks.Count < 1 || _tracks[_tracks.Count - 1].Position.X < _trackSpawnOffsetXThreshold;
		}
		
		private void SpawnNextTrack(TapAndFieldStage stage)
		{
			RemoveFinishedTracks ();
			if (_trackSpawner == null || !_trackSpawner.MoveNext ())
			{
				_trackSpawner = stage.Tracks.GetEnumerator ();
				_trackSpawner.MoveNext ();
			}
			
			AddTrack (_trackSpawner.Current);
		}
		
		private void RemoveFinishedTracks()
		{
			for (int i = 0; i < _tracks.Count; i++)
			{
				var track = _tracks[i];
				if (track.Position.X + track.Width / 2 < 0)
				{
					_tracks.RemoveAt (i);
					CleanupTrack(track);
					i--;
				}
			}
		}
		
		private void RemoveAllTracks()
		{
			for (int i = 0; i < _tracks.Count; i--, i++)
			{
				var track = _tracks[i];
				_tracks.RemoveAt (i);
				CleanupTrack(track);
			}
		}
		
		private void CleanupTrack(TrackSprite track)
		{
			track.Parent.Children.Remove (track);
			track.ClearHurdles ();
			track.ClearLoots ();
			ReleaseTrack (track);
		}
		
		private void ReleaseTrack(TrackSprite track)
		{
			_dirtTrackPool.Release (track);
		}
		
		private void AddTrack(TrackSprite track)
		{
			Vector2 lastEdge = _tracks.Count > 0
				? _tracks[_tracks.Count - 1].Position + new Vector2(_tracks[_tracks.Count - 1].Width / 2, 0)
				: new Vector2(0, _trackOffsetY);
			
			float halfWidth = track.Width / 2;
			track.Position = new Vector2(lastEdge.X + halfWidth, lastEdge.Y);
			
			lastEdge = track.Position + new Vector2(halfWidth, 0);
			
			_hurdleLayer.SpriteManager.Root.Children.Add(track);
			_tracks.Add(track);
		}
		
		private TrackSprite CreateDirtTrack()
		{
			var track = _dirtTrackPool.Aquire();
			return track;
		}
		
		private HurdleSprite CreateBoxSpeedHurdle()
		{
			var ho = new BoxSpeedHurdleSprite(this);
			return ho;
		}
		
		private HurdleSprite CreateSuperBoxSpeedHurdle()
		{
			var ho = new SuperBoxSpeedHurdleSprite(this);
			return ho;
		}
		
		#endregion
		
		#region Update
		
		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

			if (RunnerSprite.IsDead && !IsComplete)
			{
				OnLevelComplete ();
			}

			if (IsComplete)
			{
				for (int i = 0; i < 3; i++)
				{
					AddParticle(_effectsLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(TaptitudeConstants.ScreenWidth, TaptitudeConstants.ScreenHeight)), Color.White);
				}
				return;
			}
			
			if (_fRaceStarted)
			{
				if (_buttonTapTimeout > TimeSpan.Zero)
				{
					_buttonTapTimeout -= time.ElapsedGameTime;
					if (_buttonTapTimeout <= TimeSpan.Zero)
					{
						_goTouchID = -1;
						_goButtonKeyboardPressed = false;
						_goButton.Color = _buttonColor;
					}
				}
				UpdateRunner (time);
				UpdateTracks (time, RunnerSprite.Velocity.X * (float)time.ElapsedGameTime.TotalSeconds);
				HitTestHurdles (time);
				HitTestLoots (time);
				
				UpdateProgressBars ();
				
				ProcessNotifications (time);
			}
		}
		
		public override void NotifyStaminaGained (int stamina)
		{
			_pendingStaminaGained += stamina;
		}
		
		private void ProcessNotifications(GameEngineTime time)
		{
			if (_pendingStaminaGained > 0 && RunnerSprite.CurrentStamina < RunnerSprite.TotalStamina)
			{
				DoTextAnimation("+" + _pendingStaminaGained, Color.Green, RunnerSprite.Position, StaminaLocation, 0f);
			}
			_pendingStaminaGained = 0;
		}
		
		private void UpdateRunner(GameEngineTime time)
		{
			RunnerSprite.Update(time);
			
			if (RunnerSprite.IsCastEffectEnabled)
			{
				for (int i = 0; i < 1; i++)
				{
					AddParticle(_effectsLayer, RunnerSprite.Position + MathUtil.RandomVector2(RunnerSprite.BoundingRectHack.Min, RunnerSprite.BoundingRectHack.Max), Color.LightBlue);
				}
			}
		}
		
		private void UpdateTracks(GameEngineTime time, float distTravelled)
		{
			_distance += distTravelled;
			
			var myBox = RunnerSprite.BoundingRectHack;
			myBox.Min += RunnerSprite.Position;
			myBox.Max += RunnerSprite.Position;
			for (int i = 0; i < _tracks.Count; i++)
			{
				var track = _tracks[i];
				track.Position -= new Vector2(distTravelled, 0);
				
				if (!RunnerSprite.IsJumping)
				{
					var theirBox = track.BoundingRectangle (1);
					theirBox.Min += track.Position;
					theirBox.Max += track.Position;
					
					if (myBox.Left <= theirBox.Right && myBox.Right >= theirBox.Left)
					{
						track.ApplyRunnerEffect (time, RunnerSprite);
					}
				}
				
				for (int j = 0; j < track.Hurdles.Count; j++)
				{
					var hurdle = track.Hurdles[j];
					hurdle.Update (time);
				}
			}
		}
		
		private void HitTestHurdles (GameEngineTime time)
		{
			float hurdleMargin = 5;
			var myBox = RunnerSprite.BoundingRectHack;
			myBox.Min += RunnerSprite.Position + new Vector2(hurdleMargin, hurdleMargin);
			myBox.Max += RunnerSprite.Position - new Vector2(hurdleMargin, hurdleMargin);
			
			for (int i = 0; i < _tracks.Count; i++)
			{
				var track = _tracks[i];
				for (int j = 0; j < track.Hurdles.Count; j++)
				{
					var hurdle = track.Hurdles[j];
					if (!hurdle.Destroyed && !hurdle.Cleared)
					{
						var theirBox = hurdle.Bounds;
						theirBox.Min += hurdle.Position + track.Position;
						theirBox.Max += hurdle.Position + track.Position;
						
						if (BoundingRect.Intersect (myBox, theirBox))
						{
							hurdle.OnHit (RunnerSprite);
							_streak = 0;
						}
						else if (RunnerSprite.IsJumping && theirBox.Right < myBox.Left && theirBox.Bottom > myBox.Bottom)
						{
							_streak++;
							
							hurdle.OnCleared (RunnerSprite);
						}
						else if (!RunnerSprite.IsJumping && theirBox.Right < myBox.Left)
						{
							hurdle.OnMissed (RunnerSprite);
						}
					}
				}
			}
		}
		
		private void HitTestLoots (GameEngineTime time)
		{
			float hurdleMargin = 5;
			var myBox = RunnerSprite.BoundingRectHack;
			myBox.Min += RunnerSprite.Position + new Vector2(hurdleMargin, hurdleMargin);
			myBox.Max += RunnerSprite.Position - new Vector2(hurdleMargin, hurdleMargin);
			
			for (int i = 0; i < _tracks.Count; i++)
			{
				var track = _tracks[i];
				for (int j = track.Loots.Count - 1; j >= 0; j--)
				{
					var loot = track.Loots[j];
					
					var theirBox = loot.Sprite.BoundingRectangle (1);
					theirBox.Min += loot.Sprite.Position + track.Position;
					theirBox.Max += loot.Sprite.Position + track.Position;
					
					if (BoundingRect.Intersect (myBox, theirBox))
					{
						track.CollectLoot (loot);
					}
				}
			}
		}
		
		public override void UpdateScore ()
		{
			// don't need to do anything, since we're not so score driven
		}
		
		#endregion
		
		protected override void OnZoomUIExit (object sender, EventArgs e)
		{
			base.OnZoomUIExit (sender, e);

			if (!_fRaceStarted)
			{
				OnExitRequested(new ExitRequestEventArgs (ExitRequestType.MainMenu));
			}
		}
		
		private void ShowMainMenu ()
		{
			IsPaused = true;
			OnPaused ();
			
			BeginShowZoomUI ();
			
			var page = BuildMainMenu (OverlayLayer);
			ZoomUI.PushPage (page);
			
			FinishShowZoomUI ();
		}
		
		private void ShowEventScores ()
		{
			IsPaused = true;
			OnPaused ();
			
			BeginShowZoomUI ();
			
			var page = BuildScoreMenu (OverlayLayer);
			ZoomUI.PushPage (page);
			
			FinishShowZoomUI ();
		}

		public class TapAndFieldStage
		{
			public IEnumerable<TrackSprite> Tracks;
			public Func<TapAndFieldScreen.TapAndFieldStage, IEnumerable<IOperation>> Sequence;
			public string DisplayName;
			public string DisplayScore;
			public float Points;
		}
		
		private MiveNix.Layout.Page BuildScoreMenu(ScreenLayer layer)
		{
			var page = new Page(layer, "Event Scores");
			var eventItems = new Group(layer, TaptitudeGame.ZoomUIFont);

			float totalScore = 0;

			foreach (var stage in _stages)
			{
				var stageButton = new SuperSubpageButton(layer, stage.DisplayName, TaptitudeGame.ZoomUIFont)
				{
					HideArrow = true,
				};
				if (stage.DisplayScore != null)
				{
					stageButton.SetValue1 (stage.DisplayScore);
					stageButton.SetValue2 (LevelManager.CountConverter (stage.Points) + " Points");
				}
				else
				{
					stageButton.SetValue1 ("---");
					stageButton.SetValue2 ("---");
				}
				
				eventItems.AddItem (stageButton);
				
				totalScore += stage.Points;
			}
			
			var totalButton = new SuperSubpageButton(layer, "Total Score", TaptitudeGame.ZoomUIFont)
			{
				HideArrow = true,
			};

			totalButton.SetValue2 (LevelManager.CountConverter (totalScore) + " Points");

			eventItems.AddItem (totalButton);
			
			page.AddGroup (eventItems);
			
			var finishItems = new Group(layer, TaptitudeGame.ZoomUIFont);

			var continueButton = new SuperSubpageButton(layer, "Continue", TaptitudeGame.ZoomUIFont) { HideArrow = true};
			bool pressed = false;
			continueButton.Pressed += (s, e) => { if (!pressed) { pressed = true; page.ZoomUI.Close(); } };
			finishItems.AddItem (continueButton);
			page.AddGroup (finishItems);
			
			return page;
		}
		
		private MiveNix.Layout.Page BuildMainMenu(ScreenLayer layer)
		{
			var page = new Page (layer, "Tap and Field");
			var group = new Group (layer, TaptitudeGame.ZoomUIFont);

			var beginQuest = new SuperSubpageButton(layer, "Begin Events", TaptitudeGame.ZoomUIFont) { HideArrow = true };
			beginQuest.Icon = new Frame (TaptitudeGame.Content.Load<Texture2D> (@"Icons\Levels\" + LevelDescriptor.ID));

			beginQuest.Pressed += (s, e) =>
			{
				if (RunnerSprite.AbilityPoints > 0)
				{
					var subPage = new Page(layer, "Begin Events");
					var subGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
					
					var desc = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new [] { "You have not spent all of your Abililty Points.  On the previous page you can assign AP to your stats to improve athletic abilities." }, Color.Gold);
					subGroup.AddItem(desc);
					
					var beginAnywayButton = new ZoomUIButton(layer, "Begin Anyway", TaptitudeGame.ZoomUIFont);
					beginAnywayButton.Pressed += (s2, e2) => { StartEvents(); beginQuest.Group.Page.ZoomUI.Close(); };
					subGroup.AddItem(beginAnywayButton);
					
					subPage.AddGroup(subGroup);
					
					beginQuest.SubPage = subPage;
				}
				else
				{
					StartEvents();
					beginQuest.Group.Page.ZoomUI.Close();
				}
			};
			
			group.AddItem (beginQuest);
			
			page.AddGroup (group);

			var statusGroup = BuildStatusGroup (layer);
			page.AddGroup (statusGroup);

			var abilityPointsGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			var abilityPointsButton = BuildAbilityPointsButton(layer);
			abilityPointsGroup.AddItem (abilityPointsButton);
			page.AddGroup (abilityPointsGroup);

			var abilitiesGroup = BuildAbilitiesGroup (layer, abilityPointsButton);
			page.AddGroup (abilitiesGroup);
			
			return page;
		}

		private SuperSubpageButton BuildAbilityPointsButton(ScreenLayer layer)
		{
			var button = new SuperSubpageButton (layer, "Ability Points", TaptitudeGame.ZoomUIFont)
			{
				Icon = new Frame (Content.Load<Texture2D>(@"Icons\HurdleHero\AbilityPoints")),
				HideArrow = true,
			};
			SetAbilityPointsButtonValues (button);

			return button;
		}

		private Group BuildStatusGroup (ScreenLayer layer)
		{
			var group = new Group (layer, TaptitudeGame.ZoomUIFont);

			var lvlButton = new SuperSubpageButton(layer, "Level:  " + RunnerSprite.Level, TaptitudeGame.ZoomUIFont)
			{
				Icon = new Frame (Content.Load<Texture2D> (@"Images\HurdleHero\head")),
			};
			lvlButton.Height *= 1.25f;
			lvlButton.SetValue1 ("Exp:  " + LevelManager.CountConverter (RunnerSprite.Experience));
			if (RunnerSprite.Level != RunnerSprite.LevelCap)
			{
				lvlButton.SetValue2 ("Next Level:  " + LevelManager.CountConverter (RunnerSprite.ExperienceNeededForNextLevel));
			}
			else
			{
				lvlButton.SetValue2 ("Max Level!");
			}
			lvlButton.ShowProgress (Math.Min(1f,((float)RunnerSprite.Experience - (float)RunnerSprite.ExperienceNeededForCurrentLevel) / ((float)RunnerSprite.ExperienceNeededForNextLevel - (float)RunnerSprite.ExperienceNeededForCurrentLevel)));
			group.AddItem (lvlButton);

			lvlButton.Pressed += (s, e) =>
			{
				lvlButton.SubPage = BuildLevelUpPage (layer);
			};
			
			var staminaButton = new SuperSubpageButton(layer, "Total Stamina", TaptitudeGame.ZoomUIFont)
			{
				HideArrow = true,
				Icon = new Frame(Content.Load<Texture2D>(@"Icons\HurdleHero\Stamina")),
			};

			staminaButton.SetValue1 (LevelManager.CountConverter (RunnerSprite.TotalStamina));

			group.AddItem (staminaButton);

			return group;
		}

		private Page BuildLevelUpPage (ScreenLayer layer)
		{
			var page = new Page (layer, "Leveling Up");

			var group = new Group (layer, TaptitudeGame.ZoomUIFont);

			var desc = BuildDescriptionItem (layer, new []
			{
				"You can level up your hero by playing Hurdle Hero.  Leveling up gives you more ability points to spend and higher Stamina."
			});
			group.AddItem (desc);

			var lev = TaptitudeGame.LevelManager.AllLevels.Where(l => l.ID == "hurdlehero").FirstOrDefault();
			if (lev != null)
			{
				var volume = TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes.Where(v => v.Levels.Contains(lev)).FirstOrDefault();
				if (volume != null)
				{
					var item = TaptitudeGame.ZoomUiBuilder.BuildPlayOrLockedButton(layer, volume, lev, volume.StarRequirement > TaptitudeGame.CurrentStars, ZoomUI.Parser, this);
					(item as ButtonBase).Text = lev.Name;
					group.AddItem (item);
				}
			}
			
			page.AddGroup (group);

			return page;
		}

		private Group BuildAbilitiesGroup (ScreenLayer layer, SuperSubpageButton abilityPointsButton)
		{
			var group = new Group (layer, TaptitudeGame.ZoomUIFont);

			foreach (var ab in RunnerSprite.Abilities.Values)
			{
				var ability = ab;
			
				var abilityButton = BuildAbilityButton (layer, ability);
				abilityButton.Pressed += (s, e) =>
				{
					abilityButton.SubPage = BuildAbilityDescriptionPage (layer, ability, abilityButton, abilityPointsButton);
				};
				group.AddItem (abilityButton);
			}

			return group;
		}

		private SuperSubpageButton BuildAbilityButton(ScreenLayer layer, HurdleHeroAbility ability)
		{
			var button = new SuperSubpageButton(layer, ability.Name, TaptitudeGame.ZoomUIFont)
			{
				Icon = new Frame(Content.Load<Texture2D>(ability.IconPath)),
				ValuesOnSameRow = true,
			};
			SetAbilityButtonValues(button, ability);

			return button;
		}

		private void SetAbilityPointsButtonValues (SuperSubpageButton abilityPointsButton)
		{
			abilityPointsButton.SetValue1 (RunnerSprite.AbilityPoints + "  remaining");
		}

		private void SetAbilityButtonValues (SuperSubpageButton abilityButton, HurdleHeroAbility ability)
		{
			abilityButton.SetValue1 (ability.Value.ToString ());
			abilityButton.SetValue2 ("/  " + RunnerSprite.Abilities.MaxAbilityValue);
			abilityButton.ShowProgress (RunnerSprite.GetAbilityRatio(ability));
		}

		private Page BuildAbilityDescriptionPage (ScreenLayer layer, HurdleHeroAbility ability, SuperSubpageButton abilityButton, SuperSubpageButton abilityPointsButton)
		{
			var page = new Page (layer, ability.Name);

			var group = new Group (layer, TaptitudeGame.ZoomUIFont);

			var localAbilityButton = BuildAbilityButton(layer, ability);
			localAbilityButton.HideArrow = true;
			group.AddItem (localAbilityButton);

			var descItem = BuildDescriptionItem(layer, (ability.DescriptionTapAndField == null ? ability.Description : ability.DescriptionTapAndField));
			group.AddItem (descItem);

			page.AddGroup (group);

			var upDownGroup = new Group (layer, TaptitudeGame.ZoomUIFont);

			var localAbilityPointsButton = BuildAbilityPointsButton(layer);
			upDownGroup.AddItem (localAbilityPointsButton);

			var upButton = new SuperSubpageButton(layer, "Increase Ability", TaptitudeGame.ZoomUIFont)
			{
				Icon = new Frame(Content.Load<Texture2D>(@"Icons\HurdleHero\LevelUp")),
				HideArrow = true,
			};
			upButton.Pressed += (s, e) =>
			{
				if (RunnerSprite.AbilityPoints > 0 && ability.Value < RunnerSprite.Abilities.MaxAbilityValue)
				{
					RunnerSprite.IncreaseAbility (ability);

					SetAbilityPointsButtonValues (abilityPointsButton);
					SetAbilityPointsButtonValues (localAbilityPointsButton);
					SetAbilityButtonValues (abilityButton, ability);
					SetAbilityButtonValues (localAbilityButton, ability);
				}
				page.LastFocusItem = null;
				page.HasFocus = true;
			};
			upDownGroup.AddItem (upButton);

			var downButton = new SuperSubpageButton(layer, "Decrease Ability", TaptitudeGame.ZoomUIFont)
			{
				Icon = new Frame(Content.Load<Texture2D>(@"Icons\HurdleHero\LevelDown")),
				HideArrow = true,
			};
			downButton.Pressed += (s, e) =>
			{
				if (ability.Value > 1)
				{
					RunnerSprite.DecreaseAbility (ability);

					SetAbilityPointsButtonValues (abilityPointsButton);
					SetAbilityPointsButtonValues (localAbilityPointsButton);
					SetAbilityButtonValues (abilityButton, ability);
					SetAbilityButtonValues (localAbilityButton, ability);
				}

				page.LastFocusItem = null;
				page.HasFocus = true;
			};
			upDownGroup.AddItem (downButton);

			page.AddGroup (upDownGroup);

			return page;
		}

		private TextFlowItem BuildDescriptionItem(ScreenLayer layer, IEnumerable<string> descs)
		{
			var descXml = new XElement ("Text");
			descXml.SetAttributeValue ("Scale", "0.5");
			descXml.SetAttributeValue ("Color", Color.White);
			descXml.SetAttributeValue ("Font", @"Fonts\TaptitudeZoomUI");

			int i = 0;

			foreach(var desc in descs)
			{
				var localDesc = desc;
				var descText = new XText (localDesc);
				descXml.Add (descText);

				if (i < descs.Count() - 1)
				{
					var newLine = new XElement ("NewLine");
					descXml.Add (newLine);

					newLine = new XElement ("NewLine");
					descXml.Add (newLine);
				}

				i++;
			}
			
			var descItem = new TextFlowItem (layer, descXml);
			return descItem;
		}
	}
}
