/*
 * Draws one vertical column of blocks into its own off-screen texture and shows that texture as
 * the sprite's frame. UpdateRenderTarget redraws only when Dirty has been set or the stack's Ticks
 * value differs from the last one seen. A redraw walks the blocks from bottom to top, drawing side
 * faces and edge lines for each unit of height. Which faces and edges appear depends on the
 * neighbouring cells the world reports. The topmost block also gets a top face and upper edges,
 * and the finished texture is then installed as the base Frame.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using Isometric.Blocks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Isometric.View
{
    public class BlockStackSprite : FrameSprite
    {
        private BlockStack stack;
        private IsoContent IsoContent;
        private GraphicsDevice graphicsDevice;
        private SpriteBatch spriteBatch;
        private RenderTarget2D renderTarget;
        private Frame frame;
        /// <summary>
        /// Set through Dirty to force a redraw on the next UpdateRenderTarget call, and cleared
        /// once a redraw finishes.
        /// </summary>
        private bool dirty;

        public BlockStack Stack
        {
            get { return stack; }
        }

        public bool Dirty
        {
            get
            {
                return dirty;
            }
            set
            {
                dirty = value;
            }
        }

        /// <summary>
        /// The stack's Ticks value when the texture was last drawn; a different current value
        /// triggers a redraw.
        /// </summary>
        private int lastTicks;

        public BlockStackSprite(BlockStack stack, IsoContent content, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            IsoContent = content;
            // Recording the current Ticks here means that creating the sprite does not by itself
            // cause a redraw.
            this.lastTicks = stack.Ticks;
            this.stack = stack;
            this.graphicsDevice = graphicsDevice;
            this.spriteBatch = spriteBatch;
            this.frame = new Frame();
        }

        public void UpdateRenderTarget()
        {
            // Both tests are needed: Ticks changes come from the stack itself, while Dirty lets
            // outside code ask for a redraw.
            if (dirty || lastTicks != stack.Ticks)
            {
                lastTicks = stack.Ticks;

                // The old target is disposed and replaced rather than reused, because its height
                // depends on the current stack height.
                if (renderTarget != null)
                {
                    renderTarget.Dispose();
                    renderTarget = null;
                }

                // Every unit of stack height adds 8 pixels above a 64 pixel base, so a stack of
                // height 3 gets a 64 x 88 target.
                renderTarget = new RenderTarget2D(graphicsDevice, 64, stack.Height * 8 + 64);
                // The centre point sits horizontally centred and 32 pixels above the bottom edge;
                // for the 88 pixel example it is (32, 56).
                frame.CenterPoint = new Vector2(32, renderTarget.Height - 32);
                frame.SourceRect = new Rectangle(0, 0, renderTarget.Width, renderTarget.Height);
                graphicsDevice.SetRenderTarget(renderTarget);
                graphicsDevice.Clear(Color.Transparent);
                spriteBatch.Begin();

                // heightOffset counts units drawn so far from the stack's bottom and sets the
                // pixel position, while i is the absolute world level used for neighbour lookups.
                int heightOffset = 0;
                int i = stack.Z;
                for (Block b = stack.Bottom; b != null; b = b.Above)
                {
                    Block check;
                    Block check2;

                    Texture2D texture;

                    if (b.Type == Block.BlockType.Water)
                    {
                        texture = IsoContent.BlockTexture;
                    }
                    else
                    {
                        texture = IsoContent.BrickTexture;
                    }

                    Color color = IsoContent.TileColors[b.Type];

                    // The top block's colour is replaced when Ticks is 0 or more: 1 gives brown, 2
                    // light blue, 3 purple, and 0 or anything above 3 gives gold.
                    if (b.Above == null && stack.Ticks > -1)
                    {
                        if (stack.Ticks == 1)
                        {
                            color = Color.Brown;
                        }
                        else if (stack.Ticks == 2)
                        {
                            color = Color.LightBlue;
                        }
                        else if (stack.Ticks == 3)
                        {
                            color = Color.Purple;
                        }
                        else
                        {
                            color = Color.Gold;
                        }
                    }
                    for (int j = 0; j < b.Height; ++j)
                    {
                        // True when the absolute level is even, so the two surface variants
                        // alternate from one level to the next.
                        bool odd = (i + j) % 2 == 0;

                        // A face is drawn when the neighbouring cell at (X, Y+1) on this level is
                        // clear, or when this block is not transparent. A transparent block
                        // therefore hides faces that touch an occupied neighbour.
                        if (stack.Grid.World.IsClear(stack.X, stack.Y + 1, j + i) || !b.IsTransparent)
                        {
                            // Each unit is drawn 8 pixels above the one below it. For example, an
                            // 88 pixel target with heightOffset 1 and j 0 gives y = 88 - 8 - 32 =
                            // 48.
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), odd ? IsoContent.AltLeftSurface : IsoContent.LeftSurface, color, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        if (stack.Grid.World.IsClear(stack.X + 1, stack.Y, j + i) || !b.IsTransparent)
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), odd ? IsoContent.AltRightSurface : IsoContent.RightSurface, color, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        check = stack.Grid.World.GetBlock(stack.X, stack.Y + 1, j + i);
                        check2 = stack.Grid.World.GetBlock(stack.X + 1, stack.Y, j + i);

                        // The lower-left edge appears when the (X, Y+1) neighbour is a top on this
                        // level. On the stack's lowest unit it also appears when that neighbour is
                        // out of bounds, or is transparent while this block is not.
                        if (stack.Grid.World.IsTop(stack.X, stack.Y + 1, j + i) || (heightOffset == 0 && j == 0 && (stack.Grid.World.IsOutOfBounds(stack.X, stack.Y + 1) || 
                            (check != null && check.IsTransparent && !b.IsTransparent))))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), IsoContent.LowerLeftBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        // This mirrors the test above for the (X+1, Y) neighbour and the
                        // lower-right edge.
                        if (stack.Grid.World.IsTop(stack.X + 1, stack.Y, j + i) || (heightOffset == 0 && j == 0 && (stack.Grid.World.IsOutOfBounds(stack.X + 1, stack.Y) || 
                            (check2 != null && check2.IsTransparent && !b.IsTransparent))))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), IsoContent.LowerRightBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        check = stack.Grid.World.GetBlock(stack.X - 1, stack.Y, j + i);
                        check2 = stack.Grid.World.GetBlock(stack.X - 1, stack.Y + 1, j + i);
                        Block check3 = stack.Grid.World.GetBlock(stack.X, stack.Y + 1, j + i);

                        // The left edge needs an empty front-left cell, or a transparent one in
                        // front of an opaque block. It is then skipped only when the cell at (X-1,
                        // Y) has the same type and (X-1, Y+1) is empty.
                        if (check3 == null || ((!b.IsTransparent) && check3.IsTransparent))
                        {
                            if (check == null || check.Type != b.Type || check2 != null)
                            {
                                spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), IsoContent.LeftBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                            }
                        }

                        check = stack.Grid.World.GetBlock(stack.X, stack.Y - 1, j + i);
                        check2 = stack.Grid.World.GetBlock(stack.X + 1, stack.Y - 1, j + i);
                        check3 = stack.Grid.World.GetBlock(stack.X + 1, stack.Y, j + i);

                        // This mirrors the left-edge test using the (X, Y-1), (X+1, Y-1) and (X+1,
                        // Y) cells.
                        if (check3 == null || ((!b.IsTransparent) && check3.IsTransparent))
                        {
                            if (check == null || check.Type != b.Type || check2 != null)
                            {
                                spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), IsoContent.RightBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                            }
                        }

                        check = stack.Grid.World.GetBlock(stack.X + 1, stack.Y, j + i);
                        check2 = stack.Grid.World.GetBlock(stack.X, stack.Y + 1, j + i);

                        // The middle edge is drawn unless one of the two front neighbours has the
                        // same block type; an empty cell counts as a different type.
                        if (check == null || check.Type != b.Type)
                        {
                            if (check2 == null || check2.Type != b.Type)
                            {
                                spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset + j) * 8 - 32), IsoContent.MiddleBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                            }
                        }
                    }

                    // Both counters advance by the whole block, so the next block starts directly
                    // above this one.
                    i += b.Height;
                    heightOffset += b.Height;

                    // The top face is drawn at the already advanced heightOffset, one unit above
                    // the block's highest side unit. A selected block's top is tinted red.
                    if (b.Above == null)
                    {
                        // Unlike the side faces, this uses the parity of the level just above the
                        // block.
                        bool odd = (i % 2 != 0);
                        spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset) * 8 - 32), odd ? IsoContent.AltTopSurface : IsoContent.TopSurface, b.Selected ? Color.Red : color, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);

                        // Each upper edge is drawn where the neighbour on that side has no top at
                        // the level just above this block.
                        if (!stack.Grid.World.IsTop(stack.X - 1, stack.Y, i))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset) * 8 - 32), IsoContent.UpperLeftBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        if (!stack.Grid.World.IsTop(stack.X, stack.Y - 1, i))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset) * 8 - 32), IsoContent.UpperRightBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        if (!stack.Grid.World.IsTop(stack.X + 1, stack.Y, i))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset) * 8 - 32), IsoContent.MiddleRightBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }

                        if (!stack.Grid.World.IsTop(stack.X, stack.Y + 1, i))
                        {
                            spriteBatch.Draw(texture, new Vector2(32, renderTarget.Height - (heightOffset) * 8 - 32), IsoContent.MiddleLeftBorder, Color.White, 0, new Vector2(64, 64), 1, SpriteEffects.None, 0.9f);
                        }
                    }
                }

                // The batch is ended before the device goes back to its default target, so that
                // every draw lands in this texture.
                spriteBatch.End();
                graphicsDevice.SetRenderTarget(null);
                frame.Texture = renderTarget;
                base.Frame = frame;
                dirty = false;
            }
        }
    }
}
