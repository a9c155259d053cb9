/*
 * Draws the title bar above the pages: a back button on the left and a row of page title labels on
 * the right. ZoomUI calls OnPagePushed and OnPagePopped after changing its stack, and they keep
 * labels for the current page (scale 0.55) and the one below it (scale 0.2), growing new labels
 * from scale 0 and shrinking dropped ones to 0 before removing them. _pageLabels maps each
 * labelled page to its label. Back touches arrive through BackTouchBegin, BackTouchCancel and
 * BackTouchEnd, and a completed press raises BackPressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace MiveNix.Layout
{
    public class ZoomUINavigation : Control
    {
        #region Construction
        private const int c_Height = 47;
        /// <summary>
        /// Target label scales for the current page and the page below it; dropped labels shrink to
        /// 0 instead.
        /// </summary>
        private static float s_CurrentPageScale = 0.55f;
        private static float s_PreviousPageScale = 0.2f;
        Image _backButton;
        bool _isShowingAd;
        /// <summary>
        /// Id of the touch pressing the back button, or -1 when none; BackTouchEnd fires only for
        /// the matching id.
        /// </summary>
        int _backTouchID = -1;
        /// <summary>
        /// Entries are removed as soon as a label starts shrinking, not when it leaves the row, so
        /// a page can get a new label while its old one is still animating out.
        /// </summary>
        Dictionary<Page, TextBlock> _pageLabels = new Dictionary<Page, TextBlock>();
        
        public EventHandler BackPressed;
        StackPanel _stackPanel;
        StackPanel _leftStack;

        public ZoomUINavigation(ScreenLayer layer, SpriteFont font)
            : base(layer)
        {
            Font = font;
            Height = c_Height;

            // set margin and alignment
            Margin = new Thickness(13, 5, 13, 0);
            VerticalAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            AlwaysClips = true;
            
            // Holds the page title labels, right-aligned by default; IsShowingAd moves it.
            _stackPanel = new StackPanel
                              {
                                  VerticalAlignment = VerticalAlignment.Bottom, 
                                  HorizontalAlignment = HorizontalAlignment.Right
                              };
            Children.Add(_stackPanel);

            _leftStack = new StackPanel 
                            { 
                                Orientation = Orientation.Horizontal, 
                                VerticalAlignment = VerticalAlignment.Bottom, 
                                HorizontalAlignment = HorizontalAlignment.Left 
                            };
            Children.Add(_leftStack);
            
            // Starts at height 0, so it takes no space until something animates its height.
            Image backArrow = new Image(new Frame(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("PageBackArrow")))
                                          {
                                              Height = 0,
                                              VerticalAlignment = VerticalAlignment.Bottom,
                                              HorizontalAlignment = HorizontalAlignment.Center,
                                              ShouldMaintainAspectRatio = true
                                          };
            
            _backButton = new Image(new Frame(layer.Screen.ScreenManager.Game.Content.Load<Texture2D>("back")))
                              {
                                  VerticalAlignment = VerticalAlignment.Bottom, 
                                  HorizontalAlignment = HorizontalAlignment.Center
                              };
            
            _leftStack.Children.Add(backArrow);
            _leftStack.Children.Add(_backButton);
        }

        /// <summary>
        /// Records the pressing touch and tints the button with pressColor.
        /// </summary>
        public void BackTouchBegin(int id, Color pressColor)
        {
            _backTouchID = id;
            _backButton.Color = pressColor;
        }

        /// <summary>
        /// Clears the press without raising BackPressed.
        /// </summary>
        public void BackTouchCancel(Color normalColor)
        {
            _backButton.Color = normalColor;
            _backTouchID = -1;
        }

        /// <summary>
        /// Raises BackPressed only for the touch recorded by BackTouchBegin; in every case the
        /// press is cleared and the colour restored.
        /// </summary>
        public void BackTouchEnd(int id, Color normalColor)
        {
            if (id == _backTouchID)
            {
                OnBackPressed(_backButton, EventArgs.Empty);
            }

            _backTouchID = -1;
            _backButton.Color = normalColor;
        }
        #endregion

        #region Properties
        public SpriteFont Font { get; private set; }
        
        public bool IsShowingAd
        {
            get { return _isShowingAd; }
            set
            {
                _isShowingAd = value;

                // With an ad showing, the label row is left-aligned and pulled 275 pixels left;
                // otherwise it returns to the right edge with no margin.
                if (_isShowingAd)
                {
                    _stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    _stackPanel.Margin = new Thickness(-275, 0, 0, 0);
                }
                else
                {
                    _stackPanel.HorizontalAlignment = HorizontalAlignment.Right;
                    _stackPanel.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }
        #endregion

        void OnBackPressed(object s, EventArgs e)
        {
            if (BackPressed != null)
            {
                BackPressed(s, e);
            }
        }

        //// called when a page has been pushed, oldPrevPage is the page 2 levels back (can be null), and oldPage which 
        //// is the page that was displaced from the top (can be null)
        internal void OnPagePushed(Page newPage, Page oldPrevPage, Page oldPage)
        {
            // The new label starts at scale 0 and grows to the current-page scale.
            TextBlock newPageLabel = new TextBlock(Font)
                                        {
                                            VerticalAlignment = VerticalAlignment.Bottom, 
                                            HorizontalAlignment = HorizontalAlignment.Right,
                                            Scale = new Vector2(0),
                                            Text = newPage.Text
                                        };
            _stackPanel.Children.Add(newPageLabel);
            _pageLabels.Add(newPage, newPageLabel);
            AnimateToCurrent(newPageLabel);
            // The new top page gets live layout, while the displaced page below is set to
            // StaticLayout and has its touches cancelled.
            newPage.StaticLayout = false;

            if (oldPrevPage != null)
            {
                // Only two labels are kept, so the page two levels back loses its label; the
                // dictionary indexer throws KeyNotFoundException if it has none.
                TextBlock oldPrevPageLabel = _pageLabels[oldPrevPage];
                AnimateToRemoved(oldPrevPageLabel, oldPrevPage);
            }

            if (oldPage != null)
            {
                oldPage.StaticLayout = true;
                oldPage.CancelTouch();
                TextBlock oldPageLabel = _pageLabels[oldPage];
                AnimateToPrevious(oldPageLabel);
            }
        }
        
        //// called when a page is popped of the top, newPrevPage is the page next down the stack, newPage is the page that was pushed down from the stack
        //// and oldPage is the page that is being popped off (now invisible)
        internal void OnPagePopped(Page newPage, Page newPrevPage, Page oldPage)
        {
            // A page that comes back one below the top gets a fresh label inserted at the front of
            // the row, since its old label was removed on an earlier push.
            if (newPrevPage != null)
            {
                TextBlock newPrevPageLabel = new TextBlock(Font)
                                                {
                                                    VerticalAlignment = VerticalAlignment.Bottom,
                                                    HorizontalAlignment = HorizontalAlignment.Right,
                                                    Scale = new Vector2(0),
                                                    Text = newPrevPage.Text
                                                };
                _stackPanel.Children.Insert(0, newPrevPageLabel);
                _pageLabels.Add(newPrevPage, newPrevPageLabel);
                AnimateToPrevious(newPrevPageLabel);
            }

            newPage.StaticLayout = false;

            if(oldPage != null)
            {
                oldPage.CancelTouch();
            }

            // The new top's label grows from 0.2 to 0.55 and the popped page's label shrinks away;
            // both lookups need existing entries.
            TextBlock newPageLabel = _pageLabels[newPage];
            AnimateToCurrent(newPageLabel);
            TextBlock oldPageLabel = _pageLabels[oldPage];
            AnimateToRemoved(oldPageLabel, oldPage);
        }

        /// <summary>
        /// Any position over the bar resolves to the parent ZoomUI, or null when the parent is not
        /// one.
        /// </summary>
        public override Control GetNearestControl(Vector2 positionContext)
        {
            return Parent as ZoomUI;
        }

        #region Stack Animation
        /// <summary>
        /// Bounces every image in the stack to height 33 over 0.75 seconds; the foreach cast throws
        /// InvalidCastException if a child is not an Image.
        /// </summary>
        void ShowStack(StackPanel stack)
        {
            foreach (Image image in stack.Children)
            {
                // A per-iteration local, so each Apply lambda sets the height of its own image.
                Image lamdasAreDumb = image;
                FloatFromToAnimation anim = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager) 
                { 
                    From = lamdasAreDumb.Height, 
                    To = 33,
                    Duration = .75f,
                    ProgressTransform = ProgressTransforms.Bounce,
                    Apply = v => lamdasAreDumb.Height = v
                };

                anim.Start();
            }
        }

        /// <summary>
        /// Counterpart of ShowStack: bounces each image down to height 0.
        /// </summary>
        void HideStack(StackPanel stack)
        {
            foreach (Image image in stack.Children)
            {
                Image lamdasAreDumb = image;
                FloatFromToAnimation anim = new FloatFromToAnimation(ScreenLayer.Screen.ClockManager)
                {
                    From = lamdasAreDumb.Height,
                    To = 0,
                    Duration = .75f,
                    ProgressTransform = ProgressTransforms.Bounce,
                    Apply = v => lamdasAreDumb.Height = v
                };
                anim.Start();
            }
        }

        /// <summary>
        /// The dictionary entry goes at once; the label leaves the row only when the shrink to
        /// scale 0 completes.
        /// </summary>
        private void AnimateToRemoved(TextBlock label, Page page)
        {
            _pageLabels.Remove(page);
            Vector2FromToAnimation scaleAnimation = new Vector2FromToAnimation(ScreenLayer.Screen.ClockManager)
                                                        {
                                                            From = label.Scale,
                                                            To = new Vector2(0),
                                                            Duration = 0.75f,
                                                            ProgressTransform = ProgressTransforms.Bounce,
                                                            Apply = v => label.Scale = v
                                                            
                                                        };
            scaleAnimation.Complete += (s, e) => _stackPanel.Children.Remove(label);
            scaleAnimation.Start();
        }

        /// <summary>
        /// Bounces the label from its current scale to the previous-page scale over 0.75 seconds.
        /// </summary>
        private void AnimateToPrevious(TextBlock label)
        {
            Vector2FromToAnimation scaleAnimation = new Vector2FromToAnimation(ScreenLayer.Screen.ClockManager)
                                                        {
                                                            From = label.Scale,
                                                            To = new Vector2(s_PreviousPageScale),
                                                            Duration = 0.75f,
                                                            ProgressTransform = ProgressTransforms.Bounce,
                                                            Apply = v => label.Scale = v

                                                        };
            scaleAnimation.Start();
        }

        /// <summary>
        /// Bounces the label from its current scale to the current-page scale over 0.75 seconds;
        /// new labels start this from 0.
        /// </summary>
        private void AnimateToCurrent(TextBlock label)
        {
            Vector2FromToAnimation scaleAnimation = new Vector2FromToAnimation(ScreenLayer.Screen.ClockManager)
                                                        {
                                                            From = label.Scale,
                                                            To = new Vector2(s_CurrentPageScale),
                                                            Duration = 0.75f,
                                                            ProgressTransform = ProgressTransforms.Bounce,
                                                            Apply = v => label.Scale = v

                                                        };
            scaleAnimation.Start();
        }
        #endregion
    }
}
