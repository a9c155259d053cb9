using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Animation;
using MiveNix.Util;

namespace Taptitude.Screens {
    /// <summary>
    /// A 9x9 puzzle: a random solved grid with the given number of cells blanked. 0 is an empty
    /// cell. StartBoard keeps the givens; Board holds the player's entries too.
    /// </summary>
    public class SudokuBoard {
        ClockManager _clockManager;

        public SudokuBoard(ClockManager clockManager, int blanks) {
            _clockManager = clockManager;

            // A random first row always has a completion; the solver fills in the rest, and a grid
            // that does not come out solved is drawn again.
            do {
                var seed = new int[9, 9];
                var firstRow = Enumerable.Range(1, 9).OrderBy(v => MathUtil.RandomInt(0, 1000)).ToArray();
                for (int c = 0; c < 9; ++c)
                    seed[0, c] = firstRow[c];
                Solution = SudokuSolver.Solve(new SudokuSolution(seed)).Data;
                Board = (int[,])Solution.Clone();
            } while (!IsSolved());
            var cells = Enumerable.Range(0, 81).OrderBy(v => MathUtil.RandomInt(0, 1000)).Take(Math.Min(81, Math.Max(0, blanks)));
            foreach (var cell in cells)
                Board[cell / 9, cell % 9] = 0;
            StartBoard = (int[,])Board.Clone();
        }

        public int[,] Board { get; private set; }
        public int[,] StartBoard { get; private set; }
        public int[,] Solution { get; private set; }

        public void SetCell(int row, int column, int value) {
            // Givens never change.
            if (StartBoard[row, column] == 0)
                Board[row, column] = value;
        }

        /// <summary>True when value clashes with no other cell of its row, column or block.</summary>
        public bool IsValidCell(int row, int column, int value) {
            for (int i = 0; i < 9; ++i) {
                if (i != column && Board[row, i] == value) return false;
                if (i != row && Board[i, column] == value) return false;
            }
            int rs = row / 3 * 3, cs = column / 3 * 3;
            for (int r = rs; r < rs + 3; ++r)
                for (int c = cs; c < cs + 3; ++c)
                    if ((r != row || c != column) && Board[r, c] == value) return false;
            return true;
        }

        public bool IsSolved() {
            for (int r = 0; r < 9; ++r)
                for (int c = 0; c < 9; ++c)
                    if (Board[r, c] == 0 || !IsValidCell(r, c, Board[r, c])) return false;
            return true;
        }

        /// <summary>Digits 1..9 that the cell could take without a clash on the current board.</summary>
        public IEnumerable<int> PossibleValues(int row, int column) {
            return Enumerable.Range(1, 9).Where(v => IsValidCell(row, column, v));
        }
    }

    /// <summary>
    /// Grid helpers for SudokuSolution: map, walk and slice two-dimensional arrays.
    /// </summary>
    public static class SudokuHelpers {
        public static TOut[,] Transform<TIn, TOut>(TIn[,] source, Func<TIn, TOut> f) {
            return Transformi<TIn, TOut>(source, (v, r, c) => f(v));
        }

        public static TOut[,] Transformi<TIn, TOut>(TIn[,] source, Func<TIn, int, int, TOut> f) {
            var result = new TOut[source.GetLength(0), source.GetLength(1)];
            for (int r = 0; r < source.GetLength(0); ++r)
                for (int c = 0; c < source.GetLength(1); ++c)
                    result[r, c] = f(source[r, c], r, c);
            return result;
        }

        public static IEnumerable<T> Enumerate<T>(T[,] source) {
            return EnumerateBy(source, (v, r, c) => v);
        }

        public static IEnumerable<TOut> EnumerateBy<TIn, TOut>(TIn[,] source, Func<TIn, int, int, TOut> f) {
            for (int r = 0; r < source.GetLength(0); ++r)
                for (int c = 0; c < source.GetLength(1); ++c)
                    yield return f(source[r, c], r, c);
        }

        public static IEnumerable<T> GetRow<T>(T[,] source, int row) {
            for (int c = 0; c < source.GetLength(1); ++c)
                yield return source[row, c];
        }

        public static IEnumerable<T> GetColumn<T>(T[,] source, int column) {
            for (int r = 0; r < source.GetLength(0); ++r)
                yield return source[r, column];
        }

        public static T[,] SubArray<T>(T[,] source, int rowStart, int rowCount, int columnStart, int columnCount) {
            var result = new T[rowCount, columnCount];
            for (int r = 0; r < rowCount; ++r)
                for (int c = 0; c < columnCount; ++c)
                    result[r, c] = source[rowStart + r, columnStart + c];
            return result;
        }
    }
}
