/*
 * Models a grid puzzle in which every cell holds a chain value and each value should form one
 * path, and draws a view model's copy of that puzzle while forwarding touches to it. JoinersModel
 * builds a solved board from a simple pattern and reshapes it with random valid mutations. Unsolve
 * strips the board down to its endpoints, and chains can be traced, cleared or painted onto copies
 * of it. Apart from the mirror and the hex-format reader, each operation that changes cells
 * returns a new JoinersModel and leaves the original untouched. JoinersView reads a
 * JoinersViewModel's cells, chains, colours and progress, and draws the background, grid, lines
 * and touch circle in that order, so later layers cover earlier ones.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiveNix.Graphics;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using Taptitude.Upgrades;
using MiveNix.Util;
using System;
using MiveNix.Screens;

namespace Taptitude.Screens
{
    /// <summary>
    /// Grid coordinate with X as column and Y as row, compared field by field by the operators
    /// below.
    /// </summary>
    public struct JoinersPoint
    {
        public int X;
        public int Y;

        public JoinersPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(JoinersPoint p1, JoinersPoint p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }

        public static bool operator !=(JoinersPoint p1, JoinersPoint p2)
        {
            return p1.X != p2.X || p1.Y != p2.Y;
        }
    }

    /// <summary>
    /// Solved or partial board. Cell value 0 means empty, values from 1 upward name chains, and the
    /// indexer reports -1 for anything off the board.
    /// </summary>
    public class JoinersModel
    {
        /// <summary>
        /// Stored row-first as [y, x], while every public accessor takes (x, y).
        /// </summary>
        private int[,] cells;

        /// <summary>
        /// The four orthogonal steps left, right, up and down; diagonals are never used for
        /// adjacency.
        /// </summary>
        private static JoinersPoint[] directions = new JoinersPoint[] 
        { 
            new JoinersPoint(-1, 0), 
            new JoinersPoint(1, 0), 
            new JoinersPoint(0, -1), 
            new JoinersPoint(0, 1) 
        };

        public int Width;
        public int Height;

        /// <summary>
        /// Builds a solved starting board. With the Equal pattern on 3x3 the rows read 1,1,1 /
        /// 2,2,2 / 3,3,3, so each row is its own chain with endpoints in the first and last column.
        /// </summary>
        public JoinersModel(int width, int height, JoinerBoardType type)
        {
            Width = width;
            Height = height;
            cells = new int[height, width];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    cells[y, x] = y + 1;
                }
            }

            if (type == JoinerBoardType.More)
            {
                for (int y = 0; y < height; y++)
                {
                    // More pattern: column 0 becomes an extra vertical chain numbered height+1,
                    // and each row chain now starts at column 1.
                    cells[y, 0] = height + 1;
                }
            }
            else if (type == JoinerBoardType.Less)
            {
                // Less pattern: on a 4-wide, 4-high board the rows become 1,1,1,1 / 1,2,2,2 /
                // 1,3,3,3 / 1,1,1,1. Chain 1 wraps round in a U and value 4 disappears, so the
                // values stay contiguous from 1 to height-1.
                for (int y = 1; y < height - 1; y++)
                {
                    cells[y, 0] = 1;
                }

                for (int x = 0; x < width; x++)
                {
                    cells[height - 1, x] = 1;
                }
            }
        }

        /// <summary>
        /// Copy constructor; the cell array is cloned so edits to the copy never reach the source.
        /// </summary>
        public JoinersModel(JoinersModel model)
        {
            Width = model.Width;
            Height = model.Height;
            cells = (int[,])model.cells.Clone();
        }

        /// <summary>
        /// Writes one line per row with hexadecimal digits separated by ", ", the same row format
        /// FromStreamReader reads. Only values 0 to 15 can be written, because the lookup table has
        /// sixteen characters.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            var ch = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (x > 0) sb.Append(", ");
                    sb.Append(ch[this[x, y]]);
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }

        public int this[int x, int y]
        {
            get
            {
                // Returning -1 off the board lets neighbour comparisons treat the edges as
                // "different value" without separate bounds checks.
                if (x < 0 || x >= Width || y < 0 || y >= Height)
                    return -1;
                return cells[y, x];
            }
        }

        /// <summary>
        /// Takes the first valid result of a lazily evaluated, shuffled search, so only as many
        /// candidates are built as needed. First throws if no endpoint can be extended.
        /// </summary>
        public JoinersModel Mutate()
        {
            return FindPossibleMutations().First();
        }

        /// <summary>
        /// horizontal=true swaps columns (x with Width-1-x); false swaps rows.
        /// </summary>
        public JoinersModel Mirror(bool horizontal)
        {
            var result = new JoinersModel(this);

            if (horizontal)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        result.cells[y, x] = cells[y, Width - 1 - x];
                    }
                }
            }
            else
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        result.cells[y, x] = cells[Height - 1 - y, x];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Endpoints are shuffled first, then each one's shuffled directions are tried, which makes
        /// the first valid mutation a random one.
        /// </summary>
        private IEnumerable<JoinersModel> FindPossibleMutations()
        {
            return FindEndpoints()
                .Shuffle()
                .SelectMany(e => FindPossibleMutationsOfEndpoint(e), (e, m) => m);
        }

        /// <summary>
        /// A cell counts as an endpoint when at most one orthogonal neighbour shares its value. A
        /// cell with no matching neighbour is an endpoint too, and value 0 cells are checked the
        /// same way.
        /// </summary>
        public IEnumerable<JoinersPoint> FindEndpoints()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    var val = cells[y, x];

                    var count 
                        = ((val == this[x - 1, y]) ? 1 : 0)
                        + ((val == this[x + 1, y]) ? 1 : 0)
                        + ((val == this[x, y - 1]) ? 1 : 0)
                        + ((val == this[x, y + 1]) ? 1 : 0);

                    if (count > 1)
                        continue;

                    yield return new JoinersPoint(x, y);
                }
            }
        }

        /// <summary>
        /// Grows the endpoint's chain by one cell into a neighbouring cell of another value, which
        /// takes that cell away from the chain that owned it. On a 4x2 board 1,1,1,1 / 2,2,2,2,
        /// extending (3,0) downwards gives 2,2,2,1 on the second row, which passes Validate.
        /// </summary>
        private IEnumerable<JoinersModel> FindPossibleMutationsOfEndpoint(JoinersPoint endpoint)
        {
            foreach (var dir in directions.Shuffle())
            {
                var abspoint = new JoinersPoint(endpoint.X + dir.X, endpoint.Y + dir.Y);

                if (abspoint.X < 0 || abspoint.X >= Width || abspoint.Y < 0 || abspoint.Y >= Height)
                    continue;

                var val0 = cells[endpoint.Y, endpoint.X];
                var val1 = cells[abspoint.Y, abspoint.X];

                // Stepping onto the same value would change nothing.
                if (val0 == val1)
                    continue;

                var model = new JoinersModel(this);
                model.cells[abspoint.Y, abspoint.X] = val0;

                if (!model.Validate())
                    continue;

                yield return model;
            }
        }

        /// <summary>
        /// Accepts a board only if every value from 1 to the largest value has at least three cells
        /// and exactly two endpoints, and no value fills a 2x2 square. A value missing from the
        /// board has a count of 0 and fails, and a chain split into two pieces shows four endpoints
        /// and fails.
        /// </summary>
        private bool Validate()
        {
            var maxval = 0;

            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    if (cells[y, x] > maxval)
                        maxval = cells[y, x];

            var counts = new int[maxval];
            var ends = new int[maxval];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    var val = cells[y, x];
                    counts[val - 1]++;

                    if (val < 1)
                        return false;

                    var right = this[x + 1, y];
                    var bottom = this[x, y + 1];
                    var bottomRight = this[x + 1, y + 1];

                    // Compares the cell with its right, bottom and bottom-right neighbours; all
                    // three equal means a 2x2 block of one value.
                    var largersCount
                        = ((val == right) ? 1 : 0)
                        + ((val == bottom) ? 1 : 0)
                        + ((val == bottomRight) ? 1 : 0);

                    if (largersCount == 3)
                        return false;

                    var left = this[x - 1, y];
                    var top = this[x, y - 1];

                    var count
                        = ((val == right) ? 1 : 0)
                        + ((val == bottom) ? 1 : 0)
                        + ((val == left) ? 1 : 0)
                        + ((val == top) ? 1 : 0);

                    if (count <= 1) // Endpoint
                        ends[val - 1]++;
                }
            }

            // All() checks every slot, so each value from 1 to maxval must pass both tests.
            return counts.All(c => c >= 3) && ends.All(e => e == 2);
        }

        /// <summary>
        /// Builds the puzzle to be solved: a board of zeros holding only this board's endpoint
        /// cells, the two ends of each chain when the board is valid.
        /// </summary>
        public JoinersModel Unsolve()
        {
            var model = new JoinersModel(Width, Height, JoinerBoardType.Equal);
            // Replaces the pattern the constructor just filled in with an all-zero grid.
            model.cells = new int[Height, Width];

            foreach (var endpoint in FindEndpoints())
                model.cells[endpoint.Y, endpoint.X] = cells[endpoint.Y, endpoint.X];

            return model;
        }

        /// <summary>
        /// Reads the width line, the height line, then height rows of comma-separated hexadecimal
        /// values. The board filled in by the constructor is fully overwritten.
        /// </summary>
        public static JoinersModel FromStreamReader(System.IO.StreamReader reader)
        {
            var width = int.Parse(reader.ReadLine().Trim());
            var height = int.Parse(reader.ReadLine().Trim());
            var model = new JoinersModel(width, height, JoinerBoardType.Equal);

            for (int y = 0; y < height; y++)
            {
                var line = reader.ReadLine().Split(',');
                for (int x = 0; x < width; x++)
                    model.cells[y, x] = int.Parse(line[x].Trim(), System.Globalization.NumberStyles.HexNumber);
            }

            return model;
        }

        /// <summary>
        /// Returns the cells of the chain through fromPoint in walk order, starting from an
        /// endpoint. Returns null for an empty or off-board point.
        /// </summary>
        public List<JoinersPoint> GetChain(JoinersPoint fromPoint)
        {
            var fromVal = this[fromPoint.X, fromPoint.Y];

            if (fromVal < 1)
                return null;

            var endpoints = FindEndpoints().ToList();
            // IndexOf compares the structs by field values, so any point with the same X and Y
            // matches.
            var endpointIndex = endpoints.IndexOf(fromPoint);

            if (endpointIndex < 0)
            {
                // Not endpiont, return the chain with the segment of fromPoint.

                var chains = new List<List<JoinersPoint>>();

                foreach (var endpoint in endpoints)
                {
                    var endVal = this[endpoint.X, endpoint.Y];

                    if (endVal != fromVal)
                        continue;

                    var chain = new List<JoinersPoint>();
                    AddPointToChain(chain, endpoint, fromVal, JoinerDirection.None);
                    chains.Add(chain);
                }

                // Walks from each endpoint of the same value and keeps the first walk that passes
                // through fromPoint; returns null if none does.
                return chains.Where(c => c.Contains(fromPoint)).FirstOrDefault();
            }
            else
            {
                var chain = new List<JoinersPoint>();
                AddPointToChain(chain, fromPoint, fromVal, JoinerDirection.None);
                return chain;
            }
        }

        /// <summary>
        /// Recursive walk that follows the first neighbour with the same value, checking left, up,
        /// right and then down. fromDir names the side the previous cell lies on, so stepping left
        /// passes Right to keep the walk from turning back. Only the previous cell is excluded, so
        /// the walk ends cleanly only when each value forms a simple path, the shape Validate
        /// accepts.
        /// </summary>
        private void AddPointToChain(List<JoinersPoint> chain, JoinersPoint point, int value, JoinerDirection fromDir)
        {
            chain.Add(point);

            var left = this[point.X - 1, point.Y];

            if (fromDir != JoinerDirection.Left && left == value)
            {
                AddPointToChain(chain, new JoinersPoint(point.X - 1, point.Y), value, JoinerDirection.Right);
                return;
            }

            var up = this[point.X, point.Y - 1];

            if (fromDir != JoinerDirection.Up && up == value)
            {
                AddPointToChain(chain, new JoinersPoint(point.X, point.Y - 1), value, JoinerDirection.Down);
                return;
            }

            var right = this[point.X + 1, point.Y];

            if (fromDir != JoinerDirection.Right && right == value)
            {
                AddPointToChain(chain, new JoinersPoint(point.X + 1, point.Y), value, JoinerDirection.Left);
                return;
            }

            var down = this[point.X, point.Y + 1];

            if (fromDir != JoinerDirection.Down && down == value)
            {
                AddPointToChain(chain, new JoinersPoint(point.X, point.Y + 1), value, JoinerDirection.Up);
                return;
            }
        }

        /// <summary>
        /// Returns a copy in which every cell of the chain is set to 0.
        /// </summary>
        public JoinersModel ClearChain(List<JoinersPoint> chain)
        {
            var result = new JoinersModel(this);

            foreach (var p in chain)
                result.cells[p.Y, p.X] = 0;

            return result;
        }

        /// <summary>
        /// Returns a copy with the chain's cells painted with value; a null chain yields an
        /// unchanged copy.
        /// </summary>
        public JoinersModel ApplyChain(int value, List<JoinersPoint> chain)
        {
            var result = new JoinersModel(this);

            if (chain != null)
            {
                foreach (var p in chain)
                    result.cells[p.Y, p.X] = value;
            }

            return result;
        }
    }

    /// <summary>
    /// Sprite that draws a JoinersViewModel in local coordinates, spanning (0,0) to size, and turns
    /// touch positions into board cells.
    /// </summary>
    public class JoinersView : Sprite
    {
        /// <summary>
        /// Last touch position relative to the view, or null when no touch is active; drives
        /// DrawTouchCircle.
        /// </summary>
        private Vector2? touchPoint;

        JoinersViewModel viewModel;
        Vector2 size;
        SpriteFont font;

        public List<Loot> Loot = new List<Loot>();
        private bool _builtLoot;

        /// <summary>
        /// Quarter turns applied to each segment texture, indexed by the integer value of
        /// JoinersLineType, so one texture can be reused in several orientations.
        /// </summary>
        int[] segmentRotations = new int[]
        {
            0,
            0, 2, -1, 1,
            0, 1,
            1, 0, 2, -1,
            1, 2, -1, 0,
        };

        /// <summary>
        /// Texture for each line type, filled in the constructor; several types share one texture
        /// and differ only by rotation.
        /// </summary>
        Frame[] segmentFrames = new Frame[15];

        public JoinersView(JoinersViewModel viewModel, Vector2 size, TaptitudeGameScreen screen)
        {
            this.Screen = screen;
            var content = Screen.Content;

            this.viewModel = viewModel;
            this.size = size;

            var circle = new Frame(content.Load<Texture2D>("Images\\Joiners\\circle"));
            var circleLine = new Frame(content.Load<Texture2D>("Images\\Joiners\\circleline"));
            var line = new Frame(content.Load<Texture2D>("Images\\Joiners\\line"));
            var corner = new Frame(content.Load<Texture2D>("Images\\Joiners\\corner"));
            var partial = new Frame(content.Load<Texture2D>("Images\\Joiners\\line_partial"));

            segmentFrames[(int)JoinersLineType.Circle] = circle;
            segmentFrames[(int)JoinersLineType.CircleUp] = circleLine;
            segmentFrames[(int)JoinersLineType.CircleDown] = circleLine;
            segmentFrames[(int)JoinersLineType.CircleLeft] = circleLine;
            segmentFrames[(int)JoinersLineType.CircleRight] = circleLine;
            segmentFrames[(int)JoinersLineType.LineHorizontal] = line;
            segmentFrames[(int)JoinersLineType.LineVertical] = line;
            segmentFrames[(int)JoinersLineType.CornerLeftUp] = corner;
            segmentFrames[(int)JoinersLineType.CornerLeftDown] = corner;
            segmentFrames[(int)JoinersLineType.CornerRightUp] = corner;
            segmentFrames[(int)JoinersLineType.CornerRightDown] = corner;
            segmentFrames[(int)JoinersLineType.PartialUp] = partial;
            segmentFrames[(int)JoinersLineType.PartialDown] = partial;
            segmentFrames[(int)JoinersLineType.PartialLeft] = partial;
            segmentFrames[(int)JoinersLineType.PartialRight] = partial;

            font = content.Load<SpriteFont>("Fonts\\TaptitudeZoomUI");
        }

        /// <summary>
        /// Until the view model is ready, draws a loading label and a progress bar instead of the
        /// board. The loot sprites are built on the first frame the board is drawn.
        /// </summary>
        protected override void DrawCore(DrawingContext context, ref Matrix global)
        {
            if (viewModel.IsReady)
            {
                DrawBackground(context, ref global);
                DrawGrid(context, ref global);
                DrawLines(context, ref global);
                DrawTouchCircle(context, ref global);

                EnsureLoot();
            }
            else
            {
                context.DrawText(font, "Loading...", new Vector2(-size.X / 2 + 100, -size.Y / 2 + 100), Color.White, ref global);

                // Progress bar
                var y = size.Y * 4 / 5;
                var offset = 75;
                context.DrawLine(new Vector2(offset, y), new Vector2(size.X - offset, y), Color.Gray, 9, ref global);
                // White fill inside the grey track, whose length is scaled by Progress. With
                // size.X 600 and offset 75 the track runs from 75 to 525, and a Progress of 1
                // fills from 76 to 524.
                context.DrawLine(new Vector2(offset + 1, y), new Vector2((size.X - 2 * offset - 2) * viewModel.Progress + offset + 1, y), Color.White, 7, ref global);
            }

            base.DrawCore(context, ref global);
        }

        /// <summary>
        /// Each cell gets a half-transparent black square, tinted three quarters of the way towards
        /// the chain colour once the chain has both anchors.
        /// </summary>
        private void DrawBackground(DrawingContext context, ref Matrix global)
        {
            for (int y = 0; y < viewModel.Height; y++)
            {
                for (int x = 0; x < viewModel.Width; x++)
                {
                    var color = Color.Black * 0.5f;
                    var chain = viewModel[x, y].Chain;

                    if (chain != null && chain.Anchor1 != null && chain.Anchor2 != null)
                    {
                        color = Color.Lerp(Color.Black, GetLineColor(chain.Value), 0.75f) * 0.5f;
                    }

                    var rect = GetCellRect(x, y);
                    context.DrawConvexPolygon(new[] { rect.Min, rect.UpperRight, rect.Max, rect.LowerLeft }, color, Color.Transparent, 0, false, ref global);
                }
            }
        }

        /// <summary>
        /// Runs once: creates one UpgradeLoot sprite at the centre of each loot endpoint's cell and
        /// scales it in proportion to the cell width.
        /// </summary>
        private void EnsureLoot()
        {
            if (_builtLoot)
                return;

            _builtLoot = true;

            foreach (var loot in viewModel.Loot)
            {
                var cellRect = GetCellRect(loot.Endpoint.Point.X, loot.Endpoint.Point.Y);
                var s = new UpgradeLoot(Screen, ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame).GetUpgrade(loot.LootName), this, cellRect.Center);
                s.Sprite.Scale = new Vector2(cellRect.Width / 96);
                Loot.Add(s);
            }
        }

        /// <summary>
        /// Draws a translucent circle 120 units wide at the touch point in the colour of the chain
        /// being entered, but only while a touch and an input chain both exist.
        /// </summary>
        private void DrawTouchCircle(DrawingContext context, ref Matrix global)
        {
            if (touchPoint.HasValue && viewModel.InputChain != null)
                DrawLineSegment(context, ref global, GetLineColor(viewModel.InputChain.Value) * 0.5f, new BoundingRect(touchPoint.Value - new Vector2(60, 60), touchPoint.Value + new Vector2(60, 60)), JoinersLineType.Circle);
        }

        /// <summary>
        /// Chooses a segment shape per cell from its position in its chain: a circle with a stub
        /// for endpoints, a partial line for a loose last point, and straight or corner pieces in
        /// between.
        /// </summary>
        private void DrawLines(DrawingContext context, ref Matrix global)
        {
            for (int y = 0; y < viewModel.Height; y++)
            {
                for (int x = 0; x < viewModel.Width; x++)
                {
                    var cellModel = viewModel[x, y];
                    // A chain value takes precedence over an endpoint value; cells that have
                    // neither are skipped.
                    var value = cellModel.Chain != null ? cellModel.Chain.Value : (cellModel.Endpoint != null ? cellModel.Endpoint.Value : -1);

                    if (value <= 0)
                        continue;

                    // A plain circle stays for a lone endpoint or a chain of one point.
                    JoinersLineType lineType = JoinersLineType.Circle;

                    if (cellModel.Chain != null && cellModel.Chain.Points.Count > 1)
                    {
                        var curPoint = cellModel.Chain.Points[cellModel.ChainIndex];

                        if (cellModel.Endpoint != null)
                        {
                            // An endpoint points its stub at its neighbour in the chain: index 1
                            // for the first point, otherwise the point before it.
                            var adjacentIndex = cellModel.ChainIndex == 0 ? 1 : cellModel.ChainIndex - 1;
                            var adjacentPoint = cellModel.Chain.Points[adjacentIndex];

                            if (adjacentPoint.X > curPoint.X)
                                lineType = JoinersLineType.CircleRight;
                            else if (adjacentPoint.X < curPoint.X)
                                lineType = JoinersLineType.CircleLeft;
                            else if (adjacentPoint.Y > curPoint.Y)
                                lineType = JoinersLineType.CircleDown;
                            else if (adjacentPoint.Y < curPoint.Y)
                                lineType = JoinersLineType.CircleUp;
                        }
                        else if (cellModel.ChainIndex == cellModel.Chain.Points.Count - 1)
                        {
                            // The last point of a chain that is not an endpoint is drawn as a half
                            // line running back towards the previous point.
                            var adjacentIndex = cellModel.ChainIndex - 1;
                            var adjacentPoint = cellModel.Chain.Points[adjacentIndex];

                            if (adjacentPoint.X > curPoint.X)
                                lineType = JoinersLineType.PartialRight;
                            else if (adjacentPoint.X < curPoint.X)
                                lineType = JoinersLineType.PartialLeft;
                            else if (adjacentPoint.Y > curPoint.Y)
                                lineType = JoinersLineType.PartialDown;
                            else if (adjacentPoint.Y < curPoint.Y)
                                lineType = JoinersLineType.PartialUp;
                        }
                        else
                        {

                            // Middle points use the previous and next points; y grows downwards,
                            // so a corner name lists the two sides it joins. For example, LeftDown
                            // joins the left and bottom edges whichever direction the chain runs.
                            var prevPoint = cellModel.Chain.Points[cellModel.ChainIndex - 1];
                            var nextPoint = cellModel.Chain.Points[cellModel.ChainIndex + 1];

                            // horizontal line
                            if ((prevPoint.X < curPoint.X && curPoint.X < nextPoint.X) || (prevPoint.X > curPoint.X && curPoint.X > nextPoint.X))
                            {
                                lineType = JoinersLineType.LineHorizontal;
                            }
                            // vertical line
                            else if ((prevPoint.Y < curPoint.Y && curPoint.Y < nextPoint.Y) || (prevPoint.Y > curPoint.Y && curPoint.Y > nextPoint.Y))
                            {
                                lineType = JoinersLineType.LineVertical;
                            }
                            // corners
                            else if ((prevPoint.X < curPoint.X && curPoint.Y < nextPoint.Y) || (prevPoint.Y > curPoint.Y && curPoint.X > nextPoint.X))
                            {
                                lineType = JoinersLineType.CornerLeftDown;
                            }
                            else if ((prevPoint.X < curPoint.X && curPoint.Y > nextPoint.Y) || (prevPoint.Y < curPoint.Y && curPoint.X > nextPoint.X))
                            {
                                lineType = JoinersLineType.CornerLeftUp;
                            }
                            else if ((prevPoint.X > curPoint.X && curPoint.Y < nextPoint.Y) || (prevPoint.Y > curPoint.Y && curPoint.X < nextPoint.X))
                            {
                                lineType = JoinersLineType.CornerRightDown;
                            }
                            else if ((prevPoint.X > curPoint.X && curPoint.Y > nextPoint.Y) || (prevPoint.Y < curPoint.Y && curPoint.X < nextPoint.X))
                            {
                                lineType = JoinersLineType.CornerRightUp;
                            }
                        }
                    }

                    DrawLineSegment(context, ref global, GetLineColor(value), GetCellRect(x, y), lineType);
                }
            }
        }

        /// <summary>
        /// Scales the texture to the cell width, rotates it by the type's quarter turns, then moves
        /// it to the cell centre before the global transform is applied.
        /// </summary>
        private void DrawLineSegment(DrawingContext context, ref Matrix global, Color color, BoundingRect rect, JoinersLineType linetype)
        {
            var frame = segmentFrames[(int)linetype];
            var rot = Matrix.CreateRotationZ(MathHelper.PiOver2 * segmentRotations[(int)linetype]);
            var ct = Matrix.CreateTranslation(rect.Center.X, rect.Center.Y, 0);
            var cs = Matrix.CreateScale(rect.Width / frame.SourceRect.Width);
            var trans = cs * rot * ct * global;
            context.Draw(ref frame, color, ref trans);
        }

        /// <summary>
        /// Splits size evenly by the board dimensions. On a 600x600 view of a 6x6 board, cell (2,3)
        /// spans (200,300) to (300,400).
        /// </summary>
        private BoundingRect GetCellRect(int x, int y)
        {
            var cellSize = new Vector2(size.X / viewModel.Width, size.Y / viewModel.Height);
            var point = new Vector2(x, y) * cellSize;
            var next = point + cellSize;

            return new BoundingRect(point, next);
        }

        /// <summary>
        /// Chain values start at 1, so value v uses colour slot v-1.
        /// </summary>
        private Color GetLineColor(int target)
        {
            return viewModel.LineColors[target - 1];
        }

        protected void DrawGrid(DrawingContext context, ref Matrix global)
        {
            // Grid has to look 1px ; if width is 2, it looks like 2px because half of it is in clipped zone (which means 1/4 below and 1/4 upside)
            var lineWidth = 2f;
            // The lines extend by half their width past each end so the border lines meet at the
            // corners.
            var offset = lineWidth / 2f;

            for (int i = 0; i <= viewModel.Height; i++)
            {
                var y = i * (size.Y / viewModel.Height);
                context.DrawLine(new Vector2(-offset, y), new Vector2(size.X + offset, y), Color.White, lineWidth, ref global);
            }

            for (int i = 0; i <= viewModel.Width; i++)
            {
                var x = i * (size.X / viewModel.Width);
                context.DrawLine(new Vector2(x, -offset), new Vector2(x, size.Y + offset), Color.White, lineWidth, ref global);
            }
        }

        public Vector2 Size
        {
            get
            {
                return size;
            }
        }

        /// <summary>
        /// Stores the touch relative to the view so the circle is drawn in local coordinates, then
        /// passes the touched cell to the view model and returns its answer.
        /// </summary>
        internal bool OnTouchBegin(Vector2 position)
        {
            touchPoint = position - this.Position;
            return viewModel.StartHandleInput(GetModelPoint(position));
        }

        internal bool OnTouchMove(Vector2 position)
        {
            touchPoint = position - this.Position;
            return viewModel.ContinueHandleInput(GetModelPoint(position));
        }

        internal bool OnTouchEnd(Vector2 position)
        {
            var result = viewModel.EndHandleInput(GetModelPoint(position));
            // Cleared after the view model has handled the release, which removes the touch
            // circle.
            touchPoint = null;
            return result;
        }

        /// <summary>
        /// Converts a screen position to a cell and clamps it to the board. With 100-unit cells,
        /// local x 250 gives column 2, and x -130 or x 700 on a 6-wide board clamp to 0 and 5.
        /// </summary>
        private JoinersPoint GetModelPoint(Vector2 position)
        {
            position -= this.Position;
            var cellSize = new Vector2(size.X / viewModel.Width, size.Y / viewModel.Height);
            return new JoinersPoint(Math.Max(0, Math.Min(viewModel.Width - 1, (int)(position.X / cellSize.X))), Math.Max(0, Math.Min(viewModel.Height - 1, (int)(position.Y / cellSize.Y))));
        }

        public TaptitudeGameScreen Screen { get; set; }
    }

    /// <summary>
    /// A fixed end of a chain: its chain value and its cell.
    /// </summary>
    public class JoinersEndpoint
    {
        public int Value;
        public JoinersPoint Point;
    }

    /// <summary>
    /// Chain drawn by the view. Points are in path order, so neighbouring indices are neighbouring
    /// cells, and DrawBackground treats a chain with both anchors set as connected.
    /// </summary>
    public class JoinersChain
    {
        public JoinersEndpoint Anchor1;
        public JoinersEndpoint Anchor2;
        public int Value;
        public List<JoinersPoint> Points = new List<JoinersPoint>();
    }

    /// <summary>
    /// What the view draws in one cell. ChainIndex is the cell's position in Chain.Points and is
    /// only used when Chain is set.
    /// </summary>
    public class JoinersCell
    {
        public JoinersEndpoint Endpoint;
        public JoinersChain Chain;
        public int ChainIndex;
    }

    /// <summary>
    /// Loot placed on an endpoint; LootName is the key EnsureLoot uses to look up the upgrade.
    /// </summary>
    public class JoinersLoot
    {
        public JoinersEndpoint Endpoint;
        public string LootName;
    }
}
