using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using TalreRia;
using Taptitude.Crafting;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// Score, loot, upgrades and the end of a level: stars from the descriptor's converter, the
	/// high score kept in TaptitudeGameStorage in the descriptor's sort direction, coins paid
	/// through UpgradeInventoryService and the stat changes recorded by StatsService.
	/// </summary>
	public partial class TaptitudeGameScreen
	{
		private bool _resultsShown;
		private bool _isScoreEnabled;
		private readonly List<GameReward> _upgradeRewards = new List<GameReward>();
		private readonly List<GameReward> _coinRewards = new List<GameReward>();
		private readonly List<GameReward> _statRewards = new List<GameReward>();

		#region Score

		/// <summary>The level's score, in the unit its descriptor converts and ranks.</summary>
		public float Score { get; set; }

		/// <summary>Coins earned in play, paid on top of the star coins when the level ends.</summary>
		public int BonusCoins { get; set; }

		/// <summary>Games set Score from their state here; called every frame and at the end.</summary>
		public virtual void UpdateScore()
		{
		}

		public virtual string GetScoreText()
		{
			return LevelDescriptor.ConvertScore(Score);
		}

		/// <summary>Shows or hides the score display.</summary>
		public bool IsScoreEnabled
		{
			get { return _isScoreEnabled; }
			set
			{
				_isScoreEnabled = value;
				if (ScoreSprite != null && ScoreSprite.Parent == null == value && UpgradeHudLayer != null)
				{
					if (value)
						UpgradeHudLayer.SpriteManager.Root.Children.Add(ScoreSprite);
					else
						ScoreSprite.Parent.Children.Remove(ScoreSprite);
				}
			}
		}

		/// <summary>The score readout at the top right.</summary>
		public ScoreSprite ScoreSprite { get; private set; }

		/// <summary>A line of text under the score for timers and hints.</summary>
		public TextSprite ReasonText { get; private set; }

		/// <summary>Where collected coins fly to.</summary>
		public virtual Vector2 CoinPositionInCameraSpace
		{
			get { return ScoreSprite.Position; }
		}

		/// <summary>Where collected time bonuses fly to.</summary>
		public virtual Vector2 TimePositionInCameraSpace
		{
			get { return ReasonText.Position; }
		}

		private void SetupScoreVisuals()
		{
			var font = Content.Load<SpriteFont>("Fonts\\TaptitudeZoomUI");
			float top = TaptitudeGame.CanUseTop80Pixels() ? 30f : 110f;

			ScoreSprite = new ScoreSprite(Content, font)
			{
				Position = new Vector2(TAPTITUDE_SCREEN_WIDTH - 100f, top),
				TextColor = LevelDescriptor.Theme.CircleColor
			};
			ScoreSprite._text.DropShadow = new Vector2(2, 2);
			UpgradeHudLayer.SpriteManager.Root.Children.Add(ScoreSprite);

			ReasonText = new TextSprite(font)
			{
				Position = new Vector2(TAPTITUDE_SCREEN_WIDTH - 100f, top + 40f),
				Scale = new Vector2(0.6f),
				Color = LevelDescriptor.Theme.SecondaryCircleColor,
				DropShadow = new Vector2(2, 2),
				Text = ""
			};
			UpgradeHudLayer.SpriteManager.Root.Children.Add(ReasonText);
		}

		private void UpdateScoreText()
		{
			if (ScoreSprite != null && IsScoreEnabled)
				ScoreSprite.Text = GetScoreText();
		}

		/// <summary>Top of the hud row, below the ad strip when the top of the screen is not ours.</summary>
		public float GetDefaultHudTopMargin()
		{
			return TaptitudeGame.CanUseTop80Pixels() ? 10f : 90f;
		}

		/// <summary>Places the upgrade hud; games with other layouts move it.</summary>
		protected virtual void SetUpgradeHudMargin()
		{
			UpgradeHud.Margin = new Thickness(10f, GetDefaultHudTopMargin(), 0f, 0f);
		}

		#endregion

		#region Upgrades

		/// <summary>The row of upgrade buttons over the game.</summary>
		public UpgradeHud UpgradeHud { get; private set; }

		/// <summary>Upgrades turned on for this level, by serialize name.</summary>
		public Dictionary<string, Upgrade> EnabledUpgrades { get; private set; }

		/// <summary>
		/// Per upgrade, whether it shows on the hud regardless of its own IsUpgradeHudVisible.
		/// </summary>
		protected Dictionary<Upgrade, bool> UpgradeHUDOverrides { get; set; }

		/// <summary>
		/// Reads which upgrades are enabled for this level and rebuilds the hud from them.
		/// </summary>
		public virtual void ResetUpgrades(UpgradeInventoryService inventory)
		{
			RefreshUpgrades(inventory);
		}

		/// <summary>Rebuilds the hud after an upgrade was used, bought or awarded in play.</summary>
		protected void OnUpgradeStateChanged(object sender, EventArgs e)
		{
			RefreshUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));
		}

		private void RefreshUpgrades(UpgradeInventoryService inventory)
		{
			EnabledUpgrades = new Dictionary<string, Upgrade>();
			if (inventory == null)
				return;

			UpgradeHud.ClearUpgrades();
			foreach (var upgrade in inventory.Upgrades)
			{
				if (!upgrade.IsVisible(LevelDescriptor.ID))
					continue;

				var state = upgrade.GetUpgradeState(LevelDescriptor.ID);
				if (!state.IsPurchased)
					continue;

				if (state.IsEnabled)
					EnabledUpgrades[upgrade.SerializeName] = upgrade;

				bool onHud = upgrade.IsUpgradeHudVisible;
				bool overridden;
				if (UpgradeHUDOverrides != null && UpgradeHUDOverrides.TryGetValue(upgrade, out overridden))
					onHud = overridden;

				if (onHud && (state.IsEnabled || upgrade.IsConsumable))
				{
					string text = upgrade.IsConsumable ? state.Quantity.ToString() : "";
					UpgradeHud.AddUpgrade(upgrade, state.IsEnabled && (!upgrade.IsConsumable || state.Quantity > 0), text);
				}
			}
		}

		/// <summary>A hud upgrade was pressed.</summary>
		protected virtual void OnUpgradeSelected(Upgrade upgrade)
		{
		}

		/// <summary>The hud's inventory button was pressed: the pause menu opens on the upgrades.</summary>
		protected virtual void OnInventorySelected()
		{
			if (!IsComplete && !IsPaused)
				ShowPauseMenu(true);
		}

		/// <summary>Awards the upgrade a loot carried and lists it among this level's rewards.</summary>
		public void CollectUpgradeReward(UpgradeLoot loot)
		{
			if (loot != null && loot.Upgrade != null)
				CollectUpgradeReward(loot.Upgrade, 1);
		}

		/// <summary>Awards quantity of an upgrade for this level and lists it among the rewards.</summary>
		public void CollectUpgradeReward(Upgrade upgrade, int quantity)
		{
			if (upgrade == null || quantity <= 0)
				return;

			upgrade.TryAward(LevelDescriptor.ID, quantity);

			var existing = _upgradeRewards.OfType<UpgradeGameReward>().FirstOrDefault(r => r.Upgrade == upgrade);
			if (existing != null)
			{
				existing.Count += quantity;
			}
			else
			{
				_upgradeRewards.Add(new UpgradeGameReward(new Frame(TaptitudeGame.Content.Load<Texture2D>(upgrade.IconPath)), quantity, upgrade.DisplayName)
				{
					Upgrade = upgrade
				});
			}

			TaptitudeGame.MostRecentUpgrades = _upgradeRewards.OfType<UpgradeGameReward>().Select(r => r.Upgrade).ToList();
			RefreshUpgrades(ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame));
		}

		/// <summary>Unlocks a recipe and lists it among this level's rewards.</summary>
		public void CollectRecipeReward(Recipe recipe)
		{
			if (recipe == null)
				return;

			ServiceCache<CraftingService>.Get(TaptitudeGame).RecipeBook.UnlockRecipe(recipe.ID);
			if (!_upgradeRewards.OfType<RecipeGameReward>().Any(r => r.Recipe == recipe))
				_upgradeRewards.Add(new RecipeGameReward(recipe));
		}

		#endregion

		#region Loot

		/// <summary>Called when a loot reached its target; games add its value.</summary>
		public virtual void OnLootCollected(Loot loot)
		{
		}

		#endregion

		#region End of the level

		/// <summary>True once the level has ended; set by OnLevelComplete.</summary>
		public bool IsComplete { get; private set; }

		/// <summary>Seconds between the end of play and the results page.</summary>
		public float FinishTransitionLength { get; protected set; }

		/// <summary>The level complete page offers "End Game" instead of "Retry".</summary>
		public bool UseEndGameInsteadOfRetry { get; set; }

		/// <summary>Stars this play added over the level's previous best.</summary>
		public int NewStarsEarned { get; private set; }

		/// <summary>
		/// Ends the level once: takes the final score, and after FinishTransitionLength pays the
		/// rewards, stores the high score and shows the results.
		/// </summary>
		public virtual void OnLevelComplete()
		{
			if (IsComplete)
				return;

			UpdateScore();
			UpdateScoreText();
			IsComplete = true;
			UpgradeHudHandledInput = false;

			new Timer(ClockManager, FinishTransitionLength, true, (s, e) => FinishLevel());
		}

		/// <summary>
		/// Games that offer "End Game" finish here when it is pressed.
		/// </summary>
		public virtual void EndGame()
		{
			OnLevelComplete();
		}

		private void FinishLevel()
		{
			var game = TaptitudeGame;
			var storage = ServiceCache<TaptitudeGameStorage>.Get(game);
			var inventory = ServiceCache<UpgradeInventoryService>.Get(game);
			var stats = ServiceCache<StatsService>.Get(game);
			string id = LevelDescriptor.ID;

			// Stars and high score, ranked in the level's sort direction; -1 is "no score yet".
			float oldHigh = storage.GetHighScore(id);
			int oldStars = LevelDescriptor.ScoreToStars(oldHigh);
			int stars = LevelDescriptor.ScoreToStars(Score);
			bool better = oldHigh < 0f && Score >= 0f
				|| (LevelDescriptor.SortDirection == SortDirection.Ascending ? Score >= 0f && Score < oldHigh : Score > oldHigh);
			if (better)
				game.SetHighScore(id, Score);
			NewStarsEarned = Math.Max(0, stars - oldStars);

			// Coins: every star of this play, more with Star Power, times the game of the day or
			// hour bonus, a one-time reward for reaching five stars, and the coins earned in play.
			int coinsPerStar = inventory.IsUpgradeEnabled("StarPower", id) ? game.StarPowerMultiplier : game.CoinsPerStar;
			long starCoins = (long)stars * coinsPerStar;
			if (game.LevelManager.GameOfTheHour == LevelDescriptor)
				starCoins *= game.GameOfTheHourMultiplier;
			else if (game.LevelManager.GameOfTheDay == LevelDescriptor)
				starCoins *= game.GameOfTheDayMultiplier;

			var coinIcon = new Frame(game.Content.Load<Texture2D>("Icons\\coin"));
			if (starCoins > 0)
				_coinRewards.Add(new GameReward(coinIcon, starCoins, stars + " star" + (stars == 1 ? "" : "s")));
			if (oldStars < 5 && stars == 5)
				_coinRewards.Add(new GameReward(coinIcon, game.AllStarCoinReward, "All stars!"));
			if (BonusCoins != 0)
				_coinRewards.Add(new GameReward(coinIcon, BonusCoins, "Bonus coins"));
			inventory.AddCoins(_coinRewards.Sum(r => r.Count));

			// Stats: the leaderboard best, and what this play changed.
			if (stats != null)
			{
				stats.SetLeaderboardScore(id, Score);
				var deltas = stats.EndRecordStatDeltas();
				if (deltas != null)
				{
					foreach (var delta in deltas)
						_statRewards.Add(new StatGameReward(delta.Key, delta.Value));
				}
				stats.UploadLeaderboardStats();
			}

			bool autoSubmit = inventory.IsUpgradeEnabled("AutoSubmit", id) && !string.IsNullOrEmpty(storage.LastLeaderboardName);
			if (autoSubmit && Score >= 0f)
				SubmitLeaderboardEntry(canceled => { });

			game.FlushStorage(false);
			ShowResults(!autoSubmit);
		}

		private void ShowResults(bool showSubmit)
		{
			// A menu still open (pause, game dialog) is replaced by the results.
			BeginShowZoomUI();
			var builder = TaptitudeGame.ZoomUiBuilder;
			ZoomUI.PushPage(builder.BuildLevelCompletePage(OverlayLayer, this, showSubmit, false, UseEndGameInsteadOfRetry, ZoomUI, this));
			ZoomUI.PushPage(builder.BuildResultsPage(OverlayLayer, this, ZoomUI, this));
			_resultsShown = true;
			IsPaused = false;
			FinishShowZoomUI();
		}

		/// <summary>The rewards of this play, one group per kind, for the results page.</summary>
		public IEnumerable<GameRewardGroup> GetRewardGroups()
		{
			if (_coinRewards.Count > 0)
				yield return new GameRewardGroup() { Text = "Coins", Rewards = _coinRewards };
			if (_upgradeRewards.Count > 0)
				yield return new GameRewardGroup() { Text = "Upgrades", Rewards = _upgradeRewards };
			if (_statRewards.Count > 0)
				yield return new GameRewardGroup() { Text = "Stats", Rewards = _statRewards };
		}

		/// <summary>
		/// Adds this score under the player's leaderboard name to the level's local table (kept
		/// sorted in the level's direction) and to the online leaderboard stats. The callback
		/// gets true when there was no name to submit under; like the other answer, it comes on a
		/// later update, after this call has returned.
		/// </summary>
		public void SubmitLeaderboardEntry(Action<bool> onComplete)
		{
			var game = TaptitudeGame;
			string name = ServiceCache<TaptitudeGameStorage>.Get(game).LastLeaderboardName;
			if (string.IsNullOrEmpty(name))
			{
				if (onComplete != null)
					game.SynchronizationContext.Post(state => onComplete(true), null);
				return;
			}

			float score = Score;
			LevelDescriptor.GetLocalLeaderboardAsync(game, results =>
			{
				var table = new LeaderboardEntries();
				foreach (var r in results)
					table.Entries.Add(new LeaderboardEntry() { Username = r.Username, Score = r.Score, Date = r.Date });
				table.Entries.Add(new LeaderboardEntry() { Username = name, Score = score, Date = DateTime.Now });

				table.Entries = (LevelDescriptor.SortDirection == SortDirection.Ascending
					? table.Entries.OrderBy(en => en.Score)
					: table.Entries.OrderByDescending(en => en.Score)).Take(LocalLeaderboardSize).ToList();
				table.TotalAvailable = table.Entries.Count;
				LevelDescriptor.SaveLocalLeaderboardAsync(game, table);

				var stats = ServiceCache<StatsService>.Get(game);
				if (stats != null)
				{
					stats.SetLeaderboardScore(LevelDescriptor.ID, score);
					stats.UploadLeaderboardStats();
				}

				if (onComplete != null)
					onComplete(false);
			});
		}

		private const int LocalLeaderboardSize = 10;

		#endregion
	}
}
