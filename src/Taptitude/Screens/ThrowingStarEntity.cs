/*
 * Represents a thrown star as a circular Box2D bullet body with no damping and a texture sprite
 * scaled to Radius. Throw launches it at Speed along an angle. Each time a contact ends,
 * EnsureVelocity sets its speed back to Speed and its spin to Speed, so bounces keep it moving at
 * a constant rate. ActiveContacts holds the contacts currently touching it, and CreateTime records
 * when it was constructed.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Entities;
using MiveNix.Graphics;
using MiveNix.Util;
using System.Collections.Generic;

namespace Taptitude.Screens
{
	public class ThrowingStarEntity : PhysicsEntity
	{
		private float _baseRadius;
		public static TimeSpan LifeSpan = TimeSpan.FromSeconds(5);

		private BodyType _bodyType;
		private float _density;
		private float _restitution;
		private float _friction;
		private ContentManager _contentManager;

		public ThrowingStarEntity(EntityManager manager, BodyType type, float density, float restitution, float friction, ContentManager contentManager)
			: base(manager)
		{
			_bodyType = type;
			_density = density;
			_restitution = restitution;
			_friction = friction;
			_contentManager = contentManager;
			ActiveContacts = new List<Contact>(4);
			CreateTime = DateTime.UtcNow;
			Speed = 10;
		}

		public override void BeginContact(Box2D.XNA.Contact contact)
		{
			base.BeginContact(contact);
			ActiveContacts.Add(contact);
		}

		public override void EndContact(Box2D.XNA.Contact contact)
		{
			base.EndContact(contact);
			ActiveContacts.Remove(contact);
					EnsureVelocity();
		}

		public void Throw(float direction)
		{
			Body.SetLinearVelocity(MathUtil.RotationToUnitVector(direction) * Speed);
			Body.SetAngularVelocity(Speed);
		}

		public void EnsureVelocity()
		{
			Vector2 v = Body.GetLinearVelocity();
			// Rounding to two places lets a speed like 9.996 count as equal to a Speed of 10, so
			// the velocity isn't reset.
			double speed = System.Math.Round(v.Length(),2);
			v.Normalize();
			if (speed != Speed)
			{
				// A stopped star has no direction to keep, so a random one is picked.
				if (speed == 0)
				{
					v = MathUtil.RotationToUnitVector(MathUtil.RandomFloat(0, MathHelper.TwoPi));
				}
				Body.SetLinearVelocity(v * Speed);
			}
			Body.SetAngularVelocity(Speed);
		}

		protected override Body CreateBody(World world)
		{
			BodyDef bodyDef = new BodyDef();
			bodyDef.type = _bodyType;
			bodyDef.angularDamping = 0;
			bodyDef.linearDamping = 0;
			// Box2D's bullet flag turns on continuous collision detection, so the fast star is
			// checked against other bodies along its path between steps, not only at each step's
			// position.
			bodyDef.bullet = true;
			Body body = world.CreateBody(bodyDef);
			CircleShape shape = new CircleShape();
			// The collision circle is 90% of Radius, e.g. 18 for a radius of 20, a bit smaller
			// than the drawn star.
			shape._radius = Radius * 0.9f;
			FixtureDef fixtureDef = new FixtureDef();
			fixtureDef.shape = shape;
			fixtureDef.density = _density;
			fixtureDef.restitution = _restitution;
			fixtureDef.friction = _friction;
			body.CreateFixture(fixtureDef);

			return body;
		}

		protected override Sprite CreateSprite()
		{
			var tex = _contentManager.Load<Texture2D>(@"Images\ThrowingStar\throwingstar");
			// Half the texture width is the drawn radius at scale 1; a 128-pixel texture with
			// Radius 32 gets scale 0.5.
			_baseRadius = tex.Width / 2f;

			return new FrameSprite(new Frame(tex))
			{
				Color = Color.White,
				Scale = new Vector2(Radius) / _baseRadius,
			};
		}

		public DateTime CreateTime
		{
			get;
			set;
		}

		public float Radius
		{
			get;
			set;
		}

		public float Speed
		{
			get;
			set;
		}

		public int TargetsHit
		{
			get;
			set;
		}

		public List<Contact> ActiveContacts
		{
			get;
			private set;
		}
	}
}
