using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik
{
    /// <summary>
    /// A strip of square frames laid side by side in one texture, each as wide as the texture is
    /// high, shown for FrameTime seconds each. Played by AnimationPlayer.
    /// </summary>
    public class Animation
    {
        private Texture2D texture;
        private float frameTime;
        private bool isLooping;

        public Texture2D Texture { get { return texture; } }

        /// <summary>
        /// Seconds each frame is shown.
        /// </summary>
        public float FrameTime { get { return frameTime; } }

        /// <summary>
        /// A looping animation starts over after its last frame; otherwise it holds the last one.
        /// </summary>
        public bool IsLooping { get { return isLooping; } }

        /// <summary>
        /// A 128x32 strip holds 4 frames.
        /// </summary>
        public int FrameCount { get { return Texture.Width / FrameWidth; } }

        public int FrameWidth { get { return Texture.Height; } }

        public int FrameHeight { get { return Texture.Height; } }

        public Animation(Texture2D texture, float frameTime, bool isLooping)
        {
            this.texture = texture;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
        }
    }
}
