/*
 * Plays a melee lunge for a Mobile. If the mover faces elsewhere, a turn runs first as a
 * prerequisite; then the mover slides partway along its facing and back while a separate hop
 * animation lifts and lowers it. The two chains run at once on the manager's ClockManager, and
 * each sets its own flag when it finishes. checkComplete marks the action complete only once both
 * flags are set, whichever chain ends last, and every started clock is added to Animations so
 * Cancel can stop it.
 */
using System;
using System.Collections.Generic;
using MiveNix.Animation;
using Microsoft.Xna.Framework;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.Actions
{
    public class AttackAction : IsoAction
    {
        /// <summary>
        /// Multiplier of MoveSpeed for the hop; 0.2 equals the two 0.1 slide legs combined, so both
        /// chains take the same time.
        /// </summary>
        public const float Speed = 0.2f;

        private Mobile obj;
        private PhysicalObject target;
        private Mobile.FacingDirection direction;
        private bool jumpComplete = false;
        private bool moveComplete = false;

        /// <summary>
        /// Called from both completion handlers; whichever finishes first finds the other flag
        /// still false and does nothing.
        /// </summary>
        private void checkComplete()
        {
            if (jumpComplete && moveComplete)
            {
                Complete();
            }
        }

        public AttackAction(Mobile obj, Mobile.FacingDirection direction, PhysicalObject target)
        {
            this.obj = obj;
            this.direction = direction;
            this.target = target;
        }

        /// <summary>
        /// Returns a single turn to the requested facing, or null when the mover already faces it,
        /// which ends ActionManager's expansion loop.
        /// </summary>
        public override LinkedList<IsoAction> GetPrerequisites()
        {
            if (obj.Direction != direction)
            {
                LinkedList<IsoAction> prereqs = new LinkedList<IsoAction>();
                prereqs.AddFirst(new TurnAction(obj, direction));
                return prereqs;
            }
            else
            {
                return null;
            }
        }

        public override void Apply(ActionManager actionManager)
        {
            Vector2 lateral, origin, endpoint;

            Vector2 directionVector = Vector2.Zero;
            // Grid step for the facing: north is −Y and south is +Y; a value not listed leaves the
            // zero vector.
            switch (direction)
            {
                case Mobile.FacingDirection.East:
                    directionVector = new Vector2(1, 0);
                    break;
                case Mobile.FacingDirection.North:
                    directionVector = new Vector2(0, -1);
                    break;
                case Mobile.FacingDirection.South:
                    directionVector = new Vector2(0, 1);
                    break;
                case Mobile.FacingDirection.West:
                    directionVector = new Vector2(-1, 0);
                    break;

            }

            lateral = new Vector2(obj.X + directionVector.X * IsometricGame.TILE_SIZE, obj.Y + directionVector.Y * IsometricGame.TILE_SIZE);
            endpoint = Vector2.Zero;
            origin = new Vector2(obj.X, obj.Y);

            bool found = false;
            //First try straight ahead.
            if (obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)directionVector.X, obj.GridY + (int)directionVector.Y, obj.GridZ)))
            {
                endpoint = new Vector2(obj.Z, 0);
                found = true;
            }

            //initial steps up if no immediate clear space
            int offset;
            for (offset = 1; !found && offset <= obj.RangeUp; ++offset)
            {
                if (obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)directionVector.X, obj.GridY + (int)directionVector.Y, obj.GridZ + offset)))
                {
                    endpoint = new Vector2(obj.Z + 8 * offset, 1);
                    found = true;
                }
            }

            //initial steps down if no immediate clear space
            for (offset = 1; !found && offset <= obj.RangeDown; ++offset)
            {
                if (obj.CanMove(new Blocks.BlockWorld.WorldCoordinate(obj.World, obj.GridX + (int)directionVector.X, obj.GridY + (int)directionVector.Y, obj.GridZ - offset)))
                {
                    endpoint = new Vector2(obj.Z - 8 * offset, 1);
                    found = true;
                }
            }

            // This choice sets the endpoint the hop uses, after the probes above. Z is kept as
            // obj.Z either way; the second component is 0 when the neighbouring cell is out of
            // bounds or clear at the mover's Z, and 1 when it is occupied.
            if (obj.World.IsOutOfBounds(obj.GridX + (int)directionVector.X, obj.GridY + (int)directionVector.Y) || obj.World.IsClear(obj.GridX + (int)directionVector.X, obj.GridY + (int)directionVector.Y, obj.GridZ))
            {
                //not stepping down
                endpoint = new Vector2(obj.Z, 0);
            }
            else
            {
                //or stepping down
                endpoint = new Vector2(obj.Z, 1);
            }
            // The lunge reaches 20 units along the facing, and the second leg returns to the
            // stored origin; each leg lasts 0.1 × MoveSpeed, so 0.2 in total for MoveSpeed 1.
            lateral = new Vector2(obj.X + directionVector.X * 20, obj.Y + directionVector.Y * 20);
            Vector2FromToAnimation spacialAnimation = new Vector2FromToAnimation(actionManager.ClockManager) { From = new Vector2(obj.X, obj.Y), To = lateral, Duration = 0.1f * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
            // The return leg is created and added to Animations only when the outward leg
            // finishes.
            spacialAnimation.Complete += (s, e) =>
            {
                Vector2FromToAnimation spacialAnimation2 = new Vector2FromToAnimation(actionManager.ClockManager) { From = lateral, To = origin, Duration = 0.1f * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
                spacialAnimation2.Complete += (s2, e2) =>
                {
                    moveComplete = true;
                    checkComplete();
                };
                spacialAnimation2.Start();
                Animations.Add(spacialAnimation2);
            };
            spacialAnimation.Start();
            Animations.Add(spacialAnimation);

            // Height is v.X plus (int)(sin(v.Y·π)·16): 0 extra at v.Y = 0, 16 at v.Y = 0.5, and
            // back to 0 at v.Y = 1 after truncation; X and Y are left as they are.
            Vector2Arc90Animation jumpAnimation = new Vector2Arc90Animation(actionManager.ClockManager) { From = new Vector2(obj.Z, 0), To = endpoint, Duration = Speed * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { float x = (float)(v.Y * Math.PI); float dymod = (float)Math.Cos(x); float dzmod = (float)Math.Sin(x); obj.UpdatePosition(obj.X, obj.Y, (int)v.X + (int)(dzmod * 16)); }};
            jumpAnimation.Complete += (s, e) =>
            {
                jumpComplete = true;
                checkComplete();
            };
            jumpAnimation.Start();
            Animations.Add(jumpAnimation);
        }

    }
}
