using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SelsaVik.Data;

namespace Taptitude.Screens.Games.NomMan
{
	/// <summary>
	/// Base for the maze enemies; subclasses supply the scatter and chase goal tiles, and movement
	/// between pen, maze and pen is driven by the state machine in Update.
	/// </summary>
	abstract class GhostSprite : CharacterSprite
	{
		public enum GhostState
		{ 
			WaitingInPen,	//sitting inside pen
			LeavingPen,		//leaving the pen
			Scatter,		//going to its corner
			Chase,			//chasing the player
			Scared,			//frightened to chase the player
			ReturningToPen,	//heading back to the pen
			EnteringPen,	//heading inside the pen
		};

		/// <summary>
		/// Kept apart from state so an enemy still in or leaving the pen turns scared once it
		/// reaches the maze, and shows the scared colour meanwhile.
		/// </summary>
		protected bool frightened;
		protected Color originalColor;

		/// <summary>
		/// Pen positions are in world units, not tiles; exits compare Position to these with exact
		/// equality, so movement must land on them precisely.
		/// </summary>
		protected static Vector2 outsideLocation = new Vector2(0, -56);
		protected static Vector2 reference = new Vector2(0, -8);

		protected Vector2 goalTile;

		/// <summary>
		/// Set only while waiting in the pen when the behaviour switches; decides which way the
		/// enemy steps after leaving the pen.
		/// </summary>
		private bool willGoRight;
		
		
		private GhostState state;
		public GhostState State { get { return state; } }
		protected GhostState GetDesiredState()
		{
			if (frightened)
				return GhostState.Scared;
			else if (engine.DesiredBehavior != NomManEngine.BehaviorMode.Scatter)
				return GhostState.Chase;
			else
				return GhostState.Scatter;
		}

		public void UpdateDesiredState()
		{
			//only want to change the state for these 2 states!
			if (state == GhostState.Chase || state == GhostState.Scatter)
			{
				// Reversing and resetting the target to the current tile forces a fresh direction
				// choice on the next move instead of finishing the old path.
				state = GetDesiredState();

				//flip directions
				direction = -direction;

				//set target tile and position
				targetTile = engine.WorldToTile(Position);
				targetPos = engine.TileToWorld((int)targetTile.X, (int)targetTile.Y);
			}
			else if (state == GhostState.WaitingInPen)
				willGoRight = true;
		}

		public void BecomeFrightened()
		{
			//if eaten, ignore!
			if (state == GhostState.ReturningToPen || state == GhostState.EnteringPen)
				return;

			// Set even outside Chase and Scatter, so an enemy in the pen becomes Scared once
			// GetDesiredState is next used.
			frightened = true;

			//flip directions only when changing state!
			if (state == GhostState.Chase || state == GhostState.Scatter)
			{
				state = GhostState.Scared;

				//flip directions
				direction = -direction;

				//set target tile and position
				targetTile = engine.WorldToTile(Position);
				targetPos = engine.TileToWorld((int)targetTile.X, (int)targetTile.Y);
			}
		}

		public void NoLongerFrightened()
		{
			frightened = false;

			if (state == GhostState.Scared)
				state = GetDesiredState();
		}

		public void ReturnToHome()
		{
			// Clearing fright here keeps a returning enemy from being scared again or slowed by
			// the fright multiplier.
			frightened = false;
			Color = Color.White;
			state = GhostState.ReturningToPen;

			//reverse direction only if getting closer
			Vector2 tile = engine.WorldToTile(Position);
			float dist = (tile - outsideLocation).LengthSquared();
			// Tile behind the enemy; turning round is worth it only if that tile is open and
			// nearer the pen exit.
			Vector2 nextTile = tile - direction;
			if (engine.GetTileType((int)nextTile.X, (int)nextTile.Y) != NomManEngine.TileType.Wall &&
				(nextTile - outsideLocation).LengthSquared() < dist)
				direction = -direction;

			//set target tile and position
			targetTile = engine.WorldToTile(Position);
			targetPos = engine.TileToWorld((int)targetTile.X, (int)targetTile.Y);
		}

		public void ExitHouse()
		{
			//only need to leave pen if not at front!
			if (Position == outsideLocation)
				state = GetDesiredState();
			else
			{
				state = GhostState.LeavingPen;
				// First leg goes straight up or down to the pen's middle row, then to reference,
				// then out through outsideLocation.
				targetPos = new Vector2(Position.X, reference.Y);
			}
		}

