using System;
using System.Collections.Generic;

namespace Algorithms
{
    /// <summary>
    /// A* search on a grid of step costs, moving up, down, left and right. A cell's byte is the
    /// cost of stepping onto it; 0 means it cannot be entered. The start cell's own cost is never
    /// paid, so a search may start on a blocked cell (such as one a creature stands on).
    /// </summary>
    public class PathFinder
    {
        /// <summary>
        /// Extra cost of a step that turns, making straighter paths cheaper.
        /// </summary>
        private const int TurnPenalty = 20;

        private static readonly int[] stepX = { 0, 1, 0, -1 };
        private static readonly int[] stepY = { -1, 0, 1, 0 };

        private byte[,] grid;

        public PathFinder(byte[,] grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// When set, each turn costs TurnPenalty on top of the cell costs.
        /// </summary>
        public bool PunishChangeDirection { get; set; }

        /// <summary>
        /// The cheapest path from start to end, listed from the end back to the start: [0] is the
        /// end cell and [1] the step before it. A path from a cell to itself has one node. Null when
        /// no path exists or a point is off the grid.
        /// </summary>
        public List<PathFinderNode> FindPath(int startX, int startY, int endX, int endY)
        {
            int width = grid.GetLength(0);
            int height = grid.GetLength(1);
            if (!Inside(startX, startY, width, height) || !Inside(endX, endY, width, height))
            {
                return null;
            }

            int[,] cost = new int[width, height];
            int[,] parent = new int[width, height];
            bool[,] closed = new bool[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    cost[x, y] = int.MaxValue;
                    parent[x, y] = -1;
                }
            }

            // Cells are numbered x + y * width; the queue is ordered by cost so far plus the
            // Manhattan distance left.
            PriorityQueue<int, int> open = new PriorityQueue<int, int>();
            int start = startX + startY * width;
            cost[startX, startY] = 0;
            parent[startX, startY] = start;
            open.Enqueue(start, 0);

            while (open.Count > 0)
            {
                int current = open.Dequeue();
                int cx = current % width;
                int cy = current / width;
                if (closed[cx, cy])
                {
                    continue;
                }
                closed[cx, cy] = true;
                if (cx == endX && cy == endY)
                {
                    return BuildPath(parent, width, endX, endY);
                }

                int from = parent[cx, cy];
                int dirX = cx - from % width;
                int dirY = cy - from / width;
                for (int d = 0; d < 4; d++)
                {
                    int nx = cx + stepX[d];
                    int ny = cy + stepY[d];
                    if (!Inside(nx, ny, width, height) || closed[nx, ny] || grid[nx, ny] == 0)
                    {
                        continue;
                    }
                    int newCost = cost[cx, cy] + grid[nx, ny];
                    // The start cell has no direction yet, so its first step is never a turn.
                    if (PunishChangeDirection && current != start && (stepX[d] != dirX || stepY[d] != dirY))
                    {
                        newCost += TurnPenalty;
                    }
                    if (newCost < cost[nx, ny])
                    {
                        cost[nx, ny] = newCost;
                        parent[nx, ny] = current;
                        open.Enqueue(nx + ny * width, newCost + Math.Abs(endX - nx) + Math.Abs(endY - ny));
                    }
                }
            }
            return null;
        }

        private static bool Inside(int x, int y, int width, int height)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        private static List<PathFinderNode> BuildPath(int[,] parent, int width, int endX, int endY)
        {
            List<PathFinderNode> path = new List<PathFinderNode>();
            int x = endX, y = endY;
            while (true)
            {
                int p = parent[x, y];
                PathFinderNode node = new PathFinderNode();
                node.X = x;
                node.Y = y;
                node.PX = p % width;
                node.PY = p / width;
                path.Add(node);
                if (node.PX == x && node.PY == y)
                {
                    return path;
                }
                x = node.PX;
                y = node.PY;
            }
        }
    }
}
