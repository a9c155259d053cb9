/*
 * A single-tile chest that holds one Item and starts closed. Opening it switches to the open
 * sprite, sets both the current and the ever-opened flags, and has the level recheck its clear
 * state. Drawing darkens the sprite by its tile's visibility and then resets the tint to white.
 */
namespace SelsaVik.Objects
{
    public class Chest : PhysicalObject
    {
        protected bool isOpen = false;
        /// <summary>
        /// Set in the same statement as isOpen when the chest opens. Because it is a public field,
        /// other code can also read or change it directly.
        /// </summary>
        public bool WasEverOpened = false;
        protected Item contents;

        public bool IsOpen { get { return isOpen; } }
        public Item Contents { get { return contents; } set { contents = value; } }

        public Chest(Item contents)
        {
            this.contents = contents;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            spritePlayer.PlaySprite(level.ObjectContentLoader.ClosedChest, false);
            int w = 32;
            int h = 48;

            int cx = 0;
            int cy = 0;

            localBounds = new Microsoft.Xna.Framework.Rectangle(cx, cy, w, h);
        }

        virtual public void OpenChest()
        {
            spritePlayer.PlaySprite(level.ObjectContentLoader.OpenChest, false);
            WasEverOpened = isOpen = true;
            
            // Runs after the flags are set, so the level's check already sees this chest as open.
            level.CheckForClear();
        }

        public override void Draw(float gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
            float tileVisibility = Tile != null ? Tile.Visibility : 0.5f;
            Microsoft.Xna.Framework.Color bitmask = new Microsoft.Xna.Framework.Color((byte)(Color.R * tileVisibility), (byte)(Color.G * tileVisibility), (byte)(Color.B * tileVisibility));

            spritePlayer.Draw(gameTime, spriteBatch, Position, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, bitmask);
            Color = Microsoft.Xna.Framework.Color.White;
        }
    }
}
