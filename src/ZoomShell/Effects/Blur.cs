/*
 * Screen effect applying the Blur technique of BasicScreenEffects to a layer's texture, relying
 * entirely on ShaderEffect for parameter setup and drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class Blur : ShaderEffect
    {
        public Blur(ScreenLayer layer)
            : base(layer, @"Effects\ScreenEffects\BasicScreenEffects", "Blur")
        {
            
        }
    }
}
