/*
 * Shows a countdown before a level while the level loads in the background. The constructor builds
 * a random tip, the level's how-to-play text, a countdown number and a column of scrolling level
 * icons. It then starts a one-second timer that counts the number down and ends by showing "(Tap
 * to Play)". Loading runs through OnBackgroundLoadBegin and OnLoadComplete, after which each
 * update polls the game screen's async load. A tap, or the A or Start action, enters the level
 * only once the countdown has ended and both loads are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Util;
using MiveNix.Animation;
using MiveNix.Screens;
using MiveNix.Layout;
using System.Xml.Linq;
using MiveNix.Graphics;
using MiveNix.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Core;
using ZoomShell.Screens;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    public class CountDownScreen : LoadingScreen
    {
        ScreenLayer _iconsLayer;
        /// <summary>
        /// Number shown on the countdown; it starts at 3 and each timer loop lowers it by one.
        /// </summary>
        int _warmupTime = 3;
        TextSprite _countdownSprite;
        TaptitudeGameScreen _screen;
        List<FrameSprite> _icons = new List<FrameSprite>();
        Timer _timer;
        /// <summary>
        /// Set in OnLoadComplete. It lets Back return to the main menu and starts the polling of
        /// the game screen's async load.
        /// </summary>
        bool _fReadyToGo;
        /// <summary>
        /// Copied each update from the game screen's IsCustomAsyncLoadComplete once _fReadyToGo is
        /// set.
        /// </summary>
        bool _fGameReadyToGo;
        bool _fCountdownComplete;
        /// <summary>
        /// Y position an icon jumps back to after it scrolls off the top; computed in
        /// SetupIconAnimation.
        /// </summary>
        float _lastIconPosY;

        public CountDownScreen(ScreenManager manager, TaptitudeGameScreen screen)
            : base(manager)
        {
            // Stored before the setup calls, because they read the level descriptor and theme
            // through it.
            _screen = screen;
            (manager.Game as TaptitudeGame).LevelManager.CurrentLevel = screen.LevelDescriptor;
            (manager.Game as TaptitudeGame).LevelManager.ShowCurrentLevelInMainMenu = true;
            // Must run before the timer handlers below can fire, since they write to the countdown
            // sprite created here.
            SetupTextVisuals();
            SetupIconAnimation();

            // RepeatCount is computed from the starting value 3, giving 2, before any loop lowers
            // _warmupTime.
            _timer = new Timer(ClockManager)
            {
                Duration = 1.0,
                RepeatCount = _warmupTime - 1,
            };
            _timer.Looped += (s, e) =>
            {
                _warmupTime--;
                _countdownSprite.Text = _warmupTime.ToString();
            };

            // Kept in a variable so it can serve both as the timer's Complete handler and as a
            // direct call when the countdown is skipped. It halves the text scale, then pulses
            // between that scale and 1.1 times it, reversing every half second for Int32.MaxValue
            // repeats.
            EventHandler completeHandler = (s, e) =>
            {
                _fCountdownComplete = true;
                string text = "(Tap to Play)";
                _countdownSprite.Text = text;
                _countdownSprite.Scale *= 0.5f;
                new Vector2FromToAnimation(ClockManager)
                {
                    From = _countdownSprite.Scale,
                    To = _countdownSprite.Scale * 1.1f,
                    Duration = 0.5f,
                    RepeatCount = Int32.MaxValue,
                    AutoReverse = true,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = (v) =>
                    {
                        _countdownSprite.Scale = v;
                    }
                }.Start();
            };
            _timer.Complete += completeHandler;

            // The countdown is skipped only when the upgrade service exists, it returns a VIPPass
            // upgrade, and that upgrade is both purchased and enabled for this level.
            bool fSkipCountdown = false;
            TaptitudeGame game = ((base.ScreenManager).Game as TaptitudeGame);
            var service = ServiceCache<UpgradeInventoryService>.Get(game);
            if (service != null)
            {
                var upgradeVIP = service.GetUpgrade("VIPPass");
                if (upgradeVIP != null)
                {
                    var state = upgradeVIP.GetUpgradeState(_screen.LevelDescriptor.ID);
                    fSkipCountdown = state.IsPurchased && state.IsEnabled;
                }
            }
            if (!fSkipCountdown)
            {
                _timer.Start();
            }
            else
            {
                // Act like warmup is complete.
                completeHandler(null, EventArgs.Empty);
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // Each update moves every icon up 2.5 units, regardless of elapsed time. An icon wraps
            // to _lastIconPosY once it is more than half its scaled texture height above zero.
            for (int i = 0, count = _icons.Count; i < count; i++)
            {
                FrameSprite icon = _icons[i];
                icon.Position = new Vector2(icon.Position.X, icon.Position.Y - 2.5f);
                float boundingBoxHeight = icon.Frame.Texture.Height * icon.Scale.Y / 2;
                if (icon.Position.Y < -boundingBoxHeight)
                {
                    icon.Position = new Vector2(icon.Position.X, _lastIconPosY);
                }
            }
            if (_fReadyToGo)
            {
                _fGameReadyToGo = _screen.IsCustomAsyncLoadComplete;
            }
        }

        protected void SetupIconAnimation()
        {
            _iconsLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            TaptitudeGame game = (TaptitudeGame)ScreenManager.Game;
            // Used only as the icon scale. With 5.0, the height is 64 × 5 = 320, the spacing is
            // 335 and the first icon sits at y 160. Then 800 / 320 = 2.5 gives (int)2 + 2 = 4
            // icons, at y 160, 495, 830 and 1165.
            float rotation = 5.0f;
            float iconHeight = 64.0f * rotation;
            float iconSeperation = iconHeight + 15;
            float iconsWarmUpPosY =  (iconHeight / 2);
            float currentIconPosY = iconsWarmUpPosY;
            float maxCircleCount = 800.0f / iconHeight;
            for (int i=0; i < (int)maxCircleCount+2; i++)
            {
                // The texture path comes from the level ID, so every icon shows the same image.
                Texture2D iconTexture = game.Content.Load<Texture2D>(@"Icons\Levels\" + _screen.LevelDescriptor.ID);
                FrameSprite icon = new FrameSprite(new Frame(iconTexture))
                {
                    Scale = new Vector2(rotation),
                    Color = Color.Transparent,
                    Position = new Vector2(240, currentIconPosY)
                };
                _iconsLayer.SpriteManager.Root.Children.Add(icon);
                _icons.Add(icon);
                currentIconPosY += iconSeperation;
            }
            // After the loop the next slot is at 1500. With the example numbers, wrapped icons
            // therefore restart at 1500 − 335 + 15 = 1180, just below the last icon placed.
            _lastIconPosY = currentIconPosY - iconSeperation + 15;
            // All icons start transparent and fade to white together over one second.
            new ColorFromToAnimation(ClockManager)
            {
                From = Color.Transparent,
                To = Color.White,
                Duration = 1.0f,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    for (int i=0, count=_icons.Count; i < count; i++)
                    {
                        _icons[i].Color = v;
                    }
                }
            }.Start();
        }

        protected void SetupVisualsPortrait()
        {
        }

        protected void SetupTextVisuals()
        {
            TextFlow textFlow = GetTipElement();
            OverlayLayer.LayoutManager.RootElement.Children.Add(textFlow);
            TextFlow howToPlayFlow = GetHowToPlayElement();
            OverlayLayer.LayoutManager.RootElement.Children.Add(howToPlayFlow);

            // Forces a layout pass, using an empty time value, so the two text flows have
            // positions before the countdown sprite is placed between them.
            OverlayLayer.LayoutManager.Update(new GameEngineTime());
            float textBottom = textFlow.Sprite.BoundingRectangle(1.0f).Bottom/2 + textFlow.Sprite.Position.Y;
            float howToPlayTop = howToPlayFlow.LayoutOffset.Y;
            SpriteFont fontCourier = Content.Load<SpriteFont>(@"Fonts\TaptitudeTitle");
            // Placed vertically halfway between the computed bottom of the tip text and the top of
            // the how-to-play text.
            _countdownSprite = new TextSprite(fontCourier)
            {
                Text = _warmupTime.ToString(),
                Color = _screen.LevelDescriptor.Theme.CircleColor,
                Position = new Vector2(240, textBottom + ((howToPlayTop-textBottom)/2)),
                DropShadow = new Vector2(4,4)
            };
            OverlayLayer.SpriteManager.Root.Children.Add(_countdownSprite);
        }

        protected MiveNix.Layout.TextFlow GetHowToPlayElement()
        {
            // Each Element call in this chain must find its element; a missing one yields null,
            // and the next call throws NullReferenceException.
            XElement xTextFlow = _screen.LevelDescriptor.DataElement.Element("HowToPlay").Element("Page").Element("Group").Element("TextFlow").Element("Text");
            // Copied so that setting Scale and Align does not change the level's own data.
            XElement xCopiedFlow = new XElement(xTextFlow);
            xCopiedFlow.SetAttributeValue("Scale", "0.4");
            xCopiedFlow.SetAttributeValue("Align", "Center");
            TextFlow flow = new TextFlow(ScreenManager.Game.Content)
            {
                Content = xCopiedFlow,
                Width = 460,
                Margin = new Thickness(10, 0, 10, 20),
                VerticalAlignment = VerticalAlignment.Bottom,
                StaticLayout = true
            };
            return flow;
        }

        protected MiveNix.Layout.TextFlow GetTipElement()
        {
            XElement xCopiedFlow = new XElement("Text");
            xCopiedFlow.SetAttributeValue("DropShadow", true);
            xCopiedFlow.SetAttributeValue("Scale", "0.4");
            xCopiedFlow.SetAttributeValue("Align", "Center");
            xCopiedFlow.SetAttributeValue("Color", _screen.LevelDescriptor.Theme.CircleColor);
            xCopiedFlow.SetAttributeValue("Font", @"Fonts\TaptitudeZoomUI");
            xCopiedFlow.SetValue(GetTipText());
            // Top margin is 100, or 15 when the game reports it may use the top 80 pixels.
            int pixelOffset = 100;
            if ((ScreenManager.Game as TaptitudeGame).CanUseTop80Pixels())
            {
                pixelOffset = 15;
            }
            TextFlow flow = new TextFlow(ScreenManager.Game.Content)
            {
                Content = xCopiedFlow,
                Width = 460,
                 Margin = new Thickness(10, (float)pixelOffset, 10, 0),
                 VerticalAlignment = VerticalAlignment.Top,
                StaticLayout = true
            };
            return flow;
        }

        private string GetTipText()
        {
            TaptitudeGame game = (_screen.ScreenManager.Game as TaptitudeGame);
            var storage = ServiceCache<TaptitudeGameStorage>.Get(game);
            string currentLevelID = _screen.LevelDescriptor.ID;
            string retVal = "";
            XElement xTipsElement = _screen.LevelDescriptor.DataElement.Element("Tips");
            if (xTipsElement != null)
            {
                var tipElements = xTipsElement.Elements("Tip");
                if (tipElements.Count() > 0)
                {
                    // One Tip element is chosen at random; a tip without a Text attribute leaves
                    // the result empty.
                    XElement tipElement = tipElements.ElementAt(MathUtil.RandomInt(0, tipElements.Count()));
                    XAttribute xTextAtt = tipElement.Attribute("Text");
                    if (xTextAtt != null)
                    {
                        retVal = xTextAtt.Value;
                    }
                }
            }
            // When the release defines a nag tip, it replaces the level tip if none was found, and
            // otherwise does so about half the time.
            if ((ScreenManager.Game as TaptitudeGame).LevelManager.GameReleaseDescriptor.NagTip != null)
            {
                if (retVal == "" || MathUtil.RandomFloat(0f, 1f) > 0.5f)
                {
                    retVal = (ScreenManager.Game as TaptitudeGame).LevelManager.GameReleaseDescriptor.NagTip;
                }
            }
            return retVal;
        }

        protected void ExitToLevel()
        {
            // A full garbage collection is forced before handing over to the level screen.
            GC.Collect();
            OnExitRequested(new ExitRequestEventArgs(_screen));
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            IInputManager inputManager = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            // Calibration runs only while this screen is active and only when an accelerometer is
            // exposed; OnDeactivated stops it.
            if (inputManager.Accelerometer != null)
            {
                inputManager.Accelerometer.StartCalibration();
            }
        }

        public override void OnBackgroundLoadBegin()
        {
            base.OnBackgroundLoadBegin();
            // Loads the level and resets its upgrades from the inventory service during the
            // background load, before OnLoadComplete runs.
            _screen.LoadLevel();
            var upgradeInventoryService = ServiceCache<UpgradeInventoryService>.Get(_screen.TaptitudeGame);
            _screen.ResetUpgrades(upgradeInventoryService);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            IInputManager inputManager = ServiceCache<IInputManager>.Get(ScreenManager.Game);
            if (inputManager.Accelerometer != null)
            {
                inputManager.Accelerometer.StopCalibration();
            }
        }

        protected override void OnEndAction(object sender, ActionEventArgs e)
        {
            // Back leads to the main menu only once loading has completed; before that, this
            // handler does nothing for it.
            if (_fReadyToGo)
            {
                if (e.Action.Name == "Back")
                {
                    OnExitRequested(new ExitRequestEventArgs(ExitRequestType.MainMenu));
                    return;
                }
            }
            // A and Start count as a tap, so they pass through the same readiness checks in
            // OnTouchEnd.
            if (e.Action.Name == "A" || e.Action.Name == "Start")
            {
                OnTouchEnd(-1, Vector2.Zero);
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // The game screen is told its load is done before _fReadyToGo lets OnUpdate poll its
            // async load.
            _screen.OnLoadComplete();
            _fReadyToGo = true;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // All three conditions must hold: loading has completed, the game screen's async load
            // has finished, and the countdown has ended or was skipped.
            if (_fGameReadyToGo && _fReadyToGo && _fCountdownComplete)
            {
                ExitToLevel();
            }
        }
    }
}
