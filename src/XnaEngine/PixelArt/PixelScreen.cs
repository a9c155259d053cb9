/*
 * Turns colour grids into textures and maps points between world, view-pixel and screen
 * coordinates. Each sprite method draws one shared pixel texture, stretched into ps by ps
 * rectangles, into a fresh render target. It then rebinds the target that was first bound before
 * and returns the new one, so every call yields its own texture. LoadContent has to run first,
 * because it provides the device, sprite batch and pixel texture those methods draw with. The
 * coordinate methods centre a width by height view on camera and scale it by size around Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Content;

namespace XNAEngine.PixelArt
{
    public class PixelScreen
    {
        /// <summary>
        /// The default anchor is (640, 360), the middle of a 1280x720 area; the view defaults to
        /// 160x90 cells.
        /// </summary>
        private Vector2 position = new Vector2(1280 / 2f, 720 / 2f);
        private int width = 160;
        private int height = 90;
        private Texture2D texture;
        private Random random;
        private RenderTarget2D spriteTarget;
        private SpriteBatch spriteBatch;
        private GraphicsDevice graphics;
        public bool IsUsingGraphics;
        /// <summary>
        /// Stays -1 until LoadContent copies size into it; Scale is size measured against this
        /// value.
        /// </summary>
        private int sampleSize = -1;
        private int size = 1;
        private float scale = 1.0f;
        protected bool usingLighting = true;
        private Vector2 camera = Vector2.Zero;

        public Texture2D Texture { get { return texture; } }
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        public int SampleSize { get { return sampleSize; } }
        public float Scale { get { return scale; } }
        public int Size
        {
            get { return size; }
            set
            {
                size = value;
                // Relies on LoadContent having set sampleSize; e.g. sampleSize 2 with Size set to
                // 6 gives Scale 3.
                scale = (float)size / (float)sampleSize;
            }
        }
        public int PixelSize { get { return texture.Width; } }
        public bool UseLighting
        {
            get { return usingLighting; }
            set { usingLighting = value; }
        }
        public Vector2 Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public void LoadContent(GraphicsDevice graphics, ContentManager Content, Texture2D pixelTexture)
        {
            // The null check on random lets only the first call take effect; later calls with
            // another device or texture change nothing.
            if (random == null)
            {
                this.random = new Random();
                this.texture = pixelTexture;
                this.camera = new Vector2(0, 0);

                this.graphics = graphics;
                this.spriteBatch = new SpriteBatch(graphics);

                // Freezes the current size as the reference, so Scale starts at exactly 1.
                sampleSize = size;
                scale = (float)size / (float)sampleSize;
            }
        }

        public Texture2D LoadPixelSprite(ColorArray pixelTexture, int? pixelSize, bool outline)
        {
            Texture2D result = LoadPixelSprite(pixelTexture, new Rectangle(0, 0, pixelTexture.Width, pixelTexture.Height), pixelSize, outline);
            return result;
        }

        public Texture2D LoadPixelSprite(ColorArray pixelTexture, Rectangle area, int? pixelSize, bool outline)
        {
            IsUsingGraphics = true;

            int x, y, ps;
            if (pixelSize.HasValue)
                ps = pixelSize.Value;
            else
                ps = this.size;

            // The outline adds one cell length to each side; e.g. a 12x12 area at ps 4 gives a
            // 52x52 target.
            int width = area.Width * ps;
            int height = area.Height * ps;
            if (outline)
            {
                width += ps;
                height += ps;
            }

            spriteTarget = CreateRenderTarget(width, height);
            RenderTarget2D lastTarget = null;
            // Only the first bound target is remembered, and only as a RenderTarget2D; if none is
            // bound, the later rebind with null selects the back buffer.
            RenderTargetBinding[] targets = graphics.GetRenderTargets();
            if (targets.Length > 0)
                lastTarget = targets[0].RenderTarget as RenderTarget2D;
            graphics.SetRenderTarget(spriteTarget);
            graphics.Clear(Color.Transparent);

            // Immediate sorting draws in call order, so the fill squares drawn later cover the
            // black outline squares.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            var colors = pixelTexture.Data;
            Color c;

            // Outlining.
            if (outline)
            {
                // Each opaque cell lays a black square twice the cell size at its unshifted
                // position, and the fill below sits ps/2 further in, leaving a ps/2 rim on every
                // side (2 pixels at ps 4).
                for (int i = 0; i < area.Width; i++)
                {
                    x = i * ps;
                    for (int j = 0; j < area.Height; j++)
                    {
                        y = j * ps;
                        // ColorArray data is read row by row, Width entries per row, offset by the
                        // area's top-left corner.
                        c = colors[area.X + i + (area.Y + j) * pixelTexture.Width];
                        if (c.A != 0)
                            spriteBatch.Draw(texture, new Rectangle(x, y, ps * 2, ps * 2), Color.Black);
                    }
                }
            }

            // Filling.
            for (int i = 0; i < area.Width; i++)
            {
                x = (outline ? (ps / 2) : 0) + i * ps;
                for (int j = 0; j < area.Height; j++)
                {
                    y = (outline ? (ps / 2) : 0) + j * ps;
                    c = colors[area.X + i + (area.Y + j) * pixelTexture.Width];
                    if (c.A != 0)
                        spriteBatch.Draw(texture, new Rectangle(x, y, ps, ps), c);
                }
            }

            spriteBatch.End();
            graphics.SetRenderTarget(lastTarget);

            IsUsingGraphics = false;
            return spriteTarget;
        }

        public Texture2D LoadPixelSprite(Color[,] colors, int? pixelSize, bool outline)
        {
            return LoadPixelSprite(colors, pixelSize, 1, outline);
        }

        public Texture2D LoadPixelSprite(Color[,] colors, int? pixelSize, int scale, bool outline)
        {
            // Values below 1 are raised to 1. Each cell becomes a scale by scale block of ps
            // squares, so a side is xs * ps * scale plus ps for the outline; e.g. 12 cells at ps 4
            // and scale 2 give 100 pixels.
            if (scale < 1)
                scale = 1;

            IsUsingGraphics = true;

            int x, y, ps;
            if (pixelSize.HasValue)
                ps = pixelSize.Value;
            else
                ps = this.size;

            int xs = colors.GetLength(0);
            int ys = colors.GetLength(1);

            int width = xs * ps * scale;
            int height = ys * ps * scale;
            if (outline)
            {
                width += ps;
                height += ps;
            }

            spriteTarget = CreateRenderTarget(width, height);
            RenderTarget2D lastTarget = null;
            RenderTargetBinding[] targets = graphics.GetRenderTargets();
            if (targets.Length > 0)
                lastTarget = targets[0].RenderTarget as RenderTarget2D;
            graphics.SetRenderTarget(spriteTarget);
            graphics.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            Color c;

            // Outlining.
            if (outline)
            {
                for (int i = 0; i < xs; i++)
                {
                    x = i * ps * scale;
                    for (int j = 0; j < ys; j++)
                    {
                        y = j * ps * scale;
                        c = colors[i, j];
                        if (c.A != 0)
                        {
                            for (int m = 0; m < scale; m++)
                            {
                                for (int n = 0; n < scale; n++)
                                {
                                    // Each sub-square gets its own double-size black square, so
                                    // the rim follows the outline of the enlarged block.
                                    int _x = (x + m * ps);
                                    int _y = (y + n * ps);
                                    spriteBatch.Draw(texture, new Rectangle(_x, _y, ps * 2, ps * 2), Color.Black);
                                }
                            }
                            
                        }
                    }
                }
            }

            // Filling.
            for (int i = 0; i < xs; i++)
            {
                x = i * ps * scale;
                for (int j = 0; j < ys; j++)
                {
                    y = j * ps * scale;
                    c = colors[i, j];
                    if (c.A != 0)
                    {
                        for (int m = 0; m < scale; m++)
                        {
                            for (int n = 0; n < scale; n++)
                            {
                                // The half-cell shift is applied only with outline, to sit
                                // centred inside the black rim.
                                int _x = (outline ? (ps / 2) : 0) + x + m * ps;
                                int _y = (outline ? (ps / 2) : 0) + y + n * ps;
                                spriteBatch.Draw(texture, new Rectangle(_x, _y, ps, ps), c);
                            }
                        }
                        
                    }
                }
            }

            spriteBatch.End();
            graphics.SetRenderTarget(lastTarget);

            IsUsingGraphics = false;
            return spriteTarget;
        }

        public Texture2D LoadPixelSprite(Texture2D existing, Color[,] colors, Rectangle rectangle, int? pixelSize)
        {
            IsUsingGraphics = true;

            int x, y, ps;
            if (pixelSize.HasValue)
                ps = pixelSize.Value;
            else
                ps = this.size;

            int xs = colors.GetLength(0);
            int ys = colors.GetLength(1);
            // No outline and no offset here: the target is exactly xs * ps by ys * ps.
            spriteTarget = CreateRenderTarget(xs * ps, ys * ps);
            RenderTarget2D lastTarget = null;
            RenderTargetBinding[] targets = graphics.GetRenderTargets();
            if (targets.Length > 0)
                lastTarget = targets[0].RenderTarget as RenderTarget2D;
            graphics.SetRenderTarget(spriteTarget);
            graphics.Clear(Color.Transparent);

            // Default Begin still draws in call order at End, so the cells land on top of
            // existing.
            spriteBatch.Begin();

            if (existing != null)
                spriteBatch.Draw(existing, Vector2.Zero, Color.White);

            Color c;
            // rectangle is in grid cells and indexes colors directly, so it must lie within the
            // array's bounds.
            for (int i = rectangle.Left; i < rectangle.Right; i++)
            {
                x = i * ps;
                for (int j = rectangle.Top; j < rectangle.Bottom; j++)
                {
                    y = j * ps;
                    c = colors[i, j];
                    if (c.A != 0)
                        spriteBatch.Draw(texture, new Rectangle(x, y, ps, ps), c);
                }
            }

            spriteBatch.End();
            graphics.SetRenderTarget(lastTarget);

            IsUsingGraphics = false;
            return spriteTarget;
        }

        protected void GetARGB(int color, out int a, out int r, out int g, out int b)
        {
            a = color >> 24;
            // r, g and b are masked before shifting, so each comes out in 0–255.
            r = (color & 0x00FF0000) >> 16;
            g = (color & 0x0000FF00) >> 8;
            b = (color & 0x000000FF);
        }

        protected int GetColorFromArgb(int a, int r, int g, int b)
        {
            // Each component is cut to its low 8 bits before packing, so out-of-range values wrap;
            // e.g. 256 becomes 0 and -1 becomes 255.
            int color = ((a & 0xFF) << 24) |
            ((r & 0xFF) << 16) |
            ((g & 0xFF) << 8) |
            ((b & 0xFF) << 0);
            return color;
        }

        public Texture2D LoadTileTexture(Color[,] colors, int? pixelSize, bool flipped)
        {
            Vector2 start = new Vector2(189, 173);
            // This clamps the shared scale field, not a local, so Scale stays at least 1 after the
            // call; that value sets how many times each cell repeats below.
            if (scale < 1.0f)
                scale = 1.0f;

            IsUsingGraphics = true;

            int x, y, ps;
            if (pixelSize.HasValue)
                ps = pixelSize.Value;
            else
                ps = this.size;

            int xs = colors.GetLength(0);
            int ys = colors.GetLength(1);

            // Centres the grid against (189, 173); e.g. a 12x12 grid at ps 8 gives start (46.5,
            // 38.5), which is cast below to (46, 38).
            start -= new Vector2(xs * ps, ys * ps);
            start /= 2;

            spriteTarget = CreateRenderTarget(173, 173);
            RenderTarget2D lastTarget = null;
            RenderTargetBinding[] targets = graphics.GetRenderTargets();
            if (targets.Length > 0)
                lastTarget = targets[0].RenderTarget as RenderTarget2D;
            graphics.SetRenderTarget(spriteTarget);
            graphics.Clear(Color.Transparent);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            Color c;

            // Filling.
            for (int i = 0; i < xs; i++)
            {
                x = (int)start.X + i * ps;
                for (int j = 0; j < ys; j++)
                {
                    y = (int)start.Y + j * ps;
                    c = colors[i, j];
                    if (c.A != 0)
                    {
                        for (int m = 0; m < scale; m++)
                        {
                            for (int n = 0; n < scale; n++)
                            {
                                // Axes are swapped: the grid's j runs across the 173x173 target
                                // and i runs down it. Without flipping, i is mirrored as 173 - x,
                                // so in the example above column 0 lands at 127 and later columns
                                // move up; with flipping it lands at 46 and moves down.
                                int ny = flipped ? x + m * ps : 173 - x + m * ps;
                                spriteBatch.Draw(texture, new Rectangle(y + n * ps, ny, ps, ps), c);
                            }
                        }
                    }
                }
            }

            spriteBatch.End();
            graphics.SetRenderTarget(lastTarget);

            IsUsingGraphics = false;
            return spriteTarget;
        }

        private RenderTarget2D CreateRenderTarget(int width, int height)
        {
            // A new target is made per call; the previous one in spriteTarget is only replaced in
            // that field, with no Dispose call here.
            return new RenderTarget2D(graphics, width, height);
        }

        public Vector2 WorldToPixels(Vector2 position)
        {
            // Uses integer halves of the view: with the default 160x90 view, a point equal to
            // camera maps to (80, 45).
            return position - camera + new Vector2(width / 2, height / 2);
        }

        public Vector2 WorldToScreen(Vector2 worldPosition)
        {
            // Translate world position to position in the texture whose center is the position of the screen.
            float localX = (worldPosition.X - camera.X + width / 2f);
            float localY = (worldPosition.Y - camera.Y + height / 2f);

            // Half the view in screen pixels; subtracting it from Position puts the camera point
            // exactly on Position. E.g. size 4, Position (640, 360), camera at origin: world (0,
            // 0) becomes local (80, 45), then 640 - 320 + 320 = 640 and 360 - 180 + 180 = 360.
            Vector2 center = new Vector2(width / 2f * size, height / 2f * size);

            // Apply default origin and scale.
            float screenX = position.X - center.X + (localX * size);
            float screenY = position.Y - center.Y + (localY * size);

            return new Vector2(screenX, screenY);
        }

        public Vector2 ScreenToWorld(Vector2 screenPosition)
        {
            Vector2 center = new Vector2(width / 2f * size, height / 2f * size);

            // Inversely apply default origin and scale.
            float localX = (screenPosition.X - position.X + center.X) / size;
            float localY = (screenPosition.Y - position.Y + center.Y) / size;

            // Translate world position to position in the texture whose center is the position of the screen.
            float worldX = localX - width / 2f + camera.X;
            float worldY = localY - height / 2f + camera.Y;

            return new Vector2(worldX, worldY);
        }
    }
}
