/*
 * Screen effect for the JuliaHSV technique that names Value1 to Value3 as Zoom, Angle and
 * Intensity, with Zoom and Intensity starting at 1 and Angle at 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class JuliaHSVScreenEffect : ShaderEffect
    {
        public float Zoom
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public float Angle
        {
            get { return Value2; }
            set { Value2 = value; }
        }

        public float Intensity
        {
            get { return Value3; }
            set { Value3 = value; }
        }

        public JuliaHSVScreenEffect(ScreenLayer layer)
            : base(layer, @"Effects\ScreenEffects\BasicScreenEffects", "JuliaHSV")
        {
            Intensity = 1.0f;
            Zoom = 1.0f;
            
            // Nulling these parameter handles makes ShaderEffect.Draw skip them, so only value1 to
            // value3 and the required parameters are pushed for this technique.
            _texture1 = _texture2 = _texture3 = _value4 = _value5 = _value6 = null;
        }
    }
}
