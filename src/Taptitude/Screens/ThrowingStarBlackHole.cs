/*
 * Represents a black hole as an entity drawn as a black circle of Radius, with a gray stroke a
 * tenth as thick. The sprite's Tag points back to the entity, so code that finds the sprite can
 * reach it. The constructor sets Radius 5, EffectiveRadiusFactor 5 and Power 1, and stores the
 * content manager, game and clock manager; subclasses can override the two target colors.
 */
using System.Collections.Generic;
using MiveNix.Entities;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
	public class ThrowingStarBlackHole : Entity
	{
		protected List<TaptitudeCircleSprite> _circleParts = new List<TaptitudeCircleSprite>();

		public ThrowingStarBlackHole(EntityManager entityManager, TaptitudeGame game, ClockManager clock, ContentManager content)
			: base(entityManager)
		{
			Radius = 5;
			EffectiveRadiusFactor = 5;
			Power = 1f;
			Content = content;
			this.TaptitudeGame = game;
			this.ClockManager = clock;
		}

		protected override Sprite CreateSprite()
		{
			// Radius is read only here, so its value when the sprite is made fixes the drawn size.
			return new TaptitudeCircleSprite(Content)
			{
				Radius = Radius,
				Color = Color.Black,
				StrokeColor = Color.Gray,
				StrokeThickness = Radius / 10,
				Tag = this,
			};
		}

		public float Radius
		{
			get;
			set;
		}

		public float EffectiveRadiusFactor
		{
			get;
			set;
		}

		public float Power
		{
			get;
			set;
		}

		public bool IsActive
		{
			get;
			set;
		}

		protected virtual Color TargetColorPrimary
		{
			get
			{
				return Color.Red;
			}
		}

		protected virtual Color TargetColorSecondary
		{
			get
			{
				return Color.White;
			}
		}

		public ContentManager Content
		{
			get;
			set;
		}

		public TaptitudeGame TaptitudeGame
		{
			get;
			set;
		}

		public ClockManager ClockManager
		{
			get;
			set;
		}
	}
}
