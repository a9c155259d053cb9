using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;

using Taptitude.Source.Screens.Games.ParticleShooter.UserInterface;
using Taptitude.Layout;
using Taptitude.Screens;
using Taptitude.Upgrades;
using Taptitude.Sound;
using XNAEngine.PixelArt;

namespace Taptitude.Layout
{
    /// <summary>
    /// List button showing an upgrade's cost: rows for experience and coins under the title, and up
    /// to three resource icons on the right, each tinted red when unaffordable.
    /// </summary>
    public class BitShipUpgradeButton : TwoRowSubPageButton
    {
        protected Image CoinImage { get; set; }
        protected Image BitImage { get; set; }
        public BitShipResourceRequirement Cost
        {
            get { return this.cost; }
        }

        private StackPanel _statusStackPanel;
        private BitShipResourceRequirement cost;
        private UpgradeInventoryService inventory;
        private ContentManager content;

        /// <summary>
        /// Size of the icon pool; AddResource silently drops anything past this many.
        /// </summary>
        private int _maxStatuses = 3;
        private int _numStatusUsed;
        private List<Image> _statusImages = new List<Image>();
        private StackPanel _coinStack;
        private StackPanel _bitStack;
        private TextBlock _quantityText;
        private TextBlock _onOff;
        private TextBlock CoinText;
        private TextBlock BitText;

        public bool UpgradeEnabled
        {
            // The on/off state lives only in the label text, so it reads false until SetEnabled
            // has run.
            get { return _onOff != null && _onOff.Text == "On"; }
        }

        public event EventHandler EnabledStateChanged;

        public const float c_iconScale = 1.8f;

        #region Constructor

        public BitShipUpgradeButton(TaptitudeGameScreen screen, ScreenLayer layer, string text, BitShipResourceRequirement cost, SpriteFont font, Frame bitIcon, Frame coinIcon, Frame creditIcon)
            : base(layer, text, true, font)
        {
            this.content = screen.Content;
            this.cost = cost;

            if (this.cost.Experience != 0)
            {
                StackPanel stackPanel2 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(10.0f, 0.0f, 0.0f, 0.0f)
                };

                this.BitImage = new Image()
                {
                    Frame = bitIcon,
                    Width = 28.5f,
                    Height = 28.5f,
                    VerticalAlignment = VerticalAlignment.Center
                };

                this.BitText = new TextBlock(font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5.0f, 0.0f, 0.0f, 0.0f),
                    Text = (this.cost.Experience > 0 ? "x " : "+ ") + String.Format("{0:n0}", (this.cost.Experience > 0 ? 1 : -1 )*this.cost.Experience),
                    Scale = new Vector2(0.5f),
                    Color = this.TextColor
                };

                stackPanel2.Children.Add(this.BitImage);
                stackPanel2.Children.Add(this.BitText);
                _vertStack.Children.Add(stackPanel2);

                this._bitStack = stackPanel2;
            }
            if (this.cost.Coins != 0)
            {
                StackPanel stackPanel = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(10.0f, 0.0f, 0.0f, 0.0f),
                };

                this.CoinImage = new Image()
                {
                    Frame = coinIcon,
                    Width = 28.5f,
                    Height = 28.5f,
                    VerticalAlignment = VerticalAlignment.Center
                };

