/*
 * Builds the zoom-UI pages and buttons for leaderboards, level selection, level completion and
 * post-game results. The stat leaderboard page is returned at once with placeholder rows; a
 * service callback later parses the JSON reply and rebuilds the rows through
 * UpdateGroupWithEntries, which attaches icons and name effects animated on the given
 * ClockManager. The leaderboards button and level buttons build their subpages only when pressed,
 * so each press creates a fresh page. The level-complete page wires retry or end-game, score
 * submission behind a sign-in check, leaderboards, choose-game and resume. Shared builder state is
 * read from _leaderboardStats for hotness and written to _lastLevelSelectOffsetY when a level
 * button is pressed.
 */
using System;
using System.Collections.Generic;
using Taptitude.Stats;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using TalreRia;
using MiveNix.Animation;
using Taptitude.Descriptors;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Newtonsoft.Json.Linq;
using Microsoft.Xna.Framework.Content;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using ServiceBus;

namespace Taptitude.Layout
{
	public partial class TaptitudeZoomUIBuilder
	{
		/// <summary>
		/// Returns the page before any data arrives; the leaderboard group is filled later by the
		/// service callback, which replaces the placeholder rows in place.
		/// </summary>
		public Page BuildStatLeaderboardPage(ScreenLayer layer, Stat stat, ClockManager clockManager)
		{
			Page leaderboardsPage = new Page(layer, "Stat Leaderboard");
			Group leaderboardsGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			leaderboardsGroup.Text = stat.DisplayName;
			// UpdateGroupWithEntries later removes exactly numToShow items from the front of the
			// group, so the group must hold these numToShow placeholders when the callback runs.
			// The request below passes its own literal 25, and every returned entry is displayed
			// even past numToShow.
			int numToShow = 25;
			int i;
			for (i = 0; i < numToShow; i++)
			{
				LeaderboardZoomUIItem leaderboardItem = new LeaderboardZoomUIItem(layer, TaptitudeGame.ZoomUIFont, TaptitudeGame.Content);
				// Only the first placeholder row reads "Loading..."; the other 24 show "...".
				leaderboardItem.Score = ((i == 0) ? "Loading..." : "...");
				leaderboardItem.Name = "...";
				leaderboardsGroup.AddItem(leaderboardItem);
			}

			TaptitudeGame.ServiceBus.Get<StatLeaderboardService>().GetStats(stat.SerializeName, 25,
				DateTime.MinValue, true, (JContainer j) =>
				{
					// A reply counts as usable only when it is non-null, has no "Error" key and is
					// a JObject. Any other reply rebuilds the group from an empty list, which
					// yields 25 numbered "..." rows.
					if (j != null && j["Error"] == null && j is JObject)
					{
						// A missing "Results" key gives null, which
						// GetServiceBusLeaderboardResults turns into an empty list. A "Results"
						// value that is not an array makes this explicit cast throw.
						JArray ja = (JArray)(j as JObject)["Results"];
						List<ServiceBusLeaderboardResult> entries =
							GetServiceBusLeaderboardResults(ja);

						UpdateGroupWithEntries(layer, delegate(float s)
						{
							return stat.UploadedValueToTextConverter(s);
						}, clockManager, leaderboardsGroup, numToShow, entries);
					}
					else
					{
						UpdateGroupWithEntries(layer, delegate(float s)
						{
							return stat.UploadedValueToTextConverter(s);
						}, clockManager, leaderboardsGroup, numToShow, new List<ServiceBusLeaderboardResult>());
					}
				});

			leaderboardsPage.AddGroup(leaderboardsGroup);
			return leaderboardsPage;
		}

		/// <summary>
		/// Converts a JSON array into leaderboard results in their original order. Tokens that are
		/// not objects, and objects for which FromJson returns null, are dropped. A null array
		/// gives an empty list.
		/// </summary>
		public List<ServiceBusLeaderboardResult> GetServiceBusLeaderboardResults(JArray ja)
		{
			List<ServiceBusLeaderboardResult> entries = new List<ServiceBusLeaderboardResult>();
			if (ja != null)
			{
				foreach (JToken jr in ja)
				{
					JObject jo = jr as JObject;
					if (jo != null)
					{
						ServiceBusLeaderboardResult entry =
							ServiceBusLeaderboardResult.FromJson(jo);
						if (entry != null)
						{
							entries.Add(entry);
						}
					}
				}
			}

			return entries;
		}

