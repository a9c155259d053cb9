/*
 * Draws a vertically scrolling, wrapping wheel of item frames, each placed on a shared background
 * tile, and lets touch drags and flicks turn it. The position is ScrollOffset, measured in items
 * and wrapped to [0, Count). Its setter and the ItemBackground, Items and Distortion setters all
 * call RebuildChildren, which discards the tiles and lays out fresh ones from the centre outward,
 * shrinking each tile's height with its distance from the offset. Update, called by the owner with
 * elapsed time, applies flick velocity with dampening and then eases the wheel onto the nearest
 * whole item once it has nearly stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using MiveNix.Util;

namespace Taptitude.Screens
{
    using MiveNix.Layout;
    using MiveNix.Screens;

    public class Dial : Control
    {
        /// <summary>
        /// Parent of the item tiles. Each rebuild clears and refills it; it is kept apart from the
        /// fade overlays so those survive rebuilds.
        /// </summary>
        private Sprite _tileRoot;

        private bool _isDragging;

        private Frame _itemBackground;

        private IList<Frame> _items;

        /// <summary>
        /// _touchStartOffset is the offset when the drag began; _distortion sets how quickly tile
        /// heights fall off with distance from the centre.
        /// </summary>
        private float _touchStartOffset,
                      _scrollOffset,
                      _distortion;

        private Vector2 _touchStart;

        /// <summary>
        /// Velocity is in items per unit of the time passed to Update. ScrollDampening multiplies
        /// it on each Update, so a value below 1 makes it decay, and at its default of 0 the motion
        /// stops after a single step.
        /// </summary>
        public float ScrollVelocity { get; set; }
        public float ScrollDampening { get; set; }

        public Dial(ScreenLayer screenLayer, float width, float height)
            : base(screenLayer)
        {
            Width = width;
            Height = height;

            AlwaysClips = true;
            _distortion = 0.2f;

            _tileRoot = new Sprite();
            Sprite.Children.Add(_tileRoot);

            var sprite = new FrameSprite(new Frame(screenLayer.Screen.Content.Load<Texture2D>("Images\\dialFade"), Vector2.Zero));
            var frameSize = new Vector2(sprite.Frame.SourceRect.Width, sprite.Frame.SourceRect.Height);

            // Each fade overlay covers one third of the height: the texture is stretched to the
            // control width and to height / 3.
            float fade = 0.3333f;

            sprite.Scale = new Vector2(width / frameSize.X,
                height / frameSize.Y * fade);

            // A vertically flipped copy placed at y = height serves the bottom edge; both overlays
            // are added after _tileRoot in the child list.
            var downSprite = new FrameSprite(new Frame(screenLayer.Screen.Content.Load<Texture2D>("Images\\dialFade"), Vector2.Zero, SpriteEffects.FlipVertically));
            downSprite.Scale = new Vector2(width / frameSize.X,
                height / frameSize.Y * fade);
            downSprite.Position = new Vector2(0, height);

            Sprite.Children.Add(sprite);
            Sprite.Children.Add(downSprite);
        }

        public override bool OnTouchBegin(int id, Vector2 position)
        {
            _isDragging = true;
            _touchStart = position;
            // Keeps the offset at touch-down so moves are applied relative to the start rather
            // than accumulated frame by frame.
            _touchStartOffset = ScrollOffset;
            return true;
        }

        public override bool OnTouchMove(int id, Vector2 position)
        {
            if (_isDragging)
            {
                float delta = position.Y - _touchStart.Y;

                // Dragging down gives a positive delta and a smaller offset, because
                // ScaleTouchMovement negates it.
                ScrollOffset = _touchStartOffset + ScaleTouchMovement(delta);

                return true;
            }

            return false;
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            if (_isDragging == true)
            {
                _isDragging = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts pixels to items by dividing by the on-screen tile height, which is the
        /// background height scaled to the control width. E.g. a 200×100 background in a 400-wide
        /// dial is 200 px tall, so a 100 px downward drag becomes −0.5 items. Without a background
        /// texture it returns 0 and dragging does nothing.
        /// </summary>
        private float ScaleTouchMovement(float offset)
        {
            if (ItemBackground.Texture != null)
            {
                float backgroundHeight = ItemBackground.SourceRect.Height * Width / ItemBackground.SourceRect.Width;
                return offset / -backgroundHeight;
            }

            return 0;
        }

        public override bool OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            _isDragging = false;
            // The flick's Y delta is converted like a drag distance, so the velocity is in items;
            // Update then carries the motion on.
            ScrollVelocity = ScaleTouchMovement(delta.Y);
            return true;
        }

        #region Rebuilding
        private void RebuildChildren()
        {
            int builds = 0;
            _tileRoot.Children.Clear();

            // With nothing to show, the tile root is left empty.
            if (Items == null || Items.Count == 0 || ItemBackground.Texture == null)
                return;

            float i = ScrollOffset;
            var sprite = ResizeSprite(i);

            // Shifts the centre tile by the fraction past the nearest item: offset 2.3 rounds to
            // 2, so itemOffset is −0.3 and the tile moves up 0.3 of its height.
            float itemOffset = (float)Math.Round(i) - i;
            sprite.Position = new Vector2(Width / 2f, (Height / 2f) + (sprite.Frame.SourceRect.Height * sprite.Scale.Y * itemOffset));
            sprite.Attach(_tileRoot);
            builds++;

            // Half the centre tile's drawn height; up and down mark its top and bottom edges,
            // where the neighbouring tiles attach.
            float relativeHeight = sprite.Frame.SourceRect.Height * sprite.Scale.Y / 2f;

            float up = sprite.Position.Y - relativeHeight;
            float down = sprite.Position.Y + relativeHeight;

            // Fills upward from the centre tile until the top edge is covered or the tiles flatten to
            // nothing. Each tile's height
            // depends on its own distortion, so the positions add up tile by tile instead of using
            // a fixed step.
            while (up > 0)
            {
                i -= 1;
                sprite = ResizeSprite(i);
                // A zero-height tile would never move the edge, so the loop stops there.
                if (sprite.Scale.Y == 0)
                    break;
                sprite.Position = new Vector2(Width / 2f, up - (sprite.Frame.SourceRect.Height * sprite.Scale.Y / 2f));
                up -= sprite.Frame.SourceRect.Height * sprite.Scale.Y;
                sprite.Attach(_tileRoot);
                builds++;
            }

            //start down where the last one left off.
            up = down;
            //start in the middle.
            i = ScrollOffset;

            // Mirrors the upward fill, adding tiles below the centre until the bottom of the
            // control is covered or the tiles flatten to nothing.
            while (up < Height)
            {
                i += 1;
                sprite = ResizeSprite(i);
                if (sprite.Scale.Y == 0)
                    break;
                sprite.Position = new Vector2(Width / 2f, up + (sprite.Frame.SourceRect.Height * sprite.Scale.Y / 2f));
                up += sprite.Frame.SourceRect.Height * sprite.Scale.Y;
                sprite.Attach(_tileRoot);
                builds++;
            }
        }

        /// <summary>
        /// Builds the tile for the item nearest the offset and scales it: X to fill Width, and Y to
        /// the same factor times the distortion. The distortion uses the offset rounded half up, so
        /// with ScrollOffset 2.3 the tile built at 1.3 is judged at distance |2.3 − 1| = 1.3.
        /// </summary>
        private FrameSprite ResizeSprite(float offset)
        {
            int index = GetIndexFromOffset(offset);

            FrameSprite result = BuildSpriteForIndex(index);

            float width = result.Frame.SourceRect.Width;
            float height = result.Frame.SourceRect.Height;

            float xScale = Width / width;

            float distortion = GetDistortion((int)(offset + 0.5f));

            float yScale = xScale * distortion; //(orig height * scale) = currheight

            result.Scale = new Vector2(xScale, yScale);

            return result;
        }

        private FrameSprite BuildSpriteForIndex(int index)
        {
            FrameSprite result = new FrameSprite(ItemBackground);

            // Each item is scaled to 90% of the background's source width.
            float backgroundWidth = ItemBackground.SourceRect.Width * 0.9f;

            var item = _items[index];
            float itemScale = backgroundWidth / item.SourceRect.Width;

            result.Children.Add(new FrameSprite(item)
            {
                Scale = new Vector2(itemScale),
            });

            return result;
        }

        /// <summary>
        /// Gaussian falloff exp(−d · distance²) that gives 1 at the centre. With the default d of
        /// 0.2, distances 1, 2 and 3 give about 0.82, 0.45 and 0.17 of full height.
        /// </summary>
        private float GetDistortion(int itemOffset)
        {
            float distance = Math.Abs(ScrollOffset - itemOffset);

            return (float)Math.Exp(-_distortion * Math.Pow(distance, 2));
        }
        #endregion

        private int GetIndexFromOffset(float offset)
        {
            if (Items == null || Items.Count == 0)
                return 0;

            // Adding 0.5 before truncating picks the nearest item, and negative values are first
            // wrapped by whole turns. E.g. with 5 items, −1.3 becomes −0.8, then 4.2, giving index
            // 4; 4.6 becomes 5.1, which wraps to 0.
            float trueOffset = offset + 0.5f;

            while (trueOffset < 0)
                trueOffset += Items.Count;

            return ((int)trueOffset) % Items.Count;
        }

        public bool IsActive
        {
            get
            {
                // Reports motion while the velocity exceeds .01 or the offset sits more than .01
                // from a whole item.
                float delta = _scrollOffset - (float)Math.Round(_scrollOffset);

                return (ScrollVelocity > .01) || (Math.Abs(delta) > .01);
            }
        }

        public void Update(float time)
        {
            if (Math.Abs(ScrollVelocity) > .001)
            {
                // Goes through the setter so the offset wraps and the tiles rebuild.
                ScrollOffset += time * ScrollVelocity;
                ScrollVelocity *= ScrollDampening;
            }

            if (_isDragging == false)
            {
                // Snapping waits until the flick has nearly died and no drag is in progress.
                var isScrolled = Math.Abs(ScrollVelocity) < .01;

                float delta = _scrollOffset - (float)Math.Round(_scrollOffset);

                if (isScrolled && Math.Abs(delta) > .001)
                {
                    // Closes a fifth of the remaining gap per call: 2.7 has delta −0.3 and moves
                    // to 2.76. This writes the field directly, so no wrapping is applied here.
                    _scrollOffset -= delta / 5;
                    RebuildChildren();
                }
            }
        }

        #region public Properties
        public Frame ItemBackground
        {
            get { return _itemBackground; }
            set
            {
                _itemBackground = value;
                RebuildChildren();
            }
        }

        public IList<Frame> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RebuildChildren();
            }
        }

        public int SelectedIndex
        {
            // Derived from the offset, so it switches to the next item once the wheel is more than
            // halfway there.
            get { return GetIndexFromOffset(_scrollOffset); }
        }

        public float ScrollOffset
        {
            get { return _scrollOffset; }
            set
            {
                _scrollOffset = value;

                //only adjust and rebuild if the are items.
                if (Items != null && Items.Count > 0)
                {
                    // Keeps the offset in the range [0, Count). An empty list skips this step.
                    while (_scrollOffset < 0)
                        _scrollOffset += Items.Count;
                    // The modulo brings offsets at or above Count back into range; e.g. 5.4 with 5
                    // items becomes 0.4.
                    _scrollOffset %= Items.Count;

                    RebuildChildren();
                }
            }
        }

        public float Distortion
        {
            get { return _distortion; }
            set
            {
                _distortion = value;
                RebuildChildren();
            }
        }
        #endregion
    }
}
