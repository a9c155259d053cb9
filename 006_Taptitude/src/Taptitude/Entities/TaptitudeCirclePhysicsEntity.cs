using System;
using Box2D.XNA;
using Microsoft.Xna.Framework.Content;
using MiveNix.Entities;
using MiveNix.Graphics;
using Taptitude.Sprites;

namespace Taptitude.Entities
{
    /// <summary>
    /// A circular Box2D body drawn as a TaptitudeCircleSprite of the same radius. The fixture
    /// user data of each begin contact goes to OnBeginContactAction when it is set.
    /// </summary>
    public class TaptitudeCirclePhysicsEntity : PhysicsEntity
    {
        private readonly BodyType _bodyType;
        private readonly float _density;
        private readonly float _restitution;
        private readonly float _friction;
        private readonly ContentManager _contentManager;
        private float _radius;

        public TaptitudeCirclePhysicsEntity(EntityManager manager, BodyType type, float density,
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
        /// Keeps the sprite and the physics circle the same size; either may not exist yet.
        /// </summary>
        public virtual float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                if (TaptitudeSprite != null)
                {
                    TaptitudeSprite.Radius = _radius;
                    TaptitudeSprite.StrokeThickness = _radius / 10f;
                }
                if (Body != null)
                {
                    (Body.GetFixtureList().GetShape() as CircleShape)._radius = _radius;
                }
            }
        }

        public TaptitudeCircleSprite TaptitudeSprite
        {
            get { return Sprite as TaptitudeCircleSprite; }
        }

        protected override Body CreateBody(World world)
        {
            BodyDef def = new BodyDef();
            def.type = _bodyType;
            def.angularDamping = 0.5f;
            Body body = world.CreateBody(def);

            CircleShape circleShape = new CircleShape();
            circleShape._radius = Radius;

            FixtureDef fixtureDef = new FixtureDef();
            fixtureDef.shape = circleShape;
            fixtureDef.density = _density;
            fixtureDef.restitution = _restitution;
            fixtureDef.friction = _friction;
            body.CreateFixture(fixtureDef);
            return body;
        }

        protected override Sprite CreateSprite()
        {
            return new TaptitudeCircleSprite(_contentManager)
            {
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor,
                StrokeThickness = Radius / 10f,
                Radius = Radius
            };
        }

        public override void BeginContact(Contact contact)
        {
            base.BeginContact(contact);
            if (OnBeginContactAction != null)
            {
                Fixture fixtureA = contact.GetFixtureA();
                Fixture fixtureB = contact.GetFixtureB();
                OnBeginContactAction(fixtureA != null ? fixtureA.GetUserData() : null,
                    fixtureB != null ? fixtureB.GetUserData() : null);
            }
        }
    }
}
