/*
 * Transition that blends two screens with the MostBright technique of BasicTransitions, using
 * ShaderTransition's shared setup and Draw without changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Graphics;
using MiveNix.Screens;

namespace ZoomShell.Effects
{
    public class MostBright : ShaderTransition
    {
        public MostBright(ScreenManager manager)
            : base(manager, @"Effects\Transitions\BasicTransitions", "MostBright")
        {

        }
    }
}
