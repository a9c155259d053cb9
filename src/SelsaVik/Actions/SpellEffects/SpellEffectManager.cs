using System;
using System.Collections.Generic;
using SelsaVik.Objects;

namespace SelsaVik.Actions.SpellEffects
{
    public class SpellEffect
    {
        public Action OnEffectBegins;
        public Action OnEffectEnds;
        public Mobile Target;
        public string Id;
        /// <summary>
        /// The number of Tick calls left. The effect ends when this reaches exactly 0. A value set
        /// to 0 or below goes negative and is never reported as over.
        /// </summary>
        public int Ticks = 1; // until spell is over

        public SpellEffect(Mobile target, string id)
        {
            Target = target;
            Id = id;
        }

        /// <summary>
        /// Invokes OnEffectBegins
        /// </summary>
        public void Initialize()
        {
            if (OnEffectBegins != null)
                OnEffectBegins();
        }

        /// <summary>
        /// Counts down one tick and invokes OnEffectEnds when the effect runs out
        /// </summary>
        /// <returns>true when the effect is over</returns>
        public bool Tick()
        {
            Ticks--;
            // OnEffectEnds fires only on the tick that reaches 0.
            if (Ticks == 0 && OnEffectEnds != null)
                OnEffectEnds();
            return Ticks == 0;
        }
    }
    /// <summary>
    /// Maintains a series of spells and effects and manages their lifespan. There can be only one effect of a given type per actor. 
    /// If you try to add another, the original will be replaced by the newer one.
    /// </summary>
    public class SpellEffectManager
    {
        protected Dictionary<string, SpellEffect> effects = new Dictionary<string, SpellEffect>();
        protected List<string> toRemove = new List<string>();

        public bool HasEffects { get { return effects.Count > 0; } }

        public bool HasEffect(string id)
        {
            return effects.ContainsKey(id);
        }

        /// <summary>
        /// A duplicate Id replaces the old effect without calling its OnEffectEnds. OnEffectBegins
        /// is then called for the new one.
        /// </summary>
        public void AddEffect(SpellEffect effect)
        {
            if (effects.ContainsKey(effect.Id))
            {
                effects.Remove(effect.Id);
            }
            effects.Add(effect.Id, effect);
            effect.Initialize();
        }

        /// <summary>
        /// Finished keys are collected first and removed afterwards, because removing entries while
        /// enumerating Keys would throw.
        /// </summary>
        public void Tick()
        {
            toRemove.Clear();
            foreach (string key in effects.Keys)
            {
                bool removeMe = effects[key].Tick();
                if (removeMe)
                {
                    toRemove.Add(key);
                }
            }
            foreach (string key in toRemove)
            {
                effects.Remove(key);
            }
        }
    }
}
