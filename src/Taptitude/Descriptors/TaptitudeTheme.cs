/*
 * Holds public, settable colors for circles, circle strokes and particles, defaulting to the
 * ZoomUIControl colors and yellow.
 */
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Layout;

namespace Taptitude.Descriptors
{
    public class TaptitudeTheme
    {
        public Color CircleColor = ZoomUIControl.DefaultSelectedColor;
        public Color CircleStrokeColor = ZoomUIControl.DefaultItemColor;
        public Color ParticleColor = Color.Yellow;
        /// <summary>
        /// Defaults to the same color as CircleColor until assigned separately.
        /// </summary>
        public Color SecondaryCircleColor = ZoomUIControl.DefaultSelectedColor;
    }
}