		/// <summary>
		/// Replaces the numToShow placeholder rows with one row per entry, then pads the group back
		/// up to numToShow with numbered "..." rows. The method does nothing when the group is not
		/// attached to a page that has a ZoomUI.
		/// </summary>
		private void UpdateGroupWithEntries(ScreenLayer layer, Func<float, string> convertScore,
			ClockManager clockManager, Group group, int numToShow, List<ServiceBusLeaderboardResult> entries)
		{
			if (group.Page != null && group.Page.ZoomUI != null)
			{
				group.HasFocus = true;
				for (int i = 0; i < numToShow; i++)
				{
					// Index 0 is removed each time, so the first numToShow items of the group are
					// removed in order.
					group.RemoveItem(group.ItemAtIndex(0));
				}

				bool hasFocus = false;
				int displayedCount = 0;
				foreach (ServiceBusLeaderboardResult result in entries)
				{
					string username = result.Username;
					float score = result.Score;
					DateTime date = result.Date;
					// DateTime.ToLocalTime treats an Unspecified kind as UTC and leaves a Local
					// kind unchanged.
					date = date.ToLocalTime();
					string effect = result.Effect;
					int icon = result.Icon;
					int textEffect = result.TextEffect;

					LeaderboardZoomUIItem leaderboardItem;
					// ItemNumber is the 1-based rank in the order the entries arrived, so the
					// third entry is numbered 3.
					leaderboardItem = new LeaderboardZoomUIItem(layer, TaptitudeGame.ZoomUIFont,
						TaptitudeGame.Content)
					{
						Date = date,
						Score = convertScore(score),
						ItemNumber = displayedCount + 1
					};
					leaderboardItem.NameColor = TaptitudeGame.LevelManager.GameReleaseDescriptor.AccentColor;
					// The name is fitted to a width of 400 when the item is hot and 450 otherwise.
					leaderboardItem.Name = SanitizeText(username,
						leaderboardItem.IsHot ? 400f : 450f, TaptitudeGame.ZoomUIFont);
					// The numeric text effect is applied first and the string effect second. When
					// both are present, both animations run, and the later call sets NameColor
					// last.
					ApplyIconAndEffect(icon, textEffect, leaderboardItem, clockManager, layer.Screen.Content);
					if (!string.IsNullOrEmpty(effect))
					{
						ApplyEffect(effect, leaderboardItem, clockManager);
					}

					group.AddItem(leaderboardItem);
					displayedCount += 1;
					if (!hasFocus)
					{
						leaderboardItem.HasFocus = true;
					}
				}

				// Pads the group after short replies. For example, with 7 entries this adds rows
				// numbered 8 through 25; with 25 or more entries the loop does not run.
				for (int i = displayedCount; i < numToShow; i++)
				{
					LeaderboardZoomUIItem leaderboardItem = new LeaderboardZoomUIItem(layer, TaptitudeGame.ZoomUIFont,
						TaptitudeGame.Content);
					leaderboardItem.Score = "...";
					leaderboardItem.Name = "...";
					leaderboardItem.ItemNumber = i + 1;

					group.AddItem(leaderboardItem);
					if (!hasFocus)
					{
						leaderboardItem.HasFocus = true;
					}
				}
			}
		}

		/// <summary>
		/// No icon is set when IconManager has no descriptor for the index or the descriptor's path
		/// is empty. A textEffect of 2 applies the gold effect, 1 applies the creator effect, and
		/// any other value adds no effect.
		/// </summary>
		private void ApplyIconAndEffect(int icon, int textEffect, LeaderboardZoomUIItem item,
			ClockManager clockManager, ContentManager content)
		{
			IconDescriptor iconDescr = TaptitudeGame.IconManager[icon];
			string iconPath = (iconDescr == null) ? null : iconDescr.IconPath;
			if (!string.IsNullOrEmpty(iconPath))
			{
				item.Icon = new Frame(content.Load<Texture2D>(iconPath));
			}

			switch (textEffect)
			{
				case 2:
					ApplyGoldEffect(item, clockManager);
					break;
				case 1:
					ApplyCreatorEffect(item, clockManager);
					break;
			}
		}

