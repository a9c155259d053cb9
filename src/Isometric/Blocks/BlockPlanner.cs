/*
 * Finds paths over block coordinates with A*, for a Movable whose CanMove decides which cells can
 * be entered. Each expansion tries the four straight neighbours at every vertical offset from
 * -RangeDown to RangeUp, pricing steps by climbing and by turning. Open nodes sit in a priority
 * queue ordered by F and may hold the same cell more than once. The closed list is re-sorted by
 * coordinates and binary-searched on each pop, so repeat copies of a cell are skipped. One
 * overload heads for a fixed cell using a heuristic; the other searches without one until a
 * predicate accepts a cell, and both return the shared plan list.
 */
using System;
using System.Collections.Generic;


namespace Isometric.Blocks
{
    public class BlockPlanner
    {
        private BlockWorld world;

        private PriorityQueue<BlockPlannerNode> open =
            new PriorityQueue<BlockPlannerNode>(new CompareBlockPlannerNodePriority());

        private List<BlockPlannerNode> closed = new List<BlockPlannerNode>();
        /// <summary>
        /// Returned to callers and reused: the next FindPath clears and refills it, so a caller
        /// that keeps a path needs its own copy.
        /// </summary>
        private LinkedList<BlockPlannerNode> plan = new LinkedList<BlockPlannerNode>();

        private CompareBlockPlannerNodeEquality equalsComp = new CompareBlockPlannerNodeEquality();

        /// <summary>
        /// Maximum loop limit for pathfinding.
        /// </summary>
        private int mSearchLimit = 2000;

        /// <summary>
        /// Used only as the start node's F, which does not affect ordering because that node is
        /// alone in the queue.
        /// </summary>
        private int mHEstimate = 2;

        /// <summary>
        /// Flag values for the two lists
        /// </summary>
        private byte mOpenNodeValue = 1;
        /// <summary>
        /// Both values rise by 2 at the start of each search, so status bytes written by an earlier
        /// search differ from the current ones.
        /// </summary>
        private byte mCloseNodeValue = 2;

        private int mCloseNodeCounter = 0;
        private bool mFound = false;

        public BlockPlanner(BlockWorld world)
        {
            this.world = world;
        }

        /// <summary>
        /// Manhattan distance in X and Y plus only the upward Z difference; descending adds
        /// nothing. From (0,0,0), the target (3,1,2) gives 6 and (3,1,-2) gives 4.
        /// </summary>
        int HeuristicCost(int x1, int y1, int z1, int x2, int y2, int z2)
        {
            return Math.Abs(x1 - x2) + Math.Abs(y1 - y2) + ((z2 > z1) ? (z2 - z1) : 0);
        }

