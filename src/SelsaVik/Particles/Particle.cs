/*
 * Holds one particle's mutable state: position, velocity, rotation, life, alpha, scale, color,
 * gravity flag, blink settings, depth, and an optional sprite or text.
 */
using Microsoft.Xna.Framework;

namespace SelsaVik.Particles
{
    public class Particle
    {
        public float SpeedFalloff = .95f;
        public float Alpha = 1.0f;
        public float Scale = 1f;
        public Color Color = Color.White;
        public bool Gravity = true;
        public Color? BlinkColor = null;

        /// <summary>
        /// Sets every field except Position back to the value a new instance starts with, so one
        /// instance can be reused; Position keeps its old value.
        /// </summary>
        public void Reset()
        {
            Velocity = Vector2.Zero;
            SpeedFalloff = .95f;
            RotationRate = 0f;
            Rotation = 0f;
            Life = 0f;
            AlphaRate = 0f;
            Alpha = 1f;
            ScaleRate = 0f;
            Scale = 1f;
            Color = Color.White;
            Gravity = true;
            BlinkColor = null;
            BlinkTimer = 0f;
            Depth = 0f;
            Text = null;
            Sprite = null;
        }

        public Vector2 Position;
        public Vector2 Velocity;

        public Sprite Sprite;

        public float RotationRate;
        public float Rotation;

        public float Life;

        public float AlphaRate;

        public float ScaleRate;

        public float Depth;

        public float BlinkTimer=0f;

        public string Text;

    }
}
