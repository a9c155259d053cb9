/*
 * Hosts a stack of pages inside a bordered, horizontally scrolling strip, with a navigation bar on
 * top that shows page titles and a back button. PushPage and PopPage keep the page stack, the
 * children of the strip and the navigation labels in step; a popped page stays in the strip for
 * 0.75 seconds before RemovePendingPage drops it. When an item gains focus, OnItemGotFocus
 * animates the horizontal scroll to centre it, and while that slide runs the preview touch
 * handlers swallow input. Touches in the top-left back area drive the navigation's back button,
 * other captured touches go to the top page, and Back pops a page or raises ExitRequested when
 * only one remains.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class ZoomUI : ZoomUIControl
    {
        #region Construction
        /// <summary>
        /// Width and height of the back-button hit area, measured from LayoutOffset in the touch
        /// handlers; with offset (0,0) a touch at (124, 89) is inside and one at (125, 0) is not.
        /// </summary>
        const float c_backX = 125;
        const float c_backY = 90;
        /// <summary>
        /// Top of the stack is the current page; it matches the children of _pageStack except for a
        /// popped page still held in _pendingRemovePage.
        /// </summary>
        Stack<Page> _pages = new Stack<Page>();
        
        Border _border;
        ScrollViewer _scrollViewerPages;
        StackPanel _pageStack;
        ZoomUINavigation _navigation;
        ZoomUIParser _parser;
        /// <summary>
        /// A page already popped from _pages but left in _pageStack until its timer completes or
        /// the next push or pop calls RemovePendingPage.
        /// </summary>
        Page _pendingRemovePage;
        Timer _pendingRemoveTimer;
        /// <summary>
        /// Set when a touch begins inside the back area and cleared when it leaves that area or
        /// ends, so a release only counts as back if the touch started there and never left.
        /// </summary>
        bool _backTouchEngaged;
        /// <summary>
        /// Kept so a new focus target can reuse or stop the running slide, and so CanProcessTouch
        /// can tell whether a slide is in progress.
        /// </summary>
        FloatFromToAnimation _desiredScrollXAnimation;
        bool _isTrialMode;

        public ZoomUI(ScreenLayer layer, SpriteFont font)
            : base(layer)
        {
            Font = font;
            
            // The 71-pixel top inset of the nine-grid border leaves room for the navigation bar,
            // which is added as a sibling rather than inside the border.
            _border = new Border(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("ZoomUIBorderPhone"), new Thickness(13f, 71f, 13f, 13f));
            
            _scrollViewerPages = new ScrollViewer { CanScrollVertical = false };
            _pageStack = new StackPanel { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Orientation = Orientation.Horizontal };
            _scrollViewerPages.Children.Add(_pageStack);
            
            _border.Children.Add(_scrollViewerPages);

            Children.Add(_border);

            _navigation = new ZoomUINavigation(layer, Font);
            // The on-screen back button takes the same path as the Back input action.
            _navigation.BackPressed += (s, e) => HandleBackPressed();
            Children.Add(_navigation);
        }

        /// <summary>
        /// Adds or removes the navigation bar from Children; each branch checks the current parent,
        /// so setting the same value twice changes nothing.
        /// </summary>
        public bool ShowNavigation
        {
            get
            {
                return _navigation.Parent != null;
            }
            set
            {
                if (_navigation.Parent == null)
                {
                    if (value==true)
                    {
                        Children.Add(_navigation);
                    }
                }

                if (_navigation.Parent != null)
                {
                    if (value==false)
                    {
                        Children.Remove(_navigation);
                    }
                }
            }
        }
        #endregion

        #region Properties
        public SpriteFont Font { get; private set; }

        public bool IsShowingAd 
        {
            get { return _navigation.IsShowingAd; }
            set { _navigation.IsShowingAd = value; }
        }
        #endregion

        #region Page Management
        /// <summary>
        /// Reads the page two levels down (oldPrevPage) so the navigation can drop its label,
        /// flushes any pending removal, then shows the new page. Focus moves to the new page only
        /// if this control, or something inside the old top page, had it.
        /// </summary>
        public void PushPage(Page newPage)
        {
            Page oldPage = null;
            Page oldPrevPage = null;

            // Pop, Peek, Push reads the second entry and leaves the stack as it was; with a single
            // page oldPrevPage stays null.
            if(_pages.Count > 0)
            {
                oldPage = _pages.Pop();
                
                if(_pages.Count > 0)
                {
                    oldPrevPage = _pages.Peek();
                }
                
                _pages.Push(oldPage);
            }

            RemovePendingPage();
            newPage.ZoomUI = this;
            _pageStack.Children.Add(newPage);
            _pages.Push(newPage);
            _navigation.OnPagePushed(newPage, oldPrevPage, oldPage);
            newPage.OnNavigatedTo();

            if (HasFocus || ((oldPage != null) && (HasFocusWithin(oldPage))))
            {
                // OnGotFocus hands focus on to the new top page.
                OnGotFocus();
            }

        }
        
        /// <summary>
        /// An item counts through its group's page and a group through its own page; an item with
        /// no group falls through, and otherwise only the page itself matches.
        /// </summary>
        bool HasFocusWithin(Page p)
        {
            Control c = ScreenLayer.LayoutManager.FocusControl;
            ItemBase item = c as ItemBase;
            if (item != null)
            {
                if (item.Group != null)
                {
                    return item.Group.Page == p;
                }
            }
            Group group = c as Group;
            if (group != null)
            {
                return group.Page == p;
            }
            if (c == p)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null and does nothing when one page or none is stacked, so the root page is
        /// never popped. The popped page stays in the strip for 0.75 seconds, the same length as
        /// the scroll animation, before removal.
        /// </summary>
        public Page PopPage()
        {
            Page oldPage = null;
            if(_pages.Count > 1)
            {
                oldPage = _pages.Pop();
                oldPage.ZoomUI = null;
                
                // Drops any page still pending from an earlier pop before this one takes its
                // place, so at most one popped page lingers.
                RemovePendingPage();
                _pendingRemovePage = oldPage;
                _pendingRemoveTimer = new Timer(ScreenLayer.Screen.ClockManager) { Duration = 0.75f };
                _pendingRemoveTimer.Complete += (s, e) => RemovePendingPage();
                _pendingRemoveTimer.Start();

                // Same Pop/Peek/Push read as in PushPage; e.g. with pages A, B, C, popping C gives
                // newPage B and newPrevPage A.
                Page newPage = _pages.Peek();
                _pages.Pop();

                Page newPrevPage = null;
                
                if(_pages.Count > 0)
                {
                    newPrevPage = _pages.Peek();
                }
                
                _pages.Push(newPage);
                _navigation.OnPagePopped(newPage, newPrevPage, oldPage);
                newPage.OnNavigatedTo();

                if (HasFocus || ((oldPage != null) && (HasFocusWithin(oldPage))))
                {
                    OnGotFocus();
                }

            }

            return oldPage;
        }

        public Page CurrentPage
        {
            get 
            {
                // Stack.Peek throws InvalidOperationException when no page has been pushed.
                return _pages.Peek();
            }
        }

        public int PageCount
        {
            get
            {
                return _pages.Count;
            }
        }

        /// <summary>
        /// Does nothing when nothing is pending; both fields are cleared, so repeated calls are
        /// no-ops.
        /// </summary>
        void RemovePendingPage()
        {
            if (_pendingRemovePage != null)
            {
                _pageStack.Children.Remove(_pendingRemovePage);
                _pendingRemovePage = null;
            }
            if (_pendingRemoveTimer != null)
            {
                _pendingRemoveTimer.Stop();
                _pendingRemoveTimer = null;
            }
        }
        #endregion
        
        #region Overrides
        /// <summary>
        /// Passes focus on to the top page when one exists.
        /// </summary>
        public override void OnGotFocus()
        {
            base.OnGotFocus();
            if (_pages.Count > 0)
            {
                _pages.Peek().HasFocus = true;
            }
        }

        /// <summary>
        /// Snaps ScrollX to the running animation's target and stops it; with no animation it does
        /// nothing.
        /// </summary>
        public void FinishHorizontalScrollAnimation()
        {
            if (_desiredScrollXAnimation != null)
            {
                _scrollViewerPages.ScrollX = _desiredScrollXAnimation.To;
                _desiredScrollXAnimation.Stop();
            }
        }

        /// <summary>
        /// Scrolls the strip so the focused item is centred horizontally, clamped to the strip's
        /// scrollable range.
        /// </summary>
        public void OnItemGotFocus(ItemBase itemBase)
        {
            // A layout pass first, so the item's position and DesiredSize are current before they
            // are transformed.
            ScreenLayer.LayoutManager.Update(new GameEngineTime());

            var itemTopLeft = itemBase.TransformToAncestor(_pageStack, Vector2.Zero);
            var itemBottomRight = itemBase.TransformToAncestor(_pageStack, itemBase.DesiredSize);
            var itemRect = new BoundingRect(itemTopLeft, itemBottomRight);
            var halfSize = _scrollViewerPages.DesiredSize / 2;
            // Item centre minus half the viewport, clamped to [0, content - viewport]; e.g. centre
            // x 900, viewport 480, content 1440: 900 - 240 = 660, which lies under 960, so 660.
            var newScrollPosition  = Vector2.Max(Vector2.Zero, Vector2.Min(itemRect.Center - halfSize, _pageStack.DesiredSize - _scrollViewerPages.DesiredSize));

            bool alreadyAnimatingToDesiredValue = false;
            if (_desiredScrollXAnimation != null)
            {
                // Targets are compared after rounding, as the animation stores rounded values, so
                // focusing the same item again keeps the running slide instead of restarting it.
                if (_desiredScrollXAnimation.To == (float)Math.Round(newScrollPosition.X))
                {
                    alreadyAnimatingToDesiredValue = true;
                }
                else
                {
                    _desiredScrollXAnimation.Stop();
                }
            }

            Func<float, float> curve = ProgressTransforms.Decelerate(3f);

            if (!alreadyAnimatingToDesiredValue)
            {
                // Starts from the current rounded ScrollX, so an interrupted slide continues from
                // where it stopped.
                _desiredScrollXAnimation = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager) { From = (float)Math.Round(_scrollViewerPages.ScrollX), To = (float)Math.Round(newScrollPosition.X), Duration = 0.75, ProgressTransform = curve, Apply = v => _scrollViewerPages.ScrollX = v };
                _desiredScrollXAnimation.Start();
            }
        }

        /// <summary>
        /// Created on first use with the current IsTrialMode; later changes reach it through the
        /// IsTrialMode setter.
        /// </summary>
        public ZoomUIParser Parser
        {
            get
            {
                if (_parser == null)
                {
                    _parser = new ZoomUIParser(ScreenLayer, Font, IsTrialMode);
                }
                return _parser;
            }
        }

        public void PlayPageExitSound()
        {
            ServiceCache<SoundManager>.Get(base.ScreenLayer.Screen.ScreenManager.Game).PlayEffect("menuPageExit", SoundEffectPlayFlags.None);
        }

        /// <summary>
        /// False while a scroll animation is running. The preview handlers return its negation, so
        /// they swallow input during a slide and pass it on otherwise.
        /// </summary>
        private bool CanProcessTouch()
        {
            return !(_desiredScrollXAnimation != null && _desiredScrollXAnimation.State != ClockState.Stopped);
        }

        public bool KeyboardNavigationMode { get; set; }
        /// <summary>
        /// Any touch turns keyboard navigation mode off. With capture on this control the top page
        /// gets the preview; otherwise the touch is swallowed only while a slide runs.
        /// </summary>
        public override bool OnPreviewTouchBegin(int id, Microsoft.Xna.Framework.Vector2 position)
        {
            KeyboardNavigationMode = false;
            if (_pages.Count > 0 && base.ScreenLayer.LayoutManager.GetCaptureControl(id) == this)
            {
               return _pages.Peek().OnPreviewTouchBegin(id, position);
            }

            return !CanProcessTouch();
        }

        public override bool OnPreviewTouchEnd(int id, Microsoft.Xna.Framework.Vector2 position)
        {
            if (_pages.Count > 0 && base.ScreenLayer.LayoutManager.GetCaptureControl(id) == this)
            { 
                return _pages.Peek().OnPreviewTouchEnd(id, position);
            }

            return !CanProcessTouch();
        }

        public override bool OnPreviewVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return !CanProcessTouch();
        }

        public override bool OnPreviewFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return !CanProcessTouch();
        }

        /// <summary>
        /// A touch inside the back area only presses the button and returns false; otherwise a
        /// touch captured by this control goes to the top page.
        /// </summary>
        public override bool OnTouchBegin(int id, Vector2 position)
        {
            _backTouchEngaged = false;
            float x = base.LayoutOffset.X;
            float y = base.LayoutOffset.Y;

            if ((position.X >= x) && (position.Y >= y) && (position.X < (x + c_backX)) && (position.Y < (y + c_backY)))
            {
                this._backTouchEngaged = true;
                this._navigation.BackTouchBegin(id, base.SelectedColor);
            }
            else if ((this._pages.Count > 0) && (base.ScreenLayer.LayoutManager.GetCaptureControl(id) == this))
            {
                return this._pages.Peek().OnTouchBegin(id, position);
            }
            return false;


        }

        public override bool OnTouchMove(int id, Vector2 position)
        {
            float x = base.LayoutOffset.X;
            float y = base.LayoutOffset.Y;
            // Leaving the back area cancels the press and restores ItemColor; once cleared, the
            // touch cannot trigger back even if it returns to the area.
            if (this._backTouchEngaged && ((((position.X < x) || (position.Y < y)) || (position.X > (x + c_backX))) || (position.Y > (y + c_backY))))
            {
                this._backTouchEngaged = false;
                this._navigation.BackTouchCancel(base.ItemColor);
            }
            else if ((this._pages.Count > 0) && (base.ScreenLayer.LayoutManager.GetCaptureControl(id) == this))
            {
                return this._pages.Peek().OnTouchMove(id, position);
            }
            // Moves that fit neither case, including the move that cancels the press, go to the
            // base handler.
            return base.OnTouchMove(id, position);
        }

        public override bool OnTouchEnd(int id, Vector2 position)
        {
            float x = base.LayoutOffset.X;
            float y = base.LayoutOffset.Y;

            // A release inside the back area while engaged fires the button; BackTouchEnd also
            // checks the id recorded at BackTouchBegin.
            if ((this._backTouchEngaged && (position.X >= x)) && ((position.Y >= y) && (position.X < (x + c_backX))) && (position.Y < (y + c_backY)))
            {
                this._backTouchEngaged = false;
                this._navigation.BackTouchEnd(id, base.ItemColor);
            }
            else if ((this._pages.Count > 0) && (base.ScreenLayer.LayoutManager.GetCaptureControl(id) == this))
            {
                return this._pages.Peek().OnTouchEnd(id, position);
            }
            return false;


        }

        /// <summary>
        /// Drags and flicks are not handled by this control itself.
        /// </summary>
        public override bool OnVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public override bool OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            return false;
        }

        public override bool OnPreviewBeginAction(InputMapper sender, ActionEventArgs e)
        {

            // Only platforms that report keyboard support switch into keyboard navigation mode on
            // an action.
            if (ServiceCache<PlatformServices>.Get(ScreenLayer.Screen.ScreenManager.Game).IsFeatureEnabled(PlatformFeatures.Keyboard))
            {
                KeyboardNavigationMode = true;
            }
            return base.OnBeginAction(sender, e);
        }
        
        public override bool OnEndAction(InputMapper sender, ActionEventArgs e)
        {
            // The base handler runs first; a Back action is then always consumed here.
            var result = base.OnEndAction(sender, e);
            if (e.Action.Name == "Back")
            {
                HandleBackPressed();
                return true;
            }
            return result;
        }

        /// <summary>
        /// Plays the exit sound in both cases; pops when more than one page is stacked, otherwise
        /// asks the owner to exit.
        /// </summary>
        public void HandleBackPressed()
        {
            PlayPageExitSound();

            if (this._pages.Count > 1)
            {
                PopPage();
            }
            else
            {
                OnExitRequested();
            }
        }

        public void Close()
        {
            PlayPageExitSound();

            OnExitRequested();
        }


        #endregion

        /// <summary>
        /// Gives every page in the strip the border's inner width; if any width changed it measures
        /// again so the new widths count, recursing until no width changes.
        /// </summary>
        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            Vector2 desired = base.MeasureCore(availableSize);
            bool loop = false;
            // Border width less twice the nine-grid sprite's left inset; with the 13-pixel inset
            // set in the constructor, a 480-wide border gives 454.
            float desiredWidth = _border.DesiredSize.X - ((_border.Sprite as NineGridSprite).Thickness.Left + (_border.Sprite as NineGridSprite).Thickness.Left);
            for (int i = 0, n = _pageStack.Children.Count; i < n; i++) 
            {
                var page = _pageStack.Children[i];
                if (page.Width != desiredWidth)
                {
                    loop = true;
                    page.Width = desiredWidth;
                }
            }
            if (loop)
            {
                desired = MeasureCore(availableSize);
            }
            return desired;
        }

        public event EventHandler ExitRequested;
        protected void OnExitRequested()
        {
            if (ExitRequested != null)
            {
                ExitRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting also creates the parser if needed, through Parser, and passes the value on to
        /// it.
        /// </summary>
        public bool IsTrialMode
        {
            get
            {
                return _isTrialMode;
            }
            set
            {
                _isTrialMode = value;
                Parser.IsTrialMode = value;
            }
        }

        internal bool IsPageActive(Page page)
        {
            // Stack.Peek throws when no page has been pushed.
            return object.ReferenceEquals(page, _pages.Peek());
        }
    }
}
