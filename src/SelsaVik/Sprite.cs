/*
 * Pairs one texture with a list of frames, each a source rectangle and a duration; SpritePlayer
 * steps through the frames and calls Draw with the chosen index. Area and Origin always come from
 * the first frame, whatever frame is drawn.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace SelsaVik
{
    /// <summary>
    /// A single, or simple animation of, a type of sprite, image, or texture.
    /// </summary>
    public class Sprite
    {
        private Texture2D texture;
        private List<Frame> frames;
        public Texture2D Texture { get { return this.texture; } }
        /// <summary>
        /// Horizontally centred and 8 pixels above the frame's bottom; a 32x32 frame gives (16,
        /// 24).
        /// </summary>
        public Vector2 Origin { get { return new Vector2((float)(this.frames[0].Area.Width / 2), (float)(this.frames[0].Area.Height - 8)); } }
        public Rectangle Area { get { return this.frames[0].Area; } }
        public List<Frame> Frames { get { return this.frames; } }

        public Sprite(Texture2D texture, Rectangle area)
        {
            this.texture = texture;
            this.frames = new List<Frame>();
            // The single frame is stored with duration -1; SpritePlayer never advances a one-frame
            // sprite.
            this.frames.Add(new Frame(area, -1f));
        }

        public Sprite(Texture2D texture, List<Frame> frames)
        {
            this.texture = texture;
            this.frames = frames;
        }

        public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color color, float layer, int index)
        {
            spriteBatch.Draw(this.Texture, position, new Rectangle?(this.frames[index].Area), color, 0f, this.Origin, 1f, spriteEffects, layer);
        }

        public class Frame
        {
            private Rectangle area;
            private float duration;
            public Rectangle Area { get { return this.area; } }
            public float Duration { get { return this.duration; } set { this.duration = value; } }

            public Frame(Rectangle area, float duration)
            {
                this.area = area;
                this.duration = duration;
            }
        }
    }
}
