/*
 * Fills an entity's bounding box with a single white pixel stretched over the box and tinted by
 * Color. Light comes from the entity's Lightable, else from its tile in the room's ItemGrid when a
 * room is set, else it stays 1. Unlike GemRenderer, it still draws at zero light, giving a black
 * box. The transform is recomputed only when the Physical position changes.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Util;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using Taptitude.Screens;
using XnaEngine.Components;

namespace MoonMiner.Components
{
	internal class HitBoxRenderer : DependantComponent, IRenderer, IContentLoader
	{
		Rectangle sourceRect = new Rectangle(0, 0 , 1, 1);

		protected override Type[] Dependencies
		{
			get
			{
				return new Type[] { typeof(BoundingBox), typeof(InRoom) };
			}
		}

		public Color Color
		{
			get;
			set;
		}

		Texture2D whitePixel;
		Frame frame;
		Matrix finalTransform;
		Matrix localTransform;

		Vector2? lastPosition = null;

		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			whitePixel = content.Load<Texture2D>("Images\\MoonMiner\\whitePixel");
			frame = new Frame(whitePixel, Vector2.Zero, SpriteEffects.None);
		}

		/// <summary>
		/// Draws the component
		/// </summary>
		public void Draw(MiveNix.Graphics.DrawingContext context, ref Matrix transform)
		{
			float light = 1;
			if (Entity.HasComponent<Lightable>())
			{
				light = Entity.GetComponent<Lightable>().Light;
			}
			else if (Entity.HasComponent<InRoom>())
			{
				Entity room = Entity.GetComponent<InRoom>().Room;
				if (room != null)
				{
					Entity tile = room.GetComponent<ItemGrid>()[Entity];
					if (tile != null)
						if (!tile.HasComponent<Lightable>())
						{
							light = 1;
						}
						else
						{
							if (tile.GetComponent<Lightable>().IsLit)
							{
								light = tile.GetComponent<Lightable>().Light; 
							}
							else
							{
								// An unlit tile sets light to 0, so the box is still drawn but
								// black.
								light = 0;
							}
					}
				}
			}

			// The cache is keyed on position only, so a change in bounds size without movement
			// keeps the old transform.
			if (!lastPosition.HasValue || Entity.GetComponent<Physical>().Position != lastPosition.Value)
			{
				Rectangle bounds = Entity.GetComponent<BoundingBox>().Bounds;

				// Passes the full bounds, whereas GemRenderer passes a sprite-sized rectangle at
				// the bounds centre.
				BoundingRect rect = new BoundingRect(bounds);
				MatrixHelper.ComputeLocalTransform(context.RenderScale, ref sourceRect, ref rect, out localTransform);

				lastPosition = Entity.GetComponent<Physical>().Position;
			}

			Vector3 rgb = Color.ToVector3();
			Matrix.Multiply(ref localTransform, ref transform, out finalTransform);

			context.Draw(ref frame, new Color(rgb.X * light, rgb.Y * light, rgb.Z * light), ref finalTransform);
		}
	}
}
