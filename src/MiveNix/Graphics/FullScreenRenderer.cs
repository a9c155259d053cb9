/*
 * Base class for drawing across the whole back buffer. Draw saves the drawing context's clip
 * origin, its minimum non-game space and the virtual size. It then sets them to a zero origin, no
 * reserved space and the back buffer's pixel size, and lets the context recompute. Next it runs
 * the subclass's DrawCore, restores all three values and makes the context recompute again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Layout;

namespace MiveNix.Graphics
{
	public abstract class FullScreenRenderer
	{
		public FullScreenRenderer(SpacialManager spacialManager)
		{
			SpacialManager = spacialManager;
		}

		public virtual void OnClientSizeChanged(object sender, EventArgs e) { }

		protected abstract void DrawCore(GameEngineTime time);

		public void Draw(GameEngineTime time)
		{
			var pp = this.SpacialManager.Game.GraphicsDevice.PresentationParameters;
			var oldVirtualSize = this.SpacialManager.VirtualSize;
			var oldClipOrigin = this.SpacialManager.DrawingContext.ClipOrigin;
			var oldMinSpace = SpacialManager.DrawingContext.MinimumNonGameSpace;

			SpacialManager.DrawingContext.ClipOrigin = Vector2.Zero;
			SpacialManager.DrawingContext.MinimumNonGameSpace = Rectangle.Empty;
			SpacialManager.VirtualSize = new Vector2(pp.BackBufferWidth, pp.BackBufferHeight);
			// The context recomputes its layout here so that DrawCore sees the full-screen values
			// rather than the gameplay layout.
			this.SpacialManager.DrawingContext.OnClientSizeChanged(this.SpacialManager, EventArgs.Empty);

			DrawCore(time);

			this.SpacialManager.DrawingContext.ClipOrigin = oldClipOrigin;
			this.SpacialManager.VirtualSize = oldVirtualSize;
			SpacialManager.DrawingContext.MinimumNonGameSpace = oldMinSpace;
			// Recomputing after the restore puts back the gameplay layout for the drawing that
			// follows.
			this.SpacialManager.DrawingContext.OnClientSizeChanged(this.SpacialManager, EventArgs.Empty);
		}

		public SpacialManager SpacialManager { get; private set; }
	}
}
