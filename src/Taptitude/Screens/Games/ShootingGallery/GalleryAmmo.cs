/*
 * Draws a row of bullet sprites for the ammo count and dims the ones past the remaining count.
 * Setting MaxBullets rebuilds the row and then reapplies the old remaining count, clamped to the
 * new maximum, through BulletsRemaining.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Graphics;

namespace Taptitude.Screens.Games.ShootingGallery
{
    public class GalleryAmmo : Sprite
    {
		public GalleryAmmo(ShootingGalleryScreen screen)
		{
			Screen = screen;
		}

		public int BulletsRemaining
		{
			get
			{
				return _bulletsRemaining;
			}
			set
			{
				_bulletsRemaining = value;
                // Bullets at an index equal to or above the count are drawn as consumed. For
                // example, a count of 2 out of 5 dims indices 2, 3 and 4.
                for (int i = 0; i < _bullets.Count; i++)
				    _bullets[i].SetConsumed(i >= _bulletsRemaining);
			}
		}

		public int MaxBullets
		{
			get
			{
				return _maxBullets;
			}
			set
			{
				_maxBullets = value;

                var numBullets = BulletsRemaining;
				_bullets.Clear();
				Children.Clear();

				float pos = 0;
				float spacing = 10;
				for (int i = 0; i < _maxBullets; i++)
				{
                    var bullet = new GalleryBullet(Screen.Content) {Position = new Vector2(pos, 0)};
					_bullets.Add(bullet);
					Children.Add(bullet);
					pos += bullet.Width + spacing;
				}

				// Reapplying the count styles the new bullets. For example, 7 remaining with a new
				// maximum of 5 keeps 5.
				BulletsRemaining = System.Math.Min(numBullets, value);
			}
		}

        public ShootingGalleryScreen Screen { get; private set; }

        private int _maxBullets;

        private int _bulletsRemaining;

        private List<GalleryBullet> _bullets = new List<GalleryBullet>();
    }
}
