/*
 * A portal that records its own tile as the level's down position and plays a purple aura. It
 * derives its draw depth and its tile from its pixel position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    public class PortalObject : PhysicalObject
    {
        public override void Initialize(Level level, int x, int y)
        {
            base.Initialize(level, x, y);
            // Storing its tile in DownX and DownY is what lets Player.Reset find this portal's
            // tile later.
            level.DownX = x;
            level.DownY = y;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            this.spritePlayer.PlaySprite(this.level.FXContentLoader.PurpleAura, true);
            int width = 32;
            int offsetX = 0;
            int height = 48;
            int offsetY = 0;
            // The bounds are 32 wide and 48 tall with no offset, matching the size of the aura
            // frame rather than a single 32-pixel tile.
            this.localBounds = new Rectangle(offsetX, offsetY, width, height);
        }

        protected override void UpdateDepth()
        {
            // Depth falls as Y grows. With Height 20 and Y 320, the layer is 1 - 320/640 - 0.003 =
            // 0.497.
            spritePlayer.Layer = 1f - (Position.Y / (32f * level.Height)) - 0.003f;
        }

        protected override void ResetTile()
        {
            // Position (70, 40) floors to tile (2, 1). Only indices strictly above 0 and below the
            // level size get a tile; anything else sets Tile to null.
            TileX = (int)Math.Floor(Position.X / 32f);
            TileY = (int)Math.Floor(Position.Y / 32f);

            if (TileX > 0 && TileY > 0 && TileX < this.Level.Width && TileY < this.Level.Height)
                this.Tile = this.Level.Tiles[TileX, TileY];
            else
                this.Tile = null;
        }
    }
}
