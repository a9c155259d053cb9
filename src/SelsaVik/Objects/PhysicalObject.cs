/*
 * Base class for objects placed on the level's 32-pixel tile grid. Initialize stores the level and
 * converts the starting tile to a pixel position. It then calls Reset, which sets the position,
 * recomputes the draw layer from the vertical position and registers the object on the tile
 * beneath it. Last, it calls LoadContent so subclasses can set their sprite and bounds. Update
 * sends an object whose tile is null back to its start position.
 */
using System;

namespace SelsaVik.Objects
{
    public abstract class PhysicalObject
    {
        protected static Random random = new Random();
        protected Level level;
        protected Microsoft.Xna.Framework.Rectangle localBounds;
        protected SpritePlayer spritePlayer;
        private Microsoft.Xna.Framework.Vector2 initPosition;
        public Microsoft.Xna.Framework.Color Color = Microsoft.Xna.Framework.Color.White;

        public SelsaVik.Level Level
        {
            get { return level; }
            set { level = value; }
        }
        public Microsoft.Xna.Framework.Vector2 Position { get; set; }
        protected virtual void UpdateDepth()
        {
            // The layer falls as the object moves down the map. For example, with a level Height
            // of 20 (640 pixels) and a Position.Y of 320, the layer is 1 - 0.5 = 0.5.
            spritePlayer.Layer = 1f - (Position.Y / (32 * level.Height));
        }

        public SelsaVik.Tile Tile { get; set; }
        public int TileX { get; set; }
        public int TileY { get; set; }
        /// <summary>
        /// True while the stored tile differs from the tile that currently contains Position.
        /// </summary>
        public bool OnTheMove { get { return TileX != Math.Floor(Position.X / 32) || TileY != Math.Floor(Position.Y / 32); } }
        /// <summary>
        /// Requires the position to exactly equal the tile's location, so any fractional offset
        /// counts as not done.
        /// </summary>
        public bool DoneMoving { get { return Position == Level.GetTileLocation(TileX, TileY); } }
        public SelsaVik.SpritePlayer SpritePlayer
        {
            get { return spritePlayer; }
        }
        virtual public void Initialize(SelsaVik.Level level, int x, int y)
        {
            this.level = level;
            initPosition = level.GetTileLocation(x, y);
            TileX = x;
            TileY = y;
            // Must follow the level assignment, because UpdateDepth and ResetTile both read level.
            // LoadContent runs only after the object is placed.
            Reset(initPosition);
            LoadContent();
        }

        virtual public void TakeDamage(PhysicalObject other, Damage damage)
        {
        }

        virtual public void Reset(Microsoft.Xna.Framework.Vector2 position)
        {
            Position = position;
            UpdateDepth();
            ResetTile();
        }

        virtual protected void ResetTile()
        {
            TileX = (int)Math.Floor(Position.X / 32);
            TileY = (int)Math.Floor(Position.Y / 32);

            // Positions in row or column 0, or outside the map, leave Tile null. The next Update
            // then resets the object to its start tile.
            if (TileX > 0 && TileY > 0 && TileX < Level.Width && TileY < Level.Height)
            {
                Tile = Level.Tiles[TileX, TileY];
                if ((object)Tile != this)
                {
                    Tile.Object = this;
                }
            }
            else
            {
                Tile = null;
            }

        }

        virtual public void LoadContent()
        {
        }

        virtual public void Update(float gameTime)
        {
            if (Tile == null)
            {
                Reset(initPosition);
            }
        }

        virtual public void Draw(float gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            float tileVisibility = Tile != null ? Tile.Visibility : 0.5f;
            // Color multiplied by visibility scales all four channels, alpha included. The factor
            // is 0.5 when there is no tile.
            spritePlayer.Draw(gameTime, spriteBatch, Position, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, Color * tileVisibility);
            Color = Microsoft.Xna.Framework.Color.White;
        }
    }
}
