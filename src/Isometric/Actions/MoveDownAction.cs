/*
 * Queues one MoveAction south or east toward a cell four levels below, picking at random when both
 * are allowed, and completes at once. If neither is allowed, nothing is queued.
 */
using System;
using Isometric.Objects;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class MoveDownAction : IsoAction
	{
		public static Random rng = new Random();

		Mobile obj;

		public MoveDownAction(Mobile obj)
		{
			this.obj = obj;
		}

		public override void Apply(ActionManager actionManager)
		{
			var wcDown = new BlockWorld.WorldCoordinate(obj.World, obj.GridX, obj.GridY + 1, obj.GridZ - 4);
			var wcRight = new BlockWorld.WorldCoordinate(obj.World, obj.GridX + 1, obj.GridY, obj.GridZ - 4);

			var moveDown = obj.CanMove(wcDown);
			var moveRight = obj.CanMove(wcRight);

			// A fresh draw from the shared static Random breaks the tie.
			if (moveDown && moveRight)
			{
				if (rng.Next(2) == 0)
				{
					moveDown = false;
				}
				else
				{
					moveRight = false;
				}
			}

			if (moveDown)
			{
				actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.South));
			}
			else if (moveRight)
			{
				actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.East));
			}

			Complete();
		}
	}
}
