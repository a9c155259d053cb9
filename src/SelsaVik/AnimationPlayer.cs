using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;

namespace SelsaVik
{
    /// <summary>
    /// Controls playback of an Animation.
    /// </summary>
    public struct AnimationPlayer
    {
        /// <summary>
        /// Layer of animation
        /// </summary>
        public float Layer {
            get {
                return layer;
            }
            set {
                layer = value;
            }
        }
        
        // The source texture and rectangle of the animation we are playing
        private Texture2D texture;
        private Rectangle? sourceRect;
        private float layer;
        
        /// <summary>
        /// Gets the currently playing animation.
        /// </summary>
        public Animation Animation { get { return animation; } }
        // The currently playing animation.
        Animation animation;
        
        
        /// <summary>
        /// Gets the current frame index.
        /// </summary>
        public int FrameIndex { get { return frameIndex; } }
        // The index of the current frame in the animation.
        int frameIndex;

        // The amount of time in seconds that the current frame has been shown for.
        float time;

        /// <summary>
        /// Gets the texture origin used when drawing the current frame.
        /// </summary>
        public Vector2 Origin
        {
            get
            {
                // With a source rectangle, x is half its width and y sits half a width above its
                // bottom, so 32×48 gives (16, 32). Integer division drops odd halves.
                if(Animation == null)
                {
                    if(sourceRect != null)
                        return new Vector2(sourceRect.Value.Width / 2, sourceRect.Value.Height - sourceRect.Value.Width / 2);
                    return new Vector2((int)(texture.Width / 2f), (int)(texture.Height / 2f));
                }
                return new Vector2((int)(Animation.FrameWidth / 2f), (int)(Animation.FrameHeight / 2f));
            }
        }
        
        /// <summary>
        /// Begins or continues playback of an animation.
        /// </summary>
        public void PlayAnimation(Animation animation)
        {
            // Passing the current animation keeps its frame and time, so this can be called every
            // update without restarting.
            if(Animation == animation)
                return;
            this.animation = animation;
            frameIndex = 0;
            time = 0.0f;
        }
        
        /// <summary>
        /// Sets the texture being played
        /// </summary>
        public void PlayTexture(Texture2D texture, Rectangle? rect)
        {
            // Clearing the animation switches Draw and Origin to the still texture.
            animation = null;
            this.texture = texture;
            this.sourceRect = rect;
        }
        
        /// <summary>
        /// Helper used to draw the current animation frame.
        /// </summary>
        public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, Color color)
        {
            // Frames are squares the height of the texture, laid side by side, so frame 2 of a
            // 32-high strip starts at x 64. Animated frames are drawn at positions truncated to
            // whole pixels; still textures are not.
            if(animation == null && texture == null)
                return;
            if(Animation == null)
            {
                spriteBatch.Draw(texture, position, sourceRect, color,
                    0f, Origin, 1f, spriteEffects, layer);
                return;
            }
            // Process passing time.
            time += gameTime;
            // Consumes as many frames as the elapsed time allows: with FrameTime 0.1, an elapsed
            // 0.25 advances two frames and leaves 0.05.
            while(time > Animation.FrameTime)
            {
                time -= Animation.FrameTime;

                // Advance the frame index; looping or clamping as appropriate.
                if(Animation.IsLooping)
                {
                    // With 4 frames, index 3 wraps to 0.
                    frameIndex = (frameIndex + 1) % Animation.FrameCount;
                }
                else
                {
                    // Non-looping animations hold on their last frame.
                    frameIndex = Math.Min(frameIndex + 1, Animation.FrameCount - 1);
                }
            }

            // Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(FrameIndex * Animation.Texture.Height, 0,
                Animation.Texture.Height, Animation.Texture.Height);

            // Draw the current frame.
            spriteBatch.Draw(Animation.Texture,
                new Vector2((int)position.X, (int)position.Y), source, color,
                0f, Origin, 1f, spriteEffects, layer);
        }
        
        /// <summary>
        /// Helper used to draw the current animation frame.
        /// </summary>
        public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            Draw(gameTime, spriteBatch, position, spriteEffects, Color.White);
        }
    }
}