                CoinText = new TextBlock(font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5.0f, 0.0f, 0.0f, 0.0f),
                    Text = (this.cost.Coins > 0 ? "x " : "+ ") + String.Format("{0:n0}", (this.cost.Coins>0 ? 1 : -1 ) * this.cost.Coins),
                    Scale = new Vector2(0.5f),
                    Color = this.TextColor
                };

                stackPanel.Children.Add(this.CoinImage);
                stackPanel.Children.Add(this.CoinText);
                _vertStack.Children.Add(stackPanel);

                this._coinStack = stackPanel;
            }

            // Two cost rows need a taller button; HideCost divides by the same 1.5 so hiding
            // restores the original height.
            if (this.cost.Coins != 0 && this.cost.Experience != 0)
            {
                this.Height *= 1.5f;
            }
            else if (this.cost.Coins == 0 && this.cost.Experience == 0)
            {
                // Nothing to show, but HideCost only removes rows and rescales when both exist, so
                // here it changes nothing.
                HideCost();
            }

            _statusStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0.0f, 0.0f, 30f, 0.0f)
            };

            this.inventory = ServiceCache<UpgradeInventoryService>.Get(screen.TaptitudeGame);

            for (int i = 0; i < this._maxStatuses; i++)
            {
                Image image = new Image()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Color = Color.White * 0.0f,
                    Margin = new Thickness(-10, 0, 10, 0),
                };
                image.Width = 38f;
                image.Height = image.Width;

                // Inserting at the front reverses creation order; all images are alike so only the
                // count matters.
                _statusImages.Insert(0, image);
            }

            // At most three consumables are shown, and only two when credits are charged, so the
            // credit icon keeps the third slot.
            for (int i = 0; i < (this.cost.ConsumableResources.Count < 3 ? this.cost.ConsumableResources.Count : 3) && i < (this.cost.Credits > 0 ? 2 : 3); i++)
            {
                // Zero-count entries get no icon, so slot numbers can fall behind list indices.
                if (this.cost.ConsumableResources.Count > i && this.cost.ConsumableResources[i].Count > 0)
                {
                    AddResource(new Frame(this.content.Load<Texture2D>(this.inventory.GetUpgrade(this.cost.ConsumableResources[i].UpgradeID).IconPath)));
                    if (this.cost.CanAffordConsumableResource(this.cost.ConsumableResources[i]))
                    {
                        // _numStatusUsed - 1 is the slot AddResource just filled.
                        this._statusImages[this._numStatusUsed - 1].Color = Color.White;
                    }
                    else
                    {
                        this._statusImages[this._numStatusUsed - 1].Color = Color.Red;
                    }
                }
            }

            if (this.cost.Credits > 0)
            {
                // The credit icon is always added last, after the consumables.
                AddResource(creditIcon);
                if (this.cost.CanAffordWithCredits())
                {
                    this._statusImages[this._numStatusUsed - 1].Color = Color.White;
                }
                else
                {
                    this._statusImages[this._numStatusUsed - 1].Color = Color.Red;
                }
            }

            base.Children.Add(_statusStackPanel);
        }
        #endregion

        #region Methods

        protected void SetResourceAlignment(VerticalAlignment alignment)
        {
            _statusStackPanel.VerticalAlignment = alignment;
        }
        protected void AddResource(Frame status)
        {
            // Past the pool size the icon is dropped without error.
            if (_numStatusUsed < _maxStatuses)
            {
                Image image = _statusImages[_numStatusUsed];
                image.Color = Color.White;
                image.Frame = status;
                _numStatusUsed++;

                _statusStackPanel.Children.Add(image);
            }
        }


        /// <summary>
        /// Images stay in the pool and are reused from slot 0 by the next AddResource.
        /// </summary>
        protected void ClearResources()
        {
            _numStatusUsed = 0;

            _statusStackPanel.Children.Clear();
        }

        public void HideCost()
        {
            // Undo the 1.5x height boost only when both rows were present.
            if (_coinStack != null && _bitStack != null)
            {
                this.Height /= 1.5f;
            }
            if (_coinStack != null)
            {
                _vertStack.Children.Remove(_coinStack);
            }
            if (_bitStack != null)
            {
                _vertStack.Children.Remove(_bitStack);
            }
        }

        public void SetQuantity(int value)
        {
            // Negative values leave any existing quantity label in place.
            if (value >= 0)
            {
                // The old label is removed before a new one is built, so repeated calls never
                // stack labels.
                if (_quantityText != null && _quantityText.Parent != null)
                {
                    _quantityText.Parent.Children.Remove(_quantityText);
                }

                string text = "x " + value;
                _quantityText = new TextBlock(this.TextBlock.Font)
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(10.0f, 0.0f, 40f, 0.0f),
                    Text = text,
                    Scale = new Vector2(0.5f),
                    Color = Color.LightGreen
                };

                _vertStack.Children.Add(_quantityText);
            }
        }

        public void SetEnabled(bool value)
        {
            if (_onOff != null && _onOff.Parent != null)
            {
                _onOff.Parent.Children.Remove(_onOff);
            }

            string text = value ? "On" : "Off";
            _onOff = new TextBlock(this.TextBlock.Font)
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(10.0f, 0.0f, 40f, 0.0f),
                Text = text,
                Scale = new Vector2(0.5f),
                Color = value ? Color.Turquoise : Color.DarkRed
            };

            this.Children.Add(_onOff);

            // Raised on every call, even when the value is unchanged.
            if (this.EnabledStateChanged != null)
            {
                this.EnabledStateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Layout Methods

        /// <summary>
        /// Cost text and colors are refreshed on each measure so they follow the player's current
        /// balance.
        /// </summary>
        protected override Vector2 MeasureCore(Vector2 availableSize)
        {
#if BITSHIP_UPGRADE_NOT_IN_THIS_GAME // an unused local of a type that exists nowhere
            BitShipUpgrade upgrade = ServiceCache<UpgradeInventoryService>.Get(this.ScreenLayer.Screen.ScreenManager.Game).GetUpgrade(BitShipUpgrade.c_upgradeID);
#endif
            if (this.CoinText != null)
            {
                // Same sign rule as the constructor: a negative cost is shown as a gain.
                this.CoinText.Text = (cost.Coins > 0 ? "x " : "+ ") + String.Format("{0:n0}", (cost.Coins > 0 ? 1 : -1) * cost.Coins);
                if (!cost.CanAffordCoins() && !IgnoreCostColor)
                {
                    this.CoinText.Color = Color.Red;
                }
                else
                {
                    this.CoinText.Color = Color.White;
                }
            }
            if (this.BitText != null)
            {
                this.BitText.Text = (cost.Experience > 0 ? "x " : "+ ") + String.Format("{0:n0}", (cost.Experience > 0 ? 1 : -1) * cost.Experience);
                if (!cost.CanAffordExperience() && !IgnoreCostColor)
                {
                    this.BitText.Color = Color.Red;
                }
                else
                {
                    this.BitText.Color = Color.White;
                }
            }

            int j = 0;
            // Uses i as the slot index, matching the constructor only while no earlier consumable
            // has a zero count; j counts the shown icons, so the credit icon lands in slot j.
            for (int i = 0; i < (this.cost.ConsumableResources.Count < 3 ? this.cost.ConsumableResources.Count : 3) && i < (this.cost.Credits > 0 ? 2 : 3); i++)
            {
                if (this.cost.ConsumableResources.Count > i && this.cost.ConsumableResources[i].Count > 0)
                {
                    if (cost.CanAffordConsumableResource(this.cost.ConsumableResources[i]))
                    {
                        this._statusImages[i].Color = Color.White;
                    }
                    else
                    {
                        this._statusImages[i].Color = Color.Red;
                    }
                    j++;
                }
            }

            if (this.cost.Credits > 0)
            {
                if (this.cost.CanAffordWithCredits())
                {
                    this._statusImages[j].Color = Color.White;
                }
                else
                {
                    this._statusImages[j].Color = Color.Red;
                }
            }

            return base.MeasureCore(availableSize);
        }

        #endregion
        public bool IgnoreCostColor { get; set; }
    }
}
