/*
 * Plans a BlockPlanner route to a fixed destination coordinate and queues one MoveAction per step
 * before completing. If FindPath returns null, nothing is queued.
 */
using System.Collections.Generic;
using Isometric.Objects;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class PlanMoveAction : IsoAction
	{
		private Mobile obj;
		private BlockWorld.WorldCoordinate destination;

		public PlanMoveAction(Mobile obj, BlockWorld.WorldCoordinate destination)
		{
			this.obj = obj;
			this.destination = destination;
		}

		public override void Apply(ActionManager actionManager)
		{
			var planner = new BlockPlanner(obj.World);
			var path = planner.FindPath(obj.GridX, obj.GridY, obj.GridZ, destination.x, destination.y, destination.z, obj);
			if (path == null)
			{
				Complete();
				return;
			}

			LinkedListNode<BlockPlanner.BlockPlannerNode> prev = null;

			// Walks from the last node back, comparing each node with its predecessor: rising x is
			// East, falling x West, rising y South and falling y North. A step that changes only z
			// adds no action.
			for (var node = path.Last; node != null; node = prev)
			{
				prev = node.Previous;
				if (prev != null)
				{
					if (prev.Value.x < node.Value.x)
					{
						actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.East));
					}
					else if (prev.Value.x > node.Value.x)
					{
						actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.West));
					}
					else if (prev.Value.y < node.Value.y)
					{
						actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.South));
					}
					else if (prev.Value.y > node.Value.y)
					{
						actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.North));
					}
				}
			}

			Complete();
		}
	}
}
