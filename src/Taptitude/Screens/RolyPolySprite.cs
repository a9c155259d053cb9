/*
 * Builds the round sprite as eight segments fanned around its centre and colours them from a
 * shuffled palette. The constructor creates seven body segments and then a head segment, shuffles
 * the palette, and applies colours; changing SegmentColors reshuffles and recolours, while
 * changing CurrentColorCount only recolours. SetColors maps the colour count to runs of equally
 * coloured neighbouring segments, always starting the head on the first palette entry.
 */
using System.Collections.Generic;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class RolyPolySprite : Sprite
    {
        private Screen _screen;

        /// <summary>
        /// The assigned array becomes the palette itself, so the shuffle in RandomizeColors
        /// reorders the caller's array in place. SetColors reads up to index 7, so the palette
        /// needs eight entries for the default case.
        /// </summary>
        public Color[] SegmentColors
        {
            get
            {
                return _segmentColors;
            }
            set
            {
                _segmentColors = value;
                RandomizeColors();
                SetColors();
            }
        }

        /// <summary>
        /// Setting this does not shuffle, so the same palette order is reused with a different
        /// number of colours.
        /// </summary>
        public int CurrentColorCount
        {
            get
            {
                return _segementColorCount;
            }
            set
            {
                _segementColorCount = value;
                SetColors();
            }
        }

        private List<RolyPolySegmentSprite> _segments = new List<RolyPolySegmentSprite>();
        private int _segementColorCount = 5;
        /// <summary>
        /// An instance field, so each sprite shuffles its own copy of these eight colours.
        /// </summary>
        private Color[] _segmentColors = new Color[]
        {
            Color.Red, Color.Yellow, Color.Green, Color.Orange,
            Color.Blue, Color.Purple, Color.Turquoise, Color.Black,
        };

        public RolyPolySprite(Screen screen)
        {
            _screen = screen;
            // Body segments take rotations 0, π/4, … 6π/4 and the head takes 7π/4, giving eight
            // segments 45° apart with the head at index 7.
            for (int i = 0; i < 7; ++i)
            {
                var segment = new RolyPolySegmentSprite(_screen, false) 
                {
                    Rotation = MathHelper.PiOver4 * i
                };
                _segments.Add(segment);
                Children.Add(segment);
            }
            var headSegment = new RolyPolySegmentSprite(_screen, true)
            {
                Rotation = 7 * MathHelper.PiOver4
            };
            _segments.Add(headSegment);
            Children.Add(headSegment);

            // Colouring comes last because SetColors indexes _segments 0 through 7, which exist
            // only after the loop and the head are added.
            RandomizeColors();
            SetColors();
        }

        private void RandomizeColors()
        {
            // Swaps 50 pairs of positions chosen by MathUtil.RandomInt over the palette length,
            // mixing the palette order.
            for (int i = 0; i < 50; ++i)
            {
                int a = MathUtil.RandomInt(SegmentColors.Length);
                int b = MathUtil.RandomInt(SegmentColors.Length);
                Color t = SegmentColors[a];
                SegmentColors[a] = SegmentColors[b];
                SegmentColors[b] = t;
            }
        }

        /// <summary>
        /// For a count n from 1 to 7, palette entries 0 to n−1 are used: entry 0 colours the head
        /// end and higher entries move toward segment 0, with neighbouring segments sharing a
        /// colour when there are fewer colours than segments. For example, with 3 segments 0–1 get
        /// entry 2, 2–4 get entry 1 and 5–7 get entry 0.
        /// </summary>
        private void SetColors()
        {
            switch (this.CurrentColorCount)
            {

                case 1:
                    _segments[0].Color = SegmentColors[0];
                    _segments[1].Color = SegmentColors[0];
                    _segments[2].Color = SegmentColors[0];
                    _segments[3].Color = SegmentColors[0];
                    _segments[4].Color = SegmentColors[0];
                    _segments[5].Color = SegmentColors[0];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 2:
                    _segments[0].Color = SegmentColors[1];
                    _segments[1].Color = SegmentColors[1];
                    _segments[2].Color = SegmentColors[1];
                    _segments[3].Color = SegmentColors[1];
                    _segments[4].Color = SegmentColors[0];
                    _segments[5].Color = SegmentColors[0];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 3:
                    _segments[0].Color = SegmentColors[2];
                    _segments[1].Color = SegmentColors[2];
                    _segments[2].Color = SegmentColors[1];
                    _segments[3].Color = SegmentColors[1];
                    _segments[4].Color = SegmentColors[1];
                    _segments[5].Color = SegmentColors[0];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 4:
                    _segments[0].Color = SegmentColors[3];
                    _segments[1].Color = SegmentColors[3];
                    _segments[2].Color = SegmentColors[2];
                    _segments[3].Color = SegmentColors[2];
                    _segments[4].Color = SegmentColors[1];
                    _segments[5].Color = SegmentColors[1];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 5:
                    _segments[0].Color = SegmentColors[4];
                    _segments[1].Color = SegmentColors[3];
                    _segments[2].Color = SegmentColors[2];
                    _segments[3].Color = SegmentColors[2];
                    _segments[4].Color = SegmentColors[1];
                    _segments[5].Color = SegmentColors[1];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 6:
                    _segments[0].Color = SegmentColors[5];
                    _segments[1].Color = SegmentColors[4];
                    _segments[2].Color = SegmentColors[3];
                    _segments[3].Color = SegmentColors[2];
                    _segments[4].Color = SegmentColors[1];
                    _segments[5].Color = SegmentColors[1];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                case 7:
                    _segments[0].Color = SegmentColors[6];
                    _segments[1].Color = SegmentColors[5];
                    _segments[2].Color = SegmentColors[4];
                    _segments[3].Color = SegmentColors[3];
                    _segments[4].Color = SegmentColors[2];
                    _segments[5].Color = SegmentColors[1];
                    _segments[6].Color = SegmentColors[0];
                    _segments[7].Color = SegmentColors[0];
                    break;

                // Any other count, including zero, negatives and values above 7, gives each
                // segment its own colour, with segment i taking entry 7−i.
                default:
                    _segments[0].Color = SegmentColors[7];
                    _segments[1].Color = SegmentColors[6];
                    _segments[2].Color = SegmentColors[5];
                    _segments[3].Color = SegmentColors[4];
                    _segments[4].Color = SegmentColors[3];
                    _segments[5].Color = SegmentColors[2];
                    _segments[6].Color = SegmentColors[1];
                    _segments[7].Color = SegmentColors[0];
                    break;
            }


        }

    }
}
