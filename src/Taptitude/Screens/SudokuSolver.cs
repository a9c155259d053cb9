/*
 * Solves a 9x9 Sudoku by keeping, for every cell, a list of digits still possible there. Given
 * cells start as one digit and zero cells as 1 to 9. Reduce strips digits already fixed in a
 * cell's row, column or 3x3 block until nothing changes, and IsInvalid and IsUnique judge the
 * result. SudokuSolver.Solve reduces a copy, then branches with Expand when the grid is consistent
 * but unsettled, searching depth first and returning the first complete grid or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taptitude.Screens {
    public class SudokuSolution {

        /// <summary>
        /// Candidate digits per cell, indexed [row, column]; a count of one means the cell is
        /// fixed, and zero means a contradiction.
        /// </summary>
        List<int>[,] values;

        public SudokuSolution(int[,] values) {
            this.values = SudokuHelpers.Transform<int, List<int>>(values, v => v == 0 ? UnknownCell() : Singleton(v));
        }

        public SudokuSolution(SudokuSolution x) {
            // Copies every list so a child changed by Expand or Reduce leaves its parent's
            // candidates untouched.
            values = SudokuHelpers.Transform<List<int>, List<int>>(x.values, v => new List<int>(v));
        }

        public int[,] Data {
            // Takes the first candidate of each cell, so it is a real answer only once IsUnique
            // holds.
            get { return SudokuHelpers.Transform<List<int>, int>(values, v => v.First()); }
        }

        public bool IsInvalid {
            get {
                if (SudokuHelpers.Enumerate(values).Where(v => v.Count == 0).Count() > 0)
                    return true;
                for (int i = 0; i < 9; ++i) {
                    // Checks row i, column i and block i together; block i starts at row i / 3 * 3
                    // and column i % 3 * 3, so i = 5 covers rows 3 to 5 and columns 6 to 8.
                    if (HasDuplicates(SudokuHelpers.GetRow(values, i)) || HasDuplicates(SudokuHelpers.GetColumn(values, i))
                        || HasDuplicates(SudokuHelpers.Enumerate(SudokuHelpers.SubArray(values, i / 3 * 3, 3, i % 3 * 3, 3))))
                        return true;
                }
                return false;
            }
        }

        private static bool HasDuplicates(IEnumerable<List<int>> cells) {
            // Only fixed cells count, so two open cells sharing candidates are not a conflict.
            var singles = cells.Where(x => x.Count == 1).Select(x => x.First()).ToList();
            return singles.Distinct().Count() != singles.Count;
        }

        public bool IsUnique {
            get { return SudokuHelpers.Enumerate(values).Where(v => v.Count != 1).Count() == 0; }
        }

        public List<SudokuSolution> Expand() {
            // Picks the open cell with the fewest candidates to keep branching small; Solve calls
            // this only when some cell has more than one, which First needs.
            var i = SudokuHelpers.EnumerateBy(values,
                (s, r, c) => new { Count = s.Count, Row = r, Column = c }).Where(
                    x => x.Count > 1).OrderBy(x => x.Count).First();

            var children = new List<SudokuSolution>();

            foreach (var v in values[i.Row, i.Column]) {
                var child = new SudokuSolution(this);
                child.values[i.Row, i.Column] = Singleton(v);
                children.Add(child);
            }

            return children;
        }

        public void Reduce() {
            bool updated;
            do {
                // SolveCell reads the old values while the new grid is built, so digits fixed in
                // this pass prune other cells only in the next pass; the loop ends when a pass
                // changes nothing.
                var next = SudokuHelpers.Transformi<List<int>, List<int>>(values, (v, r, c) => v.Count > 1 ? SolveCell(r, c) : v);
                updated = !AreEqual(next, values);
                if (updated)
                    values = next;
            } while (updated);
        }

        private static bool AreEqual(List<int>[,] a, List<int>[,] b) {
            for (int i = 0; i < 9; ++i) {
                for (int j = 0; j < 9; ++j) {
                    // Compares candidate lists as sets in both directions, ignoring order.
                    if (a[i, j].Except(b[i, j]).Count() != 0 || b[i, j].Except(a[i, j]).Count() != 0) {
                        return false;
                    }
                }
            }
            return true;
        }

        private List<int> SolveCell(int r, int c) {
            var row = SelectRow(r);
            var column = SelectColumn(c);
            var block = SelectBlock(r, c);

            // The cell has several candidates here, so it is not in the fixed lists and cannot
            // exclude its own digits.
            var x = values[r, c].Where(v => !row.Contains(v)).Where(v => !column.Contains(v)).Where(v => !block.Contains(v));

            return new List<int>(x);
        }

        private List<int> SelectRow(int r) {
            return new List<int>(SudokuHelpers.GetRow(values, r).Where(x => x.Count == 1).Select(x => x.First()));
        }

        private List<int> SelectColumn(int c) {
            return new List<int>(SudokuHelpers.GetColumn(values, c).Where(x => x.Count == 1).Select(x => x.First()));
        }

        private List<int> SelectBlock(int cr, int cc) {
            var rs = cr / 3 * 3;
            var cs = cc / 3 * 3;

            List<int>[,] array = SudokuHelpers.SubArray(values, rs, 3, cs, 3);
            
            return new List<int>(SudokuHelpers.Enumerate(array).Where(x => x.Count == 1).Select(x => x.First()));
        }

        private static List<int> UnknownCell() {
            return new List<int>(new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9});
        }

        private static List<int> Singleton(int i) {
            var l = new List<int>();
            l.Add(i);
            return l;
        }
    }

    public class SudokuSolver {
        public static SudokuSolution Solve(SudokuSolution s) {
            var r = new SudokuSolution(s);
            r.Reduce();

            SudokuSolution solution = null;

            if (!r.IsInvalid) {

                if (r.IsUnique) {
                    solution = r;
                } else {
                    // Select is lazy, so children are solved one at a time and the search stops at
                    // the first non-null result; if every branch fails, FirstOrDefault gives null.
                    solution = r.Expand().Select(x => Solve(x)).SkipWhile(x => x == null).FirstOrDefault();
                }
            }

            return solution;
        }
    }
}
