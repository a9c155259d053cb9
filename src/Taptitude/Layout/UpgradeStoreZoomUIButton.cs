/*
 * Builds a store entry with a title and up to three cost rows (stars, credits, coins), each an
 * icon plus an "x N" count. It also has a right-aligned panel of status icons and may show a
 * quantity line or an On/Off label. The two shorter constructors chain into the full one, passing
 * zero counts and hidden rows for what they leave out. A count stays fixed unless a binder is
 * supplied or the count is -1; then every MeasureCore pass rewrites the text from the binder, the
 * upgrade inventory service or the store service, and colours unaffordable costs red unless
 * IgnoreCostColor is set.
 */
using System;
using System.Collections.Generic;
using MiveNix.Screens;
using MiveNix.Layout;
using MiveNix.Graphics;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Taptitude.Upgrades;
using MiveNix.Core;

namespace Taptitude.Layout
{
    public class UpgradeStoreZoomUIButton : TwoRowSubPageButton
    {
        /// <summary>
        /// optional bound values for coins and credits.  these override the static counts.
        /// use for boosters that are persisted in the service.
        /// </summary>
        private Func<int> _creditBind;
        private Func<int> _coinBind;

        private StackPanel _coinStack;
        private StackPanel _creditStack;
        private StackPanel _starStack;
        private TextBlock _quantityText;
        /// <summary>
        /// Number of pooled status images currently shown, which is also the index of the next one
        /// AddStatus hands out.
        /// </summary>
        private int _numStatusUsed;
        private TextBlock _onOff;

        public event EventHandler EnabledStateChanged;
        /// <summary>
        /// Coin cost given at construction. A value of -1 makes MeasureCore show the player's coin
        /// total instead of a price.
        /// </summary>
        private int _coinCount;
        /// <summary>
        /// Credit cost given at construction. A value of -1 makes MeasureCore show the store's
        /// credit balance instead of a price.
        /// </summary>
        private int _creditCount;
        /// <summary>
        /// Size of the status image pool, fixed once the constructor fills _statusImages.
        /// </summary>
        private int _maxStatuses = 3;
        private TextBlock CoinText;
        private TextBlock CreditText;
        private TextBlock StarText;
        private List<Image> _statusImages = new List<Image>();
        private bool _hideArrow;
        private StackPanel _statusStackPanel;

        /// <summary>
        /// upgrade with coin costs
        /// </summary>
        public UpgradeStoreZoomUIButton(ScreenLayer layer, string text, int coinCount, bool showCost, Frame coinIcon, SpriteFont font)
            : this(layer, text, coinCount, showCost, coinIcon, 0, false, new Frame(), font)
        {

        }


        /// <summary>
        /// upgrade with coin &amp; credit costs
        /// </summary>

        public UpgradeStoreZoomUIButton(ScreenLayer layer, string text, int coinCount, bool showCost, Frame coinIcon, int creditCount, bool showCredits, Frame creditIcon, SpriteFont font)
            : this(layer, text, coinCount, showCost, coinIcon, creditCount, showCredits, creditIcon, 0, false, new Frame(), font)
        {

        }


        /// <summary>
        /// Rows are appended to the base vertical stack in the order stars, credits, coins, so they
        /// appear in that order below the base content. Each hidden row leaves its stack field
        /// null, and HideCost and MeasureCore check for that.
        /// </summary>
        public UpgradeStoreZoomUIButton(ScreenLayer layer,
            string text, 
            int coinCount, 
            bool showCost, 
            Frame coinIcon,
            int creditCount, 
            bool showCredits, 
            Frame creditIcon, 
            int starCount, 
            bool showStars, 
            Frame starIcon, 
            SpriteFont font
            )
            : base(layer, text, true, font)
        {
            _coinCount = coinCount;
            _creditCount = creditCount;



            if (showStars)
            {

                 StackPanel starStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment=VerticalAlignment.Top,
                Margin=new Thickness(10,0,0,0)

            };
                 StarImage = new Image()
                 {
                     Frame = starIcon,
                     Width = 28.5f,
                     Height = 28.5f,
                     VerticalAlignment = VerticalAlignment.Center
                 };
                 StarText = new TextBlock(font)
                 {
                     VerticalAlignment = VerticalAlignment.Center,
                     Margin = new Thickness(5, 0, 0, 0),
                     Text = "x " + string.Format("{0:n0}", starCount),
                     Scale = new Vector2(0.5f),
                     Color = TextColor
                 };

                 starStackPanel.Children.Add(StarImage);
                 starStackPanel.Children.Add(StarText);
                 _vertStack.Children.Add(starStackPanel);
                 _starStack = starStackPanel;
            

            }


            if (showCredits)
            {
                StackPanel creditStackPanel = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin=new Thickness(10,0,0,0)
                };
                CreditImage = new Image()
                {
                    Frame = creditIcon,
                    Width = 28.5f,
                    Height = 28.5f,
                    VerticalAlignment = VerticalAlignment.Center
                };
                CreditText = new TextBlock(font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    Text = "x " + string.Format("{0:n0}", creditCount),
                    Scale = new Vector2(0.5f),
                    Color = TextColor
                };