		protected int pelletLimit;
		protected int pelletCounter;

		public void CountPellet()
		{
			pelletCounter++;
		}

		protected Vector2 initialPosition;
		public GhostSprite(NomManEngine engine, Frame frame, Vector2 position)
			: base(engine, frame)
		{
			goalTile = new Vector2(25, -4);

			// Restored in Reset because the base Reset may change it.
			moveThreshold = 1;

			Position = targetPos = initialPosition = position;
		}

		public override void Reset()
		{
			base.Reset();

			moveThreshold = 1;

			Position = targetPos = initialPosition;
			state = GhostState.WaitingInPen;

			Color = originalColor;
			Scale = Vector2.One * 1.5f;
		}

		/// <summary>
		/// 0 up, 1 right, 2 down, 3 left; any other value gives a zero vector.
		/// </summary>
		Vector2 getDirectionVector(int direction)
		{
			switch (direction)
			{
				case 0: return new Vector2(0, -1);
				case 1: return new Vector2(1, 0);
				case 2: return new Vector2(0, 1);
				case 3: return new Vector2(-1, 0);
				default: return new Vector2();
			}
		}

		protected Vector2 GetScaredTile()
		{
			Vector2 tile = engine.WorldToTile(Position);

			//zig-zag until deciding on a goal tile!
			if (tile != targetTile)
				return targetTile;

			//only come up with a new zig-zag if really necessary!
			if (engine.GetTileType((int)(tile.X + direction.X), (int)(tile.Y + direction.Y)) == NomManEngine.TileType.Wall ||
				(engine.GetTileType((int)(tile.X + direction.Y), (int)(tile.Y + direction.X)) != NomManEngine.TileType.Wall) ||
				(engine.GetTileType((int)(tile.X - direction.Y), (int)(tile.Y - direction.X)) != NomManEngine.TileType.Wall))
			{
				//start at a random direction and try each one in turn
				int randDir = engine.NotSoRandom.Next(4);
				int originalDir = randDir;

				bool pickedDirection = false;
				while (!pickedDirection)
				{
					//get vector corresponding to this direction
					Vector2 vec = getDirectionVector(randDir);
					Vector2 newTile = tile + vec;

					//check if there's a wall
					if (vec != direction && engine.GetTileType((int)newTile.X, (int)newTile.Y) != NomManEngine.TileType.Wall)
						return newTile;
					else
					{
						//try the next direction
						randDir = (randDir + 1) % 4;

						//failed to find another direction, staying on this tile
						if (randDir == originalDir)
							return tile;
					}
				}

				return tile;
			}
			else
				return tile + direction;
		}

		protected Vector2 GetGoalTile()
		{
			if (State == GhostState.Scatter)
				return GetScatterTile();
			else if (State == GhostState.Scared)
				return GetScaredTile();
			else
				return GetChaseTile();
		}

		protected abstract Vector2 GetScatterTile();
		protected abstract Vector2 GetChaseTile();

		//pick the open, non-reversing direction whose next tile is closest to the goal tile
		protected override Vector2 UpdateDirection(Vector2 tile, Vector2 inputVector)
		{
			// Any on-board squared distance is below this, so the first open direction always
			// wins.
			float minDist = 1000000;
			float dist;

			//default to stopping, in case all tiles are walls!
			Vector2 newDir = Vector2.Zero;

			//check if going up is allowed - ignore if reversing direction
			if (direction.Y != 1 && engine.GetTileType((int)tile.X, (int)tile.Y - 1) != NomManEngine.TileType.Wall)
			{
				// Ties keep the earlier check, giving the order up, left, down, right.
				dist = (new Vector2(tile.X, tile.Y - 1) - goalTile).LengthSquared();
				if (dist < minDist)
				{
					minDist = dist;
					newDir = new Vector2(0, -1);
				}
			}

			//check if going left is allowed - ignore if reversing direction
			if (direction.X != 1 && engine.GetTileType((int)tile.X - 1, (int)tile.Y) != NomManEngine.TileType.Wall)
			{
				dist = (new Vector2(tile.X - 1, tile.Y) - goalTile).LengthSquared();
				if (dist < minDist)
				{
					minDist = dist;
					newDir = new Vector2(-1, 0);
				}
			}

			//check if going down is allowed - ignore if reversing direction
			if (direction.Y != -1 && engine.GetTileType((int)tile.X, (int)tile.Y + 1) != NomManEngine.TileType.Wall)
			{
				dist = (new Vector2(tile.X, tile.Y + 1) - goalTile).LengthSquared();
				if (dist < minDist)
				{
					minDist = dist;
					newDir = new Vector2(0, 1);
				}
			}

			//check if going right is allowed - ignore if reversing direction
			if (direction.X != -1 && engine.GetTileType((int)tile.X + 1, (int)tile.Y) != NomManEngine.TileType.Wall)
			{
				dist = (new Vector2(tile.X + 1, tile.Y) - goalTile).LengthSquared();
				if (dist < minDist)
				{
					minDist = dist;
					newDir = new Vector2(1, 0);
				}
			}

			return newDir;
		}

