/*
 * Contract for components drawn through a DrawingContext with a global matrix passed by ref, so
 * the struct is not copied.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;

namespace MoonMiner.Components
{
    interface IRenderer
    {
        void Draw(DrawingContext context, ref Matrix global);
    }
}
