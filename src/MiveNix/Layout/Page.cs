/*
 * Shows a vertical, scrollable list of groups inside a zoom UI. The constructor nests a vertical
 * StackPanel in a ScrollViewer, and scrolling comes from touch drags with flick momentum and
 * rubber-band overflow, the mouse wheel, a lazily built scroll bar, and animated scrolling that
 * follows keyboard or gamepad focus. OnAttached registers OnUpdate to run every frame: it
 * refreshes the scroll bar and then either applies momentum or samples flick speed, depending on
 * whether a touch is captured. Touch handlers share the flag, delta and velocity fields, so the
 * preview begin handler must reset them before move and end events read them. SubPageButton pushes
 * a child Page onto the zoom UI when pressed and animates its arrow while focused, and
 * TextFlowItem wraps a TextFlow as a list item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Layout;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveNix.Input;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Core;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;

namespace MiveNix.Layout
{
    public class Page : ZoomUIControl
    {
        /// <summary>
        /// The value -1 means no touch is captured. The first touch id seen in OnPreviewTouchBegin
        /// is kept until its end or CancelTouch, and many branches switch between momentum and
        /// direct drag on this value.
        /// </summary>
        int _touchID = -1;
        /// <summary>
        /// Set on every touch begin and cleared by TryFlick, so each touch can start at most one
        /// flick.
        /// </summary>
        bool _canFlick;
        /// <summary>
        /// Smoothed vertical drag speed in pixels per second, sampled in OnUpdate while a touch is
        /// held.
        /// </summary>
        float _flickVelocity;
        /// <summary>
        /// Vertical movement gathered between two updates, turned into a speed sample and then
        /// zeroed.
        /// </summary>
        float _flickDelta;

        StackPanel _groupStackPanel;
        ScrollViewer _scrollViewer;
        /// <summary>
        /// Momentum in pixels per second, applied only while no touch is captured.
        /// </summary>
        Vector2 _velocity;

        bool _stopUpdate;
        bool _scrollBarEnabled;
        /// <summary>
        /// Moves the scroll position toward _desiredScrollPos by at most 30 pixels per frame.
        /// </summary>
        bool _scrollToPoint;
        /// <summary>
        /// Jumps straight to _desiredScrollPos. It is set by the wheel or by grabbing the scroll
        /// thumb, and it overrides _scrollToPoint.
        /// </summary>
        bool _snapToScrollPoint;
        bool _touchScrolling;
        float _desiredScrollPos;
        /// <summary>
        /// Distance from the touch point to the thumb's center when the touch began, so grabbing
        /// the thumb off-center does not make it jump.
        /// </summary>
        float _thumbAnchorOffset;

        NineGridSprite _scrollBar;
        NineGridSprite _scrollThumb;

        Vector2 _lastTouchPos;
        float _moveDelta;
        /// <summary>
        /// Absolute drag distance that counts toward a flick. It is zeroed once 500 ms pass without
        /// movement, and TryFlick needs more than 35 here.
        /// </summary>
        float _moveDeltaHalfSecond;
        /// <summary>
        /// Milliseconds since the last touch move, because OnTouchMove resets it to zero.
        /// </summary>
        float _timeDelta;
        /// <summary>
        /// Set to -1 past the top, 1 past the bottom and 0 when within range, during momentum
        /// scrolling.
        /// </summary>
        int _overflowDirection;
        float _lastMouseScrollWheelValue;
        FloatFromToAnimation _desiredScrollYAnimation;

        public EventHandler OnFocus;

        /// <summary>
        /// While set, the next OnGotFocus only clears it. It is set just before HasFocus is
        /// assigned, so one call that follows, such as one that assignment may raise, is skipped.
        /// </summary>
        bool _ignoreNextGotFocusHack;

        public Page(ScreenLayer layer, string text)
            : base(layer)
        {
            Sprite.ViewportCullingEnabled = true;
            Text = text;
            _scrollViewer = new ScrollViewer { CanScrollHorizontal = false };
            _groupStackPanel = new StackPanel { Orientation = Orientation.Vertical };
            _scrollViewer.Children.Add(_groupStackPanel);
            Children.Add(_scrollViewer);
            // The scroll bar is only ever shown where the platform reports the touch feature.
            _scrollBarEnabled = ServiceCache<PlatformServices>.Get(layer.Screen.ScreenManager.Game).IsFeatureEnabled(PlatformFeatures.Touch);
        }

        public float ScrollOffsetY
        {
            get { return _scrollViewer.ScrollY; }
            set { _scrollViewer.ScrollY = value; }
        }

        /// <summary>
        /// Sets the back reference before adding the group. If the page already has focus, focus is
        /// routed again so that a first group can receive it when no item was focused before.
        /// </summary>
        public void AddGroup(Group g)
        {
            g.Page = this;
            _groupStackPanel.Children.Add(g);
            if (HasFocus)
            {
                OnGotFocus();
            }
        }

        public void RemoveGroup(Group g)
        {
            // Removing a group that is not on this page does nothing.
            if (_groupStackPanel.Children.Contains(g))
            {
                g.Page = null;
                _groupStackPanel.Children.Remove(g);
            }
        }

        /// <summary>
        /// Does nothing until the page belongs to a ZoomUI. The order is: raise OnFocus, run the
        /// base handling, then route focus to the last focused item or the first group.
        /// </summary>
        public override void OnGotFocus()
        {
            if (ZoomUI != null)
            {
                if (!_ignoreNextGotFocusHack)
                {
                    if (OnFocus != null)
                    {
                        OnFocus(this, EventArgs.Empty);
                    }
                    base.OnGotFocus();
                    RouteFocus();

                    // Outside keyboard navigation mode the page takes focus itself, guarded by the
                    // skip flag.
                    if (!ZoomUI.KeyboardNavigationMode)
                    {
                        _ignoreNextGotFocusHack = true;
                        HasFocus = true;
                    }
                }
                else
                {
                    _ignoreNextGotFocusHack = false;
                }
            }
        }

        protected internal override void OnAttached()
        {
            // Clears the stop flag so that a page attached again resumes scrolling. The callback
            // is registered on each attach.
            _stopUpdate = false;
            ScreenLayer.Screen.RegisterUpdateCallback(OnUpdate);
            base.OnAttached();
        }

        public event EventHandler NavigatedTo;
        public void OnNavigatedTo()
        {
            // Records the current wheel value so that wheel movement made before navigating here
            // is not read as a scroll on the first update.
            _lastMouseScrollWheelValue = ServiceCache<IInputManager>.Get(ScreenLayer.Screen.ScreenManager.Game).MouseState.ScrollWheelValue;
            if (NavigatedTo != null)
            {
                NavigatedTo(this, EventArgs.Empty);
            }
        }

        private bool OnUpdate(GameEngineTime gameTime)
        {
            // The scroll bar is refreshed even after detach, before the stop flag is checked.
            UpdateScrollBar();

            if (_stopUpdate)
            {
                return true;
            }
            if (_touchID == -1)
            {
                // Momentum step: the move is velocity times frame time, and then speed decays by
                // 10% per frame. For example, at 1000 px/s and 60 fps the content moves about 16.7
                // px and the speed becomes 900.
                HandleScrollDelta(_velocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                _velocity *= 0.9f;
                // Speeds under 0.2 px/s are zeroed so the decay ends.
                if (_velocity.Length() < 0.2f)
                {
                    _velocity = Vector2.Zero;
                }
            }
            else
            {
                double timeDelta = gameTime.ElapsedGameTime.TotalMilliseconds;
                _timeDelta += (float)timeDelta;
                if (_timeDelta > 500f)
                {
                    // Over half a second since last update.  Don't record fast swipe velocity
                    _moveDeltaHalfSecond = 0;
                }
                if (timeDelta > 0.0)
                {
                    // Speed sample in pixels per second, for example 10 px in 16 ms gives 625.
                    float flickVelocity = _flickDelta / (float)(timeDelta / 1000.0);
                    // Exponential smoothing with weight 0.45. Starting from 0, a 625 sample gives
                    // 281.25.
                    _flickVelocity += (flickVelocity - _flickVelocity) * 0.45f;
                    _flickDelta = 0f;
                }
            }
            // Returns false on every frame while the page is attached. After detach it returns
            // true instead.
            return false;
        }

        private void UpdateScrollBar()
        {
            MouseState m = ServiceCache<IInputManager>.Get(ScreenLayer.Screen.ScreenManager.Game).MouseState;
            // Converts the mouse position from screen space into layout space by inverting the
            // viewport matrix.
            Vector2 mousePos = Vector2.Transform(new Vector2(m.X, m.Y),
                    Matrix.Invert(ScreenLayer.Screen.ScreenManager.DrawingContext.ViewportMatrix));
            var boundingRect = Sprite.BoundingRectangle(1f);
            // Widens the hover area 30 pixels to the right, so the region beside the page's right
            // edge also counts as hovering.
            boundingRect.Width += 30;
            // The scroll bar shows only for the current page whose content is taller than its
            // viewport, and only while there is activity: momentum, wheel movement, a touch
            // scroll, keyboard mode or mouse hover.
            if (_scrollBarEnabled && ZoomUI != null && ZoomUI.CurrentPage == this && 
                _scrollViewer.ContentSize.Y > _scrollViewer.DesiredSize.Y &&
                (Math.Abs(_velocity.Y) > 0 || m.ScrollWheelValue != _lastMouseScrollWheelValue || _touchScrolling ||
                    ZoomUI.KeyboardNavigationMode || 
                    BoundingRect.ContainsPoint(boundingRect, mousePos - Sprite.GetRootPosition() - new Vector2(0, ScrollOffsetY))))
            {
                ShowScrollbar(true);
            }
            else
            {
                // It is not hidden while a touch is captured, so it stays visible during a drag.
                if (_touchID == -1)
                {
                    ShowScrollbar(false);
                }
            }
            if (m.ScrollWheelValue != _lastMouseScrollWheelValue)
            {
                // A wheel increase scrolls up by the same amount. For example, +120 sets the
                // target 120 pixels above the current offset, clamped to the range from 0 to
                // content height minus viewport height.
                var increment = m.ScrollWheelValue - _lastMouseScrollWheelValue;
                _scrollToPoint = true;
                _snapToScrollPoint = true;
                _desiredScrollPos = _scrollViewer.ScrollY - increment;
                _desiredScrollPos = Math.Max(0, Math.Min(_scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y, _desiredScrollPos));
            }

            // Snapping jumps at once. Otherwise the offset steps at most 30 px, so going from 100
            // toward 250 reaches 130 on this frame.
            if (_scrollToPoint || _snapToScrollPoint)
            {
                if (_snapToScrollPoint)
                {
                    ScrollOffsetY = _desiredScrollPos;
                }
                else
                {
                    float delta = Math.Min(30, Math.Abs(ScrollOffsetY - _desiredScrollPos));
                    if (ScrollOffsetY > _desiredScrollPos)
                    {
                        delta *= -1;
                    }
                    ScrollOffsetY += delta;
                }
                // The target flags are cleared only when no touch is held, so a held scroll bar
                // keeps tracking.
                if (_touchID == -1)
                {
                    _scrollToPoint = false;
                    _snapToScrollPoint = false;
                }
            }

            if (_scrollThumb != null && _scrollBar != null)
            {
                // Centers the thumb horizontally. It is placed vertically by the fraction of the
                // scroll range already scrolled, times the track's free space. For example, a bar
                // of 400, a thumb of 100 and an offset of 150 out of 600 gives y = 75.
                _scrollThumb.Position =
                    new Vector2((_scrollBar.Width - _scrollThumb.Width) / 2, 
                    Math.Min(_scrollBar.Height - _scrollThumb.Height,
                    Math.Max(0, (_scrollBar.Height - _scrollThumb.Height) * (ScrollOffsetY / (_scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y)))));
            }
            _lastMouseScrollWheelValue = m.ScrollWheelValue;
        }

        /// <summary>
        /// The bar and thumb are built once, on the first show after the viewer has a measured
        /// size. Hiding detaches them but keeps them for reuse.
        /// </summary>
        private void ShowScrollbar(bool show)
        {
            if (show)
            {
                if (_scrollBar == null)
                {
                    if (!float.IsNaN(_scrollViewer.DesiredSize.X) && !float.IsNaN(_scrollViewer.DesiredSize.Y))
                    {
                        float scrollBarWidth = 20;
                        float minThumbSize = 20;
                        float maxThumbSize = 400;

                        // The bar is as tall as the viewport and sits 2 pixels in from the
                        // ZoomUI's right edge. It is parented to the ZoomUI's sprite, not to this
                        // page.
                        _scrollBar = new NineGridSprite(ScreenLayer.Screen.Content.Load<Texture2D>("GroupItemBoth"), new Thickness(13))
                        {
                            Width = scrollBarWidth,
                            Height = _scrollViewer.DesiredSize.Y,
                            Position = new Vector2(ZoomUI.Sprite.Position.X + ZoomUI.DesiredSize.X - scrollBarWidth - 2, Sprite.GetRootPosition().Y - ZoomUI.Sprite.GetRootPosition().Y)
                        };
                        _scrollThumb = new NineGridSprite(ScreenLayer.Screen.Content.Load<Texture2D>("GroupItemBoth"), new Thickness(13))
                        {
                            Color = Color.Turquoise,
                            Width = scrollBarWidth - 3,
                            Height = Math.Min(maxThumbSize, Math.Max(minThumbSize, _scrollBar.Height - ((_scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y) / 4)))
                        };
                        _scrollBar.Children.Add(_scrollThumb);
                    }
                }
                if (_scrollBar != null && _scrollBar.Parent == null)
                {
                    ZoomUI.Sprite.Children.Add(_scrollBar);
                }
            }
            else
            {
                if (_scrollBar != null && _scrollBar.Parent != null)
                {
                    _scrollBar.Parent.Children.Remove(_scrollBar);
                }
            }
        }

        protected internal override void OnDetached()
        {
            // The update callback stays registered and from now on only refreshes the scroll bar.
            _stopUpdate = true;
            base.OnDetached();
        }

        private void RouteFocus()
        {
            if (LastFocusItem != null)
            {
                LastFocusItem.HasFocus = true;
            }
            else
            {
                if (_groupStackPanel.Children.Count > 0)
                {
                    ((Group)_groupStackPanel.Children[0]).RouteFocus();
                }
            }
        }

        public ZoomUI ZoomUI { get; internal set; }
        public override ZoomUIControl ColorParent { get { return ZoomUI; } }

        public string Text
        {
            get;
            private set;
        }

        public void OnItemGotFocus(ItemBase itemBase)
        {
            // Remembered so that RouteFocus can restore it when the page is focused again.
            LastFocusItem = itemBase;
            if (ZoomUI != null && ZoomUI.KeyboardNavigationMode)
            {
                // Layout has not update yet so item positions aren't calculated.  Need to update here 
                // so GetRootPosition is correct
                ScreenLayer.LayoutManager.Update(new GameEngineTime());

                var p1 = itemBase.TransformToAncestor(_groupStackPanel, Vector2.Zero);
                var p2 = itemBase.TransformToAncestor(_groupStackPanel, itemBase.DesiredSize);
                var br = new BoundingRect(p1, p2);

                var pageCenterOffset = _scrollViewer.DesiredSize / 2.0f;
                // Centers the item in the viewport within the valid range. For example, a center y
                // of 800 with a viewport of 600 gives 500, capped at 400 if the panel is 1000
                // tall.
                var desiredPos = Vector2.Max(Vector2.Zero, Vector2.Min(br.Center - pageCenterOffset, _groupStackPanel.DesiredSize - _scrollViewer.DesiredSize));

                var progressTransform = ProgressTransforms.Decelerate(3f);

                if (_desiredScrollYAnimation != null)
                {
                    // Stops any running scroll animation so two animations do not fight over
                    // ScrollY.
                    _desiredScrollYAnimation.Stop();
                }
                _desiredScrollYAnimation = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager)
                {
                    From = (float)Math.Round(_scrollViewer.ScrollY),
                    To = (float)Math.Round(desiredPos.Y),
                    Duration = 0.5,
                    ProgressTransform = progressTransform,
                    Apply = (v) =>
                    {
                        _scrollViewer.ScrollY = (float)v;
                    }
                };
                _desiredScrollYAnimation.Start();
            }
        }

        public void CancelTouch()
        {
            if (_touchID != -1)
            {
                // Releases the layout manager's capture for the held touch before forgetting it.
                ScreenLayer.LayoutManager.ClearCaptureControl(_touchID);
            }
            _touchID = -1;
        }

        /// <summary>
        /// Begin and repeat actions share one handler, so holding a direction keeps moving focus.
        /// </summary>
        public override bool OnBeginAction(InputMapper sender, ActionEventArgs e)
        {
            return OnAction(sender, e);
        }

        public override bool OnRepeatAction(InputMapper sender, ActionEventArgs e)
        {
            return OnAction(sender, e);
        }

        private void PlayItemSound()
        {
        }

        public ItemBase LastFocusItem
        {
            get;
            set;
        }

        public bool IgnoreInput { get; set; }

        /// <summary>
        /// Returns whether a scroll bar drag is active. A drag already under way stays pressed.
        /// Otherwise a hit on the bar starts stepping, and a hit on the thumb starts snapping.
        /// </summary>
        private bool HandleScrollbarInput(int id, Vector2 position)
        {
            bool pressed = false;
            if (_scrollBarEnabled && _scrollBar != null && _scrollThumb != null)
            {
                if (_scrollToPoint)
                {
                    pressed = true;
                }
                else if (_touchID == id && ZoomUI != null)
                {
                    Sprite s = ZoomUI.ScreenLayer.SpriteManager.Root.HitTestPoint(position);
                    if (s != null)
                    {
                        if (s == _scrollBar || s == _scrollThumb)
                        {
                            _scrollToPoint = true;
                            pressed = true;
                            _snapToScrollPoint = s == _scrollThumb;
                        }
                    }
                }
                if (pressed)
                {
                    float offset = _snapToScrollPoint ? _thumbAnchorOffset : 0;
                    // Maps the touch onto the track, less half the thumb and any grab offset, and
                    // then onto the scroll range. For example, a bar top at 0, a thumb of 100, a
                    // bar of 400, a range of 600 and y = 200 give (200 − 50) × 600 / 300 = 300.
                    _desiredScrollPos = ((position.Y - offset - _scrollBar.GetRootPosition().Y - (_scrollThumb.Height / 2)) * (_scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y)) / (_scrollBar.Height - _scrollThumb.Height);
                    _desiredScrollPos = Math.Max(0, Math.Min(_scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y, _desiredScrollPos));
                }
            }

            return _scrollToPoint;
        }

        /// <summary>
        /// Only the first touch is captured, but every touch begin resets drag and flick state.
        /// </summary>
        public override bool OnPreviewTouchBegin(int id, Vector2 position)
        {
            if (_touchID == -1)
            {
                _touchID = id;
            }
            _canFlick = true;
            _flickVelocity = 0;
            _flickDelta = 0;
            _velocity = Vector2.Zero;
            _lastTouchPos = position;
            _moveDelta = 0;
            _moveDeltaHalfSecond = 0;
            _timeDelta = 0;
            _touchScrolling = false;
            _snapToScrollPoint = false;
            _scrollToPoint = false;
            if (_scrollThumb != null)
            {
                // The grab offset must be computed before HandleScrollbarInput, which reads it.
                _thumbAnchorOffset = position.Y - (_scrollThumb.GetRootPosition().Y + (_scrollThumb.Height / 2));
            }
            HandleScrollbarInput(id, position);
            // Returns true only when the touch landed on the scroll bar or the thumb.
            return _snapToScrollPoint || _scrollToPoint;
        }

        public override bool OnPreviewTouchEnd(int id, Vector2 position)
        {
            // Only the captured touch ends the drag. Returning false lets other controls see the
            // event too.
            if (id == _touchID)
            {
                _touchID = -1;
                _scrollToPoint = false;
                _snapToScrollPoint = false;
                _touchScrolling = false;
            }
            return false;
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            if (ZoomUI != null && ZoomUI.IsPageActive(this))
            {
                // The preview end has already released the touch, so the flick velocity is handled
                // by OnUpdate's momentum branch.
                TryFlick();
                OnGotFocus();
            }
            return false;
        }

        public override bool OnTouchMove(int id, Vector2 position)
        {
            if (ZoomUI != null && ZoomUI.IsPageActive(this))
            {
                if (_touchID == id)
                {
                    // A scroll bar drag keeps mapping the finger to the bar, and any other drag
                    // moves the content.
                    if (_scrollToPoint)
                    {
                        HandleScrollbarInput(id, position);
                    }
                    else
                    {
                        Vector2 delta = (position - _lastTouchPos);
                        HandleScrollDelta(delta);
                        _lastTouchPos = position;
                        _flickDelta += delta.Y;
                        float deltaY = Math.Abs(delta.Y);
                        _moveDelta += deltaY;
                        _moveDeltaHalfSecond += deltaY;
                        _timeDelta = 0;
                        // After more than 60 px of total movement the drag counts as scrolling,
                        // which keeps the scroll bar visible, and the page takes focus.
                        if (_moveDelta > 60)
                        {
                            _touchScrolling = true;
                            OnGotFocus();
                        }
                    }
                }
                // Consumes every move while the page is active, even moves from other touch ids.
                return true;
            }
            else
            {
                return base.OnTouchMove(id, position);
            }
        }

        public override bool OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            // Swallows system flick gestures, because flicks come from the page's own speed
            // tracking.
            return true;
        }

        public void TryFlick()
        {
            if (!IgnoreInput && _canFlick)
            {
                // A flick needs no overflow, a smoothed speed over 100 px/s and more than 35 px of
                // recent movement. The speed is clamped to ±5000, so 7000 becomes 5000.
                if (_overflowDirection == 0 && Math.Abs(_flickVelocity) > 100f && Math.Abs(_moveDeltaHalfSecond) > 35)
                {
                    float yVelocity = _flickVelocity;
                    float maxVelocity = 5000f;
                    _velocity = new Vector2(0, Math.Max(-maxVelocity, Math.Min(maxVelocity, yVelocity)));
                }
            }
            _canFlick = false;
        }

        private void HandleScrollDelta(Vector2 delta)
        {
            // Proposed offset after the move, used to detect overflow before the move is applied.
            float scrollY = _scrollViewer.ScrollY - delta.Y;
            float maxScrollY = Math.Max(0, _scrollViewer.ContentSize.Y - _scrollViewer.DesiredSize.Y);

            // The direction is captured before this call changes it, so the return-to-edge check
            // below only acts on calls after the overflow started.
            int overflow = _overflowDirection;

            if (_touchID == -1)
            {
                // Without a touch, overshoot adds velocity back toward the edge in proportion to
                // it. For example, 20 px above the top adds −40, which raises ScrollY on later
                // frames.
                float sprint = 2f;

                if (scrollY < 0)
                {
                    float diff = -scrollY;
                    _velocity += new Vector2(0, -sprint * diff);
                    _overflowDirection = -1;
                }
                else if (scrollY > maxScrollY)
                {
                    float diff = scrollY - maxScrollY;
                    _velocity += new Vector2(0, sprint * diff);
                    _overflowDirection = 1;
                }
            }
            else
            {
                // Touch scrolling outside of bounds
                float overflowFadeDistance = 100;
                if (scrollY < 0)
                {
                    // During a drag, resistance grows linearly over 100 px, so an overshoot of 25
                    // scales the move by 0.75, and 100 or more stops it.
                    delta.Y = delta.Y * ((overflowFadeDistance - Math.Min(overflowFadeDistance, -scrollY)) / overflowFadeDistance);
                }
                else if (scrollY > maxScrollY)
                {
                    float diff = (scrollY - maxScrollY);
                    delta.Y = delta.Y * ((overflowFadeDistance - Math.Min(overflowFadeDistance, diff)) / overflowFadeDistance);
                }
            }
            _scrollViewer.ScrollY -= delta.Y;

            if (_touchID == -1)
            {
                // Once an overshoot has returned within range, the offset is pinned to the edge
                // and momentum stops.
                if (overflow == -1 && scrollY >= 0)
                {
                    _overflowDirection = 0;
                    _scrollViewer.ScrollY = 0;
                    _velocity = Vector2.Zero;
                }
                else if (overflow == 1 && scrollY <= maxScrollY)
                {
                    _overflowDirection = 0;
                    _scrollViewer.ScrollY = maxScrollY;
                    _velocity = Vector2.Zero;
                }
            }
        }

        private bool OnAction(InputMapper sender, ActionEventArgs e)
        {
            // Routes focus first so there is a focused item to move from.
            if (HasFocus)
            {
                RouteFocus();
            }
            var i = ScreenLayer.LayoutManager.FocusControl as ItemBase;
            if (i != null)
            {
                if (e.Action.Name == "DPadUp" || e.Action.Name == "LeftThumbstickUp")
                {
                    // A null neighbour is treated as the edge of the group, and focus then moves
                    // to the last item of the previous group.
                    var index = i.Group.IndexOfItem(i);
                    var previousItem = i.Group.ItemAtIndex(index - 1);
                    if (previousItem == null)
                    {
                        var groupIndex = IndexOfGroup(i.Group);
                        if (groupIndex > 0)
                        {
                            var previousGroup = GroupAtIndex(groupIndex - 1);
                            if (previousGroup != null && previousGroup.ItemCount > 0)
                            {
                                // An empty neighbouring group ends the move here, and the action
                                // falls through to the base handler.
                                previousGroup.ItemAtIndex(previousGroup.ItemCount - 1).HasFocus = true;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        previousItem.HasFocus = true;
                        PlayItemSound();
                        return true;
                    }
                }
                else if (e.Action.Name == "DPadDown" || e.Action.Name == "LeftThumbstickDown")
                {
                    var index = i.Group.IndexOfItem(i);
                    var nextItem = i.Group.ItemAtIndex(index + 1);
                    if (nextItem == null)
                    {
                        var groupIndex = IndexOfGroup(i.Group);
                        if (groupIndex < GroupCount - 1)
                        {
                            var nextGroup = GroupAtIndex(groupIndex + 1);
                            if (nextGroup != null && nextGroup.ItemCount > 0)
                            {
                                // Moving down past a group's last item focuses the first item of
                                // the next group.
                                nextGroup.ItemAtIndex(0).HasFocus = true;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        nextItem.HasFocus = true;
                        PlayItemSound();
                        return true;
                    }
                }
            }
            // Unhandled actions, repeats included, go to the base begin handler.
            return base.OnBeginAction(sender, e);
        }

        public int IndexOfGroup(Group g)
        {
            return _groupStackPanel.Children.IndexOf(g);
        }

        public Group GroupAtIndex(int i)
        {
            // Throws on an index out of range.
            return (Group)_groupStackPanel.Children[i];
        }

        public int GroupCount
        {
            get { return _groupStackPanel.Children.Count; }
        }
    }

    /// <summary>
    /// A list button that opens a child page. Pressing it pushes SubPage only while that page
    /// belongs to no ZoomUI, and the press sound depends on whether a SubPage is set.
    /// </summary>
    public class SubPageButton : ZoomUIButton
    {
        FloatFromToAnimation _arrowAnimation;

        public SubPageButton(ScreenLayer layer, string text, SpriteFont font)
            : base(layer, text, font)
        {
            _arrowImage.Frame = _arrowFrame;
        }

        protected override void OnPressed()
        {
            base.OnPressed();
            if (SubPage != null && SubPage.ZoomUI == null)
            {
                Group.Page.ZoomUI.PushPage(SubPage);
            }
        }

        protected override void PlayPressedSound()
        {
            if (SubPage != null)
            {
                ServiceCache<SoundManager>.Get(ScreenLayer.Screen.ScreenManager.Game).
                    PlayEffect("menuPage", SoundEffectPlayFlags.None);
            }
            else
            {
                ServiceCache<SoundManager>.Get(ScreenLayer.Screen.ScreenManager.Game).
                    PlayEffect("menuButton", SoundEffectPlayFlags.None);
            }
        }

        public override bool HasAction
        {
            get
            {
                // A sub page alone is enough to count as having an action.
                return SubPage != null || base.HasAction;
            }
        }

        public Page SubPage { get; set; }

        public override void OnGotFocus()
        {
            base.OnGotFocus();
            // Stops any earlier animation so repeated focus does not stack them.
            StopArrowAnimation();
            // The arrow nudges right by up to 5 px after a 0.75 s delay, over 0.5 s each way,
            // reversing and repeating int.MaxValue times until focus is lost.
            _arrowAnimation = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager)
                    {
                        From = 0,
                        To = 5,
                        BeginOffset = 0.75,
                        Duration = 0.5,
                        ProgressTransform = ProgressTransforms.Snake,
                        AutoReverse = true,
                        RepeatCount = int.MaxValue,
                        Apply = (v) =>
                        {
                            _arrowImage.Margin = new Thickness(0, 0, (float)v, 0);
                        }
                    };
            _arrowAnimation.Start();
        }

        private void StopArrowAnimation()
        {
            // Resets the margin so the arrow returns to its resting place.
            if (_arrowAnimation != null)
            {
                _arrowAnimation.Stop();
                _arrowAnimation = null;
                _arrowImage.Margin = new Thickness(0);
            }
        }

        public override void OnLostFocus()
        {
            base.OnLostFocus();
            StopArrowAnimation();
        }
    }

    public class TextFlowItem : ItemBase
    {
        /// <summary>
        /// Builds a TextFlow over the given XML content and adds it as the item's only child.
        /// </summary>
        public TextFlowItem(ScreenLayer layer, System.Xml.Linq.XElement content) : base(layer)
        {
            TextFlow = new TextFlow(layer.Screen.Content) { Content = content };
            Children.Add(TextFlow);
        }

        public TextFlow TextFlow { get; set; }
    }
}
