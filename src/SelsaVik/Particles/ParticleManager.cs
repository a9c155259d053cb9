/*
 * Keeps a static, growable pool of Particle objects and drives them each frame. LoadContent fills
 * the pool once and loads a texture. The Create methods take free particles through CreateParticle
 * or GetNewParticles and set their motion, fade and lifetime. Update advances every pooled
 * particle, and Draw renders the live ones. A particle counts as free whenever its Life is zero or
 * below, so expiry in UpdateParticle or a call to Reset hands it back to the pool with no separate
 * free list. The pool only grows; particles are never removed from it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SelsaVik.Particles
{
    public static class ParticleManager
    {
        private static Texture2D particleTexture;
        private static Random random = new Random();
        /// <summary>
        /// The capacity of 100 sets how many particles LoadContent preallocates; growth beyond it
        /// comes from ordinary List resizing.
        /// </summary>
        private static List<Particle> particles = new List<Particle>(100);
        private static bool initialized = false;

        // __ Singleton methods ______________________________________
        public static void LoadContent(ContentManager Content)
        {
            // first call; initialize
            if (!initialized)
            {
                initialized = true;
                // Runs only on the first call, so repeated LoadContent calls do not add another
                // 100 particles. The bound is the capacity because the list is still empty here.
                for (int i = 0; i < particles.Capacity; i++)
                {
                    particles.Add(new Particle());
                }
            }
            particleTexture = Content.Load<Texture2D>("Sprites\\Particle");
        }

        // autoreleases all particles
        public static void Reset()
        {
            // Particle.Reset sets Life to 0, which makes every particle free for the next Create
            // call at once.
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Reset();
            }
        }
       
        // __ Pooling Methods ________________________________________
        private static Particle CreateParticle()
        {
            Particle particle = null;
            // Takes the first free particle in list order with a linear scan; if all are alive, a
            // new one is appended to the pool.
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i].Life <= 0)
                {
                    particle = particles[i];
                    break;
                }
            }
            if (particle == null)
            {
                particle = new Particle();
                particles.Add(particle);
            }
            // Reset leaves Life at 0, so the caller must give the particle a positive Life or the
            // next CreateParticle call will hand out the same object again.
            particle.Reset();
            return particle;
        }

        public static Particle[] GetNewParticles(int num)
        {
            Particle[] newParticles = new Particle[num];
            Particle particle = null;
            int num2 = 0;
            // Gathers up to num free particles in list order, and the loop below appends new ones
            // for any shortfall. For example, num 20 with 5 free reuses those 5 and adds 15 to the
            // pool; num 0 returns an empty array.
            for (int i = 0; num2 < num && i < particles.Count; i++)
            {
                if (particles[i].Life <= 0)
                {
                    newParticles[num2] = particles[i];
                    newParticles[num2].Reset();
                    num2++;
                }
            }
            if (num2 < num)
            {
                while (num2 < num)
                {
                    particle = new Particle();
                    particles.Add(particle);
                    newParticles[num2] = particle;
                    newParticles[num2].Reset();
                    num2++;
                }
            }
            return newParticles;
        }

        // __ Creation Methods _______________________________________
        public static void CreateText(Vector2 position, String text, Color color)
        {
            // With Life 0.4 and Velocity.Y -32, the text rises 12.8 units and its scale grows to
            // 1.6 before it expires. AlphaRate -0.2 only takes alpha down to 0.92, so the particle
            // ends by Life rather than by fading.
            Particle particle = CreateParticle();
            particle.Position = position;
            particle.Rotation = 0f;
            particle.Scale = 1f;
            particle.ScaleRate = 1.5f;
            particle.Alpha = 1f;
            particle.AlphaRate = -0.2f;
            particle.Velocity.X = 0f;
            particle.Velocity.Y = -32f;
            particle.Color = color;
            particle.Text = text;
            particle.Life = 0.4f;
            particle.SpeedFalloff = 1f;
        }

        public static void CreateDamageText(Vector2 position, String text, Color color)
        {
            Particle particle = CreateParticle();
            // Starts 16 units above the given point and rises twice as fast as CreateText, 25.6
            // units over its 0.4 life, with scale reaching 1.4.
            particle.Position = position - new Vector2(0, 16f);
            particle.Rotation = 0f;
            particle.Scale = 1f;
            particle.ScaleRate = 1f;
            particle.Alpha = 1f;
            particle.AlphaRate = -0.2f;
            particle.Velocity.X = 0f;
            particle.Velocity.Y = -64f;
            particle.Color = color;
            particle.Text = text;
            particle.Life = 0.4f;
            particle.SpeedFalloff = 1f;
        }

        public static Particle CreateItemCollected(Sprite sprite, Vector2 position, int num, Color color)
        {
            Particle particle = CreateParticle();
            particle.Position = position - new Vector2(0, 16f);
            particle.Rotation = 0f;
            particle.Scale = 1f;
            particle.ScaleRate = 1f;
            particle.Alpha = 1f;
            particle.AlphaRate = -0.2f;
            particle.Velocity.X = 0f;
            particle.Velocity.Y = -64f;
            particle.Color = color;
            // A count of 1 or less shows the sprite alone; a count such as 3 adds the text " x3".
            // With both Sprite and Text set, Draw takes its combined branch.
            particle.Text = num > 1 ? " x" + num : null;
            particle.Life = 0.4f;
            particle.SpeedFalloff = 1f;
            particle.Sprite = sprite;

            // Unlike the other Create methods, this one returns the particle so the caller can
            // adjust it after setup.
            return particle;
        }

        public static void CreatePelletEffect(Vector2 position, float depth, Level level)
        {
            // A single yellow sprite that rises 12.8 units and is drawn at the caller's layer
            // depth.
            Particle particle = CreateParticle();
            particle.Position = position;
            particle.Depth = depth;
            particle.Rotation = 0;
            particle.Scale = 1.0f;
            particle.ScaleRate = 0.5f;
            particle.Alpha = 1;
            particle.AlphaRate = -0.2f;
            particle.Velocity.X = 0;
            particle.Velocity.Y = -32.0f;
            particle.Color = Color.Yellow;
            particle.Sprite = level.ObjectContentLoader.Particle;
            particle.Life = 0.4f;
            particle.SpeedFalloff = 1;
        }

        public static void CreateMagicEffect(Vector2 position, Color color, float depth, Level level)
        {
            Particle[] newParticles = GetNewParticles(20);
            Particle newParticle = null;
            for (int i = 0; i < newParticles.Length; i++)
            {
                // Spaces the 20 particles evenly, 18 degrees apart, on an ellipse with radius 16
                // across and 8 down. For i = 5 the angle is pi/2, giving x 0 and y 8.
                double angle = i * Math.PI * 2 / newParticles.Length;
                float x = (float)Math.Cos(angle) * 16f;
                float y = (float)Math.Sin(angle) * 8f;
                newParticle = newParticles[i];
                newParticle.Position = position;
                newParticle.Position.X += x;
                newParticle.Position.Y += y;
                // Points lower on the ellipse (larger y) get a smaller layer depth, by up to 0.08,
                // so the ring has a front and a back.
                newParticle.Depth = depth - y * 0.01f;
                newParticle.Rotation = 0;
                // Spin is random in [-0.6, 0.6) and upward speed below is random in (-64, -32], so
                // the particles drift apart as they rise.
                newParticle.RotationRate = -0.6f + 1.2f * (float)random.NextDouble();
                newParticle.Scale = 1.0f;
                newParticle.ScaleRate = 0.5f;
                newParticle.Alpha = 1;
                newParticle.AlphaRate = -0.2f;
                newParticle.Velocity.X = 0;
                newParticle.Velocity.Y = -32.0f - 32.0f * (float)random.NextDouble();
                newParticle.Color = color;
                newParticle.Life = 0.8f;
                // A falloff below 1 shrinks velocity by 0.1 percent on each update call.
                newParticle.SpeedFalloff = 0.999f;
                newParticle.Sprite = level.ObjectContentLoader.Particle;
            }
        }

        public static void CreateSpellEffect(Vector2 position, Color color, float depth, Level level)
        {
            // Uses the same settings as one magic particle, but places it at the position itself
            // with no ring offset.
            Particle[] newParticles = GetNewParticles(1);
            Particle newParticle = null;
            for (int i = 0; i < newParticles.Length; i++)
            {
                newParticle = newParticles[i];
                newParticle.Position = position;
                newParticle.Depth = depth;
                newParticle.Rotation = 0;
                newParticle.RotationRate = -0.6f + 1.2f * (float)random.NextDouble();
                newParticle.Scale = 1.0f;
                newParticle.ScaleRate = 0.5f;
                newParticle.Alpha = 1;
                newParticle.AlphaRate = -0.2f;
                newParticle.Velocity.X = 0;
                newParticle.Velocity.Y = -32.0f - 32.0f * (float)random.NextDouble();
                newParticle.Color = color;
                newParticle.Life = 0.8f;
                newParticle.SpeedFalloff = 0.999f;
                newParticle.Sprite = level.ObjectContentLoader.Particle;
            }
        }

        public static void CreateWoundEffect(Vector2 position, Color color, Level level)
        {
            Particle[] newParticles = GetNewParticles(18);
            Particle newParticle = null;
            for (int i = 0; i < newParticles.Length; i++)
            {
                // Picks a random angle and a random radius below 13, then shifts both axes by -3,
                // so the burst centre sits 3 units up and left of position.
                double angle = random.NextDouble() * Math.PI * 2;
                float x = -3f + (float)Math.Cos(angle) * (float)(random.NextDouble() * 13.0);
                float y = -3f + (float)Math.Sin(angle) * (float)(random.NextDouble() * 13.0);
                newParticle = newParticles[i];
                newParticle.Position = position;
                newParticle.Position.X += x;
                newParticle.Position.Y += y;
                newParticle.Rotation = 0;
                newParticle.RotationRate = -0.6f + 1.2f * (float)random.NextDouble();
                newParticle.Scale = 1.0f;
                newParticle.ScaleRate = 0.9f;
                newParticle.Alpha = 1;
                // Alpha falls by 2 per unit of time, reaching 0.2 when the 0.4 Life runs out.
                // Depth is not set, so it keeps Reset's 1.0.
                newParticle.AlphaRate = -2.0f;
                // Velocity equals the offset, so each particle flies outward along its spawn
                // direction. SpeedFalloff 1.1 then grows that speed by 10 percent per update call.
                newParticle.Velocity.X = x;
                newParticle.Velocity.Y = y;
                newParticle.Color = color;
                newParticle.Life = 0.4f;
                newParticle.SpeedFalloff = 1.1f;
                newParticle.Sprite = level.ObjectContentLoader.Particle;
            }
        }

        public static void UpdateParticle(float elapsed, Particle p)
        {
            // advance time
            p.Life -= elapsed;
            // Expired particles return before moving, so they stay frozen in place until reused.
            if (p.Life <= 0f)
            {
                return;
            }

            p.Position += p.Velocity * elapsed;
            // Falloff is applied once per call, regardless of elapsed, while position, rotation,
            // alpha and scale are scaled by elapsed.
            p.Velocity *= p.SpeedFalloff;
            p.Rotation += p.RotationRate * elapsed;
            p.Alpha += p.AlphaRate * elapsed;
            p.Scale += p.ScaleRate * elapsed;
            // Alpha is clamped at 0. If it is still falling, Life is also zeroed, so the particle
            // is freed at once instead of waiting out its Life.
            if ((double)p.Alpha <= 0.0)
            {
                p.Alpha = 0f;

                if ((double)p.AlphaRate <= 0.0)
                    p.Life = 0f;
            }

            // The timer counts down, and once it reaches -0.1 it restarts at a random value in [0,
            // 1). Each cycle therefore spends about 0.1 units of time at or below zero.
            if (p.BlinkColor.HasValue)
            {
                p.BlinkTimer -= elapsed;
                if (p.BlinkTimer <= -0.1f)
                    p.BlinkTimer = (float)(1.0 * random.NextDouble());
            }
        }

        public static void Update(float gameTime)
        {
            Particle particle = null;
            
            // Every pooled particle, live or free, goes through UpdateParticle; free ones return
            // after only their Life is lowered further.
            for (int i = 0; i < particles.Count; i++)
            {
                particle = particles[i];
                UpdateParticle(gameTime, particle);
            }
        }

        public static void Draw(float elapsed, SpriteBatch spriteBatch, SpriteFont font)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                // Free particles are skipped.
                if (p.Life <= 0)
                    continue;

                Color color = p.Color;
                
                if (p.BlinkColor.HasValue && p.BlinkTimer <= 0)
                {
                    color = p.BlinkColor.Value;
                }

                // Sprite only: drawn around the centre of its source rectangle. The half sizes use
                // integer division, so a width of 15 gives an origin of 7.
                if (p.Sprite != null && p.Text == null)
                {
                    spriteBatch.Draw(p.Sprite.Texture, p.Position, new Microsoft.Xna.Framework.Rectangle?(p.Sprite.Area), p.Color * p.Alpha, p.Rotation, new Vector2((float)(p.Sprite.Area.Width / 2), (float)(p.Sprite.Area.Height / 2)), p.Scale, SpriteEffects.None, p.Depth);
                }
                else if (p.Text != null && p.Sprite == null)
                {
                    // Text only: the origin is half the measured size, so the string is centred on
                    // Position.
                    Vector2 vector2 = font.MeasureString(p.Text) / 2f;
                    spriteBatch.DrawString(font, p.Text, p.Position, p.Color * p.Alpha, p.Rotation, vector2, p.Scale, SpriteEffects.None, p.Depth);
                }
                else
                {
                    // Sprite with text: the sprite shifts left by half the text width and is
                    // tinted white, while the text is centred half a sprite width to the right, so
                    // the two meet at their edges. For text 20 wide and a sprite 16 wide, the
                    // sprite spans x-18 to x-2 and the text spans x-2 to x+18.
                    Vector2 vector2 = font.MeasureString(p.Text);
                    spriteBatch.Draw(p.Sprite.Texture, p.Position - new Vector2(vector2.X / 2f, 0f), new Rectangle?(p.Sprite.Area), Color.White * p.Alpha, p.Rotation, new Vector2((float)(p.Sprite.Area.Width / 2), (float)(p.Sprite.Area.Height / 2)), p.Scale, SpriteEffects.None, p.Depth);
                    spriteBatch.DrawString(font, p.Text, p.Position + new Vector2((float)(p.Sprite.Area.Width / 2), 0f), p.Color * p.Alpha, p.Rotation, vector2 / 2f, p.Scale, SpriteEffects.None, p.Depth);
                }
            }
        }
    }
}
