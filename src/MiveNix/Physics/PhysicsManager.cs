/*
 * Owns the Box2D world of a screen: it builds the world with gravity and a ground body, advances
 * it by a fixed time step on each Update, and receives its contact callbacks. Each begin or end
 * contact is first raised as a public event and then forwarded to any PhysicsEntity stored as user
 * data on either fixture. Reset replaces the world entirely, so bodies created in the old world
 * stay with the old world, and GroundBody is recreated.
 */
using System;

using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Entities;
using MiveNix.Screens;

namespace MiveNix.Physics {
    public class PhysicsManager : IContactListener {
        public PhysicsManager( Screen screen ) {
            Screen = screen;
            // The default gravity is (0, 30). Reset does not read the iteration or time-step
            // settings, so assigning them afterwards is harmless.
            Reset( new Vector2( 0, 30 ) );
            MaxVelocityIterations = 8;
            MaxPositionIterations = 3;
            TimeStep = (1f / 60f);
            IsEnabled = true;
        }

        public void Reset( Vector2 gravity ) {
            World = new World( gravity, true );
            // The listener is attached to every new world, so contact callbacks continue after a
            // Reset.
            World.ContactListener = this;
            BodyDef groundBodyDef = new BodyDef();
            // A default BodyDef creates a static body at the origin.
            GroundBody = World.CreateBody( groundBodyDef );
        }

        public Body GroundBody { get; internal set; }

        public int MaxVelocityIterations { get; set; }
        public int MaxPositionIterations { get; set; }
        public float TimeStep { get; set; }

        public void Update( GameEngineTime time ) {
            // The ground body always counts, so stepping starts only once at least one other body
            // exists.
            if ( IsEnabled && World.BodyCount > 1 ) {
                // Each Update advances the world by the fixed TimeStep, 1/60 by default, whatever
                // real time has passed.
                World.Step( TimeStep, MaxVelocityIterations, MaxPositionIterations );
                // Clearing after the step means applied forces act for a single step only.
                World.ClearForces();
            }
        }

        public World World { get; private set; }
        public Screen Screen { get; private set; }
        public bool IsEnabled { get; set; }

        #region IContactListener Members

        public event Action<Contact> BeginContact;
        void IContactListener.BeginContact( Contact contact ) {
            // Subscribers to the event run before the entities themselves are notified.
            if ( BeginContact != null ) {
                BeginContact( contact );
            }
            // User data that is not a PhysicsEntity becomes null and is skipped. If both fixtures
            // carry the same entity, that entity is notified twice.
            PhysicsEntity entityA = contact.GetFixtureA().GetUserData() as PhysicsEntity;
            PhysicsEntity entityB = contact.GetFixtureB().GetUserData() as PhysicsEntity;
            if ( entityA != null ) {
                entityA.BeginContact( contact );
            }
            if ( entityB != null ) {
                entityB.BeginContact( contact );
            }
        }

        public event Action<Contact> EndContact;
        void IContactListener.EndContact( Contact contact ) {
            if ( EndContact != null ) {
                EndContact( contact );
            }
            // Ending a contact follows the same order and null handling as beginning one.
            PhysicsEntity entityA = contact.GetFixtureA().GetUserData() as PhysicsEntity;
            PhysicsEntity entityB = contact.GetFixtureB().GetUserData() as PhysicsEntity;
            if ( entityA != null ) {
                entityA.EndContact( contact );
            }
            if ( entityB != null ) {
                entityB.EndContact( contact );
            }
        }

        void IContactListener.PreSolve( Contact contact, ref Manifold oldManifold ) {
        }

        void IContactListener.PostSolve( Contact contact, ref ContactImpulse impulse ) {
        }

        #endregion
    }
}
