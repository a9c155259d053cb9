/*
 * Generates a rectangular maze by randomised depth-first carving and finds paths through it with a
 * breadth-first wave. GenerateMaze resets the grid and carves from a random cell in AnalyzeCell.
 * AnalyzeCell keeps a union-find over cell indices in _mazeBase, so it opens a wall only between
 * cells not yet connected, and SetWalls then closes the outer border. Each _mazeData byte holds
 * two passage bits for a cell, 1 for open to the north and 2 for open to the west. The array has
 * one extra column and row for the east and south border. Solve, GetCellData, GetCornerState and
 * the wall queries all read this byte grid, so GenerateMaze has to run before them.
 */
using System;
using System.Collections.Generic;


namespace Taptitude.Screens
{
    public class Maze
    {
        /// <summary>
        /// The two passage bits stored in each cell byte. AnalyzeCell also uses N times 1, 2, 4 and
        /// 8 as its four step directions.
        /// </summary>
        public enum Direction
        {
            N = 1,
            W = 2
        }

        /// <summary>
        /// Saved states to return to once the current cell has tried all four steps.
        /// </summary>
        List<MazeState> _stateStack;
        Random r;
        int _sizeX;
        int _sizeY;
        /// <summary>
        /// Union-find parent links, one per cell in row-major order, where -1 marks a set root.
        /// </summary>
        int[] _mazeBase;
        /// <summary>
        /// Indexed [x, y] and sized (sizeX + 1, sizeY + 1). A set bit means the passage is open,
        /// and a clear bit means there is a wall.
        /// </summary>
        byte[,] _mazeData;
        public byte[,] MazeData
        {
            get { return _mazeData; }
        }

        /// <summary>
        /// Compared against a draw of 0 to 31. Smoothness 8 reuses the previous step about a
        /// quarter of the time when that step is still untried, and 32 or more reuses it whenever
        /// possible.
        /// </summary>
        int _iSmooth;	// Smoothness. 0-32

        /// <summary>
        /// Shape of the wall segments meeting at a cell's top-left corner, as computed by
        /// GetCornerState.
        /// </summary>
        public enum CornerState
        {
            None,
            EndN,
            EndE,
            EndS,
            EndW,
            StraightNS,
            StraightWE,
            DoubleNW,
            DoubleNE,
            DoubleSW,
            DoubleSE,
            TripleN,
            TripleE,
            TripleS,
            TripleW,
            Quad,
        }

        public int MazeSizeX
        {
            get { return _sizeX; }
        }

        public int MazeSizeY
        {
            get { return _sizeY; }
        }

        /// <summary>
        /// Includes the extra border column, just as MazeSizeWithWallsY includes the extra border
        /// row.
        /// </summary>
        public int MazeSizeWithWallsX
        {
            get { return _sizeX + 1; }
        }

        public int MazeSizeWithWallsY
        {
            get { return _sizeY + 1; }
        }

        public Maze()
        {
        }

        /// <summary>
        /// The same size, seed and smoothness give the same maze, because all randomness comes from
        /// the one seeded Random. A size of zero makes the start-cell modulo divide by zero.
        /// </summary>
        public void GenerateMaze(int sizeX, int sizeY, int seed, int smoothness)
        {
            _iSmooth = smoothness;
            _sizeX = sizeX;
            _sizeY = sizeY;
            _mazeBase = new int[_sizeX * _sizeY];
            _mazeData = new byte[MazeSizeWithWallsX, MazeSizeWithWallsY];
            _stateStack = new List<MazeState>();
            r = new Random(seed);

            // MazeInit must first give every cell its own set and clear every passage. The carve
            // starts from a random cell, and SetWalls closes the border only after carving.
            MazeInit(r);
            MazeState start = new MazeState(r.Next() % _sizeX, r.Next() % _sizeY, 0);
            AnalyzeCell(start, r);

            SetWalls();
        }

