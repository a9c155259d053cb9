/*
 * Contract for components that are handed an XNA GraphicsDevice.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MoonMiner.Components
{
    interface IGraphicsContext
    {
        void LoadGraphicsDevice(GraphicsDevice graphics);
    }
}
