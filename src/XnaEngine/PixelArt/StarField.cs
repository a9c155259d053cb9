/*
 * Builds a seeded star field as two pixel grids. One is a background of white scaled by a
 * heightmap's alpha, with scattered stars. The other is a transparent grid that holds only the
 * stars. Construction computes the grids; GenerateSpaceTexture and GenerateStarTexture turn them
 * into textures. SpaceTexture and StarTexture stay null until those have run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNAEngine.PixelArt
{
    public class StarField
    {
        const double starDensity = 0.02;
        const float bumpiness = 0.7f;
        /// <summary>
        /// Shared across instances. The seedless constructor draws its seed from it, and init then
        /// replaces it with a generator on that seed, so the next seedless field draws from the
        /// previous field's generator.
        /// </summary>
        private static Random random = new Random();

        public int Seed
        {
            get { return seed; }
        }
        public Texture2D SpaceTexture
        {
            get { return texture; }
        }
        public Texture2D StarTexture
        {
            get { return whiteTexture; }
        }

        int seed;
        int width;
        int height;
        Color[,] colors;
        Color[,] whiteColors;

        Texture2D texture;
        Texture2D whiteTexture;
        PixelScreen _pixelScreen;

        public StarField(int width, int height, PixelScreen pixelScreen)
        {
            _pixelScreen = pixelScreen;
            init(width, height, random.Next());
        }
        public StarField(int width, int height, int seed, PixelScreen pixelScreen)
        {
            _pixelScreen = pixelScreen;
            init(width, height, seed);
        }
        private void init(int width, int height, int seed)
        {
            this.width = width;
            this.height = height;
            whiteColors = new Color[width, height];

            this.seed = seed;
            // Both the heightmap and every star decision draw from this seeded generator.
            random = new Random(seed);
            colors = Heightmap.generateByteArray(width, height, bumpiness, random);
            for (int x = 0; x < colors.GetLength(0); x++)
            {
                for (int y = 0; y < colors.GetLength(1); y++)
                {
                    whiteColors[x, y] = Color.Transparent;
                    // About 2% of pixels are candidates. Where the heightmap alpha exceeds 64,
                    // every candidate becomes a star, half white and half gray. Elsewhere only 4%
                    // become dark gray stars, about .08% of dim pixels. Every other pixel becomes
                    // background.
                    if (random.NextDouble() < starDensity)
                    {
                        // Varying star brightness & color
                        if (random.NextDouble() < (colors[x, y].A > 64 ? 1f : .04))
                        {
                            if (colors[x, y].A > 64)
                            {
                                if (random.NextDouble() < .5)
                                {
                                    // Pure white stars also go into whiteColors, like gray and
                                    // dark gray stars.
                                    colors[x, y] = Color.White;
                                    whiteColors[x, y] = Color.White;
                                }
                                else
                                {
                                    colors[x, y] = Color.Gray;
                                    whiteColors[x, y] = Color.Gray;
                                }
                            }
                            else
                            {
                                colors[x, y] = Color.DarkGray;
                                whiteColors[x, y] = Color.DarkGray;
                            }
                        }
                        else
                        {
                            // Background brightness follows the heightmap. Multiplying Color.White
                            // scales all four channels, so alpha 128 gives roughly half-bright,
                            // half-opaque white.
                            colors[x, y] = Color.White * (colors[x, y].A / 255f);
                        }
                    }
                    else
                    {
                        colors[x, y] = Color.White * (colors[x, y].A / 255f);
                    }
                }
            }
        }
        public void GenerateSpaceTexture(Rectangle area)
        {
            // The current texture is passed in, and the returned texture replaces it.
            texture = _pixelScreen.LoadPixelSprite(texture, colors, area, 8);
        }
        public void GenerateStarTexture(Rectangle area)
        {
            whiteTexture = _pixelScreen.LoadPixelSprite(whiteTexture, whiteColors, area, 8);
        }
    }
}
