/*
 * Draws one gem cell from a shared gem sheet, chosen by Number and Small, tinted by Color and
 * scaled by light. Draw takes light from the entity's own Lightable, or else from its tile in the
 * room's ItemGrid. It draws nothing when that light is zero or less. The local transform is
 * rebuilt only when the Physical position changes, then combined with the caller's transform.
 * LoadContent creates Frame and reapplies the cell chosen so far.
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
	internal class GemRenderer : DependantComponent, IRenderer, IContentLoader
	{
		bool small = true;
		int number;
		Color color = Color.White;
		Random random = new Random();

		protected override Type[] Dependencies
		{
			get
			{
				return new Type[] { typeof(BoundingBox), typeof(Mobile), typeof(InRoom) };
			}
		}


		public bool Small
		{
			get
			{
				return small;
			}

			set
			{
				small = value;
				RecalculateSourceRect();
			}
		}

		public int Number
		{
			set
			{
				number = value;
				RecalculateSourceRect();
			}
		}

		private void RecalculateSourceRect()
		{
			// Cells are 32 pixels square. Number picks the column and Small picks the second row,
			// so Number 3 when small gives (96, 32, 32, 32).
			Frame.SourceRect = new Rectangle(number * 32, small ? 32 : 0, 32, 32);
		}

		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		Texture2D texture;
		Frame Frame;
		Matrix finalTransform;
		Matrix localTransform;

		Vector2? lastPosition = null;

		public void LoadContent(MoonMinerGameScreen screen, ContentManager content)
		{
			texture = content.Load<Texture2D>("Images\\MoonMiner\\gems");
			Frame = new Frame(texture, new Rectangle(0, 32, 32, 32), new Vector2(16, 16), SpriteEffects.None);
			RecalculateSourceRect();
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
			else
			{
				Entity room = Entity.GetComponent<InRoom>().Room;
				Entity tile = room.GetComponent<ItemGrid>()[Entity];
				// When no tile is found, light stays at 1.
				if(tile != null)
				if (!tile.HasComponent<Lightable>())
				{
					light = 1;
				}
				else
				{
					// A tile whose light is not above Lightable.MinLight forces light to 0, which
					// hides the gem.
					if (tile.GetComponent<Lightable>().IsLit)
					{
						light = tile.GetComponent<Lightable>().Light;
					}
					else
					{
						light = 0;
					}
				}
			}

			if (light <= 0)
			{
				return;
			}

			if (!lastPosition.HasValue || Entity.GetComponent<Physical>().Position != lastPosition.Value)
			{
				Rectangle bounds = Entity.GetComponent<BoundingBox>().Bounds;

				// The rectangle starts at the bounds centre and uses the 32x32 cell size, not the
				// size of the bounds.
				BoundingRect rect = new BoundingRect(new Rectangle(bounds.Center.X,bounds.Center.Y, Frame.SourceRect.Width, Frame.SourceRect.Height));
				MatrixHelper.ComputeLocalTransform(context.RenderScale, ref Frame.SourceRect, ref rect, out localTransform);

				lastPosition = Entity.GetComponent<Physical>().Position;
			}


			Vector3 rgb = color.ToVector3();
			Matrix.Multiply(ref localTransform, ref transform, out finalTransform);

			// Light scales each channel, so White at light 0.5 draws as mid grey.
			context.Draw(ref Frame, new Color(rgb.X * light, rgb.Y * light, rgb.Z * light) ,ref finalTransform);
		}
	}
}
