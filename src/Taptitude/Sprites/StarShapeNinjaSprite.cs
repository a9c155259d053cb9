/*
 * Draws a star from the Vertices outline, treating index 2i as the tip of point i and its two
 * neighbours as inner corners. Each point is filled as a polygon from the local origin, and the
 * outline is drawn only when the full shape is shown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Core;

namespace Taptitude.Sprites
{
	public class StarShapeNinjaSprite : ShapeNinjaSprite
	{
		private readonly List<Vector2> _tempVertices = new List<Vector2> { new Vector2(), new Vector2(), new Vector2(), new Vector2() };

		protected override void DrawCore(DrawingContext context, ref Matrix transform)
		{
			_tempVertices[0] = Vector2.Zero;

			var vc = Vertices.Count;
			// ShapePart picks which points to fill: Left fills 3 and 4, Right fills 0 to 2, Top
			// fills 0, 1 and 4, and Bottom fills 2 and 3. Any other value fills all five.
			for (int i = 0; i < 5; i += 1)
			{
				switch (ShapePart)
				{
					case ShapePartType.Left:
						if (i != 3 && i != 4)
							continue;
						break;

					case ShapePartType.Right:
						if (i == 3 || i == 4)
							continue;
						break;

					case ShapePartType.Top:
						if (i == 2 || i == 3)
							continue;
						break;

					case ShapePartType.Bottom:
						if (i != 2 && i != 3)
							continue;
						break;
				}

				// The modulo wraps the neighbours, so point 0 uses the last vertex as its first
				// corner.
				_tempVertices[1] = Vertices[(i * 2 - 1 + vc) % vc];
				_tempVertices[2] = Vertices[i * 2];
				_tempVertices[3] = Vertices[(i * 2 + 1) % vc];
				context.DrawConvexPolygon(_tempVertices, Color, Color.Transparent, 0, false, ref transform);
			}

			if (ShapePart == ShapePartType.Full)
			{
				context.DrawLines(Vertices, StrokeColor, StrokeThickness, ref transform);
				context.DrawLine(Vertices[Vertices.Count - 1], Vertices[0], StrokeColor, StrokeThickness, ref transform);
			}

		}

		protected override ShapeNinjaSprite CreatePiece()
		{
			return new StarShapeNinjaSprite();
		}
	}
}
