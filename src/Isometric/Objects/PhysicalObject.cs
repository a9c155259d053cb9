/*
 * Places world objects in integer pixel units and maps them to block grid cells that are 32 units
 * across and 8 units tall. Mobile adds a facing, its own action queue, overridable speed and range
 * values, and a ground test. That test reads the block stack under the grid cell and sets OnGround
 * only when Z sits exactly on its top.
 */
using System;
using System.Collections.Generic;
using Isometric.Blocks;
using Isometric.Actions;
using MiveNix.Core;
using Microsoft.Xna.Framework;
using MiveNix.Animation;

namespace Isometric.Objects
{
    public class PhysicalObject
    {
        protected int x;
        protected int y;
        protected int z;
        protected BlockWorld world;

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public int Z { get { return z; } }

        /// <summary>
        /// The offsets shift the cell edges: X = 16 gives floor(31/32) = 0 and X = 17 gives 1.
        /// Floor rounds negatives down, so X = -20 gives -1.
        /// </summary>
        public int GridX { get { return (int)Math.Floor((float)(this.X + 15)/32); } }
        public int GridY { get { return (int)Math.Floor((float)(this.Y + 16)/32); } }
        public int GridZ { get { return (int)Math.Floor((float)this.Z/8); } }

        public BlockWorld World { get { return world; } }

        public bool Alive = true;

        public PhysicalObject(BlockWorld world)
        {
            this.world = world;
        }

        /// <summary>
        /// This sets raw units only; OnGround is not refreshed until the next UpdateOnGround.
        /// </summary>
        public void UpdatePosition(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        
        public virtual void Update(GameEngineTime time)
        {
        }

        public float DistanceTo(PhysicalObject other)
        {
            // Distance is measured in raw units, so one unit of z counts as much as one of x or y,
            // even though a grid level is only 8 units tall.
            return Vector3.Distance(new Vector3(x, y, z), new Vector3(other.X, other.Y, other.Z));
        }

        public virtual void OnCollision(PhysicalObject other)
        {
        }
    }

    public abstract class Mobile : PhysicalObject, Movable
    {
        public enum FacingDirection
        {
            North = 0,
            East = 1,
            South = 2,
            West = 3,
            NorthEast = 4,
            SouthEast = 5,
            SouthWest = 6,
            NorthWest = 7
        }

        public ActionManager ActionManager;

        protected int rangeUp = 4;
        public virtual int RangeUp { get { return rangeUp; } }
        protected int rangeDown = 4;
        public virtual int RangeDown { get { return rangeDown; } }
        public virtual float MoveSpeed { get { return 1; } }
        public virtual float PauseSpeed { get { return 1; } }

        bool onGround = true;
        public bool OnGround { get { return onGround; } }

        BlockStack stack;
        public BlockStack Stack { get { return stack; } }

        public bool CanMove(BlockWorld.WorldCoordinate coord)
        {
            // The cell must be the top of its column, and the block under it must not be
            // transparent.
            return world.IsTop(coord.x, coord.y, coord.z) && !world.GetBlock(coord.x, coord.y, coord.z-1).IsTransparent;
        }

        protected FacingDirection direction = FacingDirection.East;
        public FacingDirection Direction { get { return direction; } set { direction = value; } }

        public Mobile(BlockWorld world, ClockManager clockManager) : base (world)
        {
            ActionManager = new ActionManager(clockManager);
        }

        public override void Update(GameEngineTime time)
        {
            base.Update(time);
            UpdateOnGround();
        }

        protected void UpdateOnGround()
        {
            stack = world.GetStack(GridX, GridY);
            // A stack with Z = 2 and Height = 3 has its top at 40, and only Z equal to 40 counts
            // as on ground. The falling loops step z by one, so they hit that value exactly.
            onGround = Z == (stack.Z+stack.Height)*8;
        }

        public virtual void OnDestroyed()
        {

        }
    }
}
