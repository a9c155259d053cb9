/*
 * Keeps a square grid of columns, each a chain of BlockStacks from bottom to top linked through
 * Above and Below. Two arrays hold the lowest and the highest stack of every column. A stack
 * occupies Z from its base to base plus Height, and the space between one stack's top and the next
 * stack's base is empty. Queries walk a column from the bottom and stop once they pass the asked
 * Z.
 */
#region Using Directives

#endregion

namespace Isometric.Blocks
{
	public class BlockGrid
	{
		private int size;
		/// <summary>
		/// Largest Height of any single stack grown by a block Push; it is a stack height, not a
		/// top Z.
		/// </summary>
		private int height;
		
		private BlockStack[,] bottom;
		private BlockStack[,] top;
		
		public BlockWorld World;

		public int Height
		{
			get
            {
                return this.height;
            }
		}

		public int Width
		{
			get
            {
                return this.size;
            }
		}

		public int Depth
		{
			get
            {
                return this.size;
            }
		}

		public BlockGrid(int size)
		{
			this.size = size;
			this.bottom = new BlockStack[size, size];
			this.top = new BlockStack[size, size];
		}
		
		/// <summary>
		/// Appends the stack above the current top of the column without sorting by Z, so the
		/// bottom-up walks in this class expect stacks pushed in ascending Z order.
		/// </summary>
		public void Push(BlockStack stack, int x, int y)
		{
			stack.Grid = this;
			
			if(this.bottom[x, y] == null)
			{
				this.bottom[x, y] = stack;
			}
			
			stack.Grid = this;
			stack.Below = this.top[x, y];
			
			if(this.top[x, y] != null)
			{
				this.top[x, y].Above = stack;
			}
			
			this.top[x, y] = stack;
		}
		
		public BlockStack Pop(int x, int y)
		{
			return null;
		}
		
		/// <summary>
		/// Adds the block to the stack whose top equals z, or to a new stack based at z when every
		/// stack in the column tops out below z. Returns false when z lies below some stack's top,
		/// including a gap under a higher stack: with stacks topping at 2 and 12, z = 5 fails.
		/// </summary>
		public bool Push(Block block, int x, int y, int z)
		{
			BlockStack stack = this.bottom[x, y];
			
			while(stack != null)
			{
                if (stack.Height + stack.Z == z)
                {
                    break;
                }
                else if (stack.Height + stack.Z > z)
                {
                    return false;
                }

				stack = stack.Above;
			}
			
			if(stack == null)
			{
				stack = new BlockStack(z);
				this.Push(stack, x, y);
			}

            if (stack.Push(block) && this.height < stack.Height)
            {
                this.height = stack.Height;
            }
            return true;
		}

        public bool IsTop(int x, int y, int z)
        {
            if (x < 0 || x >= this.Width || y < 0 || y >= Depth)
            {
                return false;
            }

            BlockStack stack = this.bottom[x, y];

            while (stack != null)
            {

                if (stack.Height + stack.Z == z)
                {
                    return true;
                }
                else if (stack.Height + stack.Z > z)
                {
                    return false;
                }
                stack = stack.Above;
            }
            return false;
        }

        /// <summary>
        /// Clear means z is at or above some stack's top and below the next stack's base. With
        /// stacks spanning 0–4 and 10–12, z = 6 and z = 4 are clear and z = 2 is not; an
        /// out-of-range column is not clear, while an empty column is.
        /// </summary>
        public bool IsClear(int x, int y, int z)
        {
            if (x < 0 || x >= this.Width || y < 0 || y >= Depth)
            {
                return false;
            }

            BlockStack stack = this.bottom[x, y];

            if (stack == null)
            {
                return true;
            }

            while (stack != null)
            {
                if (stack.Z + stack.Height <= z)
                {
                    if (stack.Above == null || stack.Above.Z > z)
                    {
                        return true;
                    }
                }
                if (stack.Z > z)
                {
                    return false;
                }
                stack = stack.Above;
            }

            return false;
        }

        /// <summary>
        /// Returns true only for an in-range column that has no stacks; coordinates outside the
        /// grid give false.
        /// </summary>
        public bool IsOutOfBounds(int x, int y)
        {
            if (x < 0 || x >= this.Width || y < 0 || y >= Depth)
            {
                return false;
            }

            BlockStack stack = this.bottom[x, y];
            if (stack == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the stack containing z, or the one whose top equals z with nothing directly above,
        /// then the block whose span from blockZ to blockZ + Height contains z. At a top surface
        /// this gives null unless the top block has zero height: a single 2-high block at base 0 is
        /// returned for z 0 and 1, and null for z 2.
        /// </summary>
        public Block GetBlock(int x, int y, int z)
        {
            if(x < 0 || x >= this.Width || y < 0 || y >= Depth)
            {
                return null;
            }

			BlockStack stack = this.bottom[x, y];
			
			while(stack != null)
			{
                if (stack.Z > z)
                {
                    return null;
                }
                else if (((stack.Z + stack.Height > z) ||
                          ((stack.Z + stack.Height == z) && ((stack.Above == null) || (stack.Above.Z > z)))))
                {
                    Block block = stack.Bottom;
                    int blockZ = stack.Z;

                    while (block != null)
                    {
                        if (blockZ <= z)
                        {
                            if ((blockZ + block.Height > z) ||
                                ((block.Height == 0) && (block.Above == null) && (blockZ == z)))
                            {
                                return block;
                            }
                        }
                        blockZ += block.Height;

                        block = block.Above;
                    }

                    return block;
                }

				stack = stack.Above;
			}
			 
			return null;
		}

        /// <summary>
        /// Returns only the lowest stack; callers reach the rest through Above.
        /// </summary>
        public BlockStack GetStack(int x, int y)
        {
            if (x < 0 || x >= this.Width || y < 0 || y >= Depth)
            {
                return null;
            }

            BlockStack stack = this.bottom[x, y];

            return stack;
        }
    }
}
