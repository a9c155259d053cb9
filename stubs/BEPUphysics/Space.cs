// Stand-in for BEPUphysics (Space, its time step and gravity settings), written for this project:
// BEPUphysics is not served by NuGet. The rigid-body dynamics and collision detection are handed
// on to Jitter2; this file keeps BEPU's collision rules and raises BEPU's contact events.
using System;
using System.Collections.Generic;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Jitter2;
using Jitter2.Collision;
using Jitter2.Collision.Shapes;
using Jitter2.LinearMath;
using Microsoft.Xna.Framework;

namespace BEPUphysics
{
    public class TimeStepSettings
    {
        public float TimeStepDuration { get; set; } = 1f / 60f;
    }

    public class ForceUpdater
    {
        public Vector3 Gravity { get; set; }
    }

    public class Space : INarrowPhaseFilter
    {
        // Jitter2 wants steps of at most 1/60 s.
        const float MaxJitterStep = 1f / 60f;

        readonly World _world = new World();
        readonly List<Entity> _entities = new List<Entity>();
        readonly Dictionary<(Entity, Entity), CollidablePairHandler> _pairs = new Dictionary<(Entity, Entity), CollidablePairHandler>();
        readonly List<(CollidablePairHandler, Vector3)> _created = new List<(CollidablePairHandler, Vector3)>();
        int _step;

        public Space()
        {
            _world.NarrowPhaseFilter = this;
            // Sleeping bodies drop out of the narrow phase, which would end and restart their pairs.
            _world.AllowDeactivation = false;
        }

        public TimeStepSettings TimeStepSettings { get; } = new TimeStepSettings();

        public ForceUpdater ForceUpdater { get; } = new ForceUpdater();

        public IReadOnlyList<Entity> Entities => _entities;

        public void Add(Entity entity)
        {
            entity.CreateBody(_world);
            _entities.Add(entity);
        }

        public void Update()
        {
            Vector3 g = ForceUpdater.Gravity;
            _world.Gravity = new JVector(g.X, g.Y, g.Z);
            float dt = TimeStepSettings.TimeStepDuration;
            int steps = Math.Max(1, (int)Math.Ceiling(dt / MaxJitterStep - 1e-4f));
            for (int i = 0; i < steps; i++)
            {
                foreach (Entity e in _entities)
                {
                    e.PushSettings();
                }
                _step++;
                _world.Step(dt / steps, false);
                EndStep();
            }
        }

        // Called by Jitter2 for each contact it finds; answers whether the solver may use it.
        bool INarrowPhaseFilter.Filter(RigidBodyShape shapeA, RigidBodyShape shapeB, ref JVector pointA, ref JVector pointB, ref JVector normal, ref float penetration)
        {
            Entity a = (Entity)shapeA.RigidBody.Tag, b = (Entity)shapeB.RigidBody.Tag;
            CollisionRule rule = CollisionGroup.RuleBetween(a.CollisionInformation.CollisionRules.Group, b.CollisionInformation.CollisionRules.Group);
            if (rule == CollisionRule.NoBroadPhase)
            {
                return false;
            }
            if (a.Id > b.Id)
            {
                (a, b) = (b, a);
            }
            CollidablePairHandler pair;
            if (!_pairs.TryGetValue((a, b), out pair))
            {
                if (penetration < 0)
                {
                    return rule == CollisionRule.Normal;
                }
                pair = new CollidablePairHandler(a.CollisionInformation, b.CollisionInformation);
                _pairs.Add((a, b), pair);
                _created.Add((pair, new Vector3(normal.X, normal.Y, normal.Z)));
            }
            pair.LastStep = _step;
            return rule == CollisionRule.Normal;
        }

        void EndStep()
        {
            List<(Entity, Entity)> ended = null;
            foreach (var kv in _pairs)
            {
                if (kv.Value.LastStep != _step)
                {
                    (ended ??= new List<(Entity, Entity)>()).Add(kv.Key);
                }
            }
            if (ended != null)
            {
                foreach (var key in ended)
                {
                    _pairs.Remove(key);
                }
            }
            // Raised after the step, when Jitter2 no longer holds the world.
            var created = _created.ToArray();
            _created.Clear();
            foreach (var (pair, normal) in created)
            {
                pair.CollidableA.Events.RaiseContact(pair.CollidableA, pair.CollidableB, pair, normal);
                pair.CollidableB.Events.RaiseContact(pair.CollidableB, pair.CollidableA, pair, normal);
            }
        }
    }
}
