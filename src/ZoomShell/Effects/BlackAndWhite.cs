/*
 * Screen effect that runs the BlackAndWhite technique of the shared BasicScreenEffects shader on a
 * layer, using ShaderEffect's parameter handling and Draw unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class BlackAndWhite : ShaderEffect
    {
        public BlackAndWhite(ScreenLayer layer)
            : base(layer, @"Effects\ScreenEffects\BasicScreenEffects", "BlackAndWhite")
        {
            
        }
    }
}
