/*
 * A wide chest that sits on two tiles: its own tile and the tile to its left. It uses a
 * 64-pixel-wide bounding box and draws 16 pixels left of its position. If it is placed holding an
 * upgrade and the game has already granted as many upgrades as the current rank and depth allow,
 * it swaps the upgrade for a large coin reward. Opening it plays the big open sprite, marks it
 * opened and asks the level to check whether it is cleared.
 */
using System;

namespace SelsaVik.Objects
{
    public class BigChest : Chest
    {
        public BigChest(Item contents)
            : base(contents)
        {
        }
        public override void Initialize(Level level, int x, int y)
        {
            base.Initialize(level, x, y);

            if (contents.Type == Item.ItemType.Upgrade) 
            {
                int minUpgRange = 4;
                // Upgrade cap for this placement: four per completed rank, plus one per full block
                // of BossFloors reached. For example, at rank 2 with (Depth + 1) below BossFloors,
                // the integer division adds 0, so the cap is (2 - 1) * 4 = 4.
                int maxUpgRange = ((level.Game.DungeonRank - 1) * minUpgRange) + ((level.Depth + 1) / Level.BossFloors); 
                if (maxUpgRange <= level.Game.GameData.UpgradesGranted)
                {
                    // The replacement coin count is ten times the normal per-depth amount, drawn
                    // from the shared random source.
                    contents = new Item(Item.ItemType.Coin, BetterLevelGenerator.GetCoinsForDepth(level.Difficulty, Rng.Random) * 10, level.Game);
                }
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
            spritePlayer.PlaySprite(level.ObjectContentLoader.ClosedBigChest, false);
            int w = 64;
            int h = 48;

            int cx = 0;
            int cy = 0;

            localBounds = new Microsoft.Xna.Framework.Rectangle(cx, cy, w, h);
        }

        override protected void ResetTile()
        {
            TileX = (int)Math.Floor(Position.X / 32);
            TileY = (int)Math.Floor(Position.Y / 32);

            // Row and column 0 are excluded, so TileX - 1 below is never negative.
            if (TileX > 0 && TileY > 0 && TileX < Level.Width && TileY < Level.Height)
            {
                Tile = Level.Tiles[TileX, TileY];
                Tile.Object = this;
                // The left neighbour also points at this chest, so both tiles it covers report it
                // as their object.
                this.Level.Tiles[TileX - 1, TileY].Object = this;
            }
            else
            {
                Tile = null;
            }
        }

        override public void OpenChest()
        {
            spritePlayer.PlaySprite(level.ObjectContentLoader.OpenBigChest, false);
            WasEverOpened = isOpen = true;
            level.CheckForClear();
        }

        public override void Draw(float gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {

            float tileVisibility = Tile != null ? Tile.Visibility : 0.5f;
            // Only R, G and B are scaled, and this constructor leaves alpha at full. Hidden tiles
            // therefore darken the chest instead of scaling all four channels as the base class
            // does. With no tile, the factor is 0.5.
            Microsoft.Xna.Framework.Color bitmask = new Microsoft.Xna.Framework.Color((byte)(Color.R * tileVisibility), (byte)(Color.G * tileVisibility), (byte)(Color.B * tileVisibility));

            spritePlayer.Draw(gameTime, spriteBatch, Position - new Microsoft.Xna.Framework.Vector2(16, 0), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, bitmask);
            // Resetting to white after each draw means any tint set on Color lasts for only one
            // frame.
            Color = Microsoft.Xna.Framework.Color.White;
        }
    }
}
