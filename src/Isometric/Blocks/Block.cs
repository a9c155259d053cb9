/*
 * Holds one block's height and type, with links to the blocks directly above and below it in its
 * BlockStack; only water counts as transparent.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
#endregion

namespace Isometric.Blocks
{
	public class Block
	{
        public enum BlockType
        {
            Dirt,
            Grass,
            Water,
        }

        private int height;
		
		/// <summary>
		/// Set and cleared by BlockStack.Push and Pop.
		/// </summary>
		public Block Above;
		public Block Below;
		public BlockStack Stack;
		
		public bool Selected;

        public Block.BlockType Type;

		public int Height
		{
			get
            {
                return this.height;
            }
		}

        public bool IsTransparent
        {
            get
            {
                return this.Type == BlockType.Water;
            }
        }

		public Block(int h, Block.BlockType type)
		{
			this.height = h;
            this.Type = type;
		}
	}
}
