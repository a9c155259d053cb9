/*
 * Times a pooled particle: while Active is set, Elapsed grows by each update's elapsed value until
 * it passes Duration, and ParticleManager then retires the particle.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using XnaEngine.Components;

namespace MoonMiner.Components
{
    class ParticleLifeSpan : Component, IUpdateable
    {
        public float Duration = 1f;
        public float Elapsed = 0f;
        public bool Active = false;

        #region Public Interface
        public void Update(float elapsed)
        {
            // Example: Duration 1 and steps of 0.4 give 0.4, 0.8 and 1.2, after which Elapsed
            // stops growing.
            if (Active == false || Elapsed > Duration) return;
            Elapsed += elapsed;
        }
        #endregion

        #region Register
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
    }
}
