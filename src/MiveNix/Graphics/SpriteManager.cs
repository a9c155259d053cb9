/*
 * Connects a sprite tree to a screen layer and a camera manager. The constructor creates a
 * RootSprite owned by this manager. Update advances the listed animation sprites, and Draw renders
 * the whole tree once per camera with that camera's transform. For the length of Draw, the drawing
 * context's render scale is replaced by this manager's RenderScale and then restored.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Core;

namespace MiveNix.Graphics
{
	public class SpriteManager
	{
		#region Constructor

		public SpriteManager(ScreenLayer screenLayer, CameraManager cameraManager)
		{
			this.ScreenLayer = screenLayer;
			this.Root = new RootSprite(this);
			this.CameraManager = cameraManager;
			this.RenderScale = 1.0f;
			this.AnimationSprites = new List<AnimationSprite>(50);
		}

		#endregion

		#region Members

		public ScreenLayer ScreenLayer { get; private set; }

		public Sprite Root
		{
			get;
			private set;
		}

		public CameraManager CameraManager
		{
			get;
			set;
		}

		internal List<AnimationSprite> AnimationSprites
		{
			get;
			private set;
		}

		#endregion

		#region Update

		public void Update(GameEngineTime time)
		{
			// The count is read once, so animation sprites added during the loop are first updated
			// on the next call.
			for (int index=0, len = AnimationSprites.Count; index < len; ++index)
			{
				AnimationSprites[index].Update(time);
			}
		}

		#endregion

		#region Draw

		public float RenderScale { get; set; }

		public void Draw(GameEngineTime time)
		{
			var sm = ScreenLayer.Screen.ScreenManager;
			var graphicsDevice = sm.Game.GraphicsDevice;
			var drawingContext = sm.DrawingContext;

			// With no camera manager, nothing is drawn.
			if (CameraManager != null)
			{
				var oldRenderScale = drawingContext.RenderScale;
				drawingContext.RenderScale = RenderScale;

				for (int index = 0, len = CameraManager.Cameras.Count; index < len; ++index)
				{
					var cam = CameraManager.Cameras[index];
					var matrix = cam.Transform;
					Root.Draw(sm.DrawingContext, ref matrix);
				}
				

				drawingContext.RenderScale = oldRenderScale;
			}
		}

		#endregion
	}
}
