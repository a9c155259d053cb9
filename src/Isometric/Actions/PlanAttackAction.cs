/*
 * Plans a route with BlockPlanner to the first cell meeting isGoal and turns it into queued
 * actions. Each step becomes a MoveAction, except a step whose destination is the target's cell,
 * which becomes an AttackAction facing that way. The action completes right after queuing, and
 * with no path it completes having queued nothing.
 */
using System;
using System.Collections.Generic;
using Isometric.Objects;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class PlanAttackAction : IsoAction
	{
		private Mobile obj;
		private Func<BlockWorld.WorldCoordinate, bool> isGoal;
		private PhysicalObject target;

		public PlanAttackAction(Mobile obj, Func<BlockWorld.WorldCoordinate, bool> isGoal, PhysicalObject target)
		{
			this.obj = obj;
			this.isGoal = isGoal;
			this.target = target;
		}

		public override void Apply(ActionManager actionManager)
		{
			var planner = new BlockPlanner(obj.World);
			var path = planner.FindPath(obj.GridX, obj.GridY, obj.GridZ, isGoal, obj);
			if (path == null)
			{
				Complete();
				return;
			}

			// Holds each node's predecessor; the first node has none, so it adds no step.
			LinkedListNode<BlockPlanner.BlockPlannerNode> prev = null;

			// Walks the path from its last node back to the first, queuing one step per edge;
			// AddAction puts each at the front, so the steps run in walking order.
			for (var node = path.Last; node != null; node = prev)
			{
				prev = node.Previous;
				if (prev != null)
				{
					// Rising x means East, falling x West, rising y South and falling y North,
					// matching the deltas MoveAction uses. A step that changes only z queues
					// nothing.
					if (prev.Value.x < node.Value.x)
					{
						// The target's grid cell is read now, at planning time, and the queued
						// steps are not updated if the target later moves.
						if (node.Value.x == target.GridX && node.Value.y == target.GridY && node.Value.z == target.GridZ)
						{
							actionManager.AddAction(new AttackAction(obj, Mobile.FacingDirection.East, target));
						}
						else
						{
							actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.East));
						}
					}
					else if (prev.Value.x > node.Value.x)
					{
						if (node.Value.x == target.GridX && node.Value.y == target.GridY && node.Value.z == target.GridZ)
						{
							actionManager.AddAction(new AttackAction(obj, Mobile.FacingDirection.West, target));
						}
						else
						{
							actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.West));
						}
					}
					else if (prev.Value.y < node.Value.y)
					{
						if (node.Value.x == target.GridX && node.Value.y == target.GridY && node.Value.z == target.GridZ)
						{
							actionManager.AddAction(new AttackAction(obj, Mobile.FacingDirection.South, target));
						}
						else
						{
							actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.South));
						}
					}
					else if (prev.Value.y > node.Value.y)
					{
						if (node.Value.x == target.GridX && node.Value.y == target.GridY && node.Value.z == target.GridZ)
						{
							actionManager.AddAction(new AttackAction(obj, Mobile.FacingDirection.North, target));
						}
						else
						{
							actionManager.AddAction(new MoveAction(obj, Mobile.FacingDirection.North));
						}
					}
				}
			}

			Complete();
		}
	}
}
