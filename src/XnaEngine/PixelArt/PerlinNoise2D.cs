/*
 * Fills a freq × freq grid with random values in [0, 1) and samples it with cosine-smoothed
 * bilinear interpolation, so results stay in that range. Cell indices wrap modulo the frequency,
 * so the noise tiles.
 */
using System;
using Microsoft.Xna.Framework;

namespace XNAEngine.PixelArt
{
    public class PerlinNoise2D
    {
        public float Amplitude
        {
            get { return amplitude; }
        }
        public int Frequency
        {
            get { return frequency; }
        }
        
        private double[,] noiseValues;
        private float amplitude = 1f;
        private int frequency = 1;

        /// <summary>
        /// The grid is filled from the caller's Random, so two generators given identically seeded
        /// Randoms produce equal grids.
        /// </summary>
        public PerlinNoise2D(int freq, float _amp, Random rand)
        {
            noiseValues = new double[freq, freq];
            amplitude = _amp;
            frequency = freq;
            for (int x = 0; x < freq; x++)
            {
                for (int y = 0; y < freq; y++)
                {
                    double value = rand.NextDouble();
                    noiseValues[x, y] = value;
                }
            }
        }

        // Bilinear interpolation
        public double getInterpolatedPoint(int _xa, int _xb, int _ya, int _yb, double x, double y)
        {
            // Corners wrap: with frequency 4, _xa 3 and _xb 4 read columns 3 and 0. x and y are
            // the fractions within the cell, from 0 to 1.
            double v1 = interpolate(noiseValues[_xa % Frequency, _ya % frequency], noiseValues[_xb % Frequency, _ya % frequency], x);
            double v2 = interpolate(noiseValues[_xa % Frequency, _yb % frequency], noiseValues[_xb % Frequency, _yb % frequency], x);
            return interpolate(v1, v2, y);
        }

        // Cosine interpolation function
        private double interpolate(double a, double b, double x)
        {
            // f goes from 0 at x = 0 to 1 at x = 1, is .5 at the midpoint, and has zero slope at
            // both ends.
            double ft = x * Math.PI;
            double f = (1 - Math.Cos(ft)) * .5;
            return (a * (1 - f) + b * f);
        }
    }
}
