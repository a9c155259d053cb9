/*
 * Links a tile entity back to the ItemGrid that loaded it, with its world tile coordinates X and
 * Y; Position reads and writes Physical.
 */
using System;
using XnaEngine.Components;
using MoonMiner.Entities;
using Microsoft.Xna.Framework;

namespace MoonMiner.Components
{
    class GridItem : DependantComponent
    {
        public ItemGrid Grid;
        public int X;
        public int Y;

        protected override Type[] Dependencies { get { return new[] { typeof(Physical) }; } }
        public Vector2 Position { get { return Entity.GetComponent<Physical>().Position; } set { Entity.GetComponent<Physical>().Position = value; } }

    }
}
