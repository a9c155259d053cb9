/*
 * Lays out upgrade buttons in two rows and reports touches on them through events. UpgradeHud is a
 * stack holding a main stack and an overflow stack. AddUpgrade fills the main stack up to
 * MaxUpgradesPerRow and sends the rest to the overflow stack, while an optional inventory button
 * sits at the front of whichever row PushInventoryButtonToSecondRow picks. Each UpgradeHudButton
 * keeps a reference to its hud and calls back into it on every touch, raising EatInput on each
 * touch and UpgradeSelected with its upgrade when the touch ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taptitude;
using MiveNix.Layout;
using Taptitude.Upgrades;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Util;
using MiveNix.Screens;
using Card = Taptitude.Sprites.Card;

namespace Taptitude.Screens
{
    public class UpgradeHud : StackPanel
    {
        /// <summary>
        /// Starts false, so the inventory button is only created once this is first set to true.
        /// </summary>
        private bool _isInventoryEnabled = false;
        private InventoryButton _inventory;

        public UpgradeHud(ScreenLayer layer)
        {
            MaxUpgradesPerRow = 6;
            ButtonMargin = 5;
            ScreenLayer = layer;
            _mainStack = new StackPanel();
            _overflowStack = new StackPanel();

            Children.Add(_mainStack);
            Children.Add(_overflowStack);
        }

        public Thickness OverflowStackMargin
        {
            get { return _overflowStack.Margin; }
            set { _overflowStack.Margin = value; }
        }

        public bool ShowInventoryButtonOnly { get; set; }

        private StackPanel _mainStack;
        private StackPanel _overflowStack;

        public ScreenLayer ScreenLayer { get; private set; }

        /// <summary>
        /// The inner rows take the given orientation and the outer stack takes the other one, so
        /// setting Horizontal lays buttons left to right and puts the overflow row below the main
        /// row.
        /// </summary>
        public override Orientation Orientation
        {
            get
            {
                return base.Orientation;
            }
            set
            {
                _mainStack.Orientation = _overflowStack.Orientation = value;
                base.Orientation = value == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical;
            }
        }

        public void ClearUpgrades()
        {
            this._mainStack.Children.Clear();
            this._overflowStack.Children.Clear();
            // Clearing both rows also removes the inventory button, so it is added back here; the
            // target row is empty at this point, so the button ends up first.
            if (_isInventoryEnabled && _inventory != null)
            {
                var parent = PushInventoryButtonToSecondRow ? _overflowStack : _mainStack;
                parent.Children.Add(_inventory);
            }
        }

        public bool PushInventoryButtonToSecondRow { get; set; }

        public bool IsInventoryEnabled
        {
            get { return _isInventoryEnabled; }
            set
            {
                // Nothing happens when the value is unchanged, which keeps the button from being
                // inserted twice.
                if (_isInventoryEnabled != value)
                {
                    _isInventoryEnabled = value;
                    // The button is created lazily and kept afterwards, so disabling and then
                    // enabling again reuses the same button.
                    if (_inventory == null)
                    {
                        _inventory = new InventoryButton(this);
                    }

                    // The row is chosen from the flag's value at the time of this call.
                    var parent = PushInventoryButtonToSecondRow ? _overflowStack : _mainStack;
                    if (value)
                    {
                        parent.Children.Insert(0, _inventory);
                    }
                    else
                    {
                        parent.Children.Remove(_inventory);
                    }
                }
            }
        }

        public void AddUpgrade(Upgrade upgrade, bool fEnabled, string upgradeText)
        {
            // When only the inventory button should show, upgrades are dropped without being
            // added.
            if (ShowInventoryButtonOnly) return;

            var upgradeButton = new UpgradeHudButton(this, upgrade, fEnabled, upgradeText, ButtonMargin);

            // The count includes the inventory button when it sits in the main row, so with it
            // enabled there and a limit of 6, only five upgrades fit before the overflow row is
            // used; the overflow row has no limit.
            if (_mainStack.Children.Count < MaxUpgradesPerRow)
            {
                _mainStack.Children.Add(upgradeButton);
            }
            else
            {
                _overflowStack.Children.Add(upgradeButton);
            }
        }

        public float ButtonMargin { get; set; }

        public event EventHandler EatInput;
        /// <summary>
        /// Each On method raises its event only when a handler is attached.
        /// </summary>
        public void OnEatInput() { if (EatInput != null) EatInput(this, EventArgs.Empty); }
        public event EventHandler InventorySelected;
        public void OnInventorySelected() { if (InventorySelected != null) InventorySelected(this, EventArgs.Empty); }
        public event Action<Upgrade> UpgradeSelected;
        public void OnUpgradeSelected(Upgrade upgrade) { if (UpgradeSelected != null) UpgradeSelected(upgrade); }

        public int MaxUpgradesPerRow { get; set; }
    }

    public class UpgradeHudButton : MiveNix.Layout.Control
    {
        private UpgradeHud _upgradeHud;
        private Upgrade _upgrade;

        /// <summary>
        /// Builds a 64 by 64 button with equal margin on every side, made of a circle background,
        /// the upgrade icon and a shadowed label.
        /// </summary>
        public UpgradeHudButton(UpgradeHud upgradeHud, Upgrade upgrade, bool fEnabled, string upgradeText, float margin)
            : base(upgradeHud.ScreenLayer)
        {
            this._upgradeHud = upgradeHud;
            this._upgrade = upgrade;
            this.Width = 64;
            this.Height = 64;

            Margin = new Thickness(margin, margin, margin, margin);

            TaptitudeGame game = ScreenLayer.Screen.ScreenManager.Game as TaptitudeGame;
            var Content = game.Content;

            this.Children.Add(new MiveNix.Layout.Image(new MiveNix.Graphics.Frame(Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images\\upgradeHudCircle")))
            {
                // Enabled buttons get a full-size turquoise circle (64) and disabled ones a
                // smaller white circle (56).
                Width = fEnabled ? 64 : 56,
                Height = fEnabled ? 64 : 56,
                HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Center,
                VerticalAlignment = MiveNix.Layout.VerticalAlignment.Center,
                Color = fEnabled ? Color.Turquoise : Color.White
            });

            this.Children.Add(new MiveNix.Layout.Image(new MiveNix.Graphics.Frame(Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(upgrade.IconPath)))
            {
                // A disabled icon is 42 instead of 48 and is tinted by Color.White times 0.5,
                // which halves every channel, alpha included.
                Width = fEnabled ? 48 : 42,
                Height = fEnabled ? 48 : 42,
                HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Center,
                VerticalAlignment = MiveNix.Layout.VerticalAlignment.Center,
                Color = fEnabled ? Color.White : Color.White * 0.5f
            });

            this.Children.Add(new MiveNix.Layout.TextBlock(game.ZoomUIFont)
            {
                Text = upgradeText,
                HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Right,
                VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom,
                Scale = new Vector2(0.5f),
                Color = Color.Black
            });

            // This light copy of the label is lifted 2 pixels left and up from the black copy
            // added above, which leaves the black copy showing as a shadow.
            this.Children.Add(new MiveNix.Layout.TextBlock(game.ZoomUIFont)
            {
                Text = upgradeText,
                HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Right,
                VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom,
                Scale = new Vector2(0.5f),
                Color = fEnabled ? Color.WhiteSmoke : Color.WhiteSmoke,
                Margin = new Thickness(0, 0, 2, 2)
            });
        }

        /// <summary>
        /// Every touch handler raises EatInput and returns true, so the touch is treated as handled
        /// by the button.
        /// </summary>
        public override bool OnTap(Vector2 position, TimeSpan timeStamp)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        public override bool OnTouchBegin(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        public override bool OnTouchMove(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            return true;
        }

        /// <summary>
        /// Selection is reported only here, on release, after EatInput has been raised.
        /// </summary>
        public override bool OnTouchEnd(int id, Vector2 position)
        {
            _upgradeHud.OnEatInput();
            _upgradeHud.OnUpgradeSelected(_upgrade);
            return true;
        }
    }

    /// <summary>
    /// Pairs a poker hand value with the cards that make it up, with no behaviour of its own.
    /// </summary>
    public class PokerResult
    {
        public PokerHand Hand { get; set; }
        public List<Card> Cards { get; set; }
    }
}