		/// <summary>
		/// "Gold" leaves the empty branch and reaches ApplyGoldEffect after it. "Creator" applies
		/// the creator effect and returns. Any other string changes nothing.
		/// </summary>
		private void ApplyEffect(string effect, LeaderboardZoomUIItem item, ClockManager clockManager)
		{
			if (effect != null)
			{
				string text;
				if ((text = effect) != null && text == "Gold")
				{
				}
				else
				{
					if ((text = effect) != null && text == "Creator")
					{
						ApplyCreatorEffect(item, clockManager);
					}
					return;
				}
				ApplyGoldEffect(item, clockManager);
			}
		}

		private void ApplyGoldEffect(LeaderboardZoomUIItem item, ClockManager clockManager)
		{
			item.NameColor = Color.Gold;
			item.Name = item.Name;

			// Each name sprite pulses between its scale and 1.25 times that scale, every pulse
			// lasting 0.5 with auto-reverse, repeated 50 times. The start is staggered by 0.1 per
			// sprite, so a five-letter name starts its pulses at 0, 0.1, 0.2, 0.3 and 0.4, which
			// produces a wave across the name.
			float beginOffset = 0f;
			foreach (TextSprite sprite in item.NameSprites)
			{
				Vector2FromToAnimation anim = new Vector2FromToAnimation(clockManager);
				anim.From = sprite.Scale;
				anim.To = sprite.Scale * 1.25f;
				anim.Duration = 0.5;
				anim.AutoReverse = true;
				anim.RepeatCount = 50;
				anim.BeginOffset = (double)beginOffset;
				// Each loop iteration has its own sprite variable, so each delegate scales only
				// the sprite it was created for.
				anim.Apply = delegate(Vector2 v)
				{
					sprite.Scale = v;
				};
				anim.Start();

				beginOffset = beginOffset + 0.1f;
			}
		}

		private void ApplyCreatorEffect(LeaderboardZoomUIItem item, ClockManager clockManager)
		{
			item.NameColor = Color.SlateGray;
			item.Name = item.Name;

			// The sprites alternate phase instead of being staggered. Even-position sprites grow
			// from their scale to 1.25 times it, while odd-position sprites shrink from 1.25 times
			// back to their scale, all starting together.
			bool flip = true;
			foreach (TextSprite sprite in item.NameSprites)
			{
				Vector2FromToAnimation anim = new Vector2FromToAnimation(clockManager);
				anim.From = (flip ? sprite.Scale : sprite.Scale * 1.25f);
				anim.To = (flip ? (sprite.Scale * 1.25f) : sprite.Scale);
				anim.Duration = 0.5;
				anim.AutoReverse = true;
				anim.RepeatCount = 50;
				anim.Apply = delegate(Vector2 v)
				{
					sprite.Scale = v;
				};
				anim.Start();

				flip = !flip;
			}
		}

