/*
 * Pairs acquiring a render target of a given width, height and format with releasing one.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix.Screens {
	public interface ISurfaceCache {
		RenderTarget2D AcquireRenderTarget(int width, int height, SurfaceFormat format);
		void Release(RenderTarget2D renderTarget);
	}
}