		protected void UpdateColor()
		{
			Scale = Vector2.One * 1.5f;

			if (state == GhostState.Scared || frightened)
			{
				Color = engine.ScaredColor;
				Scale = Vector2.One * 1.25f;
			}
			else if (state == GhostState.ReturningToPen || state == GhostState.EnteringPen)
			{
				Color = Color.White;
				Scale = Vector2.One * 0.5f;
			}
			else
				Color = originalColor;
		}

		protected override void UpdateSpeed()
		{
			base.UpdateSpeed();

			Vector2 tile = engine.WorldToTile(Position);
			// The tunnel multiplier takes priority, so a frightened enemy in a tunnel uses the
			// tunnel speed.
			bool inTunnel = engine.GetTileType((int)tile.X, (int)tile.Y) == NomManEngine.TileType.Tunnel;

			if (inTunnel)
				Speed *= engine.GhostTunnelSpeedMultiplier;
			else if (frightened)
				Speed *= engine.GhostFrightSpeedMultiplier;
			else
				Speed *= engine.GhostNormalSpeedMultiplier;
		}

		public override void Update(float elapsedTime, Vector2 inputVector)
		{
			UpdateColor();

			//all ghosts remain idle until their pellet counter is reached!
			if (state == GhostState.WaitingInPen && pelletLimit <= pelletCounter)
				ExitHouse();

			//wiggle around pen
			if (state == GhostState.WaitingInPen)
			{
				Vector2 vec = targetPos - Position;
				MoveAlongVector(elapsedTime, vec);

				//change direction whenever you reach a goal
				if (Position == targetPos)
				{
					//update target address
					if (Position.Y == reference.Y)
					{
						// From the centre column the bob starts upward; then it swings between 16
						// above and 16 below the middle row.
						if (Position.X == reference.X)
							targetPos.Y -= 16;
						else
							targetPos.Y += 16;
					}
					else if (Position.Y == reference.Y + 16)
						targetPos.Y -= 32;
					else if (Position.Y == reference.Y - 16)
						targetPos.Y += 32;
				}
			}
			else if (state == GhostState.LeavingPen)
			{
				Vector2 vec = targetPos - Position;
				MoveAlongVector(elapsedTime, vec);

				if (Position == targetPos)
				{
					if (Position == outsideLocation)
					{
						targetPos = outsideLocation +
							(willGoRight ? new Vector2(8, 0) : new Vector2(-8, 0));
					}
					else if (Position == reference)
						targetPos = outsideLocation;
					else if (Position.Y == reference.Y)
						targetPos = reference;
					else
						state = GetDesiredState();
				}
			}
			else if (state == GhostState.EnteringPen)
			{
				Vector2 vec = targetPos - Position;
				MoveAlongVector(elapsedTime, vec);

				if (Position == targetPos)
				{
					if (Position == outsideLocation)
						targetPos = reference;
					else if (Position == initialPosition)
						state = GhostState.WaitingInPen;
					else if (Position == reference)
					{
						// An enemy whose home is outside the pen goes straight back out instead of
						// stopping inside.
						if (initialPosition == outsideLocation)
							state = GhostState.LeavingPen;
						else
							targetPos = initialPosition;
					}
				}
			}
			else if (state == GhostState.ReturningToPen)
			{
				//adjust tiles to head towards "outside the pen" - easier calculations
				goalTile = new Vector2(14, 12);

				//check when near the goal (just outside the pen)
				if ((outsideLocation - Position).LengthSquared() <= 8 * 8)
				{
					//want to head inside the pen!
					targetPos = outsideLocation;
					state = GhostState.EnteringPen;
				}
				else
					base.Update(elapsedTime, Vector2.One);
			}
			else
			{
				//adjust tiles to head for normal goal
				goalTile = GetGoalTile();

				//update position
				base.Update(elapsedTime, Vector2.One);
			}
		}
	}
}
