/*
 * Handles the title screen. After the game has fully loaded, a tap (or the A or Start action)
 * either shows one prompt page or enters the launch level through a countdown screen. The prompt
 * is chosen from the stored launch count and ignore flags: initial credits, tiered coin giveaways,
 * two rate prompts, a store prompt, or an upsell in preview releases. A one-second timer clears a
 * delay flag, and OnUpdate then builds the flying subtitle once the screen is not transitioning.
 * When the first subtitle letter lands, the title letters pulse and a "(Tap to Play)" hint fades
 * in. Prompt pages are shown through the overlay's ZoomUI; their button handlers queue telemetry,
 * store ignore flags through the game, and leave through OnZoomUIExit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix.Animation;
using System.Collections.Generic;

namespace Taptitude.Screens
{
    /// <summary>
    /// Title screen whose prompt logic and animations are driven by persistent launch counters and
    /// the game's LevelManager.
    /// </summary>
    public class TaptitudeTitleScreen : ZoomShell.Screens.TitleScreen
    {
        /// <summary>
        /// Set by either rate handler; while true, the rate and support buttons on this screen
        /// instance do nothing. It is never reset here.
        /// </summary>
        bool _fRatePressed = false;
        /// <summary>
        /// Makes OnUpdate call SetupSubtitle once at most.
        /// </summary>
        bool _doneSetup = false;
        /// <summary>
        /// Title letters built in SetupVisuals. Each letter's Tag holds its drop-shadow container
        /// sprite, which OnSubtitleAnimationComplete scales.
        /// </summary>
        List<TextSprite> _titleText;
        TextSprite _subtitleSprite = null;
        private TextSprite _tapToPlay;
        /// <summary>
        /// Starts true and is cleared by the constructor's one-second timer, holding back the
        /// subtitle setup until then.
        /// </summary>
        private bool _isDelaying = true;
                
        /// <summary>
        /// Passes the game's ZoomUI font to the base screen and clears the current level, so no
        /// level counts as in progress while the title is up.
        /// </summary>
        public TaptitudeTitleScreen(ScreenManager manager)
            : base(manager, ((TaptitudeGame)manager.Game).ZoomUIFont)
        {
            ((TaptitudeGame)manager.Game).LevelManager.CurrentLevel = null;

            // The callback only clears _isDelaying, so the subtitle cannot appear earlier than
            // about one second after construction.
            new MiveNix.Animation.Timer(ClockManager, 1f, true, (s, e) =>
            {
                _isDelaying = false;
            });
        }

        /// <summary>
        /// Base handling runs first. A and Start are treated exactly like a screen tap. Back exits
        /// to the dashboard, but only when the platform enables its Quit feature; otherwise Back
        /// does nothing extra here.
        /// </summary>
        protected override void OnBeginAction(object sender, ActionEventArgs e)
        {
            base.OnBeginAction(sender, e);

            if (e.Action.Name == "A" || e.Action.Name == "Start")
            {
                // The zero position and time stamp are not read by the prompt logic; they only
                // reach base.OnTap when there is no launch level.
                OnTap(Vector2.Zero, default(TimeSpan));
            }
            else if (e.Action.Name == "Back" && ServiceCache<PlatformServices>.Get(ScreenManager.Game).IsFeatureEnabled(PlatformFeatures.Quit))
            {
                OnExitRequested(new ExitRequestEventArgs(ExitRequestType.Dashboard));
            }
        }

        /// <summary>
        /// Does nothing until the game reports it is fully loaded. Prompts are chosen by a single
        /// else-if chain, so one tap shows at most one prompt, and earlier branches take precedence
        /// over later ones.
        /// </summary>
        protected override void OnTap(Vector2 position, TimeSpan timeStamp)
        {
            TaptitudeGame game = ScreenManager.Game as TaptitudeGame;

            if (game.IsFullyLoaded)
            {
                // Every prompt branch clears this flag, so a tap that opens a prompt does not also
                // navigate away.
                bool fStartUp = true;

                #region Virtual Currency

                #region Initial Credits

                // A null parent means no prompt page is attached to the overlay, so a tap while a
                // page is open skips all prompts.
                if (ZoomUI.Parent == null)
                {
                    TaptitudeGameStorage storage = ServiceCache<TaptitudeGameStorage>.Get(game);
                    if (!game.LevelManager.GameReleaseDescriptor.IsPreview)
                    {
                        // Initial credits come first. On any launch after the first counter
                        // increment, while the flag is still 0, the player gets 10 credits. The
                        // flag is then set to 1 and flushed so the grant happens once.
                        if (storage.GameStartCount > 0 && storage.InitialCredits == 0)
                        {
                            Taptitude.Store.StoreService storeService = ServiceCache<Taptitude.Store.StoreService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "initialcredits");
                            storeService.AddCredits(10);
                            storage.InitialCredits = 1;
                            storage.FlushStorage();
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\creditgiveaway");
                        }
                        #region Coin prompts
                        else if (storage.GameStartCount >= 500 && storage.IgnoreCoinGiveaway < 5)
                        {
                            // Coin tiers are tested from the highest down. Each tier checks that
                            // IgnoreCoinGiveaway is below its own number, so a stored value of n
                            // suppresses tier n and every lower tier. For example, with 300
                            // launches and a value of 2, the 500 tier fails on count, and the 250
                            // tier matches because 2 < 4.
                            Taptitude.Upgrades.UpgradeInventoryService inventory = ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "coingiveaway5");
                            // The tier number goes to the game as the new ignore value. The coin
                            // grant is handed over as the completion callback rather than being
                            // added here.
                            SetIgnoreCoinGiveawayPrompt(5, () =>
                                {
                                    inventory.AddCoins(500000);
                                });
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\coingiveaway5");
                        }
                        else if (storage.GameStartCount >= 250 && storage.IgnoreCoinGiveaway < 4)
                        {
                            Taptitude.Upgrades.UpgradeInventoryService inventory = ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "coingiveaway4");
                            SetIgnoreCoinGiveawayPrompt(4, () =>
                            {
                                inventory.AddCoins(250000);
                            });
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\coingiveaway4");
                        }
                        else if (storage.GameStartCount >= 100 && storage.IgnoreCoinGiveaway < 3)
                        {
                            Taptitude.Upgrades.UpgradeInventoryService inventory = ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "coingiveaway3");
                            SetIgnoreCoinGiveawayPrompt(3, () =>
                            {
                                inventory.AddCoins(100000);
                            });
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\coingiveaway3");
                        }
                        else if (storage.GameStartCount >= 25 && storage.IgnoreCoinGiveaway < 2)
                        {
                            Taptitude.Upgrades.UpgradeInventoryService inventory = ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "coingiveaway2");
                            SetIgnoreCoinGiveawayPrompt(2, () =>
                            {
                                inventory.AddCoins(25000);
                            });
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\coingiveaway2");
                        }
                        else if (storage.GameStartCount > 1 && storage.IgnoreCoinGiveaway < 1)
                        {
                            // The lowest tier opens from the second launch, since the count must
                            // exceed 1.
                            Taptitude.Upgrades.UpgradeInventoryService inventory = ServiceCache<Taptitude.Upgrades.UpgradeInventoryService>.Get(game);
                            game.TalreRia.QueueTelemetry("prompt", "coingiveaway1");
                            SetIgnoreCoinGiveawayPrompt(1, () =>
                            {
                                inventory.AddCoins(1000);
                            });
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\coingiveaway");
                        }
                        #endregion
                        #region Rate prompts

                        else if (storage.GameStartCount > 5 && !storage.IgnoreRatePrompt)
                        {
                            // The first rate prompt appears after 5 launches and keeps precedence
                            // over every later branch until IgnoreRatePrompt is set.
                            fStartUp = false;
                            ShowRateUI(false);
                        }
                        else if (storage.GameStartCount > 30 && !storage.IgnoreRatePrompt2 && ServiceCache<PlatformServices>.Get(ScreenManager.Game).Platform != Settings.RuntimePlatform.ANDROID)
                        {
                            // Any count above 30 is also above 5, so this second rate prompt is
                            // reached only once the first has been ignored. It is skipped on
                            // Android.
                            fStartUp = false;
                            ShowRateUI(true);
                        }
                        #endregion
                        #region Store prompt
                        else if (storage.GameStartCount > 10 && !storage.IgnoreStorePrompt && IsStoreEnabled)
                        {
                            // Reached only when no earlier branch matched. Setting
                            // IgnoreStorePrompt makes later taps skip this branch.
                            game.TalreRia.QueueTelemetry("prompt", "store");
                            fStartUp = false;
                            ShowPopupPageUI("MainMenu\\storeprompt");
                            storage.IgnoreStorePrompt = true;
                        }
                        #endregion
                        #endregion
                    }
                    else
                    {
                        // Preview releases show the upsell on every third launch. For example,
                        // counts 3, 6 and 9 prompt, while 4 and 5 fall through to navigation.
                        if (storage.GameStartCount > 0 && storage.GameStartCount % 3 == 0)
                        {
                            fStartUp = false;
                            ShowUpsellUI(storage.GameStartCount);
                        }
                    }
                }
                #endregion
                #region Startup Navigation
                if (fStartUp)
                {
                    // With no prompt shown, the tap goes to the launch level if one is set,
                    // otherwise to the base title behavior.
                    Descriptors.LevelDescriptor level = game.LevelManager.LaunchLevel;

                    if (level != null)
                    {
                        // Copies the level's theme colors before leaving, so the following screens
                        // use the level's palette.
                        Theme.CircleColor = level.Theme.CircleColor;
                        Theme.SecondaryCircleColor = level.Theme.SecondaryCircleColor;
                        Theme.CircleStrokeColor = level.Theme.CircleStrokeColor;
                        Theme.ParticleColor = level.Theme.ParticleColor;
                        game.LevelManager.LastPlayed = level;
                        // The level's screen is created from its descriptor and wrapped in a
                        // CountDownScreen, which becomes the exit target.
                        RequestExit(new ExitRequestEventArgs(new CountDownScreen(ScreenManager, game.LevelManager.LaunchLevel.Create(ScreenManager, game.LevelManager.LaunchLevel))));
                    }
                    else
                        base.OnTap(position, timeStamp);
                }
                #endregion
            }
        }

        /// <summary>
        /// Asks the platform services whether the Store feature is enabled; read only by the store
        /// prompt branch.
        /// </summary>
        protected bool IsStoreEnabled
        {
            get
            {
                return ServiceCache<PlatformServices>.Get(ScreenManager.Game).IsFeatureEnabled(PlatformFeatures.Store);
            }
        }

        public override void OnClientSizeChanged()
        {
            base.OnClientSizeChanged();

            if (ZoomUI != null)
            {
                // Leaves an 85-unit top margin for the ZoomUI when the top 80 pixels cannot be
                // used; otherwise the margin is zero.
                if ((ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())
                    ZoomUI.Margin = new Thickness(0f, 0f, 0f, 0f);
                else
                    ZoomUI.Margin = new Thickness(0f, 85f, 0f, 0f);
            }
        }

        #region PopupPageUI - ShowUpsellUI, ShowSupportUI, ShowPopupPageUI
        /// <summary>
        /// Launch Count level for when to prompt the full game upsell
        /// </summary>
        protected void ShowUpsellUI(int launches)
        {
            // Walks backwards so that RemoveAt does not shift children not yet visited. Only
            // direct children of the overlay root whose Tag is null are removed.
            for (int index = OverlayLayer.SpriteManager.Root.Children.Count - 1; index >= 0; index--)
                if (OverlayLayer.SpriteManager.Root.Children[index].Tag == null)
                    OverlayLayer.SpriteManager.Root.Children.RemoveAt(index);

            if (!(ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())            
                ZoomUI.Margin = new Thickness(0f, 85f, 0, 0);

            // Parses the page with this screen as its context, pushes it, attaches the ZoomUI to
            // the overlay layout, gives it focus, and runs one layout pass right away.
            Page page = ZoomUI.Parser.ParsePageFromContent("MainMenu\\unlimited", this);
            ZoomUI.PushPage(page);
            OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
            ZoomUI.HasFocus = true;
            OverlayLayer.LayoutManager.Update(new GameEngineTime());
        }

        /// <summary>
        /// Same sequence as the upsell, but loads the support page.
        /// </summary>
        protected void ShowSupportUI(int launches)
        {
            for (int index = OverlayLayer.SpriteManager.Root.Children.Count - 1; index >= 0; index--)
                if (OverlayLayer.SpriteManager.Root.Children[index].Tag == null)
                    OverlayLayer.SpriteManager.Root.Children.RemoveAt(index);

            if (!(ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())
                ZoomUI.Margin = new Thickness(0f, 85f, 0, 0);
            Page page = ZoomUI.Parser.ParsePageFromContent("MainMenu\\support", this);
            ZoomUI.PushPage(page);
            OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
            ZoomUI.HasFocus = true;
            OverlayLayer.LayoutManager.Update(new GameEngineTime());
        }

        /// <summary>
        /// Shared by the credit, coin-giveaway and store prompts; the caller supplies the content
        /// path of the page.
        /// </summary>
        protected void ShowPopupPageUI(string uiContentPath)
        {
            for (int index = OverlayLayer.SpriteManager.Root.Children.Count - 1; index >= 0; index--)
                if (OverlayLayer.SpriteManager.Root.Children[index].Tag == null)
                    OverlayLayer.SpriteManager.Root.Children.RemoveAt(index);

            if (!(ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())
                ZoomUI.Margin = new Thickness(0f, 85f, 0, 0);
            Page page = ZoomUI.Parser.ParsePageFromContent(uiContentPath, this);
            ZoomUI.PushPage(page);
            OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
            ZoomUI.HasFocus = true;
            OverlayLayer.LayoutManager.Update(new GameEngineTime());
        }

        protected void ShowRateUI(bool secondNag)
        {
            for (int index = OverlayLayer.SpriteManager.Root.Children.Count - 1; index >= 0; index--)
                if (OverlayLayer.SpriteManager.Root.Children[index].Tag == null)
                    OverlayLayer.SpriteManager.Root.Children.RemoveAt(index);

            if (!(ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())
                ZoomUI.Margin = new Thickness(0f, 85f, 0, 0);
            // The second nag loads a separate page, so its buttons can use the handlers ending in
            // 2.
            Page page = ZoomUI.Parser.ParsePageFromContent(secondNag ? "MainMenu\\rate2" : "MainMenu\\rate", this);
            ZoomUI.PushPage(page);
            OverlayLayer.LayoutManager.RootElement.Children.Add(ZoomUI);
            ZoomUI.HasFocus = true;
            OverlayLayer.LayoutManager.Update(new GameEngineTime());
        }

        /// <summary>
        /// Queues the telemetry once per screen instance. The link's own action is suppressed so
        /// that the URL opens only through the completion callback of the ignore-flag update. A
        /// sender that is not a hyperlink button still sets the guard.
        /// </summary>
        public void OnRateButtonPressed(object sender, EventArgs e)
        {
            if (!_fRatePressed)
            {
                ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("rate", "rated");
                MiveNix.Layout.HyperlinkZoomUIButton link = sender as MiveNix.Layout.HyperlinkZoomUIButton;
                if (link != null)
                {
                    link.SkipDefaultAction = true;
                    SetIgnoreRatePrompt(() => link.ProcessUrlAction());
                }
                _fRatePressed = true;
            }
        }

        /// <summary>
        /// Same as OnRateButtonPressed, but it logs under its own label and sets the second rate
        /// flag.
        /// </summary>
        public void OnRateButtonPressed2(object sender, EventArgs e)
        {
            if (!_fRatePressed)
            {
                ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("rate", "rated2");
                MiveNix.Layout.HyperlinkZoomUIButton link = sender as MiveNix.Layout.HyperlinkZoomUIButton;
                if (link != null)
                {
                    link.SkipDefaultAction = true;
                    SetIgnoreRatePrompt2(() => link.ProcessUrlAction());
                }
                _fRatePressed = true;
            }
        }

        /// <summary>
        /// Checks the rate guard but does not set it, so the support link can be opened more than
        /// once.
        /// </summary>
        public void OnSupportPressed(object sender, EventArgs e)
        {
            if (!_fRatePressed)
            {
                ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("support_response", "yes");
                MiveNix.Layout.HyperlinkZoomUIButton link = sender as MiveNix.Layout.HyperlinkZoomUIButton;
                if (link != null)
                {
                    link.SkipDefaultAction = true;
                    link.ProcessUrlAction();
                }
            }
        }

        /// <summary>
        /// Logs the decline and then leaves the page the same way every other exit does.
        /// </summary>
        public void OnNoThanksPressed(object sender, EventArgs e)
        {
            ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("support_response", "nothanks");
            OnZoomUIExit(sender, e);
        }

        public void OnNotNowButtonPressed(object sender, EventArgs e)
        {
            ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("rate", "notnow");
            OnZoomUIExit(sender, e);
        }

        /// <summary>
        /// Exits first, then permanently suppresses the first rate prompt. No callback is needed,
        /// so null is passed.
        /// </summary>
        public void OnNeverButtonPressed(object sender, EventArgs e)
        {
            ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("rate", "never");
            OnZoomUIExit(sender, e);
            SetIgnoreRatePrompt(null);
        }

        /// <summary>
        /// Logs under the same "never" label as the first prompt, but sets the second ignore flag.
        /// </summary>
        public void OnNoThanksButtonPressed2(object sender, EventArgs e)
        {
            ((TaptitudeGame)ScreenManager.Game).TalreRia.QueueTelemetry("rate", "never");
            OnZoomUIExit(sender, e);
            SetIgnoreRatePrompt2(null);
        }

        public void OnGiveawayContinueButtonPressed(object sender, EventArgs e)
        {
            OnZoomUIExit(sender, e);
        }

        /// <summary>
        /// Always passes true; the callback, when given, is handed to the game to run on storage
        /// completion.
        /// </summary>
        protected void SetIgnoreRatePrompt(System.Action storageComplete)
        {
            (ScreenManager.Game as TaptitudeGame).SetIgnoreRatePrompt(true, storageComplete);
        }

        protected void SetIgnoreRatePrompt2(System.Action storageComplete)
        {
            (ScreenManager.Game as TaptitudeGame).SetIgnoreRatePrompt2(true, storageComplete);
        }

        /// <summary>
        /// count is the coin tier shown, as passed from OnTap.
        /// </summary>
        protected void SetIgnoreCoinGiveawayPrompt(int count, System.Action storageComplete)
        {
            (ScreenManager.Game as TaptitudeGame).SetIgnoreCoinGiveaway(count, storageComplete);
        }

        /// <summary>
        /// Closing a prompt never returns to this title screen. It goes to the launch level's
        /// countdown when one exists, otherwise to the main menu.
        /// </summary>
        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            TaptitudeGame game = ScreenManager.Game as TaptitudeGame;
            if (game.LevelManager.LaunchLevel != null)
            {
                RequestExit(new ExitRequestEventArgs(new CountDownScreen(ScreenManager, game.LevelManager.LaunchLevel.Create(ScreenManager, game.LevelManager.LaunchLevel))));
            }
            else
            {
                OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
            }
        }
        #endregion
        #region Subtitle Animation
        /// <summary>
        /// Pulses each title letter's container, shadow included, up to scale 1.5 and back. Starts
        /// are staggered by half a pulse: with duration 0.1 the offsets are 0, 0.05, 0.1 and so on,
        /// so the ninth letter of "Taptitude" starts at 0.4 seconds.
        /// </summary>
        public void OnSubtitleAnimationComplete(object sender, EventArgs e)
        {
            float offset = 0;

            foreach (TextSprite letter in _titleText)
            {
                Sprite localLetter = letter.Tag as Sprite;
                Vector2 original = localLetter.Scale;
                Vector2 bigger = new Vector2(1.5f);
                float duration = 0.1f;

                Vector2FromToAnimation anim = new Vector2FromToAnimation(ClockManager)
                {
                    From = original,
                    To = bigger,
                    Duration = duration,
                    BeginOffset = offset,
                    AutoReverse = true,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = (v) => localLetter.Scale = v
                };

                anim.Start();
                offset += duration / 2;
            }

            // The hint is centered at x 240 and y 670, and starts transparent so the fade below
            // can reveal it.
            _tapToPlay = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\Taptitude"))
            {
                Position = new Vector2((480 * .5f), 670),
                Color = Color.Transparent,
                Text = "(Tap to Play)",
                Scale = new Vector2(.5f)
            };

            // Only added when no prompt page is showing; the animations below still run either
            // way.
            if (ZoomUI.Parent == null) OverlayLayer.SpriteManager.Root.Children.Add(_tapToPlay);

            // Fades in over one second by scaling the theme's circle color from 0 to 1.
            FloatFromToAnimation a1 = new FloatFromToAnimation(ClockManager)
            {
                From = 0f,
                To = 1f,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) => _tapToPlay.Color = Theme.CircleColor * v
            };

            a1.Start();
            
            // Breathes the hint's scale between 0.5 and 0.55, reversing each half second and
            // repeating int.MaxValue times.
            FloatFromToAnimation a2 = new FloatFromToAnimation(ClockManager)
            {
                From = 0.5f,
                To = 0.55f,
                Duration = 0.5,
                AutoReverse = true,
                RepeatCount = int.MaxValue,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) => _tapToPlay.Scale = new Vector2(v)
            };

            a2.Start();
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            // Waits until the screen is not transitioning and the startup delay has passed.
            if (!_doneSetup && !IsTransitioning && !_isDelaying)
            {
                SetupSubtitle();
                _doneSetup = true;
            }
            base.OnUpdate(time);
        }

        /// <summary>
        /// Sets up the subtitle behaviors for this screen, this includes the visual transition
        /// </summary>
        private void SetupSubtitle()
        {
            // The setup flag is set regardless, so if a prompt page is open at that moment the
            // subtitle is never built on this screen.
            if (ZoomUI.Parent == null)
            {
                Taptitude.Descriptors.LevelManager levelManager = (ScreenManager.Game as TaptitudeGame).LevelManager;

                // Defaults to the release subtitle; a launch level's name replaces it.
                string subtitleText = levelManager.GameReleaseDescriptor.SubTitle;

                if (levelManager.LaunchLevel != null)
                    subtitleText = levelManager.LaunchLevel.Name;

                _subtitleSprite = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\Taptitude"))
                {
                    Position = new Vector2((480 * .5f), 465),
                    Color = (ScreenManager.Game as TaptitudeGame).LevelManager.GameReleaseDescriptor.LightTextColor,
                    Text = subtitleText
                };

                // letterCount is the index of the last letter, used to spread the start directions
                // evenly.
                IEnumerable<TextSprite> letters = _subtitleSprite.DecomposeCharacters();
                int letterCount = letters.Count() - 1;
                int pos = 0;

                foreach (TextSprite _letter in letters)
                {
                    TextSprite localLetter = _letter;
                    Sprite containerSprite = CreateDropShadowSprite(localLetter);
                    
                    // The start angle runs from Pi for the first letter to 0 for the last. For
                    // five letters, letterCount is 4 and the third letter gets Pi - 0.5*Pi = Pi/2.
                    // Each letter starts 400 units from home in that direction.
                    Vector2 offscreenPosition = containerSprite.Position + MathUtil.RotationToUnitVector(MathHelper.Pi - (pos / (float)letterCount) * MathHelper.Pi) * 400;

                    // Flies each letter home over one second with a decelerating curve.
                    Vector2FromToAnimation a = new Vector2FromToAnimation(ClockManager)
                    {
                        From = offscreenPosition,
                        To = containerSprite.Position,
                        Duration = 1,
                        ProgressTransform = ProgressTransforms.Decelerate(3),
                        Apply = (v) => containerSprite.Position = v
                    };

                    a.Start();
                    
                    // Only the first letter's completion triggers the title pulse. All letters
                    // share one duration and start together, so it fires as the group lands.
                    if (pos == 0)
                    {
                        a.Complete += new EventHandler(OnSubtitleAnimationComplete);
                    }

                    // Places the container at its start point at once, so it is not drawn at home
                    // before the animation's first update.
                    containerSprite.Position = offscreenPosition;
                    OverlayLayer.SpriteManager.Root.Children.Add(containerSprite);
                    
                    pos++;
                }
            }
        }

        /// <summary>
        /// Wraps a letter in a container at the letter's position. Index 0 holds a black copy
        /// offset by 8 in both axes and index 1 holds the letter itself; SetupVisuals relies on
        /// that order.
        /// </summary>
        private Sprite CreateDropShadowSprite(TextSprite localLetter)
        {
            int sizeDifferential = 8;
            Sprite ret = new Sprite { Position = localLetter.Position };
            TextSprite bottomLayer = new TextSprite(localLetter.Font) { Text = localLetter.Text, Color = Color.Black, Position = new Vector2(sizeDifferential, sizeDifferential) };
            // The letter is reset to the container's origin, so from here on its position is
            // relative to the container.
            localLetter.Position = Vector2.Zero;

            ret.Children.Add(bottomLayer);
            ret.Children.Add(localLetter);
            return ret;
        }
        #endregion
        #region Title Animations
        /// <summary>
        /// Builds the "Taptitude" title centered at x 240 and y 300, split into letters with drop
        /// shadows, all fully transparent at first.
        /// </summary>
        protected override void SetupVisuals()
        {
            base.SetupVisuals();

            Color desiredColor = (ScreenManager.Game as TaptitudeGame).LevelManager.GameReleaseDescriptor.AccentColor;

            TextSprite backgrounds = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>(@"Fonts\TaptitudeTitle"))
            {
                Position = new Vector2((480 * .5f), 300f),
                Color = desiredColor * 0f,
                Text = "Taptitude"
            };

            _titleText = new List<TextSprite>(backgrounds.DecomposeCharacters());

            for (int pos = 0; pos < _titleText.Count; pos++)
            {
                Sprite container = CreateDropShadowSprite(_titleText[pos]);
                OverlayLayer.SpriteManager.Root.Children.Add(container);
                // The shadow also starts transparent, so it fades in together with its letter.
                container.Children[0].Color = Color.Black * 0f;

                // Stored so OnSubtitleAnimationComplete can scale the whole container instead of
                // the bare letter.
                _titleText[pos].Tag = container;

                // Fades the shadow and the accent-colored letter from 0 to 1 over one second, all
                // letters at once.
                FloatFromToAnimation a = new FloatFromToAnimation(ClockManager)
                {
                    From = 0f,
                    To = 1f,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = (v) =>
                    {
                        container.Children[0].Color = Color.Black * v;
                        container.Children[1].Color = desiredColor * v;
                    }
                };

                a.Start();
            }
        }
        #endregion
        /// <summary>
        /// Returning null gives this screen no background image.
        /// </summary>
        protected override string BackgroundImageContentPath
        {
            get { return null; }
        }
    }
}