        /// <summary>
        /// Closes the outer border. The top row and left column have their north and west bits
        /// cleared by AND, which keeps their other passages. The extra east column gets only a west
        /// wall and the extra south row only a north wall. Corner (0,0) gets both walls, and the
        /// far corner gets none because it lies outside the maze.
        /// </summary>
        private void SetWalls()
        {
            _mazeData[0, 0] = 0;
            _mazeData[MazeSizeWithWallsX - 1, 0] = GetWallByte(false, true);
            _mazeData[0, MazeSizeWithWallsY - 1] = GetWallByte(true, false);
            _mazeData[MazeSizeWithWallsX - 1, MazeSizeWithWallsY - 1] = GetWallByte(false, false);

            for (int x = 1; x < MazeSizeWithWallsX - 1; ++x)
            {
                _mazeData[x, 0] = MergeWallByte(_mazeData[x, 0], GetWallByte(true, false));
                _mazeData[x, MazeSizeWithWallsY - 1] = GetWallByte(true, false);
            }

            for (int y = 1; y < MazeSizeWithWallsY - 1; ++y)
            {
                _mazeData[0, y] = MergeWallByte(_mazeData[0, y], GetWallByte(false, true));
                _mazeData[MazeSizeWithWallsX - 1, y] = GetWallByte(false, true);
            }
        }

        /// <summary>
        /// AND keeps a passage open only when both bytes have it open.
        /// </summary>
        private byte MergeWallByte(byte left, byte right)
        {
            return (byte)(left & right);
        }

        /// <summary>
        /// Starts from 3, with both passages open, and clears bit 1 to add a north wall or bit 2 to
        /// add a west wall. For example, (true, false) gives 2.
        /// </summary>
        private byte GetWallByte(bool forceN, bool forceW)
        {
            byte b = 3;
            if (forceN) b &= unchecked((byte)~1);
            if (forceW) b &= unchecked((byte)~2);
            return b;
        }

