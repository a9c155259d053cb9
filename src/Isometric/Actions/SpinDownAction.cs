/*
 * Checks the cells south and east four levels below, queues one SpinMoveAction toward an allowed
 * one (choosing at random on a tie), then completes. A first coin picks, from the current facing,
 * a diagonal spin direction and a matching cardinal direction to pass along.
 */
using System;
using Isometric.Objects;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class SpinDownAction : IsoAction
	{
		protected static Random rng = new Random();

		private Mobile obj;

		public SpinDownAction(Mobile obj)
		{
			this.obj = obj;
		}

		public override void Apply(ActionManager actionManager)
		{
			var coin = rng.Next(2);
			// Both stay North when the facing is not one of the four cardinal cases below.
			Mobile.FacingDirection spinDir = Mobile.FacingDirection.North;
			Mobile.FacingDirection down = Mobile.FacingDirection.North;
			switch (obj.Direction)
			{
				case Mobile.FacingDirection.East:
					// The diagonal always joins the facing with the chosen side, e.g. East with
					// coin 0 gives NorthEast and North, and coin 1 gives SouthEast and South.
					if (coin == 0)
					{
						spinDir = Mobile.FacingDirection.NorthEast;
						down = Mobile.FacingDirection.North;
					}
					else
					{
						spinDir = Mobile.FacingDirection.SouthEast;
						down = Mobile.FacingDirection.South;
					}
					break;
				case Mobile.FacingDirection.North:
					if (coin == 0)
					{
						spinDir = Mobile.FacingDirection.NorthWest;
						down = Mobile.FacingDirection.West;
					}
					else
					{
						spinDir = Mobile.FacingDirection.NorthEast;
						down = Mobile.FacingDirection.East;
					}
					break;
				case Mobile.FacingDirection.South:
					if (coin == 0)
					{
						spinDir = Mobile.FacingDirection.SouthEast;
						down = Mobile.FacingDirection.East;
					}
					else
					{
						spinDir = Mobile.FacingDirection.SouthWest;
						down = Mobile.FacingDirection.West;
					}
					break;
				case Mobile.FacingDirection.West:
					if (coin == 0)
					{
						spinDir = Mobile.FacingDirection.SouthWest;
						down = Mobile.FacingDirection.South;
					}
					else
					{
						spinDir = Mobile.FacingDirection.NorthWest;
						down = Mobile.FacingDirection.North;
					}
					break;
			}

			var wcDown = new BlockWorld.WorldCoordinate(obj.World, obj.GridX, obj.GridY + 1, obj.GridZ - 4);
			var wcRight = new BlockWorld.WorldCoordinate(obj.World, obj.GridX + 1, obj.GridY, obj.GridZ - 4);

			var moveDown = obj.CanMove(wcDown);
			var moveRight = obj.CanMove(wcRight);

			if (moveDown && moveRight)
			{
				// A second draw, separate from the first coin, breaks the tie.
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
				actionManager.AddAction(new SpinMoveAction(obj, Mobile.FacingDirection.South, spinDir, down));
			}
			else if (moveRight)
			{
				actionManager.AddAction(new SpinMoveAction(obj, Mobile.FacingDirection.East, spinDir, down));
			}

			Complete();
		}
	}
}
