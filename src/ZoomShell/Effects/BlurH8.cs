/*
 * Screen effect selecting the BlurH8 technique of BasicScreenEffects; ShaderEffect loads the
 * shader, binds its parameters and draws the layer texture through it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class BlurH8 : ShaderEffect
    {
        public BlurH8(ScreenLayer layer)
            : base(layer, @"Effects\ScreenEffects\BasicScreenEffects", "BlurH8")
        {
            
        }
    }
}