        /// <summary>
        /// Search the shortest path from start to end. The input value should in the grid.
        /// </summary>
        /// <param name="startX">Start point's x</param>
        /// <param name="startY">Start point's y</param>
        /// <param name="startZ">Start point's z</param>
        /// <param name="endX">End point's x</param>
        /// <param name="endY">End point's y></param>
        /// <param name="endZ">End point's z</param>
        /// <param name="obj">Who're we pathfinding for?</param>
        /// <returns>The nodes along the route from start to end, or null if none was found.</returns>
        public LinkedList<BlockPlannerNode> FindPath(int startX, int startY, int startZ, int endX, int endY, int endZ, Movable obj)
        {
            this.mFound = false;

            this.mHEstimate = 2;

            this.mCloseNodeCounter = 0;
            this.mOpenNodeValue += 2;
            this.mCloseNodeValue += 2;

            this.open.Clear();
            this.closed.Clear();

            BlockPlannerNode node = new BlockPlannerNode(), tmpNode = null;

            node.x = startX;
            node.y = startY;
            node.z = startZ;
            node.G = 0;
            node.F = mHEstimate;
            node.status = mOpenNodeValue;
            this.open.Push(node);

            while (this.open.Count > 0)
            {
                node = this.open.Pop();

                // Add appends unsorted, so sorting before every lookup is what makes BinarySearch
                // valid; a popped cell already in closed has been expanded, so this copy is
                // dropped.
                this.closed.Sort(this.equalsComp);
                int foundInClosedHeap = this.closed.BinarySearch(node, this.equalsComp);
                if (foundInClosedHeap >= 0) continue;

                // The goal is tested when popped, not when pushed, and the goal node is never
                // added to closed.
                if (node.x == endX && node.y == endY && node.z == endZ)
                {
                    node.status = mCloseNodeValue;
                    this.mFound = true;
                    break;
                }

                // Gives up after more than mSearchLimit expansions: with the limit of 2000, on the
                // pop after the 2001st.
                if (this.mCloseNodeCounter > mSearchLimit)
                {
                    return null;
                }

                // i and j each range over -1..1; skipping i == j and i == -j leaves only (-1,0),
                // (0,-1), (0,1) and (1,0).
                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        // No diagonals. (No non-straight moves.)
                        if (i == j || -i == j)
                        {
                            continue;
                        }
                        // k = 0 is included, so a level step is tried too, and each accepted
                        // offset becomes its own neighbour node.
                        for (int k = -obj.RangeDown; k <= obj.RangeUp; k++)
                        {
                            if (obj.CanMove(new BlockWorld.WorldCoordinate(this.world, node.x + i, node.y + j, node.z + k)))
                            {
                                tmpNode = new BlockPlannerNode();
                                tmpNode.x = node.x + i;
                                tmpNode.y = node.y + j;
                                tmpNode.z = node.z + k;
                                tmpNode.parent = node;
                                // Climbing costs 2, any other step 1; changing direction costs 1 more.
                                tmpNode.G = node.G + ((k > 0) ? 2 : 1);
                                // The start node has no parent, so the first step is never charged
                                // for turning. For parent (0,0), node (1,0) and new (1,1), x stays
                                // 1 after having changed from 0, so G gains 1 more.
                                if (node.parent != null)
                                {
                                    if (tmpNode.x == node.x && node.x != node.parent.x)
                                    {
                                        tmpNode.G++;
                                    }
                                    else if (tmpNode.y == node.y && node.y != node.parent.y)
                                    {
                                        tmpNode.G++;
                                    }
                                }
                                tmpNode.F = tmpNode.G + this.HeuristicCost(tmpNode.x, tmpNode.y, tmpNode.z, endX, endY, endZ);
                                tmpNode.status = mOpenNodeValue;
                                this.open.Push(tmpNode);
                            }
                        }
                    }
                }
                this.mCloseNodeCounter++;
                node.status = mCloseNodeValue;
                this.closed.Add(node);
            }

            if (!this.mFound)
            {
                return null;
            }

            plan.Clear();

