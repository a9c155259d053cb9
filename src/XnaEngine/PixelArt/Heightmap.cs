/*
 * Builds a color grid by summing several noise layers of rising frequency, scaling the sum so its
 * peak is 1, and mapping each value to a color. The square overload uses three layers and the
 * rectangular one six. sumNoiseFunctions returns a flat row-major list (index y * width + x), and
 * createImageData reads it back into a Color[x, y] grid through getColor, which keeps only values
 * from 0.6 up, scaled by the bumpiness argument.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAEngine.PixelArt
{
    public static class Heightmap
    {
        public static Color[,] generateByteArray(int size, float bumpiness, Random rand)
        {
            List<PerlinNoise2D> noiseFunctions = new List<PerlinNoise2D>();
            noiseFunctions.Add(new PerlinNoise2D(4, 2, rand));
            noiseFunctions.Add(new PerlinNoise2D(12, .25f, rand));
            noiseFunctions.Add(new PerlinNoise2D(34, .0625f, rand));
            List<double> values = sumNoiseFunctions(size, size, noiseFunctions);

            return createImageData(size, values, bumpiness);
        }
        public static Color[,] generateByteArray(int width, int height, float bumpiness, Random rand)
        {
            List<PerlinNoise2D> noiseFunctions = new List<PerlinNoise2D>();
            noiseFunctions.Add(new PerlinNoise2D(4, 2, rand));
            noiseFunctions.Add(new PerlinNoise2D(8, .5f, rand));
            noiseFunctions.Add(new PerlinNoise2D(12, .25f, rand));
            noiseFunctions.Add(new PerlinNoise2D(26, .125f, rand));
            noiseFunctions.Add(new PerlinNoise2D(34, .0625f, rand));
            noiseFunctions.Add(new PerlinNoise2D(64, .0425f, rand));
            List<double> values = sumNoiseFunctions(width, height, noiseFunctions);

            return createImageData(width, height, values, bumpiness);
        }

        private static List<double> sumNoiseFunctions(int width, int height, List<PerlinNoise2D> noiseFunctions)
        {
            List<double> noise = new List<double>();
            for (int i = 0; i < width * height; i++)
            {
                noise.Add(0);
            }

            for (int k = 0; k < noiseFunctions.Count; k++)
            {
                // Pixels per noise cell on each axis; width 256 and Frequency 4 give 64, so pixel
                // 100 lies in cell 1 at fraction 0.5625.
                double interval_x = (float)width / noiseFunctions[k].Frequency;
                double interval_y = (float)height / noiseFunctions[k].Frequency;
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        int ax = (int)(i / interval_x);
                        int bx = ax + 1;
                        int ay = (int)(j / interval_y);
                        int by = ay + 1;
                        // Interpolates between lattice cells ax..bx and ay..by at the pixel's
                        // fractional offset, then weights the layer by its Amplitude.
                        double point = noiseFunctions[k].getInterpolatedPoint(ax, bx, ay, by, i / interval_x - ax, j / interval_y - ay);
                        noise[j * width + i] += point * noiseFunctions[k].Amplitude;
                    }
                }
            }

            // Dividing by the largest sum makes the peak exactly 1, matching getColor's 0.6 to 1
            // band.
            double max = getMax(noise);
            for (int j = 0; j < width * height; j++)
            {
                noise[j] /= max;
            }
            return noise;
        }

        /// <summary>
        /// Same as the rectangular overload with width equal to height.
        /// </summary>
        private static Color[,] createImageData(int size, List<double> values, float brightness)
        {
            Color[,] data = new Color[size, size];
            int c = 0;
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    c = i + j * size;
                    data[i, j] = getColor((float)values[c], brightness);
                }
            }
            return data;
        }

        private static Color[,] createImageData(int width, int height, List<double> values, float brightness)
        {
            Color[,] data = new Color[width, height];
            int c = 0;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    c = i + j * width;
                    data[i, j] = getColor((float)values[c], brightness);
                }
            }
            return data;
        }

        /// <summary>
        /// Below 0.6 is transparent; from 0.6 to 1 the color ramps linearly from transparent to
        /// white, then every channel is scaled by brightness. Example: 0.8 gives lerpBy 0.2 and
        /// weight 0.5, so each channel is 0.5 * brightness. Values outside [0, 1] miss both
        /// branches and leave vec all zero.
        /// </summary>
        private static Color getColor(float data, float brightness)
        {
            Vector4 vec = new Vector4();
            if (data >= 0 && data < .6f)
            {
                return Color.Transparent;
            }
            if (data >= .6f && data <= 1)
            {
                float lerpBy = data - .6f;
                vec = (1 - lerpBy / .4f) * Color.Transparent.ToVector4() + lerpBy / .4f * Color.White.ToVector4();
            }
           
            vec *= brightness;
            Color c = new Color(vec);

            return c;
        }

        /// <summary>
        /// Returns double.MinValue for an empty list.
        /// </summary>
        public static double getMax(List<double> DoubleCollection)
        {
            double maxValue = double.MinValue;
            double doubleValue;
            foreach (double doubleIterator in DoubleCollection)
            {
                doubleValue = (double)doubleIterator;
                if (doubleValue > maxValue)
                {
                    maxValue = doubleValue;
                }
            }
            return maxValue;
        }
    }
}
