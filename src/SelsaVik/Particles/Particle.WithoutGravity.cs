using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Particles
{
    /// <summary>
    /// Mutable record for one pooled particle. Rates are per second, and a Life of zero or less
    /// marks it free.
    /// </summary>
    public class Particle
    {
        // _ Generic Sprite Data _____________________________________
        public Vector2 Position;
        public float Rotation;
        public float Depth;
        public float Scale;
        public Color Color;
        public Sprite Sprite;

        // _ Time & Speed Delta Values _______________________________
        public Vector2 Velocity;
        public float Life;
        public float Alpha;
        public float RotationRate;
        public float ScaleRate;
        public float AlphaRate;
        public float SpeedFalloff;

        // _ Blink _________________________________________
        public float BlinkTimer;
        /// <summary>
        /// A null value turns blinking off.
        /// </summary>
        public Color? BlinkColor;

        // _ Text _________________________________________
        public string Text = null;

        // __ Methods ________________________________________________
        /// <summary>
        /// Resets particle to default values without resorting to a copy constructor. Think of this as clearing a stack.
        /// </summary>
        public void Reset()
        {
            // Reset leaves Life at 0, so the particle stays free until a creator sets Life.
            Position = Vector2.Zero;
            Rotation = 0f;
            Depth = 1.0f;
            Scale = 1f;
            Color = Color.White;

            Velocity = Vector2.Zero;
            Life = 0f;
            Alpha = 1f;
            RotationRate = 0f;
            ScaleRate = 0f;
            AlphaRate = 0f;
            SpeedFalloff = 1f;

            BlinkTimer = 0f;
            BlinkColor = null;

            Text = null;
        }
    }
}
