/*
 * Holds a body type and material for a subclass, which builds its own shape and passes it to
 * CreateBody to get a Box2D body with one fixture of that material. A begin contact goes to the
 * base entity first. Then, when OnBeginContactAction is set, the user data of both fixtures goes
 * to it, with null for a fixture that is missing.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;

namespace Taptitude.Entities
{
    /// <summary>
    /// A Box2D body of one shape with the given material, drawn by a Taptitude sprite. The fixture
    /// user data of each begin contact goes to OnBeginContactAction when it is set.
    /// </summary>
    public abstract class TaptitudeShapePhysicsEntity : PhysicsEntity
    {
        private readonly BodyType _bodyType;
        private readonly float _density;
        private readonly float _restitution;
        private readonly float _friction;
        protected readonly ContentManager _contentManager;

        protected TaptitudeShapePhysicsEntity(EntityManager manager, BodyType type, float density,
            float restitution, float friction, ContentManager contentManager)
            : base(manager)
        {
            _bodyType = type;
            _density = density;
            _restitution = restitution;
            _friction = friction;
            _contentManager = contentManager;
        }

        public Action<object, object> OnBeginContactAction { get; set; }

        /// <summary>
        /// The body gets a single fixture. The caller supplies the shape and the angular damping;
        /// the rectangle entity passes 0.
        /// </summary>
        protected Body CreateBody(World world, Shape shape, float angularDamping)
        {
            BodyDef def = new BodyDef();
            def.type = _bodyType;
            def.angularDamping = angularDamping;
            Body body = world.CreateBody(def);

            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = shape;
            fixtureDef.density = _density;
            fixtureDef.restitution = _restitution;
            fixtureDef.friction = _friction;
            body.CreateFixture(fixtureDef);
            return body;
        }

        public override void BeginContact(Contact contact)
        {
            // The base handling runs before the action, whether or not the action is set.
            base.BeginContact(contact);
            if (OnBeginContactAction != null)
            {
                Fixture fixtureA = contact.GetFixtureA();
                Fixture fixtureB = contact.GetFixtureB();
                // The arguments keep Box2D's A-then-B order rather than putting this entity's
                // fixture first, so a handler must check both.
                OnBeginContactAction(fixtureA != null ? fixtureA.GetUserData() : null,
                    fixtureB != null ? fixtureB.GetUserData() : null);
            }
        }
    }
}
