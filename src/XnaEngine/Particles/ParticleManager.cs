/*
 * Growable pool of particles for a 480×800 playfield. It also files each live particle in a
 * CellManager grid of 128-pixel cells for neighbor lookups. Creators take dead particles through
 * CreateParticle or CreateParticles, which reserve them until the next Update. Update then moves
 * every live particle, re-files it in the grid and kills anything that drifts more than 64 pixels
 * outside the playfield. Run and Draw visit live particles only. The pool never shrinks and adds
 * new instances whenever no dead, unreserved particle is free.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaEngine.Particles
{
    public class ParticleManager<T> where T : Particle, new()
    {
        public CellManager<T> CellManager { get { return cellManager; } }

        private const int threshhold = 64;
        private static Rectangle bounds = new Rectangle(0, 0, 480, 800);

        private List<T> particles;
        private CellManager<T> cellManager = new CellManager<T>(480, 800, 128);
        private Random random = new Random();

        /// <summary>
        /// Counts every pooled particle, dead or alive.
        /// </summary>
        public int Capacity { get { return particles.Count; } }

        public ParticleManager(int initialSize)
        {
            particles = new List<T>(initialSize);
            // A list built with initialSize has that capacity, so this loop fills the pool with
            // initialSize fresh particles.
            for (int i = 0; i < particles.Capacity; i++)
            {
                particles.Add(new T());
            }
        }

        public void Reset()
        {
            for (int i = 0; i < particles.Count; i++)
            {
                T p = particles[i];
                p.Reset();
            }
        }

        public void Update(float elapsedSeconds)
        {
            T p = null;
            for (int i = 0; i < particles.Count; i++)
            {
                p = particles[i];
                // Reservations last only until this point, so a particle that was handed out but
                // not given Life before this pass becomes free again.
                p.Reserved = false;
                if (p.Life <= 0)
                {
                    continue;
                }

                int oldX = (int)p.Position.X;
                int oldY = (int)p.Position.Y;
                p.Update(elapsedSeconds);
                int newX = (int)p.Position.X;
                int newY = (int)p.Position.Y;
                // Positions are read before and after the move, so the grid moves the particle to
                // a new cell only when its cell changed.
                cellManager.Register(oldX, oldY, newX, newY, p);

                // With the 64-pixel margin, a particle dies once X leaves the range -64 to 544 or
                // Y leaves the range -64 to 864.
                if (p.Position.X < bounds.Left - threshhold || p.Position.X > bounds.Right + threshhold || p.Position.Y < bounds.Top - threshhold || p.Position.Y > bounds.Bottom + threshhold)
                {
                    p.Life = 0;
                    cellManager.Unregister(newX, newY, p);
                }
            }
        }

        public void Run(Action<T> action)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                T p = particles[i];

                if (p.Life <= 0)
                {
                    continue;
                }

                action(p);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            Run(delegate(T p)
            {
                Color c = p.Color;
                if (p.BlinkColor != null && p.BlinkTimer <= 0)
                {
                    c = p.BlinkColor.Value;
                }

                if (p.Texture != null)
                {
                    Vector2 origin;

                    if (p.TextureOrigin.HasValue)
                    {
                        origin = p.TextureOrigin.Value;
                    }
                    else
                    {
                        origin = new Vector2(p.Texture.Width / 2, p.Texture.Height / 2);
                    }

                    spriteBatch.Draw(p.Texture, p.Position, p.TextureRectangle, c * p.Alpha, p.Rotation, origin, p.Scale, SpriteEffects.None, p.Depth);
                }
                else if (p.Text != null)
                {
                    // Half the measured size is used as the origin, so the text is centered on
                    // Position.
                    Vector2 strSize = font.MeasureString(p.Text) / 2;
                    spriteBatch.DrawString(font, p.Text, p.Position, c * p.Alpha, p.Rotation, strSize, p.Scale, SpriteEffects.None, p.Depth);
                }
            });
        }

        public T CreateParticle()
        {
            T p = null;
            for (int i = 0; i < particles.Count; i++)
            {
                // Takes the first dead particle that is not reserved this frame. If there is none,
                // the pool grows by one.
                if (particles[i].Life <= 0 && !particles[i].Reserved)
                {
                    p = particles[i];
                    p.Reset();
                    p.Reserved = true;
                    break;
                }
            }

            if (p == null)
            {
                p = new T();
                particles.Add(p);
                p.Reserved = true;
            }

            // Reset clears Reserved, so it is set again; the creator must give the particle life
            // before the next update or it can be reused.
            p.Reset();
            p.Reserved = true;
            return p;
        }

        public T[] CreateParticles(int num)
        {
            T[] particles = new T[num];
            T p = null;

            int amount = 0;
            for (int i = 0; amount < num && i < this.particles.Count; i++)
            {
                if (this.particles[i].Life <= 0 && !this.particles[i].Reserved)
                {
                    particles[amount] = this.particles[i];
                    particles[amount].Reset();
                    particles[amount].Reserved = true;
                    amount++;
                }
            }

            if (amount < num)
            {
                while (amount < num)
                {
                    p = new T();
                    this.particles.Add(p);
                    // New instances skip Reset, so they keep the field defaults, including Gravity
                    // on, unlike reused particles.
                    particles[amount] = p;
                    particles[amount].Reserved = true;
                    amount++;
                }
            }

            return particles;
        }
    }
}
