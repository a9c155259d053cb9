/*
 * Screen effect running the Ripple technique of BasicScreenEffects, where RippleFrequency aliases
 * ShaderEffect's Value1 and reaches the shader's value1 parameter on each Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class RippleScreenEffect : ShaderEffect
    {
        public float RippleFrequency
        {
            get { return Value1; }
            set { Value1 = value; }
        }

        public RippleScreenEffect(ScreenLayer layer)
            : base(layer, @"Effects\ScreenEffects\BasicScreenEffects", "Ripple")
        {
            
        }
    }
}
