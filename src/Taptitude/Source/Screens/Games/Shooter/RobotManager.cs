/*
 * Pools robot bodies for reuse. Bodies are created up front with sequential names and killed.
 * CreateParticle takes the first body whose Initialized flag is clear, or adds a new one, then
 * sets its position, rotation, and body and head types.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Taptitude.Screens;
using Taptitude.Screens.Shooter;
using Taptitude.Source.Screens.Games.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public class RobotManager
    {
        public int Capacity
        {
            get
            {
                return particles.Count;
            }
        }

        List<Body> particles;
        ShooterScreen screen;
        int used;

        public RobotManager(int initialSize, ShooterScreen screen)
        {
            this.screen = screen;

            particles = new List<Body>(initialSize);
            for (int i = 0; i < particles.Capacity; i++)
            {
                Body b = new Body(screen, Body.BodyType.Tracked, Head.HeadType.Brain);
                b.Name = this.used.ToString();
                used++;
                b.OnKilled();
                particles.Add(b);
            }
        }

        public void Reset()
        {
            // Kills every pooled body; whether a body can be handed out again still depends on its
            // Initialized flag.
            for (int i = 0; i < particles.Count; i++)
                particles[i].OnKilled();
        }

        public Body CreateParticle(Vector2 position, float rotation, Body.BodyType body, Head.HeadType head)
        {
            Body particle = null;
            for (int i = 0; i < particles.Count; i++)
            {
                // Reuse depends on Initialized rather than Alive, so a dead body still held in a
                // MobileList is not handed out until that list removes it and clears the flag.
                if (!particles[i].Initialized)
                {
                    particle = particles[i];
                    break;
                }
            }
            if (particle == null)
            {
                particle = new Body(screen, body, head);
                particle.Name = this.used.ToString();
                used++;
                particles.Add(particle);
            }
            particle.Initialized = true;

            // The body gets no parent and is not put in the spatial index here. A reused body
            // keeps its earlier types until SetType applies the requested ones.
            particle.Reset(null, position, rotation);
            particle.SetType(body, head);
            particle.Move(rotation);
            return particle;
        }
    }
}
