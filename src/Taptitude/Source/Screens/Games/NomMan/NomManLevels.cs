/*
 * Holds the Nom-Man maze layouts and the palette used to color them, all in static fields.
 * LoadContent fills both, so the level and color getters depend on it having run. Level 0 and blue
 * serve as the classic choices, while the random getters pick from all five mazes and all 21
 * colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Taptitude.Source.Screens.Games.NomMan
{
    public class NomManLevels
    {
        static int NUM_LEVELS = 5;
        public static char[][,] levelData = new char[NUM_LEVELS][,];
        static Random rng = new Random();

        /// <summary>
        /// Next(5) returns 0 to 4, so the classic maze can also come up here.
        /// </summary>
        public static char[,] GetRandomLevel()
        {
            return levelData[rng.Next(NUM_LEVELS)];
        }

        public static char[,] GetClassicLevel()
        {
            return levelData[0];
        }

        public static List<Color> Colors = new List<Color>();

        public static Color GetRandomColor()
        {
            return Colors[rng.Next(Colors.Count)];
        }

        public static Color GetClassicColor()
        {
            return Color.Blue;
        }

        public static void LoadContent(ContentManager content)
        {
            for (int n = 0; n < NUM_LEVELS; n++)
            {
                // Assets lvl0 to lvl4 are read as raw text streams and rewound to the start before
                // reading.
                Stream stream = content.Load<Stream>(string.Format("Levels\\NomMan\\lvl{0}", n));
                stream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(stream);

                // The grid is indexed [column, row], 28 columns by 31 rows, with each text line
                // one row and each character one cell. Reading stops at the first empty line or at
                // the end of the stream, and cells that are not written keep the default char.
                levelData[n] = new char[28, 31];
                string line = reader.ReadLine();
                int height = 0;
                while (line != null && line.Length > 0)
                {
                    for (int x = 0; x < line.Length; x++)
                    {
                        levelData[n][x, height] = line[x];
                    }
                    line = reader.ReadLine();
                    height++;
                }
            }

            // Blue is in this list too, so a random color can match the classic one.
            Colors.Add(Color.Blue);
            Colors.Add(Color.Plum);
            Colors.Add(Color.Orchid);
            Colors.Add(Color.OrangeRed);
            Colors.Add(Color.Maroon);
            Colors.Add(Color.Magenta);
            Colors.Add(Color.LimeGreen);
            Colors.Add(Color.Aquamarine);
            Colors.Add(Color.BlueViolet);
            Colors.Add(Color.Brown);
            Colors.Add(Color.Coral);
            Colors.Add(Color.CornflowerBlue);
            Colors.Add(Color.Crimson);
            Colors.Add(Color.Cyan);
            Colors.Add(Color.DeepPink);
            Colors.Add(Color.DeepSkyBlue);
            Colors.Add(Color.DodgerBlue);
            Colors.Add(Color.ForestGreen);
            Colors.Add(Color.Fuchsia);
            Colors.Add(Color.Green);
            Colors.Add(Color.Indigo);
        }
    }
}
