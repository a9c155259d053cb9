/*
 * A timed number-path puzzle that fills a Width×Height grid with digit blocks and sets a goal
 * number. The goal is built by a random walk through neighbouring blocks with random operators,
 * evaluated strictly left to right. The first finger's drag goes through HitTestSquares,
 * IsValidSquare and TouchSquare to build _touchedSquares. On release, FinishTouch scores the path
 * if any mix of the available operators reaches the goal, then sets a new goal. The three block
 * lookups (_blocks, _blockListLookup, _blockIndexLookup) are shared by every grid method and must
 * stay in step. OnUpdate counts down _timeLeft, slides blocks toward their rows and ends the level
 * at zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using MiveNix.Screens;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix.Graphics;
using MiveNix.Animation;
using Taptitude.Sprites;
using Taptitude.Descriptors;
using Taptitude.Stats;
using MiveNix.Audio;
using Taptitude.Upgrades;
using System.Linq;

namespace Taptitude.Screens
{
	public class MathemagicianScreen : TaptitudeGameScreen
	{
		#region fields
		/// <summary>
		/// Grid columns and rows; the constructor sets both to 4, and LoadLevel sizes blocks from
		/// Width, so they must be set before LoadLevel runs.
		/// </summary>
		public int Width { get; set; }
		public int Height { get; set; }
		#endregion

		#region private fields
		/// <summary>
		/// Side length of one block in pixels, 480 / Width, so 120 for four columns; all layout,
		/// hit testing and slide speeds derive from it.
		/// </summary>
		float _blockSize;
		float _borderSize;
		bool _hasTimeBonusUpgrade = false;
		bool _blingblingEnabled = false;
		float _coinScale = 0.75f;
		/// <summary>
		/// Multiplies the time a block takes to slide one block length; 0.75 with SpeedBoots makes
		/// blocks settle faster.
		/// </summary>
		float _gameSpeed = 1f;

		TaptitudeRectangleSprite _goalSprite;
		TaptitudeRectangleSprite _operatorsSprite;

		ColorFromToAnimation _invalidMoveAnimation;

		/// <summary>
		/// Target value of the current puzzle; CreatePath refuses to pick the same value twice in a
		/// row, so a new goal always differs from the old one.
		/// </summary>
		int _currentGoal = 0;
		List<TaptitudeRectangleSprite> _currentPath = new List<TaptitudeRectangleSprite>();
		List<Operators> _currentOperators = new List<Operators>();
		/// <summary>
		/// OnUpdate adds each block it moves on a frame and removes blocks it finds settled.
		/// </summary>
		List<TaptitudeRectangleSprite> _blocksInAnimation = new List<TaptitudeRectangleSprite>();

		Frame _timeFrame;

		enum Operators
		{
			Add,
			Subtract,
			Multiply,
			Divide
		};

		/// <summary>
		/// Operators used both when building a goal and when checking a player's path; FinishTouch
		/// replaces the list as _totalRight rises.
		/// </summary>
		List<Operators> _availableOperators = new List<Operators>() { Operators.Add };

		/// <summary>
		/// Cleared when a drag crosses its own path, so the rest of that drag is ignored until the
		/// finger lifts and OnTouchEnd resets it.
		/// </summary>
		bool _touchAllowed = true;
		List<TaptitudeRectangleSprite> _touchedSquares = new List<TaptitudeRectangleSprite>();
		/// <summary>
		/// Id of the one finger being followed, or -1 when none; later fingers are ignored while
		/// one is down.
		/// </summary>
		int _touchId = -1;

		int _totalRight = 0;
		float _score = 0;

		TimeSpan _timeLeft = TimeSpan.FromMinutes(1);

		ScreenLayer _blockLayer;
		ScreenLayer _explodeLayer;

		/// <summary>
		/// Block colours indexed by digit; a digit with no matching entry falls back to index 0, so
		/// with one colour every block is turquoise.
		/// </summary>
		static List<Color> AvailableColors
		{
			get;
			set;
		}

		/// <summary>
		/// Two copies of each digit, drawn without replacement by AddSquare, so the 16 blocks of a
		/// 4×4 grid show each digit at most twice.
		/// </summary>
		List<int> _availableNumbers = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

		#region DataStructures
		/// <summary>
		/// Block to column index.
		/// </summary>
		Dictionary<TaptitudeRectangleSprite, int> _blockIndexLookup = new Dictionary<TaptitudeRectangleSprite, int>();
		/// <summary>
		/// Block to the list of its column; the block's index in that list is its row, with 0 at
		/// the top.
		/// </summary>
		Dictionary<TaptitudeRectangleSprite, List<TaptitudeRectangleSprite>> _blockListLookup = new Dictionary<TaptitudeRectangleSprite, List<TaptitudeRectangleSprite>>();
		/// <summary>
		/// Column index to its blocks in row order; GetHorizontal assumes all columns have the same
		/// length.
		/// </summary>
		Dictionary<int, List<TaptitudeRectangleSprite>> _blocks = new Dictionary<int, List<TaptitudeRectangleSprite>>();
		#endregion

		/// <summary>
		/// Set by any failed path; OnLevelComplete only counts a perfect game when this stays
		/// false.
		/// </summary>
		bool _hasMistake = false;

		/// <summary>
		/// _soundIdx walks up and then down the eight beeps; _soundCountDown holds the direction.
		/// </summary>
		int _soundIdx = 0;
		bool _soundCountDown = false;
		string[] _sounds = new string[] {
			"Sounds\\hitbeep1",
			"Sounds\\hitbeep2",
			"Sounds\\hitbeep3",
			"Sounds\\hitbeep4",
			"Sounds\\hitbeep5",
			"Sounds\\hitbeep6",
			"Sounds\\hitbeep7",
			"Sounds\\hitbeep8"
		};
		#endregion

		public MathemagicianScreen(ScreenManager manager, LevelDescriptor level)
			: base( manager, level)
		{
			Width = 4;
			Height = 4;

			UpgradeInventoryService upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
			ResetUpgrades(upgrades);
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// Only _blingblingEnabled is read in the shown code; OnLootCollected checks HourGlass
			// through EnabledUpgrades instead of this flag.
			_hasTimeBonusUpgrade = inventory.IsUpgradeEnabled("HourGlass", this.LevelDescriptor.ID);
			_blingblingEnabled = inventory.IsUpgradeEnabled("Bling", this.LevelDescriptor.ID);

			_gameSpeed = inventory.IsUpgradeEnabled("SpeedBoots", this.LevelDescriptor.ID) ? 0.75f : 1f;

			// Reset to one colour on every call, so removing ColorEnhancer also removes the extra
			// colours. With it, the ten colours give one per digit 0 to 9.
			MathemagicianScreen.AvailableColors = new List<Color>() { Color.Turquoise };
			if (EnabledUpgrades.ContainsKey("ColorEnhancer"))
			{
				MathemagicianScreen.AvailableColors = new List<Color>() { 
					Color.Turquoise, 
					Color.Red, 
					Color.Brown, 
					Color.Blue, 
					Color.Yellow, 
					Color.Orange, 
					Color.Purple, 
					Color.White,
					Color.Magenta,
					Color.Olive
				};
			}
		}

		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);

			if (loot is ExplosionLoot)
			{
				// The loot's Tag carries the length of the failed path; each square costs 3
				// seconds, so a 4-square miss takes 12 seconds, clamped so time never goes
				// negative.
				float reductionFactor = (int)loot.Sprite.Tag;
				_timeLeft = _timeLeft - TimeSpan.FromSeconds(reductionFactor * 3);
				if (_timeLeft < TimeSpan.Zero)
				{
					_timeLeft = TimeSpan.Zero;
				}
				return;
			}
			if (loot is TimerLoot)
			{
				// The Tag is the length of the solved path in seconds; with HourGlass a 4-square
				// path adds 6 seconds instead of 4.
				float timeBonus = (int)loot.Sprite.Tag;
				if(EnabledUpgrades.ContainsKey("HourGlass"))
				{
					timeBonus *= 1.5f;
				}
				TimeSpan timeBonusSpan = TimeSpan.FromSeconds(timeBonus);
				_timeLeft = _timeLeft + timeBonusSpan;
			}				
		}

		public override void LoadLevel()
		{
			base.LoadLevel();

			// The explosion layer is added first and the block layer second; ExplodeSquare moves
			// blocks from the second to the first.
			_explodeLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			_blockLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			
			_timeFrame = new Frame(TaptitudeGame.Content.Load<Texture2D>("Icons\\Levels\\reactiontime"));

			_borderSize = 5;
			_blockSize = 480f / (float)Width;

			// Each AddSquare(i) appends one block to column i, so the inner loop stacks Height
			// blocks per column.
			for(int i = 0; i < Width; i++)
			{
				for (int j = 0; j < Height; j++)
				{
					AddSquare(i);
				}
			}

			TextSprite operators = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Position = new Vector2(_blockSize, 180f),
				Color = Color.White,
				HorizontalAlignment = TextHorizontalAlignment.Left,
				Text = "Operators"
			};
			_blockLayer.SpriteManager.Root.Children.Add(operators);

			TextSprite goals = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Position = new Vector2(480f - _blockSize, 180f),
				Color = Color.White,
				HorizontalAlignment = TextHorizontalAlignment.Left,
				Text = "Goal"
			};
			_blockLayer.SpriteManager.Root.Children.Add(goals);

			// The first goal allows any length the random range gives and allows simple answers
			// from 0 to 9.
			CreatePath(MathUtil.RandomInt(2, 4), true);
		}

		public override void UpdateScore()
		{
			Score = _score;
		}

		public override void OnLevelComplete()
		{
			base.OnLevelComplete();

			// A perfect game needs no failed path and a score of at least 1000.
			if(_hasMistake == false && Score >= 1000f)
			{
				ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("PerfectGames", 1);
			}

			// Every block still in the grid explodes with a random delay of up to half a second,
			// so the grid breaks up unevenly.
			foreach (KeyValuePair<int, List<TaptitudeRectangleSprite>> kvp in _blocks)
			{
				foreach (TaptitudeRectangleSprite sprite in kvp.Value)
				{
					if (sprite != null)
					{
						ExplodeSquare(sprite, MathUtil.RandomFloat(0f, 0.5f));
					}
				}
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (IsComplete || IsPaused || _touchAllowed == false)
			{
				return;
			}

			// Only a press that arrives while no finger is tracked starts a path.
			if (_touchId == -1)
			{
				_touchId = id;
				HitTestSquares(position);
			}
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);

			if (IsComplete || IsPaused || _touchAllowed == false)
			{
				return;
			}

			if (_touchId == id)
			{
				HitTestSquares(position);
			}
		}

		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			// _touchAllowed is not checked here, so lifting the finger always clears the lock set
			// by a broken path. While complete or paused the unfinished path is cleared unscored.
			if (_touchId == id)
			{
				if (IsComplete || IsPaused)
				{
					foreach (TaptitudeRectangleSprite sprite in _touchedSquares.ToArray())
					{
						ClearSquare(sprite);
					}
				}
				else
				{
					// The release point is hit-tested once more so the last square reached is
					// counted before the path is judged.
					HitTestSquares(position);
					FinishTouch();
				}

				_touchId = -1;
				_touchAllowed = true;
			}
		}

		void HitTestSquares(Vector2 position)
		{
			// Every block is tested, so a fast drag can add more than one square in one call if
			// several hit boxes contain the point.
			foreach (KeyValuePair<TaptitudeRectangleSprite, int> kvp in this._blockIndexLookup)
			{
				TaptitudeRectangleSprite sprite = kvp.Key;
				// The box is taken at 0.8 and moved to the sprite's position before the point
				// test.
				BoundingRect rect = sprite.BoundingRectangle(0.8f);
				rect.Translate(sprite.Position);

				//make sure it is a valid square
				if (BoundingRect.ContainsPoint(rect, position) && IsValidSquare(sprite))
				{
					// The beep plays only for squares new to the path; stepping back plays its own
					// beep inside IsValidSquare.
					if (_touchedSquares.Contains(sprite) == false)
					{
						PlayHitSound();
					}

					TouchSquare(sprite);
				}
			}
		}

		private void PlayHitSound()
		{
			// Ping-pong through the sounds: indices 0 to 7 play upward; after 7 the index is 8, so
			// it is set back to 7 and counts down to 0. At -1 it is reset to 0 and counts up
			// again, so each end sound plays twice in a row.
			if (_soundIdx >= _sounds.Length)
			{
				_soundIdx = _sounds.Length - 1;
				_soundCountDown = true;
			}
			if (_soundIdx < 0)
			{
				_soundIdx = 0;
				_soundCountDown = false;
			}

			ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect(_sounds[_soundCountDown ? _soundIdx-- : _soundIdx++], SoundEffectPlayFlags.None, 0.7f);
		}

		/// <summary>
		/// Shows the matched equation as text rising from the last touched square. It grows from
		/// scale 0.1 to 3 and fades to transparent over one second, moving to the screen centre
		/// line at a random height. It reads _touchedSquares, so it must run before FinishTouch
		/// clears the path.
		/// </summary>
		void AnimateEquation(PathData data)
		{
			TextSprite txtSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Text = data.Display,
				Color = Color.White,
				Scale = new Vector2(0.1f),
				Position = _touchedSquares[_touchedSquares.Count - 1].Position
			};

			_explodeLayer.SpriteManager.Root.Children.Add(txtSprite);

			//color animation
			ColorFromToAnimation colAnim = new ColorFromToAnimation(ClockManager)
			{
				From = txtSprite.Color,
				To = txtSprite.Color * 0,
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Color = v;
				}
			};
			colAnim.Start();
			// The text sprite is removed only when the fade ends, so it never outlives the
			// animation.
			colAnim.Complete += (s, e) =>
			{
				_explodeLayer.SpriteManager.Root.Children.Remove(txtSprite);	
			};

			//grow animation
			Vector2FromToAnimation growAnim = new Vector2FromToAnimation(ClockManager)
			{
				From = txtSprite.Scale,
				To = txtSprite.Scale * 30f,
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Scale = v;
				}
			};
			growAnim.Start();

			//travel animation
			Vector2FromToAnimation travelAnim = new Vector2FromToAnimation(ClockManager)
			{
				From = txtSprite.Position,
				To = new Vector2(240f, MathUtil.RandomFloat(240f, 800f - _blockSize)),
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Position = v;
				}
			};
			travelAnim.Start();
		}

		/// <summary>
		/// Same one-second grow-and-fly effect as AnimateEquation, but the points fade only to half
		/// and travel to the score display.
		/// </summary>
		void AnimatePoints(int points)
		{
			TextSprite txtSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Text = points.ToString(),
				Color = Color.LimeGreen,
				Scale = new Vector2(0.1f),
				Position = _touchedSquares[_touchedSquares.Count - 1].Position
			};

			_explodeLayer.SpriteManager.Root.Children.Add(txtSprite);

			//color animation
			ColorFromToAnimation colAnim = new ColorFromToAnimation(ClockManager)
			{
				From = txtSprite.Color,
				To = txtSprite.Color * 0.5f,
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Color = v;
				}
			};
			colAnim.Start();
			colAnim.Complete += (s, e) =>
			{
				_explodeLayer.SpriteManager.Root.Children.Remove(txtSprite);
			};

			//grow animation
			Vector2FromToAnimation growAnim = new Vector2FromToAnimation(ClockManager)
			{
				From = txtSprite.Scale,
				To = txtSprite.Scale * 30f,
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Scale = v;
				}
			};
			growAnim.Start();

			//travel animation
			Vector2FromToAnimation travelAnim = new Vector2FromToAnimation(ClockManager)
			{
				From = txtSprite.Position,
				To = ScoreSprite.Position,
				Duration = 1.0,
				Apply = v =>
				{
					txtSprite.Position = v;
				}
			};
			travelAnim.Start();
		}

		void FinishTouch()
		{
			// A single square is never judged; it is only cleared below.
			if (_touchedSquares.Count > 1)
			{
				IEnumerable<PathData> allData = GetAllRawPathValue(new List<Operators>(), this._touchedSquares, 0);
				// Count() runs the whole operator search, and the foreach below runs it again but
				// stops at the first match.
				if (allData.Count() > 0)
				{
					// The loot's Tag carries the path length, which OnLootCollected turns into
					// bonus seconds.
					TimerLoot loot = new TimerLoot(this, _explodeLayer.SpriteManager.Root, _touchedSquares[_touchedSquares.Count - 1].Position)
					{
						Sprite = { Tag = _touchedSquares.Count }
					};
					loot.Collect();

					_totalRight++;

					int score = 0;
					// Only the first matching operator mix is scored and shown, so a path with
					// several solutions still earns one score and one stat.
					foreach (PathData data in allData)
					{
						double exponent = 2d;
						if (EnabledUpgrades.ContainsKey("UltraCombos"))
						{
							exponent = 2.64;
						}
						else if (EnabledUpgrades.ContainsKey("MegaCombos"))
						{
							exponent = 2.475;
						}
						else if (EnabledUpgrades.ContainsKey("SuperCombos"))
						{
							exponent = 2.27;
						}
						// Score is path length raised to the best combo upgrade's exponent, cut
						// down to an int: 4 squares give 16 with no upgrade and 38 with
						// UltraCombos (4^2.64 ≈ 38.9).
						score = (int)(float)Math.Pow(data.Length, exponent);
						ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("TotalEquations", 1);
						if(data.Length >= 5)
						{
							ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("ComboMaster", 1);
						}
						AnimateEquation(data);
						break;
					}

					// More than 6 squares is the 7-square maximum that IsValidSquare allows.
					if (_touchedSquares.Count > 6)
					{
						ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\applause", SoundEffectPlayFlags.None);
					}

					_score += score;
					AnimatePoints(score);

					// Difficulty tiers by solved count: more operators and longer paths as
					// _totalRight grows. From 30 on, the false flag forces goals outside 0 to 9.
					if (_totalRight < 5)
					{
						_availableOperators = new List<Operators>() { Operators.Add };
						CreatePath(MathUtil.RandomInt(2, 4), true);
					}
					else if (_totalRight < 10)
					{
						_availableOperators = new List<Operators>() { Operators.Add };
						CreatePath(MathUtil.RandomInt(2, 5), true);
					}
					else if (_totalRight < 20)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract };
						CreatePath(MathUtil.RandomInt(2, 4), true);
					}
					else if (_totalRight < 30)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract };
						CreatePath(MathUtil.RandomInt(2, 5), true);
					}
					else if (_totalRight < 50)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract };
						CreatePath(MathUtil.RandomInt(3, 6), false);
					}
					else if (_totalRight < 70)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply };
						CreatePath(MathUtil.RandomInt(2, 4), false);
					}
					else if (_totalRight < 90)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply };
						CreatePath(MathUtil.RandomInt(2, 5), false);
					}
					else if (_totalRight < 120)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply, Operators.Divide };
						CreatePath(MathUtil.RandomInt(2, 4), false);
					}
					else if (_totalRight < 150)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply, Operators.Divide };
						CreatePath(MathUtil.RandomInt(2, 5), false);
					}
					else if (_totalRight < 200)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply, Operators.Divide };
						CreatePath(MathUtil.RandomInt(3, 6), false);
					}
					else if (_totalRight < 300)
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply, Operators.Divide };
						CreatePath(MathUtil.RandomInt(3, 7), false);
					}
					else
					{
						_availableOperators = new List<Operators>() { Operators.Add, Operators.Subtract, Operators.Multiply, Operators.Divide };
						CreatePath(MathUtil.RandomInt(4, 8), false);
					}
				}
				else
				{
					// A path that no operator mix can turn into the goal costs time through the
					// ExplosionLoot and spoils the perfect-game stat.
					_hasMistake = true;
					ExplosionLoot loot = new ExplosionLoot(this, _explodeLayer.SpriteManager.Root, _touchedSquares[_touchedSquares.Count - 1].Position)
					{
						Sprite = { Tag = _touchedSquares.Count }
					};
					loot.Collect();

					ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
				}
			}

			// Every block is reset, which also empties _touchedSquares, whether the path
			// succeeded, failed or was too short.
			foreach (KeyValuePair<TaptitudeRectangleSprite, int> kvp in this._blockIndexLookup)
			{
				TaptitudeRectangleSprite sprite = kvp.Key;
				this.ClearSquare(sprite);
			}
		}

		void TouchSquare(TaptitudeRectangleSprite s)
		{
			// A square already in the path is not added again, but the colours are still redrawn.
			if (_touchedSquares.Contains(s) == false)
			{
				_touchedSquares.Add(s);
			}

			Color start = Color.LimeGreen;
			Color end = Color.Orange;

			// A one-square path is shown all red; from two squares it runs from LimeGreen to
			// Orange.
			if (_touchedSquares.Count == 1)
			{
				start = Color.Red;
				end = Color.Red;
			}

			for (int i = 0; i < _touchedSquares.Count; i++)
			{
				// i / 6 reaches 1 at the seventh square, the longest path allowed, so that square
				// is fully orange.
				float pos = i / 6f;
				_touchedSquares[i].Color = Color.Lerp(start, end, pos);
			}
		}

		void ClearSquare(TaptitudeRectangleSprite s)
		{
			if (_touchedSquares.Contains(s))
			{
				_touchedSquares.Remove(s);
			}

			// The Tag holds the block's digit, which doubles as its colour index; digits past the
			// colour list use colour 0.
			int colorIdx = (int)s.Tag;
			if (AvailableColors.Count > colorIdx)
			{
				s.Color = AvailableColors[colorIdx];
			}
			else
			{
				s.Color = AvailableColors[0];
			}
		}

		bool IsValidSquare(TaptitudeRectangleSprite s)
		{
			// An empty path accepts any square as its start.
			bool result = true;
			if (_touchedSquares.Count > 0)
			{
				TaptitudeRectangleSprite current = _touchedSquares[_touchedSquares.Count - 1];
				// Touching an earlier square other than the one just before the end means the drag
				// crossed itself. The path so far is judged at once and further input is locked
				// until release.
				if (s != current && _touchedSquares.Contains(s) && _touchedSquares.IndexOf(s) != _touchedSquares.Count - 2)
				{
					FinishTouch();
					this._touchAllowed = false;
					result = false;
				}
				else if(_touchedSquares.Contains(s) && _touchedSquares.IndexOf(s) == _touchedSquares.Count - 2)
				{
					// Touching the second-to-last square steps back: the last square is dropped
					// and recoloured, and the result stays true so TouchSquare recolours the new
					// end.
					_touchedSquares.Remove(current);
					ClearSquare(current);
					PlayHitSound();
				}
				else if (s != current)
				{
					//check if the squares are only to diagonal, up/down and left/right.
					int cIdx = _blockIndexLookup[current];
					int cLineIdx = _blockListLookup[current].IndexOf(current);
					int lIdx = _blockIndexLookup[s];
					int lLineIdx = _blockListLookup[s].IndexOf(s);

					// Accepts any of the eight neighbours: column and row may each differ by at
					// most one, so a jump of two in either direction is refused.
					bool isValidMove = (Math.Abs(cIdx - lIdx) <= 1) && (!(Math.Abs(cLineIdx - lLineIdx) > 1));
					result = isValidMove;

					// A path that already has 7 squares cannot grow; a neighbour that would have
					// been valid flashes red instead, but only when no flash is already running.
					if (_touchedSquares.Count > 6)
					{
						result = false;

						if (isValidMove && _invalidMoveAnimation == null)
						{
							AnimateInvalidOption(s);
						}
					}
				}
			}
			return result;
		}

		void AnimateInvalidOption(TaptitudeRectangleSprite s)
		{
			Color startColor = s.Color;
			// The single field keeps only one flash running at a time; on completion the square
			// gets back the colour it had when the flash began, and the field is cleared.
			_invalidMoveAnimation = new ColorFromToAnimation(ClockManager)
			{
				From = startColor,
				To = Color.Red,
				Duration = 0.25,
				AutoReverse = true,
				RepeatCount = 0,
				Apply = v =>
				{
					s.Color = v;
				}
			};

			_invalidMoveAnimation.Complete += (se, ev) =>
				{
					s.Color = startColor;
					_invalidMoveAnimation = null;
				};

			_invalidMoveAnimation.Start();
		}

		void CreatePath(int length, bool allowSimple)
		{
			// Retries until a path, operator mix and value all pass, drawing fresh random choices
			// each time.
			bool isValid = false;
			while (isValid == false)
			{
				//clear data
				_currentPath.Clear();
				_currentOperators.Clear();

				List<int> keys = new List<int>(_blocks.Keys);
				// Picks a random column and then a random row in it as the start.
				List<TaptitudeRectangleSprite> column = _blocks[keys[MathUtil.RandomInt(keys.Count)]];
				TaptitudeRectangleSprite current = column[MathUtil.RandomInt(column.Count)];
				_currentPath.Add(current);

				int i = 0;
				// The walk allows length × 3 tries; steps off the grid or onto a square already
				// used count as tries, and a walk that ends short is discarded.
				while (_currentPath.Count < length && i < (length*3))
				{
					TaptitudeRectangleSprite tempSprite = null;
					switch (MathUtil.RandomInt(3))
					{
						case 0: 
							tempSprite = GetHorizontal(_currentPath[_currentPath.Count - 1], MathUtil.RandomBool());
							break;
						case 1: 
							tempSprite = GetVertical(_currentPath[_currentPath.Count - 1], MathUtil.RandomBool());
							break;
						case 2:
							tempSprite = GetDiagonal(_currentPath[_currentPath.Count - 1], MathUtil.RandomBool(), MathUtil.RandomBool());
							break;
					}
			
					if (tempSprite != null && _currentPath.Contains(tempSprite) == false)
					{
						_currentPath.Add(tempSprite);
					}

					i++;
				}

				// Values are combined strictly left to right: squares 3, 4, 2 with + and * give (3
				// + 4) × 2 = 14.
				if (_currentPath.Count == length)
				{
					//select the operators
					for (int j = 0; j < length - 1; j++)
					{
						_currentOperators.Add(_availableOperators[MathUtil.RandomInt(_availableOperators.Count)]);
					}

					float value = GetRawPathValue(_currentPath, _currentOperators);
					// Division by zero gives infinity or NaN, which fail the whole-number test, so
					// such paths are rejected like fractions.
					if (IsWholeNumber(value))
					{
						int validValue = GetValidNumber(value);

						if (_currentGoal != validValue)
						{
							// When simple goals are not allowed, only results below 0 or above 9
							// pass, so a goal cannot be read straight off one block.
							if (allowSimple || validValue < 0 || validValue > 9)
							{
								isValid = true;

								//set the current goal
								_currentGoal = validValue;
								// Each label is two blocks wide and half a block tall (240 × 60 at
								// 120 px), sitting under the "Operators" and "Goal" captions.
								float sizeX = (_blockSize * 2f);
								float sizeY = (_blockSize / 2f);

								string originalString = "";
								// Old label sprites are exploded rather than reused; the old
								// operator text is kept to decide whether to flash the new one.
								if (_goalSprite != null)
								{
									ExplodeSquare(_goalSprite, 0f);
								}
								if (_operatorsSprite != null)
								{
									originalString = _operatorsSprite.Text;
									ExplodeSquare(_operatorsSprite, 0f);
								}

								_goalSprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
								{
									Width = sizeX,
									Height = sizeY,
									Position = new Vector2(480f - (sizeX / 2f), 200 + ( sizeY / 2f)),
									Color = Color.Gold,
									Text = _currentGoal.ToString(),
									TextColor = Color.White,
									Tag = _currentGoal,
									StrokeColor = Color.Transparent,
									StrokeThickness = _borderSize
								};
								_blockLayer.SpriteManager.Root.Children.Add(_goalSprite);

								List<string> operatorStringArray = new List<string>();
								foreach (Operators op in _availableOperators)
								{
									operatorStringArray.Add(GetOperatorString(op));
								}

								_operatorsSprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
								{
									Width = sizeX,
									Height = sizeY,
									Position = new Vector2((sizeX / 2f), 200 + ( sizeY / 2f)),
									Color = Color.Gold,
									Text = String.Join(" ", operatorStringArray.ToArray()),
									TextColor = Color.White,
									Tag = _currentGoal,
									StrokeColor = Color.Transparent,
									StrokeThickness = _borderSize
								};		
								_blockLayer.SpriteManager.Root.Children.Add(_operatorsSprite);

								//animate color
								AnimateNewGoal();

								// The operator label flashes only when the operator set changed,
								// while the goal label flashes every time.
								if (originalString != _operatorsSprite.Text)
								{
									AnimateNewOperators();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Flashes the goal label to LimeGreen and back, with one repeat, for each new goal.
		/// </summary>
		void AnimateNewGoal()
		{
			ColorFromToAnimation goalAnimation = new ColorFromToAnimation(ClockManager)
			{
				From = _goalSprite.Color,
				To = Color.LimeGreen,
				Duration = 0.1f,
				RepeatCount = 1,
				AutoReverse = true,
				Apply = v =>
				{
					_goalSprite.Color = v;
				}
			};
			goalAnimation.Start();
		}

		void AnimateNewOperators()
		{
			ColorFromToAnimation goalAnimation = new ColorFromToAnimation(ClockManager)
			{
				From = _operatorsSprite.Color,
				To = Color.LimeGreen,
				Duration = 0.1f,
				RepeatCount = 1,
				AutoReverse = true,
				Apply = v =>
				{
					_operatorsSprite.Color = v;
				}
			};
			goalAnimation.Start();
		}

		/// <summary>
		/// Left-to-right evaluation with no operator precedence. It returns 0 if the lists are null
		/// or empty, or if there are fewer operators than gaps between squares.
		/// </summary>
		float GetRawPathValue(List<TaptitudeRectangleSprite> squares, List<Operators> operators)
		{
			float result = 0;
			if (squares != null && operators != null && squares.Count > 0 && operators.Count >= squares.Count - 1)
			{
				result = (int)squares[0].Tag;
				for (int i = 1; i < squares.Count; i++)
				{
					float value = (int)squares[i].Tag;
					switch (operators[i - 1])
					{
						case Operators.Add: result += value; break;
						case Operators.Divide: result /= value; break;
						case Operators.Multiply: result *= value; break;
						case Operators.Subtract: result -= value; break;
					}
				}
			}
			return result;
		}

		string GetOperatorString(Operators op)
		{
			string result = String.Empty;
			switch (op)
			{
				case Operators.Add: result = "+"; break;
				case Operators.Divide: result = "/"; break;
				case Operators.Multiply: result = "*"; break;
				case Operators.Subtract: result = "-"; break;
			}
			return result;
		}

		/// <summary>
		/// Wraps everything written so far in brackets before each * or /, so the text matches the
		/// left-to-right result: 3, 4, 2 with + and * becomes "(3+4)*2".
		/// </summary>
		string GetDisplayString(List<TaptitudeRectangleSprite> squares, List<Operators> operators)
		{
			string result = String.Empty;
			int opIdx = 0;
			foreach (TaptitudeRectangleSprite square in squares)
			{
				result += square.Text;

				if (opIdx < operators.Count)
				{
					if (operators[opIdx] == Operators.Multiply || operators[opIdx] == Operators.Divide)
					{
						result = "(" + result + ")";
					}
					result += GetOperatorString(operators[opIdx]);
				}
				opIdx++;
			}
			return result;
		}

		class PathData
		{
			public string Display { get; set; }
			public int Length { get; set; }
		}

		/// <summary>
		/// Recursively tries every sequence of _availableOperators for the path's gaps and yields
		/// one PathData for each whose value rounds to the goal. With four operators and 7 squares
		/// that is 4^6 = 4096 sequences. The caller must pass at least two squares.
		/// </summary>
		IEnumerable<PathData> GetAllRawPathValue(List<Operators> startOps, List<TaptitudeRectangleSprite> squares, int current)
		{
			foreach (Operators op in this._availableOperators)
			{
				List<Operators> newOps = new List<Operators>(startOps);
				newOps.Add(op);

				// Once current reaches squares.Count - 2, newOps has one operator per gap, so the
				// sequence is complete and can be evaluated.
				if (current >= squares.Count - 2)
				{
					float value = GetRawPathValue(squares, newOps);
					if (IsWholeNumber(value) && 
						GetValidNumber(value) == this._currentGoal)
					{
						yield return new PathData
						{
							Display = GetDisplayString(squares, newOps),
							Length = squares.Count
						};
					}
				}
				else
				{
					foreach (PathData data in GetAllRawPathValue(newOps, squares, current + 1))
					{
						yield return data;
					}
				}
			}
		}

		/// <summary>
		/// Rounds to the nearest integer with Math.Round's default midpoint rule, which rounds
		/// halves to the even neighbour.
		/// </summary>
		int GetValidNumber(float value)
		{
			return (int)Math.Round(value);
		}

		bool IsWholeNumber(float value)
		{
			int intValue = GetValidNumber(value);
			// The 0.01 tolerance absorbs float error from division, so 7 / 3 × 3 counts as 7,
			// while 2.5 is rejected.
			if (Math.Abs(value - intValue) < 0.01F)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends one block to the bottom of column x, placed one block below the current last
		/// one, and registers it in all three lookups.
		/// </summary>
		void AddSquare(int x)
		{
			// This spot is where a column's first block starts before OnUpdate slides it into its
			// row.
			Vector2 bottomLeft = new Vector2(_blockSize / 2f, 800f + (_blockSize / 2f) - (Height * _blockSize));
			Vector2 pos = Vector2.Zero;

			if (_blocks.ContainsKey(x) == false)
			{
				_blocks.Add(x, new List<TaptitudeRectangleSprite>());
			}

			if (_blocks[x].Count > 0)
			{
				pos = _blocks[x][_blocks[x].Count - 1].Position + new Vector2(0, _blockSize);
			}
			else
			{
				// new Vector2(float) sets both X and Y, so column x also starts x blocks lower.
				// With 120 px blocks, column 3 begins 360 px below column 0 and takes longer to
				// slide up.
				pos = bottomLeft + new Vector2(x * _blockSize);
			}

			// Removing the drawn digit means a later call can never reuse it; each call shrinks
			// _availableNumbers by one.
			int randomIdx = MathUtil.RandomInt(_availableNumbers.Count);
			int intValue = _availableNumbers[randomIdx];
			_availableNumbers.RemoveAt(randomIdx);

			//set the color
			int colorIdx = 0;
			if (AvailableColors.Count > intValue)
			{
				colorIdx = intValue;
			}

			TaptitudeRectangleSprite sprite = new TaptitudeRectangleSprite(TaptitudeGame.Content)
			{
				Width = _blockSize,
				Height = _blockSize,
				Position = pos,
				Color = AvailableColors[colorIdx],
				Text = intValue.ToString(),
				TextColor = Color.White,
				Tag = intValue,
				StrokeColor = Color.Transparent,
				StrokeThickness = _borderSize
			};

			//add coin
			double coinRandomFactor = _blingblingEnabled ? 0.1: 0;
			// With Bling, each new block has a 10% chance to carry a spinning coin as a child
			// sprite; RemoveSquare checks for that child.
			if(MathUtil.RandomFloat(0, 1f) < coinRandomFactor)
			{
				CoinSprite coinSprite = new CoinSprite(this.TaptitudeGame.ZoomUiBuilder.CoinIcon)
					{
						Scale = new Vector2(_coinScale)
					};
				
				coinSprite.BeginSpinning(ClockManager);
				sprite.Children.Add(coinSprite);
			}

			_blocks[x].Add(sprite);
			_blockListLookup.Add(sprite, _blocks[x]);
			_blockIndexLookup.Add(sprite, x);
			_blockLayer.SpriteManager.Root.Children.Add(sprite);
		}

		/// <summary>
		/// Replaces a block: a new block is added under the same column first, then the old one is
		/// removed from every lookup so the rows below move up one index.
		/// </summary>
		void RemoveSquare(TaptitudeRectangleSprite rect, float delay)
		{
			if (_blockListLookup.ContainsKey(rect) && _blockIndexLookup.ContainsKey(rect))
			{
				AddSquare(_blockIndexLookup[rect]);

				// A child sprite here is the coin, which pays 25 bonus coins and gives five gold
				// particles.
				if (rect.Children.Count > 0)
				{
					for(int i = 0; i < 5; i++)
					{
						AddParticle(this._explodeLayer, rect.Position, Color.Gold);
					}

					BonusCoins += 25;
				}

				_blockListLookup[rect].Remove(rect);
				_blockListLookup.Remove(rect);
				_blockIndexLookup.Remove(rect);

				ExplodeSquare(rect, delay);
			}
		}

		/// <summary>
		/// Moves the sprite to the explosion layer at once, so it stops being part of the grid
		/// display, and explodes it after the delay in seconds.
		/// </summary>
		void ExplodeSquare(TaptitudeRectangleSprite rect, float delay)
		{
			_blockLayer.SpriteManager.Root.Children.Remove(rect);
			_explodeLayer.SpriteManager.Root.Children.Add(rect);

			new Timer(ClockManager, delay, true, (s, e) =>
			{
				// Setting the stroke to the fill colour first keeps the border the same colour as
				// the block during the explosion.
				rect.StrokeColor = rect.Color;
				rect.Explode(ClockManager, MathUtil.RandomInt(3, 8), MathUtil.RandomFloat(0.75f, 1.0f), MathUtil.RandomFloat(200f, 400f));
			});
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);

			// Time only runs while the level is live and not transitioning; the display value is
			// clamped at zero, but _timeLeft itself may go below.
			if (IsComplete == false && IsTransitioning == false)
			{
				_timeLeft = _timeLeft - time.ElapsedGameTime;
				float timeValue = (float)_timeLeft.TotalMilliseconds;

				if(timeValue < 0)
				{
					timeValue = 0f;
				}

				string reason = LevelManager.TimeConverter(timeValue);
				this.ReasonText.Text = reason;

				// One block length takes 0.2 s times _gameSpeed, so at 60 frames per second and
				// 120 px blocks a block moves 10 px per frame.
				float seconds = 0.20f * _gameSpeed; //time for one
				float original = (float)(_blockSize * time.ElapsedGameTime.TotalSeconds / seconds);

				// Row i settles when it is exactly one block below start + i × blockSize: with 120
				// px blocks, rows come to rest at y = 330, 450, 570 and 690.
				float start = 800f - (_blockSize / 2f) - (Height * _blockSize) - 50f;
				foreach (KeyValuePair<int, List<TaptitudeRectangleSprite>> kvp in _blocks)
				{
					if (kvp.Value.Count > 0)
					{
						int startIdx = -1;
						float movement = 0;
						for (int i = 0; i < kvp.Value.Count; i++)
						{
							TaptitudeRectangleSprite sprite = kvp.Value[i];
							// Distance left to this block's row, capped at one frame's step; the
							// sign of the uncapped value decides whether the block moves up or
							// down.
							movement = Math.Abs((start + i * _blockSize) - sprite.Position.Y) - _blockSize;
							movement = movement > original ? original : movement;

							// The first unsettled block in a column is found here; blocks above it
							// are already in place.
							if (movement != 0)
							{
								startIdx = i;
								break;
							}
							else
							{
								if (_blocksInAnimation.Contains(sprite))
								{
									_blocksInAnimation.Remove(sprite);
								}
							}
						}

						if (startIdx != -1)
						{
							// That block and every block below it move by the same amount, so the
							// column keeps its one-block spacing while it slides.
							for (int j = startIdx; j < kvp.Value.Count; j++)
							{
								TaptitudeRectangleSprite sprite = kvp.Value[j];

								_blocksInAnimation.Add(sprite);

								sprite.Position -= new Vector2(0, movement);
							}
						}
					}
				}

				// Running out of time is the only way the shown code ends the level.
				if(_timeLeft <= TimeSpan.Zero)
				{
					this.OnLevelComplete();
				}
			}
		}

		/// <summary>
		/// Finds the block in the same row of the next column to the left or right. It returns null
		/// for a null or unknown block or a step off the grid.
		/// </summary>
		TaptitudeRectangleSprite GetHorizontal(TaptitudeRectangleSprite rect, bool left)
		{
			TaptitudeRectangleSprite result = null;
			if (rect != null && this._blockIndexLookup.ContainsKey(rect))
			{
				int horIdx = left ? (this._blockIndexLookup[rect] - 1) : (this._blockIndexLookup[rect] + 1);
				if (horIdx >= 0 && horIdx < this.Width && this._blocks.ContainsKey(horIdx))
				{
					result = this._blocks[horIdx][this._blockListLookup[rect].IndexOf(rect)];
				}
			}
			return result;
		}

		/// <summary>
		/// Row neighbour in the same column: top means one index smaller, which is higher on
		/// screen, and the result is null past the first or last row.
		/// </summary>
		TaptitudeRectangleSprite GetVertical(TaptitudeRectangleSprite rect, bool top)
		{
			TaptitudeRectangleSprite result = null;
			if (rect != null && this._blockIndexLookup.ContainsKey(rect))
			{
				int verIdx = top ? (this._blockListLookup[rect].IndexOf(rect) - 1) : (this._blockListLookup[rect].IndexOf(rect) + 1);
				if (verIdx >= 0 && verIdx < this.Height)
				{
					result = this._blockListLookup[rect][verIdx];
				}
			}
			return result;
		}

		/// <summary>
		/// A diagonal is a vertical step then a horizontal one; a null from the first step makes
		/// the second return null.
		/// </summary>
		TaptitudeRectangleSprite GetDiagonal(TaptitudeRectangleSprite rect, bool top, bool left)
		{
			return GetHorizontal(GetVertical(rect, top), left);
		}
	}
}