        /// <summary>
        /// Iterative depth-first carve where s.dir collects the step bits already tried from the
        /// current cell. A step into an in-range cell of a different set merges the sets, opens the
        /// shared wall, pushes a copy of s, and moves s there with dir reset to 0. A step off the
        /// grid or into an already joined cell only marks its bit as tried. Cells are joined only
        /// across different sets, so the passages form a tree with a single route between any two
        /// cells.
        /// </summary>
        private void AnalyzeCell(MazeState s, Random r)
        {
            bool brReady = false;
            int dtmp, iCurCell, iNextCell;
            bool fRepeat;
            int iPrevDir = 0;
            int iDir = iPrevDir;
            while (true)
            {
                // All four bits are tried (1|2|4|8 = 15), so saved states are popped until one
                // still has an untried step. An empty stack ends the carve.
                if (s.dir == 15)
                {
                    while (s.dir == 15)
                    {
                        s = null;
                        if (_stateStack.Count > 0)
                        {
                            s = _stateStack[_stateStack.Count - 1];
                            _stateStack.RemoveAt(_stateStack.Count - 1);
                        }
                        if (s == null)
                        {
                            brReady = true;
                            break;
                        }
                    }
                    if (!brReady)
                        continue;
                    else
                        return;
                }
                do
                {
                    iPrevDir = iDir;
                    // Draws 1, 2, 4 or 8 with equal chance.
                    iDir = (int)Math.Pow(2, r.Next() % 4);

                    /*
                     * Эта строка заставляет генератор упорствовать в проложении пути в каком-то одном направлении.
                     */
                    // With no previous direction yet, iDir 0 makes the loop draw again; at smoothness
                    // 32 that would never end, so there the first draw stands.
                    if ((r.Next() % 32 < _iSmooth) && (iPrevDir != 0 || _iSmooth < 32) && ((s.dir & iPrevDir) == 0)) iDir = iPrevDir;

                    // Draws again while this step was already tried from the current cell.
                    if ((s.dir & iDir) != 0)
                        fRepeat = true;
                    else
                        fRepeat = false;
                }
                while ((fRepeat == true) && (s.dir != 15));
                s.dir |= iDir;
                iCurCell = GetCellIndex(s.x, s.y);
                // Step 1 goes to x-1 and opens the W bit of the current cell, since a cell's W bit
                // is the wall it shares with its west neighbour.
                if ((iDir == (int)Direction.N) && (s.x > 0))
                {
                    iNextCell = GetCellIndex(s.x - 1, s.y);
                    if (GetBaseCellIndex(iCurCell) != GetBaseCellIndex(iNextCell))
                    {
                        Merge(iCurCell, iNextCell);
                        _mazeData[s.x, s.y] |= (byte)Direction.W;
                        // A copy is pushed because s itself moves on and keeps being changed.
                        _stateStack.Add(new MazeState(s));
                        s.x--;
                        s.dir = 0;
                    }
                }
                // Step 2 goes to x+1. The shared wall belongs to the east cell, so that cell's W
                // bit is opened.
                if ((iDir == (int)Direction.N * 2) && (s.x < (_sizeX - 1)))
                {
                    iNextCell = GetCellIndex(s.x + 1, s.y);
                    if (GetBaseCellIndex(iCurCell) != GetBaseCellIndex(iNextCell))
                    {
                        Merge(iCurCell, iNextCell);
                        _mazeData[s.x + 1, s.y] |= (byte)Direction.W;
                        _stateStack.Add(new MazeState(s));
                        s.x++;
                        s.dir = 0;
                    }
                }
                // Step 4 goes to y-1 and opens the current cell's N bit. Step 8 below goes to y+1
                // and opens the N bit of the cell underneath.
                if ((iDir == (int)Direction.N * 4) && (s.y > 0))
                {
                    iNextCell = GetCellIndex(s.x, s.y - 1);
                    if (GetBaseCellIndex(iCurCell) != GetBaseCellIndex(iNextCell))
                    {
                        Merge(iCurCell, iNextCell);
                        _mazeData[s.x, s.y] |= (byte)Direction.N;
                        _stateStack.Add(new MazeState(s));
                        s.y--;
                        s.dir = 0;
                    }
                }
                if (iDir == (int)Direction.N * 8)
                {
                    if (s.y < (_sizeY - 1))
                    {
                        iNextCell = GetCellIndex(s.x, s.y + 1);
                        if (GetBaseCellIndex(iCurCell) != GetBaseCellIndex(iNextCell))
                        {
                            Merge(iCurCell, iNextCell);
                            _mazeData[s.x, s.y + 1] |= (byte)Direction.N;
                            _stateStack.Add(new MazeState(s));
                            s.y++;
                            s.dir = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wave search: a cell first reached after k steps gets the value k in tiFieldValues, and
        /// each wave spreads only through open passages. If the wave dies out before reaching the
        /// destination, the result is null. Otherwise the path is rebuilt backwards by stepping
        /// each time to a neighbour whose value is one less. The list runs from destination to
        /// source, both included, and no coordinates are range-checked.
        /// </summary>
        public List<CellPosition> Solve(int xSource, int ySource, int xDest, int yDest)
        {

            int[,] tiFieldValues = new int[_sizeX, _sizeY];
            bool fCellFound = false;
            CellPosition tcPos = new CellPosition(xSource, ySource);

            List<CellPosition> lpSelectedCells = new List<CellPosition>();
            lpSelectedCells.Add(tcPos);
            int iCurVal = 0;

            /*
             * Заполнение поля значениями:
             */
            for (int x = 0; x < _sizeX; ++x)
            {
                for (int y = 0; y < _sizeY; ++y)
                {
                    tiFieldValues[x, y] = -1;
                }
            }
            tiFieldValues[xSource, ySource] = iCurVal;

            if (_mazeData == null) return null;

            // When start and end are the same, the result is a one-cell list holding only the
            // source.
            if ((xSource == xDest) && (ySource == yDest))
            {
                return lpSelectedCells;
            }


            /*
             *  Распространение "волны" от источника до выхода
             */

            while (true)
            {
                //Если найден выход - выходим:
                if (fCellFound)
                {
                    break;
                }

                //Если некуда расти - выходим:
                if (lpSelectedCells.Count <= 0)
                {
                    break;
                }

                iCurVal++;
                List<CellPosition> ltNewCells = new List<CellPosition>();
                for (int i = 0; i < lpSelectedCells.Count; ++i)
                {
                    CellPosition tcCell = lpSelectedCells[i];
                    // Each passage test reads the wall from the cell that owns it. North and west
                    // use the current cell's bits, south uses the N bit of the cell below, and
                    // east uses the W bit of the cell to the right.
                    if ((tcCell.y > 0) && (tiFieldValues[tcCell.x, tcCell.y - 1] == -1) && ((_mazeData[tcCell.x, tcCell.y] & (byte)Direction.N) != 0))
                    {
                        tiFieldValues[tcCell.x, tcCell.y - 1] = iCurVal;
                        CellPosition tcTransCell = new CellPosition(tcCell.x, tcCell.y - 1);
                        ltNewCells.Add(tcTransCell);
                        if ((tcTransCell.x == xDest) && (tcTransCell.y == yDest)) fCellFound = true;
                    }

                    if ((tcCell.x > 0) && (tiFieldValues[tcCell.x - 1, tcCell.y] == -1) && ((_mazeData[tcCell.x, tcCell.y] & (byte)Direction.W) != 0))
                    {
                        tiFieldValues[tcCell.x - 1, tcCell.y] = iCurVal;
                        CellPosition tcTransCell = new CellPosition(tcCell.x - 1, tcCell.y);
                        ltNewCells.Add(tcTransCell);
                        if ((tcTransCell.x == xDest) && (tcTransCell.y == yDest)) fCellFound = true;
                    }

                    if ((tcCell.y < ((_sizeY - 1)) && (tiFieldValues[tcCell.x, tcCell.y + 1] == -1)) && ((_mazeData[tcCell.x, tcCell.y + 1] & (byte)Direction.N) != 0))
                    {
                        tiFieldValues[tcCell.x, tcCell.y + 1] = iCurVal;
                        CellPosition tcTransCell = new CellPosition(tcCell.x, tcCell.y + 1);
                        ltNewCells.Add(tcTransCell);
                        if ((tcTransCell.x == xDest) && (tcTransCell.y == yDest)) fCellFound = true;
                    }

                    if ((tcCell.x < ((_sizeX - 1)) && (tiFieldValues[tcCell.x + 1, tcCell.y] == -1)) && ((_mazeData[tcCell.x + 1, tcCell.y] & (byte)Direction.W) != 0))
                    {
                        tiFieldValues[tcCell.x + 1, tcCell.y] = iCurVal;
                        CellPosition tcTransCell = new CellPosition(tcCell.x + 1, tcCell.y);
                        ltNewCells.Add(tcTransCell);
                        if ((tcTransCell.x == xDest) && (tcTransCell.y == yDest)) fCellFound = true;
                    }
                }
                // The next wave holds only the cells reached in this one, so each cell is valued
                // once, with its shortest distance.
                lpSelectedCells = ltNewCells;
            }

            if (!fCellFound)
            {
                return null;
            }

            /*
             * Отработка пути
             */
            tiFieldValues[xDest, yDest] = iCurVal;
            List<CellPosition> lcWinPath = new List<CellPosition>();

            int xCur = xDest;
            int yCur = yDest;

            lcWinPath.Add(new CellPosition(xCur, yCur));
            // Example: source (0,0), destination (1,0), with the W bit of (1,0) open. The wave
            // gives (1,0) the value 1, and the walk back finds (0,0) holding 0 through that
            // passage, returning [(1,0), (0,0)].
            while ((xCur != xSource) || (yCur != ySource))
            {
                iCurVal = tiFieldValues[xCur, yCur];
                bool fAdded = false;
                // Neighbours are tried north, west, south, then east, and fAdded stops at the
                // first match, so when routes tie the earlier direction in that order wins.
                if ((yCur > 0) && (!fAdded) && (tiFieldValues[xCur, yCur - 1] == iCurVal - 1) && ((_mazeData[xCur, yCur] & (byte)Direction.N) != 0))
                {
                    yCur--;
                    fAdded = true;
                    lcWinPath.Add(new CellPosition(xCur, yCur));

                }
                if ((xCur > 0) && (!fAdded) && (tiFieldValues[xCur - 1, yCur] == iCurVal - 1) && ((_mazeData[xCur, yCur] & (byte)Direction.W) != 0))
                {
                    xCur--;
                    fAdded = true;
                    lcWinPath.Add(new CellPosition(xCur, yCur));

                }
                if ((yCur < ((_sizeY) - 1)) && (!fAdded) && (tiFieldValues[xCur, yCur + 1] == iCurVal - 1) && ((_mazeData[xCur, yCur + 1] & (byte)Direction.N) != 0))
                {
                    yCur++;
                    fAdded = true;
                    lcWinPath.Add(new CellPosition(xCur, yCur));
                }
                if ((xCur < ((_sizeX) - 1)) && (!fAdded) && (tiFieldValues[xCur + 1, yCur] == iCurVal - 1) && ((_mazeData[xCur + 1, yCur] & (byte)Direction.W) != 0))
                {
                    xCur++;
                    fAdded = true;
                    lcWinPath.Add(new CellPosition(xCur, yCur));
                }
                // If no neighbour is one step closer, the walk cannot go on and null is returned.
                if (!fAdded) return null;
            }
            return lcWinPath;
        }


        /// <summary>
        /// Coordinates outside the walled grid return 3, with both passages open, so edge lookups
        /// such as x-1 at column 0 see no wall instead of throwing.
        /// </summary>
        public byte GetCellData(int x, int y)
        {
            byte data = 3;
            if (x >= 0 && y >= 0 && x < MazeSizeWithWallsX && y < MazeSizeWithWallsY)
                data = _mazeData[x, y];

            return data;
        }

        /// <summary>
        /// Reads the four wall segments meeting at the top-left corner of (x,y). A clear N bit on
        /// this cell is the segment running east, and a clear W bit is the one running south. A
        /// clear N bit on the west cell is the segment running west, and a clear W bit on the north
        /// cell is the one running north. Each of the sixteen combinations maps to one state, and
        /// with all four passages open None is kept.
        /// </summary>
        public CornerState GetCornerState(int x, int y)
        {
            CornerState n = CornerState.None;
            byte current = GetCellData(x, y);

            byte north = GetCellData(x, y - 1);
            byte west = GetCellData(x - 1, y);

            // All four bits clear means four segments meet here.
            if ((current & (byte)Direction.N) == 0
                && (current & (byte)Direction.W) == 0
                && (west & (byte)Direction.N) == 0
                && (north & (byte)Direction.W) == 0)
            {
                n = CornerState.Quad;
            }
            else if ((current & (byte)Direction.N) != 0
                && (current & (byte)Direction.W) == 0
                && (west & (byte)Direction.N) == 0
                && (north & (byte)Direction.W) == 0)
            {
                n = CornerState.TripleW;
            }
            else if ((current & (byte)Direction.N) == 0
                && (current & (byte)Direction.W) != 0
                && (west & (byte)Direction.N) == 0
                && (north & (byte)Direction.W) == 0)
            {
                n = CornerState.TripleN;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) == 0
                 && (west & (byte)Direction.N) != 0
                 && (north & (byte)Direction.W) == 0)
            {
                n = CornerState.TripleE;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) == 0
                 && (west & (byte)Direction.N) == 0
                 && (north & (byte)Direction.W) != 0)
            {
                n = CornerState.TripleS;
            }
            else if ((current & (byte)Direction.N) != 0
                && (current & (byte)Direction.W) != 0
                && (north & (byte)Direction.W) == 0
                && (west & (byte)Direction.N) == 0)
            {
                n = CornerState.DoubleNW;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) == 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) != 0)
            {
                n = CornerState.DoubleSE;
            }
            else if ((current & (byte)Direction.N) != 0
                 && (current & (byte)Direction.W) == 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) == 0)
            {
                n = CornerState.DoubleSW;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) != 0
                 && (north & (byte)Direction.W) == 0
                 && (west & (byte)Direction.N) != 0)
            {
                n = CornerState.DoubleNE;
            }
            else if ((current & (byte)Direction.N) != 0
                 && (current & (byte)Direction.W) == 0
                 && (north & (byte)Direction.W) == 0
                 && (west & (byte)Direction.N) != 0)
            {
                // For the Double, Straight and End states, the name lists the segments present.
                // For example, StraightNS is the north and south segments with east and west open.
                n = CornerState.StraightNS;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) != 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) == 0)
            {
                n = CornerState.StraightWE;
            }
            else if ((current & (byte)Direction.N) != 0
                 && (current & (byte)Direction.W) != 0
                 && (north & (byte)Direction.W) == 0
                 && (west & (byte)Direction.N) != 0)
            {
                n = CornerState.EndN;
            }
            else if ((current & (byte)Direction.N) == 0
                 && (current & (byte)Direction.W) != 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) != 0)
            {
                n = CornerState.EndE;
            }
            else if ((current & (byte)Direction.N) != 0
                 && (current & (byte)Direction.W) == 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) != 0)
            {
                n = CornerState.EndS;
            }
            else if ((current & (byte)Direction.N) != 0
                 && (current & (byte)Direction.W) != 0
                 && (north & (byte)Direction.W) != 0
                 && (west & (byte)Direction.N) == 0)
            {
                n = CornerState.EndW;
            }

            return n;
        }

        /// <summary>
        /// True when the N bit is clear. Outside the grid this is false, because GetCellData
        /// returns 3 there.
        /// </summary>
        public bool HasNorthWall(int x, int y)
        {
            return (GetCellData(x, y) & (byte)Direction.N) == 0;
        }

        public bool HasWestWall(int x, int y)
        {
            return (GetCellData(x, y) & (byte)Direction.W) == 0;
        }

        int GetCellIndex(int x, int y)
        {
            // Row-major: with sizeX 5, cell (2,3) has index 17.
            return _sizeX * y + x;
        }

        int GetBaseCellIndex(int tIndex)
        {
            int tiBaseIndex;
            // Follows parent links until it reaches a negative entry, with no shortening of the
            // chain on the way.
            for (tiBaseIndex = tIndex; _mazeBase[tiBaseIndex] >= 0; tiBaseIndex = _mazeBase[tiBaseIndex]) ;
            return tiBaseIndex;
        }

        void Merge(int index1, int index2)
        {
            int iCell1 = GetBaseCellIndex(index1);
            int iCell2 = GetBaseCellIndex(index2);
            // Hangs the second root under the first. Callers compare the roots first, because
            // linking a root to itself would make GetBaseCellIndex loop forever.
            _mazeBase[iCell2] = iCell1;
        }

        /// <summary>
        /// Resets only the sizeX by sizeY cells. The extra border row and column are filled by
        /// SetWalls.
        /// </summary>
        void MazeInit(Random r)
        {
            for (int x = 0; x < _sizeX; x++)
                for (int y = 0; y < _sizeY; ++y)
                {
                    _mazeBase[GetCellIndex(x, y)] = -1;
                    _mazeData[x, y] = 0;
                }
        }
    }

    /// <summary>
    /// One depth-first position, where dir is the mask of step bits already tried from (x,y).
    /// </summary>
    public class MazeState
    {
        public int x;
        public int y;
        public int dir;

        public MazeState(int tx, int ty, int td)
        {
            x = tx; y = ty; dir = td;
        }

        /// <summary>
        /// Used when pushing to the stack, so later changes to the live state leave the saved one
        /// unchanged.
        /// </summary>
        public MazeState(MazeState s)
        {
            x = s.x;
            y = s.y;
            dir = s.dir;
        }
    }

    /// <summary>
    /// Cell coordinate pair used for wave cells and for the path that Solve returns.
    /// </summary>
    public class CellPosition
    {
        public int x;
        public int y;

        public CellPosition() { }
        public CellPosition(int xp, int yp) { x = xp; y = yp; }
    }
}
