/*
 * Animates one grid step of a Mobile in a cardinal direction: a flat step, a climb, a drop, or a
 * short bump out and back when no level fits. Apply starts two animations at once, one for X and Y
 * and one for Z with an optional hop arc. Each sets its own flag and calls checkComplete, and
 * Complete follows a short pause once both are set. A TurnAction must run first whenever the
 * Mobile faces another way.
 */
using System;
using System.Collections.Generic;
using Isometric.Objects;
using MiveNix.Animation;
using Microsoft.Xna.Framework;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class MoveAction : IsoAction
	{
		public const float Speed = 0.4f;
		private Mobile obj;
		private Mobile.FacingDirection direction;

		private bool jumpComplete;
		private bool moveComplete;

		/// <summary>
		/// Whichever animation finishes second finds both flags true and starts a timer of 0.1 *
		/// PauseSpeed that applies nothing, so Complete fires after a short rest.
		/// </summary>
		private void checkComplete(ActionManager actionManager)
		{
			if (jumpComplete && moveComplete)
			{
				var fadeAnimation = new IntFromToAnimation(actionManager.ClockManager) { From = 0, To = 1, Duration = 0.1 * obj.PauseSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { } };
				fadeAnimation.Complete += (s2, e2) =>
				{
					Complete();
				};
				fadeAnimation.Start();
				Animations.Add(fadeAnimation);
			}
		}

		public MoveAction(Mobile obj, Mobile.FacingDirection direction)
		{
			this.obj = obj;
			this.direction = direction;
		}

		public override LinkedList<IsoAction> GetPrerequisites()
		{
			// Returns null, not an empty list, when the Mobile already faces the right way.
			if (obj.Direction != direction)
			{
				LinkedList<IsoAction> ll = new LinkedList<IsoAction>();
				ll.AddFirst(new TurnAction(obj, direction));
				return ll;
			}
			return null;
		}

		public override void Apply(ActionManager actionManager)
		{
			var lateralCompleted = false;
			Vector2 delta = Vector2.Zero;
			switch (direction)
			{
				case Mobile.FacingDirection.East:
					delta =  new Vector2(1.0f, 0.0f);
					break;
				case Mobile.FacingDirection.North:
					delta = new Vector2(0.0f, -1.0f);
					break;
				case Mobile.FacingDirection.South:
					delta = new Vector2(0.0f, 1.0f);
					break;
				case Mobile.FacingDirection.West:
					delta = new Vector2(-1.0f, 0.0f);
					break;
			}
			// One grid cell is 32 units of X or Y; e.g. facing North from (64, 96) the target is
			// (64, 64).
			Vector2 lateral = new Vector2(obj.X + delta.X * 32.0f, obj.Y + delta.Y * 32.0f);
			Vector2 vertical = Vector2.Zero;
			Vector2 origin = new Vector2(obj.X, obj.Y);
			bool moved = false;

			if (obj.CanMove(new BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)delta.X, obj.GridY + (int)delta.Y, obj.GridZ)))
			{
				// The X of vertical is the target height and its Y the hop fraction; a flat step
				// keeps the height and has no hop.
				vertical = new Vector2(obj.Z, 0);
				moved = true;
			}

			// This is tried only if the level step failed, and the nearest higher level wins. Each
			// level is 8 units of Z, e.g. i = 2 gives Z + 16 with a hop.
			for (int i = 1; !moved && i <= obj.RangeUp; ++i)
			{
				if (obj.CanMove(new BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)delta.X, obj.GridY + (int)delta.Y, obj.GridZ + i)))
				{
					vertical = new Vector2(obj.Z + 8 * i, 1);
					moved = true;
				}
			}

			for (int i = 1; !moved && i <= obj.RangeDown; ++i)
			{
				if (obj.CanMove(new BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)delta.X, obj.GridY + (int)delta.Y, obj.GridZ - i)))
				{
					vertical = new Vector2(obj.Z - 8 * i, 1);
					moved = true;
				}
			}
			// When blocked, the Mobile moves 12 units toward the cell and back to origin. It hops
			// in place only when the neighbour is in bounds and not clear at this level.
			if (!moved)
			{
				if (obj.World.IsOutOfBounds(obj.GridX + (int)delta.X, obj.GridY + (int)delta.Y) || obj.World.IsClear(obj.GridX + (int)delta.X, obj.GridY + (int)delta.Y, obj.GridZ))
				{
					vertical = new Vector2(obj.Z, 0);
				}
				else
				{
					vertical = new Vector2(obj.Z, 1);
				}
				lateral = new Vector2(obj.X + delta.X * 12.0f, obj.Y + delta.Y * 12.0f); 
				lateralCompleted = true;
			}

			if (lateralCompleted)
			{
				// Two legs of 0.2 * MoveSpeed add up to 0.4 * MoveSpeed, the same as the
				// Speed-based vertical animation.
				var animation = new Vector2FromToAnimation(actionManager.ClockManager) { From = new Vector2(obj.X, obj.Y), To = lateral, Duration = 0.2 * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
				animation.Complete += (s, e) =>
				{
					var fadeAnimation = new Vector2FromToAnimation(actionManager.ClockManager) { From = lateral, To = origin, Duration = 0.2 * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
					fadeAnimation.Complete += (s2, e2) =>
					{
						moveComplete = true;
						checkComplete(actionManager);
					};
					fadeAnimation.Start();
					Animations.Add(fadeAnimation);
				};
				animation.Start();
				Animations.Add(animation);
			}
			else
			{
				var animation = new Vector2FromToAnimation(actionManager.ClockManager) { From = new Vector2(obj.X, obj.Y), To = lateral, Duration = Speed * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
				animation.Complete += (s, e) =>
				{
					moveComplete = true;
					checkComplete(actionManager);
				};
				animation.Start();
				Animations.Add(animation);
			}

			{
				// The angle PI * Y adds a sine bump to the height: at Y = 0.5 it adds 16, and at 0
				// or 1 it adds none. Only Z is written here while the lateral animation writes X
				// and Y, and each reads the other's latest value.
				var animation = new Vector2Arc90Animation(actionManager.ClockManager) { From = new Vector2(obj.Z, 0), To = vertical, Duration = Speed * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { float angle = (float)Math.PI * v.Y; float cosY = (float)Math.Cos(angle); float sinY = (float)Math.Sin(angle); obj.UpdatePosition(obj.X, obj.Y, (int)v.X + (int)(sinY * 16.0f)); } };
				animation.Complete += (s, e) =>
				{
					jumpComplete = true;
					checkComplete(actionManager);
				};
				animation.Start();
				Animations.Add(animation);
			}
		}
	}
}
