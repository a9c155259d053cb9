/*
 * A breakable rectangular brick whose colour type sets its starting health, fill colour and item
 * drops. Each contact involving a ball is reported to the screen, and then HitBrick runs. HitBrick
 * lowers health and dims the outline; at zero health it tells the screen and may drop an upgrade.
 * Width and Height are only stored until the sprite exists. Type, Width and Height therefore need
 * to be set before the sprite and body are created.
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
using MiveNix.Util;
using MiveNix.Audio;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	public class BrickBreakerBrickEntity : PhysicsEntity
	{
		/// <summary>
		/// The physics settings are held until CreateBody builds the fixture. The contact list
		/// starts with room for four entries and grows as needed.
		/// </summary>
		public BrickBreakerBrickEntity (EntityManager manager, BodyType type, float density, float restitution, float friction, BrickBreakerScreen screen)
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
			ActiveContacts.Add (contact);
			
			// The ball can be on either side of the contact, so fixture A is checked first and
			// fixture B only when A is not a ball. Contacts with anything else are tracked but
			// cause no hit.
			Fixture a = contact.GetFixtureA ();
			BrickBreakerBallEntity ballA = a.GetUserData () as BrickBreakerBallEntity;
			if (ballA == null)
			{
				Fixture b = contact.GetFixtureB ();
				BrickBreakerBallEntity ballB = b.GetUserData () as BrickBreakerBallEntity;
				if (ballB != null)
				{
					_screen.OnBrickHit (this, ballB);
					HitBrick (ballB);
				}
			}
			else
			{
				_screen.OnBrickHit (this, ballA);
				HitBrick (ballA);
			}
		}
		
		public void HitBrick (BrickBreakerBallEntity ball)
		{
			// Each hit removes a quarter point, so a brick takes MaxHealth / 0.25 hits: one for
			// Cyan, six for Red. The stroke colour is scaled by the fraction of health left, so a
			// Red brick after one hit keeps 1.25 / 1.5, about 83%, of its white.
			Health -= .25f;
			_rectangleSprite.StrokeColor = _strokeColor * (Health / MaxHealth);
			
			if (Health <= 0)
			{
				_screen.OnBrickDestroyed (this, ball);
				
				UpgradeInventoryService service = ServiceCache<UpgradeInventoryService>.Get (_screen.TaptitudeGame);
				Upgrade upgrade = null;
				// Every else-if draws a new random number, so the listed thresholds are not the
				// final odds. For Cyan, molecule is 1%, atom is 0.99 × 0.04 ≈ 4%, and cyan is 0.99
				// × 0.96 × 0.5 ≈ 47.5%; the remaining ≈ 47.5% drops nothing. A Type with no case
				// drops nothing.
				switch (Type)
				{
					case BrickBreakerBlockType.Cyan:
						if (MathUtil.RandomFloat (0, 1) < .01f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .04f)
							upgrade = service.GetUpgrade ("atom");
						else if (MathUtil.RandomFloat (0, 1) < .5f)
							upgrade = service.GetUpgrade ("cyan");
						break;
						
					case BrickBreakerBlockType.Blue:
						if (MathUtil.RandomFloat (0, 1) < .02f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .08f)
							upgrade = service.GetUpgrade ("atom");
						else if (MathUtil.RandomFloat (0, 1) < .33f)
							upgrade = service.GetUpgrade ("bluequark");
						break;
						
					case BrickBreakerBlockType.Green:
						if (MathUtil.RandomFloat (0, 1) < .02f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .08f)
							upgrade = service.GetUpgrade ("atom");
						else if (MathUtil.RandomFloat (0, 1) < .33f)
							upgrade = service.GetUpgrade ("greenquark");
						break;
						
					case BrickBreakerBlockType.Yellow:
						if (MathUtil.RandomFloat (0, 1) < .04f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .16f)
							upgrade = service.GetUpgrade ("atom");
						else if (MathUtil.RandomFloat (0, 1) < .5f)
							upgrade = service.GetUpgrade ("yellow");
						break;
						
					case BrickBreakerBlockType.Magenta:
						if (MathUtil.RandomFloat (0, 1) < .08f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .32f)
							upgrade = service.GetUpgrade ("atom");
						else if (MathUtil.RandomFloat (0, 1) < .5f)
							upgrade = service.GetUpgrade ("magenta");
						break;
						
					case BrickBreakerBlockType.Red:
						if (MathUtil.RandomFloat (0, 1) < .1f)
							upgrade = service.GetUpgrade ("fire");
						else if (MathUtil.RandomFloat (0, 1) < .25f)
							upgrade = service.GetUpgrade ("molecule");
						else if (MathUtil.RandomFloat (0, 1) < .5f)
							upgrade = service.GetUpgrade ("atom");
						break;
				}
				
				if (upgrade != null)
				{
					_screen.DropLoop (this, new UpgradeLoot (_screen, upgrade,
						_screen.GameplayLayer.SpriteManager.Root, Position));
				}
			}
				
			// A sound plays on every hit, whether or not the brick is destroyed, chosen evenly
			// between the two effects.
			if (MathUtil.RandomBool ())
				ServiceCache<SoundManager>.Get (_screen.TaptitudeGame).PlayEffect ("Sounds\\click", SoundEffectPlayFlags.None);
			else
				ServiceCache<SoundManager>.Get (_screen.TaptitudeGame).PlayEffect ("Sounds\\Mine", SoundEffectPlayFlags.None);
		}
		
		public override void EndContact (Contact contact)
		{
			base.EndContact (contact);
			ActiveContacts.Remove (contact);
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

		/// <summary>
		/// Health and MaxHealth are reset here from Type, rising by 0.25 per colour from Cyan to
		/// Red. If Type matches no case, the colour fields keep their defaults and Health is left
		/// unchanged.
		/// </summary>
		protected override MiveNix.Graphics.Sprite CreateSprite ()
		{
			switch (Type)
			{
				case BrickBreakerBlockType.Cyan:
					_color = Color.Cyan;
					_strokeColor = Color.White;
					Health = .25f;
					MaxHealth = .25f;
					break;
					
				case BrickBreakerBlockType.Blue:
					_color = Color.Blue;
					_strokeColor = Color.White;
					Health = .5f;
					MaxHealth = .5f;
					break;
					
				case BrickBreakerBlockType.Green:
					_color = Color.Green;
					_strokeColor = Color.White;
					Health = .75f;
					MaxHealth = .75f;
					break;
					
				case BrickBreakerBlockType.Yellow:
					_color = Color.Yellow;
					_strokeColor = Color.White;
					Health = 1;
					MaxHealth = 1;
					break;
					
				case BrickBreakerBlockType.Magenta:
					_color = Color.Magenta;
					_strokeColor = Color.White;
					Health = 1.25f;
					MaxHealth = 1.25f;
					break;

				case BrickBreakerBlockType.Red:
					_color = Color.Red;
					_strokeColor = Color.White;
					Health = 1.5f;
					MaxHealth = 1.5f;
					break;
			}
			_rectangleSprite = new TaptitudeRectangleSprite
				(_screen.TaptitudeGame.Content)
			{
				// The outline is a fifth of the shorter side, for example 8 for a 60 × 40 brick.
				Width = Width,
				Height = Height,
				Color = _color,
				StrokeColor = _strokeColor,
				StrokeThickness = Math.Min (Width, Height) / 5
			};
			return _rectangleSprite;
		}
		
		private float _width;
		public override float Width
		{
			get { return _width; }
			// Before the sprite exists, only the field changes, and CreateBody and CreateSprite
			// pick the value up later. Afterwards, the sprite and the existing fixture's box are
			// resized in place, using the current other dimension.
			set
			{
				_width = value;
				if (_rectangleSprite != null)
				{
					_rectangleSprite.Width = value;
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
				if (_rectangleSprite != null)
				{
					_rectangleSprite.Height = value;
					Fixture b = Body.GetFixtureList ();
					(b.GetShape () as PolygonShape).SetAsBox (Width / 2, Height / 2);
				}
			}
		}
		
		public float MaxHealth { get; set; }
		
		public float Health { get; set; }
		
		public BrickBreakerBlockType Type { get; set; }
		
		public List<Contact> ActiveContacts { get; private set; }
		
		private Color _color = Color.Blue;
		private Color _strokeColor = Color.White;
		private TaptitudeRectangleSprite _rectangleSprite;
		private BodyType _bodyType;
		private float _density;
		private float _restitution;
		private float _friction;
		private BrickBreakerScreen _screen;
	}
}
