/*
 * Box2D physics entity made of one circular fixture and drawn as a VelranexBounceBall. The
 * density, restitution and friction given to the constructor are held until CreateBody builds the
 * body from them. Radius keeps the field, the sprite and the fixture shape in step. BeginContact
 * and EndContact keep a list of current contacts and pass both fixtures' user data to optional
 * callbacks.
 */
using System.Collections.Generic;
using Box2D.XNA;
using System;
using MiveNix.Entities;
using Taptitude.Screens;
using Taptitude.Sprites;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Taptitude.Source.Entities
{
    public class VelranexPhysicsEntity : PhysicsEntity
    {
        private IVelranexScreen _screen;
        private readonly BodyType _bodyType;
        private readonly ContentManager _contentManager;
        private float _radius;

        private float _density;
        private float _restitution;
        private float _friction;        

        /// <summary>
        /// Contacts that have begun and not yet ended, with room for four before the list grows.
        /// </summary>
        public List<Contact> ActiveContacts { get; private set; }
        
        public virtual float Radius
        {
            get { return _radius; }
            // Setting the radius before the sprite or body exists only stores the value, which
            // CreateSprite and CreateBody read later. Afterwards the stroke is redrawn at a tenth
            // of the radius, so a radius of 20 gives a stroke of 2. The body's first fixture must
            // be the CircleShape that CreateBody makes.
            set
            {
                _radius = value;

                if (VelranexSprite != null)
                {
                    VelranexSprite.Radius = _radius;
                    VelranexSprite.StrokeThickness = _radius / 10f;
                }

                if (Body != null)
                {
                    (Body.GetFixtureList().GetShape() as CircleShape)._radius = _radius;
                }
            }
        }

        public VelranexBounceBall VelranexSprite
        {
            get { return this.Sprite as VelranexBounceBall; }
        }

        public Action<Object, Object> OnBeginContactAction { get; set; }
        public Action<Object, Object> OnEndContactAction { get; set; }

        public VelranexPhysicsEntity(IVelranexScreen screen, EntityManager manager,
            BodyType type, float density, float restitution, float friction)
            : base(manager)
        {
            _screen = screen;
            _bodyType = type;

            _density = density;
            _restitution = restitution;
            _friction = friction;

            ActiveContacts = new List<Contact>(4);
        }

        /// <summary>
        /// Calls the base handler before recording the contact. The callback receives each
        /// fixture's user data, which is null when that fixture is missing.
        /// </summary>
        public override void BeginContact(Contact contact)
        {
            base.BeginContact(contact);
            ActiveContacts.Add(contact);

            if (OnBeginContactAction != null)
            {
                Object UserDataA = null, UserDataB = null;
                Fixture fixtureA = contact.GetFixtureA();
                if (fixtureA != null)
                {
                    UserDataA = fixtureA.GetUserData();
                }

                Fixture fixtureB = contact.GetFixtureB();
                if (fixtureB != null)
                {
                    UserDataB = fixtureB.GetUserData();
                }

                OnBeginContactAction(UserDataA, UserDataB);
            }
        }

        /// <summary>
        /// Uses the body type from the constructor and an angular damping of 0.5, which slows
        /// spinning. The single circle fixture takes Radius as it stands when the body is created.
        /// </summary>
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

        /// <summary>
        /// Colours come from Theme. The stroke uses the same tenth-of-radius rule as the Radius
        /// setter.
        /// </summary>
        protected override Sprite CreateSprite()
        {
            VelranexBounceBall velranexBounceBall = new VelranexBounceBall(_screen)
            {
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor,
                StrokeThickness = Radius / 10f,
                Radius = Radius
            };

            return velranexBounceBall;
        }

        /// <summary>
        /// Removes the contact that BeginContact added; a contact not in the list leaves it
        /// unchanged. The callback gets user data the same way as in BeginContact.
        /// </summary>
        public override void EndContact(Contact contact)
        {
            base.EndContact(contact);
            ActiveContacts.Remove(contact);

            if (OnEndContactAction != null)
            {
                Object UserDataA = null, UserDataB = null;
                Fixture fixtureA = contact.GetFixtureA();
                if (fixtureA != null)
                {
                    UserDataA = fixtureA.GetUserData();
                }

                Fixture fixtureB = contact.GetFixtureB();
                if (fixtureB != null)
                {
                    UserDataB = fixtureB.GetUserData();
                }

                OnEndContactAction(UserDataA, UserDataB);
            }
        }
    }
}