                creditStackPanel.Children.Add(CreditImage);
                creditStackPanel.Children.Add(CreditText);
                _vertStack.Children.Add(creditStackPanel);
                _creditStack = creditStackPanel;
            }

            if (showCost)
            {
                StackPanel coinStackPanel = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment=VerticalAlignment.Top,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                CoinImage = new Image()
                {
                    Frame = coinIcon,
                    Width = 28.5f,
                    Height = 28.5f,
                    VerticalAlignment = VerticalAlignment.Center
                };
                CoinText = new TextBlock(font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    Text = "x " + string.Format("{0:n0}", coinCount),
                    Scale = new Vector2(0.5f),
                    Color = TextColor
                };

                coinStackPanel.Children.Add(CoinImage);
                coinStackPanel.Children.Add(CoinText);
                _vertStack.Children.Add(coinStackPanel);

                _coinStack = coinStackPanel;
            }

            // Height grows by half only when the coin and credit rows are both shown. The star row
            // plays no part in this check.
            if (showCost)
            {
                if(showCredits)
                    Height *= 1.5f;

            }

            _statusStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment=VerticalAlignment.Center,
                Margin=new Thickness(0,0,30,0)
            };


            // The pooled images start fully transparent and outside the panel; AddStatus makes one
            // opaque and adds it when it is used. All of them are built alike, so inserting at the
            // front rather than appending makes no visible difference.
            for (int i = 0; i < _maxStatuses; ++i)
            {
                Image statusImage = new Image()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Color = Color.White * 0,
                    Margin=new Thickness(-10,0,10,0)
                };
                statusImage.Width = 38;
                statusImage.Height = statusImage.Width;
                _statusImages.Insert(0, statusImage);
            }


            this.Children.Add(_statusStackPanel);
        }

        public void SetStatusAlignment(VerticalAlignment alignment)
        {
            _statusStackPanel.VerticalAlignment = alignment;
        }

        /// <summary>
        /// When set, the binder's result replaces the constructor credit count for both the
        /// displayed text and CanAffordCredits. It is read again on every measure pass.
        /// </summary>
        public void BindCreditValue(Func<int> binder)
        {
            _creditBind = binder;
        }

        public void BindCoinValue(Func<int> binder)
        {
            // Same as BindCreditValue but for coins; CanAffordCoins also uses the bound value as
            // the cost.
            _coinBind = binder;
        }

        public void HideCost()
        {
            // Height is scaled back by 1.5 only when all three rows exist. Each row is then
            // removed on its own, and a missing row is skipped.
            if (_coinStack != null && _creditStack != null && _starStack != null)
                Height /= 1.5f;

            if (_coinStack != null)
            _vertStack.Children.Remove(_coinStack);
            if (_creditStack != null)
            _vertStack.Children.Remove(_creditStack);
            if(_starStack != null)
            _vertStack.Children.Remove(_starStack);
        }


        public void SetQuantity(int value)
        {
            // Negative values are ignored and leave any earlier quantity text in place. Otherwise
            // the previous text is removed so only one quantity line shows; for example, 3 appends
            // "x 3" at the end of the stack.
            if (value >= 0)
            {
                if (_quantityText != null && _quantityText.Parent != null)
                {
                    _quantityText.Parent.Children.Remove(_quantityText);
                }

                string text = "x " + value;

                _quantityText = new TextBlock(this.TextBlock.Font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(10, 0, 40, 0),
                    Text = text,
                    Scale = new Vector2(0.5f),
                    Color = Color.LightGreen
                };

                _vertStack.Children.Add(_quantityText);
            }
        }

        public void ClearStatus()
        {
            // The pooled images are kept and only detached, so AddStatus can hand them out again
            // from index 0.
            _numStatusUsed = 0;
            _statusStackPanel.Children.Clear();
        }

        public void AddStatus(Frame status)
        {

            // Calls beyond the pool size of three are ignored.
            if (_numStatusUsed < _maxStatuses)
            {
                Image image = _statusImages[_numStatusUsed];
                image.Color = Color.White;
                image.Frame = status;
                _numStatusUsed++;
                _statusStackPanel.Children.Add(image);
            }
        }

        public void SetEnabled(bool value)
        {
            // Any earlier label is removed first, so repeated calls never stack labels.
            if (_onOff != null && _onOff.Parent != null)
            {
                _onOff.Parent.Children.Remove(_onOff);
            }
            _onOff = null;

            // The On/Off label is added only while no status icons are shown. With icons present,
            // _onOff stays null and UpgradeEnabled reads false whatever value was passed, so clear
            // the statuses first when the label is needed.
            if (_statusStackPanel.Children.Count == 0)
            {
                string text = value ? "On" : "Off";
                _onOff = new TextBlock(this.TextBlock.Font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(10, 0, 40, 0),
                    Text = text,
                    Scale = new Vector2(0.5f),
                    Color = value ? Color.Turquoise : Color.DarkRed
                };

                Children.Add(_onOff);
            }

            // The event fires on every call, whether or not a label was added.
            if (EnabledStateChanged != null)
            {
                EnabledStateChanged(this, EventArgs.Empty);
            }
           
        }

        protected Image CoinImage { get; set; }
        protected Image CreditImage { get; set; }
        protected Image StarImage { get; set; }

        public bool UpgradeEnabled
        {
            get
            {
                // The enabled state is read back from the label text rather than stored
                // separately.
                return _onOff != null && _onOff.Text == "On";
            }
        }

        public bool HideArrow
        {
            get { return _hideArrow; }
            set { 
                // Hiding only makes the inherited arrow image transparent; the image stays in the
                // layout.
                _hideArrow = value;
                if (_hideArrow)
                {
                    _arrowImage.Color = Color.Transparent;
                }
                else
                {
                    _arrowImage.Color = Color.White;
                }
            }
        }

        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
            // The inventory is looked up on every measure pass so the shown totals follow the
            // service.
            var inventory = MiveNix.Util.ServiceCache<UpgradeInventoryService>.Get(this.ScreenLayer.Screen.ScreenManager.Game);

            // A count of -1 shows the player's coin total rather than a price. This branch writes
            // CoinText without a null check and without recolouring, so it expects the coin row to
            // have been created with showCost true.
            if (_coinCount == -1)
            {

                if (inventory != null)
                {
                    var count = inventory.GetCoinCount();
                    CoinText.Text = "x " + string.Format("{0:n0}", count);
                }
            }
            else if (CoinText != null)
            {
                if (_coinBind != null)
                {
                    CoinText.Text = "x " + string.Format("{0:n0}", _coinBind());
                }
                // Red marks a cost above the player's coins, as worked out in CanAffordCoins.
                // IgnoreCostColor keeps the text white.
                if (!CanAffordCoins && !IgnoreCostColor)
                {
                    CoinText.Color = Color.Red;
                }
                else
                {
                    CoinText.Color = Color.White;
                }
            }


            var svc = MiveNix.Util.ServiceCache<Taptitude.Store.StoreService>.Get(this.ScreenLayer.Screen.ScreenManager.Game);

            // While the store service is disabled, the credit text is left as it was.
            if (svc.Enabled)
            {

                if (_creditCount == -1)
                {
                    var credits = svc.Credits;
                    // Until the store has a balance, the text shows "x 0" and a refresh is
                    // requested on each such pass, so a later pass can show the real number.
                    if (!credits.HasValue)
                    {
                        CreditText.Text = "x 0";
                        svc.RefreshCredits(null); 
                    }
                    else
                        CreditText.Text = "x " + string.Format("{0:n0}", credits.Value);
                }
                else if (CreditText != null)
                {
                    if (_creditBind != null)
                    {
                        CreditText.Text = "x " + string.Format("{0:n0}", _creditBind());
                    }
                    if (!CanAffordCredits && !IgnoreCostColor)
                    {
                        CreditText.Color = Color.Red;
                    }
                    else
                    {
                        CreditText.Color = Color.White;
                    }
                }
            }

            return base.MeasureCore(availableSize);
        }

        public bool CanAffordCoins
        {
            get
            {
                // The cost comes from the binder when one is set. For example, a cost of 500
                // against 450 coins returns false, and MeasureCore paints the cost red. A count of
                // -1 with no binder counts as affordable against any non-negative total.
                int myCost = _coinBind != null ? _coinBind() : _coinCount;
                var coins = MiveNix.Util.ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(this.ScreenLayer.Screen.ScreenManager.Game).GetCoinCount();
                return myCost <= coins;
            }
        }

        public bool CanAffordCredits
        {
            get
            {
                var storeService = MiveNix.Util.ServiceCache<Taptitude.Store.StoreService>.Get(this.ScreenLayer.Screen.ScreenManager.Game);

                // Returns false when the store is disabled or the balance has not loaded yet, so
                // credit costs read as unaffordable until credits arrive. For example, a cost of
                // 20 with 25 credits returns true.
                if (storeService.Enabled)
                {

                    int myCost = _creditBind != null ? _creditBind() : _creditCount;
               
                    var creds = MiveNix.Util.ServiceCache<Taptitude.Store.StoreService>.Get(this.ScreenLayer.Screen.ScreenManager.Game).Credits;

                    if (creds.HasValue && creds.Value >= myCost)
                    {
                        return true;
                    }
                }

                return false;
            }
            }

        /// <summary>
        /// When true, MeasureCore leaves coin and credit costs white even when they cannot be
        /// afforded.
        /// </summary>
        public bool IgnoreCostColor { get; set; }
        }
    }
