/*
 * Pools bullets and moves them through the shooter's spatial index. BulletManager creates a set of
 * dead bullets up front. CreateParticle hands out the first dead one, or grows the pool if none is
 * free. Update steps every live bullet, keeping its entry in screen.SpatialIndex current, or
 * removing it once the bullet dies. Each step, a Bullet checks nearby mobiles for overlap, damages
 * the first enemy it touches, and kills itself on that hit or on touching a wall. Reset restores
 * the default look and damage, so callers must apply any custom colour, length or damage after
 * CreateParticle returns.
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
    public class BulletManager
    {
        /// <summary>
        /// Counts every pooled bullet, dead or alive, not the number currently in flight.
        /// </summary>
        public int Capacity
        {
            get
            {
                return particles.Count;
            }
        }
        
        List<Bullet> particles;
        ShooterScreen screen;

        public BulletManager(int initialSize, ShooterScreen screen)
        {
            this.screen = screen;

            particles = new List<Bullet>(initialSize);
            // A list built with a given capacity reports exactly that capacity, so this creates
            // initialSize bullets. Each is killed at once, so the pool starts with none in play.
            for (int i = 0; i < particles.Capacity; i++)
            {
                Bullet b = new Bullet(screen, null);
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
            // Each live bullet is stepped twice per call with the same time, so it travels two
            // steps per frame and tests for hits at both positions. The inner loop stops as soon
            // as the bullet dies.
            int numSteps = 2;

            foreach (var particle in particles)
                if (particle.Alive)
                    for (int i = 0; i < numSteps && particle.Alive; i++)
                    {
                        particle.Update(time);
                        if (particle.Alive)
                            screen.SpatialIndex.Update(particle, false);
                        else
                            screen.SpatialIndex.Remove(particle, false);
                    }
        }
         
        public Bullet CreateParticle(Mobile parent, Vector2 position, float rotation)
        {
            Bullet particle = null;
            // Linear search for the first dead bullet to reuse; the pool only grows and never
            // shrinks.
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
                particle = new Bullet(screen, null);
                particles.Add(particle);
            }
            // Reset returns colour, length and damage to their defaults. The bullet is then sent
            // along rotation and entered into the spatial index, so other mobiles can find it
            // before its next Update.
            particle.Reset(parent, position, rotation);
            particle.Move(rotation);
            screen.SpatialIndex.Update(particle, false);
            return particle;
        }
    }

    public class Bullet : Mobile
    {
        Mobile owner;
        TaptitudeRectangleSprite rect;
        
        public float Damage
        {
            get { return damage; }
            set { damage = value; }
        }
        protected float damage = 1;

        public Bullet(ShooterScreen screen, Mobile owner)
            : base(screen, owner)
        {
            // Collision radius used by the overlap test in Update. The visible rectangle is
            // separate: 2 by 4, attached as a child of the sprite at offset (0, -8).
            radius = 4;
            this.owner = owner;
            rect = new TaptitudeRectangleSprite(screen.Content);
            rect.Width = 2;
            rect.Height = 4;
            rect.Color = Color.White;
            rect.Position = new Vector2(0,-8);
            this.Sprite.Children.Add(rect);
            
            turnRate = MathHelper.TwoPi;
        }

        public void SetColor(Color color)
        {
            rect.Color = color;
        }

        public void SetLength(int length)
        {
            rect.Height = length;
        }

        public override void Reset(Mobile parent, Vector2 position, float rotation)
        {
            base.Reset(parent, position, rotation);
            SetColor(Color.White);
            SetLength(4);
            damage = 1f;
        }

        protected override void OnSetTeam()
        {
            // Player shots move at 400 and all others at 250. Head.Update leads its targets with
            // these same speeds, so change both together.
            moveSpeed = 400f;
            if (Team != MobileTeam.Player)
            {
                moveSpeed = 250f;
            }
            base.OnSetTeam();
        }

        protected override void UpdateSprite()
        {
            Sprite.Rotation = Rotation;
        }

        public override void  Update(GameEngineTime time)
        {
            // Overlap test on squared values: radii 4 and 12 sum to 16, squared 256, so a mobile
            // 15 away (225) is hit and one 17 away (289) is skipped. Loot and same-team mobiles
            // are ignored. Because the bullet checks its own Alive flag, only the first enemy
            // reached during one query takes damage.
            Screen.SpatialIndex.Interact(this, MaxRadius * 2,
                m => 
                {
                    // super quick check.... make sure they're not too far away
                    if ((m.Radius + Radius) * (m.Radius + Radius) < (m.Position - this.Position).LengthSquared())
                        return;

                    // Make sure we only test enemies
                    if (Alive && m.Alive
                        && m.Team != MobileTeam.Loot
                        && Team != m.Team)
                    {
                        m.TakeDamage(this);
                        this.OnKilled();
                    }
                }
            );
            // speed is reloaded from moveSpeed every step before the base movement runs. A wall
            // bump found after moving kills the bullet.
            speed = moveSpeed;
            base.Update(time);

            if (BumpedWall)
            {
                this.OnKilled();
            }
        }
    }
}
