/*
 * Represents a rectangular Box2D beam that thrown stars hit. CreateBody and CreateSprite read
 * Width and Height, and CreateSprite also reads Type, so these must be set before the body and
 * sprite are built. BeginContact and EndContact keep ActiveContacts holding the contacts currently
 * touching the beam. A wood beam takes over the sprite of a star that hits it, so the star is
 * drawn attached to the beam, and it plays a click; a metal beam plays a different sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Entities;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Content;
using MiveNix.Core;
using MiveNix.Audio;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public class ThrowingStarBeamEntity : PhysicsEntity
	{
		private BodyType _bodyType;
		private float _density;
		private float _restitution;
		private float _friction;
		private ThrowingStarScreen _screen;

		public ThrowingStarBeamEntity(EntityManager manager, BodyType type, float density, float restitution, float friction, ThrowingStarScreen screen)
			: base(manager)
		{
			_bodyType = type;
			_density = density;
			_restitution = restitution;
			_friction = friction;
			_screen = _screen = screen;
			ActiveContacts = new List<Contact>(4);

		}

		public override void BeginContact(Box2D.XNA.Contact contact)
		{
			base.BeginContact(contact);

			ActiveContacts.Add(contact);

			if(Type == ThrowingStarBeamType.Wood)
			{
				// The star may be either fixture of the contact, so A's user data is tried first
				// and then B's; if neither is a star, nothing is reparented.
				Fixture fixA = contact.GetFixtureA();
				ThrowingStarEntity star = fixA.GetUserData() as ThrowingStarEntity;
				if(star == null)
				{
					fixA = contact.GetFixtureB();
					star = fixA.GetUserData() as ThrowingStarEntity;
				}
				// The flag makes the reparenting happen only once per star, even if the star
				// touches several beams or this one again.
				if(star != null && star.IsSpriteDetatched == false)
				{
					star.IsSpriteDetatched = true;
					var sprite = star.Sprite;
					sprite.Parent.Children.Remove(sprite);
					Sprite.Children.Add(sprite);
					// Inverting the beam sprite's local transform maps a point into the beam's
					// local space: a beam at (100,0) with no rotation or scale turns (110,0) into
					// (10,0).
					Matrix xform;
					Sprite.GetLocalTransform(out xform);
					sprite.Position = Vector2.Transform(sprite.Position, Matrix.Invert(xform));
				}
				// The click plays on every wood contact, whether or not a star was found.
				ServiceCache<SoundManager>.Get(_screen.TaptitudeGame).PlayEffect(@"Sounds\click", SoundEffectPlayFlags.None);
			}
			else if (Type == ThrowingStarBeamType.Metal)
			{
			ServiceCache<SoundManager>.Get(_screen.TaptitudeGame).PlayEffect(@"Sounds\Mine", SoundEffectPlayFlags.None);
			}

		}

		public override void EndContact(Box2D.XNA.Contact contact)
		{
			base.EndContact(contact);

			ActiveContacts.Remove(contact);
		}

		protected override Body CreateBody(World world)
		{
			BodyDef bodyDef = new BodyDef();
			bodyDef.type = _bodyType;
			bodyDef.angularDamping = 0;
			bodyDef.linearDamping = 0;
			Body body = world.CreateBody(bodyDef);
			PolygonShape shape = new PolygonShape();
			shape.SetAsBox(Width / 2.0f, Height / 2.0f);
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
			Color c = Color.Silver;
			if(Type == ThrowingStarBeamType.Wood)
			{
				c = Color.Brown;
			}

			return new TaptitudeRectangleSprite(_screen.TaptitudeGame.Content)
			{
				Width = Width,
				Height = Height,
				Color = c,
				StrokeColor = Color.White,
				StrokeThickness = Math.Min(Width, Height) / 5,
			};
		}

		public ThrowingStarBeamType Type
		{
			get;
			set;
		}

		public float Width
		{
			get;
			set;
		}

		public float Height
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
