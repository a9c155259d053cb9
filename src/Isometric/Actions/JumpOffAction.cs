/*
 * Plays a Mobile stepping off a ledge. If it faces elsewhere, a turn runs first as a prerequisite;
 * then a slide carries it one tile along its facing while an arc animation lowers its height by
 * one tile. Each animation sets its own flag when it finishes. Once both are set, checkComplete
 * marks the mover no longer alive and completes the action, and the started clocks go into
 * Animations so Cancel can stop them.
 */
using System;
using System.Collections.Generic;
using MiveNix.Animation;
using Microsoft.Xna.Framework;
using Isometric.Blocks;
using Isometric.Objects;

namespace Isometric.Actions
{
    public class JumpOffAction : IsoAction
    {
        /// <summary>
        /// Multiplier of MoveSpeed used by both the slide and the fall, e.g. 0.4 for MoveSpeed 1.
        /// </summary>
        public const float Speed = 0.4f;

        private Mobile obj;
        private Mobile.FacingDirection direction;
        private bool jumpComplete = false;
        private bool moveComplete = false;

        /// <summary>
        /// Alive is cleared only after both the slide and the fall have ended, so the mover stays
        /// alive throughout the motion.
        /// </summary>
        private void checkComplete(ActionManager actionManager)
        {
            if (jumpComplete && moveComplete)
            {
                obj.Alive = false;
                Complete();
            }
        }

        public JumpOffAction(Mobile obj, Mobile.FacingDirection direction)
        {
            this.obj = obj;
            this.direction = direction;
        }

        /// <summary>
        /// A turn is queued only when the current facing differs; returning null stops
        /// ActionManager from expanding further.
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
            bool found = false;//not happening actually
            Vector2 lateral, origin, endpoint;

            Vector2 directionVector = Vector2.Zero;
            // Grid step per facing, with north as −Y; it is scaled by TILE_SIZE below so the slide
            // target is exactly one tile away.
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
            // Target height is one TILE_SIZE below the start, e.g. obj.Z = 48 ends at 48 minus
            // TILE_SIZE; the second component is 1 at the end, where the lift term in the jump's
            // Apply comes back to 0.
            endpoint = new Vector2(obj.Z - IsometricGame.TILE_SIZE, 1);

            if (found)
            {
                Vector2FromToAnimation spacialAnimation = new Vector2FromToAnimation(actionManager.ClockManager) { From = new Vector2(obj.X, obj.Y), To = lateral, Duration = 0.2f * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
                spacialAnimation.Complete += (s, e) =>
                {
                    Vector2FromToAnimation spacialAnimation2 = new Vector2FromToAnimation(actionManager.ClockManager) { From = lateral, To = origin, Duration = 0.2f * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
                    spacialAnimation2.Complete += (s2, e2) =>
                    {
                        moveComplete = true;
                        checkComplete(actionManager);
                    };
                    spacialAnimation2.Start();
                    Animations.Add(spacialAnimation2);
                };
                spacialAnimation.Start();
                Animations.Add(spacialAnimation);
            }
            else
            {
                // The outward leg takes Speed times MoveSpeed, as the fall does, so the mover ends
                // one tile out and one tile lower.
                Vector2FromToAnimation spacialAnimation = new Vector2FromToAnimation(actionManager.ClockManager) { From = new Vector2(obj.X, obj.Y), To = lateral, Duration = Speed * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { obj.UpdatePosition((int)v.X, (int)v.Y, obj.Z); } };
                // Sets the slide's own flag; this leg has no return, so the mover stays one tile
                // out.
                spacialAnimation.Complete += (s, e) =>
                {
                    moveComplete = true;
                    checkComplete(actionManager);
                };
                spacialAnimation.Start();
                Animations.Add(spacialAnimation);
            }

            // Sets only the height: v.X plus (int)(sin(v.Y·π)·16), so at v.Y = 0.5 the mover rides
            // 16 above v.X and at v.Y = 1 it sits at v.X.
            Vector2Arc90Animation jumpAnimation = new Vector2Arc90Animation(actionManager.ClockManager) { From = new Vector2(obj.Z, 0), To = endpoint, Duration = Speed * obj.MoveSpeed, ProgressTransform = ProgressTransforms.Snake, Apply = (v) => { float x = (float)(v.Y * Math.PI); float dymod = (float)Math.Cos(x); float dzmod = (float)Math.Sin(x); obj.UpdatePosition(obj.X, obj.Y, (int)v.X + (int)(dzmod * 16)); } };
            // Either handler may run last; only the second call to checkComplete sees both flags
            // set.
            jumpAnimation.Complete += (s, e) =>
            {
                jumpComplete = true;
                checkComplete(actionManager);
            };
            jumpAnimation.Start();
            Animations.Add(jumpAnimation);
        }
    }
}
