/*
 * Runs an endless vertical runner: the camera scrolls upward at a fixed rate, the ball climbs with
 * it and dashes sideways between a left and a right wall of platforms, and a tap reverses the
 * sideways direction. LoadLevel builds the camera, the layers, the platform pools and the ball.
 * OnActivated starts the wall-spawning coroutine and, after a short colour flash, sets _hasStarted
 * so that OnUpdate begins moving the camera and the ball. Spawn patterns wait until the next free
 * row is near the camera, then place rows through AddRow, which advances _nextSpawnPosition
 * upward. UpdatePlatforms recycles platforms that fall below the view into per-kind pools that the
 * Get* methods draw from, and the run ends when the ball leaves the view or dies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using MiveNix.Animation;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// World Y decreases as the run climbs. Every view test in this class treats the camera
	/// position as the centre of a rectangle reaching ±240 horizontally and ±400 vertically.
	/// </summary>
	public class VelranexNinjaScreen : TaptitudeGameScreen, IVelranexScreen
	{
		/// <summary>
		/// Handed to every newly built BreakingPlatform as its BreakOffset.
		/// </summary>
		const float _breakOffset = .2f;
		
		CameraManager _cameraManager;
		BoundingRect _referencePlatformRect;
		BasicCamera _camera;
		ScreenLayer _particleLayer;
		ScreenLayer _velranexLayer;
		ScreenLayer _platformLayer;

		VelranexBounceBall _velranex;
		bool _hasStarted = false;

		/// <summary>
		/// Columns of the most recently spawned pattern, which SpawnHalfHallway reuses for the side
		/// it leaves empty. Left columns run from -5 to -1 and right columns from 1 to 5.
		/// </summary>
		int _lastLeft = -3;
		int _lastRight = 3;

		List<Loot> _loot = new List<Loot>();
		List<StaticPlatform> _staticPlatforms = new List<StaticPlatform>();
		List<DeathPlatform> _deathPlatforms = new List<DeathPlatform>();
		List<BreakingPlatform> _breakingPlatforms = new List<BreakingPlatform>();
		List<StaticPlatform> _movingPlatforms = new List<StaticPlatform>();

		List<VelranexBouncePlatform> _leftPlatforms = new List<VelranexBouncePlatform>();
		List<VelranexBouncePlatform> _rightPlatforms = new List<VelranexBouncePlatform>();

		TimeSpan _totalTime = TimeSpan.Zero;
		/// <summary>
		/// False only while the ball is pressed against a wall. MoveVelranex sets it true on every
		/// sideways step and clears it on a wall hit. Jump can reverse direction for free only
		/// while it is false.
		/// </summary>
		bool _isVelranexInJump = true;
		/// <summary>
		/// Re-armed on each wall hit and cleared by any air-jump attempt.
		/// </summary>
		bool _canDoubleJump = true;

		float _rotateSpeed = .2f;
		/// <summary>
		/// Seconds per platform row: the camera and the ball climb _referencePlatformRect.Height /
		/// _moveSpeed units per second. With a 40-high platform that is 200 units per second.
		/// </summary>
		float _moveSpeed = .2f;
		/// <summary>
		/// Seconds per column step sideways: the ball moves GetStepDistance() / _jumpSpeed units
		/// per second, which is 20 steps a second.
		/// </summary>
		float _jumpSpeed = .05f;
		/// <summary>
		/// +1 moves right and collides with _rightPlatforms; -1 moves left and collides with
		/// _leftPlatforms.
		/// </summary>
		float _moveDirection = 1;
		/// <summary>
		/// The ball rests this far below the camera centre, at a greater Y.
		/// </summary>
		float _velranexOffsetFromCamera = 100;
		float _ballRadius = 30;

		/// <summary>
		/// World position of the next row to spawn. AddRow places platforms on it, and IncrementRow
		/// moves it up one platform height.
		/// </summary>
		Vector2 _nextSpawnPosition = new Vector2(0, 400);

		public VelranexNinjaScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = Orientation.Horizontal;
			UpgradeHud.VerticalAlignment = VerticalAlignment.Top;
		}

		protected override void SetUpgradeHudMargin ()
		{
			// Puts the HUD 40 units below the default top margin.
			UpgradeHud.Margin = new Thickness (10, GetDefaultHudTopMargin () + 40, 0, 0);
		}

		/// <summary>
		/// Touching a killer platform ends the run the same way that leaving the view does.
		/// </summary>
		public void OnHitKillerPlatform ()
		{
			OnLevelComplete ();
		}

		public override Vector2 CoinPositionInCameraSpace
		{
			get
			{
				// A point 400 below the camera centre, on the bottom edge of the view rectangle
				// used elsewhere in this class.
				return _camera.Position + new Vector2 (0, 400);
			}
		}

		public override void ResetUpgrades(UpgradeInventoryService inventory)
		{
			base.ResetUpgrades(inventory);

			// Restores the ball's costume after the base class has reset the upgrade state.
			_velranex.ResetCostume();
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			
			// The first camera of the overlay manager drives all three layers.
			_cameraManager = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
			_camera = _cameraManager.Cameras[0] as BasicCamera;

			_particleLayer = AddLayer(_cameraManager);
			_velranexLayer = AddLayer(_cameraManager);
			_platformLayer = AddLayer(_cameraManager);

			// Cycles each platform kind through its getter and ReturnPlatform to seed the pools
			// before any row is spawned. A getter reuses a pooled platform only if its IsActive is
			// true; otherwise it builds a new one.
			for (int i = 0; i < 30; i++)
			{
				ReturnPlatform(GetStaticPlatform());
				ReturnPlatform(GetBreakingPlatform());
				ReturnPlatform(GetDeathPlatform());
				ReturnPlatform(GetMovingPlatform());
			}
			
			_velranex = new VelranexBounceBall(this)
			{
				Position = new Vector2(0, 0),
				Color = Theme.CircleColor,
				StrokeColor = Theme.CircleStrokeColor,
				StrokeThickness = 4,
				Radius = _ballRadius
			};

			// Rows start 400 below the ball and are stacked upward from there.
			_nextSpawnPosition = _velranex.Position + new Vector2(0, 400);
			
			// This static platform is never added to the scene. It supplies the size from which
			// every row height, step distance and speed is derived, so it must be set before any
			// spawn or movement runs.
			var platform = GetStaticPlatform();
			_referencePlatformRect = platform.BoundingRectangle(1);

			// The camera starts _velranexOffsetFromCamera above the ball, which is the resting
			// offset that MoveVelranex maintains.
			_camera.Position = _velranex.Position - new Vector2(0, _velranexOffsetFromCamera);
			_velranexLayer.SpriteManager.Root.Children.Add(_velranex);
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			// The spawn coroutine starts at activation, so the first rows appear while the intro
			// flash plays.
			ExecuteSequence(SpawnWalls ());

			// Flashes the ball between its own colour and the secondary colour. The Complete
			// handler is the only place where _hasStarted becomes true, which unlocks both
			// movement and taps.
			var clock = new ColorFromToAnimation(ClockManager)
			{
				From = _velranex.Color,
				To = Theme.SecondaryCircleColor,
				Duration = .25,
				AutoReverse = true,
				RepeatCount = 2,
				Apply = v =>
				{
					_velranex.Color = v;
				}
			};
			clock.Complete += (e,s)=>
			{
				_hasStarted = true;
			};
			clock.Start();
		}

		public override void OnLootCollected(Loot loot)
		{
			// A diamond is worth 100 bonus coins and a coin is worth 1; any other loot falls back
			// to the base handling.
			if (loot is DiamondLoot)
			{
				BonusCoins += 100;
			}
			else if (loot is CoinLoot)
			{
				BonusCoins += 1;
			}
			else
			{
				base.OnLootCollected(loot);
			}
		}

		public override void UpdateScore()
		{
			// The ball starts at Y 0 and climbs toward negative Y, so the absolute Y is the height
			// reached.
			Score = Math.Abs(_velranex.Position.Y);
		}

		protected override void OnUpdate(GameEngineTime time)
		{
			// After the run ends, one particle per frame is dropped at a random point inside the
			// view rectangle.
			if (IsComplete)
			{
				AddParticle(_particleLayer, MathUtil.RandomVector2(_camera.Position - new Vector2(240,400), _camera.Position + new Vector2(240,400)), Theme.ParticleColor);
			}
			else if (!IsPaused && _hasStarted)
			{
				UpdateCamera(time);
				UpdateVelranex(time);
			}

			// Runs even while paused or before the start, so platforms keep being updated and
			// recycled.
			UpdatePlatforms();

			base.OnUpdate(time);
		}

		void UpdateCamera(GameEngineTime time)
		{
			// Same rate as the ball's normal vertical speed: one platform height every _moveSpeed
			// seconds.
			float velocity = ((1.0f / (_moveSpeed)) * _referencePlatformRect.Height);

			_camera.Position -= new Vector2(0, (float)(velocity * time.ElapsedGameTime.TotalSeconds));
		}

		void UpdateVelranex(GameEngineTime time)
		{
			// Leaving the view rectangle, grown by the ball radius, ends the run and explodes the
			// ball. Movement still runs for the rest of this frame.
			if (System.Math.Abs(_velranex.Position.Y - _camera.Position.Y) > 400 + _ballRadius
				|| System.Math.Abs(_velranex.Position.X - _camera.Position.X) > 240 + _ballRadius)
			{
				OnLevelComplete ();
				_velranex.Explode(ClockManager, 12, 2, 600);
			}

			// The sideways pass runs first and decides wall contact and the jump state. The
			// vertical pass then resolves platforms the ball runs into from below while climbing.
			MoveVelranex(time, true);
			MoveVelranex(time, false);
			RotateVelranex(time);

			HitTestLoot();

			if (_velranex.IsDead)
			{
				OnLevelComplete();
			}
		}

		void HitTestLoot()
		{
			// Both rectangles are translated to world space before the test. Iterating backward
			// lets RemoveAt run inside the loop.
			var velranexBounds = _velranex.BoundingRectangle(1);
			velranexBounds.Translate(_velranex.Position);
			for (int i = _loot.Count - 1; i >= 0; i--)
			{
				var l = _loot[i];
				var lootBounds = l.Sprite.BoundingRectangle(1);
				lootBounds.Translate(l.Sprite.Position);
				if (BoundingRect.Intersect(velranexBounds, lootBounds))
				{
					// Dropped from the list before Collect, so later frames never test this loot
					// again.
					_loot.RemoveAt(i);
					l.Collect();
				}
			}
		}

		void RotateVelranex(GameEngineTime time)
		{
			// Points the ball along (0, -_moveDirection), so its orientation flips whenever the
			// direction changes. The time argument is not used.
			_velranex.Rotation = MathUtil.UnitVectorToRotation(new Vector2(0, -_moveDirection));
		}

		void MoveVelranex(GameEngineTime time, bool horizontal)
		{
			// The pre-move position and jump state are kept so the swept test below can
			// interpolate from the start, and so the platform can be told whether the ball was
			// airborne before this step.
			var originalPosition = _velranex.Position;
			var originalJumpState = _isVelranexInJump;
			if (horizontal)
			{
				// Example: a 40-wide reference platform gives a step of 30 + 20 = 50, so the ball
				// moves 50 / 0.05 = 1000 units per second in _moveDirection.
				var velocity = ((1.0f / _jumpSpeed) * GetStepDistance()) * _moveDirection;
				_velranex.Position += new Vector2((float)(velocity * time.ElapsedGameTime.TotalSeconds), 0);
				// The ball counts as airborne until a wall hit below proves otherwise.
				_isVelranexInJump = true;
			}
			else
			{
				var speedup = 1.0f;
				// While both Y values are negative, this difference equals
				// _velranexOffsetFromCamera when the ball is at its resting spot. A larger value
				// means a platform pushed the ball back, so it climbs 1.5 times faster to catch
				// up.
				if (Math.Abs(_camera.Position.Y) - Math.Abs(_velranex.Position.Y) > _velranexOffsetFromCamera)
				{
					speedup = 1.5f;
				}

				var velocity = (speedup / _moveSpeed) * _referencePlatformRect.Height;

				_velranex.Position -= new Vector2 (0, (float)(velocity * time.ElapsedGameTime.TotalSeconds));

				// If the catch-up would overshoot, the ball is pinned back to its resting offset
				// below the camera.
				if (Math.Abs(_camera.Position.Y) - Math.Abs(_velranex.Position.Y) < _velranexOffsetFromCamera)
				{
					_velranex.Position = new Vector2(_velranex.Position.X, _camera.Position.Y + _velranexOffsetFromCamera);
				}
			}

			// Only the wall the ball is heading toward is tested.
			var platforms = _moveDirection > 0 ? _rightPlatforms : _leftPlatforms;
			var distance = _velranex.Radius / 3f;
			// Sweeps the move in sub-steps of a third of the radius so that a fast sideways move
			// cannot pass through a platform. For example, a 20-unit move with radius 30 gives
			// ceil(20 / 10) = 2 steps, and a zero move still checks one step.
			var steps = Math.Max(1, (int)Math.Ceiling((_velranex.Position - originalPosition).Length() / distance));
			var hasHit = false;
			var hasFinalCollisionResult = false;
			var newPosition = _velranex.Position;
			// Platforms are inserted at the front of their lists, so walking backward visits the
			// oldest, lowest rows first.
			for(int i=platforms.Count - 1; i>=0; i--)
			{
				var p = platforms[i];
				if (!p.IsActive)
				{
					continue;
				}

				var pBounds = p.BoundingRectangle(1);
				pBounds.Translate(p.Position);

				// Each sub-step tests a square of side 2 * _ballRadius centred on the interpolated
				// position.
				for(int j = 0; j<steps && !hasHit; j++)
				{
					var interpolation = (j + 1) / (float)steps;
					var step = originalPosition + (_velranex.Position - originalPosition) * interpolation;

					var bBounds = new BoundingRect(
						new Vector2(-_ballRadius, -_ballRadius),
						new Vector2(_ballRadius, _ballRadius));

					bBounds.Min += step;
					bBounds.Max += step;

					// A cheap vertical reject before the full intersection test.
					if (pBounds.Bottom < bBounds.Top || pBounds.Top > bBounds.Bottom)
					{
						continue;
					}

					if (BoundingRect.Intersect(bBounds, pBounds))
					{
						if (horizontal)
						{
							if (!hasHit)
							{
								// Places the ball one unit clear of the face it ran into: the left
								// face minus the radius when moving right, or the right face plus
								// the radius when moving left.
								var left = _moveDirection > 0 ? pBounds.Left - _ballRadius - 1 : pBounds.Right + _ballRadius + 1;
								newPosition =
									new Vector2(left, _velranex.Position.Y);
								// Contact lands the ball on the wall, which enables a normal jump
								// and re-arms the double jump. The platform receives the jump
								// state the ball had before this move.
								_isVelranexInJump = false;
								_canDoubleJump = true;
								p.OnVelranexHit(_velranex, originalJumpState);
							}
							else
							{
								p.OnVelranexHit(_velranex, false);
							}
							hasHit = true;
						}
						else
						{
							// A platform met while climbing pushes the ball to one unit below the
							// platform's bottom. The vertical catch-up speed then closes the gap
							// to the camera.
							var top = pBounds.Bottom + _ballRadius + 1;
							newPosition = new Vector2(_velranex.Position.X, top);
							p.OnVelranexHit(_velranex, false);
							hasHit = true;
							// A vertical hit ends the search at once.
							hasFinalCollisionResult = true;
						}
						break;
					}
				}

				if (hasFinalCollisionResult)
				{
					break;
				}

				// A sideways hit becomes final here, so the loop stops at the next platform and
				// the first hit keeps its position.
				if (hasHit)
				{
					hasFinalCollisionResult = true;
				}
			}

			// With no hit, newPosition is still the moved position, so nothing changes.
			_velranex.Position = newPosition;
		}

		void UpdatePlatforms()
		{
			for(int i=_leftPlatforms.Count - 1; i>=0; i--)
			{
				var platform = _leftPlatforms[i];
				// Platforms more than 500 below the camera centre, which is 100 past the bottom of
				// the view, leave the scene and go back to their pool.
				if (platform.Position.Y > _camera.Position.Y + 500)
				{
					_platformLayer.SpriteManager.Root.Children.Remove(platform);
					_leftPlatforms.Remove(platform);
					ReturnPlatform(platform);
				}
				else
				{
					// Left platforms get the view area from the left edge to one step left of the
					// centre; right platforms get the mirror region.
					platform.Update(new BoundingRect(_camera.Position - new Vector2(240,400), _camera.Position + new Vector2(-GetStepDistance(),400)));
				}
			}

			for(int i=_rightPlatforms.Count - 1; i>=0; i--)
			{
				var platform = _rightPlatforms[i];
				if (platform.Position.Y > _camera.Position.Y + 500)
				{
					_platformLayer.SpriteManager.Root.Children.Remove(platform);
					_rightPlatforms.Remove(platform);
					ReturnPlatform(platform);
				}
				else
				{
					platform.Update(new BoundingRect(_camera.Position - new Vector2(-GetStepDistance(),400), _camera.Position + new Vector2(240,400)));
				}
			}

			for (int i = _loot.Count - 1; i >= 0; i--)
			{
				var loot = _loot[i];
				// Loot below the same line is only dropped from the list, so hit testing stops
				// considering it.
				if (loot.Sprite.Position.Y > _camera.Position.Y + 500)
				{
					_loot.Remove(loot);
				}
			}
		}

		void ReturnPlatform(VelranexBouncePlatform platform)
		{
			// The order of the checks matters because moving platforms are StaticPlatforms with
			// IsMoving set. A BreakingPlatform whose IsActive is false matches no branch and is
			// not pooled.
			if (platform is DeathPlatform)
			{
				_deathPlatforms.Add(platform as DeathPlatform);
			}
			else if (platform is BreakingPlatform && platform.IsActive)
			{
				_breakingPlatforms.Add(platform as BreakingPlatform);
			}
			else if (platform is StaticPlatform && platform.IsMoving)
			{
				_movingPlatforms.Add(platform as StaticPlatform);
			}
			else if (platform is StaticPlatform && !platform.IsMoving)
			{
				_staticPlatforms.Add(platform as StaticPlatform);
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			// Taps move the ball only during a live run, and only when the upgrade HUD did not
			// take the touch.
			if (_hasStarted && !IsComplete && !IsPaused && !UpgradeHudHandledInput)
			{
				Jump();
			}

			// Cleared after every touch, so the HUD flag suppresses only the touch it was set for.
			UpgradeHudHandledInput = false;
		}

		void Jump()
		{
			// Reversing direction is free while the ball touches a wall.
			if (!_isVelranexInJump)
			{
				_isVelranexInJump = true;
				_moveDirection *= -1;
			}
			else if (_canDoubleJump && EnabledUpgrades.ContainsKey("DoubleJump"))
			{
				_canDoubleJump = false;

				var upgrade = EnabledUpgrades["DoubleJump"];

				if (upgrade.TryConsume(LevelDescriptor.ID, 1))
				{
					_isVelranexInJump = true;
					_moveDirection *= -1;

					UpgradeHud.OnUpgradeSelected(upgrade);
				}
			}
		}

		/// <summary>
		/// Drives the whole level. It runs the intro, then a series of stages, each repeating its
		/// patterns while the ball is above a depth threshold. The thresholds are -10000, -20000,
		/// -30000, -40000, -60000, -90000, -120000, -160000, -200000, -240000 and -280000; past the
		/// last one, patterns are picked at random forever. Because each pattern first waits for
		/// SpawnOffScreen, each loop condition is rechecked only as the camera climbs.
		/// </summary>
		IEnumerable<IOperation> SpawnWalls ()
		{
			yield return BasicOps.SubSequence (SpawnIntro ());

			int depth = -10000;
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.SubSequence (SpawnStraightHallway (
					MathUtil.RandomInt (3),
					MathUtil.RandomInt (6, 10),
					MathUtil.RandomInt (4, 8)
					));
			}

			depth -= 10000;
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.SubSequence (SpawnZigZag (
					MathUtil.RandomInt (3),
					MathUtil.RandomInt (6, 10),
					MathUtil.RandomInt (2, 6),
					true,
					true
					));
			}

			depth -= 10000;
			// From the third stage on, each stage opens with a moving-side block, and that block
			// also holds a death platform.
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.SubSequence (SpawnBreakHallway (
					MathUtil.RandomInt (3),
					MathUtil.RandomInt (6, 10),
					MathUtil.RandomInt (2, 6),
					false
					));
			}

			depth -= 10000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.SubSequence (SpawnZigZag (
					MathUtil.RandomInt (3),
					MathUtil.RandomInt (6, 10),
					MathUtil.RandomInt (2, 6),
					true,
					false
					));
			}

			depth -= 20000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				if (MathUtil.RandomBool ())
				{
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 6),
						true,
						false
						));
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 6),
						true,
						false
						));
				}
				else
				{
					yield return BasicOps.SubSequence (SpawnBreakHallway (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 6),
						false
						));
					yield return BasicOps.SubSequence (SpawnBreakHallway (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 6),
						false
						));
				}
			}

			depth -= 30000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.Random (new IOperation[]
				{
					BasicOps.SubSequence (SpawnBreakTraps (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						false
						)),
					BasicOps.SubSequence (SpawnBreakHallway (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (2, 6),
						false
						))
				});
			}

			depth -= 30000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				if (MathUtil.RandomBool ())
				{
					yield return BasicOps.SubSequence (SpawnPincher (false));
				}
				else
				{
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (2, 3),
						false,
						false
						));
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (2, 3),
						false,
						false
						));
				}
			}

			depth -= 40000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				if (MathUtil.RandomBool ())
				{
					yield return BasicOps.SubSequence (SpawnBreakTraps (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						false
						));
					yield return BasicOps.Random (new IOperation[]
					{
						BasicOps.SubSequence (SpawnBreakTraps (
							MathUtil.RandomInt (3),
							MathUtil.RandomInt (3, 10),
							false
							)),
						BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()))
					});
					yield return BasicOps.SubSequence (SpawnBreakTraps (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						false
						));
				}
				else
				{
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 4),
						false,
						false
						));
					yield return BasicOps.Random (new IOperation[]
					{
						BasicOps.SubSequence (SpawnBreakTraps (
							MathUtil.RandomInt (3),
							MathUtil.RandomInt (3, 10),
							false
							)),
						BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()))
					});
					yield return BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 4),
						false,
						false
						));
				}
			}

			depth -= 40000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.Random (new IOperation[]
				{
					BasicOps.SubSequence (SpawnPincher (true)),
					BasicOps.SubSequence (SpawnBreakTraps (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						true
						))
				});
			}

			depth -= 40000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.Random (new IOperation[]
				{
					BasicOps.SubSequence (SpawnBreakHallway (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (2, 6),
						true
						)),
					BasicOps.SubSequence (SpawnDeathZigZag (
						MathUtil.RandomInt (2, 4),
						MathUtil.RandomInt (4, 7)
						))
				});
			}

			depth -= 40000;
			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));
			while (_velranex.Position.Y > depth)
			{
				yield return BasicOps.Random (new IOperation[]
				{
					BasicOps.SubSequence (SpawnPincher (true)),
					BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						MathUtil.RandomInt (2, 4),
						false,
						false
						))
				});
			}

			yield return BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ()));

			// Past the last threshold the generator never finishes.
			while (true)
			{
				yield return BasicOps.Random (new IOperation[]
				{
					BasicOps.SubSequence (SpawnStraightHallway (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (4, 8)
						)),
					BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (6, 10),
						MathUtil.RandomInt (2, 3),
						false,
						false
						)),
					BasicOps.SubSequence (SpawnZigZag (
						MathUtil.RandomInt (2, 4),
						MathUtil.RandomInt (2, 4),
						MathUtil.RandomInt (1, 3),
						false,
						false
						)),
					BasicOps.SubSequence (SpawnMovingSide (MathUtil.RandomBool ())),
					BasicOps.SubSequence (SpawnBreakTraps (
						MathUtil.RandomInt (3),
						MathUtil.RandomInt (3, 10),
						false
						)),
					BasicOps.SubSequence (SpawnDeathZigZag (
						MathUtil.RandomInt (2, 4),
						MathUtil.RandomInt (4, 7)
						)),
					BasicOps.SubSequence (SpawnPincher (false)),
					BasicOps.SubSequence (SpawnPincher (true))
				});
			}
		}

		IEnumerable<IOperation> SpawnIntro ()
		{
			// Every pattern first waits until the next row is within 800 units of the camera, then
			// places all of its rows in a single action.
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					int leftColumn = -5;
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = 5;
					rightColumn = CleanRightColumn (rightColumn);

					// Fifteen rows at the outermost columns, -5 and 5, give the widest corridor to
					// start in.
					for (int i = 0; i < 15; i++)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					}

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnStraightHallway (int offset, int width, int length)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					// Example: offset 2 and width 8 give left column -3 and right column 5. Offset
					// 1 and width 3 give -4 and -1, which CleanRightColumn lifts to 1.
					int leftColumn = -5 + Math.Abs(offset);
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = leftColumn + width;
					rightColumn = CleanRightColumn (rightColumn);
					for (int i = 0; i < length; i++)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					}

					// Recorded for SpawnHalfHallway.
					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnBreakHallway (int offset, int width, int length, 
			bool allowDeath)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					int leftColumn = -5 + Math.Abs(offset);
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = leftColumn + width;
					rightColumn = CleanRightColumn (rightColumn);

					// Rows come in pairs. One side gets a solid platform (a death platform on the
					// pair's second row when allowDeath is set) and the other side gets a breaking
					// one; the sides swap with each pair.
					bool left = true;
					for (int i = 0; i < length; i++)
					{
						for (int k = 0; k < 2; k++)
						{
							VelranexBouncePlatform p = GetStaticPlatform ();
							if (allowDeath && k > 0)
							{
								p = GetDeathPlatform ();
							}

							if (left)
							{
								AddRow (leftColumn, p, rightColumn, GetBreakingPlatform ());
							}
							else
							{
								AddRow (leftColumn, GetBreakingPlatform (), rightColumn, p);
							}
							// The inner increments also advance i, so each outer pass uses three
							// from length while adding two rows. Length 2 gives 2 rows, and length
							// 6 gives 4.
							i++;
						}

						left = !left;
					}

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnDeathZigZag (int offset, int width)
		{
			yield return BasicOps.WaitUntil(SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					int leftColumn = -5 + Math.Abs(offset);
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = leftColumn + width;
					rightColumn = CleanRightColumn (rightColumn);

					// Six rows with a death platform on alternating sides, separated by rows that
					// are safe on both sides.
					AddRow (leftColumn, GetDeathPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetDeathPlatform ());
					AddRow (leftColumn, GetDeathPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetDeathPlatform ());

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnZigZag (int offset, int width, int length, bool overlap, bool stopper)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					int leftColumn = -5 + Math.Abs(offset);
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = leftColumn + width;
					rightColumn = CleanRightColumn (rightColumn);

					// Four blocks of length rows alternate between a right-only wall and a
					// left-only wall, leaving gaps on the other side.
					for (int i = 0; i < length; i++)
					{
						AddRow (leftColumn, null, rightColumn, GetStaticPlatform ());
					}
					// overlap adds a row with both walls at each of the three junctions. stopper
					// then adds a further row with the wall the previous block used moved one
					// column inward, clamped to its range.
					if (overlap)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
						if (stopper)
						{
							int newRightColumn = CleanRightColumn (rightColumn - 1);
							AddRow (leftColumn, GetStaticPlatform (), newRightColumn, GetStaticPlatform ());
						}
					}
					for (int i = 0; i < length; i++)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, null);
					}
					if (overlap)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
						if (stopper)
						{
							int newLeftColumn = CleanLeftColumn (leftColumn + 1);
							AddRow (newLeftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
						}
					}
					for (int i = 0; i < length; i++)
					{
						AddRow (leftColumn, null, rightColumn, GetStaticPlatform ());
					}
					if (overlap)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
						if (stopper)
						{
							int newRightColumn = CleanRightColumn (rightColumn - 1);
							AddRow (leftColumn, GetStaticPlatform (), newRightColumn, GetStaticPlatform ());
						}
					}
					for (int i = 0; i < length; i++)
					{
						AddRow (leftColumn, GetStaticPlatform (), rightColumn, null);
					}

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnPincher (bool breakPlatforms)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					var leftColumn = -5;
					leftColumn = CleanLeftColumn (leftColumn);

					var rightColumn = 5;
					rightColumn = CleanRightColumn (rightColumn);

					// Both walls close in by one column per row, starting from ±5. After rows at
					// ±5, ±4, ±3 and ±2, the left column reaches -1 and the loop stops, leaving
					// _lastLeft at -1 and _lastRight at 1.
					while (leftColumn != -1 && rightColumn != 1)
					{
						if (breakPlatforms)
						{
							AddRow (leftColumn, GetBreakingPlatform (), rightColumn, GetBreakingPlatform ());
						}
						else
						{
							AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
						}

						leftColumn++;
						rightColumn--;
					}

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnHalfHallway (bool left, int position, int length)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					// Places length rows on one side only, at column -|position| on the left or
					// |position| on the right. The other side gets no platform, so the stored
					// column passed for it is never checked. The magnitude of position must be 1
					// to 5, or AddRow throws.
					for (int i = 0; i < length; i++)
					{
						if (left)
						{
							AddRow (Math.Abs(position) * -1, GetStaticPlatform (), _lastRight, null);
						}
						else
						{
							AddRow (_lastLeft, null, Math.Abs(position), GetStaticPlatform ());
						}
					}
				});
		}

		IEnumerable<IOperation> SpawnBreakTraps (int offset, int width, bool allowDeath)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
				{
					int leftColumn = -5 + Math.Abs(offset);
					leftColumn = CleanLeftColumn (leftColumn);

					int rightColumn = leftColumn + width;
					rightColumn = CleanRightColumn (rightColumn);

					// Two rows at the chosen width, then one row widened by a column on each side
					// with breaking platforms (or, with allowDeath, a random mix that may include
					// a death platform), then two rows narrowed back.
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());

					leftColumn = CleanLeftColumn (leftColumn - 1);
					rightColumn = CleanRightColumn (rightColumn + 1);

					if (allowDeath)
					{
						AddRowRandom (leftColumn, rightColumn, GetDeathPlatform (), GetBreakingPlatform (), GetBreakingPlatform ());
					}
					else
					{
						AddRow (leftColumn, GetBreakingPlatform (), rightColumn, GetBreakingPlatform ());
					}

					// When the widening was clamped at -5 or 5, narrowing lands one column inside
					// the starting one. For example, a left column of -5 stays -5 when widened,
					// then becomes -4.
					leftColumn = CleanLeftColumn (leftColumn + 1);
					rightColumn = CleanRightColumn (rightColumn - 1);

					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());
					AddRow (leftColumn, GetStaticPlatform (), rightColumn, GetStaticPlatform ());

					_lastLeft = leftColumn;
					_lastRight = rightColumn;
				});
		}

		IEnumerable<IOperation> SpawnMovingSide (bool leftMoving)
		{
			yield return BasicOps.WaitUntil (SpawnOffScreen);
			yield return BasicOps.Action (() =>
			{
				// Five rows at the outer columns. All moving platforms sit on the leftMoving side;
				// the other side is static except in the middle row, which holds a death platform.
				for (int i = 0; i < 2; i++)
				{
					var staticA = GetStaticPlatform ();
					var movingA = GetMovingPlatform ();
					if (leftMoving)
					{
						AddRow (-5, movingA, 5, staticA);
					}
					else
					{
						AddRow (-5, staticA, 5, movingA);
					}
				}
				var deathPlatform = GetDeathPlatform();
				var movingB = GetMovingPlatform ();
				if (leftMoving)
				{
					AddRow (-5, movingB, 5, deathPlatform);
				}
				else
				{
					AddRow (-5, deathPlatform, 5, movingB);
				}

				for (int i = 0; i < 2; i++)
				{
					var staticB = GetStaticPlatform ();
					var movingC = GetMovingPlatform ();
					if (leftMoving)
					{
						AddRow (-5, movingC, 5, staticB);
					}
					else
					{
						AddRow (-5, staticB, 5, movingC);
					}
				}
			});
		}

		StaticPlatform GetStaticPlatform ()
		{
			StaticPlatform p = null;
			// Reuses the head of the pool only if it is active; otherwise it builds a new platform
			// with ViewportCullingEnabled set. An inactive head stays in the pool.
			if (_staticPlatforms.Count > 0 && _staticPlatforms [0].IsActive)
			{
				p = _staticPlatforms [0];
				_staticPlatforms.Remove (p);
			}
			if (p == null)
			{
				p = new StaticPlatform (TaptitudeGame.Content, ClockManager, true);
				p.ViewportCullingEnabled = true;
			}

			return p;
		}

		BreakingPlatform GetBreakingPlatform ()
		{
			BreakingPlatform p = null;
			// Same pooling rule as GetStaticPlatform; newly built platforms also get _breakOffset.
			if (_breakingPlatforms.Count > 0 && _breakingPlatforms [0].IsActive)
			{
				p = _breakingPlatforms [0];
				_breakingPlatforms.Remove (p);
			}
			if (p == null)
			{
				p = new BreakingPlatform (TaptitudeGame.Content, ClockManager, true)
				{
					BreakOffset = _breakOffset
				};
				p.ViewportCullingEnabled = true;
			}

			return p;
		}

		DeathPlatform GetDeathPlatform ()
		{
			DeathPlatform p = null;
			if (_deathPlatforms.Count > 0 && _deathPlatforms [0].IsActive)
			{
				p = _deathPlatforms [0];
				_deathPlatforms.Remove (p);
			}
			if (p == null)
			{
				p = new DeathPlatform (TaptitudeGame.Content, ClockManager, true);
				p.ViewportCullingEnabled = true;
			}

			return p;
		}

		StaticPlatform GetMovingPlatform ()
		{
			StaticPlatform p = null;
			// Moving platforms are StaticPlatforms with IsMoving set, kept in their own pool.
			if (_movingPlatforms.Count > 0 && _movingPlatforms [0].IsActive)
			{
				p = _movingPlatforms [0];
				_movingPlatforms.Remove (p);
			}
			if (p == null)
			{
				p = new StaticPlatform (TaptitudeGame.Content, ClockManager, true)
				{
					IsMoving = true
				};
				p.ViewportCullingEnabled = true;
			}

			return p;
		}

		void AddRowRandom(int leftColumn, int rightColumn, VelranexBouncePlatform randomPlatform, 
			VelranexBouncePlatform defaultPlatform1, VelranexBouncePlatform defaultPlatform2)
		{
			// Values 0 to 3 put randomPlatform on one side with a default platform on the other. 4
			// and any other value place only the two defaults, in either order.
			var col = MathUtil.RandomInt (6);

			if (col == 0)
			{
				AddRow (leftColumn, randomPlatform, rightColumn, defaultPlatform1);
			}
			else if (col == 1)
			{
				AddRow (leftColumn, defaultPlatform1, rightColumn, randomPlatform);
			}
			else if (col == 2)
			{
				AddRow (leftColumn, randomPlatform, rightColumn, defaultPlatform2);
			}
			else if (col == 3)
			{
				AddRow (leftColumn, defaultPlatform2, rightColumn, randomPlatform);
			}
			else if (col == 4)
			{
				AddRow (leftColumn, defaultPlatform2, rightColumn, defaultPlatform1);
			}
			else
			{
				AddRow (leftColumn, defaultPlatform1, rightColumn, defaultPlatform2);
			}
		}

		void AddRow (int leftColumn, VelranexBouncePlatform leftPlatform, int rightColumn, VelranexBouncePlatform rightPlatform)
		{
			if (leftPlatform != null)
			{
				// Left walls must use columns -5 to -1, and right walls 1 to 5. The check runs
				// only for a non-null platform, so a side left empty ignores its column.
				if (leftColumn >= 0 || leftColumn < -5)
				{
					throw new Exception ("invalid column");
				}

				// The column times the step distance: with a step of 50, column -3 sits at x =
				// -150.
				leftPlatform.Position = _nextSpawnPosition + new Vector2 (GetWallOffset (leftColumn), 0);
				leftPlatform.Tag = leftColumn;
				// Inserting at the front keeps each list ordered newest, and therefore highest,
				// first.
				_leftPlatforms.Insert (0, leftPlatform);
				_platformLayer.SpriteManager.Root.Children.Add (leftPlatform);

				// A 5% diamond roll is tried first when IceBling is enabled. If it fails, or
				// IceBling is off, Bling gets its own 35% coin roll. Loot sits one ball radius
				// inward from the platform centre.
				if (EnabledUpgrades.ContainsKey("IceBling") && MathUtil.RandomFloat() < .05f)
				{
					var diamond = new DiamondLoot(this, _platformLayer.SpriteManager.Root, leftPlatform.Position 
						+ new Vector2(_ballRadius, 0));
					_loot.Insert(0, diamond);
				}
				else if (EnabledUpgrades.ContainsKey("Bling") && MathUtil.RandomFloat() < .35f)
				{
					var coin = new CoinLoot (this, _platformLayer.SpriteManager.Root, leftPlatform.Position 
						+ new Vector2(_ballRadius, 0), 0);
					_loot.Insert(0, coin);
				}
			}
			if (rightPlatform != null)
			{
				if (rightColumn <= 0 || rightColumn > 5)
				{
					throw new Exception ("invalid column");
				}

				rightPlatform.Position = _nextSpawnPosition + new Vector2 (GetWallOffset (rightColumn), 0);
				rightPlatform.Tag = rightColumn;
				_rightPlatforms.Insert (0, rightPlatform);
				_platformLayer.SpriteManager.Root.Children.Add (rightPlatform);

				if (EnabledUpgrades.ContainsKey("IceBling") && MathUtil.RandomFloat() < .05f)
				{
					var diamond = new DiamondLoot(this, _platformLayer.SpriteManager.Root, rightPlatform.Position 
						- new Vector2(_ballRadius, 0));
					_loot.Insert(0, diamond);
				}
				else if (EnabledUpgrades.ContainsKey("Bling") && MathUtil.RandomFloat() < .35f)
				{
					var coin = new CoinLoot (this, _platformLayer.SpriteManager.Root, rightPlatform.Position 
						- new Vector2(_ballRadius, 0), 0);
					_loot.Insert(0, coin);
				}
			}

			// The row advances even when both sides are null, which leaves a gap row.
			IncrementRow ();
		}

		float GetWallOffset (int column)
		{
			return GetStepDistance () * column;
		}

		void IncrementRow ()
		{
			// Rows are stacked exactly one reference-platform height apart.
			_nextSpawnPosition -= new Vector2 (0, _referencePlatformRect.Height);
		}

		float GetStepDistance ()
		{
			// The centre-to-centre distance between a platform and the ball when they touch
			// side-on: half the platform width plus the ball radius. A platform in column 1
			// therefore touches a ball at x = 0.
			return _ballRadius + (_referencePlatformRect.Width / 2f);
		}

		int CleanLeftColumn (int column)
		{
			int i = column;
			// Clamps to -5..-1: -7 becomes -5, and 0 becomes -1.
			i = i < -5 ? -5 : i;
			i = i > -1 ? -1 : i;
			return i;
		}

		int CleanRightColumn (int column)
		{
			int i = column;
			// Clamps to 1..5: 6 becomes 5, and 0 becomes 1.
			i = i > 5 ? 5 : i;
			i = i < 1 ? 1 : i;
			return i;
		}

		bool SpawnOffScreen (float time)
		{
			// True once the next row is within 800 units of the camera centre, which is less than
			// 400 beyond the top of the view. The time argument is ignored.
			return Math.Abs (_nextSpawnPosition.Y - _camera.Position.Y) < 800;
		}

		/// <summary>
		/// Explicit interface member that returns the inherited ScreenManager.
		/// </summary>
		ScreenManager IVelranexScreen.ScreenManager
		{
			get
			{
				return ScreenManager;
			}
		}
	}
}
