/*
 * Plans a BlockPlanner route to the first cell meeting isGoal, queues a MoveAction per step, then
 * completes. Without a path, nothing is queued.
 */
using System;
using System.Collections.Generic;
using Isometric.Objects;
using Isometric.Blocks;

namespace Isometric.Actions
{
	public class PlanGoalAction : IsoAction
	{
		private Mobile obj;
		private Func<BlockWorld.WorldCoordinate, bool> isGoal;
		private bool dynamic;

		public PlanGoalAction(Mobile obj, Func<BlockWorld.WorldCoordinate, bool> isGoal, bool dynamic)
		{
			this.obj = obj;
			this.isGoal = isGoal;
			this.dynamic = dynamic;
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

			LinkedListNode<BlockPlanner.BlockPlannerNode> prev = null;
			// When dynamic, the walk starts at the second node, so only the first step is queued:
			// e.g. node = First.Next and prev = First, then node = First and the loop ends. A
			// one-node path then queues nothing.
			for (var node = dynamic ? path.First.Next : path.Last; node != null; node = prev)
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
