/*
 * Runs a wager-and-guess word game. A random adjective and noun from a dictionary asset make a
 * hidden two-word phrase. Each round the player spins a wager wheel to set a bet, then spins a
 * letter wheel to pick a letter. Each hidden copy of that letter is revealed and pays the bet plus
 * the bet per match into a running winnings total. The State property drives the whole flow: every
 * assignment refreshes button labels and enablement, and the action button, touch and flick
 * handlers all branch on it. Spinner slides and fades run as IOperation sequences, and winnings
 * reach the coin inventory only on cash out or when a spin lands on an unaffordable wager.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Animation;
using MiveNix.Util;
using MiveNix.Layout;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Descriptors;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class WordUpScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// One dictionary entry: the word itself, the part of speech it was filed under, and the
        /// synonyms that ResetLetters draws on for the hint line.
        /// </summary>
        private struct Word
        {
            public String Text { get; set; }
            public PartOfSpeech Part { get; set; }
            public List<String> Synonyms { get; set; }
        }

        /// <summary>
        /// A round moves from WaitingForPlay to WaitingForWagerSpin. It stays in WaitingForBet
        /// while the wager wheel runs, passes through ShowingLetterSelect to
        /// WaitingForLetterSelect, then to RevealingLetters. From there it returns either to
        /// WaitingForWagerSpin or, via Resetting, to WaitingForPlay.
        /// </summary>
        private enum GameState
        {
            WaitingForPlay,
            WaitingForWagerSpin,
            WaitingForBet,
            ShowingLetterSelect,
            WaitingForLetterSelect,
            RevealingLetters,
            Resetting
        }

        /// <summary>
        /// LoadWords assigns only Noun and Adjective; Unknown is simply the default value of the
        /// enum.
        /// </summary>
        private enum PartOfSpeech
        {
            Unknown,
            Adjective,
            Noun
        }

        private NotificationSprite notify;
        /// <summary>
        /// Winnings held apart from the coin inventory. UpdateTotalWinnings raises it, UpdateCoins
        /// draws bets from it before touching coins, and it doubles as the score.
        /// </summary>
        private int totalWinnings;

        private ScreenLayer UILayer { get; set; }
        private ScreenLayer wordLayer;

        /// <summary>
        /// Current wager. ResetPlayState and WaitForWager zero it, and MakeBet sets it, capped at
        /// betAmount25.
        /// </summary>
        private int bet;
        /// <summary>
        /// Count of fully solved phrases on this screen. It is only ever incremented, and
        /// RevealLetters submits its best value to stats.
        /// </summary>
        private int streak;

        /// <summary>
        /// Four 120-wide columns in one bottom-centred horizontal panel, each holding one button.
        /// </summary>
        private StackPanel stack_col1;
        private StackPanel stack_col2;
        private StackPanel stack_col3;
        private StackPanel stack_col4;

        private GameButton cashout;
        private GameButton wager;
        private GameButton coins;
        private GameButton action;

        /// <summary>
        /// Id of the touch that started on a spinner; -1 means no touch is tracked.
        /// </summary>
        private int touchID = -1;
        /// <summary>
        /// Lowest and highest values on the wager wheel. LoadSpinners spreads the ten slices
        /// between them, and ResetUpgrades replaces both according to the enabled upgrades.
        /// </summary>
        private int betAmount5 = 5;
        private int betAmount25 = 25;

        private List<Word> nouns = new List<Word>();
        private List<Word> adjectives = new List<Word>();

        private SpinnerSprite letterSpinner;
        private SpinnerSprite wagerSpinner;
        /// <summary>
        /// The spinner the current gesture began on. Move and flick events are routed to it.
        /// </summary>
        private Sprite lastHitSprite;

        /// <summary>
        /// One sprite per character of the current phrase. A sprite counts as revealed once it has
        /// a parent, which is how RevealLetters tells hidden letters from shown ones.
        /// </summary>
        private List<TextSprite> letterSprites = new List<TextSprite>();
        /// <summary>
        /// The ten underline slots that revealed letters are placed above, matched by character
        /// index.
        /// </summary>
        private List<TaptitudeRectangleSprite> emptySprites = new List<TaptitudeRectangleSprite>();

        private TextSprite hintSprite;

        public WordUpScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Shows the inventory HUD as a vertical strip centred on the left edge;
            // SetHudVisibility slides it in and out.
            this.UpgradeHud.IsInventoryEnabled = true;
            this.UpgradeHud.Orientation = Orientation.Vertical;
            this.UpgradeHud.VerticalAlignment = VerticalAlignment.Center;
        }

        protected override void SetUpgradeHudMargin()
        {
            // The top margin is the default HUD margin plus 110, plus 70 more when the top 80
            // pixels are usable. SetHudVisibility repeats this formula, so the two must change
            // together.
            this.UpgradeHud.Margin = new Thickness(10, this.GetDefaultHudTopMargin() + 110 + (this.TaptitudeGame.CanUseTop80Pixels() ? 70 : 0), 0, 0);
        }

        public override String GetScoreText()
        {
            // The n0 format gives group separators and no decimals, so 12345 shows as 12,345 in an
            // English culture.
            return String.Format("{0:n0}", this.totalWinnings);
        }

        public override void UpdateScore()
        {
            this.Score = this.totalWinnings;
        }

        public override void LoadLevel()
        {
            // Order matters below. Words must load and spinners must exist before ResetLetters and
            // ResetPlayState run, and the buttons must exist before any State assignment, because
            // the setter calls UpdateUI.
            base.LoadLevel();

            var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);

            this.UILayer = this.AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));
            this.wordLayer = this.AddLayer(CameraManager.CreateOverlay(this.ScreenManager.Game.GraphicsDevice.PresentationParameters));

            this.LoadWords();

            // Slot layout: row y of 170, left margin d of 28, gap s of 10 and slot width w of 33.
            float y = 170;

            float d = 28;
            float s = 10;

            float w = 33;

            for (int i = 0; i < 10; i++)
            {
                // The second five slots are pushed right by one extra gap and slot width to
                // separate the two words. For example, i = 4 gives 28 + 4 × 43 = 200, and i = 5
                // gives 28 + 5 × 43 + 43 = 286.
                float x = d + i * (w + s) + (i > 4 ? s + w : 0);

                TaptitudeRectangleSprite sprite = new TaptitudeRectangleSprite(this.Content)
                {
                    Width = w,
                    Height = 10,
                    StrokeThickness = 1,
                    StrokeColor = Color.Black,
                    Color = Color.White,
                    Position = new Vector2(x, y)
                };

                this.emptySprites.Add(sprite);
                this.wordLayer.SpriteManager.Root.Children.Add(sprite);
            }
            
            // The hint starts transparent; ShowHints fades it in and HideHints fades it out.
            this.hintSprite = new TextSprite(this.TaptitudeGame.ZoomUIFont)
            {
                Position = new Vector2(240, 645),
                Color = Color.Transparent,
                Scale = new Vector2(0.5f)
            };
            this.wordLayer.SpriteManager.Root.Children.Add(this.hintSprite);

            this.notify = new NotificationSprite(this.Content)
            {
                Position = new Vector2(480, 600),
                Color = Theme.CircleColor,
                StrokeColor = Theme.CircleStrokeColor
            };

            // Builds both spinners without adding them to any layer; the Show sequences attach
            // them when needed.
            this.LoadSpinners();

            this.UILayer.SpriteManager.Root.Children.Add(this.notify);

            StackPanel panel;
            {
                this.UILayer.LayoutManager.RootElement.Children.Add(panel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(3)
                });

                panel.Children.Add(this.stack_col1 = new StackPanel
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                });

                panel.Children.Add(this.stack_col2 = new StackPanel
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                });

                panel.Children.Add(this.stack_col3 = new StackPanel
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                });

                panel.Children.Add(this.stack_col4 = new StackPanel
                {
                    Width = 120,
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center
                });

                this.stack_col1.Children.Add(this.cashout = new GameButton(this, this.UILayer)
                {
                    Margin = new Thickness(5, 5, 5, 5)
                });

                // Credits the winnings to the inventory and ends the level. ResetButtonEnabled
                // enables this button only in WaitingForPlay.
                this.cashout.Pressed += (sender, e) =>
                {
                    if (!this.IsPaused)
                    {
                        this.ApplyTotalWinnings();
                        this.OnLevelComplete();
                        this.UpdateUI();
                    }
                };

                this.stack_col2.Children.Add(this.coins = new GameButton(this, this.UILayer)
                {
                    Margin = new Thickness(5, 5, 5, 5)
                });

                this.stack_col3.Children.Add(this.wager = new GameButton(this, this.UILayer)
                {
                    Margin = new Thickness(5, 5, 5, 5)
                });


                this.stack_col4.Children.Add(this.action = new GameButton(this, this.UILayer)
                {
                    Margin = new Thickness(5, 5, 5, 5)
                });

                // One button with three meanings, depending on State. Its labels in
                // ResetButtonText (Spin, Confirm, Play) follow the same branches.
                this.action.Pressed += (sender, e) =>
                {
                    if (!this.IsPaused)
                    {
                        if (this.State == GameState.WaitingForWagerSpin)
                        {
                            this.ExecuteSequence(this.DoWagerSpin(false));
                        }
                        else if (this.State == GameState.WaitingForLetterSelect)
                        {
                            // State changes before the sequence starts. RevealingLetters is not
                            // among the enabled states in ResetButtonEnabled, so the button
                            // disables itself immediately.
                            this.State = GameState.RevealingLetters;
                            this.ExecuteSequence(this.RevealLetters());
                        }
                        else if (this.State == GameState.WaitingForPlay)
                        {
                            // Re-reads the enabled upgrades while still in WaitingForPlay, so the
                            // wager range matches them before WaitForWager shows the wheel.
                            this.ResetUpgrades(ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame));
                            this.ExecuteSequence(this.WaitForWager());
                        }
                    }
                };

                // Tops the inventory up by 100 coins whenever it holds fewer than 10 on entering
                // the level.
                if (service.GetCoinCount() < 10)
                {
                    service.AddCoins(100);
                }

                this.UpdateUI();
                this.ResetLetters();
                this.ResetPlayState();
            }
        }

        /// <summary>
        /// Each line is expected as word|parts|synonyms, with the last two comma-separated. For
        /// example, merry|adjective|happy,jolly becomes an adjective with synonyms happy and jolly.
        /// Lines with fewer than three fields or an empty list are skipped. So is any line whose
        /// word or synonyms the UI font cannot draw, since those strings are rendered later.
        /// </summary>
        private void LoadWords()
        {
            Stream stream = this.Content.Load<Stream>("WordDictionaries\\5LetterPartsOfSpeech");
            // Rewinds so the read always starts from the beginning, whatever position the loaded
            // stream was left at.
            stream.Seek(0, SeekOrigin.Begin);

            StreamReader reader = new StreamReader(stream);

            String[] splitter = { "|" };
            String[] splitterb = { "," };

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine().Trim();
                var split = line.Split(splitter, StringSplitOptions.RemoveEmptyEntries);

                if (split.Count() < 3)
                    continue;

                var partOfSpeech = split[1].Split(splitterb, StringSplitOptions.RemoveEmptyEntries);
                if (partOfSpeech.Count() < 1)
                    continue;

                var synonyms = split[2].Split(splitterb, StringSplitOptions.RemoveEmptyEntries);
                if (synonyms.Count() < 1)
                    continue;

                String text = split[0].Trim();
                if (!this.VerifyText(text))
                    continue;

                Boolean synonymsVerified = true;
                List<String> list = new List<String>(synonyms);
                foreach (String str in list)
                {
                    if (!this.VerifyText(str))
                    {
                        synonymsVerified = false;
                        break;
                    }
                }

                if (!synonymsVerified)
                    continue;

                // Only the first listed part of speech decides the list; words filed under
                // anything but noun or adjective are dropped.
                String p = partOfSpeech[0].Trim().ToLower();
                if (p == "noun")
                {
                    this.nouns.Add(new Word() { Text = text, Part = PartOfSpeech.Noun, Synonyms = list });
                }
                else if (p == "adjective")
                {
                    this.adjectives.Add(new Word() { Text = text, Part = PartOfSpeech.Adjective, Synonyms = list });
                }
            }
        }

        /// <summary>
        /// Returns true only if every character is in the ZoomUIFont character set; an empty string
        /// passes because the loop never runs.
        /// </summary>
        private Boolean VerifyText(String text)
        {
            Boolean verified = true;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!this.TaptitudeGame.ZoomUIFont.Characters.Contains(c))
                {
                    verified = false;
                    break;
                }
            }
            return verified;
        }

        /// <summary>
        /// Each call creates new instances for both spinner fields. ResetWagerSpinner calls it
        /// again to rebuild the wager wheel for a new bet range.
        /// </summary>
        private void LoadSpinners()
        {
            float r = 300;

            this.letterSpinner = new SpinnerSprite(this)
            {
                Radius = r,
                SelectedAngle = 0,
                SpinType = SpinnerSprite.SpinnerType.Right
            };

            int letterCount = 26;
            String letters = "abcdefghijklmnopqrstuvwxyz";

            for (int i = 0; i < letterCount; i++)
            {
                // Twenty-six equal slices, each taking 1/26 of the circle.
                var slice = new PieSlice(1.0f / letterCount)
                {
                    Color = Color.White,
                    SelectedColor = Color.LightGreen,
                    StrokeColor = Color.Black,
                    StrokeThickness = 2
                };

                String letter = letters[i].ToString();
                // The tag carries the letter that RevealLetters compares against each phrase
                // character's text.
                slice.Tag = letter;

                var letterSprite = new TextSprite(this.TaptitudeGame.ZoomUIFont)
                {
                    Position = new Vector2(r - 30, 0),
                    Text = letter,
                    Color = Color.Black
                };

                slice.Children.Add(letterSprite);

                this.letterSpinner.AddSlice(slice);
            }

            // The wager wheel's selection sits at angle Pi, the side facing the screen.
            // ShowSpinnerRight parks its centre at 480 + 300 + 50 − 170 = 660, so only its left
            // part is on screen.
            this.wagerSpinner = new SpinnerSprite(this)
            {
                Radius = r,
                SelectedAngle = MathHelper.Pi,
                SpinType = SpinnerSprite.SpinnerType.Left
            };

            int wagerCount = 10;
            for (int i = 0; i < wagerCount; i++)
            {
                float frac = 1.0f / wagerCount;
                var slice = new PieSlice(frac)
                {
                    Color = Color.White,
                    SelectedColor = Color.LightGreen,
                    StrokeColor = Color.Black,
                    StrokeThickness = 2
                };

                // Values step linearly across ten slices. With the default 1 to 5, slice 0 is 1,
                // slice 9 is 5, and slice 4 is 1 + 4 × 4/9 ≈ 2.78. DoWagerSpin later reads the tag
                // back with float.Parse and truncates it to an int.
                String amt = LevelManager.CountConverter(MathHelper.Lerp(this.betAmount5, this.betAmount25, (float)i / (wagerCount - 1)));
                slice.Tag = amt;

                var icon = new FrameSprite(this.TaptitudeGame.ZoomUiBuilder.CoinIcon)
                {
                    Scale = new Vector2(0.5f),
                    Rotation = MathHelper.Pi,
                    Position = new Vector2(r - 20, 0)
                };

                var amtSprite = new TextSprite(this.TaptitudeGame.ZoomUIFont)
                {
                    Text = amt,
                    Color = Color.Black,
                    Rotation = MathHelper.Pi,
                    Scale = new Vector2(0.65f)
                };

                Vector2 sz = amtSprite.MeasureSize;
                // Places the amount text 20 units inward of the coin icon at radius 280, shifted
                // by half its scaled width.
                amtSprite.Position = new Vector2(icon.Position.X - 20 - sz.X * amtSprite.Scale.X / 2, 0);

                slice.Children.Add(icon);
                slice.Children.Add(amtSprite);

                this.wagerSpinner.AddSlice(slice);
            }
        }

        private void SetHudVisibility(Boolean visible, float delay)
        {
            // Slides the HUD's left margin to 10 (shown) or -100 (off screen) over half a second
            // after the given delay. The top margin is kept equal to SetUpgradeHudMargin.
            var anim = new FloatFromToAnimation(this.ClockManager)
            {
                From = this.UpgradeHud.Margin.Left,
                To = visible ? 10 : -100,
                Duration = 0.5,
                BeginOffset = delay,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) => { this.UpgradeHud.Margin = new Thickness(v, this.GetDefaultHudTopMargin() + 110 + (this.TaptitudeGame.CanUseTop80Pixels() ? 70 : 0), 0, 0); }
            }.Start();
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // The winnings total on the cash-out button replaces the usual score display.
            this.IsScoreEnabled = false;
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // After completion, only a random particle per update is emitted across the 480 by 800
            // area; spinners are no longer updated.
            if (this.IsComplete)
            {
                this.AddParticle(this.UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                return;
            }

            this.UpdateSpinners(time);
        }

        /// <summary>
        /// Only spinners attached to the sprite tree are updated. A pop plays whenever the selected
        /// slice changes, except when the previous selection was null.
        /// </summary>
        public void UpdateSpinners(GameEngineTime time)
        {
            if (this.letterSpinner.Parent != null)
            {
                PieSlice sel = this.letterSpinner.SelectedSlice;
                this.letterSpinner.Update(time);
                PieSlice nextSel = this.letterSpinner.SelectedSlice;

                if (sel != nextSel && sel != null)
                {
                    ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);
                }

                // Re-evaluated every frame while the letter wheel is shown, because Confirm
                // depends on the currently selected slice still being selectable.
                this.ResetButtonEnabled();
            }

            if (this.wagerSpinner.Parent != null)
            {
                PieSlice sel = this.wagerSpinner.SelectedSlice;
                this.wagerSpinner.Update(time);
                PieSlice nextSel = this.wagerSpinner.SelectedSlice;

                if (sel != nextSel && sel != null)
                {
                    ServiceCache<SoundManager>.Get(this.TaptitudeGame).PlayEffect("Sounds\\pop2", SoundEffectPlayFlags.None);
                }
            }
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // The bet range changes only between rounds, never mid-round.
            if (this.State == GameState.WaitingForPlay)
            {
                // Keeps the previous maximum so the wheel is rebuilt only when the range actually
                // changes.
                var curpinIt = this.betAmount25;

                // The first matching upgrade wins: TheWhale (500 to 5000), then HighRoller (50 to
                // 500), then UpTheStakes (5 to 50), and otherwise 1 to 5.
                if (this.EnabledUpgrades.ContainsKey("TheWhale"))
                {
                    this.betAmount5 = 500;
                    this.betAmount25 = 5000;
                }
                else if (this.EnabledUpgrades.ContainsKey("HighRoller"))
                {
                    this.betAmount5 = 50;
                    this.betAmount25 = 500;
                }
                else if (this.EnabledUpgrades.ContainsKey("UpTheStakes"))
                {
                    this.betAmount5 = 5;
                    this.betAmount25 = 50;
                }
                else
                {
                    this.betAmount5 = 1;
                    this.betAmount25 = 5;
                }

                this.UpdateUI();

                if (curpinIt != this.betAmount25)
                {
                    this.ExecuteSequence(this.ResetWagerSpinner());
                }
            }
        }

        private void UpdateUI()
        {
            var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);

            this.ResetButtonText();
            this.ResetButtonEnabled();
        }

        private void ResetButtonText()
        {
            var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);

            // The button shows Cash Out while a round can end and Winnings otherwise, with the
            // running total under it.
            this.cashout.SuperText =

                "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.35\">" +
                    ((this.State == GameState.WaitingForPlay) ? "Cash Out" : "Winnings") +
                    "<NewLine/>" +
                    this.totalWinnings.ToString("n0") +
                "</Text>";

            this.action.SuperText =

                "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.35\">" +
                    ((this.State == GameState.WaitingForWagerSpin) ? "Spin" :
                     ((this.State == GameState.WaitingForLetterSelect) ? "Confirm" : 
                        ((this.State == GameState.WaitingForPlay) ? "Play" : "...")))  +
                "</Text>";

            this.coins.SuperText =

                "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.35\">" +
                    "Coins<NewLine/>" +
                    service.GetCoinCount().ToString("n0") +
                "</Text>";

            this.wager.SuperText =

                "<Text Align=\"Center\" Font=\"Fonts\\TaptitudeZoomUI\" Color=\"White\" Scale=\"0.35\">" +
                    "Wager<NewLine/>" +
                    this.bet.ToString("n0") +
                "</Text>";
        }

        /// <summary>
        /// Coins and Wager are display-only. Cash out needs WaitingForPlay, and action needs a spin
        /// or play state, or a selectable letter under the selector.
        /// </summary>
        private void ResetButtonEnabled()
        {
            var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);

            this.cashout.IsEnabled = !this.IsComplete && (this.State == GameState.WaitingForPlay);
            this.action.IsEnabled = !this.IsComplete && (this.State == GameState.WaitingForWagerSpin ||
                                                         this.State == GameState.WaitingForPlay ||
                                                         (this.State == GameState.WaitingForLetterSelect && 
                                                         this.letterSpinner.SelectedSlice != null &&
                                                         this.letterSpinner.SelectedSlice.IsSelectable));
            this.coins.IsEnabled = false;
            this.wager.IsEnabled = false;
        }

        private void MakeBet(int bet)
        {
            // Adds to the current bet and caps it at the wheel maximum. Since WaitForWager zeroes
            // bet first, the result is normally the landed slice value.
            this.bet = Math.Min(this.bet + bet, this.betAmount25);
            this.UpdateUI();
        }

        private void ResetPlayState()
        {
            // Brings the HUD back after a half-second delay.
            this.SetHudVisibility(true, 0.5f);

            // Both State assignments run in one call; each triggers UpdateUI, so the UI ends in
            // WaitingForPlay.
            this.State = GameState.Resetting;
            this.bet = 0;

            // Slides the wager wheel in from the right and fades the hint in, both as independent
            // sequences.
            this.ExecuteSequence(this.ShowSpinnerRight(this.wagerSpinner));
            this.ExecuteSequence(this.ShowHints());

            this.State = GameState.WaitingForPlay;
        }

        private void ResetLetters()
        {
            this.ExecuteSequence(this.HideHints());

            // Makes every letter selectable again. The slice under the selector gets the inverse
            // colours so it shows green while selected.
            foreach(var s in this.letterSpinner.Slices)
            {
                s.IsSelectable = true;
                if (s != this.letterSpinner.SelectedSlice)
                {
                    s.Color = Color.White;
                    s.SelectedColor = Color.LightGreen;
                }
                else
                {
                    s.Color = Color.LightGreen;
                    s.SelectedColor = Color.White;
                }
            }

            // Revealed letters rise 200 pixels, each starting 0.15 s after the previous one, and
            // detach themselves when their animation completes.
            if (this.letterSprites.Count > 0)
            {
                float delay = 0;
                for (int i = 0; i < this.letterSprites.Count; i++)
                {
                    var letter = this.letterSprites[i];
                    if (letter.Parent != null)
                    {
                        new Vector2FromToAnimation(this.ClockManager)
                        {
                            From = letter.Position,
                            To = letter.Position + new Vector2(0, -200),
                            Apply = (v) => { letter.Position = v; },
                            ProgressTransform = ProgressTransforms.Snake,
                            Duration = 0.5,
                            BeginOffset = delay
                        }.Start().Complete += (s, e) =>
                        {
                            letter.Parent.Children.Remove(letter);
                        };
                        delay += 0.15f;
                    }
                }
            }

            // The closures above hold their own letter references, so clearing the list does not
            // stop the exit animations.
            this.letterSprites.Clear();

            // Both word lists must be non-empty here, or indexing fails.
            Word adjective = this.adjectives[MathUtil.RandomInt(0, this.adjectives.Count)];
            Word noun = this.nouns[MathUtil.RandomInt(0, this.nouns.Count)];

            // The hint pairs one random synonym of the adjective with one of the noun.
            this.hintSprite.Text = "hint: " + adjective.Synonyms[MathUtil.RandomInt(0, adjective.Synonyms.Count)] + " " + 
                                  noun.Synonyms[MathUtil.RandomInt(0, noun.Synonyms.Count)];

            var fullWord = adjective.Text + " " + noun.Text;
            var allWords = new TextSprite(this.Content.Load<SpriteFont>("Fonts\\Menu")) { Text = fullWord, Color = Color.LightGreen, Position = new Vector2(240, 125) };
            // The phrase's character sprites are created without a parent, so every letter starts
            // hidden until RevealLetters attaches it.
            this.letterSprites = new List<TextSprite>(allWords.DecomposeCharacters());
        }

        private IEnumerable<IOperation> ShowHints()
        {
            // Fades from the current colour rather than from transparent, so starting while a hide
            // is in progress gives no jump.
            yield return this.RunClock(new ColorFromToAnimation(this.ClockManager)
            {
                From = this.hintSprite.Color,
                To = Color.LightGreen,
                Duration = 0.5,
                Apply = (v) => { this.hintSprite.Color = v; },
            });
        }

        private IEnumerable<IOperation> HideHints()
        {
            yield return this.RunClock(new ColorFromToAnimation(this.ClockManager)
            {
                From = this.hintSprite.Color,
                To = Color.Transparent,
                Duration = 0.5,
                Apply = (v) => { this.hintSprite.Color = v; },
            });
        }

        /// <summary>
        /// Starts a wager round: it zeroes the bet, prompts, and hides the HUD. The wheel slides in
        /// only if it is detached, which is the case after HideSpinnerRight ran on a missed guess.
        /// </summary>
        private IEnumerable<IOperation> WaitForWager()
        {
            this.bet = 0;

            this.notify.SetText("Spin to Bet", 2, this.ClockManager);

            this.State = GameState.WaitingForWagerSpin;
            this.SetHudVisibility(false, 0);

            this.UpdateUI();

            if (this.wagerSpinner.Parent == null)
            {
                yield return this.SubSequence(this.ShowSpinnerRight(this.wagerSpinner));
            }
        }

        /// <summary>
        /// WaitingForBet disables the action button for the five-second spin. spinDown flips the
        /// sign, so a fast upward flick (negative delta Y) spins with positive velocity.
        /// </summary>
        private IEnumerable<IOperation> DoWagerSpin(Boolean spinDown)
        {
            this.State = GameState.WaitingForBet;
            this.UpdateUI();

            float velocityMin = -70000;
            float velocityMax = -120000;

            if (spinDown)
            {
                velocityMin *= -1;
                velocityMax *= -1;
            }

            this.wagerSpinner.Velocity = MathUtil.RandomFloat(velocityMin, velocityMax);

            yield return this.Wait(5);

            this.wagerSpinner.Velocity = 0;

            // The selected slice's tag holds the wager text written by LoadSpinners.
            String tag = this.wagerSpinner.SelectedSlice.Tag as String;
            if (tag != null)
            {
                int amt = (int)float.Parse(tag);

                var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
                // Non-negative winnings count toward what can be staked. For example, 3 coins and
                // 4 winnings cover a wager of 5, while 3 and 1 do not.
                if (service.GetCoinCount() + Math.Max(0, this.totalWinnings) < amt)
                {
                    this.notify.SetText("Not Enough Coins", 1, this.ClockManager);
                    yield return this.Wait(1);
                    // When the stake cannot be covered, the winnings so far are credited and the
                    // level ends.
                    this.ApplyTotalWinnings();
                    this.OnLevelComplete();
                    yield break;
                }

                this.MakeBet(amt);
                // Deducts the bet, drawing it from winnings before coins; see UpdateCoins.
                this.UpdateCoins(-this.bet, new Vector2(240, 250));

                this.State = GameState.ShowingLetterSelect;

                // Swaps wheels: the wager wheel exits right while the letter wheel enters from the
                // left.
                this.ExecuteSequence(this.HideSpinnerRight(this.wagerSpinner));
                this.ExecuteSequence(this.ShowSpinnerLeft(this.letterSpinner));

                this.State = GameState.WaitingForLetterSelect;
                this.notify.SetText("Choose a Letter", 1, this.ClockManager);
            }
        }

        private IEnumerable<IOperation> ShowSpinnerLeft(SpinnerSprite spinner)
        {
            // The letter wheel starts 50 units beyond its radius off the left edge, at x = −350
            // for a radius of 300, and slides 170 units right to −180.
            var start = this.letterSpinner.Position = new Vector2(-spinner.Radius - 50, 430);
            var end = start + new Vector2(170, 0);

            if (spinner.Parent == null)
            {
                this.wordLayer.SpriteManager.Root.Children.Add(spinner);
            }

            yield return this.RunClock(new Vector2FromToAnimation(this.ClockManager)
            {
                From = spinner.Position,
                To = end,
                Apply = (v) => { spinner.Position = v; },
                ProgressTransform = ProgressTransforms.Snake,
                Duration = 0.5
            });
        }

        private IEnumerable<IOperation> ShowSpinnerRight(SpinnerSprite spinner)
        {
            // Starts at x = 480 + 300 + 50 = 830 and slides 170 units left to 660, with y at 430.
            var start = spinner.Position = new Vector2(480 + spinner.Radius + 50, 430);
            var end = start - new Vector2(170, 0);

            if (spinner.Parent == null)
            {
                this.wordLayer.SpriteManager.Root.Children.Add(spinner);
            }

            yield return this.RunClock(new Vector2FromToAnimation(this.ClockManager)
            {
                From = spinner.Position,
                To = end,
                Apply = (v) => { spinner.Position = v; },
                ProgressTransform = ProgressTransforms.Snake,
                Duration = 0.5
            });
        }

        private IEnumerable<IOperation> RevealLetters()
        {
            // Greys out and locks the chosen slice. ResetButtonEnabled keeps Confirm off while
            // that slice sits under the selector, so the same letter cannot be picked twice until
            // ResetLetters.
            this.letterSpinner.SelectedSlice.Color = Color.Gray;
            this.letterSpinner.SelectedSlice.SelectedColor = Color.Gray;
            this.letterSpinner.SelectedSlice.IsSelectable = false;

            String tag = this.letterSpinner.SelectedSlice.Tag as String;

            // Bursts the chosen letter outward from just beyond the wheel's right edge.
            this.DoTextAnimation(tag, Color.White, this.letterSpinner.Position + new Vector2(this.letterSpinner.Radius + 50, 0));
            
            // Waits for the letter wheel to leave and detach before revealing anything.
            yield return this.SubSequence(this.HideSpinnerLeft(this.letterSpinner));

            int matches = 0;
            int mismatches = 0;
            int count = 0;

            // Only hidden letters are counted. A matching one is attached above the slot with the
            // same character index; every other hidden letter counts as a mismatch.
            for (int i = 0; i < this.letterSprites.Count; i++)
            {
                var letter = this.letterSprites[i];
                if (letter.Parent == null)
                {
                    if (letter.Text == tag)
                    {
                        matches++;
                        letter.Position = this.emptySprites[count].Position - new Vector2(0, 30);
                        letter.Color = Color.Transparent;
                        this.wordLayer.SpriteManager.Root.Children.Add(letter);
                        letter.Color = Color.LightGreen;
                    }
                    else
                    {
                        mismatches++;
                    }
                }

                count++;
            }

            String matchString = matches.ToString();
            if (matches == 1)
            {
                matchString += "  Match";
            }
            else if (matches == 0)
            {
                matchString = "No Matches";
            }
            else
            {
                matchString += "  Matches";
            }
            
            this.notify.SetText(matchString, 1, this.ClockManager);

            if (matches > 0)
            {
                // Pays the bet back plus the bet per match into winnings. For example, a bet of 5
                // with 2 matches adds 15.
                int winnings = this.bet + this.bet * matches;
                this.UpdateTotalWinnings(winnings, new Vector2(240, 250));
            }

            yield return this.Wait(1.5f);

            // No hidden letter remained unmatched, so the phrase is solved. The streak and stats
            // are updated, and a new phrase and a new round follow. Otherwise play returns to the
            // wager wheel for another letter.
            if (mismatches == 0)
            {
                this.streak++;
                ServiceCache<StatsService>.Get(this.TaptitudeGame).AddStatValue("WordUpPhrasesSolved", 1.0);
                ServiceCache<StatsService>.Get(this.TaptitudeGame).SetValueIfBetter("WordUpLetItRoll", this.streak);
                this.ResetLetters();
                this.ResetPlayState();
            }
            else
            {
                this.ExecuteSequence(this.WaitForWager());
            }
        }

        /// <summary>
        /// Slides the spinner off the left edge and then detaches it, which stops UpdateSpinners
        /// updating it and hit tests finding it.
        /// </summary>
        private IEnumerable<IOperation> HideSpinnerLeft(SpinnerSprite spinner)
        {
            var end = new Vector2(-spinner.Radius - 50, 430);

            yield return this.RunClock(new Vector2FromToAnimation(this.ClockManager)
            {
                From = spinner.Position,
                To = end,
                Apply = (v) => { spinner.Position = v; },
                ProgressTransform = ProgressTransforms.Snake,
                Duration = 0.5
            });

            if (spinner.Parent != null)
            {
                spinner.Parent.Children.Remove(spinner);
            }
        }

        /// <summary>
        /// The right-hand counterpart: the spinner slides to x = 830 and detaches.
        /// </summary>
        private IEnumerable<IOperation> HideSpinnerRight(SpinnerSprite spinner)
        {
            var end = new Vector2(480 + spinner.Radius + 50, 430);

            yield return this.RunClock(new Vector2FromToAnimation(this.ClockManager)
            {
                From = spinner.Position,
                To = end,
                Apply = (v) => { spinner.Position = v; },
                ProgressTransform = ProgressTransforms.Snake,
                Duration = 0.5
            });

            if (spinner.Parent != null)
            {
                spinner.Parent.Children.Remove(spinner);
            }
        }

        /// <summary>
        /// The old wheel exits before the new one enters. The new one is shown only if no later
        /// rebuild has replaced the field in the meantime.
        /// </summary>
        private IEnumerable<IOperation> ResetWagerSpinner()
        {
            SpinnerSprite old = this.wagerSpinner;
            this.LoadSpinners();
            SpinnerSprite newOne = this.wagerSpinner;

            yield return this.SubSequence(this.HideSpinnerRight(old));

            if (newOne == this.wagerSpinner)
            {
                yield return this.SubSequence(this.ShowSpinnerRight(newOne));
            }
        }

        /// <summary>
        /// Grows the text from scale 0 to 5 while multiplying its colour, alpha included, toward
        /// zero over 1.25 s. The sprite then removes itself.
        /// </summary>
        private void DoTextAnimation(String text, Color color, Vector2 startPos)
        {
            TextSprite textSprite = new TextSprite(this.TaptitudeGame.ZoomUIFont)
            {
                Text = text,
                Position = startPos,
                Scale = Vector2.Zero,
                Color = color
            };

            this.UILayer.SpriteManager.Root.Children.Add(textSprite);

            new FloatFromToAnimation(this.ClockManager)
            {
                From = 0,
                To = 1,
                Duration = 1.25,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    textSprite.Scale = new Vector2(5) * v;
                    textSprite.Color = color * (1 - v);
                }
            }.Start().Complete += (s, e) =>
                {
                    textSprite.Parent.Children.Remove(textSprite);
                };
        }

        /// <summary>
        /// A negative amount is taken from winnings first and the rest from coins. For example, −5
        /// with 4 winnings leaves winnings at 0 and takes 1 coin. A positive amount goes straight
        /// to coins.
        /// </summary>
        private void UpdateCoins(int amount, Vector2 pos)
        {
            this.DoTextAnimation(amount > 0 ? "+" + String.Format("{0:n0}", amount) : String.Format("{0:n0}", amount),
                                 amount > 0 ? Color.LightGreen : Color.DarkRed,
                                 pos);

            if (amount < 0)
            {
                int amtNeeded = -amount;
                var minAmt = Math.Min(amtNeeded, this.totalWinnings);

                this.totalWinnings -= minAmt;
                this.totalWinnings = Math.Max(0, this.totalWinnings);

                this.UpdateUI();

                amount += minAmt;
            }

            var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
            service.AddCoinsAndFlush(amount);
        }

        /// <summary>
        /// Adds to the session winnings only; coins stay unchanged until ApplyTotalWinnings.
        /// </summary>
        private void UpdateTotalWinnings(int amount, Vector2 pos)
        {
            this.DoTextAnimation(amount > 0 ? "+" + String.Format("{0:n0}", amount) : String.Format("{0:n0}", amount),
                                 amount > 0 ? Color.LightGreen : Color.DarkRed,
                                 pos);

            this.totalWinnings += amount;
            this.UpdateUI();
        }

        /// <summary>
        /// Credits positive winnings to the coin inventory and flushes it, leaving the field itself
        /// unchanged.
        /// </summary>
        private void ApplyTotalWinnings()
        {
            if (this.totalWinnings > 0)
            {
                var service = ServiceCache<UpgradeInventoryService>.Get(this.TaptitudeGame);
                service.AddCoinsAndFlush(this.totalWinnings);
            }
        }

        /// <summary>
        /// Every assignment calls UpdateUI, so each state change immediately refreshes button text
        /// and enablement.
        /// </summary>
        private GameState State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
                this.UpdateUI();
            }
        }

        private GameState state;

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            if (this.IsPaused)
                return;

            // Touches reach the wheels only while a wheel is awaiting input. Hit testing covers
            // the word layer, where only attached spinners can be found.
            if (this.State == GameState.WaitingForLetterSelect || this.State == GameState.WaitingForWagerSpin)
            {
                Sprite hit = this.wordLayer.SpriteManager.Root.HitTestPoint(position);
                if (hit == this.letterSpinner)
                {
                    this.touchID = id;
                    this.letterSpinner.OnTouchBegin(id, position);
                    this.lastHitSprite = this.letterSpinner;
                }
                else if (hit == this.wagerSpinner && this.State == GameState.WaitingForWagerSpin)
                {
                    this.touchID = id;
                    this.wagerSpinner.OnTouchBegin(id, position);
                    this.lastHitSprite = this.wagerSpinner;
                }
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (this.IsPaused)
                return;

            // Forwards moves only for the touch that started on a spinner, and only to that
            // spinner.
            if (id == this.touchID)
            {
                if (this.lastHitSprite == this.letterSpinner)
                {
                    this.letterSpinner.OnTouchMove(id, position);
                }
                else if (this.lastHitSprite == this.wagerSpinner && this.State == GameState.WaitingForWagerSpin)
                {
                    this.wagerSpinner.OnTouchMove(id, position);
                }
            }
        }

        protected override void OnFlick(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnFlick(position, delta, timeStamp);
            if (this.IsPaused)
                return;

            if (this.lastHitSprite == this.letterSpinner)
            {
                this.letterSpinner.OnFlick(delta);
            }
            else if (this.lastHitSprite == this.wagerSpinner && this.State == GameState.WaitingForWagerSpin)
            {
                // A vertical flick faster than 1000 launches the full wager spin; slower flicks
                // just nudge the wheel. DoWagerSpin leaves WaitingForWagerSpin, so later flicks
                // cannot relaunch it.
                float d = Math.Abs(delta.Y);
                if (d > 1000)
                {
                    this.ExecuteSequence(this.DoWagerSpin(delta.Y < 0));
                }
                else
                {
                    this.wagerSpinner.OnFlick(delta);
                }
            }
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            if (this.IsPaused)
                return;

            // When the tracked touch ends, lastHitSprite is kept so a flick arriving after the
            // finger lifts still reaches that spinner. Any other touch ending clears it.
            if (id == this.touchID)
            {
                this.touchID = -1;
                return;
            }

            this.lastHitSprite = null;
        }
    }
}
