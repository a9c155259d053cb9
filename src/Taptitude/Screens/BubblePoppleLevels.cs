using System;
using System.Collections.Generic;
using Taptitude.Screens.Games.BubblePopple;

namespace Taptitude.Screens
{
    /// <summary>
    /// Bubble Popple's starting boards, in the form BubblePoppleScreen.loadLevel reads: row-major,
    /// 8 entries per row, 0 for empty and otherwise the bubble type plus one. Odd rows hold only 7
    /// bubbles, so their last entry stays 0. Later levels have more rows and more colours.
    /// </summary>
    public static class BubblePoppleLevels
    {
        private const int Width = 8;
        private const int LevelCount = 40;
        private static List<int[]> _levels;

        public static void GenerateLevels()
        {
            var random = new Random();
            _levels = new List<int[]>();
            for (int level = 0; level < LevelCount; level++)
            {
                int rows = Math.Min(4 + level / 4, 10);
                int colours = Math.Min(3 + level / 5, (int)Bubble.BubbleType.Count);
                var cells = new int[rows * Width];
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < (y % 2 == 0 ? Width : Width - 1); x++)
                    {
                        cells[y * Width + x] = random.Next(colours) + 1;
                    }
                }
                _levels.Add(cells);
            }
        }

        /// <summary>
        /// Levels past the table repeat its last board. A copy is returned, so the table is never
        /// changed by play.
        /// </summary>
        public static int[] GenerateLevel(int level)
        {
            return (int[])_levels[Math.Min(level, _levels.Count - 1)].Clone();
        }
    }
}
