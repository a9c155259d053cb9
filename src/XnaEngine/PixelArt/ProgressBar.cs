/*
 * Draws a pixel-art progress bar from slices of one texture, which LoadContent must load before
 * any draw call. Each slice is copied at its texture size, measured in blocks of pixelSize screen
 * pixels: a start cap, a background column per block, a fill column where filled, and an end cap.
 * Two percentages show at once: up to the smaller the bar uses color, between the two it uses
 * lightColor when truePerc is ahead and backColor when behind, and one edge slice marks where the
 * fill stops. DrawMiniProgress is a shorter variant with a thin fill strip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace XNAEngine.PixelArt
{
    public class ProgressBar
    {
        /// <summary>
        /// Screen pixels per block; every slice offset and size below is a multiple of it.
        /// </summary>
        static int pixelSize = 4;
        private static Texture2D progressBarTexture;

        public static void LoadContent(ContentManager Content)
        {
            progressBarTexture = Content.Load<Texture2D>("Images\\ParticleShooter\\progress");
        }

        /// <summary>
        /// Draws fully opaque by passing alpha 1.
        /// </summary>
        public static void DrawProgress(TimeSpan elapsedTime, SpriteBatch spriteBatch, Vector2 position, int width, int height, Color backColor, Color color, Color lightColor, float truePerc, float currPerc)
        {
            DrawProgress(elapsedTime, spriteBatch, position, width, height, backColor, color, lightColor, 1, truePerc, currPerc);
        }
        public static void DrawProgress(TimeSpan elapsedTime, SpriteBatch spriteBatch, Vector2 position, int width, int height, Color backColor, Color color, Color lightColor, float alpha, float truePerc, float currPerc)
        {
            if (width < 12)
            {
                width = 12;
            }
            // Middle column count: width 100 gives 25 - 5 = 20 columns, so caps and columns span
            // (3 + 20 + 3) * 4 = 104 pixels; widths under 24 give no columns, only the two caps.
            int pixWidth = width / pixelSize - 5;
            float min = (truePerc > currPerc) ? currPerc : truePerc;
            float max = (truePerc > currPerc) ? truePerc : currPerc;
            Color prgs = color;
            // Band color between the two percentages: lightColor while truePerc is at or ahead of
            // currPerc, backColor once it falls behind.
            Color cur = (truePerc >= currPerc) ? lightColor : backColor;


            // Truncated column counts; with 20 columns, truePerc 0.5 and currPerc 0.75 give 10 and
            // 15, so columns 0-9 use color, 10-14 backColor and column 15 the edge slice.
            int offset1 = (int)(min * pixWidth), offset2 = (int)(max * pixWidth);
            // Declared outside the loop so afterwards i is the column just past the last one,
            // where the end cap goes.
            int i = 0;

            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, 10 * pixelSize);

            //start
            spriteBatch.Draw(progressBarTexture,
                new Rectangle(rect.Left, rect.Top, 3 * pixelSize, 10 * pixelSize),
                new Rectangle(0, 0, 3 * pixelSize, 10 * pixelSize),
                Color.White * alpha);

            // Lets the edge slice appear only in the first column past the band; if the band
            // reaches the last column, no edge is drawn.
            bool skip = false;
            for (; i < pixWidth; i++)
            {
                //draw background
                spriteBatch.Draw(progressBarTexture,
                    new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, pixelSize, 10 * pixelSize),
                    new Rectangle(4 * pixelSize, 0, pixelSize, 10 * pixelSize),
                    Color.White * alpha);
                //draw moving block

                if (offset1 > i)
                {
                    spriteBatch.Draw(progressBarTexture,
                        new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, pixelSize, 10 * pixelSize),
                        new Rectangle(10 * pixelSize, 0, pixelSize, 10 * pixelSize),
                        prgs * alpha);
                }
                else if (offset2 > i)
                {
                    spriteBatch.Draw(progressBarTexture,
                        new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, pixelSize, 10 * pixelSize),
                        new Rectangle(10 * pixelSize, 0, pixelSize, 10 * pixelSize),
                        cur * alpha);
                }
                else
                {
                    if (!skip)
                    {
                        skip = true;
                        spriteBatch.Draw(progressBarTexture,
                            new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, pixelSize, 10 * pixelSize),
                            new Rectangle(11 * pixelSize, 0, pixelSize, 10 * pixelSize),
                            cur * alpha);
                    }
                }
            }
            //end
            spriteBatch.Draw(progressBarTexture,
                new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, 3 * pixelSize, 10 * pixelSize),
                new Rectangle(6 * pixelSize, 0, 3 * pixelSize, 10 * pixelSize),
                Color.White * alpha);
        }

        /// <summary>
        /// Same layout as DrawProgress but 5 blocks tall with a 2-block fill strip; flip true takes
        /// the texture's upper caps and background (rows 0-4) and puts the strip 3 blocks down,
        /// flip false takes the lower ones (rows 5-9) with the strip at the top.
        /// </summary>
        public static void DrawMiniProgress(TimeSpan elapsedTime, SpriteBatch spriteBatch, Vector2 position, int width, int height, Color backColor, Color color, Color lightColor, float alpha, float truePerc, float currPerc, bool flip)
        {
            if (width < 12)
            {
                width = 12;
            }
            int pixWidth = width / pixelSize - 5;
            float min = (truePerc > currPerc) ? currPerc : truePerc;
            float max = (truePerc > currPerc) ? truePerc : currPerc;
            Color prgs = color;
            Color cur = (truePerc >= currPerc) ? lightColor : backColor;


            int offset1 = (int)(min * pixWidth), offset2 = (int)(max * pixWidth);
            int i = 0;

            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, width, 4 * pixelSize);

            //start
            spriteBatch.Draw(progressBarTexture,
                new Rectangle(rect.Left, rect.Top, 3 * pixelSize, 5 * pixelSize),
                new Rectangle(0, (flip ? 0 : 5) * pixelSize, 3 * pixelSize, 5 * pixelSize),
                Color.White * alpha);

            bool skip = false;
            for (; i < pixWidth; i++)
            {
                //draw background
                spriteBatch.Draw(progressBarTexture,
                    new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, pixelSize, 5 * pixelSize),
                    new Rectangle(4 * pixelSize, (flip ? 0 : 5) * pixelSize, pixelSize, 5 * pixelSize),
                    Color.White * alpha);
                //draw moving block

                if (offset1 > i)
                {
                    // The strip always comes from texture rows 3-4, whatever flip is.
                    spriteBatch.Draw(progressBarTexture,
                        new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top + (flip ? 3 : 0) * pixelSize, pixelSize, 2 * pixelSize),
                        new Rectangle(10 * pixelSize, 3 * pixelSize, pixelSize, 2 * pixelSize),
                        prgs * alpha);
                }
                else if (offset2 > i)
                {
                    spriteBatch.Draw(progressBarTexture,
                        new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top + (flip ? 3 : 0) * pixelSize, pixelSize, 2 * pixelSize),
                        new Rectangle(10 * pixelSize, 3 * pixelSize, pixelSize, 2 * pixelSize),
                        cur * alpha);
                }
                else
                {
                    if (!skip)
                    {
                        skip = true;
                        spriteBatch.Draw(progressBarTexture,
                            new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top + (flip ? 3 : 0) * pixelSize, pixelSize, 2 * pixelSize),
                            new Rectangle(11 * pixelSize, 3 * pixelSize, pixelSize, 2 * pixelSize),
                            cur * alpha);
                    }
                }
            }
            //end
            spriteBatch.Draw(progressBarTexture,
                new Rectangle(rect.Left + 3 * pixelSize + i * pixelSize, rect.Top, 3 * pixelSize, 5 * pixelSize),
                new Rectangle(6 * pixelSize, (flip ? 0 : 5) * pixelSize, 3 * pixelSize, 5 * pixelSize),
                Color.White * alpha);
        }
    }
}
