/*
 * Splits a rectangle into columns and rows from size lists, where NaN marks a star entry that
 * shares the leftover space equally with other star entries. It returns the rectangle covered by a
 * cell or span, which can also be looked up by a name registered earlier. Segments are computed
 * once in the constructor, so a different rectangle or set of definitions needs a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix.Util;

namespace MiveNix.Layout
{
    /// <summary>
    /// This class helps calculate child element relative positions and sizes based on the rules specified by a Grid.
    /// </summary>
    public class GridHelper
    {
        private struct GridCell
        {
            public int column;
            public int row;
            public int columnSpan;
            public int rowSpan;
        }

        /// <summary>
        /// Offsets along one axis, relative to the grid's top-left corner rather than absolute
        /// positions.
        /// </summary>
        private struct GridSegment
        {
            public float start;
            public float end;
        }

        private BoundingRect _gridRect;
        private Dictionary<string, GridCell> _namedCells = new Dictionary<string, GridCell>();

        private List<GridSegment> _columnSegments;
        private List<GridSegment> _rowSegments;

        public GridHelper(float[] columnDefs, float[] rowDefs, BoundingRect gridRect)
        {
            _gridRect = gridRect;

            _columnSegments = GetSegmentsFromDefs(columnDefs, gridRect.Width);
            _rowSegments = GetSegmentsFromDefs(rowDefs, gridRect.Height);
        }

        /// <summary>
        /// Example: defs 100, NaN, NaN over length 300 give totalSpace 100, starCount 2 and
        /// starSpace 100, so the segments are 0-100, 100-200 and 200-300. If the fixed sizes exceed
        /// the length, spaceLeft clamps to zero, star segments get zero width and the fixed ones
        /// run past the end.
        /// </summary>
        private List<GridSegment> GetSegmentsFromDefs(float[] defs, float length)
        {
            List<GridSegment> segments = new List<GridSegment>(defs.Length);

            // find out how much total space there is
            float totalSpace = defs.Sum(d => float.IsNaN(d) ? 0 : d);
            int starCount = defs.Sum(d => float.IsNaN(d) ? 1 : 0);
            float spaceLeft = Math.Max(0, length - totalSpace);
            // Only read for NaN entries, so whenever it is used starCount is at least one.
            float starSpace = spaceLeft / starCount;

            float pos = 0;
            foreach (float def in defs)
            {
                float availableSpace = (float)def;
                if (float.IsNaN(availableSpace))
                {
                    availableSpace = starSpace;
                }
                
                float nextPos = pos + availableSpace;
                segments.Add(new GridSegment() { start = pos, end = nextPos });

                pos = nextPos;
            }

            return segments;
        }

        /// <summary>
        /// Makes it possible to ask for named cells
        /// </summary>
        public void NameCell(string name, int column, int row, int colSpan = 1, int rowSpan = 1)
        {
            // Reusing a name replaces the earlier cell.
            _namedCells[name] = new GridCell() { column = column, row = row, columnSpan = colSpan, rowSpan = rowSpan };
        }

        /// <summary>
        /// Return the bounds of the named cell
        /// </summary>
        public BoundingRect GetNamedCell(string name)
        {
            GridCell cell;
            if (_namedCells.TryGetValue(name, out cell))
            {
                return GetCell(cell.column, cell.row, cell.columnSpan, cell.rowSpan);
            }
            // Unknown names give BoundingRect.Empty.
            return BoundingRect.Empty;
        }

        /// <summary>
        /// Return the bounds of the specified cell
        /// </summary>
        public BoundingRect GetCell(int column, int row, int colSpan = 1, int rowSpan = 1)
        {
            Vector2 min = _gridRect.Min;
            BoundingRect result = BoundingRect.Empty;

            // Spans are cut off at the last row and column; a cell starting past them skips both
            // loops and returns BoundingRect.Empty.
            int rowMax = Math.Min(_rowSegments.Count, row + rowSpan);
            int colMax = Math.Min(_columnSegments.Count, column + colSpan);
            for (int r = row; r < rowMax; r++)
            {
                for (int c = column; c < colMax; c++)
                {
                    GridSegment colSegment = _columnSegments[c];
                    GridSegment rowSegment = _rowSegments[r];
                    result = BoundingRect.CreateMerged(
                        result,
                        new BoundingRect(min + new Vector2(colSegment.start, rowSegment.start), min + new Vector2(colSegment.end, rowSegment.end))
                    );
                }
            }

            return result;
        }
    }
}
