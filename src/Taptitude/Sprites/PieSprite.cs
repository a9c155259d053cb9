/*
 * Lays out pie slices around its origin, keeping them both in _slices and as children. Adding,
 * inserting or resizing re-runs ArrangeSlices, which sets each slice's radius and rotation. Hit
 * testing skips the children, so the pie is hit as one sprite.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;

namespace Taptitude.Sprites
{
    public class PieSprite : Sprite
    {
        private float _radius;
        protected List<PieSlice> _slices = new List<PieSlice>();

        public PieSprite()
        {
            HitTestSkipChildren = true;
        }

        public void AddSlice(PieSlice slice)
        {
            _slices.Add(slice);
            Children.Add(slice);
            ArrangeSlices();
        }

        public void InsertSlice(int idx, PieSlice slice)
        {
            _slices.Insert(idx, slice);
            Children.Insert(idx, slice);
            ArrangeSlices();
        }

        public void ArrangeSlices()
        {
            // The first slice's Rotation is left unchanged and its half-width becomes offset; each
            // later slice is turned to the middle of the span after the previous one. Ratios 0.5,
            // 0.25 and 0.25 put slice 1 at 0.375 turns and slice 2 at 0.625 turns.
            float offset = 0;
            float rot = 0;
            for (int i = 0; i < _slices.Count; i++)
            {
                var slice = _slices[i];
                slice.Position = Vector2.Zero;
                slice.Radius = _radius;

                if (i != 0)
                {
                    slice.Rotation = MathHelper.TwoPi * (rot + offset + slice.Ratio / 2f);
                    rot += slice.Ratio;
                }
                else offset = slice.Ratio / 2f;
            }
        }

        public float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                ArrangeSlices();
            }
        }

        public IEnumerable<PieSlice> Slices
        {
            get { return _slices; }
        }
    }
}
