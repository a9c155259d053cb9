/*
 * Distance helpers for sprites and loot. They compare squared lengths against a squared radius, so
 * no square roots are taken.
 */
using System.Collections.Generic;
using System.Linq;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    public static class FishExtensions
    {
        /// <summary>
        /// Keeps sprites strictly inside the radius, so a sprite exactly 10 away is excluded for
        /// radius 10. Because Where is lazy, the filter runs again on each enumeration.
        /// </summary>
        public static IEnumerable<T> Near<T>(this IEnumerable<T> list, Vector2 position, float radius) where T : Sprite
        {
            float rsquared = radius * radius;
            return list.Where(i => (i.Position - position).LengthSquared() < rsquared);
        }

        /// <summary>
        /// Measures each item from its Sprite's position rather than from the loot itself.
        /// </summary>
        public static IEnumerable<Loot> Near(this IEnumerable<Loot> list, Vector2 position, float radius)
        {
            float rsquared = radius * radius;
            return list.Where(i => (i.Sprite.Position - position).LengthSquared() < rsquared);
        }

        /// <summary>
        /// Skips loot with no sprite. It returns null when the list is empty or no item has a
        /// sprite. Strict less-than keeps the first of equally close items.
        /// </summary>
        public static Loot Closest(this IEnumerable<Loot> list, Vector2 position)
        {
            Loot closest = null;
            float minDistance = float.MaxValue;
            foreach (var d in list)
            {
                if (d.Sprite != null)
                {
                    float dist = (d.Sprite.Position - position).LengthSquared();
                    if (dist < minDistance)
                    {
                        closest = d;
                        minDistance = dist;
                    }
                }
            }
            return closest;
        }
    }
}
