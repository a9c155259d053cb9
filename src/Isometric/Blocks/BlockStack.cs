/*
 * Holds one contiguous run of blocks in a column, starting at base Z and as tall as the sum of its
 * blocks' heights, with the blocks linked bottom to top. Push and Pop work only at the top and
 * keep Height, the Top and Bottom ends and each block's Stack link in step.
 */
#region Using Directives
using System.Collections.Generic;

using Microsoft.Xna.Framework;
#endregion

namespace Isometric.Blocks
{
	public class BlockStack
	{
        /// <summary>
        /// Half the drawn width and the full drawn height of a block, in pixels.
        /// </summary>
        public const int HALF_WIDTH = 32;
        public const int HEIGHT = 64;

        public int Ticks;
        public int MaxTicks;

        public int X;
        public int Y;

        private int z;
        private int height;
        private Block bottom;
        private Block top;
        public BlockStack Above;
        public BlockStack Below;
        public BlockGrid Grid;

        #region Accessors
        /// <summary>
        /// The z coordinate of the block stack.
        /// </summary>
        public int Z
        {
            get
            {
                return this.z;
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
        }

        public Block Bottom
        {
            get
            {
                return this.bottom;
            }
        }

        public Block Top
        {
            get
            {
                return this.top;
            }
        }
        #endregion

        public BlockStack(int z)
        {
            this.z = z;
        }

        public bool Push(Block block)
        {
            // Refuses a block that would reach past the base of the next stack up: with Z 0,
            // height 3 and Above.Z 5, a 2-high block fits and a 3-high one does not.
            if (this.Above != null && this.Above.Z < this.Z + this.height + block.Height)
            {
                return false;
            }
            if (this.bottom == null)
            {
                this.bottom = block;
            }

            block.Stack = this;
            block.Below = this.top;
            
            if (this.top != null)
            {
                this.top.Above = block;
            }

            this.top = block;

            this.height += block.Height;
            return true;
        }

		public Block Pop()
		{
			if(this.top == null)
			{
				return null;
			}

			Block block = this.top;
			this.height -= this.top.Height;
			this.top = block.Below;
			
			// Popping the last block also clears bottom, leaving an empty stack.
			if(this.top == null)
			{
				this.bottom = null;
			}
			else
			{
				this.top.Above = null;
			}
			
			block.Stack = null;
			block.Below = null;
			
			return block;
		}
    }
}