            // Follows parent links from the goal back to the start, adding each at the front, so
            // the plan runs start first and includes both ends.
            while (node != null)
            {
                plan.AddFirst(node);
                node = node.parent;
            }
            return plan;
        }

        /// <summary>
        /// Search the shortest path from start to end. The input value should in the grid.
        /// </summary>
        /// <param name="startX">Start point's x</param>
        /// <param name="startY">Start point's y</param>
        /// <param name="startZ">Start point's z</param>
        /// <param name="isGoal">A function regarding the goal as a function of block coordinates.</param>
        /// <param name="obj">Who're we pathfinding for?</param>
        /// <returns>The nodes along the route from start to a goal, or null if none was found.</returns>
        public LinkedList<BlockPlannerNode> FindPath(int startX, int startY, int startZ, Func<BlockWorld.WorldCoordinate, bool> isGoal, Movable obj)
        {
            this.mFound = false;

            this.mHEstimate = 2;

            this.mCloseNodeCounter = 0;
            this.mOpenNodeValue += 2;
            this.mCloseNodeValue += 2;

            this.open.Clear();
            this.closed.Clear();

            BlockPlannerNode node = new BlockPlannerNode(), tmpNode = null;

            node.x = startX;
            node.y = startY;
            node.z = startZ;
            node.G = 0;
            node.F = mHEstimate;
            node.status = mOpenNodeValue;
            this.open.Push(node);

            while (this.open.Count > 0)
            {
                node = this.open.Pop();

                this.closed.Sort(this.equalsComp);
                int foundInClosedHeap = this.closed.BinarySearch(node, this.equalsComp);
                if (foundInClosedHeap >= 0) continue;

                // The predicate is checked on every popped cell including the start, so a start
                // that already satisfies it yields a one-node plan.
                if (isGoal(new BlockWorld.WorldCoordinate(this.world, node.x, node.y, node.z)))
                {
                    node.status = mCloseNodeValue;
                    this.mFound = true;
                    break;
                }

                if (this.mCloseNodeCounter > mSearchLimit)
                {
                    return null;
                }

                for (int i = -1; i <= 1; i++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        // No diagonals. (No non-straight moves.)
                        if (i == j || -i == j)
                        {
                            continue;
                        }
                        for (int k = -obj.RangeDown; k <= obj.RangeUp; k++)
                        {
                            if (obj.CanMove(new BlockWorld.WorldCoordinate(this.world, node.x + i, node.y + j, node.z + k)))
                            {
                                tmpNode = new BlockPlannerNode();
                                tmpNode.x = node.x + i;
                                tmpNode.y = node.y + j;
                                tmpNode.z = node.z + k;
                                tmpNode.parent = node;
                                // Climbing costs 2, any other step 1; changing direction costs 1 more.
                                tmpNode.G = node.G + ((k > 0) ? 2 : 1);
                                if (node.parent != null)
                                {
                                    if (tmpNode.x == node.x && node.x != node.parent.x)
                                    {
                                        tmpNode.G++;
                                    }
                                    else if (tmpNode.y == node.y && node.y != node.parent.y)
                                    {
                                        tmpNode.G++;
                                    }
                                }
                                // No heuristic here: F is G alone, so nodes are ordered purely by
                                // accumulated cost.
                                tmpNode.F = tmpNode.G;
                                tmpNode.status = mOpenNodeValue;
                                this.open.Push(tmpNode);
                            }
                        }
                    }
                }
                this.mCloseNodeCounter++;
                node.status = mCloseNodeValue;
                this.closed.Add(node);
            }

            if (!this.mFound)
            {
                return null;
            }

            plan.Clear();

            while (node != null)
            {
                plan.AddFirst(node);
                node = node.parent;
            }
            return plan;
        }

        /// <summary>
        /// One visit in a search; the same cell can appear in several nodes with different parents
        /// and costs.
        /// </summary>
        public class BlockPlannerNode
        {
            /// <summary>
            /// Position x
            /// </summary>
            public int x;

            /// <summary>
            /// Position y
            /// </summary>
            public int y;

            /// <summary>
            /// Block z coordinate.
            /// </summary>
            public int z;

            /// <summary>
            /// The list often called G, F in path algorithm.
            /// </summary>
            public int G, F;

            /// <summary>
            /// Pointer to parent node.
            /// </summary>
            public BlockPlannerNode parent;

            /// <summary>
            /// Open or closed flag value of the search that last touched the node.
            /// </summary>
            public byte status;
        }

        internal class CompareBlockPlannerNodePriority : IComparer<BlockPlannerNode>
        {
            Random random = new Random();

            /// <summary>
            /// Orders by ascending F; equal F returns -1 or 1 at random and never 0, so ties come
            /// out in varying order between runs.
            /// </summary>
            public int Compare(BlockPlannerNode a, BlockPlannerNode b)
            {
                if (a.F > b.F)
                {
                    return 1;
                }
                else if (a.F < b.F)
                {
                    return -1;
                }
                else
                {
                    if (random.Next(2) == 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }

        internal class CompareBlockPlannerNodeEquality : IComparer<BlockPlannerNode>
        {
            /// <summary>
            /// Orders by x, then y, then z, returning 0 only for the same cell; the closed-list
            /// sort and binary search rely on this ordering.
            /// </summary>
            public int Compare(BlockPlannerNode a, BlockPlannerNode b)
            {
                if (a.x > b.x)
                {
                    return 1;
                }
                else if (a.x < b.x)
                {
                    return -1;
                }
                if (a.y > b.y)
                {
                    return 1;
                }
                else if (a.y < b.y)
                {
                    return -1;
                }
                if (a.z > b.z)
                {
                    return 1;
                }
                else if (a.z < b.z)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}
