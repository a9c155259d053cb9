/*
 * Moves a Mobile one grid step along a cardinal facing while hopping it through a half-sine arc in
 * Z, switching its facing to an intermediate value midway and to a final value at the end. Apply
 * first chooses the target. It tries the same level, then the nearest reachable level up to
 * RangeUp above, then down to RangeDown below. If none is reachable, the object makes a short
 * bounce 12 units out and back to its start. Two animation chains then run side by side, one for
 * X/Y and one for Z. Each sets its own completion flag and calls checkComplete, and whichever
 * finishes second starts a short pause after which the action completes.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using MiveNix.Animation;

using Isometric.Blocks;
using Isometric.Objects;
#endregion

namespace Isometric.Actions
{
    public class SpinMoveAction : IsoAction
	{
        /// <summary>
        /// Duration factor scaled by the mobile's MoveSpeed; the Z arc and the whole X/Y motion
        /// (0.2 out plus 0.2 back in the bounce case) both last this long.
        /// </summary>
        public const float Speed = 0.4f;

        private Mobile obj;
        private Mobile.FacingDirection direction;
        private Mobile.FacingDirection intermediate;
        private Mobile.FacingDirection final;

        /// <summary>
        /// Set by the Z arc and by the X/Y motion when each finishes; both must be true before the
        /// action ends, whichever finishes first.
        /// </summary>
        private bool jumpComplete;
        private bool moveComplete;

        /// <summary>
        /// Called from both completion handlers; it does nothing until both flags are set, then
        /// runs a 0.1 × PauseSpeed animation whose Apply is empty, so it only delays the call to
        /// Complete.
        /// </summary>
        private void checkComplete(ActionManager actionManager)
        {
            if (this.jumpComplete && this.moveComplete)
            {
                IntFromToAnimation turnAnimation = new IntFromToAnimation(actionManager.ClockManager);
                turnAnimation.From = 0;
                turnAnimation.To = 1;
                turnAnimation.Duration = 0.1 * this.obj.PauseSpeed;
                turnAnimation.ProgressTransform = ProgressTransforms.Snake;
                turnAnimation.Apply = (v) =>
                {
                };
                turnAnimation.Complete += (s2, e2) =>
                {
                    this.Complete();
                };
                turnAnimation.Start();
                this.Animations.Add(turnAnimation);
            }

        }

        public SpinMoveAction(Mobile obj, Mobile.FacingDirection direction, Mobile.FacingDirection intermediate, Mobile.FacingDirection final)
		{
			this.obj = obj;
            this.direction = direction;
            this.intermediate = intermediate;
            this.final = final;
        }

        /// <summary>
        /// A spin move needs no preceding actions.
        /// </summary>
        public override LinkedList<IsoAction> GetPrerequisites()
        {
            return null;
        }

        public override void Apply(ActionManager actionManager)
        {
            bool hasLateral = false;

            // Only the four cardinal facings produce a heading; any other facing leaves it at
            // zero, so the neighbour checks below target the object's own column.
            Vector2 heading = Vector2.Zero;
            switch (this.direction)
            {
                case Mobile.FacingDirection.East:
                    {
                        heading = new Vector2(1, 0);
                        break;
                    }
                case Mobile.FacingDirection.North:
                    {
                        heading = new Vector2(0, -1);
                        break;
                    }
                case Mobile.FacingDirection.South:
                    {
                        heading = new Vector2(0, 1);
                        break;
                    }
                case Mobile.FacingDirection.West:
                    {
                        heading = new Vector2(-1, 0);
                        break;
                    }
            }

            // Target X/Y for a successful move, one grid step being 32 units: facing East from
            // X=100, Y=50 gives (132, 50).
            Vector2 lateral = new Vector2(this.obj.X + heading.X * 32, this.obj.Y + heading.Y * 32);

            // end.X is the Z to land on and end.Y is 1 when the Z arc should hop and 0 when it
            // should not; grid levels are 8 units apart in Z.
            Vector2 end = Vector2.Zero;
            Vector2 origin = new Vector2(this.obj.X, this.obj.Y);

            bool didMove = false;
            // Levels are tried in order: same level, then upward from one level to RangeUp, then
            // downward; each loop stops at the first reachable level, so any climb wins over any
            // descent. With Z=16, a blocked same level and a free cell one level up gives end =
            // (24, 1).
            if (this.obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(this.obj.World, this.obj.GridX + (int)heading.X, this.obj.GridY + (int)heading.Y, this.obj.GridZ)))
            {
                end = new Vector2(this.obj.Z, 0);
                didMove = true;
            }

            for (int x = 1; !didMove && x <= this.obj.RangeUp; x++)
            {
                if (this.obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(this.obj.World, this.obj.GridX + (int)heading.X, this.obj.GridY + (int)heading.Y, this.obj.GridZ + x)))
                {
                    end = new Vector2(this.obj.Z + 8 * x, 1);
                    didMove = true;
                }
            }

            for (int x = 1; !didMove && x <= this.obj.RangeDown; x++)
            {
                if (this.obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(this.obj.World, this.obj.GridX + (int)heading.X, this.obj.GridY + (int)heading.Y, this.obj.GridZ - x)))
                {
                    end = new Vector2(this.obj.Z - 8 * x, 1);
                    didMove = true;
                }
            }

            // No level is reachable, so the object bounces instead: it hops in place (end.Y 1)
            // unless the neighbour column is reported out of bounds or clear at the current level,
            // and its X/Y travels only 12 units toward the heading before returning.
            if (!didMove)
            {
                if (this.obj.World.IsOutOfBounds(this.obj.GridX + (int)heading.X, this.obj.GridY + (int)heading.Y) ||
                    this.obj.World.IsClear(this.obj.GridX + (int)heading.X, this.obj.GridY + (int)heading.Y, this.obj.GridZ))
                {
                    end = new Vector2(this.obj.Z, 0);
                }
                else
                {
                    end = new Vector2(this.obj.Z, 1);
                }
                lateral = new Vector2(this.obj.X + heading.X * 12, this.obj.Y + heading.Y * 12);
                hasLateral = true;
            }

            if (hasLateral)
            {
                Vector2FromToAnimation spinMoveAnimationX;

                spinMoveAnimationX = new Vector2FromToAnimation(actionManager.ClockManager);
                spinMoveAnimationX.From = new Vector2(this.obj.X, this.obj.Y);
                spinMoveAnimationX.To = lateral;
                spinMoveAnimationX.Duration = 0.2f * this.obj.MoveSpeed;
                spinMoveAnimationX.ProgressTransform = ProgressTransforms.Snake;
                spinMoveAnimationX.Apply = (v) =>
                {
                    // Passes the object's current Z so the parallel Z arc's value is kept.
                    this.obj.UpdatePosition((int)v.X, (int)v.Y, this.obj.Z);
                };
                // The return leg is created only when the outward leg completes, so the bounce
                // runs out then back, 0.2 × MoveSpeed each.
                spinMoveAnimationX.Complete += (s, e) =>
                {
                    Vector2FromToAnimation spinMoveAnimationZ = new Vector2FromToAnimation(actionManager.ClockManager);
                    spinMoveAnimationZ.From = lateral;
                    spinMoveAnimationZ.To = origin;
                    spinMoveAnimationZ.Duration = 0.2f * this.obj.MoveSpeed;
                    spinMoveAnimationZ.ProgressTransform = ProgressTransforms.Snake;
                    spinMoveAnimationZ.Apply = (v) =>
                    {
                        this.obj.UpdatePosition((int)v.X, (int)v.Y, this.obj.Z);
                    };
                    spinMoveAnimationZ.Complete += (s2, e2) =>
                    {
                        // Only the return leg marks the move complete, so the pause cannot start
                        // mid-bounce.
                        this.moveComplete = true;
                        this.checkComplete(actionManager);
                    };
                    spinMoveAnimationZ.Start();
                    this.Animations.Add(spinMoveAnimationZ);
                };
                spinMoveAnimationX.Start();
                this.Animations.Add(spinMoveAnimationX);
            }
            else
            {
                Vector2FromToAnimation spinMoveAnimationX;

                spinMoveAnimationX = new Vector2FromToAnimation(actionManager.ClockManager);
                spinMoveAnimationX.From = new Vector2(this.obj.X, this.obj.Y);
                spinMoveAnimationX.To = lateral;
                spinMoveAnimationX.Duration = SpinMoveAction.Speed * this.obj.MoveSpeed;
                spinMoveAnimationX.ProgressTransform = ProgressTransforms.Snake;
                spinMoveAnimationX.Apply = (v) =>
                {
                    this.obj.UpdatePosition((int)v.X, (int)v.Y, this.obj.Z);
                };
                spinMoveAnimationX.Complete += (s, e) =>
                {
                    this.moveComplete = true;
                    this.checkComplete(actionManager);
                };
                spinMoveAnimationX.Start();
                this.Animations.Add(spinMoveAnimationX);
            }

            Vector2Arc90Animation spinMoveAnimationZ2;

            spinMoveAnimationZ2 = new Vector2Arc90Animation(actionManager.ClockManager);
            // The Y component serves as arc progress: the Apply maps it through sin(π·v.Y)·16,
            // which is 0 at 0 and 1 and peaks at 16 at 0.5; 0.25 gives about 11.
            spinMoveAnimationZ2.From = new Vector2(this.obj.Z, 0);
            spinMoveAnimationZ2.To = end;
            spinMoveAnimationZ2.Duration = SpinMoveAction.Speed * this.obj.MoveSpeed;
            spinMoveAnimationZ2.ProgressTransform = ProgressTransforms.Snake;
            spinMoveAnimationZ2.Apply = (v) =>
            {
                // The facing changes only while progress is above 0.5, that is, at the top of the
                // hop.
                if (v.Y > 0.5)
                {
                    this.obj.Direction = this.intermediate;
                }

                float a = (float)Math.PI * v.Y;
                float x = (float)Math.Cos(a);
                float y = (float)Math.Sin(a);

                // X/Y are read back from the object, so this chain writes only Z and leaves
                // horizontal motion to the other chain.
                this.obj.UpdatePosition(this.obj.X, this.obj.Y, (int)v.X + (int)(y * 16));
            };
            spinMoveAnimationZ2.Complete += (s, e) =>
            {
                // The final facing is applied when the Z arc ends, regardless of how far the X/Y
                // chain has got.
                this.obj.Direction = this.final;
                this.jumpComplete = true;
                this.checkComplete(actionManager);
            };
            spinMoveAnimationZ2.Start();
            this.Animations.Add(spinMoveAnimationZ2);
        }
    }
}
