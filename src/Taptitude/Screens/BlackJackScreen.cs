/*
 * Runs a blackjack table: the player stakes coins from the upgrade inventory, plays up to four
 * hands against a dealer, and is paid back into the same coin store. Bet buttons build up _bet,
 * Deal takes the stake and swaps each button column to play actions, and cards are dealt, moved
 * and flipped through timers and animations whose completion callbacks move the round on.
 * FinishCurrentHand walks player hands from the highest used slot down to slot 0 and then starts
 * the dealer turn; the dealer draws to 17 and each valid hand is settled against the dealer total.
 * Reset waits, sweeps every card back to the deal point and returns to Betting. Every write to
 * State refreshes button text, enabled flags and the prompt, so the state value decides which
 * buttons respond while animations run. BlackJackHand keeps one hand's cards plus its background
 * bar, status label and value label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Audio;
using MiveNix.Layout;

using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class BlackJackScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Round phases. Only Betting, TwoCard, MultiCard and DealerTurn are tested anywhere; the
        /// other values are set during animations and dealer play, where they simply leave every
        /// play button disabled.
        /// </summary>
        private enum BlackJackState
        {
            Betting,
            Dealing,
            Splitting,

            TwoCard,
            Hitting,
            MultiCard,

            DealerTurn,
            DealerStand,
            DealerBust,

            PlayerBlackJack,
            DealerBlackJack,
        }

        /// <summary>
        /// One hand on the table: its card sprites plus a background bar, a status label and a
        /// value label. The three sprites are created lazily, and only by calls that pass a layer,
        /// so a hand that never shows text never adds sprites.
        /// </summary>
        public class BlackJackHand
        {
            /// <summary>
            /// Card order matters: DealCard lays cards out left to right by index, and CanUseSplit
            /// and IsBlackJackDraw read the first two entries.
            /// </summary>
            public List<CardSprite> Cards = new List<CardSprite>();
            /// <summary>
            /// Valid means the hand takes part in settlement: set when dealt or split into, cleared
            /// on bust and by Clear. DoSplit looks for a slot that is neither valid nor finished.
            /// </summary>
            public bool IsValid { get; set; }
            /// <summary>
            /// Set by FinishCurrentHand when the hand's play ends, so the backward walk over split
            /// hands skips it.
            /// </summary>
            public bool IsFinished { get; set; }

            private TaptitudeRectangleSprite Background;
            private TaptitudeRectangleSprite StatusUI;
            private TaptitudeRectangleSprite ValueUI;

            /// <summary>
            /// Target widths for the background bar: the narrow one when only a value is shown, the
            /// wide one once a status appears.
            /// </summary>
            private float BackgroundValueWidth = 300;
            private float BackgroundStatusWidth = 1000;

            public Vector2 Position { get; set; }

            /// <summary>
            /// Card sprites are not detached here; ClearCards removes them from their parents
            /// before calling this, and DoSplit-free slots are only cleared through it. Both label
            /// calls pass a null layer, so they only hide the labels and start no animation and
            /// create no background.
            /// </summary>
            public void Clear()
            {
                IsValid = false;
                IsFinished = false;
                Cards.Clear();
                // The background is dropped only when it is attached; a detached one stays and is
                // reused.
                if (Background != null && Background.Parent != null)
                {
                    Background.Parent.Children.Remove(Background);
                    Background = null;
                }
                SetStatusText(null, Color.Transparent, null);
                SetValueText(null, null);
            }

            /// <summary>
            /// With a layer, this makes sure the background and label exist, widens the bar when a
            /// status first appears, attaches or detaches the label and fades its text in from
            /// transparent to three quarters of the given colour. Without a layer it can only hide
            /// or retitle an existing label.
            /// </summary>
            public void SetStatusText(string text, Color color, ScreenLayer layer)
            {
                if (layer != null)
                {
                    if(Background == null)
                        AddBackground(layer);
                    
                    // The background only widens when the status first gets text; later changes
                    // reuse its width.
                    if(Background != null && (StatusUI == null || StatusUI.Text == null) && text != null)
                    {
                        // The Apply null check matters because Clear can drop the background while
                        // this half-second width animation is still running.
                        var textAnim = new FloatFromToAnimation(layer.Screen.ClockManager) 
                        {
                            From = Background.Width,
                            To = BackgroundStatusWidth,
                            Duration = .5f,
                            ProgressTransform = ProgressTransforms.Snake,
                            Apply = v => { if (Background != null) Background.Width = v; }
                        };
                        textAnim.Start();
                    }

                    // The label sits at the hand's X and 15 below its Y in screen units; it is
                    // created once and reused for every later status.
                    if(StatusUI == null)
                        StatusUI = new TaptitudeRectangleSprite(layer.Screen.ScreenManager.Game.Content) 
                        {
                            Width = 150, Height = 50,
                            Color = Color.Transparent,
                            StrokeColor = Color.Transparent,
                            TextColor = Color.Transparent,
                            TextScale = new Vector2(.5f),
                            Position = new Vector2(Position.X, Position.Y + 15),
                        };
                }

                if (StatusUI != null)
                {
                    // A null text hides the label. The sprite is kept so the next text can reuse
                    // it.
                    if (text == null && StatusUI.Parent != null)
                    {
                        StatusUI.Parent.Children.Remove(StatusUI);
                        StatusUI.Color = Color.Transparent;
                    }
                    else if (text != null && StatusUI.Parent == null && layer != null)
                        layer.SpriteManager.Root.Children.Add(StatusUI);

                    StatusUI.Text = text;
                    // The fade restarts on every call that passes a layer, even with null text, so
                    // each new status flashes in from transparent. Colours already scaled by the
                    // caller, such as Color.Red*.75f, end up scaled twice.
                    if (layer != null)
                    {
                        var colorAnim = new ColorFromToAnimation(layer.Screen.ClockManager)
                        {
                            From = Color.Transparent,
                            To = color * .75f,
                            Duration = .75f,
                            ProgressTransform = ProgressTransforms.Snake,
                            Apply = v => { if (StatusUI != null) StatusUI.TextColor = v; }
                        };
                        colorAnim.Start();
                    }
                }
            }

            /// <summary>
            /// Works like SetStatusText for the hand total, but the colour is fixed to the theme
            /// stroke colour and the bar is only narrowed to the value width while no text of
            /// either kind is shown.
            /// </summary>
            public void SetValueText(string text, ScreenLayer layer)
            {
                if (layer != null)
                {
                    if(Background == null)
                        AddBackground(layer);
                    
                    // The background is only set to the narrow value width while no status or
                    // value text is shown, so status width wins when both are set.
                    if(Background != null && (StatusUI == null || StatusUI.Text == null) && (ValueUI == null || ValueUI.Text == null) && text != null)
                    {
                        var textAnim = new FloatFromToAnimation(layer.Screen.ClockManager) 
                        {
                            From = Background.Width,
                            To = BackgroundValueWidth,
                            Duration = .5f,
                            ProgressTransform = ProgressTransforms.Snake,
                            Apply = v => { if (Background != null) Background.Width = v; }
                        };
                        textAnim.Start();
                    }

                    // Value labels share X 400 for every hand, so totals line up in one column
                    // whatever the hand's X.
                    if(ValueUI == null)
                        ValueUI = new TaptitudeRectangleSprite(layer.Screen.ScreenManager.Game.Content) 
                        {
                            Width = 150, Height = 50,
                            Color = Color.Transparent,
                            StrokeColor = Color.Transparent,
                            TextColor = Color.Transparent,
                            TextScale = new Vector2(.5f),
                            Position = new Vector2(400, Position.Y + 15),
                        };
                }

                if (ValueUI != null)
                {
                    // As with the status label, a null text hides the sprite but keeps it for
                    // reuse.
                    if (text == null && ValueUI.Parent != null)
                    {
                        ValueUI.Parent.Children.Remove(ValueUI);
                        ValueUI.Color = Color.Transparent;
                    }
                    else if (text != null && ValueUI.Parent == null && layer != null)
                        layer.SpriteManager.Root.Children.Add(ValueUI);
                    
                    ValueUI.Text = text;
                    if (layer != null)
                    {
                        var colorAnim = new ColorFromToAnimation(layer.Screen.ClockManager)
                        {
                            From = Color.Transparent,
                            To = Theme.CircleStrokeColor * .75f,
                            Duration = .75f,
                            ProgressTransform = ProgressTransforms.Snake,
                            Apply = v => { if (ValueUI != null) ValueUI.TextColor = v; }
                        };
                        colorAnim.Start();
                    }
                }
            }

            /// <summary>
            /// The bar starts at width 0 so the width animations in the two label setters grow it
            /// into view. It is placed at X 480 whatever the hand's X, and only its Y follows the
            /// hand.
            /// </summary>
            private void AddBackground(ScreenLayer layer)
            {
                Background = new TaptitudeRectangleSprite(layer.Screen.ScreenManager.Game.Content)
                {
                    Width = 0, Height = 50,
                    Color = Color.Black * .5f,
                    StrokeColor = Theme.CircleStrokeColor * .5f,
                    TextColor = Theme.CircleStrokeColor * .75f,
                    StrokeThickness = 4,
                    TextScale = new Vector2(.5f),
                    Position = new Vector2(480, Position.Y + 15),
                };
                
                layer.SpriteManager.Root.Children.Add(Background);
            }
        }

        /// <summary>
        /// Write through the State property rather than this field, so the buttons and prompt
        /// refresh.
        /// </summary>
        BlackJackState _state = BlackJackState.Betting;

        /// <summary>
        /// Never gets cards; it only carries the betting prompt label and is marked invalid while a
        /// round is being played.
        /// </summary>
        BlackJackHand _instructionHand = new BlackJackHand();
        BlackJackHand _dealerHand = new BlackJackHand();
        /// <summary>
        /// Slot 0 is the dealt hand; the other three receive split cards, which is why CanUseSplit
        /// allows at most three splits.
        /// </summary>
        BlackJackHand[] _playerHands = new BlackJackHand[4];

        /// <summary>
        /// Net coin change over the whole visit, including stakes taken as negatives, so it can
        /// fall below zero. It feeds the score and the Cash Out label.
        /// </summary>
        int _totalWinnings;

        /// <summary>
        /// Off-screen point where cards start when dealt and where ClearCards sends them at round
        /// end.
        /// </summary>
        Vector2 _dealPosition = new Vector2(-100, -100);
        float _dealAnimationLength = .75f;
        ScreenLayer _cardLayer;

        /// <summary>
        /// Amounts added by the three bet buttons, set by ResetUpgrades. The largest also caps the
        /// total wager in MakeBet and ResetButtonEnabled.
        /// </summary>
        int _betAmount1 = 1;
        int _betAmount5 = 5;
        int _betAmount25 = 25;

        /// <summary>
        /// Stake per hand. Every split hand is charged and paid with this same amount, and double
        /// down doubles it before that hand is settled.
        /// </summary>
        int _bet;

        /// <summary>
        /// Four vertical button columns in the top bar. The first button of each column is swapped
        /// between a bet action and a play action by SetPlayUI and SetBettingUI.
        /// </summary>
        StackPanel _stack_col1;
        StackPanel _stack_col2;
        StackPanel _stack_col3;
        StackPanel _stack_col4;

        GameButton _cashout;
        GameButton _wager;
        GameButton _coins;
        GameButton _deal;
        GameButton _clear;
        GameButton _bet1;
        GameButton _bet5;
        GameButton _bet25;
        GameButton _doubleDown;
        GameButton _hit;
        GameButton _stand;
        GameButton _split;

        /// <summary>
        /// When non-null this replaces the generated prompt in UpdateInstructionsText; Reset sets
        /// it back to null.
        /// </summary>
        string _reasonOverride;

        DeckSprite _deck;

        /// <summary>
        /// Slot of the hand the player is acting on. Hit, the bust check and the play buttons all
        /// read it, so it must point at the hand being played whenever a card for that hand lands.
        /// </summary>
        int _playerHandIdx;
        /// <summary>
        /// Limits double down to once per round; cleared by Reset.
        /// </summary>
        bool _doubleDownUsed;
        /// <summary>
        /// Splits made this round; compared with the slot count in CanUseSplit and cleared by
        /// Reset.
        /// </summary>
        int _splitCount;

        public BlackJackScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level) 
        {
            // The upgrade panel is stacked vertically and centred so it fits beside the table;
            // Deal moves it off screen and Reset may bring it back.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
        }

        protected override void SetUpgradeHudMargin()
        {
            // Reset restores this same margin, so both must change together.
            UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + 60, 0, 0);
        }

        public override string GetScoreText()
        {
            // Shows net winnings with thousands separators, so a losing visit shows a negative
            // score.
            return _totalWinnings.ToString("n0");
        }

        public override void UpdateScore()
        {
            Score = _totalWinnings;
        }

        /// <summary>
        /// Builds the layers, hands, button columns and deck. The hand array is only filled here,
        /// so nothing that touches a hand may run before this.
        /// </summary>
        public override void LoadLevel()
        {
            base.LoadLevel();

            // The inventory service holds the coin balance shared with the rest of the game; every
            // stake and payout goes through it.
            var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            // UI and card layers are separate overlays, so cards can be added and removed without
            // touching the button layout.
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            _cardLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            for (int i = 0; i < _playerHands.Length; i++)
                _playerHands[i] = new BlackJackHand();

            // Slots stack upward 95 apart from Y 530: 530, 435, 340 and 245, so later split hands
            // appear above earlier ones. The prompt sits at 400 and the dealer at 135.
            float heightOffset = 95;
            Vector2 playerPos = new Vector2(240, 530);
            _playerHands[0].Position = playerPos;
            _playerHands[1].Position = playerPos - new Vector2(0, 1 * heightOffset);
            _playerHands[2].Position = playerPos - new Vector2(0, 2 * heightOffset);
            _playerHands[3].Position = playerPos - new Vector2(0, 3 * heightOffset);
            _instructionHand.Position = new Vector2(240, 400);
            _dealerHand.Position = new Vector2(240, 135);

            // Slot 0 is marked valid before the first deal; later rounds get the same from Reset.
            _playerHands[_playerHandIdx].IsValid = true;
            _instructionHand.IsValid = true;

            // A horizontal bar of four 120-wide columns, 480 in all.
            var stack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(3),
            };
            UILayer.LayoutManager.RootElement.Children.Add(stack);

                _stack_col1 = new StackPanel()
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                };
                stack.Children.Add(_stack_col1);
                
                _stack_col2 = new StackPanel()
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                };
                stack.Children.Add(_stack_col2);
                
                _stack_col3 = new StackPanel()
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                };
                stack.Children.Add(_stack_col3);
                
                _stack_col4 = new StackPanel()
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                };
                stack.Children.Add(_stack_col4);

            // Clear Bet only zeroes the pending wager; no coins have been taken yet at this point.
            _clear = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _clear.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    _bet = 0;
                    UpdateUI();
                }
            };
            _stack_col1.Children.Add(_clear);

            _cashout = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            // Cashing out completes the level; IsComplete then disables every button, including
            // this one, and OnUpdate starts spraying particles.
            _cashout.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    OnLevelComplete();
                    UpdateUI();
                }
            };
            _stack_col1.Children.Add(_cashout);

            _bet1 = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _bet1.Pressed += (s, e) =>
            {
                if (!IsPaused)
                    MakeBet(_betAmount1);
            };
            _stack_col2.Children.Add(_bet1);

            // The Coins and Wager buttons have no Pressed handler; they are kept disabled and only
            // display values in their labels.
            _coins = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _stack_col2.Children.Add(_coins);

            _bet5 = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _bet5.Pressed += (s, e) =>
            {
                if (!IsPaused)
                    MakeBet(_betAmount5);
            };
            _stack_col3.Children.Add(_bet5);
            
            _wager = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _stack_col3.Children.Add(_wager);

            _bet25 = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _bet25.Pressed += (s, e) =>
            {
                if (!IsPaused)
                    MakeBet(_betAmount25);
            };
            _stack_col4.Children.Add(_bet25);
            
            _deal = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            // Deal hides the prompt label, moves the upgrade panel out of view and switches to
            // play buttons before the cards go out.
            _deal.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    _instructionHand.Clear();
                    _instructionHand.IsValid = false;

                    // A left margin of -1000 pushes the upgrade panel off screen until Reset
                    // restores it.
                    UpgradeHud.Margin = new Thickness(-1000, 0, 0, 0);

                    // The stake is taken from the coins as soon as Deal is pressed.
                    UpdateCoins(-_bet, _playerHands[0].Position);
                    SetPlayUI();
                    // Deal must follow SetPlayUI: Deal sets state Dealing, which keeps the
                    // just-inserted play buttons disabled until the fourth card lands.
                    Deal();
                }
            };
            _stack_col4.Children.Add(_deal);

            // The play buttons are created here but not placed; SetPlayUI inserts them into the
            // columns.
            _doubleDown = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _doubleDown.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    // Doubling takes a second stake equal to the current bet, then deals exactly
                    // one card and ends the hand.
                    UpdateCoins(-_bet, _playerHands[_playerHandIdx].Position);
                    // The doubled _bet is what DoPlayerWin and DoPush later pay from.
                    _bet *= 2;
                    _doubleDownUsed = true;
                    // The card is dealt with a callback that ends the hand once it lands, so the
                    // player gets no further choice on that hand.
                    Hit(_playerHands[_playerHandIdx], () => FinishCurrentHand());

                    UpdateUI();
                }
            };

            _hit = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _hit.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    // A plain hit passes no callback, so play stays on the same hand unless the
                    // card busts it.
                    Hit(_playerHands[_playerHandIdx], null);

                    UpdateUI();
                }
            };

            _stand = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _stand.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    // Standing marks the hand finished and moves play to the next unfinished split
                    // hand, or to the dealer.
                    DoPlayerStand(_playerHandIdx);

                    UpdateUI();
                }
            };

            _split = new GameButton(this, UILayer) { Margin = new Thickness(5) };
            _split.Pressed += (s, e) =>
            {
                if (!IsPaused)
                {
                    DoSplit();

                    UpdateUI();
                }
            };

            // A player with no coins is given a starting balance so a bet can be made.
            if (upgrades.GetCoinCount() < 1)
                upgrades.AddCoins(100);

            UpdateUI();

            // The deck built here is thrown away and rebuilt at the start of every Deal.
            _deck = new DeckSprite(TaptitudeGame.Content);
            _deck.AddStandardCards(CardBackTheme.Blue);
        }

        /// <summary>
        /// Score display is turned off, and State is written through the property so the button
        /// flags and prompt are refreshed now that everything is loaded.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = false;

            State = BlackJackState.Betting;
        }

        /// <summary>
        /// Once the level is complete, one particle is added per update at a random point in a 480
        /// by 800 area.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (IsComplete)
                AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
        }

        #region Logic

        /// <summary>
        /// Runs after the base resets upgrades, so EnabledUpgrades already reflects the current
        /// inventory. The three bet sizes are chosen as a set and the labels refreshed at once.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // Only the highest stake upgrade applies; the branches run from largest to smallest.
            if (EnabledUpgrades.ContainsKey("TheWhale"))
            {
                _betAmount1 = 500;
                _betAmount5 = 5000;
                _betAmount25 = 25000;
            }
            else if (EnabledUpgrades.ContainsKey("HighRoller"))
            {
                _betAmount1 = 50;
                _betAmount5 = 500;
                _betAmount25 = 2500;
            }
            else if (EnabledUpgrades.ContainsKey("UpTheStakes"))
            {
                _betAmount1 = 5;
                _betAmount5 = 50;
                _betAmount25 = 250;
            }
            else
            {
                _betAmount1 = 1;
                _betAmount5 = 5;
                _betAmount25 = 25;
            }

            UpdateUI();
        }

        /// <summary>
        /// Enabled flags must be set before the prompt is chosen, because UpdateInstructionsText
        /// reads _bet1.IsEnabled.
        /// </summary>
        private void UpdateUI()
        {
            var gameData = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            ResetButtonText();
            ResetButtonEnabled();

            UpdateInstructionsText();
        }

        /// <summary>
        /// Labels are rebuilt as text markup on every refresh, so the coin count, wager, bet sizes
        /// and winnings always show current values.
        /// </summary>
        private void ResetButtonText()
        {
            var gameData = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            _cashout.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Cash Out", _totalWinnings.ToString("n0"));

            _clear.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Clear Bet");

            _bet1.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Bet", _betAmount1.ToString("n0"));
            _bet5.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Bet", _betAmount5.ToString("n0"));
            _bet25.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Bet", _betAmount25.ToString("n0"));

            _deal.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Deal");
            _coins.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Coins", gameData.GetCoinCount().ToString("n0"));
            _wager.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}<NewLine/>{2}</Text>", "TaptitudeZoomUI",
                                               "Wager", _bet.ToString("n0"));
            _doubleDown.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Double Down");
            _hit.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Hit");
            _stand.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Stand");
            _split.SuperText = string.Format("<Text Align=\"Center\" Font=\"Fonts\\{0}\" Color=\"White\" Scale=\"0.35\">{1}</Text>", "TaptitudeZoomUI",
                                               "Split");
        }

        /// <summary>
        /// Everything is disabled once the level is complete. Bet actions need the Betting state,
        /// play actions need TwoCard or MultiCard on a valid current hand.
        /// </summary>
        private void ResetButtonEnabled()
        {
            var gameData = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

            _cashout.IsEnabled = !IsComplete;

            _clear.IsEnabled = !IsComplete && _bet > 0 && State == BlackJackState.Betting;

            // Coins left after the pending bet. The one-unit button needs only one coin because
            // MakeBet caps the stake at what is left.
            var coins = gameData.GetCoinCount() - _bet;
            // Example with bet sizes 1, 5, 25, a balance of 30 and a wager of 10: 20 coins remain,
            // so 1 and 5 are enabled and 25 is not.
            _bet1.IsEnabled = !IsComplete && coins > 0 && _bet < _betAmount25 && State == BlackJackState.Betting;
            // No bet button works once the wager reaches the largest bet size.
            _bet5.IsEnabled = !IsComplete && coins >= _betAmount5 && _bet < _betAmount25 && State == BlackJackState.Betting;
            _bet25.IsEnabled = !IsComplete && coins >= _betAmount25 && _bet < _betAmount25 && State == BlackJackState.Betting;
            _deal.IsEnabled = !IsComplete && _bet > 0 && State == BlackJackState.Betting;

            _coins.IsEnabled = false;
            _wager.IsEnabled = false;

            _doubleDown.IsEnabled = !IsComplete && State == BlackJackState.TwoCard && 
                                    CanUseDoubleDown() && _playerHands[_playerHandIdx].IsValid;
            // States such as Dealing, Hitting and Splitting fall outside this test, so taps made
            // while a card is still moving do nothing.
            _hit.IsEnabled = !IsComplete && (State == BlackJackState.TwoCard || State == BlackJackState.MultiCard) && _playerHands[_playerHandIdx].IsValid;
            // Stand and Split are only ever available when Hit is.
            _stand.IsEnabled = _hit.IsEnabled;
            _split.IsEnabled = _hit.IsEnabled && CanUseSplit();
        }

        /// <summary>
        /// The prompt is only written while the instruction hand is valid, which is the betting
        /// phase; during play its label stays hidden from the Deal handler's Clear.
        /// </summary>
        private void UpdateInstructionsText()
        {
            if (_reasonOverride != null)
            {
                _instructionHand.SetStatusText(_reasonOverride, Theme.CircleStrokeColor, UILayer);
            }
            else
            {
                if (_instructionHand.IsValid)
                {
                    if (_bet == 0)
                    {
                        // With nothing bet and the one-unit button off, either the balance is
                        // empty or the level is complete; only the first case shows the cash-out
                        // hint.
                        if (_bet1.IsEnabled)
                            _instructionHand.SetStatusText("Place a bet", Theme.CircleStrokeColor, UILayer);
                        else if (!IsComplete)
                            _instructionHand.SetStatusText("No coins, Cash Out", Theme.CircleStrokeColor, UILayer);
                    }
                    else
                    {
                        // A wager at the cap or with no coins left to add can only be dealt, so
                        // the prompt drops the Bet option.
                        if (_bet < _betAmount25 && _bet1.IsEnabled)
                            _instructionHand.SetStatusText("Bet or Deal", Theme.CircleStrokeColor, UILayer);
                        else
                            _instructionHand.SetStatusText("Press Deal", Theme.CircleStrokeColor, UILayer);
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces the first button of each column with Split, Double Down, Stand and Hit. Deal
        /// calls this and Reset calls SetBettingUI, which undoes it, once per round each.
        /// </summary>
        private void SetPlayUI()
        {
            _stack_col1.Children.Remove(_clear);
            _stack_col1.Children.Insert(0, _split);

            _stack_col2.Children.Remove(_bet1);
            _stack_col2.Children.Insert(0, _doubleDown);

            _stack_col3.Children.Remove(_bet5);
            _stack_col3.Children.Insert(0, _stand);
            
            _stack_col4.Children.Remove(_bet25);
            _stack_col4.Children.Insert(0, _hit);
            
            UpdateUI();
        }
        
        /// <summary>
        /// Puts Clear, the three bet buttons back at the top of their columns and removes the play
        /// buttons.
        /// </summary>
        private void SetBettingUI()
        {
            _stack_col1.Children.Remove(_split);
            _stack_col1.Children.Insert(0, _clear);

            _stack_col2.Children.Remove(_doubleDown);
            _stack_col2.Children.Insert(0, _bet1);

            _stack_col3.Children.Remove(_stand);
            _stack_col3.Children.Insert(0, _bet5);
            
            _stack_col4.Children.Remove(_hit);
            _stack_col4.Children.Insert(0, _bet25);
            
            UpdateUI();
        }

        private bool CanUseDoubleDown()
        {
            // Double down is offered only before any split, on the first two cards of the first
            // hand, and once per round.
            return !_doubleDownUsed &&
                    _playerHands[0].Cards.Count == 2 &&
                    _playerHands[1].Cards.Count == 0 &&
                    CanDoubleWager();
        }

        /// <summary>
        /// Needs a free slot, exactly two cards with the same card Value and enough coins for a
        /// second stake. Value is compared rather than the numeric score, so 8 and 8 can split but
        /// 10 and King cannot.
        /// </summary>
        private bool CanUseSplit()
        {
            return _splitCount < _playerHands.Length - 1 && _playerHands[_playerHandIdx].Cards.Count == 2 &&
                   _playerHands[_playerHandIdx].Cards[0].Value == _playerHands[_playerHandIdx].Cards[1].Value &&
                   CanDoubleWager();
        }

        /// <summary>
        /// The wager has already been paid, so the coins left must cover a second bet of the same
        /// size.
        /// </summary>
        private bool CanDoubleWager()
        {
            var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            return upgrades.GetCoinCount() >= _bet;
        }

        private void MakeBet(int bet)
        {
            var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            // The added amount is cut to the coins not yet wagered, and the total wager is capped
            // at the largest bet size. Example: bet sizes 1, 5, 25 with a wager of 22, pressing 5
            // gives 25, not 27.
            bet = (int)Math.Min(bet, upgrades.GetCoinCount() - _bet);
            _bet = Math.Min(_bet + bet, _betAmount25);
            UpdateUI();
        }
        
        /// <summary>
        /// Rebuilds the deck, marks the current hand live and deals four cards half a second apart.
        /// Play buttons stay off until the last card's callback moves the state to TwoCard.
        /// </summary>
        private void Deal()
        {
            _deck.ClearCards();
            _deck.AddStandardCards(Sprites.CardBackTheme.Blue);

            State = BlackJackState.Dealing;

            // Reset leaves the index at 0, so this is normally slot 0.
            _playerHands[_playerHandIdx].IsValid = true;
            _playerHands[_playerHandIdx].IsFinished = false;

            // Cards go player, dealer, player, dealer, each half a second apart. The last dealer
            // card stays face down.
            for (int i = 0; i < 4; i++)
            {
                // Even steps go to the player and odd steps to the dealer; step 2 is the player's
                // second card and step 3 the dealer's hole card.
                bool isPlayer = i%2 == 0;
                bool isLastPlayer = i == 2;
                bool isLast = i == 3;

                var hand = _playerHands[_playerHandIdx];
                if (!isPlayer)
                    hand = _dealerHand;

                // The flags and hand are locals of the loop body, so each callback keeps the
                // values from its own step. Step 3 is dealt without a flip, so that card stays
                // face down.
                DealCard(hand, !isLast, 0.5f * i, delegate
                {
                    // The player's total is shown once their second card lands. The blackjack
                    // check waits for the last card.
                    if (isLastPlayer)
                        hand.SetValueText(GetBestValueOfCards(hand).ToString(), UILayer);
                    if (isLast)
                    {
                        State = BlackJackState.TwoCard;
                        // Only the player's natural is checked now. A dealer natural alone is
                        // found when the hole card is turned in DoDealerTurn.
                        DetectBlackJack(true);
                    }
                });
            }
        }

        /// <summary>
        /// Takes the card at index 0 of the deck, puts its sprite on the card layer and appends it
        /// to the hand, then slides every card of the hand into its centred spot. The sound and the
        /// moves begin after beginOffset.
        /// </summary>
        private void DealCard(BlackJackHand hand, bool flip, float beginOffset, Action onCompleted)
        {
            var card = _deck.GetCard(0);
            _deck.RemoveCard(card);

            _cardLayer.SpriteManager.Root.Children.Add(card);
            hand.Cards.Add(card);

            Vector2 offset = new Vector2(40, 0);
            // Centres the hand on its position. Example: three cards start 40 to the left of
            // centre, then sit at -40, 0 and +40.
            Vector2 v = -offset * (hand.Cards.Count - 1)/2f;

            // The sprite jumps to the deal point at once, while its move only starts after the
            // delay.
            card.Position = _dealPosition;

            // Every card in the hand slides to its new spot, but only the new card may flip or
            // report completion.
            for (int i = hand.Cards.Count - 1; i >= 0; i--)
            {
                bool flipCard = flip;
                var c = hand.Cards[i];
                bool isLast = c == card;
                if (!isLast)
                    flipCard = false;
                // Example with two cards: v is -20, so the cards go to -20 and +20 in X from the
                // hand position.
                AnimateCardToPoint(c, v + i*offset + hand.Position, _dealAnimationLength, beginOffset, flipCard, isLast ? onCompleted : null);
            }

            // The deal sound is timed to the moment the card starts moving.
            new Timer(ClockManager, beginOffset, true, delegate
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\Deal", SoundEffectPlayFlags.None);
            });
        }

        private void ClearCards(Action onCompleted)
        {
            // The count must include every card, dealer and player, because the completion
            // delegate waits for all of them.
            int totalCards = _dealerHand.Cards.Count;

            for (int i = 0; i < _playerHands.Length; i++)
                totalCards += _playerHands[i].Cards.Count;

            // Counts down once per card animation; only when every card is back at the deal point
            // are the sprites removed and the hands cleared. If no cards are on the table the
            // count starts at zero and onCompleted is never called.
            Action completed = delegate
            {
                totalCards--;
                if (totalCards == 0)
                {
                    for (int i = 0; i < _playerHands.Length; i++)
                    {
                        foreach (var card in _playerHands[i].Cards)
                        {
                            // Sprites are detached from their layer before Clear drops the list,
                            // since Clear does not touch them.
                            card.Parent.Children.Remove(card);
                        }
                        _playerHands[i].Clear();
                    }
                    
                    foreach (var card in _dealerHand.Cards)
                    {
                        card.Parent.Children.Remove(card);
                    }
                    _dealerHand.Clear();

                    if (onCompleted != null)
                        onCompleted();
                }
            };
            
            // Each hand's cards leave 0.25 apart starting at zero, so all hands and the dealer
            // sweep away together rather than one after another.
            float val = 0;

            for (int i = 0; i < _playerHands.Length; i++)
            {
                val = 0;
                foreach (var card in _playerHands[i].Cards)
                {
                    AnimateCardToPoint(card, _dealPosition, _dealAnimationLength, val, false, completed);
                    val += .25f;
                }
            }
            
            val = 0;
            foreach (var card in _dealerHand.Cards)
            {
                AnimateCardToPoint(card, _dealPosition, _dealAnimationLength, val, false, completed);
                val += .25f;
            }
        }

        /// <summary>
        /// Waits beginOffset, then replaces any move already running on the card with a new one
        /// from its current spot to point, optionally flipping it on the way and calling onComplete
        /// on arrival.
        /// </summary>
        private void AnimateCardToPoint(CardSprite card, Vector2 point, float duration, float beginOffset, bool flip, Action onComplete)
        {
            new Timer(ClockManager, beginOffset, true, delegate
            {
                // Example: an old 0.75 move at progress 0.6 has 0.3 left, so a new 0.75 request
                // runs in 0.3.
                if (card.PositionAnimation != null)
                {
                    // When a card is still moving, the new move takes no longer than the time the
                    // old move had left, so a retarget never slows a card that was nearly done.
                    duration = Math.Max(0, (float)Math.Min(duration, card.PositionAnimation.Duration * (1 - card.PositionAnimation.Progress)));
                    card.PositionAnimation.Stop();
                }
                card.PositionAnimation = new Vector2FromToAnimation(ClockManager)
                {
                    From = card.Position,
                    To = point,
                    Duration = duration,
                    Apply = v =>
                    {
                        card.Position = v;
                        // The flip is clamped to fire once, halfway through the move; the flag is
                        // cleared before Flip so later Apply calls skip it.
                        if (flip && card.PositionAnimation.Progress > .5f)
                        {
                            flip = false;
                            card.Flip(ClockManager);
                        }
                    }
                };
                // The field is cleared before onComplete so a callback that starts another move on
                // this card does not see a running one.
                card.PositionAnimation.Complete += ((s, e) =>
                {
                    card.PositionAnimation = null;
                    if (onComplete != null)
                        onComplete();
                });
                card.PositionAnimation.Start();
            });
        }
        
        /// <summary>
        /// Deals one face-up card. The state is Hitting while it moves, which turns the play
        /// buttons off. For a player hand the bust check uses _playerHandIdx, so callers only hit
        /// the current hand; dealer hits leave the state as is.
        /// </summary>
        private void Hit(BlackJackHand hand, Action onCompleted)
        {
            State = BlackJackState.Hitting;
            DealCard(hand, true, 0, delegate
            {
                if (hand != _dealerHand)
                {
                    State = BlackJackState.MultiCard;
                    DetectPlayerBust(_playerHandIdx);
                }

                // The total is written after the bust check, so a busted hand still shows its
                // total, such as 24.
                hand.SetValueText(GetBestValueOfCards(hand).ToString(), UILayer);

                if (onCompleted != null)
                    onCompleted();
            });
        }

        /// <summary>
        /// With player true, a player natural is either a push against a dealer natural or a paid
        /// blackjack. With false, only the dealer is checked, after the hole card turns.
        /// </summary>
        private void DetectBlackJack(bool player)
        {
            if (player)
            {
                if (IsBlackJackDraw(_playerHands[_playerHandIdx]))
                {
                    if (IsBlackJackDraw(_dealerHand))
                    {
                        _dealerHand.SetValueText(GetBestValueOfCards(_dealerHand).ToString(), UILayer);
                        _dealerHand.SetStatusText("Push", Color.Gold, UILayer);

                        // On a double blackjack the hole card is turned up so the player can see
                        // the push.
                        if (_dealerHand.Cards.Count > 1 && _dealerHand.Cards[1].IsFacingDown)
                            _dealerHand.Cards[1].Flip(ClockManager);

                        // DoPush returns the stake; the following status call replaces DoPush's
                        // label colour with gold.
                        DoPush(_playerHandIdx);
                        _playerHands[_playerHandIdx].SetStatusText("Push", Color.Gold, UILayer);
                        Reset();
                    }
                    else
                        DoPlayerBlackJack();
                }
            }
            else
            {
                if (IsBlackJackDraw(_dealerHand))
                {
                    DoDealerBlackJack();
                }
            }
        }

        /// <summary>
        /// True only for two cards, one an ace and the other worth 10. Example: Ace and Queen is
        /// true; two aces give 1 and 1 and are false.
        /// </summary>
        private bool IsBlackJackDraw(BlackJackHand hand)
        {
            if (hand.Cards.Count == 2)
            {
                if (hand.Cards[0].Value == CardValue.Ace || hand.Cards[1].Value == CardValue.Ace)
                {
                    if (GetNumericValue(hand.Cards[0].Value) == 10 || GetNumericValue(hand.Cards[1].Value) == 10)
                        return true;
                }
            }
            return false;
        }

        private void DetectPlayerBust(int playerHandIdx)
        {
            // Aces count as 1 here, so a hand busts only when its lowest possible total is over
            // 21.
            int total = 0;
            foreach (var card in _playerHands[playerHandIdx].Cards)
            {
                // Example: King, Six and Ace total 17 here and do not bust.
                total += GetNumericValue(card.Value);
            }

            if (total > 21)
                DoPlayerBust(playerHandIdx);
        }

        /// <summary>
        /// Marks the current hand finished and moves down to the next unfinished slot. When none is
        /// left, the dealer plays if any hand is still valid, otherwise the round resets.
        /// </summary>
        private void FinishCurrentHand()
        {
            _playerHands[_playerHandIdx].IsFinished = true;
            // Split hands are played from the highest index down to zero, skipping hands already
            // finished.
            do
            {
                // Example after one split: play is on slot 1; finishing it moves to slot 0, and
                // finishing slot 0 reaches -1 and ends the player's turn.
                _playerHandIdx--;
            }
            while (_playerHandIdx >= 0 && _playerHands[_playerHandIdx].IsFinished);

            if (_playerHandIdx < 0)
            {
                // Despite its name this flag is true when no hand is still valid; then every hand
                // busted and the round resets without a dealer turn.
                bool anyValidHands = true;
                for (int i = 0; i < _playerHands.Length; i++)
                {
                    if (_playerHands[i].IsValid)
                    {
                        anyValidHands = false;
                        DoDealerTurn();
                        break;
                    }
                }

                if (anyValidHands)
                    Reset();

                // Index goes back to zero so the next round and later reads of the current hand
                // stay inside the array.
                _playerHandIdx = 0;
            }
            else if (_playerHands[_playerHandIdx].Cards.Count == 1)
            {
                Hit(_playerHands[_playerHandIdx], null);
            }

            UpdateUI();
        }

        /// <summary>
        /// The hand is marked invalid first, so DoDealerWin sees it as invalid and leaves the Bust
        /// label in place; no coins move because the stake was taken at the deal.
        /// </summary>
        private void DoPlayerBust(int playerHandIdx)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, new string[] {"Sounds\\Explosion1", "Sounds\\Explosion2"});
            _playerHands[playerHandIdx].IsValid = false;
            _playerHands[playerHandIdx].SetStatusText("Bust", Color.Red*.75f, UILayer);
            DoDealerWin(playerHandIdx);
            FinishCurrentHand();
        }

        /// <summary>
        /// After a one-second pause every hand still valid is paid as a win, then the round resets.
        /// </summary>
        private void DoDealerBust()
        {
            _dealerHand.SetStatusText("Bust", Color.Red*.75f, UILayer);

            State = BlackJackState.DealerBust;
            new Timer(ClockManager, 1, true, delegate
            {
                for (int i = 0; i < _playerHands.Length; i++)
                {
                    if (_playerHands[i].IsValid)
                        DoPlayerWin(i);
                }

                Reset();
            });
        }

        private void DoPlayerStand(int playerHandIdx)
        {
            _playerHands[playerHandIdx].SetStatusText("Stand", Theme.CircleStrokeColor, UILayer);
            FinishCurrentHand();
        }

        /// <summary>
        /// The dealer total is taken now, and after one second every valid hand is compared with
        /// it: higher wins, lower loses, equal pushes. The dealer's own label shows the outcome
        /// only when exactly one hand is compared.
        /// </summary>
        private void DoDealerStand()
        {
            _dealerHand.SetStatusText("Stand", Theme.CircleStrokeColor, UILayer);

            State = BlackJackState.DealerStand;
            var dealerTotal = GetBestValueOfCards(_dealerHand);

            int numValidHands = 0;
            for (int i = 0; i < _playerHands.Length; i++)
            {
                if (_playerHands[i].IsValid)
                    numValidHands++;
            }

            new Timer(ClockManager, 1, true, delegate
            {
                for (int i = 0; i < _playerHands.Length; i++)
                {
                    if (_playerHands[i].IsValid)
                    {
                        int playerTotal = GetBestValueOfCards(_playerHands[i]);
                        if (dealerTotal > playerTotal)
                        {
                            DoDealerWin(i);
                            if (numValidHands == 1)
                                _dealerHand.SetStatusText("Win", Color.LightGreen, UILayer);
                        }
                        else if (playerTotal > dealerTotal)
                        {
                            DoPlayerWin(i);
                            if (numValidHands == 1)
                                _dealerHand.SetStatusText("Lose", Color.Red*.75f, UILayer);
                        }
                        else
                        {
                            DoPush(i);
                            if (numValidHands == 1)
                                _dealerHand.SetStatusText("Push", Theme.CircleStrokeColor, UILayer);
                        }
                    }
                }
                Reset();
            });
        }

        private void DoDealerTurn()
        {
            // The state is set first so the check after the hole card flips can tell whether a
            // dealer blackjack ended the round.
            State = BlackJackState.DealerTurn;

            // Only runs the dealer turn while the hole card is still face down; this guards
            // against running it twice for one round.
            if (_dealerHand.Cards.Count > 0 && _dealerHand.Cards[1].IsFacingDown)
            {
                _dealerHand.Cards[1].Flip(ClockManager, delegate
                {
                    DetectBlackJack(false);
                    _dealerHand.SetValueText(GetBestValueOfCards(_dealerHand).ToString(), UILayer);
                    
                    // DetectBlackJack may move the state to DealerBlackJack, which ends the round,
                    // so the dealer only draws while the state is still DealerTurn.
                    if (State == BlackJackState.DealerTurn)
                        MakeDealerDecision();
                });
            }
            else
                OnLevelComplete();
        }

        /// <summary>
        /// Recursive through Hit callbacks: each draw waits for its card to land before deciding
        /// again, so the dealer draws one card at a time.
        /// </summary>
        private void MakeDealerDecision()
        {
            bool soft = false;
            int req = GetBestValueOfCards(_dealerHand, out soft);

            // With SoftSpot the dealer keeps hitting on a soft 17; otherwise any 17 stands.
            bool stayOnSoft = false;
            // Example: Six and Ace is soft 17; with SoftSpot the dealer hits, without it the
            // dealer stands.
            if (req == 17)
            {
                if (soft && EnabledUpgrades.ContainsKey("SoftSpot"))
                    stayOnSoft = true;
            }

            if (req < 17 || stayOnSoft)
            {
                Hit(_dealerHand, delegate
                {
                    MakeDealerDecision();
                });
            }
            else if (req > 21)
            {
                DoDealerBust();
            }
            else
            {
                DoDealerStand();
            }
        }

        private void DoPlayerBlackJack()
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\slotbeep", SoundEffectPlayFlags.None);
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\applause", SoundEffectPlayFlags.None);
            
            State = BlackJackState.PlayerBlackJack;

            // Pays back the stake plus one and a half times it, rounding the half up. Example: a
            // bet of 5 gives 10 + 3 = 13; with BlackerJack another 3 is added for 16.
            int won = 2 * _bet + (_bet + 1) / 2;
            if (EnabledUpgrades.ContainsKey("BlackerJack"))
                won += (_bet + 1) / 2;

            UpdateCoins(won, _playerHands[_playerHandIdx].Position);
            _playerHands[_playerHandIdx].SetStatusText("Black Jack", Color.Gold, UILayer);
            Reset();
        }

        /// <summary>
        /// The stakes taken at the deal are simply kept; every hand still valid is only labelled as
        /// a loss.
        /// </summary>
        private void DoDealerBlackJack()
        {
            State = BlackJackState.DealerBlackJack;

            _dealerHand.SetStatusText("Black Jack", Color.Gold, UILayer);

            for (int i = 0; i < _playerHands.Length; i++)
            {
                if (_playerHands[i].IsValid)
                    _playerHands[i].SetStatusText("Lose", Color.Red*.75f, UILayer);
            }

            Reset();
        }

        private void DoPlayerWin(int playerHandIdx)
        {
            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\slotbeep", SoundEffectPlayFlags.None);

            // The stake was already taken from the coins when dealt, so paying twice the bet
            // returns it plus an even-money win.
            UpdateCoins(_bet*2, _playerHands[playerHandIdx].Position);
            _playerHands[playerHandIdx].SetStatusText("Win", Color.LightGreen, UILayer);
        }

        /// <summary>
        /// No coins move on a loss; the stake was taken when the cards were dealt.
        /// </summary>
        private void DoDealerWin(int playerHandIdx)
        {
            if (_playerHands[playerHandIdx].IsValid)
                _playerHands[playerHandIdx].SetStatusText("Lose", Color.Red*.75f, UILayer);
        }

        private void DoPush(int playerHandIdx)
        {
            // A push returns only the stake, so the net change for the round is zero.
            UpdateCoins(_bet, _playerHands[playerHandIdx].Position);
            _playerHands[playerHandIdx].SetStatusText("Push", Theme.CircleStrokeColor, UILayer);
        }

        /// <summary>
        /// Moves the current hand's second card into a free slot, charges another stake and makes
        /// the new hand current.
        /// </summary>
        private void DoSplit()
        {
            // A split costs another bet. _splitCount caps splits at one fewer than the hand slots in CanUseSplit.
            _splitCount++;

            UpdateCoins(-_bet, _playerHands[_playerHandIdx].Position);
            
            // The Splitting state turns off the play buttons until the moved card lands and the
            // new hand is hit.
            State = BlackJackState.Splitting;

            // The original hand keeps its first card; its shown total is reduced to that one
            // card's value.
            var card = _playerHands[_playerHandIdx].Cards[1];
            _playerHands[_playerHandIdx].Cards.Remove(card);

            _playerHands[_playerHandIdx].SetValueText(GetBestValueOfCards(_playerHands[_playerHandIdx]).ToString(), UILayer);

            int idx = _playerHandIdx;
            // The split card goes to the first free slot, one neither valid nor finished.
            // CanUseSplit keeps a slot free for every split.
            for (int i = 0; i < _playerHands.Length; i++)
            {
                if(!_playerHands[i].IsValid && !_playerHands[i].IsFinished)
                {
                    idx = i;
                    _playerHands[idx].IsValid = true;
                    _playerHands[idx].Cards.Add(card);
                    break;
                }
            }

            // The new hand gets its second card only once the moved card arrives, and play then
            // moves on to that new hand.
            AnimateCardToPoint(card, _playerHands[idx].Position, .5f, 0, false, delegate
            {
                State = BlackJackState.MultiCard;
                Hit(_playerHands[idx], null);
            });

            // The index changes at once, before the card lands, so the Hit in the callback and its
            // bust check both refer to the new hand.
            _playerHandIdx = idx;
        }

        private void Reset()
        {
            // Several paths can call Reset in one round; the state checks here and after the cards
            // are cleared make sure only one reset does the betting setup.
            if (State != BlackJackState.Betting)
            {
                // The one-second wait leaves the result labels on screen before the cards are
                // swept away.
                new Timer(ClockManager, 1, true, delegate
                {
                    ClearCards(delegate
                    {
                        if (State != BlackJackState.Betting)
                        {
                            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(@"Sounds\Shuffle", SoundEffectPlayFlags.None);
                            State = BlackJackState.Betting;
                            _splitCount = 0;
                            _reasonOverride = null;
                            _bet = 0;
                            _doubleDownUsed = false;

                            _playerHandIdx = 0;
                            // Only slot 0 is made valid; ClearCards has already cleared every
                            // hand, so the other slots start the round unused.
                            _playerHands[_playerHandIdx].IsValid = true;
                            _instructionHand.IsValid = true;

                            SetBettingUI();

                            // The upgrade panel is moved off screen while dealing and only brought
                            // back when the player can still bet.
                            if (_bet1.IsEnabled)
                                UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + 60, 0, 0);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Shows a floating label at a point that grows from nothing to five times its size while
        /// fading out over 1.25.
        /// </summary>
        private void DoTextAnimation(string text, Color color, Vector2 startPos)
        {
            var valueText = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Text = text,
                Position = startPos,
                Scale = Vector2.Zero,
                Color = color,
            };
            
            UILayer.SpriteManager.Root.Children.Add(valueText);
            
            var anim = new FloatFromToAnimation(ClockManager)
            {
                From = 0,
                To = 1,
                Duration = 1.25f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = v =>
                {
                    // Example: at progress 0.5 the label is at scale 2.5 and half of its colour.
                    valueText.Scale = new Vector2(5)*v;
                    valueText.Color = color*(1 - v);
                }
            };
            
            anim.Start();
            // The label removes itself when its grow and fade animation ends.
            anim.Complete += ((s, e) =>
            {
                valueText.Parent.Children.Remove(valueText);
            });
        }

        /// <summary>
        /// Same total, for callers that do not need to know whether an ace still counts 11.
        /// </summary>
        private int GetBestValueOfCards(BlackJackHand hand)
        {
            bool soft;
            return GetBestValueOfCards(hand, out soft);
        }

        /// <summary>
        /// Aces count 11 at first, then drop to 1 one at a time while the total is over 21.
        /// Example: Ace, Ace, Nine starts at 31, drops to 21 with one ace still at 11, so the hand
        /// is soft 21. Soft is true only while at least one ace still counts 11.
        /// </summary>
        private int GetBestValueOfCards(BlackJackHand hand, out bool soft)
        {
            int total = 0;
            // Number of aces still counted as 11; each drop to 1 takes 10 off the total.
            int count = 0;

            foreach (var card in hand.Cards)
            {
                int val = GetNumericValue(card.Value);
                if (val == 1)
                {
                    val = 11;
                    count++;
                }
                total += val;
            }

            while (total > 21 && count > 0)
            {
                total -= 10;
                count--;
            }

            soft = count > 0;
            
            return total;
        }

        /// <summary>
        /// Face cards score 10 and an ace scores 1 here; GetBestValueOfCards raises aces to 11
        /// where that does not bust.
        /// </summary>
        private int GetNumericValue(CardValue cardValue)
        {
            int val = -1;
            switch (cardValue)
            {
                case CardValue.Two: val = 2; break;
                case CardValue.Three: val = 3; break;
                case CardValue.Four: val = 4; break;
                case CardValue.Five: val = 5; break;
                case CardValue.Six: val = 6; break;
                case CardValue.Seven: val = 7; break;
                case CardValue.Eight: val = 8; break;
                case CardValue.Nine: val = 9; break;
                case CardValue.Ten:
                case CardValue.Jack:
                case CardValue.Queen:
                case CardValue.King: val = 10; break;
                case CardValue.Ace: val = 1; break;
            }

            // Any value not matched above is rejected, so a stray card value stops play instead of
            // being scored.
            if (val < 1)
                throw new Exception("Invalid Card");

            return val;
        }

        /// <summary>
        /// Changes the stored coin balance and the visit's net winnings by amount, shows the change
        /// as a floating label at pos and refreshes the buttons. Stakes are passed as negatives.
        /// </summary>
        private void UpdateCoins(int amount, Vector2 pos)
        {
            // Positive amounts get a plus sign; losses and zero are shown without one.
            DoTextAnimation(amount > 0 ? '+' + string.Format("{0:n0}", amount) : string.Format("{0:n0}", amount), 
                            amount > 0 ? Color.LightGreen : Color.DarkRed, pos);

            var upgrades = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            // The coin change is flushed at once, so the stake is spent even if play is left in
            // the middle of a hand.
            upgrades.AddCoinsAndFlush(amount);

            // Stakes and payouts both pass through here, so this stays the net result of every
            // round played.
            _totalWinnings += amount;

            UpdateUI();
        }
        
        /// <summary>
        /// The setter is the only place the round state changes, and UpdateUI runs on each write
        /// even when the value is unchanged.
        /// </summary>
        private BlackJackState State
        {
            get { return _state; }
            // Every state change refreshes the buttons and the instructions.
            set 
            { 
                _state = value;
                UpdateUI();
            }
        }

        /// <summary>
        /// Assigned in LoadLevel; the buttons, labels and floating text all live on this layer.
        /// </summary>
        private ScreenLayer UILayer { get; set; }

        #endregion
    }
}
