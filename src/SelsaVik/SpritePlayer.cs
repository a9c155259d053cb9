/*
 * Plays a Sprite's frames over time. PlaySprite picks the sprite and the looping mode, and each
 * Draw call adds the elapsed time, steps the frame when it is due and draws it. Because this is a
 * struct, the player must be kept in a field and called there; Draw on a copy advances only the
 * copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
    /// <summary>
    /// Keeps track of playing index in a Sprite. Or other, similar behaviour.
    /// </summary>
    public struct SpritePlayer
    {
        private float layer;
        private Sprite sprite;
        private int index;
        private bool repeat;
        private float duration;
        public float Layer { get { return this.layer; } set { this.layer = value; } }
        public Sprite Sprite { get { return this.sprite; } }
        public Vector2 Origin { get { return this.sprite.Origin; } }
        public Rectangle Area { get { return this.sprite.Area; } }
        public bool Complete { get { if (this.sprite != null) { return !this.repeat && (this.index == this.sprite.Frames.Count - 1); } else return true; } }
        public float Duration { get { return this.duration; } set { this.duration = value; } }

        public void PlaySprite(Sprite sprite, bool repeat)
        {
            // Only a different sprite restarts at frame 0, so calling PlaySprite every frame with
            // the same sprite keeps the animation running.
            if (this.sprite != sprite)
            {
                this.index = 0;
                // A duration of -1 stops Draw from timing one-frame sprites.
                this.duration = (sprite.Frames.Count > 1) ? 0 : -1f;
            }
            this.sprite = sprite;
            this.repeat = repeat;
        }

        public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color color)
        {
            // inc time
            if (this.duration >= 0f)
            {
                // At most one frame is stepped per call, and the overshoot carries over. With a
                // 0.1 frame, 0.08 stored and 0.05 passed, the total of 0.13 exceeds 0.1, leaving
                // 0.03 and moving to the next frame.
                this.duration += gameTime;
                // reset time and inc frame if you've passed the current frame's duration requirement. 
                if (this.sprite.Frames[index].Duration < this.duration)
                {
                    // reset to beginning
                    this.duration -= this.sprite.Frames[index].Duration;
                    this.index++;
                    if (this.index >= this.sprite.Frames.Count)
                    {
                        if (this.repeat)
                        {
                            this.index = 0;
                        }
                        else
                        {
                            // Non-repeating playback holds the last frame, which is the state
                            // Complete reports.
                            this.index = this.sprite.Frames.Count - 1;
                        }
                    }
                }
            }
            sprite.Draw(gameTime, spriteBatch, position, spriteEffects, color, this.layer, this.index);
        
        }
    }

}
