/*
 * Builds a generic monster from whatever texture the caller passes in. It expects the sheet to use
 * 32x48 cells with rows for down, up, left and right. Initialize sets the level to the difficulty
 * plus one. LoadAnimations builds still standing sprites from column 0 and two-frame walking loops
 * from the next two columns.
 */
using SelsaVik.AI;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Objects
{
    /// <summary>
    /// Defines a medium sized creature drawn from a given texture.
    /// </summary>
    public class MediumCreature : Monster
    {
        /// <summary>
        /// This is kept from the constructor and read only in LoadAnimations. Subclasses can reach
        /// it because it is protected.
        /// </summary>
        protected Texture2D texture;

        /// <summary>
        /// Creates a new medium creature
        /// </summary>
        public MediumCreature( Texture2D texture )
        {
            this.texture = texture;
        }

        /// <summary>
        /// Initializes the mobile
        /// </summary>
        /// <param name="level">The level</param>
        /// <param name="x">The tile x</param>
        /// <param name="y">The tile y</param>
        public override void Initialize( Level level, int x, int y )
        {
            // The level is set after the base call, so difficulty + 1 is the final value.
            base.Initialize(level, x, y);

            // Set the level
            Statistics.Level = level.Difficulty + 1;
        }

        protected override void LoadAnimations()
        {
            // Standing sprites are single rectangles in column 0, at y = 0, 48, 96 and 144 for
            // down, up, left and right.
            spriteD = new Sprite(texture, new Rectangle(0, 0, 32, 48));
            spriteU = new Sprite(texture, new Rectangle(0, 48, 32, 48));
            spriteL = new Sprite(texture, new Rectangle(0, 96, 32, 48));
            spriteR = new Sprite(texture, new Rectangle(0, 144, 32, 48));

            List<Sprite.Frame> frames;
            frames = new List<Sprite.Frame>();
            // Walking alternates columns 32 and 64 every 0.1 seconds on the same row as the
            // standing pose.
            frames.Add(new Sprite.Frame(new Rectangle(32, 0, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 0, 32, 48), 0.1f));
            spriteMoveD = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 48, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 48, 32, 48), 0.1f));
            spriteMoveU = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 96, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 96, 32, 48), 0.1f));
            spriteMoveL = new Sprite(texture, frames);

            frames = new List<Sprite.Frame>();
            frames.Add(new Sprite.Frame(new Rectangle(32, 144, 32, 48), 0.1f));
            frames.Add(new Sprite.Frame(new Rectangle(64, 144, 32, 48), 0.1f));
            spriteMoveR = new Sprite(texture, frames);

            // Bounds
            int width = 32;
            // The 32x32 box covers the top of the 32x48 cell.
            int offsetX = 0;

            int height = 32;
            int offsetY = 0;

            // Set bounds
            localBounds = new Rectangle(offsetX, offsetY, width, height);

            // A Direction outside these four values starts no sprite.
            switch (Direction)
            {
                case FaceDirection.Down: spritePlayer.PlaySprite(spriteD, true); break;
                case FaceDirection.Left: spritePlayer.PlaySprite(spriteL, true); break;
                case FaceDirection.Right: spritePlayer.PlaySprite(spriteR, true); break;
                case FaceDirection.Up: spritePlayer.PlaySprite(spriteU, true); break;
            }
        }
    }
}
