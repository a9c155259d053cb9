/*
 * Builds a Joiners puzzle by mutating a model over several frames, then lets the player drag
 * chains across a grid to join endpoints of equal value. MakeProgress must be called until IsReady
 * before any input is accepted. On the call that finishes, it mirrors the model, collects the
 * endpoints, fills both grids and rolls loot. Locked cells hold committed chains and decide what a
 * touch grabs. Display cells also carry the chain being dragged and any chains it has cut, and
 * path building walks over them. A drag runs through Start, Continue and EndHandleInput, and
 * EndInputChain commits it and checks whether the puzzle is complete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Taptitude.Sprites;
using MiveNix.Util;

namespace Taptitude.Screens
{
    public class JoinersViewModel
    {
        /// <summary>
        /// Total Mutate calls before the puzzle is ready; Progress divides the count by this, so
        /// 5000 steps reports 0.5.
        /// </summary>
        private const int MaxScrambleCount = 10000;

        private const int IterationsPerFrame = 100;

        private JoinersModel             _model;
        /// <summary>
        /// Committed state, indexed [y, x]: the cells of _lockedChains plus the endpoints. A touch
        /// starts from here, so what it grabs reflects the last committed board.
        /// </summary>
        private JoinersCell[,]           _lockedCells;
        /// <summary>
        /// What the player sees and what path building steps over, also indexed [y, x]: display
        /// chains, then the input chain on top, then the endpoints.
        /// </summary>
        private JoinersCell[,]           _displayCells;
        private JoinersChain             _inputChain;
        private List<JoinersChain>       _lockedChains   = new List<JoinersChain>();
        /// <summary>
        /// Changed freely during a drag; on commit, _lockedChains is replaced by a copy of this
        /// list, so chains cut mid-drag only become locked when the drag ends.
        /// </summary>
        private List<JoinersChain>       _displayChains  = new List<JoinersChain>();
        private List<JoinersEndpoint>    _endpoints;
        private bool                     _sixtyFPS;
        private int                      _scrambleCount;

        /// <summary>
        /// Shuffled in the constructor; CreateLoots reads the colour of value v as LineColors[v -
        /// 1], so values must fall in 1 to 12.
        /// </summary>
        public Color[]     LineColors      = new[] {
             Color.OrangeRed
            ,Color.DarkOrange
            ,Color.DarkGreen
            ,Color.SpringGreen
            ,Color.Crimson
            ,Color.DarkMagenta
            ,Color.HotPink
            ,Color.LightSlateGray
            ,Color.RoyalBlue
            ,Color.White
            ,Color.Gold
            ,Color.Olive
        };
        public List<JoinersLoot>    Loot            = new List<JoinersLoot>();

        public JoinersViewModel(JoinersModel startingModel, bool sixtyFPS) 
        {
            _model          = startingModel;
            _sixtyFPS       = sixtyFPS;
            _lockedCells    = new JoinersCell[_model.Height, _model.Width];
            _displayCells   = new JoinersCell[_model.Height, _model.Width];

            // Each puzzle gives the values a different colour order, and ColorToLoot is keyed by
            // colour, so the loot name tied to a value changes with it.
            LineColors      = MathUtil
                .Shuffle(LineColors)
                .ToArray();

            ColorToLoot = new Dictionary<Color, string>
            {
                {Color.OrangeRed,       "molecule"  },
                {Color.DarkOrange,      "earth"     },
                {Color.DarkGreen,       "nature"    },
                {Color.SpringGreen,     "bacteria"  },
                {Color.Crimson,         "fire"      },
                {Color.DarkMagenta,     "plankton"  },
                {Color.HotPink,         "spirit"    },
                {Color.LightSlateGray,  "water"     },
                {Color.RoyalBlue,       "air"       },
                {Color.White,           "light"     },
                {Color.Gold,            "electron"  },
                {Color.Olive,           "darkness"  },

            };
        }

        public JoinersCell this[int x, int y]
        {
            // Takes x then y, while the grid is stored [y, x].
            get { return _displayCells[y, x]; }
        }

        public JoinersChain InputChain
        {
            get { return _inputChain; }
        }
        
        public int Width
        {
            get { return _model.Width; }
        }

        public int Height
        {
            get { return _model.Height; }
        }
        
        public List<JoinersEndpoint> Endpoints
        {
            get { return _endpoints; }
        }

        public bool IsReady
        {
            get { return _scrambleCount >= MaxScrambleCount; }
        }

        public float Progress
        {
            get { return (float)_scrambleCount / MaxScrambleCount; }
        }

        public bool IsComplete { get; private set; }

        public bool NeedsFillRequirementToast { get; set; }

        //
        // Methods
        //

        public void MakeProgress()
        {
            if (!IsReady)
            {
                var w       = new Stopwatch();
                // Time budget per call in milliseconds, halved at 60 fps; the loop also stops
                // after 300 mutations or at MaxScrambleCount.
                var limit   = _sixtyFPS ? 8d : 16d;
                var i       = 0;
                var weeStart = false;

                while (w.ElapsedMilliseconds < limit && i < 300 && _scrambleCount < MaxScrambleCount)
                {
                    // Before Start, ElapsedMilliseconds is 0, so the first loop check always
                    // passes and each call makes at least one mutation.
                    if (!weeStart)
                    {
                        w.Start();
                        weeStart = true;
                    }


                    _model = _model.Mutate();
                    i++;
                    _scrambleCount++;
                }

                w.Stop();

                // Runs only on the call that reaches MaxScrambleCount, because later calls skip
                // the whole body through the outer IsReady check.
                if (IsReady)
                {
                    if (MathUtil.RandomBool())
                        _model = _model.Mirror(false);

                    if (MathUtil.RandomBool())
                        _model = _model.Mirror(true);

                    // Each endpoint's value is read from the final, mirrored model; colours and
                    // loot are keyed off these values.
                    _endpoints = _model
                        .FindEndpoints()
                        .Select(e => new JoinersEndpoint{Point = e, Value = _model[e.X, e.Y]})
                        .ToList();

                    ResetLockedCells();
                    ResetDisplayCells();
                    CreateLoots();
                }
            }
        }

        private void CreateLoots()
        {
            // Treats values as pairs numbered from 1, so 8 endpoints give values 1 to 4. Each
            // value passes a random check weighted by Width / 20, and when it does, every endpoint
            // with that value gets the loot named for its colour.
            for(int i = 0; i < Endpoints.Count / 2; i++)
            {
                if (MathUtil.RandomBool(Width / 20f))
                {
                    foreach (var endpoint in Endpoints.Where(e => e.Value == i + 1))
                    {
                        var color = LineColors[endpoint.Value - 1];

                        var lootName = ColorToLoot[color];

                        Loot.Add(new JoinersLoot
                        {
                            Endpoint = endpoint,
                            LootName = lootName
                        });
                    }
                }
            }
        }

        public void ResetLockedCells()
        {
            // Rebuilt from scratch each time. Where two chains share a cell, the one applied later
            // wins; endpoints live in their own field, so chains never hide them.
            ClearCells(_lockedCells);

            foreach (var c in _lockedChains)
            {
                ApplyChain(c, _lockedCells);
            }

            foreach (var e in _endpoints)
            {
                ApplyEndpoint(e, _lockedCells);
            }
        }

        public void ResetDisplayCells()
        {
            ClearCells(_displayCells);

            foreach (var c in _displayChains)
            {
                ApplyChain(c, _displayCells);
            }

            // Applied after the display chains, so the dragged chain wins any cell it overlaps.
            if (_inputChain != null)
                ApplyChain(_inputChain, _displayCells);

            foreach (var e in _endpoints)
            {
                ApplyEndpoint(e, _displayCells);
            }
        }

        public void ApplyEndpoint(JoinersEndpoint endpoint, JoinersCell[,] cells)
        {
            cells[endpoint.Point.Y, endpoint.Point.X].Endpoint = endpoint;
        }

        /// <summary>
        /// ChainIndex records each cell's position along the chain; BreakChain later uses it to cut
        /// the chain where it was touched.
        /// </summary>
        public void ApplyChain(JoinersChain chain, JoinersCell[,] cells)
        {
            var i = 0;

            foreach (var p in chain.Points)
            {
                cells[p.Y, p.X].Chain = chain;
                cells[p.Y, p.X].ChainIndex = i;
                i++;
            }
        }

        /// <summary>
        /// Returns a new chain of the same value holding the points on one side of index, excluding
        /// the point at index itself. The original chain is not modified, and the result has no
        /// Anchor2.
        /// </summary>
        public JoinersChain BreakChain(JoinersChain chain, int index)
        {
            var brokenChain = new JoinersChain();
            brokenChain.Value = chain.Value;
            
            var count = chain.Points.Count;

            // If there is no end, or we are past the chain's middle and the end is not its last point,
            // keep the part leading from the first anchor,
            if (chain.Anchor2 == null || (index >= count / 2 && chain.Anchor2.Point != chain.Points[count - 1]))
            {
                // With no Anchor2, 5 points and index 3, the result is points 0 to 2, anchored at
                // the old Anchor1.
                brokenChain.Anchor1 = chain.Anchor1;
                brokenChain.Points = chain.Points.Take(index).ToList();
            }
            // otherwise go backwards.
            else
            {
                // When Anchor2 is set and sits on the last point, this branch runs for any index.
                // With 6 points and index 2, the result is points 5, 4, 3, anchored at the old
                // Anchor2.
                brokenChain.Anchor1 = chain.Anchor2;
                brokenChain.Points = chain.Points.Skip(index + 1).Reverse().ToList();
            }
            
            return brokenChain;
        }

        public void ClearCells(JoinersCell[,] cells)
        {
            for (int y = 0; y < cells.GetLength(0); y++)
            {
                for (int x = 0; x < cells.GetLength(1); x++)
                {
                    // Fresh cells drop every Chain, ChainIndex and Endpoint left from earlier
                    // passes.
                    cells[y,x] = new JoinersCell();
                }
            }
        }

        public bool StartHandleInput(JoinersPoint point)
        {
            if (!IsReady)
                return false;

            var cell = _lockedCells[point.Y, point.X];

            // If we are grabbing an endpoint...
            if (cell.Endpoint != null)
            {
                _inputChain = new JoinersChain();
                _inputChain.Anchor1 = cell.Endpoint;
                _inputChain.Value = cell.Endpoint.Value;
            }
            // If we are grabbing a chain...
            else if (cell.Chain != null)
            {
                // BreakChain leaves out the touched point; it is added back below as the new tip.
                _inputChain = BreakChain(cell.Chain, cell.ChainIndex);
            }

            if (_inputChain != null)
            {
                // We are replacing a chain, so remove it first.
                foreach (var c in new List<JoinersChain>(_displayChains))
                {
                    if (c.Value == _inputChain.Value)
                    {
                        _displayChains.Remove(c);
                    }
                }

                ResetDisplayCells();
                
                _inputChain.Points.Add(point);
                // The point was just appended, so this call sees zero distance, normally adds
                // nothing and returns false.
                return HandleInput(point);
            }

            return false;
        }

        public bool ContinueHandleInput(JoinersPoint point)
        {
            if (!IsReady)
                return false;

            var result = HandleInput(point);

            // Reaching the matching endpoint commits the chain at once, before the finger lifts.
            if (_inputChain != null && _inputChain.Anchor2 != null)
            {
                EndInputChain();
            }

            return result;
        }

        public bool EndHandleInput(JoinersPoint point)
        {
            if (!IsReady)
                return false;

            var result = HandleInput(point);
            EndInputChain();
            return result;
        }

        public void EndInputChain()
        {
            if (_inputChain != null)
            {
                // Commits the dragged chain together with any chains broken during this drag,
                // because the locked list is replaced by the whole display list.
                _displayChains.Add(_inputChain);
                _lockedChains = new List<JoinersChain>(_displayChains);

                _inputChain = null;

                ResetLockedCells();
                CheckForComplete();
            }
        }

        private void CheckForComplete()
        {
            // All is true for an empty list, so completion also needs every locked cell to be
            // covered by a chain.
            var hasAllEndpoints = _lockedChains.All(c => c.Anchor1 != null && c.Anchor2 != null);
            var isFull          = _lockedCells.Cast<JoinersCell>().All(c => c.Chain != null);
                
            IsComplete          = hasAllEndpoints && isFull;

            // Every chain joins two endpoints but some cells are still empty. If no endpoint is
            // left unconnected, all pairs are joined without filling the board, so the toast flag
            // is raised and left set for the caller.
            if (hasAllEndpoints && !isFull)
            {
                bool hasEmpties = _lockedCells.Cast<JoinersCell>().Any(c => (c.Endpoint != null && c.Chain == null));

                if(!hasEmpties)
                    NeedsFillRequirementToast = true;
            }
        }

        private bool HandleInput(JoinersPoint toPoint)
        {
            if (_inputChain == null)
                return false;

            var any = false;

            // Steps one cell at a time so a fast drag that skips cells still builds a connected
            // path, and stops as soon as the far endpoint is reached.
            while (TryAddNextInputPoint(toPoint))
            {
                any = true;
                if (_inputChain.Anchor2 != null)
                    break;
            }

            return any;
        }

        private bool TryAddNextInputPoint(JoinersPoint toPoint)
        {
            var endPoint    = _inputChain.Points.Last();
            var deltaX      = toPoint.X - endPoint.X;
            var deltaY      = toPoint.Y - endPoint.Y;
            JoinersPoint? next  = null;

            // Moves along the larger axis first, and ties go vertical. From (2,3) toward (5,4) the
            // step is (3,3); if that horizontal step is out of bounds or blocked, the vertical one
            // is tried.
            if (Math.Abs(deltaX) > Math.Abs(deltaY))
            {
                if (deltaX > 0 && endPoint.X < _model.Width - 1)
                    next    = TryGetNextPoint(endPoint.X + 1, endPoint.Y);
                
                else if (deltaX < 0 && endPoint.X > 0)
                    next    = TryGetNextPoint(endPoint.X - 1, endPoint.Y);
            }

            if (next == null)
            {
                if (deltaY > 0 && endPoint.Y < _model.Height - 1)
                    next    = TryGetNextPoint(endPoint.X, endPoint.Y + 1);

                else if (deltaY < 0 && endPoint.Y > 0)
                    next    = TryGetNextPoint(endPoint.X, endPoint.Y - 1);
            }

            if (next != null)
            {
                var nextCell    = _displayCells[next.Value.Y, next.Value.X];
                // If we are touching a dissimilar chain, break it.
                if (nextCell.Chain != null && nextCell.Chain.Value != _inputChain.Value)
                {
                    _displayChains.Remove(nextCell.Chain);
                    _displayChains.Add(BreakChain(nextCell.Chain, nextCell.ChainIndex));
                }
                
                _inputChain.Points.Add(next.Value);

                // If we are backtracking, truncate accordingly.
                var index   = _inputChain.Points.IndexOf(next.Value);
                // IndexOf finds the first occurrence. A, B, C plus B becomes A, B, C, B, and
                // removing everything after index 1 leaves A, B.
                if (index >= 0 && index != _inputChain.Points.Count - 1)
                {
                    _inputChain.Points.RemoveRange(index + 1, _inputChain.Points.Count - (index + 1));
                }
                ResetDisplayCells();
                return true;
            }

            return false;
        }

        private JoinersPoint? TryGetNextPoint(int x, int y)
        {
            JoinersPoint? point = new JoinersPoint(x, y);
            var cell            = _displayCells[point.Value.Y, point.Value.X];

            // Endpoint cells block the path unless they hold the other endpoint of the same value.
            // Reaching that one sets Anchor2 as a side effect, before the caller adds the point.
            if (cell.Endpoint != null)
            {
                // If we are touching our most recent endpoint, DO
                // NOT count that as an endpoint.
                if (cell.Endpoint != _inputChain.Anchor1 && cell.Endpoint.Value == _inputChain.Value)
                {
                    _inputChain.Anchor2 = cell.Endpoint;
                }
                else
                    point = null;
            }

            return point;
        }

        /// <summary>
        /// A fixed table from colour to loot name; CreateLoots reaches it through the shuffled
        /// LineColors.
        /// </summary>
        public Dictionary<Color, string> ColorToLoot { get; private set; }
    }
}
