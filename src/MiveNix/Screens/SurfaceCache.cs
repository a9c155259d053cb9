using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;

namespace MiveNix.Screens
{
    /// <summary>
    /// Represents a reusable surface cache shared by all screen layers to render and draw off-screen surfaces.  This implementation
    /// stores the texture2ds by assuming a fullscreen request.  Any other implementation of the service which can store arbitrary
    /// sized surfaces would be an optimization to apply to any number of effects.
    /// </summary>
    internal class SurfaceCache : GameEngineComponent, ISurfaceCache
    {
        /// <summary>
        /// Life counts how many cache updates a released target survives unused. It starts at 6 and
        /// the target is disposed once the count is used up.
        /// </summary>
        private struct SurfaceData<T> 
        {
            public SurfaceData(T surface) : this()
            {
                Surface = surface;
                Life = 6;
            }
            public T Surface { get; set; }
            public int Life { get; set; }
        }

        private List<SurfaceData<RenderTarget2D>> _renderTargets = new List<SurfaceData<RenderTarget2D>>();

        public SurfaceCache( GameEngine game )
            : base( game )
        {
            game.Services.AddService( typeof( ISurfaceCache ), this );
        }

        public RenderTarget2D AcquireRenderTarget(int width, int height, SurfaceFormat format)
        {
            for (int i = 0, count = _renderTargets.Count; i < count; i++)
            {
                RenderTarget2D target = _renderTargets[i].Surface;
                // A target is reused only for an exact match of size and format. A match is
                // removed from the pool, so the caller owns it until Release.
                if (target.Width == width && target.Height == height && target.Format == format)
                {
                    _renderTargets.RemoveAt(i);
                    return target;
                }
            }
            // PreserveContents keeps a target's contents when another target is bound, so screens
            // can keep drawing into a target they were handed.
            return new RenderTarget2D(Game.GraphicsDevice, width, height, false, format, DepthFormat.Depth24Stencil8, 1, RenderTargetUsage.PreserveContents);
        }

        public void Release(RenderTarget2D renderTarget)
        {
            _renderTargets.Add(new SurfaceData<RenderTarget2D>(renderTarget));
        }

        public override void Update(GameEngineTime gameTime)
        {
            for (int i = _renderTargets.Count - 1; i >= 0; i--)
            {
                SurfaceData<RenderTarget2D> surfaceData = _renderTargets[i];
                // The post-decrement tests the old value, so a target released with Life 6 is
                // disposed on the seventh update without reuse.
                if (surfaceData.Life-- <= 0)
                {
                    _renderTargets[i].Surface.Dispose();
                    _renderTargets.RemoveAt(i);
                }
                else _renderTargets[i] = surfaceData;
            }
            base.Update(gameTime);
        }
    }
}
