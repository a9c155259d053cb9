/*
 * Turns a Mobile between cardinal facings in two visible steps: a diagonal intermediate facing
 * halfway, then the target. The constructor picks the diagonal from the current facing. When the
 * current facing is not a neighbouring cardinal, it also records a fixed prerequisite cardinal.
 * GetPrerequisites then hands back one extra TurnAction to that cardinal, so the whole turn runs
 * as two quarter turns. Apply runs one short animation and calls Complete when it ends.
 */
#region Using Directives
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MiveNix.Animation;

using Isometric.Blocks;
using Isometric.Objects;
#endregion

namespace Isometric.Actions
{
    public class TurnAction : IsoAction
	{
        /// <summary>
        /// Turn duration factor, multiplied by the mobile's MoveSpeed.
        /// </summary>
        public const float Speed = 0.1f;

        private Mobile obj;
        private Mobile.FacingDirection direction;
        private Mobile.FacingDirection intermediate;
        private Mobile.FacingDirection prerequisite;
        /// <summary>
        /// True until GetPrerequisites has returned the extra turn once.
        /// </summary>
        private bool hasPrequisite;

        public TurnAction(Mobile obj, Mobile.FacingDirection direction)
		{
			this.obj = obj;
            this.direction = direction;

            // The intermediate is the diagonal between the current facing and the target. For any
            // other current facing, the turn first goes to a fixed cardinal (North before East,
            // West before North, East before South, South before West), and the intermediate is
            // the diagonal between that cardinal and the target.
            switch (direction)
            {
                case Mobile.FacingDirection.East:
                    {
                        if (obj.Direction == Mobile.FacingDirection.North)
                        {
                            this.intermediate = Mobile.FacingDirection.NorthEast;
                        }
                        else if (obj.Direction == Mobile.FacingDirection.South)
                        {
                            this.intermediate = Mobile.FacingDirection.SouthEast;
                        }
                        else
                        {
                            // Facing West and turning East: a turn to North (via NorthWest) runs
                            // first, then this turn via NorthEast.
                            this.prerequisite = Mobile.FacingDirection.North;
                            this.intermediate = Mobile.FacingDirection.NorthEast;
                            this.hasPrequisite = true;
                        }
                        break;
                    }
                case Mobile.FacingDirection.North:
                    {
                        if (obj.Direction == Mobile.FacingDirection.East)
                        {
                            this.intermediate = Mobile.FacingDirection.NorthEast;
                        }
                        else if (obj.Direction == Mobile.FacingDirection.West)
                        {
                            this.intermediate = Mobile.FacingDirection.NorthWest;
                        }
                        else
                        {
                            this.prerequisite = Mobile.FacingDirection.West;
                            this.intermediate = Mobile.FacingDirection.NorthWest;
                            this.hasPrequisite = true;
                        }
                        break;
                    }
                case Mobile.FacingDirection.South:
                    {
                        if (obj.Direction == Mobile.FacingDirection.East)
                        {
                            this.intermediate = Mobile.FacingDirection.SouthEast;
                        }
                        else if (obj.Direction == Mobile.FacingDirection.West)
                        {
                            this.intermediate = Mobile.FacingDirection.SouthWest;
                        }
                        else
                        {
                            this.prerequisite = Mobile.FacingDirection.East;
                            this.intermediate = Mobile.FacingDirection.SouthEast;
                            this.hasPrequisite = true;
                        }
                        break;
                    }
                case Mobile.FacingDirection.West:
                    {
                        if (obj.Direction == Mobile.FacingDirection.North)
                        {
                            this.intermediate = Mobile.FacingDirection.NorthWest;
                        }
                        else if (obj.Direction == Mobile.FacingDirection.South)
                        {
                            this.intermediate = Mobile.FacingDirection.SouthWest;
                        }
                        else
                        {
                            this.prerequisite = Mobile.FacingDirection.South;
                            this.intermediate = Mobile.FacingDirection.SouthWest;
                            this.hasPrequisite = true;
                        }
                        break;
                    }
            }
		}
		
        /// <summary>
        /// The prerequisite turn is built here, not in the constructor, so its own intermediate is
        /// chosen from the facing the object has at this call; clearing the flag makes a second
        /// call return null, so the extra turn is queued at most once.
        /// </summary>
        public override LinkedList<IsoAction> GetPrerequisites()
        {
            if (this.hasPrequisite)
            {
                LinkedList<IsoAction> retVal = new LinkedList<IsoAction>();
                retVal.AddFirst(new TurnAction(this.obj, this.prerequisite));
                this.hasPrequisite = false;
                return retVal;
            }
            else
            {
                return null;
            }
        }

        public override void Apply(ActionManager actionManager)
        {
            // Counts from 0 to 2 over Speed × MoveSpeed; reaching 1 marks the point where the
            // diagonal is shown.
            IntFromToAnimation turnAnimation = new IntFromToAnimation(actionManager.ClockManager);

            turnAnimation.From = 0;
            turnAnimation.To = 2;
            turnAnimation.Duration = TurnAction.Speed * this.obj.MoveSpeed;
            turnAnimation.ProgressTransform = ProgressTransforms.Snake;
            turnAnimation.Apply = (v) =>
            {
                // The inequality makes the direction get set once rather than on every later tick.
                if (v >= 1 && this.obj.Direction != this.intermediate)
                {
                    this.obj.Direction = this.intermediate;
                }
            };
            turnAnimation.Complete += (s, e) =>
            {
                // The target facing is written only at completion, so the diagonal shows through
                // the whole second half.
                this.obj.Direction = this.direction;
                this.Complete();
            };
            turnAnimation.Start();
        }
    }
}
