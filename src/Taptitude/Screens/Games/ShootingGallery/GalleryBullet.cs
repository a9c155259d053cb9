/*
 * Builds one bullet icon from two outlined rectangles: a silver body and a gold casing band one
 * third of the body's height. SetConsumed dims both outlines, and Width gives the body width,
 * which GalleryAmmo uses to space the row.
 */
using Taptitude.Sprites;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens.Games.ShootingGallery
{
    public class GalleryBullet : Sprite
    {
        private TaptitudeRectangleSprite _bullet;

        private TaptitudeRectangleSprite _casing;

        private Color _bulletColor = Color.Silver;

        private Color _casingColor = Color.Gold;

        public GalleryBullet(ContentManager content)
        {
            var width = 25.0f;
            var height = 50.0f;
            _bullet = new TaptitudeRectangleSprite(content)
            {
                Width = width,
                Height = height,
                Color = Color.Transparent,
                StrokeColor = _bulletColor
            };
            Children.Add(_bullet);

            var casingHeight = height / 3;
            // The casing is offset down by half the body height minus half its own height. With a
            // height of 50 and a casing of about 16.7, the offset is about 16.7.
            _casing = new TaptitudeRectangleSprite(content)
            {
                Width = width,
                Height = casingHeight,
                Color = Color.Transparent,
                StrokeColor = _casingColor,
                Position = new Vector2(0, (height / 2) - (casingHeight / 2))
            };
            Children.Add(_casing);
        }

        public void SetConsumed(bool consumed)
        {
            // Multiplying a Color by 0.25 scales all four channels, including alpha, so consumed
            // outlines fade to a quarter. Passing false restores the full colors.
            _bullet.StrokeColor = consumed ? _bulletColor * 0.25f : _bulletColor;
            _casing.StrokeColor = consumed ? _casingColor * 0.25f : _casingColor;
        }

        public float Width
        {
            get { return _bullet.Width; }
        }
    }
}
