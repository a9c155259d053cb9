/*
 * A rectangular paddle body for the brick-breaker screen. It plays a click on every contact and
 * reports each ball to the screen when the ball separates from it. As with the brick, Width and
 * Height only reach the live sprite and fixture once RectangleSprite is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SelsaVik;
using MiveNix.Graphics;
using MiveNix.Entities;
using Taptitude.Entities;
using Taptitude.Sprites;
using Box2D.XNA;
using System.Collections.Generic;
using Taptitude.Screens;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Screens
{
	public class BrickBreakerPaddleEntity : PhysicsEntity
	{
		public BrickBreakerPaddleEntity (EntityManager manager, BodyType type, float density, float restitution, float friction, BrickBreakerScreen screen)
			: base (manager)
		{
			_bodyType = type;
			_density = density;
			_restitution = restitution;
			_friction = friction;
			_screen = screen;
			
			ActiveContacts = new List<Contact> (4);
		}
		
		public override void BeginContact (Contact contact)
		{
			base.BeginContact (contact);
			
			// Any contact plays the click sound, not only one with a ball. ActiveContacts holds
			// the contacts that have begun and not yet ended.
			ActiveContacts.Add (contact);
			ServiceCache<SoundManager>.Get (_screen.TaptitudeGame).PlayEffect ("Sounds\\click", SoundEffectPlayFlags.None);
		}
		
		public override void EndContact (Contact contact)
		{
			base.EndContact (contact);
			
			// The screen is told about the ball at separation rather than on touch. Fixture A is
			// checked before fixture B because the ball can be on either side.
			ActiveContacts.Remove (contact);

			Fixture a = contact.GetFixtureA ();
			BrickBreakerBallEntity ball = a.GetUserData () as BrickBreakerBallEntity;
			if (ball == null)
			{
				Fixture b = contact.GetFixtureB ();
				ball = b.GetUserData () as BrickBreakerBallEntity;
			}
			if (ball != null)
			{
				_screen.OnPaddleHit (ball);
			}
		}

		protected override Body CreateBody (World world)
		{
			BodyDef bd = new BodyDef ();
			bd.type = _bodyType;
			bd.angularDamping = 0;
			bd.linearDamping = 0;
			
			Body body = world.CreateBody (bd);

			PolygonShape box = new PolygonShape ();
			box.SetAsBox (Width / 2, Height / 2);
			FixtureDef fd = new FixtureDef ();
			fd.shape = box;
			fd.density = _density;
			fd.restitution = _restitution;
			fd.friction = _friction;
			body.CreateFixture (fd);

			return body;
		}
		
		protected override MiveNix.Graphics.Sprite CreateSprite ()
		{
			// The outline is a third of the shorter side, proportionally thicker than a brick's
			// fifth; for a 120 × 20 paddle that is about 6.7.
			RectangleSprite = new TaptitudeRectangleSprite
				(_screen.TaptitudeGame.Content)
			{
				Width = Width,
				Height = Height,
				Color = _color,
				StrokeColor = _strokeColor,
				StrokeThickness = Math.Min (Width, Height) / 3
			};
			return RectangleSprite;
		}
		
		private float _width;
		public override float Width
		{
			get { return _width; }
			// Setting Width after RectangleSprite is assigned also reshapes the body's first
			// fixture, so the sprite and the collision box stay the same size.
			set
			{
				_width = value;
				if (RectangleSprite != null)
				{
					RectangleSprite.Width = value;
					Fixture b = Body.GetFixtureList ();
					(b.GetShape () as PolygonShape).SetAsBox (Width / 2, Height / 2);
				}
			}
		}
		
		private float _height;
		public override float Height
		{
			get { return _height; }
			set
			{
				_height = value;
				if (RectangleSprite != null)
				{
					RectangleSprite.Height = value;
					Fixture b = Body.GetFixtureList ();
					(b.GetShape () as PolygonShape).SetAsBox (Width / 2, Height / 2);
				}
			}
		}
		
		public List<Contact> ActiveContacts { get; private set; }
		
		public TaptitudeRectangleSprite RectangleSprite { get; set; }

		private Color _color = Color.Purple;
		private Color _strokeColor = Color.White;
		private BodyType _bodyType;
		private float _density;
		private float _restitution;
		private float _friction;
		private BrickBreakerScreen _screen;
	}
}
