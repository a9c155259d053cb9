/*
 * Pools particle entities for the owning room. CreateParticle reuses the first inactive particle
 * or grows the pool, sets its motion and lifetime, and adds it to ItemTree. Update removes expired
 * particles from ItemTree and marks them inactive but keeps them in the pool. Reset retires every
 * active particle at once but does nothing before Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MoonMiner.Entities;
using System.Collections.Generic;
using XnaEngine.Components;

namespace MoonMiner.Components
{
    class ParticleManager : Component, IUpdateable
    {
        private List<Entity> particles;

        /// <summary>
        /// Counts pooled particles, whether active or not.
        /// </summary>
        public int Capacity { get { return particles.Count; } }

        #region Constructor
        public ParticleManager()
        {
            int size = 10;
            particles = new List<Entity>(size);            
        }
        #endregion

        private bool initialized = false;
        /// <summary>
        /// The component must be registered before this runs, since it reads Entity. The list was
        /// built with capacity 10, so ten particles are created, each assigned to this room through
        /// InRoom.
        /// </summary>
        public void Initialize()
        {
            initialized = true;
            //fill the pool up to its initial capacity.
            for (int i = 0; i < particles.Capacity; i++ )
            {
                var particle = Particle.Create(Entity.Manager);
                particle.GetComponent<InRoom>().Room = Entity;
                particles.Add(particle);
            }
        }

        public void Reset()
        {
            if (initialized)
            {
                for (int i = 0; i < particles.Count; i++)
                {
                    var lifespan = particles[i].GetComponent<ParticleLifeSpan>();
                    if (lifespan.Active)
                    {
                        Entity.GetComponent<ItemTree>().RemoveItem(particles[i]);
                        lifespan.Active = false;
                    }
                }
            }
        }

        #region Public Interface
        public void Update(float elapsed)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                var lifespan = particles[i].GetComponent<ParticleLifeSpan>();
                // A particle is retired once its timer passes Duration; it stays in the list so
                // CreateParticle can reuse it.
                if (lifespan.Active && lifespan.Elapsed > lifespan.Duration)
                {
                    Entity.GetComponent<ItemTree>().RemoveItem(particles[i]);
                    lifespan.Active = false;
                }
            }
        }

        public override void Register(Entity entity)
        {
            base.Register(entity);
            entity.RegisterListener("update", this);
        }

        public override void Unregister(Entity entity)
        {
            entity.UnregisterListener("update", this);
            base.Unregister(entity);
        }
        public override void Receive(string message, object data)
        {
            if (message.Equals("update"))
            {
                var elapsed = data as float?;
                Update(elapsed.Value);
            }
        }
        #endregion
        #region Public Methods
        public Entity CreateParticle(Vector2 position, Vector2 velocity, float duration)
        {
            Entity found = null;
            ParticleLifeSpan lifespan = null;
            // Takes the first inactive particle in list order.
            for (int i = 0; i < particles.Count; i++)
            {
                lifespan = particles[i].GetComponent<ParticleLifeSpan>();
                if (lifespan.Active == false)
                {
                    found = particles[i];
                    break;
                }
            }

            //when we couldn't find the particle, we'll just create another one.
            if (found == null)
            {
                found = Particle.Create(Entity.Manager);
                particles.Add(found);
                // lifespan is reassigned because, after a search with no match, it still points at
                // the last pooled particle's timer.
                lifespan = found.GetComponent<ParticleLifeSpan>();

                found.GetComponent<InRoom>().Room = Entity;
            }

            found.GetComponent<Physical>().Position = position;
            found.GetComponent<Mobile>().Velocity = velocity;
            lifespan.Duration = duration;
            // Elapsed is reset so a reused particle gets its full duration.
            lifespan.Elapsed = 0;
            lifespan.Active = true;
            // Adding the particle to ItemTree makes it reachable through tree queries and the
            // updates that Contents relays to tree entities.
            Entity.GetComponent<ItemTree>().AddItem(found);
            return found;
        }
        #endregion
    }
}