		/// <summary>
		/// The button's hotness is copied from _leaderboardStats only when that map exists and
		/// holds the level ID. Each leaderboard subpage is rebuilt on every press of its button.
		/// </summary>
		public ItemBase BuildLeaderboardsButton(ScreenLayer layer, VolumeDescriptor volume, LevelDescriptor lvl)
		{
			ClockManager clockManager = layer.Screen.ClockManager;

			string ID = lvl.ID;

			HotnessStarHolderZoomUIButton leaderboardsButton =
				new HotnessStarHolderZoomUIButton(layer, "Leaderboards", TaptitudeGame.ZoomUIFont, default(Frame),
					TaptitudeGame.Content);
			leaderboardsButton.Height *= 1.75f;
			leaderboardsButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\leaderboards"));

			if (_leaderboardStats != null && _leaderboardStats.ContainsKey(ID))
			{
				leaderboardsButton.Hotness = _leaderboardStats[ID].Hotness;
			}

			Page leaderboardsPage = new Page(layer, "Leaderboards");

			Group localGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			localGroup.Text = "Local";

			SubPageButton localLeaderboard = new SubPageButton(layer, "My Device", TaptitudeGame.ZoomUIFont);
			localLeaderboard.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\local"));
			localLeaderboard.Pressed += delegate(object s, EventArgs e)
				{
					localLeaderboard.SubPage = BuildLeaderboardPage(layer, lvl, LeaderboardPageType.Local, clockManager);
				};
			localGroup.AddItem(localLeaderboard);

			Group onlineGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			onlineGroup.Text = "Online";

			SubPageButton realtimeLeaderboard = new SubPageButton(layer, "Realtime", TaptitudeGame.ZoomUIFont);
			realtimeLeaderboard.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\hot"));
			realtimeLeaderboard.Pressed += delegate(object s, EventArgs e)
				{
					realtimeLeaderboard.SubPage = BuildLeaderboardPage(layer, lvl, LeaderboardPageType.Realtime, clockManager);
				};
			onlineGroup.AddItem(realtimeLeaderboard);

			SubPageButton weeklyLeaderboard = new SubPageButton(layer, "Weekly", TaptitudeGame.ZoomUIFont);
			weeklyLeaderboard.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\weekly"));
			weeklyLeaderboard.Pressed += delegate(object s, EventArgs e)
				{
					weeklyLeaderboard.SubPage = BuildLeaderboardPage(layer, lvl, LeaderboardPageType.Weekly, clockManager);
				};
			onlineGroup.AddItem(weeklyLeaderboard);

			SubPageButton worldLeaderboard = new SubPageButton(layer, "World", TaptitudeGame.ZoomUIFont);
			worldLeaderboard.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\world"));
			worldLeaderboard.Pressed += delegate(object s, EventArgs e)
				{
					worldLeaderboard.SubPage = BuildLeaderboardPage(layer, lvl, LeaderboardPageType.World, clockManager);
				};
			onlineGroup.AddItem(worldLeaderboard);

			leaderboardsPage.AddGroup(localGroup);
			leaderboardsPage.AddGroup(onlineGroup);

			// Selection highlight and selected text both use the level theme's circle color.
			leaderboardsPage.SelectedColor = leaderboardsPage.SelectedTextColor = lvl.Theme.CircleColor;

			leaderboardsButton.SubPage = leaderboardsPage;
			return leaderboardsButton;
		}

		/// <summary>
		/// Stars come from the stored high score for the level ID. A locked level keeps its press
		/// handler, but its icon is drawn at half alpha with a lock overlay, and the locked flag is
		/// passed on to BuildLevelPage.
		/// </summary>
		public ItemBase BuildLevelButton(ScreenLayer layer, VolumeDescriptor volume,
			LevelDescriptor lvl, bool locked, ZoomUIParser parser,
			object parsingContext)
		{
			Frame overlay = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + lvl.ID));
			HotnessStarHolderZoomUIButton button = new HotnessStarHolderZoomUIButton(layer, lvl.Name, TaptitudeGame.ZoomUIFont,
				StarIcon, TaptitudeGame.Content)
			{
				Tag = lvl,
				Icon = overlay,
				Stars = lvl.ScoreToStars(TaptitudeGame.GetHighScore(lvl.ID)),
				StaticLayout = true
			};

			if (locked)
			{
				button.IconColor = Color.White * 0.5f;
				button.SetOverlayIconImage(new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\lock")));
			}

			button.Pressed += delegate(object s, EventArgs e)
				{
					button.SubPage = BuildLevelPage(layer, volume, lvl, locked, parser, parsingContext);
					// The level-select scroll position is saved for later use, except for the
					// "taptitude_retired" volume or when the button is not on a page.
					if (volume.ID != "taptitude_retired" && button.Group != null && button.Group.Page != null)
						_lastLevelSelectOffsetY = button.Group.Page.ScrollOffsetY;
				};

			return button;
		}

