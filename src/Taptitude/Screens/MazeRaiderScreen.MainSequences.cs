using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Physics;
using MiveNix.Screens;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Sprites;
using SelsaVik;
using SelsaVik.UI;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public partial class MazeRaiderScreen : TaptitudeGameScreen
	{
		#region Methods

		public IEnumerable<IOperation> MainOperationSequence()
		{
			// The delegate is created on the first pass only and reused for every later maze load.
			Action action = null;
			var platformServices = ServiceCache<PlatformServices>.Get(TaptitudeGame);

			while (!IsComplete)
			{
				// The flag is cleared before the async load starts. The delegate sets it again
				// only after LoadMazeSetup finishes, and CheckForRoundEndSequence only loops while
				// it is set.
				_isCurrentMazeLoaded = false;
				ClearSprites(true);

				if (action == null)
				{
					action = delegate()
					{
						// When we're all done, load the maze setup thus allowing the game to resume
						LoadCurrentMaze();
						_isCurrentMazeLoaded = true;
					};
				}

				platformServices.StartAsyncOperation(action);

				yield return BasicOps.SubSequence(LoadingScreen());

				// On a warp back into the same level the level title is not shown again.
				if (!_isSameLevel)
				{
					// Notice that we can still display text while the level is loading thanks to the magic of concurrency
					bool startFromLeft = MathUtil.RandomBool();
					List<string> description = new List<string>();
					// Level numbers shown to the player start at 1, so the maze at index 0 is
					// "Level 1".
					description.Add("Level " + (_levels.IndexOf(_currentMazeData) + 1));
					// Add in the custom description if provided, otherwise use the one provided by the level.
					if (_lastHole != null && _lastHole.PostWarpMessage != null)
					{
						description.AddRange(_lastHole.PostWarpMessage);
					}
					else
					{
						description.AddRange(_currentMazeData.Description);
					}

					AddMultiLineSlidingText(description, 650.0f, startFromLeft, 3.0f);
				}

				// Start running the real logic
				yield return BasicOps.Race(new IOperation[]
				{
					BasicOps.SubSequence(RotateHolesSequence()),
					BasicOps.SubSequence(SlidingTextSequence()),
					BasicOps.SubSequence(MoveBulletsSequence()),
					BasicOps.SubSequence(MovePlayerSequence()),
					BasicOps.SubSequence(MoveSkeletonsSequence()),
					BasicOps.SubSequence(CheckForHoleSequence()),
					BasicOps.SubSequence(CheckForLootSequence()),
					BasicOps.SubSequence(CheckForRoundEndSequence())
				});
			}
		}

		private IEnumerable<IOperation> CheckForHoleSequence()
		{
			long oldMoveCounter = _moveCounter;
			while (!IsPaused && !IsComplete)
			{
				// Work is done only when the player has moved, and the counter is read again after
				// each wait so every move is checked once.
				yield return BasicOps.WaitUntil(v => oldMoveCounter != _moveCounter);

				oldMoveCounter = _moveCounter;
				var playerIndex = GetIndex(_currentMazeData.Player.Position);
				// Holes with no Condition are always active. Otherwise the hole counts only while
				// Condition holds for the current maze.
				if (_currentMazeData.Holes != null &&
				    _currentMazeData.Holes.ContainsKey(playerIndex) &&
				    (_currentMazeData.Holes[playerIndex].Condition == null || _currentMazeData.Holes[playerIndex].Condition(_currentMazeData)))
				{
					_currentHole = _currentMazeData.Holes[playerIndex];
				}
				else
				{
					_currentHole = null;
				}
			}
		}

		private IEnumerable<IOperation> CheckForLootSequence()
		{
			long oldMoveCounter = _moveCounter;
			var statsService = ServiceCache<StatsService>.Get(TaptitudeGame);
			var upgradeService = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

			while (!IsPaused && !IsComplete)
			{
				yield return BasicOps.WaitUntil(v => oldMoveCounter != _moveCounter);

				oldMoveCounter = _moveCounter;
				var index = GetIndex(_currentMazeData.Player.Position);
				var attribute = _currentMazeData.AttributeMap[index.X, index.Y];
				// The HasItem check keeps an item from being awarded twice when the player steps
				// back onto its cell.
				if (attribute.Item != null && !_currentMazeData.HasItem(attribute.Item))
				{
					statsService.AddStatValue("Maze_HiddenItemsFound", 1);
					AddMultiLineSlidingText(new[]
					                        {
					                        	"Found Maze Item:",
					                        	attribute.Item.Name
					                        }, 425f, MathUtil.RandomBool(), 2.0f);
					_currentMazeData.Items[attribute.Item] = true;
					RemoveItemFromList(attribute.Item);
					_forceRedrawOnce = true;
					if (attribute.Item.AwardLoot != null)
					{
						// Upgrades are looked up by SerializeName once and cached per AwardLoot
						// name. A name with no match is cached as null too.
						if (!_upgradeCache.ContainsKey(attribute.Item.AwardLoot))
						{
							Upgrade upgrade = upgradeService.Upgrades.Where(u => u.SerializeName == attribute.Item.AwardLoot).FirstOrDefault();
							_upgradeCache.Add(attribute.Item.AwardLoot, upgrade);
						}
						var loot = new UpgradeLoot(this, _upgradeCache[attribute.Item.AwardLoot], MazeWallLayer.SpriteManager.Root, GetPosition(index.X, index.Y, true));
						loot.Collect();
					}
					AddPoints(attribute.Item.Points(), _currentMazeData.Player.Position);
					if (attribute.Item.OnCollected != null)
					{
						attribute.Item.OnCollected();
					}
				}

				if (_loot.ContainsKey(index))
				{
					var collidedLoot = _loot[index];
					collidedLoot.Collect();
					// The loot is removed from both the map and the cell attribute so it cannot be
					// collected again.
					_loot.Remove(index);
					attribute.Loot = null;
					AddPoints(1, _currentMazeData.Player.Position);
				}
			}
		}

		private IEnumerable<IOperation> CheckForRoundEndSequence()
		{
			while (_isCurrentMazeLoaded && !IsPaused && !IsComplete)
			{
				// Waits until the player stands on an active hole. The cheer sounds are finished
				// on each frame with no hole, so they stop once the player leaves one.
				yield return BasicOps.WaitUntil(time =>
				{
					if (_currentHole == null)
					{
#if VELRARIA_AUDIO
						ServiceCache<AudioService>.Get(VelraRiaGame).FinishCheerSounds();
#endif
						return false;
					}
					return _currentHole != null;
				});

				// Cache the CurrentHole since we don't want it to instantly jump if the player moves during warping.
				var cHole = _currentHole;

				int currentCount = 0;
				// Countdown timeline in seconds since the hole was reached: the "in 2..." text at
				// just after 0, "in 1..." after 1.5, and the warp after 4. Each text step is gated
				// by currentCount so it is added only once even though this predicate runs every
				// frame.
				yield return BasicOps.WaitUntil(time =>
				{
					if (time > 0f && currentCount == 0 && _currentHole == cHole)
					{
						AddMultiLineSlidingText(new[] { "Entering " + cHole.Name, "in 2..." }, 400, true, 1.5f, () => _currentHole != null && _currentHole == cHole);
						currentCount++;
					}
					else if (time > 1.5f && currentCount == 1 && _currentHole == cHole)
					{
						AddMultiLineSlidingText(new[] { "Entering " + cHole.Name, "in 1..." }, 500, true, 1.5f, () => _currentHole != null && _currentHole == cHole);
						currentCount++;
					}
					else if (time > 4f && _currentHole == cHole)
					{
						// The chosen warp level is stored on the hole, so later uses of this hole
						// keep the same target. Example: with 3 levels and the current one at
						// index 2, the index becomes 3, wraps to 0, and the first level is used.
						if (cHole.WarpLevel == null)
						{
							// If no warp level is defined go to the next one in the list (or back to the first one)
							var index = _levels.IndexOf(_currentMazeData) + 1;
							if (index >= _levels.Count)
							{
								index = 0;
							}
							cHole.WarpLevel = _levels[index];
						}

						if (_currentMazeData == cHole.WarpLevel)
						{
							_isSameLevel = true;
						}
						else
						{
							_isSameLevel = false;
						}

						// Clearing _isCurrentMazeLoaded ends this loop, and clearing _currentHole
						// lets the wait finish. The outer sequence then reloads the maze held in
						// _currentMazeData.
						_isCurrentMazeLoaded = false;
						_lastHole = cHole;
						_currentMazeData.EndLevel();
						_currentMazeData = _lastHole.WarpLevel;
						_currentHole = null;
					}

					// Ends the wait when the warp clears _currentHole or when the player steps off
					// or onto a different hole, which restarts the outer loop and the countdown.
					return _currentHole == null || _currentHole != cHole;
				});
			}
		}

		private IEnumerable<IOperation> SlidingTextSequence()
		{
			while (!IsPaused && !IsComplete)
			{
				yield return BasicOps.WaitUntil(HasSlidingText);
				yield return BasicOps.Parallel(SlideAvailableText());
			}
		}

		/// <summary>
		/// Slides all of the available text.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<IOperation> SlideAvailableText()
		{
			while (_slideData.Count > 0)
			{
				// Items are taken from the front, so text slides in the order it was queued, one
				// after another.
				TextSlideData data = _slideData.First();
				_slideData.RemoveAt(0);
				yield return BasicOps.SubSequence(SlideText(data));
			}
		}

		/// <summary>
		/// Rotates all of the holes in the background around the screen.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<IOperation> RotateHolesSequence()
		{
			while (!IsPaused && !IsComplete)
			{
				yield return BasicOps.WaitUntil(AreHoleSpritesUsed);
				// The hole count is read once per one-second turn, so holes added during the
				// animation are not rotated until the next turn.
				int holesUsed = GetHoleSpritesUsed();
				var holeAnimation = new FloatFromToAnimation(ClockManager)
				                    {
				                    	From = 0,
				                    	To = 1,
				                    	Duration = 1,
				                    	Apply = f =>
				                    	{
				                    		for (int i = 0; i < holesUsed; i++)
				                    		{
				                    			((MiveNix.Graphics.Sprite) _cachedSprites[_holeImage][i]).Rotation = MathHelper.TwoPi * f;
				                    		}
				                    	}
				                    };
				yield return BasicOps.RunClock(holeAnimation);
			}
		}

		#endregion
	}
}
