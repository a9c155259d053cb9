/*
 * Holds an 8-row by 5-column grid of blocks and works out which ones carry power from the side
 * edges: the left edge feeds blue, the right edge feeds yellow, and a block reached by both is
 * green. Update must run after the blocks' own updates. While Dirty is set, it waits for a full
 * board of Waiting blocks, then floods colors through UpdateFlow, clears Dirty and sets HasGreen.
 * The Is* and Flows* helpers supply the edge rules for that flood.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using MiveNix.Core;

namespace Taptitude.Source.Screens.Games.Voltage
{
    /// <summary>
    /// Class for communicating with the game board
    /// </summary>
    public class GameBoard
    {
        /// <summary>
        /// Grid is indexed [column, row], so Columns bounds the first index and Rows the second.
        /// </summary>
        public const int Rows = 8;
        public const int Columns = 5;

        // Used to see if the level is finished (if we have green)
        public bool HasGreen;

        /// <summary>
        /// Returns a location based on the grid position
        // (0, 0) is the upper leftmost cube, (4, 7) is the lowest rightmost cube
        /// </summary>
        /// <param name="x">0 - 4</param>
        /// <param name="y">0 - 7</param>
        /// <returns></returns>
        public Vector2 GetGridLocation(int x, int y)
        {
            // Cells sit on an 80-unit pitch starting at (80, 200): x 2, y 3 gives (80 + 160, 200 +
            // 240) = (240, 440), the point GetGridFromLocation measures distance from.
            return new Vector2(80 + 80 * x, 200 + 80 * y);
        }

        /// <summary>
        /// Returns the grid position of a block based on a screen position
        /// </summary>
        /// <param name="screenPos"></param>
        /// <returns>a grid position of a block or null</returns>
        public Vector2? GetGridFromLocation(Vector2 screenPos)
        {
            // The result is (column, row), the order GetGridLocation takes. A hit lies within 40
            // units of a cell's point, which is 1600 squared: (250, 430) is 10 and -10 from (240,
            // 440), and 200 ≤ 1600 gives (2, 3). Points in a cell's corners beyond 40 units, or
            // off the board, give null.
            for (int y = 0; y < Columns; y++)
            {
                for (int x = 0; x < Rows; x++)
                {
                    if ((screenPos - GetGridLocation(y, x)).LengthSquared() <= 1600)
                    {
                        return new Vector2(y, x);
                    }
                }
            }
            return null;
        }

        public Block[,] Grid = new Block[Columns, Rows];

        public GameBoard()
        {
        }

        // Whether or not the blue state needs updating
        public bool Dirty = true;

        /// <summary>
        /// Column -1 is the left edge and counts as blue; other off-grid cells and empty cells give
        /// false.
        /// </summary>
        public bool IsBlue(int x, int y)
        {
            if (x < 0) return true;
            if (x >= Columns || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].Blue;
        }

        /// <summary>
        /// Mirror of IsBlue: column Columns is the right edge and counts as yellow, while the left,
        /// top and bottom edges give nothing.
        /// </summary>
        public bool IsYellow(int x, int y)
        {
            if (x >= Columns) return true;
            if (x < 0 || x >= Columns || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].Yellow;
        }

        /// <summary>
        /// Cells above and below the grid never connect, so power enters only through the side
        /// edges.
        /// </summary>
        public bool FlowsDown(int x, int y)
        {
            if (x < 0 || x >= Columns || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].FlowsDown;
        }

        public bool FlowsUp(int x, int y)
        {
            if (x < 0 || x >= Columns || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].FlowsUp;
        }

        /// <summary>
        /// The side edges report flowing toward the grid. A column-4 block flowing right, or a
        /// column-0 block flowing left, therefore connects to its edge and takes that edge's color
        /// through IsYellow or IsBlue.
        /// </summary>
        public bool FlowsLeft(int x, int y)
        {
            if (x >= Columns) return true;
            if (x < 0 || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].FlowsLeft;
        }

        public bool FlowsRight(int x, int y)
        {
            if (x < 0) return true;
            if (x >= Columns || y < 0 || y >= Rows) return false;
            if (Grid[x, y] == null) return false;
            return Grid[x, y].FlowsRight;
        }

        /// <summary>
        /// This looks to see if the board is dirty and updates it if needed
        /// This should be called after all blocks have been updated
        /// </summary>
        public void Update(GameEngineTime time)
        {
            if (Dirty)
            {
                // Check to see if all the blocks are waiting
                bool isWaiting = true;
                // One empty cell or one block not yet Waiting postpones the recompute, so colors
                // are worked out only on a full, settled board.
                for (int y = 0; y < Rows; y++)
                {
                    for (int x = 0; x < Columns; x++)
                    {
                        Block block = Grid[x, y];
                        if (block == null || !block.Waiting)
                        {
                            isWaiting = false;
                        }
                    }
                }

                if (isWaiting)
                {
                    UpdateFlow();
                    Dirty = false;

                    // HasGreen is rebuilt from scratch, so a chain broken since the last recompute
                    // clears it; green means a block reached by both colors.
                    HasGreen = false;
                    for (int y = 0; y < Rows; y++)
                    {
                        for (int x = 0; x < Columns; x++)
                        {
                            Block block = Grid[x, y];
                            if (block != null && block.Blue && block.Yellow)
                            {
                                HasGreen = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the flow of power
        /// </summary>
        private void UpdateFlow()
        {
            // Each block is cleared, marked Dirty and queued top row first, so every block is
            // visited at least once; Dirty marks a block as already queued.
            Queue<Block> blockQueue = new Queue<Block>();

            // Set all the blocks to not be blue
            for (int y = 0; y < Rows; y++)
            {
                for (int x = 0; x < Columns; x++)
                {
                    Block block = Grid[x, y];
                    if (block != null)
                    {
                        block.Blue = false;
                        block.Yellow = false;

                        block.Dirty = true;
                        blockQueue.Enqueue(block);
                    }
                }
            }

            // The loop ends because Blue and Yellow only go from false to true during a pass, and
            // a block is re-queued only when a joined neighbor holds a color it lacks.
            while (blockQueue.Count > 0)
            {
                Block block = blockQueue.Dequeue();
                UpdateFlow(block, blockQueue);
            }
        }

        /// <summary>
        /// Pulls colors from each neighbor joined to it, with both sides facing each other, then
        /// re-queues processed neighbors missing one of its colors. This lets color run against
        /// scan order: in a row of five left-right blocks all turn blue in turn, column 4 also gets
        /// yellow from the right edge, and re-queuing carries yellow back to column 0.
        /// </summary>
        private void UpdateFlow(Block block, Queue<Block> blockQueue)
        {
            // These might be on the edges of the grids
            if (block.FlowsDown && this.FlowsUp(block.Column, block.Row + 1))
            {
                if (this.IsBlue(block.Column, block.Row + 1))
                {
                    block.Blue = true;
                }
                if (this.IsYellow(block.Column, block.Row + 1))
                {
                    block.Yellow = true;
                }
            }
            if (block.FlowsLeft && this.FlowsRight(block.Column - 1, block.Row))
            {
                if (this.IsBlue(block.Column - 1, block.Row))
                {
                    block.Blue = true;
                }
                if (this.IsYellow(block.Column - 1, block.Row))
                {
                    block.Yellow = true;
                }
            }
            if (block.FlowsRight && this.FlowsLeft(block.Column + 1, block.Row))
            {
                if (this.IsBlue(block.Column + 1, block.Row))
                {
                    block.Blue = true;
                }
                if (this.IsYellow(block.Column + 1, block.Row))
                {
                    block.Yellow = true;
                }
            }
            if (block.FlowsUp && this.FlowsDown(block.Column, block.Row - 1))
            {
                if (this.IsBlue(block.Column, block.Row - 1))
                {
                    block.Blue = true;
                }
                if (this.IsYellow(block.Column, block.Row - 1))
                {
                    block.Yellow = true;
                }
            }

            // This updates the color of the block
            block.UpdateColor();

            block.Dirty = false;

            // These pushes index Grid directly, unlike the pull checks, so each one first checks
            // that the block is not on that border.
            if (block.FlowsDown && block.Row < Rows - 1)
            {
                Block nextBlock = Grid[block.Column, block.Row + 1];
                if (nextBlock != null && !nextBlock.Dirty && nextBlock.FlowsUp)
                {
                    // A neighbor still Dirty is already queued and will pull the color itself, so
                    // only settled neighbors missing a color are re-queued, which keeps duplicates
                    // out of the queue.
                    if ((block.Blue && !nextBlock.Blue) || (block.Yellow && !nextBlock.Yellow))
                    {
                        nextBlock.Dirty = true;
                        blockQueue.Enqueue(nextBlock);
                    }
                }
            }
            if (block.FlowsUp && block.Row > 0)
            {
                Block nextBlock = Grid[block.Column, block.Row - 1];
                if (nextBlock != null && !nextBlock.Dirty && nextBlock.FlowsDown)
                {
                    if ((block.Blue && !nextBlock.Blue) || (block.Yellow && !nextBlock.Yellow))
                    {
                        nextBlock.Dirty = true;
                        blockQueue.Enqueue(nextBlock);
                    }
                }
            }
            if (block.FlowsLeft && block.Column > 0)
            {
                Block nextBlock = Grid[block.Column - 1, block.Row];
                if (nextBlock != null && !nextBlock.Dirty && nextBlock.FlowsRight)
                {
                    if ((block.Blue && !nextBlock.Blue) || (block.Yellow && !nextBlock.Yellow))
                    {
                        nextBlock.Dirty = true;
                        blockQueue.Enqueue(nextBlock);
                    }
                }
            }
            if (block.FlowsRight && block.Column < Columns - 1)
            {
                Block nextBlock = Grid[block.Column + 1, block.Row];
                if (nextBlock != null && !nextBlock.Dirty && nextBlock.FlowsLeft)
                {
                    if ((block.Blue && !nextBlock.Blue) || (block.Yellow && !nextBlock.Yellow))
                    {
                        nextBlock.Dirty = true;
                        blockQueue.Enqueue(nextBlock);
                    }
                }
            }
        }
    }
}
