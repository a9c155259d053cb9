/*
 * Entity that draws the sprite of the Loot it holds and gives that sprite a collision radius.
 */
using System;
using System.Linq;
using MiveNix.Entities;
using Taptitude.Sprites;
using MiveNix.Graphics;
using MiveNix.Util;
using Microsoft.Xna.Framework;

namespace Taptitude.Entities
{
    public class LootEntity : Entity
    {
        public LootEntity(EntityManager manager, Loot loot) : base(manager) { Loot = loot; }

        protected override Sprite CreateSprite()
        {
            return Loot.Sprite;
        }       

        /// <summary>
        /// Half the shorter side of the sprite's bounds, measured at the smaller scale axis. For
        /// example, bounds of 40 by 30 give a radius of 15.
        /// </summary>
        public float Radius
        {
            get
            {
                BoundingRect br = Sprite.BoundingRectangle(Math.Min(Scale.X, Scale.Y));
                return Math.Min(br.Width, br.Height) / 2;
            }
        }

        public Loot Loot { get; set; }
    }
}
