using Microsoft.Xna.Framework;
using MiveNix.Graphics;

namespace Taptitude.Screens.Games.NomMan
{
    /// <summary>
    /// A maze walker, the base of the player and the ghosts. It steps from tile centre to tile
    /// centre: on reaching targetPos it asks UpdateDirection for the way on, and heads for the
    /// next tile unless that is a wall. Stepping off one side of the grid through a tunnel puts it
    /// on the tile at the other side.
    /// </summary>
    abstract class CharacterSprite : FrameSprite
    {
        /// <summary>
        /// Full speed in world units a second, about 9.5 tiles; UpdateSpeed overrides scale it.
        /// </summary>
        const float BaseSpeed = 150;

        /// <summary>
        /// Input shorter than this does not steer (tap and swipe offsets are in screen pixels).
        /// </summary>
        const float DefaultMoveThreshold = 4;

        protected NomManEngine engine;
        protected Vector2 targetPos;
        protected Vector2 targetTile;
        protected Vector2 direction;
        protected float moveThreshold = DefaultMoveThreshold;

        public Vector2 Direction { get { return direction; } }
        public float Speed { get; protected set; }

        protected CharacterSprite(NomManEngine engine, Frame frame)
            : base(frame)
        {
            this.engine = engine;
            Speed = BaseSpeed;
        }

        /// <summary>
        /// Stops the character; subclasses put it back on its start position after this.
        /// </summary>
        public virtual void Reset()
        {
            direction = Vector2.Zero;
            moveThreshold = DefaultMoveThreshold;
            UpdateSpeed();
        }

        /// <summary>
        /// The direction to leave the given tile by, called each time a tile centre is reached.
        /// </summary>
        protected abstract Vector2 UpdateDirection(Vector2 tile, Vector2 inputVector);

        protected virtual void UpdateSpeed()
        {
            Speed = BaseSpeed;
        }

        /// <summary>
        /// Moves along vec at Speed for up to elapsedTime, stopping at its end. Returns the time
        /// left over once the end is reached, else 0.
        /// </summary>
        protected float MoveAlongVector(float elapsedTime, Vector2 vec)
        {
            float step = Speed * elapsedTime;
            float length = vec.Length();
            if (step <= 0)
            {
                return 0;
            }
            if (length <= step)
            {
                Position += vec;
                return elapsedTime * (1 - length / step);
            }
            Position += vec * (step / length);
            return 0;
        }

        public virtual void Update(float elapsedTime, Vector2 inputVector)
        {
            UpdateSpeed();

            // Time left after reaching a tile centre carries on toward the next one; the loop is
            // bounded in case rounding leaves Position a hair off targetPos.
            float time = elapsedTime;
            for (int i = 0; i < 8 && time > 0; i++)
            {
                if (Position == targetPos && !ChooseNextTile(inputVector))
                {
                    break;
                }
                time = MoveAlongVector(time, targetPos - Position);
            }
        }

        /// <summary>
        /// Picks the tile to head for from the current one; false when the way on is a wall.
        /// </summary>
        bool ChooseNextTile(Vector2 inputVector)
        {
            Vector2 tile = engine.WorldToTile(Position);
            // Too small an input keeps the current direction.
            if (inputVector.Length() >= moveThreshold)
            {
                direction = UpdateDirection(tile, inputVector);
            }
            Vector2 next = tile + direction;
            if (direction == Vector2.Zero ||
                engine.GetTileType((int)next.X, (int)next.Y) == NomManEngine.TileType.Wall)
            {
                return false;
            }

            targetTile = new Vector2(Wrap(next.X, NomManEngine.TilesWide), Wrap(next.Y, NomManEngine.TilesHigh));
            targetPos = engine.TileToWorld((int)targetTile.X, (int)targetTile.Y);
            // Through a tunnel: come out on the tile at the far side of the grid, which keeps
            // Position inside the grid the engine indexes by.
            if (targetTile != next)
            {
                Position = targetPos;
            }
            return true;
        }

        static float Wrap(float index, int count)
        {
            if (index < 0)
            {
                return index + count;
            }
            if (index >= count)
            {
                return index - count;
            }
            return index;
        }
    }
}
