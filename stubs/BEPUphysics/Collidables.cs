// Stand-in for BEPUphysics collidables, contact events, pair handlers, contacts and collision
// rules, written for this project: BEPUphysics is not served by NuGet. Space raises the events
// when Jitter2 first finds a contact between two entities.
using System.Collections.Generic;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.CollisionTests;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUphysics.CollisionTests
{
    public class Contact
    {
        public Vector3 Normal;
    }

    public struct ContactData
    {
        public Vector3 Normal;
    }
}

namespace BEPUphysics.CollisionRuleManagement
{
    public enum CollisionRule { Normal, NoSolver, NoBroadPhase }

    public class CollisionGroup
    {
        static readonly Dictionary<(CollisionGroup, CollisionGroup), CollisionRule> _rules = new Dictionary<(CollisionGroup, CollisionGroup), CollisionRule>();

        public static void DefineCollisionRule(CollisionGroup groupA, CollisionGroup groupB, CollisionRule rule)
        {
            _rules[(groupA, groupB)] = rule;
            _rules[(groupB, groupA)] = rule;
        }

        internal static CollisionRule RuleBetween(CollisionGroup a, CollisionGroup b)
        {
            CollisionRule rule;
            return a != null && b != null && _rules.TryGetValue((a, b), out rule) ? rule : CollisionRule.Normal;
        }
    }

    public class CollisionRules
    {
        public CollisionGroup Group { get; set; }
    }
}

namespace BEPUphysics.Collidables
{
    public class Collidable
    {
        public CollisionRules CollisionRules { get; } = new CollisionRules();
    }
}

namespace BEPUphysics.Collidables.MobileCollidables
{
    public class EntityCollidable : Collidable
    {
        internal EntityCollidable(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; }

        public ContactEventManager<EntityCollidable> Events { get; } = new ContactEventManager<EntityCollidable>();
    }
}

namespace BEPUphysics.NarrowPhaseSystems.Pairs
{
    using BEPUphysics.Collidables.MobileCollidables;

    public class CollidablePairHandler
    {
        internal readonly EntityCollidable CollidableA, CollidableB;
        internal int LastStep;

        internal CollidablePairHandler(EntityCollidable a, EntityCollidable b)
        {
            CollidableA = a;
            CollidableB = b;
        }
    }
}

namespace BEPUphysics.Collidables.Events
{
    public delegate void CreatingContactEventHandler<T>(T sender, Collidable other, CollidablePairHandler pair, Contact contact);

    public delegate void ContactCreatedEventHandler<T>(T sender, Collidable other, CollidablePairHandler pair, ContactData contact);

    public class ContactEventManager<T>
    {
        public event CreatingContactEventHandler<T> CreatingContact;

        public event ContactCreatedEventHandler<T> ContactCreated;

        internal void RaiseContact(T sender, Collidable other, CollidablePairHandler pair, Vector3 normal)
        {
            // Only the normal is filled in, in both arguments; BEPUphysics' Contact and
            // ContactData also carry the contact position and penetration depth.
            CreatingContact?.Invoke(sender, other, pair, new Contact { Normal = normal });
            ContactCreated?.Invoke(sender, other, pair, new ContactData { Normal = normal });
        }
    }
}