		public Page BuildLevelCompletePage(ScreenLayer layer, TaptitudeGameScreen screen,
			bool showSubmit, bool showResume, bool endInsteadOfRetry, ZoomUI zoomUI, object parsingContext)
		{
			ZoomUIParser parser = zoomUI.Parser;

			Page levelCompletePage = new Page(layer, screen.GetName());

			VolumeDescriptor foundVol = FindVolumeDescriptor(screen.LevelDescriptor);

			zoomUI.SelectedColor = zoomUI.SelectedTextColor = screen.LevelDescriptor.Theme.CircleColor;

			Group retryGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

			SuperSubpageButton retryButton = new SuperSubpageButton(layer, "Retry", TaptitudeGame.ZoomUIFont);
			retryButton.HideArrow = true;
			retryButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + screen.LevelDescriptor.ID));
			// For "End Game" the scale is divided back out, which leaves the text at its original
			// scale to make room for the extra value line.
			retryButton.TextScale *= 1.75f;
			if (endInsteadOfRetry)
			{
				retryButton.TextScale /= 1.75f;
				retryButton.Text = "End Game";
				retryButton.SetValue1("finish playing and submit your score");
			}

			retryGroup.AddItem(retryButton);

			SubPageButton moreOptionsButton = BuildUpgradeOptionsButton(layer, screen.LevelDescriptor,
				zoomUI.Parser, parsingContext);
			retryGroup.AddItem(moreOptionsButton);

			levelCompletePage.AddGroup(retryGroup);

			Group leaderboardGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			levelCompletePage.AddGroup(leaderboardGroup);

			ItemBase statsItem = BuildStatsButton(layer, screen.LevelDescriptor.ID, parser, parsingContext);
			if (statsItem != null)
			{
				leaderboardGroup.AddItem(statsItem);
			}

			// The button is added to the group near the end of this method, so it appears after
			// the stats and submit items.
			SubPageButton leaderboardsButton = BuildLeaderboardsButton(layer, foundVol, screen.LevelDescriptor) as SubPageButton;
			if (showSubmit && screen.Score >= 0)
			{
				SubPageButton submitScore = new SubPageButton(layer, "Submit:   " + screen.GetScoreText(), TaptitudeGame.ZoomUIFont);
				submitScore.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\submit"));
				submitScore.Height *= 1.75f;
				submitScore.TextScale *= 1.75f;

				// The submitted flag is shared by the closures below. It blocks a second
				// submission once the name page callback has run, and a cancelled submission
				// resets it so the player can try again.
				bool submitted = (screen.Score == -1f);
				Action doSubmitUI = delegate
					{
						submitScore.SubPage = BuildSetLeaderboardNamePage(layer, delegate(KeyboardSprite s)
							{
								if (!submitted)
								{
									TaptitudeGameScreen taptitudeGameScreen = screen;
									taptitudeGameScreen.SubmitLeaderboardEntry((bool canceled) =>
										{
											// After the submission finishes, focus returns to the
											// zoom UI. A completed submission removes the submit
											// button, so it cannot be pressed again.
											leaderboardGroup.Page.LastFocusItem = null;
											leaderboardGroup.Page.ZoomUI.HasFocus = true;
											if (!canceled)
											{
												leaderboardGroup.RemoveItem(submitScore);
											}
											else
											{
												submitted = false;
											}
										});
								}

								// This runs whether or not a submission was started on this call.
								submitted = true;
							}, true);
					};

				submitScore.Pressed += delegate(object s, EventArgs e)
					{
						// Signed-in players go straight to the name entry page. Everyone else gets
						// a sign-in page whose completion callback does nothing.
						if (ServiceCache<PlatformServices>.Get(TaptitudeGame).AuthManager.IsSignedIn)
						{
							doSubmitUI();
						}
						else
						{
							submitScore.SubPage = BuildSignInPage(layer,
								new string[1] { "You must be signed in to submit your score to the leaderboard." }, delegate
								{
								});
						}
					};

				leaderboardGroup.AddItem(submitScore);
			}

			Group buttonsGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

			ItemBase chooseLevelButton = BuildChooseGameButton(layer, screen);

			buttonsGroup.AddItem(chooseLevelButton);

			if (showResume)
			{
				ZoomUIButton click = new ZoomUIButton(layer, "Resume Playing", TaptitudeGame.ZoomUIFont);
				click.Height *= 1.75f;
				click.TextScale *= 1.75f;
				click.PressSoundDisabled = true;
				click.Pressed += delegate(object s, EventArgs e)
				{
					zoomUI.HandleBackPressed();
				};

				buttonsGroup.AddItem(click);
			}

			levelCompletePage.AddGroup(buttonsGroup);

			leaderboardGroup.AddItem(leaderboardsButton);

			// In end-game mode, retry first backs out of the zoom UI and then ends the game.
			// Otherwise it exits to the retry screen.
			if (endInsteadOfRetry)
			{
				retryButton.Pressed += delegate(object s, EventArgs e)
				{
					zoomUI.HandleBackPressed();
					screen.EndGame();
				};
			}
			else
			{
				retryButton.Pressed += delegate(object s, EventArgs e)
				{
					screen.ExitToRetryScreen();
				};
			}

			return levelCompletePage;
		}

		public ItemBase BuildChooseGameButton(ScreenLayer layer, Screen screen)
		{
			ZoomUIButton chooseLevelButton = new ZoomUIButton(layer, "Choose Game", TaptitudeGame.ZoomUIFont);
			chooseLevelButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\quit"));
			chooseLevelButton.Height *= 1.75f;
			// Clears ShowCurrentLevelInMainMenu before requesting the exit, so the new main menu
			// screen is built with that flag off.
			chooseLevelButton.Pressed += delegate(object s, EventArgs e)
			{
				TaptitudeGame.LevelManager.ShowCurrentLevelInMainMenu = false;
				screen.RequestExit(new ExitRequestEventArgs(new TaptitudeMainMenuScreen(screen.ScreenManager, TaptitudeGame.LevelManager)));
			};

			return chooseLevelButton;
		}

		/// <summary>
		/// The scale multiplies the height, text scale and star size, and the stars animate in on
		/// the layer's clock. Tapping the button opens the star-scores page for the level.
		/// </summary>
		public StarHolderZoomUIButton BuildScoreButton(ScreenLayer layer, TaptitudeGameScreen screen, float scale)
		{
			Frame starIcon = StarIcon;
			StarHolderZoomUIButton starButton = new StarHolderZoomUIButton(layer,
				screen.GetScoreText(), TaptitudeGame.ZoomUIFont, starIcon)
			{
				Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\" + screen.LevelDescriptor.ID)),
				StaticLayout = true,
				Stars = screen.LevelDescriptor.ScoreToStars(screen.Score),
				SubPage = BuildStarScoresPage(layer, screen.LevelDescriptor)
			};
			starButton.Height *= scale;
			starButton.TextScale *= scale;
			starButton.StarWidth *= scale;
			starButton.StarHeight *= scale;
			starButton.AnimateStarsIn(layer.Screen.ClockManager);
			return starButton;
		}

		public Page BuildResultsPage(ScreenLayer layer, TaptitudeGameScreen screen, ZoomUI zoomUI, object parsingContext)
		{
			Page resultsPage = new Page(layer, "Results");

			Group group = new Group(layer, TaptitudeGame.ZoomUIFont);

			StarHolderZoomUIButton starButton = BuildScoreButton(layer, screen, 1.5f);

			group.AddItem(starButton);

			if (screen.NewStarsEarned > 0)
			{
				int totalStars = TaptitudeGame.CurrentStars;
				foreach (VolumeDescriptor descriptor in TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes)
				{
					// Lists volumes whose star requirement was crossed by this game: the
					// requirement must be at most the current total and greater than the total
					// before the new stars. For example, with 30 stars after earning 4,
					// requirements 27 through 30 qualify, so 28 shows while 26 does not. Volumes
					// already unlocked by credits are skipped.
					if (!(descriptor.StarRequirement > totalStars) &&
					    !(descriptor.StarRequirement <= totalStars - screen.NewStarsEarned) &&
						!IsVolumeUnlockedByCredits(descriptor))
					{
						group.AddItem(new ZoomUIButton(layer, "Unlocked " + descriptor.Name + "!", TaptitudeGame.ZoomUIFont)
						{
							Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\unlock"))
						});
					}
				}
			}

			Group thanksGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
			ZoomUIButton continueButton = new ZoomUIButton(layer, "Continue", TaptitudeGame.ZoomUIFont);
			continueButton.Icon = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\quit"));
			continueButton.PressSoundDisabled = true;
			continueButton.Height *= 1.75f;
			continueButton.TextScale *= 1.75f;
			continueButton.Pressed += delegate(object s, EventArgs e)
			{
				zoomUI.HandleBackPressed();
			};

			thanksGroup.AddItem(continueButton);

			// The continue group is added before the score group, so Continue appears above the
			// results, and reward groups follow in the order GetRewardGroups returns them.
			resultsPage.AddGroup(thanksGroup);
			resultsPage.AddGroup(group);

			foreach (GameRewardGroup rewardGroup in screen.GetRewardGroups())
			{
				Group newGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
				newGroup.Text = rewardGroup.Text;
				resultsPage.AddGroup(newGroup);
				CreateRewardButtons(zoomUI, newGroup, rewardGroup.Rewards);
			}

			return resultsPage;
		}
	}
}
