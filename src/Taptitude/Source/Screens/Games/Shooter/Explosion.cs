/*
 * Pools short explosion animations that play a five-cell strip and then die. ExplosionManager
 * works like the bullet pool: it pre-creates dead explosions, and CreateParticle reuses the first
 * dead one or grows the list. Update steps live explosions once per call and keeps their
 * spatial-index entries current. An Explosion counts its timer up to 0.6 seconds, picks a strip
 * cell from the elapsed time, and kills itself when the time runs out. Explosions are on the Loot
 * team, which bullets skip when checking hits.
 */
using System.Collections.Generic;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveNix;
using MiveNix.Util;
using MiveNix.Input;
using MiveNix.Core;
using MiveNix.Graphics;

using Taptitude.Sprites;
using Taptitude.Screens;
using Taptitude.Screens.Shooter;

using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Taptitude.Source.Screens.Games.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public class ExplosionManager
    {
        public int Capacity
        {
            get
            {
                return particles.Count;
            }
        }
        
        List<Explosion> particles;
        ShooterScreen screen;

        public ExplosionManager(int initialSize, ShooterScreen screen)
        {
            this.screen = screen;

            particles = new List<Explosion>(initialSize);
            // Builds initialSize explosions, all dead, so none show until CreateParticle is
            // called.
            for (int i = 0; i < particles.Capacity; i++)
            {
                Explosion b = new Explosion(screen);
                b.OnKilled();
                particles.Add(b);
            }
        }

        public void Reset()
        {
            for (int i = 0; i < particles.Count; i++)
                particles[i].OnKilled();
        }

        public void Update(GameEngineTime time)
        {
            foreach (var particle in particles)
                if (particle.Alive)
                {
                    particle.Update(time);
                    if (particle.Alive)
                        screen.SpatialIndex.Update(particle, false);
                    else
                        screen.SpatialIndex.Remove(particle, false);
                }
        }
         
        public Explosion CreateParticle(Mobile parent, Vector2 position)
        {
            Explosion particle = null;
            for (int i = 0; i < particles.Count; i++)
            {
                if (!particles[i].Alive)
                {
                    particle = particles[i];
                    break;
                }
            }
            if (particle == null)
            {
                particle = new Explosion(screen);
                particles.Add(particle);
            }
            // Explosions are placed with rotation 0 and are not sent moving. Reset restarts the
            // animation timer.
            particle.Reset(parent, position, 0);
            screen.SpatialIndex.Update(particle, false);
            return particle;
        }
    }

    public class Explosion : Mobile
    {
        /// <summary>
        /// Shared by every explosion: the total play time in seconds, split evenly across the five
        /// cells.
        /// </summary>
        static float totalTime = 0.6f;
        protected float timer;
        protected Frame frame;

        public Explosion(ShooterScreen screen)
            : base(screen, null)
        {
            Team = MobileTeam.Loot;
            // An origin of (16, 16) centres a 32-pixel cell, and the doubled scale draws it at 64
            // pixels.
            frame = new Frame(Screen.ShooterContent.ExplosionTexture,
                new Vector2(16, 16));

            Sprite.Frame = frame;
            Sprite.Scale = Vector2.One * 2f;
        }

        public override void Reset(Mobile parent, Vector2 position, float rotation)
        {
            base.Reset(parent, position, rotation);
            timer = 0;
            UpdateSprite();
        }

        protected override void UpdateSprite()
        {
            // With 0.6 seconds, each cell lasts 0.12. A timer of 0.3 is past 0.24 but within 0.36,
            // so the third cell (x 64) is shown. Anything past 0.48 shows the last cell.
            float segmentTime = totalTime / 5;
            if (timer < segmentTime)
                frame.SourceRect = new Rectangle(0, 0, 32, 32);
            else if (timer <= 2 * segmentTime)
                frame.SourceRect = new Rectangle(32, 0, 32, 32);
            else if (timer <= 3 * segmentTime)
                frame.SourceRect = new Rectangle(64, 0, 32, 32);
            else if (timer <= 4 * segmentTime)
                frame.SourceRect = new Rectangle(96, 0, 32, 32);
            else
                frame.SourceRect = new Rectangle(128, 0, 32, 32);

            Sprite.Frame = frame;
        }

        public override void Update(GameEngineTime time)
        {
            timer += (float)time.ElapsedGameTime.TotalSeconds;
            UpdateSprite();
            base.Update(time);

            // The kill check runs after the sprite and base updates, so the final cell is still
            // set on the frame the explosion dies.
            if (timer >= totalTime)
            {
                this.OnKilled();
            }
        }
    }
}
