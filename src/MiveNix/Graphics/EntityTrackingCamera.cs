/*
 * Moves a camera so that a list of entities stays in view. Each Update first drops entities whose
 * IsAlive is false. It then averages the centers of their non-empty bounding rectangles into a
 * focus point and picks a zoom that fits their combined extent plus a margin on each side. The
 * zoom is clamped between MinimumZoom and MaximumZoom, and the results go to the base camera's
 * DesiredZoom and DesiredPosition before base.Update runs. GetDesiredZoom writes the focus field
 * as a side effect, so Update must read the focus only after calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Entities;
using MiveNix.Util;
using MiveNix.Core;

namespace MiveNix.Graphics
{
	public class EntityTrackingCamera : BasicCamera
	{
		/// <summary>
		/// Set by SnapOnUpdate. The next Update that has entities jumps Position straight to the
		/// focus, then clears this flag.
		/// </summary>
		private bool _snapOnUpdate = false;

		public EntityTrackingCamera(Rectangle rect)
			: base(rect)
		{
			MaximumZoom = 3.0f;
			MinimumZoom = 1.0f;
			Entities = new List<Entity>();
			PositionBounds = BoundingRect.Empty;
		}

		public BoundingRect PositionBounds { get; set; }
		
		public float MaximumZoom { get; set; }
		public float MinimumZoom { get; set; }
		public float Margin { get; set; }
		public Vector2 Offset { get; set; }
		public List<Entity> Entities { get; set; }

		public void SnapOnUpdate()
		{
			_snapOnUpdate = true;
		}

		private Vector2 _focus = Vector2.Zero;

		private Vector2 GetDesiredZoom()
		{
			_focus = Vector2.Zero;

			int entityCount = 0;
			Vector2 minPoint = new Vector2(float.MaxValue);
			Vector2 maxPoint = new Vector2(float.MinValue);
			foreach (var e in Entities)
			{
				var r = e.BoundingRectangle;
				if (!r.IsEmpty)
				{
					_focus += r.Center;
					++entityCount;
					if (r.Left < minPoint.X) minPoint.X = r.Left;
					if (r.Right > maxPoint.X) maxPoint.X = r.Right;
					if (r.Top < minPoint.Y) minPoint.Y = r.Top;
					if (r.Bottom > maxPoint.Y) maxPoint.Y = r.Bottom;
				}
			}

			// If every entity has an empty rectangle, the current desired position and zoom are
			// kept unchanged.
			if (entityCount == 0)
			{
				_focus = DesiredPosition;
				return DesiredZoom;
			}

			_focus /= entityCount;

			// The focus is clamped into PositionBounds before Offset is added, so the offset can
			// still push it past those bounds.
			if (PositionBounds != BoundingRect.Empty)
			{
				if (_focus.X < PositionBounds.Left) _focus.X = PositionBounds.Left;
				if (_focus.X > PositionBounds.Right) _focus.X = PositionBounds.Right;
				if (_focus.Y < PositionBounds.Top) _focus.Y = PositionBounds.Top;
				if (_focus.Y > PositionBounds.Bottom) _focus.Y = PositionBounds.Bottom;
			}

			_focus += Offset;

			// Example: a 480x800 clip, entities spanning 200x100, and a margin of 20 give ratios
			// 480/240 = 2 and 800/140 ≈ 5.7. The smaller value, 2, is used so both axes fit.
			var zoomVec = new Vector2(Clip.Width, Clip.Height) / ((maxPoint - minPoint) + new Vector2(2.0f * Margin));
			
			var zoom = Math.Min(zoomVec.X, zoomVec.Y);

			return new Vector2(zoom);
		}

		public override void Update(GameEngineTime gameTime)
		{
			CheckEntities();
			if (Entities.Count > 0)
			{
				DesiredZoom = GetDesiredZoom();

				if (DesiredZoom.X > MaximumZoom || DesiredZoom.Y > MaximumZoom)
				{
					DesiredZoom = new Vector2(MaximumZoom, MaximumZoom);
				}

				// This check runs after the maximum clamp, so if MinimumZoom is above MaximumZoom,
				// the minimum wins.
				if ((DesiredZoom.X < MinimumZoom) || (DesiredZoom.Y < MinimumZoom))
				{
					DesiredZoom = new Vector2(MinimumZoom, MinimumZoom);
				}

				DesiredPosition = _focus;

				if (_snapOnUpdate)
				{
					Position = _focus;
					_snapOnUpdate = false;
				}
			}

			base.Update(gameTime);
		}

		private void CheckEntities()
		{
			// After RemoveAt the index steps back, so the entity that slid into slot i is also
			// checked.
			for (int i = 0; i < Entities.Count; ++i)
			{
				var e = Entities[i];
				if (!e.IsAlive)
				{
					Entities.RemoveAt(i);
					--i;
				}
			}
		}
	}
}
