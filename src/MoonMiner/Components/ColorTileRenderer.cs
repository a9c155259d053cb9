/*
 * Draws an entity as a solid rectangle over its world bounds by stretching a 1×1 white texture.
 * The texture is tinted with Color scaled by the entity's light. The stretch transform is cached
 * and rebuilt only when the Physical position differs from the one last drawn, while the caller's
 * transform is applied on every draw. LoadContent must run before Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Components;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Screens;

namespace MoonMiner.Components
{
	class ColorTileRenderer : DependantComponent, IRenderer, IContentLoader
	{
		private Texture2D whitePixel;
		private Frame frame;
		private Rectangle sourceRect = new Rectangle(0, 0, 1, 1);
		private Matrix finalTransform, localTransform;
		/// <summary>
		/// Null until the first draw, which forces the first build of the transform.
		/// </summary>
		private Vector2? lastPosition  = null;
		
		protected override Type[] Dependencies {
			get { return new Type[] { typeof(BoundingBox) }; }
		}
		
		public Color Color { get; set; }
		
		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			whitePixel = content.Load<Texture2D>("Images\\MoonMiner\\whitePixel");
			frame = new Frame(whitePixel, Vector2.Zero, SpriteEffects.None);
		}
		
		public void Draw(DrawingContext context, ref Matrix transform)
		{
			float light = 1f;
			if (Entity.HasComponent<Lightable>()) {
				light = Entity.GetComponent<Lightable>().Light;
			}
			
			// Only the position is compared, so the cached stretch is reused for as long as the
			// entity stays still.
			if (!lastPosition.HasValue || Entity.GetComponent<Physical>().Position != lastPosition.Value) {
				BoundingRect destRect = new BoundingRect(Entity.GetComponent<BoundingBox>().Bounds);
			
				MatrixHelper.ComputeLocalTransform(context.RenderScale, ref sourceRect, ref destRect, out localTransform);
				
				lastPosition = Entity.GetComponent<Physical>().Position;
			}
			
			// The stretch is applied first, then the caller's transform.
			Matrix.Multiply(ref localTransform, ref transform, out finalTransform);
			
			// Example: Color (200, 100, 50) at light 0.5 gives about (100, 50, 25), and light 1
			// leaves the colour as it is.
			Vector3 modifier = Color.ToVector3();
			Color tint = new Color(
				modifier.X * light,
				modifier.Y * light,
				modifier.Z * light
			);
			context.Draw(ref frame, tint, ref finalTransform);
		}
	}
}
