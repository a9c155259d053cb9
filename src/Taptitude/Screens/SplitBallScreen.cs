/*
 * Runs a round-based game on a 20×24 cell grid, where Box2D balls bounce at a constant speed and a
 * drag from a cell launches two sensor tracks in opposite directions along one axis. The touch
 * handlers set a cursor mode and queue the tracks. OnUpdate copies body positions back to the ball
 * sprites and moves the tracks one cell every 0.2 seconds. A track that reaches a solid cell turns
 * its cells solid and flood-fills each side, and regions with no ball become solid too; a ball
 * touching a sensor cell cancels the tracks of that sensor state and costs a life. A solid
 * interior of 75% ends the round, and after a timer the next round starts with one more ball,
 * while each GridCell owns the sprite and static body that match its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Descriptors;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Box2D.XNA;
using Taptitude.Sprites;
using Taptitude.Stats;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Screens
{
	public class SplitBallScreen
		: TaptitudeGameScreen
	{
		/// <summary>
		/// A radius of 12 px is half a cell, so a ball is one cell wide; WorldToPhysics(12) = 0.5
		/// is also the half-extent of every cell box.
		/// </summary>
		const float c_ballRadius = 12f;
		/// <summary>
		/// Rows of _grid, which is indexed [y, x]; 24 rows of 24 px span pixel y 224 to 800 (see
		/// CellToWorldY).
		/// </summary>
		const int c_gridHeight = 24;
		/// <summary>
		/// Columns; 20 columns of 24 px span the full 480 px width.
		/// </summary>
		const int c_gridWidth = 20;
		/// <summary>
		/// Also the physics scale: one Box2D unit is one cell, so 24 pixels.
		/// </summary>
		const float c_cellSize = 24;

		public SplitBallScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{
		}

		protected override void SetUpgradeHudMargin()
		{
			UpgradeHud.Margin = new Thickness(10f, 130f, 0f, 0f);
		}


		public override void UpdateScore()
		{
		}

		public override void LoadLevel()
		{
			// Always set the base method first so all level descriptor stuffs can be set
			base.LoadLevel();

			_solidLayer = base.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			_ballLayer = base.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			_cursorLayer = base.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			_particleLayer = base.AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

			_cursorSprite = new FrameSprite();
			_cursorLayer.SpriteManager.Root.Children.Add(_cursorSprite);

			// Cells are built once as Empty and hold no sprite or body yet; ResetGrid in
			// StartRound gives the boundary ring its solid bodies.
			for (int y = 0, height = _grid.GetLength(0); y < height; y++)
			{
				for (int x = 0, width = _grid.GetLength(1); x < width; x++)
				{
					_grid[y, x] = new GridCell(this, x, y);
				}
			}

			// Add progress indicator overlay
			ProgressText = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>("Fonts\\Score"))
			{
				Position = new Vector2(10f, 105f),
				Color = Color.White,
				HorizontalAlignment = TextHorizontalAlignment.Left
			};
			OverlayLayer.SpriteManager.Root.Children.Add(ProgressText);

			// Add lives indicator overlay
			LivesText = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>("Fonts\\Score"))
			{
				Position = new Vector2(470, 105f),
				Color = Color.White,
				HorizontalAlignment = TextHorizontalAlignment.Right
			};
			OverlayLayer.SpriteManager.Root.Children.Add(LivesText);


			ReasonText.Position = new Vector2(240f, 400f);

			// Set up physics
			PhysicsManager.World.Gravity = Vector2.Zero;
			// Contacts are the only way a ball can break a track; see OnCellHit.
			PhysicsManager.BeginContact += OnBeginContact;

			// This must come after ProgressText is created, because StartRound sets RoundProgress,
			// whose setter writes ProgressText.Text.
			StartRound(_currentRound);

			// Set score and progress AFTER round is started to trigger updates
			Score = 0f;
			// The Lives setter writes LivesText.Text, so this line has to follow the creation of
			// LivesText.
			Lives = 3;
		}

		protected TextSprite ProgressText { get; set; }
		protected TextSprite LivesText { get; set; }

		/// <summary>
		/// Box2D gives the two fixtures in no fixed order, so both pairings are tested; ball
		/// fixtures carry their sprite as user data and cell fixtures carry their GridCell.
		/// </summary>
		void OnBeginContact(Contact c)
		{
			object userDataA = c.GetFixtureA().GetUserData();
			object userDataB = c.GetFixtureB().GetUserData();

			if (userDataA is GridCell && userDataB is TaptitudeCircleSprite)
			{
				OnCellHit(userDataA as GridCell);
			}

			if (userDataB is GridCell && userDataA is TaptitudeCircleSprite)
			{
				OnCellHit(userDataB as GridCell);
			}
		}

		void OnCellHit(GridCell gridCell)
		{
			// Only sensor cells matter here; solid cells are walls the balls bounce off, and Empty
			// cells have no body at all.
			if (gridCell.State == CellState.Sensor1 || gridCell.State == CellState.Sensor2)
			{
				CellState state = gridCell.State;
				// Sensor has been hit, all related tracks must be cancelled
				for (int i = _tracks.Count - 1; i >= 0; i--)
				{
					// The loop runs backward because OnTrackCancelled removes from _tracks. Only
					// tracks with the matching state are dropped, so a hit on a Sensor1 cell
					// leaves the Sensor2 half still running.
					if (_tracks[i].CellState == state)
						OnTrackCancelled(_tracks[i], gridCell);
				}
			}
		}

		/// <summary>
		/// Round n starts with only the boundary solid, zero progress, no tracks and n fresh balls,
		/// so round 3 has 3 balls.
		/// </summary>
		void StartRound(int round)
		{
			_roundComplete = false;
			RoundProgress = 0f;
			ResetGrid();
			ClearBalls();
			_tracks.Clear();
			for (int i = 0; i < round; i++)
				AddBall();

			// Start round
			ShowReason("Round " + round);
		}

		/// <summary>
		/// Fades ReasonText to white over one second, then at 2.5 seconds starts a one-second fade
		/// to transparent; the text itself is set at once.
		/// </summary>
		void ShowReason(string reason)
		{
			var fadeIn = new ColorFromToAnimation(ClockManager)
			{
				From = ReasonText.Color,
				To = Color.White,
				Duration = 1d,
				Apply = v => ReasonText.Color = v
			};
			fadeIn.Start();

			var fadeOut = new ColorFromToAnimation(ClockManager)
			{
				From = ReasonText.Color,
				To = Color.Transparent,
				BeginOffset = 2.5d,
				Duration = 1d,
				Apply = v => ReasonText.Color = v
			};
			fadeOut.Start();
			ReasonText.Text = reason;
		}

		/// <summary>
		/// Each ball's Tag holds its Body (set in AddBall), so the body is destroyed as the sprite
		/// is removed.
		/// </summary>
		void ClearBalls()
		{
			foreach (var b in _balls)
			{
				_ballLayer.SpriteManager.Root.Children.Remove(b);
				PhysicsManager.World.DestroyBody(b.Tag as Body);
			}
			_balls.Clear();
		}

		/// <summary>
		/// Picks random spots inside the play area, inset by the radius, until the nearest ball is
		/// at least one cell (24 px) away or 500 tries are used up, and keeps the last pick either
		/// way. The first ball ends the loop after one try because the list is empty.
		/// </summary>
		void AddBall()
		{
			Vector2 pos;
			float attempts = 500;

			// Find a random place that's far away enough away from existing balls
			do
			{
				pos = MathUtil.RandomVector2(_playArea.Min + new Vector2(c_ballRadius), _playArea.Max - new Vector2(c_ballRadius));
				attempts--;
			} while (attempts > 0 && _balls.Count > 0 && _balls.Select(b => (b.Position - pos).Length()).Min() < c_cellSize);

			// Position and Velocity are in pixels, and the length of Velocity is the speed
			// UpdateBalls holds this ball to from now on.
			var ball = new TaptitudeCircleSprite(Content)
			{
				Position = pos,
				Velocity = MathUtil.RandomCircularVector2(72f, 120f),
				Radius = c_ballRadius,
				Color = Color.Red
			};
			_ballLayer.SpriteManager.Root.Children.Add(ball);
			_balls.Add(ball);

			var body = CreateBallBody(ball);
			body.Position = WorldToPhysics(ball.Position);
			body.SetLinearVelocity(WorldToPhysics(ball.Velocity));

			// UpdateBalls and ClearBalls reach the body through this Tag.
			ball.Tag = body;
		}

		/// <summary>
		/// No damping, zero friction and restitution 1 make bounces lose no energy; bullet turns on
		/// Box2D continuous collision, which suits walls only one cell thick.
		/// </summary>
		protected Body CreateBallBody(TaptitudeCircleSprite sprite)
		{
			BodyDef bodyDef = new BodyDef();
			bodyDef.type = BodyType.Dynamic;
			bodyDef.angularDamping = 0f;
			bodyDef.linearDamping = 0f;
			bodyDef.bullet = true;

			Body body = PhysicsManager.World.CreateBody(bodyDef);
			CircleShape circleShape = new CircleShape();
			// 12 / 24 = 0.5 units.
			circleShape._radius = WorldToPhysics(c_ballRadius);

			FixtureDef fixtureDef = new FixtureDef();
			fixtureDef.shape = circleShape;
			fixtureDef.density = 1.0f;
			fixtureDef.restitution = 1f;
			fixtureDef.friction = 0f;
			fixtureDef.userData = sprite;

			body.CreateFixture(fixtureDef);
			return body;
		}

		/// <summary>
		/// Pixels to Box2D units, dividing by cell size with no 224 offset, so 48 px becomes 2.0
		/// units; the physics origin is the pixel origin.
		/// </summary>
		float WorldToPhysics(float world)
		{
			return world / c_cellSize;
		}

		float PhysicsToWorld(float physics)
		{
			return physics * c_cellSize;
		}

		Vector2 WorldToPhysics(Vector2 world)
		{
			return world / c_cellSize;
		}

		Vector2 PhysicsToWorld(Vector2 physics)
		{
			return physics * c_cellSize;
		}

		/// <summary>
		/// The outer ring becomes Solid and the rest Empty; the State setter only rebuilds cells
		/// whose state actually changes.
		/// </summary>
		void ResetGrid()
		{
			for (int y = 0, height = _grid.GetLength(0); y < height; y++)
			{
				for (int x = 0, width = _grid.GetLength(1); x < width; x++)
				{
					// Boundary cells
					if (y == 0 || y == height - 1 || x == 0 || x == width - 1)
						_grid[y, x].State = CellState.Solid;
					// Empty cells
					else
						_grid[y, x].State = CellState.Empty;
				}
			}
		}

		protected override void OnTouchBegin(int id, Vector2 position)
		{
			base.OnTouchBegin(id, position);

			if (IsPaused && IsComplete)
				return;

			if (_roundComplete)
				return;

			// Anchoring needs no tracks in flight and a touch inside the play area. For example, a
			// touch at (100, 300) maps to cell (4.17, 3.17), floors to (4, 3), then +0.5 puts the
			// cursor at pixel (108, 308), that cell's center.
			if (_tracks.Count == 0 && BoundingRect.ContainsPoint(_playArea, position))
			{
				// Set cursor position
				_cursorSprite.Position = CellToWorld(MathUtil.Floor(WorldToCell(position)) + new Vector2(0.5f));

				Cursor = CursorMode.Anchor;
			}
			else
			{
				// With None, the later move and release handlers do nothing for this touch.
				Cursor = CursorMode.None;
			}
		}

		/// <summary>
		/// Staying within 48 px (two cells) of the anchor keeps Anchor; beyond that, the larger
		/// axis wins, so an offset of (60, -20) gives Horizontal.
		/// </summary>
		void UpdateCursor(Vector2 position)
		{
			if (IsPaused && IsComplete)
				return;

			if (Cursor == CursorMode.None)
				return;

			var d = position - _cursorSprite.Position;
			if (d.Length() < 48)
				Cursor = CursorMode.Anchor;
			else if (Math.Abs(d.X) > Math.Abs(d.Y))
				Cursor = CursorMode.Horizontal;
			else
				Cursor = CursorMode.Vertical;
		}


		protected override void OnTouchEnd(int id, Vector2 position)
		{
			base.OnTouchEnd(id, position);

			// The release position decides the final mode, so a release near the anchor adds no
			// track.
			UpdateCursor(position);

			if (IsPaused && IsComplete)
				return;

			if (Cursor == CursorMode.None)
				return;

			Vector2 cursorCell = MathUtil.Floor(WorldToCell(_cursorSprite.Position));
			// Anchor has no case here; it falls through to clearing the cursor. Both tracks of a
			// pair start in the anchor cell but carry different sensor states, so a ball hit
			// cancels only one half.
			switch (Cursor)
			{
			case CursorMode.Horizontal:
				// Sensor track moving to the right
				_tracks.Add(new Track(this, (int)cursorCell.X, (int)cursorCell.Y, 1, 0, CellState.Sensor1));
				// Sensor track moving to the left
				_tracks.Add(new Track(this, (int)cursorCell.X, (int)cursorCell.Y, -1, 0, CellState.Sensor2));
				break;
			case CursorMode.Vertical:
				// Sensor track moving down
				_tracks.Add(new Track(this, (int)cursorCell.X, (int)cursorCell.Y, 0, 1, CellState.Sensor1));
				// Sensor track moving up
				_tracks.Add(new Track(this, (int)cursorCell.X, (int)cursorCell.Y, 0, -1, CellState.Sensor2));
				break;
			}

			Cursor = CursorMode.None;
			_trackDelay = 0f; //immediately update on first frame
		}

		protected override void OnTouchMove(int id, Vector2 position)
		{
			base.OnTouchMove(id, position);

			// Update cursor based on movement position
			UpdateCursor(position);
		}

		/// <summary>
		/// Once the level is complete, balls and tracks freeze and five particles are added each
		/// frame at random points across the 480×800 screen.
		/// </summary>
		protected override void OnUpdate(GameEngineTime time)
		{
			if (!IsComplete)
			{
				UpdateBalls();
				UpdateTracks((float)time.ElapsedGameTime.TotalSeconds);
			}
			else // Add some particles to incite level completion
			{
				for (int i = 0; i < 5; ++i)
					AddParticle(_particleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
			}


			base.OnUpdate(time);
		}

		/// <summary>
		/// Moves every track one cell per 0.2 s tick.
		/// </summary>
		void UpdateTracks(float elapsed)
		{
			// Update all sensors
			_trackDelay -= elapsed;
			if (_trackDelay <= 0f)
			{
				// Reset to a fixed 0.2 rather than carrying the overshoot, so one long frame still
				// gives a single step.
				_trackDelay = 0.2f;
				for (int i = _tracks.Count - 1; i >= 0; i--)
				{
					// Track.Update can call OnTrackComplete, which removes that track from the
					// list; the backward loop and this bound keep later indices valid.
					if (_tracks.Count > i)
					{
						_tracks[i].Update();
					}
				}
			}
		}

		/// <summary>
		/// Box2D owns ball motion. Each frame the body position is copied back in pixels and the
		/// velocity is rescaled to the sprite's speed, so bounces change direction but never speed.
		/// For example, a sprite speed of 96 and a body velocity of (3, 4) normalize to (0.6, 0.8),
		/// become (57.6, 76.8) px/s, and set (2.4, 3.2) units/s.
		/// </summary>
		void UpdateBalls()
		{
			foreach (var b in _balls)
			{
				var body = b.Tag as Body;
				b.Position = PhysicsToWorld(body.Position);

				Vector2 bodyVelocity = body.GetLinearVelocity(); //get a copy
				bodyVelocity.Normalize();
				bodyVelocity *= b.Velocity.Length();
				body.SetLinearVelocity(WorldToPhysics(bodyVelocity));
			}
		}

		static float CellToWorldX(float x)
		{
			return x * c_cellSize;
		}

		/// <summary>
		/// Row 0 begins 224 px down; with 24 rows the grid ends at y = 800.
		/// </summary>
		static float CellToWorldY(float y)
		{
			return y * c_cellSize + 224f; //offset to fit the boundaries
		}

		static float WorldToCellX(float x)
		{
			return x / c_cellSize;
		}

		static float WorldToCellY(float y)
		{
			// The inverse of CellToWorldY: y = 300 gives (300 - 224) / 24 ≈ 3.17, which floors to
			// row 3.
			return (y - 224f) / c_cellSize;
		}

		static Vector2 CellToWorld(Vector2 cell)
		{
			return new Vector2(CellToWorldX(cell.X), CellToWorldY(cell.Y));
		}

		static Vector2 WorldToCell(Vector2 world)
		{
			return new Vector2(WorldToCellX(world.X), WorldToCellY(world.Y));
		}

		/// <summary>
		/// Empty cells have no body. Sensor1 and Sensor2 cells are non-colliding sensor fixtures
		/// that mark a track in flight. Solid cells are walls and count toward progress.
		/// </summary>
		enum CellState
		{
			Empty,
			Sensor1,
			Sensor2,
			Solid
		}

		enum CursorMode
		{
			None,
			Anchor,
			Horizontal,
			Vertical
		}

		/// <summary>
		/// A walker over the grid that moves one cell per step. It claims Empty cells with its own
		/// sensor state and records them, passes over cells holding another sensor state without
		/// marking them, and completes when it reaches a solid cell.
		/// </summary>
		class Track
		{
			public int CurrentX;
			public int CurrentY;
			public int DeltaX;
			public int DeltaY;
			public List<GridCell> MarkedCells;
			public CellState CellState;

			SplitBallScreen _screen;

			public Track(SplitBallScreen screen, int startX, int startY, int deltaX, int deltaY, CellState cellState)
			{
				_screen = screen;
				CurrentX = startX;
				CurrentY = startY;
				DeltaX = deltaX;
				DeltaY = deltaY;
				CellState = cellState;
				MarkedCells = new List<GridCell>();
			}

			public void Update()
			{
				GridCell gridCell = _screen._grid[CurrentY, CurrentX];

				// Mark empty cell
				if (gridCell.State == CellState.Empty)
				{
					MarkedCells.Add(gridCell);
					gridCell.State = CellState;
				}
				// Cut off from boundary
				else if (gridCell.State == CellState.Solid)
				{
					// This removes the track from _tracks, so it gets no more updates, even though
					// the position still advances below.
					_screen.OnTrackComplete(this);
				}

				CurrentX += DeltaX;
				CurrentY += DeltaY;
			}
		}

		/// <summary>
		/// Every marked cell becomes Solid, then the cells beside each marked cell, on both sides
		/// across the track, seed flood fills. Swapping dx and dy gives that offset: a horizontal
		/// track (1, 0) seeds [y+1, x] and [y-1, x]. The seeds stay in range because marked cells
		/// are always interior.
		/// </summary>
		void OnTrackComplete(Track track)
		{
			int dy = track.DeltaY;
			int dx = track.DeltaX;
			Vector2 totalPosition = Vector2.Zero;
			int totalTiles = 0;

			if (track.MarkedCells.Count > 0)
			{
				// Successful split, increment count
				_consecutiveSplits++;
				// _consecutiveSplits counts completions with at least one marked cell since the
				// last cancellation; the stat keeps the best value.
				ServiceCache<StatsService>.Get(this.TaptitudeGame).SetValueIfBetter("ConsecutiveSplits", _consecutiveSplits);
			}

			// Lock sensor cells
			foreach (var marked in track.MarkedCells)
			{
				// Each marked cell and each hardened region's center add one entry, and the sum
				// divided by totalTiles gives the point the notifications start from.
				Vector2 cellPosition = CellToWorld(new Vector2(marked._x, marked._y));
				if (totalTiles == 0)
					totalPosition = cellPosition;
				else
					totalPosition += cellPosition;
				totalTiles++;

				marked.State = CellState.Solid;
			}

			// One trackId is shared by every seed of this completion, so FloodFill skips a region
			// once it is known to hold a ball.
			_trackId = _trackId + 1;
			foreach (var marked in track.MarkedCells)
			{
				// Flood fill 1
				_fillId = _fillId + 1;
				// Fill the area on one side of the track
				var flooded = FloodFill(_grid[marked._y + dx, marked._x + dy], _fillId, _trackId);
				if (flooded.HasValue)
				{
					totalPosition += flooded.Value;
					totalTiles++;
				}
			}
			foreach (var marked in track.MarkedCells)
			{
				// Flood fill 2
				_fillId = _fillId + 1;
				// Fill the area on the other side of the track
				var flooded = FloodFill(_grid[marked._y - dx, marked._x - dy], _fillId, _trackId);
				if (flooded.HasValue)
				{
					totalPosition += flooded.Value;
					totalTiles++;
				}
			}
			_tracks.Remove(track);

			// Update progress
			var beforeProgress = RoundProgress;
			CalculateProgress();
			var afterProgress = RoundProgress;

			// Progress notification
			int progressPercent = (int)((afterProgress - beforeProgress) * 100f);
			// For example, progress moving from 0.40 to 0.534 gives 13 and shows "+13"; a gain
			// under 1% shows nothing.
			if (progressPercent >= 1)
				SendNotification("+" + progressPercent, totalPosition / totalTiles, ProgressText.Position + new Vector2(30f, 30f), Color.GreenYellow);

			// _roundComplete keeps later completions during the 3-second delay from starting the
			// round end again.
			if (RoundProgress >= 0.75f && !_roundComplete)
				CompleteRound(totalPosition / totalTiles);
		}


		/// <summary>
		/// Counts Solid cells among the 18×22 = 396 interior cells and leaves the boundary ring
		/// out, so 297 solid cells give exactly 0.75.
		/// </summary>
		void CalculateProgress()
		{
			int tileCount = 0;
			int totalTiles = 0;
			for (int y = 1; y < c_gridHeight - 1; y++)
			{
				for (int x = 1; x < c_gridWidth - 1; x++)
				{
					if (_grid[y, x].State == CellState.Solid)
						tileCount++;
					totalTiles++;
				}
			}

			RoundProgress = (float)tileCount / (float)totalTiles;
		}

		/// <summary>
		/// _roundComplete is set at once, which blocks new anchors in OnTouchBegin. After 3 s the
		/// score grows by round × percent (round 2 at 0.80 gives +160), 0.85 or more adds a
		/// SuperRounds stat, lives grow by 2, and the next round starts with one more ball, unless
		/// the level has ended meanwhile.
		/// </summary>
		void CompleteRound(Vector2 position)
		{
			ShowReason("Round Complete");
			SendNotification("+2", position, LivesText.Position + new Vector2(-30f, 30f), Color.GreenYellow);
			_roundComplete = true;

			new Timer(ClockManager, 3f, true, (s, e) =>
			{
				if (IsComplete)
					return;
				Score += _currentRound * (RoundProgress * 100f);
				if (RoundProgress >= 0.85f)
					ServiceCache<StatsService>.Get(this.TaptitudeGame).AddStatValue("SuperRounds", 1d);
				Lives += 2;
				StartRound(++_currentRound);
			});
		}

		public int Lives
		{
			get { return _lives; }
			set
			{
				_lives = value;
				LivesText.Text = _lives.ToString();
			}
		}

		int _lives;

		/// <summary>
		/// The setter also writes the label, truncating the value: 0.747 shows "74%".
		/// </summary>
		public float RoundProgress
		{
			get { return _roundProgress; }
			set
			{
				_roundProgress = value;
				ProgressText.Text = string.Format("{0}%", (int)(_roundProgress * 100f));
			}
		}

		float _roundProgress;

		/// <summary>
		/// Returns the marked cells to Empty, which drops their sprites and bodies. It then resets
		/// the streak, shows "-1" at the hit cell, plays a sound and takes a life, and the level
		/// ends when lives reach zero.
		/// </summary>
		void OnTrackCancelled(Track track, GridCell cell)
		{
			_consecutiveSplits = 0;
			foreach (var marked in track.MarkedCells)
				marked.State = CellState.Empty;
			_tracks.Remove(track);

			SendNotification("-1", CellToWorld(new Vector2(cell._x, cell._y)), LivesText.Position + new Vector2(-30f, 30f), Color.IndianRed);
			ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
			Lives -= 1;

			if (Lives <= 0)
				OnLevelComplete();
		}

		/// <summary>
		/// Floating text that glides from `from` to `to` over one second, slowing down, and is
		/// removed from the overlay when the animation completes.
		/// </summary>
		void SendNotification(string text, Vector2 from, Vector2 to, Color color)
		{
			var minus1 = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Text = text,
				Scale = new Vector2(0.5f),
				HorizontalAlignment = TextHorizontalAlignment.Center,
				VerticalAlignment = TextVerticalAlignment.Center,
				Color = color
			};
			OverlayLayer.SpriteManager.Root.Children.Add(minus1);

			var move = new Vector2FromToAnimation(ClockManager)
			{
				From = from,
				To = to,
				Duration = 1d,
				ProgressTransform = ProgressTransforms.Decelerate(2f),
				Apply = v => minus1.Position = v
			};
			move.Complete += (s, e) => OverlayLayer.SpriteManager.Root.Children.Remove(minus1);
			move.Start();
		}

		#region FloodFill

		/// <summary>
		/// A cell's state together with the one sprite and static body that state needs; LastFillId
		/// and LastTrackId are flood-fill bookkeeping.
		/// </summary>
		class GridCell
		{
			public int LastFillId;
			public int LastTrackId;
			public int _x;
			public int _y;
			CellState _state = CellState.Empty;
			SplitBallScreen _screen;
			Body _body;
			FrameSprite _sprite;

			public GridCell(SplitBallScreen screen, int x, int y)
			{
				_screen = screen;
				_x = x;
				_y = y;
				_state = CellState.Empty;
			}

			public CellState State
			{
				get { return _state; }
				set
				{
					// Setting the same value does nothing. A change tears down the old sprite and
					// body before building the new ones, so a cell never holds more than one of
					// each.
					if (value != _state)
					{
						ClearCell();
						_state = value;
						BuildCell();
					}
				}
			}

			void BuildCell()
			{
				switch (_state)
				{
				case CellState.Empty:
					break;
				case CellState.Sensor1:
					BuildSensor1Cell();
					break;
				case CellState.Sensor2:
					BuildSensor2Cell();
					break;
				case CellState.Solid:
					BuildSolidCell();
					break;
				}
			}

			void BuildSensor1Cell()
			{
				_sprite = new FrameSprite(new Frame(_screen.Content.Load<Texture2D>("Images\\SplitBall\\sensor1")))
				{
					Position = new Vector2(CellToWorldX(_x + 0.5f), CellToWorldY(_y + 0.5f))
				};
				_screen._solidLayer.SpriteManager.Root.Children.Add(_sprite);

				_body = CreateCellBody(false, _screen.WorldToPhysics(_sprite.Position));
			}

			void BuildSensor2Cell()
			{
				_sprite = new FrameSprite(new Frame(_screen.Content.Load<Texture2D>("Images\\SplitBall\\sensor2")))
				{
					Position = new Vector2(CellToWorldX(_x + 0.5f), CellToWorldY(_y + 0.5f))
				};
				_screen._solidLayer.SpriteManager.Root.Children.Add(_sprite);

				_body = CreateCellBody(false, _screen.WorldToPhysics(_sprite.Position));
			}

			void BuildSolidCell()
			{
				_sprite = new FrameSprite(new Frame(_screen.Content.Load<Texture2D>("Images\\SplitBall\\solid")))
				{
					Position = new Vector2(CellToWorldX(_x + 0.5f), CellToWorldY(_y + 0.5f))
				};
				_screen._solidLayer.SpriteManager.Root.Children.Add(_sprite);

				_body = CreateCellBody(true, _screen.WorldToPhysics(_sprite.Position));
			}

			/// <summary>
			/// Half-extents of 0.5 units make a 1×1 unit box centered on the cell, matching its 24
			/// px square. Sensor fixtures report contact but let balls pass through, and the cell
			/// as user data is what OnBeginContact checks.
			/// </summary>
			protected Body CreateCellBody(bool solid, Vector2 position)
			{
				BodyDef bodyDef = new BodyDef();
				bodyDef.type = BodyType.Static;
				bodyDef.angularDamping = 0f;
				bodyDef.linearDamping = 0f;
				bodyDef.position = position;

				Body body = _screen.PhysicsManager.World.CreateBody(bodyDef);

				PolygonShape shape = new PolygonShape();
				shape.SetAsBox(_screen.WorldToPhysics(c_ballRadius), _screen.WorldToPhysics(c_ballRadius));

				FixtureDef fixtureDef = new FixtureDef();
				fixtureDef.shape = shape;
				fixtureDef.density = 0f;
				fixtureDef.restitution = 1f;
				fixtureDef.friction = 0f;
				fixtureDef.isSensor = !solid;
				fixtureDef.userData = this;

				body.CreateFixture(fixtureDef);
				return body;
			}

			void ClearCell()
			{
				if (_sprite != null)
				{
					_screen._solidLayer.SpriteManager.Root.Children.Remove(_sprite);
					_sprite = null;
				}
				if (_body != null)
				{
					_screen.PhysicsManager.World.DestroyBody(_body);
					_body = null;
				}
			}
		}

		/// <summary>
		/// An iterative fill over 4-connected Empty cells that uses the list as a stack, with
		/// LastFillId marking cells already pushed for this fill. Neighbors need no bounds check
		/// because the boundary ring is Solid and never pushed. If any cell holds a ball, the
		/// region is tagged with trackId and null is returned; otherwise every cell becomes Solid
		/// and the mean of their top-left pixel corners is returned.
		/// </summary>
		System.Nullable<Vector2> FloodFill(GridCell initial, int fillId, int trackId)
		{
			// Skip if first cell is invalid, either not empty or part of a region already found to hold a ball
			if (initial.State != CellState.Empty || initial.LastTrackId == trackId)
				return null;

			Vector2? fillPosition = null;
			int tileCount = 0;
			var remaining = new List<GridCell> { initial };
			initial.LastFillId = fillId;
			var filled = new List<GridCell>();
			bool containsBall = false;

			while (remaining.Count > 0)
			{
				var cell = remaining[remaining.Count - 1];
				remaining.RemoveAt(remaining.Count - 1);

				// Check if a ball is in this cell
				if (_balls.Where(b =>
					(int)WorldToCellX(b.Position.X) == cell._x &&
					(int)WorldToCellY(b.Position.Y) == cell._y).FirstOrDefault() != null)
				{
					// A ball counts only for the cell holding its center, truncated to integer
					// indices.
					containsBall = true;
				}

				filled.Add(cell);

				// Up
				GridCell next = _grid[cell._y - 1, cell._x];
				if (next.State == CellState.Empty && next.LastFillId != fillId)
				{
					next.LastFillId = fillId;
					remaining.Add(next);
				}

				// Down
				next = _grid[cell._y + 1, cell._x];
				if (next.State == CellState.Empty && next.LastFillId != fillId)
				{
					next.LastFillId = fillId;
					remaining.Add(next);
				}

				// Left
				next = _grid[cell._y, cell._x - 1];
				if (next.State == CellState.Empty && next.LastFillId != fillId)
				{
					next.LastFillId = fillId;
					remaining.Add(next);
				}

				// Right
				next = _grid[cell._y, cell._x + 1];
				if (next.State == CellState.Empty && next.LastFillId != fillId)
				{
					next.LastFillId = fillId;
					remaining.Add(next);
				}
			}

			// If ball found, remember it so we don't reprocess the whole region
			if (containsBall)
			{
				foreach (var f in filled)
					f.LastTrackId = trackId;
				return null;
			}

			// Assign cell state of filled cells
			foreach (var f in filled)
			{
				var v = new Vector2(f._x, f._y);
				if (tileCount == 0)
					fillPosition = CellToWorld(v);
				else
					fillPosition += CellToWorld(v);
				tileCount++;

				f.State = CellState.Solid;
			}
			// Null stays null here only when no cells were filled, which cannot happen because the
			// initial cell is always filled.
			return fillPosition / tileCount;
		}
		#endregion

		CursorMode Cursor
		{
			get { return _cursorMode; }
			set
			{
				// Only a real change swaps the texture; None falls to the default case and clears
				// the frame.
				if (value == _cursorMode)
					return;

				_cursorMode = value;

				switch (_cursorMode)
				{
				case CursorMode.Anchor:
					_cursorSprite.Frame = new Frame(Content.Load<Texture2D>("Images\\SplitBall\\anchor"));
					break;
				case CursorMode.Horizontal:
					_cursorSprite.Frame = new Frame(Content.Load<Texture2D>("Images\\SplitBall\\horizontal"));
					break;
				case CursorMode.Vertical:
					_cursorSprite.Frame = new Frame(Content.Load<Texture2D>("Images\\SplitBall\\vertical"));
					break;
				default:
					_cursorSprite.Frame = default(Frame);
					break;
				}
			}
		}

		int _currentRound = 1;
		CursorMode _cursorMode;

		ScreenLayer _solidLayer;
		ScreenLayer _ballLayer;
		ScreenLayer _cursorLayer;
		ScreenLayer _particleLayer;
		FrameSprite _cursorSprite;

		/// <summary>
		/// The interior in pixels, from cell (1, 1) to (19, 23): (24, 248) to (456, 776).
		/// </summary>
		readonly BoundingRect _playArea = new BoundingRect(
			new Vector2(CellToWorldX(1), CellToWorldY(1)),
			new Vector2(CellToWorldX(c_gridWidth - 1), CellToWorldY(c_gridHeight - 1)));
		readonly List<TaptitudeCircleSprite> _balls = new List<TaptitudeCircleSprite>();
		readonly GridCell[,] _grid = new GridCell[c_gridHeight, c_gridWidth];
		readonly Dictionary<int, Sprite> _fingerTracker = new Dictionary<int, Sprite>();

		readonly List<Track> _tracks = new List<Track>();
		/// <summary>
		/// _trackId and _fillId only grow and are compared with the cell fields, so cell marks
		/// never need clearing between fills.
		/// </summary>
		int _trackId;
		int _fillId;
		/// <summary>
		/// Seconds left until the next track step; OnTouchEnd sets it to zero so new tracks move on
		/// the next frame.
		/// </summary>
		float _trackDelay;
		int _consecutiveSplits;
		/// <summary>
		/// True from the 75% threshold until the next round starts; blocks new anchors and a repeat
		/// of the round end.
		/// </summary>
		bool _roundComplete;
	}
}
