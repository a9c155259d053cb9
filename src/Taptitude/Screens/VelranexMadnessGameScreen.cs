/*
 * Runs a peg-board ball game on one screen. Stages come from a JSON level file and become static
 * circle pins and rectangle path segments in a Box2D world; the player aims by dragging sideways
 * and fires balls from a stack drawn beside the board. OnActivated starts DoGame, and
 * MainGameSequence steps stage by stage and ball by ball, waiting on conditions that physics
 * callbacks and OnUpdate change. Contact handlers mark pins hit and add per-ball points, and
 * OnUpdate removes fallen balls and touched pins. ShowPointsSummary then folds each ball's points
 * into _score and resets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Core;
using MiveNix.Input;
using MiveNix.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Entities;
using Box2D.XNA;
using System.IO;
using System.Xml.Serialization;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Layout;
using Taptitude.Source;
using Taptitude.Source.Entities;
using MiveNix;
using MiveNix.Audio;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Entities;
using Taptitude.Upgrades;
using Taptitude.Descriptors;
using Taptitude.Layout;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Taptitude.Screens
{
    public class VelranexMadnessGameScreen : TaptitudeGameScreen, IVelranexScreen
    {
        /// <summary>
        /// Set in LoadLevel from the platform's sixty-frames feature. OnUpdate uses it to choose a
        /// physics step of 1/60 or 1/30 of a second before any slow-motion scaling.
        /// </summary>
        bool _is60Hz;

        #region Properties

        /// <summary>
        /// UILayer and CurtainLayer use overlay cameras and are laid out in screen pixels.
        /// GameplayLayer uses the main camera zoomed by _scale, so anything placed on it is given
        /// in pixels divided by 64.
        /// </summary>
        ScreenLayer UILayer { get; set; }
        ScreenLayer GameplayLayer { get; set; }
        ScreenLayer CurtainLayer { get; set; }

        /// <summary>
        /// Explicit interface member that exposes the base ScreenManager. Balls built with this
        /// screen as their IVelranexScreen can reach it this way.
        /// </summary>
        ScreenManager IVelranexScreen.ScreenManager
        {
            get { return this.ScreenManager; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Meter points needed for a free ball. AddPointsForHit compares _freeBallScore against it,
        /// and SetFreeBallMeter divides by it to size the green bar.
        /// </summary>
        private float _pointsToFreeBall = 200;
        /// <summary>
        /// Radii in screen pixels. Each is divided by _scale when a physics body is built, so a pin
        /// is 7/64 units across its radius.
        /// </summary>
        private float _pinRadius = 7;
        private float _ballRadius = 9;
        /// <summary>
        /// Material values. The pin pair is also used by the walls and the catcher posts, and the
        /// block pair by path segments and the catcher bottom.
        /// </summary>
        private float _pinRestitution = 0.8f;
        private float _pinFriction = 0.3f;
        private float _blockRestitution = 0.2f;
        private float _blockFriction = 0.1f;
        private float _ballRestitution = 0.4f;
        private float _ballFriction = 0.1f;
        private float _ballDensity = 0.2f;
        /// <summary>
        /// Impulse size for a fired ball, applied along the aim direction. A double ball gets a
        /// fifth of it in a random direction.
        /// </summary>
        private float _shootBallForce = 0.08f;
        /// <summary>
        /// Written by DoSlowMotion and read at the start of the next OnUpdate. _lastPin is the
        /// remaining unhit orange pin that the camera closes in on.
        /// </summary>
        private bool _slowMotionOn = false;
        private PhysicsEntity _lastPin = null;
        /// <summary>
        /// Decides what a green pin does. ResetUpgrades replaces this starting value from the
        /// enabled upgrades.
        /// </summary>
        private UpgradeOption _currentUpgrade = UpgradeOption.Explosion;
        private SpriteFont _font;
        /// <summary>
        /// _menuShowing is true while the continue page is open and gates its WaitUntil.
        /// _canContinue is set only by the purchase button.
        /// </summary>
        private bool _menuShowing = false;
        private bool _canContinue = false; //only if they spent coins
        /// <summary>
        /// Holds a spawn point from a green-pin hit until AddDoubleBall makes the ball on the next
        /// update and clears it.
        /// </summary>
        private Nullable<Vector2> _doubleBallCreateLocation = null;
        /// <summary>
        /// Number of continues bought this run. BuildContinuePage prices the next one from it, and
        /// MainGameSequence uses it to decide on the score penalty.
        /// </summary>
        private int _continueCount;
        private bool _mulliganEnabled = false;
        /// <summary>
        /// _score is the run total shown through UpdateScore. _ballScore sums the raw pin values of
        /// the current ball, and _stageScore is what the stage summary displays.
        /// </summary>
        private float _score = 0;
        private float _ballScore = 0;
        private float _stageScore = 0;
        /// <summary>
        /// Free balls awarded during the current stage. It is reset when the stage finish animation
        /// ends.
        /// </summary>
        private int _stageBalls = 0;
        /// <summary>
        /// Pins hit by the current ball. It multiplies _ballScore in the summary and also gates the
        /// catcher's 5000 bonus.
        /// </summary>
        private int _ballHighlightCount = 0;
        /// <summary>
        /// _freeBallScore is meter progress toward the next free ball. _freeBallCount holds earned
        /// balls until the summary of the current ball has run, when MainGameSequence adds them to
        /// the stack.
        /// </summary>
        private float _freeBallScore = 0;
        private int _freeBallCount = 0;
        /// <summary>
        /// Unit aim vector. It starts straight down the screen, matching the arrow's initial
        /// rotation of pi.
        /// </summary>
        private Vector2 _direction = new Vector2(0, 1);
        /// <summary>
        /// Gravity in physics units per second squared, handed to PhysicsManager.Reset in
        /// LoadLevel.
        /// </summary>
        private Vector2 _gravity = new Vector2(0, 18);
        private Frame _bang;
        private int _upgradeCount;
        private bool _shotStarted = false;
        private float _elapsedTime;
        /// <summary>
        /// Physics balls currently in play. Pin contacts and the catcher count only objects found
        /// in this list, so a body counts as a ball only after CreateBall adds it here.
        /// </summary>
        private List<Taptitude.Source.Entities.VelranexPhysicsEntity> _activeBalls = new List<Taptitude.Source.Entities.VelranexPhysicsEntity>();
        /// <summary>
        /// The stack ball sitting at the arrow, ready to fire. It is null while the next ball is
        /// still moving there and after it has been fired.
        /// </summary>
        private VelranexBounceBall _activeUIBall = null;
        /// <summary>
        /// Pins touched during the current shot that are still in the world. RemoveBallsAndPins
        /// empties this list, and MainGameSequence waits for it to be empty before scoring.
        /// </summary>
        private List<PhysicsEntity> _highlightedPins = new List<PhysicsEntity>();
        /// <summary>
        /// Starts at DateTime.MaxValue, so Now minus it is negative and the two-second removal test
        /// in RemoveBallsAndPins stays false until some pin is touched.
        /// </summary>
        private DateTime _lastPinTouch = DateTime.MaxValue;
        /// <summary>
        /// Screen-pixel point where the arrow and aim line are drawn, 40 px below the HUD's default
        /// top margin.
        /// </summary>
        private Vector2 _aimCenter;
        /// <summary>
        /// Pin colors by index: 0 blue, 1 orange, 2 green, 3 violet. The rest of the code
        /// identifies a pin's kind by comparing its stored color with these entries.
        /// </summary>
        private Color[] _colors = new Color[] { Color.Blue, Color.OrangeRed, Color.Green, Color.Purple };
        /// <summary>
        /// The current stage's circle pins and path segments. Both lists are emptied in LoadStage
        /// and trimmed in RemoveBallsAndPins when a touched pin is removed.
        /// </summary>
        private List<TaptitudeCirclePhysicsEntity> _pins = new List<TaptitudeCirclePhysicsEntity>();
        private List<TaptitudeRectanglePhysicsEntity> _rectangles = new List<TaptitudeRectanglePhysicsEntity>();
        /// <summary>
        /// Play area in screen pixels. It spans x 48 to 432 and y 192 to 720, with its center at
        /// (240, 456).
        /// </summary>
        private Rectangle _bounds = new Rectangle(48, 192, 384, 528);
        /// <summary>
        /// Pixels per physics unit. The gameplay camera zooms by this value, and every gameplay
        /// position and size is divided by it.
        /// </summary>
        private float _scale = 64;
        private BasicCamera _camera;
        private List<TextSprite> _helperSprites = new List<TextSprite>();
        #region Free Ball
        /// <summary>
        /// A moving cup made of a sprite plus three static bodies: two posts and a thin floor. The
        /// sweep animation in LoadBallCatcher moves all four together.
        /// </summary>
        private RectangleSprite _freeBallCatcher;
        private TaptitudeCirclePhysicsEntity _freeBallCatcherLeft;
        private TaptitudeCirclePhysicsEntity _freeBallCatcherRight;
        private TaptitudeRectanglePhysicsEntity _freeBallCatcherBottom;
        private TextSprite _freeBallMeterText;
        private RectangleSprite _freeBallMeter;
        #endregion
        /// <summary>
        /// Tap target for firing. OnTouchEnd also accepts a release over the arrow sprite.
        /// </summary>
        private TaptitudeRectangleSprite _shootButton;
        private AimLine _aimLine;
        private FrameSprite _arrowSprite;
        private FrameSprite _ceilingSprite;
        private FrameSprite _backgroundImage;
        #endregion

        #region Ball Management
        /// <summary>
        /// Balls waiting in the UI stack. The last element is the top one that SetActiveBall takes
        /// next.
        /// </summary>
        private List<VelranexBounceBall> _ballsRemaining = new List<VelranexBounceBall>();
        #endregion

        #region Level Loading
        /// <summary>
        /// Parsed level file: a JSON array of stages, each an array of typed objects. InitStages
        /// doubles it in place before play.
        /// </summary>
        private JArray _stages;
        #endregion

        /// <summary>
        /// Registers the four upgrades this game offers. The three green-pin options share the
        /// GreenUpgrade category and are flagged as radio toggles, and Mulligan has no HUD entry.
        /// The second constructor argument of each is the key ResetUpgrades looks up in
        /// EnabledUpgrades.
        /// </summary>
        public static void InitUpgrades(List<Upgrade> upgrades, UpgradeInventoryService service)
        {
            upgrades.Add(new Upgrade(service, "Precise Shot", "VelranexMadnessPreciseShot") { IsUpgradeHudVisible = true, IsRadioToggle = true, Category = "GreenUpgrade", Description = new string[] { "Increases the aiming line when you hit a green pin." }, Cost = 0, IconPath = "Icons\\Upgrades\\inthezone", VisibleLevels = new string[] { "ballymadness" } });
            upgrades.Add(new Upgrade(service, "Explosion", "VelranexMadnessExplosion") { IsUpgradeHudVisible = true, Category = "GreenUpgrade", IsRadioToggle = true, Description = new string[] { "Causes an explosion when you hit a green pin." }, Cost = 50000, IconPath = "Images\\CoinMiner\\bang", VisibleLevels = new string[] { "ballymadness" } });
            upgrades.Add(new Upgrade(service, "Double Ball", "VelranexMadnessDoubleBall") { IsUpgradeHudVisible = true, Category = "GreenUpgrade", IsRadioToggle = true, Description = new string[] { "Spawn a second ball when you hit a green pin." }, Cost = 25000, IconPath = "Icons\\Levels\\splitrush", VisibleLevels = new string[] { "ballymadness" } });
            upgrades.Add(new Upgrade(service, "Mulligan", "VelranexMadnessMulligan") { IsUpgradeHudVisible = false, Description = new string[] { "50% chance of free ball when no pins are hit." }, Cost = 100000, IconPath = "Icons\\Upgrades\\mulligan", VisibleLevels = new string[] { "ballymadness" } });
        }

        /// <summary>
        /// Sets up the upgrade HUD as a horizontal strip at the top with inventory enabled, before
        /// LoadLevel runs.
        /// </summary>
        public VelranexMadnessGameScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Top;
        }

        protected override void SetUpgradeHudMargin()
        {
            base.SetUpgradeHudMargin();
        }

        public override void LoadLevel()
        {
            base.LoadLevel();
            // Read once here; OnUpdate uses it every frame to pick the base physics step.
            _is60Hz = ServiceCache<PlatformServices>.Get(TaptitudeGame).IsFeatureEnabled(PlatformFeatures.SixtyFPS);
            // The world is reset with this screen's gravity before the walls, catcher and pins
            // below are created in it.
            PhysicsManager.Reset(_gravity);

            // Three layers are added: a UI overlay, a curtain overlay for the ceiling and a
            // gameplay layer on the zoomable main camera.
            var mainCameraManager = CameraManager.CreateBasic(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            CurtainLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            GameplayLayer = AddLayer(mainCameraManager);

            // With zoom 64 and position (240, 400)/64, which is (3.75, 6.25), the gameplay camera
            // shows exactly the 480 by 800 screen. A point in pixels divided by 64 therefore lands
            // on that same pixel.
            _camera = mainCameraManager.Cameras[0] as BasicCamera;
            _camera.Zoom = new Vector2(_scale);
            _camera.Position = new Vector2(240, 400) / _scale;
            _aimCenter = new Vector2(240, GetDefaultHudTopMargin() + 40);
            #region Load Levels
            // The stream is rewound and read as one JSON array, so the file's top level must be an
            // array of stages or the cast to JArray yields null.
            var levelStream = Content.Load<Stream>("Levels\\VelranexMadness\\levels");
            levelStream.Seek(0, System.IO.SeekOrigin.Begin);
            _stages = JToken.ReadFrom(new JsonTextReader(new System.IO.StreamReader(levelStream))) as JArray;

            // Must follow the parse; it doubles the stage list before MainGameSequence enumerates
            // it.
            InitStages();
            #endregion

            #region Sprites
            // A tinted full-screen foreground and a border are drawn on the UI layer in screen
            // pixels.
            var background = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Foreground"), new Rectangle(0, 0, 480, 800), new Vector2(240, 400), SpriteEffects.None));
            background.Position = new Vector2(240, 400);
            background.Color = new Color(16, 100, 32);
            this.UILayer.SpriteManager.Root.Children.Add(background);

            var border = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Border"), new Rectangle(0, 0, 480, 800), new Vector2(240, 400), SpriteEffects.None));
            border.Color = Color.DarkGoldenrod;
            background.Children.Add(border);

            // Placed at the bottom of the play area on the curtain layer. AnimateCeiling later
            // slides it between y 720 and y 192 at the start and end of each stage.
            _ceilingSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Ceiling"), new Rectangle(0, 0, 480, 800), new Vector2(240, 800), SpriteEffects.None));
            _ceilingSprite.Position = new Vector2(240, _bounds.Bottom);
            _ceilingSprite.Color = Color.Brown;
            this.CurtainLayer.SpriteManager.Root.Children.Add(_ceilingSprite);

            var ceilingBorder = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\CeilingBorder"), new Rectangle(0, 0, 480, 800), new Vector2(240, 800), SpriteEffects.None));
            ceilingBorder.Color = Color.DarkGoldenrod;
            _ceilingSprite.Children.Add(ceilingBorder);

            // A rotation of pi matches the starting downward aim. UpdateDirection keeps the arrow
            // at a quarter turn plus the aim angle.
            _arrowSprite = new FrameSprite(new Frame(Content.Load<Texture2D>("Images\\BubblePopple\\Arrow"), new Vector2(68, 132), SpriteEffects.None));
            _arrowSprite.Position = _aimCenter;
            _arrowSprite.Rotation = MathHelper.Pi;
            _arrowSprite.Color = Color.DarkGoldenrod;
            _arrowSprite.Scale = new Vector2(0.6f);
            UILayer.SpriteManager.Root.Children.Add(_arrowSprite);

            // Offset 75 matches the 75 px spawn distance in ShootBall, so the first dot starts
            // where the ball will appear. Its direction is derived from the arrow rotation minus a
            // quarter turn, which gives the same downward vector as _direction.
            _aimLine = new AimLine();
            _aimLine.Offset = 75;
            _aimLine.Position = _aimCenter;
            _aimLine.Direction = MathUtil.RotationToUnitVector(_arrowSprite.Rotation - MathHelper.PiOver2);
            SetAimLine(false);
            UILayer.SpriteManager.Root.Children.Add(_aimLine);

            _font = TaptitudeGame.Content.Load<SpriteFont>("Fonts\\Taptitude");

            // The height comes from the play area: 780 - 720 gives 60 px. The button is centered
            // at (80, 132), above the top-left of the board.
            _shootButton = new TaptitudeRectangleSprite(this.Content, _font);
            _shootButton.Width = 125;
            _shootButton.Height = 780 - _bounds.Bottom;
            _shootButton.Color = Color.Black;
            _shootButton.TextColor = Color.White * 0.5f;
            _shootButton.StrokeColor = Color.White * 0.5f;
            _shootButton.StrokeThickness = 2;
            _shootButton.Text = "fire";
            _shootButton.Position = new Vector2(80, _bounds.Top - 60);
            UILayer.SpriteManager.Root.Children.Add(_shootButton);

            // The shared explosion frame that CreateExplosion shows for each blast.
            _bang = new Frame(Content.Load<Texture2D>("Images\\CoinMiner\\bang"));


            // These helpers need GameplayLayer and _font, so they run after the layers and the
            // font exist.
            LoadBallCatcher();
            LoadFreeBallMeter();

            InitWalls();

            #endregion
        }

        /// <summary>
        /// Every stage in the level data is loaded twice: the first pass plays each stage with half
        /// its pins orange, and a copy of each stage is then appended that plays with 80% orange.
        /// </summary>
        private void InitStages()
        {
            JArray singleStage = new JArray();

            foreach (JArray stage in _stages)
            {
                // The copy has to be taken before the 50% entry is added below, so that the
                // appended stage carries only the 80% entry and not both.
                singleStage.Add(new JArray(stage as JArray));

                // Each stage gets an explicit PercentOrange entry. LoadStage takes only the first
                // such entry, so a stage whose data already has one keeps its own value instead of
                // the appended one.
                JObject obj = new JObject();
                obj["Type"] = "PercentOrange";
                obj["PercentOrange"] = 50;
                (stage as JArray).Add(obj);
            }

            foreach (JArray stage in singleStage)
            {
                JObject obj = new JObject();
                obj["Type"] = "PercentOrange";
                obj["PercentOrange"] = 80;
                (stage as JArray).Add(obj);
                // This adds to _stages while the second loop walks singleStage, not _stages, so
                // the collection being enumerated is never modified. For example, 3 stages from
                // data become 6 stages in play.
                _stages.Add(stage);
            }
        }

        /// <summary>
        /// Both forms point the preview along _direction. Each passes true to UpdateBalls, since
        /// the dot count changes between 6 and 25.
        /// </summary>
        private void SetAimLine(bool isPrecise)
        {
            if (isPrecise)
            {
                _aimLine.Direction = _direction;
                _aimLine.Length = 425;
                _aimLine.Balls = 25;
                _aimLine.FakeGravityAmount = 0.06f;
                _aimLine.UpdateBalls(true);
            }
            else
            {
                _aimLine.Direction = _direction;
                _aimLine.Length = 125;
                _aimLine.Balls = 6;
                _aimLine.FakeGravityAmount = 0.1f;
                _aimLine.UpdateBalls(true);
            }
        }

        #region Free Ball
        private void SetFreeBallMeter()
        {
            // The bar grows upward from y 710 and is at most 508 px tall. For example, 100 of 200
            // points gives half, so the bar is 254 px tall with its center at 710 - 127 = 583.
            float maxMeterHeight = _bounds.Height - 20;
            Vector2 topLeft = new Vector2(465, _bounds.Bottom - 10);
            float pct = Math.Min(_freeBallScore / _pointsToFreeBall, 1);
            // A 10 px minimum keeps a sliver visible at zero progress, and Math.Min caps the
            // fraction at 1.
            float meterHeight = Math.Max(maxMeterHeight * pct, 10);
            _freeBallMeter.Height = meterHeight;
            _freeBallMeter.Position = topLeft + new Vector2(0, -meterHeight / 2);
        }

        private void LoadFreeBallMeter()
        {
            // The pale background bar spans the full 508 px meter height, centered at x 465 beside
            // the play area. The green meter is drawn over it.
            var backMeter = new RectangleSprite() { Width = 30, Height = _bounds.Height - 20, Position = new Vector2(465, _bounds.Center.Y), Color  = Color.White * 0.5f, StrokeColor = Color.Transparent };
            UILayer.SpriteManager.Root.Children.Add(backMeter);

            _freeBallMeter = new RectangleSprite() { Width = 30, Height = 10, Color = Color.Green * 0.5f, StrokeColor = Color.Transparent  };
            UILayer.SpriteManager.Root.Children.Add(_freeBallMeter);
            SetFreeBallMeter();

            // The label is turned a quarter turn to lie along the vertical bar. AddPointsForHit
            // flashes its color when a free ball is earned.
            _freeBallMeterText = new TextSprite(_font) { Text = "free ball", Rotation = -MathHelper.PiOver2, Position = new Vector2(465, _bounds.Center.Y), HorizontalAlignment = TextHorizontalAlignment.Center, VerticalAlignment = TextVerticalAlignment.Center, Color = Color.Black * 0.5f, Scale = new Vector2(0.75f) };
            UILayer.SpriteManager.Root.Children.Add(_freeBallMeterText);
        }

        private void LoadBallCatcher()
        {
            // Positions and sizes are divided by _scale because the catcher lives on the gameplay
            // layer. It starts 40 px in from the left edge and 10 px above the bottom, at (88,
            // 710) in pixels.
            _freeBallCatcher = new RectangleSprite() { Width = 80 / _scale, Height = 20 / _scale, Position = new Vector2(_bounds.Left + 40, _bounds.Bottom - 10) / _scale, Color = Color.Green * 0.5f, StrokeColor = Color.Transparent };
            GameplayLayer.SpriteManager.Root.Children.Add(_freeBallCatcher);

            // The two posts are 10 px radius static circles. The sweep puts them at the catcher's
            // left and right ends.
            _freeBallCatcherLeft = new TaptitudeCirclePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Radius = 10 / _scale };
            _freeBallCatcherLeft.EndInit();
            _freeBallCatcherLeft.Layer = GameplayLayer;
            EntityManager.Entities.Add(_freeBallCatcherLeft);
            _freeBallCatcherLeft.TaptitudeSprite.Color = Color.Green;
            _freeBallCatcherLeft.TaptitudeSprite.StrokeColor = Color.Transparent;
            _freeBallCatcherLeft.TaptitudeSprite.StrokeThickness = 0;

            _freeBallCatcherRight = new TaptitudeCirclePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Radius = 10 / _scale };
            _freeBallCatcherRight.EndInit();
            _freeBallCatcherRight.Layer = GameplayLayer;
            EntityManager.Entities.Add(_freeBallCatcherRight);
            _freeBallCatcherRight.TaptitudeSprite.Color = Color.Green;
            _freeBallCatcherRight.TaptitudeSprite.StrokeColor = Color.Transparent;
            _freeBallCatcherRight.TaptitudeSprite.StrokeThickness = 0;

            // The floor is as wide as the cup and a fifth of its height: 80 by 4 px. It is
            // invisible and sits 10 px below the cup center.
            _freeBallCatcherBottom = new TaptitudeRectanglePhysicsEntity(EntityManager, BodyType.Static, 1, _blockRestitution, _blockFriction, Content) { Width = _freeBallCatcher.Width, Height = _freeBallCatcher.Height / 5 };
            _freeBallCatcherBottom.EndInit();
            _freeBallCatcherBottom.Layer = GameplayLayer;
            EntityManager.Entities.Add(_freeBallCatcherBottom);
            _freeBallCatcherBottom.RectangleSprite.StrokeColor = Color.Transparent;
            _freeBallCatcherBottom.RectangleSprite.StrokeThickness = 0;
            _freeBallCatcherBottom.RectangleSprite.Color = Color.Transparent;
            // Either contact object may be the ball, so both are looked up. The ball is taken out
            // of the world and out of _activeBalls right away, so it counts as caught and not as
            // fallen.
            _freeBallCatcherBottom.OnBeginContactAction = (o1, o2) =>
                                                              {
                                                                  var index = _activeBalls.IndexOf(o1 as Taptitude.Source.Entities.VelranexPhysicsEntity);
                                                                  if (index == -1) index = _activeBalls.IndexOf(o2 as Taptitude.Source.Entities.VelranexPhysicsEntity);
                                                                  if (index != -1)
                                                                  {
                                                                      EntityManager.Entities.Remove(_activeBalls[index]);
                                                                      _activeBalls.RemoveAt(index);
                                                                      ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("VelranexMadnessFreeBalls", 1);
                                                                      _freeBallCount++;
                                                                      _stageBalls++;
                                                                      // This 5000 is added straight to the totals and
                                                                      // bypasses the per-ball multiplier in
                                                                      // ShowPointsSummary. It is given only if the caught
                                                                      // ball hit at least one pin.
                                                                      if (_ballHighlightCount > 0)
                                                                      {
                                                                          _score += 5000;
                                                                          _stageScore += 5000;
                                                                          ShowBonus("+5000", Color.Lime, new Vector2(240 / _scale, _freeBallCatcher.Position.Y - 70 / _scale), 1);
                                                                      }
                                                                      ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\slotjackpot", SoundEffectPlayFlags.None);
                                                                      ShowBonus("Free Ball!", Color.Lime, new Vector2(240 / _scale, _freeBallCatcher.Position.Y - 30 / _scale), 1);

                                                                      // The cup flashes between green and white. Each leg
                                                                      // lasts 0.1 s and auto-reverses, with a repeat count
                                                                      // of 4.
                                                                      var clock = new ColorFromToAnimation(ClockManager);
                                                                      clock.From = Color.Green * 0.5f;
                                                                      clock.To = Color.White * 0.5f;
                                                                      clock.Duration = 0.1f;
                                                                      clock.AutoReverse = true;
                                                                      clock.RepeatCount = 2 * 2;
                                                                      clock.Apply = (v) => { _freeBallCatcher.Color = v; };
                                                                      clock.Start();
                                                                  }
                                                              };

            {
                // The catcher sweeps from its start at x 88 to x 392 (_bounds.Right - 40) over 2 s
                // and back, with a repeat count of int.MaxValue. Each frame moves the sprite and
                // then sets the three static bodies relative to it.
                var clock = new Vector2FromToAnimation(ClockManager);
                clock.From = _freeBallCatcher.Position;
                clock.To = new Vector2((_bounds.Right - 40) / _scale, _freeBallCatcher.Position.Y);
                clock.Duration = 2;
                clock.AutoReverse = true;
                clock.RepeatCount = int.MaxValue;
                clock.Apply = (v) =>
                                  {
                                      _freeBallCatcher.Position = v;
                                      _freeBallCatcherLeft.Position = _freeBallCatcher.Position + new Vector2(-40 / _scale, 0);
                                      _freeBallCatcherRight.Position = _freeBallCatcher.Position + new Vector2(40 / _scale, 0);
                                      _freeBallCatcherBottom.Position = _freeBallCatcher.Position + new Vector2(0, 10 / _scale);
                                  };
                clock.Start();
            }
        }
        #endregion

        private void InitWalls()
        {
            // The side walls are 900 px squares whose inner faces meet the play area. The left one
            // is centered at 48 - 450, so its right face is at x 48, and the right one mirrors it
            // at x 432.
            var leftWall = new TaptitudeRectanglePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Width = 900 / _scale, Height = 900 / _scale };
            leftWall.EndInit();
            leftWall.Layer = GameplayLayer;
            leftWall.Position = new Vector2(_bounds.Left - 450, 350) / _scale;
            leftWall.RectangleSprite.Color = Color.Black;
            leftWall.RectangleSprite.StrokeThickness = 0;
            this.EntityManager.Entities.Add(leftWall);

            var rightWall = new TaptitudeRectanglePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Width = 900 / _scale, Height = 900 / _scale };
            rightWall.EndInit();
            rightWall.Layer = GameplayLayer;
            rightWall.Position = new Vector2(_bounds.Right + 450, 350) / _scale;
            rightWall.RectangleSprite.Color = Color.Black;
            rightWall.RectangleSprite.StrokeThickness = 0;
            this.EntityManager.Entities.Add(rightWall);

            // The top wall is as wide as the play area and centered at y -550, so its lower face
            // is at -100 px, above the screen. There is no floor, so balls fall out the bottom and
            // are removed by RemoveBallsAndPins.
            var topWall = new TaptitudeRectanglePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Width = _bounds.Width / _scale, Height = 900 / _scale };
            topWall.EndInit();
            topWall.Layer = GameplayLayer;
            topWall.Position = new Vector2(_bounds.Center.X, -550) / _scale;
            topWall.RectangleSprite.Color = Color.Black;
            topWall.RectangleSprite.StrokeThickness = 0;
            this.EntityManager.Entities.Add(topWall);
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get { return base.IsCustomAsyncLoadComplete; }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            // Score display is turned on only after loading; UpdateScore feeds it from _score.
            IsScoreEnabled = true;
            this.ScoreSprite.Position = this.ScoreSprite.Position; //refresh it
        }

        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
            // Stack balls, live physics balls and the ball at the arrow all have their costume
            // reset, so a change applies to every ball on screen.
            foreach (var ball in _ballsRemaining) ball.ResetCostume();
            foreach (var ball in _activeBalls) ball.VelranexSprite.ResetCostume();
            if (_activeUIBall != null) _activeUIBall.ResetCostume();

            // Checked in order, so Explosion wins over Double Ball. Precise Shot is used when
            // neither is enabled.
            if (this.EnabledUpgrades.ContainsKey("VelranexMadnessExplosion"))
            {
                _currentUpgrade = UpgradeOption.Explosion;
            }
            else if (this.EnabledUpgrades.ContainsKey("VelranexMadnessDoubleBall"))
            {
                _currentUpgrade = UpgradeOption.DoubleBall;
            }
            else
            {
                _currentUpgrade = UpgradeOption.AimShot;
            }

            // Read only in ShowPointsSummary, where it allows the coin flip to grant a ball.
            if (this.EnabledUpgrades.ContainsKey("VelranexMadnessMulligan"))
            {
                _mulliganEnabled = true;
            }
        }


        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            // Loot collected after the level is complete adds nothing here. Coins, dollars, stacks
            // and diamonds are worth 1, 5, 25 and 100 bonus coins, and upgrade loot is passed to
            // CollectUpgradeReward.
            if (!IsComplete)
            {
                if (loot is CoinLoot) BonusCoins += 1;
                else if (loot is DollarLoot) BonusCoins += 5;
                else if (loot is DollarStackLoot) BonusCoins += 25;
                else if (loot is DiamondLoot) BonusCoins += 100;
                else if (loot is UpgradeLoot) { this.CollectUpgradeReward(loot as UpgradeLoot); }
            }
        }

        /// <summary>
        /// Called when the screen is first activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // The whole game runs from this one sequence. Each yield in DoGame and its
            // sub-sequences is resumed by ExecuteSequence, not by a direct call.
            this.ExecuteSequence(DoGame());
        }

        /// <summary>
        /// Builds one stage from its level-data tokens. Pins and path segments from the previous
        /// stage are removed first, then the orange, green and violet counts are forced to the
        /// stage's targets.
        /// </summary>
        private void LoadStage(JArray stage)
        {
            // Level coordinates are offset to the top-left of the play area. With a Scale token
            // they are stretched so an X by Y layout fills _bounds, e.g. X=384 gives a horizontal
            // scale of 1.
            Vector2 stageOffset = new Vector2(_bounds.Left, _bounds.Top);
            Vector2 stageScale = new Vector2(1);
            // Each lookup matches the Type string. An entry without a Type casts to null and
            // matches nothing, and only the first Scale entry is used.
            var scaleToken = stage.Where(s => (string)s["Type"] == "Scale").FirstOrDefault();
            if (scaleToken != null)
            {
                var doNotModify = (string)scaleToken["DoNotModify"];
                if (string.Equals(doNotModify, "True"))
                {
                    // With DoNotModify the coordinates are treated as screen pixels with no offset
                    // and no scaling.
                    stageOffset = new Vector2(0, 0);
                    stageScale = new Vector2(1);
                }
                else
                {
                    // The same applies to Y: a layout 264 high gives a vertical scale of 528 / 264
                    // = 2.
                    var scaleX = (int)scaleToken["X"];
                    var scaleY = (int)scaleToken["Y"];
                    stageScale = new Vector2(_bounds.Width / (float)scaleX, _bounds.Height / (float)scaleY);
                }
            }

            // Only one stage background exists at a time; the previous stage's sprite is detached
            // before a new one may be added.
            if (_backgroundImage != null)
            {
                GameplayLayer.SpriteManager.Root.Children.Remove(_backgroundImage);
                _backgroundImage = null;
            }
            var bgToken = stage.Where(b => (string)b["Type"] == "Background").FirstOrDefault();
            if (bgToken != null)
            {
                var img = (string)bgToken["Image"];
                if (!string.IsNullOrEmpty(img))
                {
                    var position = new Vector2(240, 400) / _scale;
                    var frame = new Frame(Content.Load<Texture2D>(img));
                    // The image is stretched to the 480 by 800 screen and then divided by _scale
                    // for the gameplay layer. For example, a 240 by 400 texture gets a scale of
                    // 2/64 on each axis.
                    _backgroundImage = new FrameSprite(frame) { Position = position, Scale = new Vector2(480 / (float)frame.Texture.Width, 800 / (float)frame.Texture.Height) / _scale };
                    GameplayLayer.SpriteManager.Root.Children.Add(_backgroundImage);
                }
            }

            // The catcher sprites are detached and added back after the new background so they
            // draw on top of it.
            _freeBallCatcher.Parent.Children.Remove(_freeBallCatcher);
            GameplayLayer.SpriteManager.Root.Children.Add(_freeBallCatcher);

            _freeBallCatcherLeft.TaptitudeSprite.Parent.Children.Remove(_freeBallCatcherLeft.TaptitudeSprite);
            _freeBallCatcherRight.TaptitudeSprite.Parent.Children.Remove(_freeBallCatcherRight.TaptitudeSprite);
            _freeBallCatcherBottom.RectangleSprite.Parent.Children.Remove(_freeBallCatcherBottom.RectangleSprite);

            GameplayLayer.SpriteManager.Root.Children.Add(_freeBallCatcherLeft.TaptitudeSprite);
            GameplayLayer.SpriteManager.Root.Children.Add(_freeBallCatcherRight.TaptitudeSprite);
            GameplayLayer.SpriteManager.Root.Children.Add(_freeBallCatcherBottom.RectangleSprite);

            // The previous stage's pins are taken out of the entity manager before the list is
            // emptied, so none of them stay in the physics world.
            foreach (var pin in _pins)
                this.EntityManager.Entities.Remove(pin);
            _pins.Clear();


            // Pins are ImagePoint entries whose Match is Pin or StaticPin. Path points are read
            // separately below.
            var pinsToken = stage.Where(p => (string)p["Type"] == "ImagePoint" && ((string)p["Match"] == "Pin" || (string)p["Match"] == "StaticPin"));
            foreach (var pinToken in pinsToken)
            {
                var pinX = (int)pinToken["X"];
                var pinY = (int)pinToken["Y"];
                var pinColor = (int)pinToken["Color"];
                var isStaticPin = (string)pinToken["Match"] == "StaticPin";

                var pinEntity = new TaptitudeCirclePhysicsEntity(EntityManager, BodyType.Static, 1, _pinRestitution, _pinFriction, Content) { Radius = _pinRadius / _scale };
                _pins.Add(pinEntity);
                pinEntity.EndInit();
                pinEntity.Layer = GameplayLayer;
                this.EntityManager.Entities.Add(pinEntity);
                var pinData = new PinData()
                                  {
                                      Color = GetColor(pinColor),
                                      FirstTouch = null,
                                      IsStatic = isStaticPin
                                  };
                // A static pin still consumes a GetColor call but is stored as gray. SetColor
                // keeps it gray afterwards.
                if (isStaticPin) pinData.Color = Color.Gray;
                pinEntity.TaptitudeSprite.Tag = pinData;
                // Positions go from screen pixels to physics units by dividing by _scale (64), so
                // a pin at level (100,50) with no scaling sits at (148,242)/64.
                pinEntity.Position = ((stageOffset + new Vector2(pinX * stageScale.X, pinY * stageScale.Y)) / this._scale);
                pinEntity.TaptitudeSprite.StrokeThickness = pinEntity.TaptitudeSprite.Radius / 4;

                // The handler captures this loop's pinEntity, so each pin reports itself when a
                // ball touches it.
                if (!isStaticPin) pinEntity.OnBeginContactAction = (o1, o2) => { PinTouchAction(pinEntity, o1, o2); };

                // Passing null only applies the untouched look from the PinData just stored.
                SetColor(pinEntity, null);
            }


            // Previous path segments are taken out of the world in the same way as the pins.
            foreach (var rect in _rectangles)
                this.EntityManager.Entities.Remove(rect);
            _rectangles.Clear();
            {
                // Path pins are grouped by Group and joined in Order. Each consecutive pair
                // becomes one rectangle of pin thickness, so a group of n points gives n-1
                // segments and a single point gives none.
                var pathPins = new Dictionary<int, List<JToken>>();
                var pathPinsToken = stage.Where(p => (string)p["Type"] == "ImagePoint" && ((string)p["Match"] == "PathPin" || (string)p["Match"] == "StaticPathPin"));
                foreach (var token in pathPinsToken)
                {
                    var group = (int)token["Group"];
                    if (!pathPins.ContainsKey(group)) pathPins.Add(group, new List<JToken>());
                    pathPins[group].Add(token);
                }
                foreach (var kvp in pathPins)
                {
                    // Points are ordered by their Order value before pairing, so the order of
                    // entries in the file does not matter.
                    var tokens = new List<JToken>(kvp.Value.OrderBy(p => (int)p["Order"]));
                    for (int index = 0; index < tokens.Count; index++)
                    {
                        if (tokens.Count > index + 1)
                        {
                            var p1Token = tokens[index];
                            var p2Token = tokens[index + 1];
                            var p1 = new Vector2((int)p1Token["X"], (int)p1Token["Y"]);
                            var p2 = new Vector2((int)p2Token["X"], (int)p2Token["Y"]);
                            // A segment takes its color and static flag from its first endpoint
                            // only.
                            var pinColor = (int)p1Token["Color"];
                            var isStaticPin = (string)p1Token["Match"] == "StaticPathPin";

                            // A segment is as long as the distance between its two points and as
                            // thick as a pin's diameter, 14 px, so a ball meets it much as it
                            // would a row of pins.
                            var rectangleEntity = new TaptitudeRectanglePhysicsEntity(EntityManager, BodyType.Static, 1, _blockRestitution, _blockFriction, Content) { Width = (p1 - p2).Length() / _scale, Height = 2 * _pinRadius / _scale };
                            _rectangles.Add(rectangleEntity);
                            rectangleEntity.EndInit();
                            rectangleEntity.Layer = GameplayLayer;
                            this.EntityManager.Entities.Add(rectangleEntity);

                            // The body is centered on the midpoint and turned to face from p1
                            // toward p2. Only that midpoint goes through the stage offset and
                            // scale.
                            var rotation = p2 - p1;
                            rotation.Normalize();
                            var position = Vector2.Lerp(p1, p2, 0.5f);
                            var pinData = new PinData()
                            {
                                Color = GetColor(pinColor),
                                FirstTouch = null,
                                IsStatic = isStaticPin
                            };
                            if (isStaticPin) pinData.Color = Color.Gray;
                            rectangleEntity.RectangleSprite.Tag = pinData;
                            rectangleEntity.Position = ((stageOffset + new Vector2(position.X * stageScale.X, position.Y * stageScale.Y)) / this._scale);
                            rectangleEntity.RectangleSprite.StrokeThickness = rectangleEntity.RectangleSprite.Height / 4;
                            rectangleEntity.Rotation = MathUtil.UnitVectorToRotation(rotation);
                            
                            // Static path segments get no contact handler, so they can never be
                            // highlighted or removed.
                            if (!isStaticPin) rectangleEntity.OnBeginContactAction = (o1, o2) => { PinTouchAction(rectangleEntity, o1, o2); };

                            SetColor(rectangleEntity, null);
                        }
                    }
                }
            }

            //now deal with percent orange
            {
                // A stage with no PercentOrange entry uses 50%, the same value InitStages adds to
                // the first pass.
                var percentOrange = 50;
                var percentOrangeToken = stage.Where(p => (string)p["Type"] == "PercentOrange").FirstOrDefault();
                if (percentOrangeToken != null)
                {
                    percentOrange = (int)percentOrangeToken["PercentOrange"];
                }

                // The orange target counts only circle pins, yet random picks can also turn
                // rectangles orange. For example, 20 pins at 50% gives a target of 10.
                var pinsToOrange = (int)((float)_pins.Count * (float)percentOrange / 100f);

                // These loops keep drawing random pins until each count is reached. Static pins
                // ignore color changes and orange pins can be repainted green or violet, so the
                // loops depend on enough non-static pins being available.
                while (GetPinsRemainingCount(false, _colors[1]) < pinsToOrange)
                {
                    var pin = GetRandomPin();
                    if (pin != null)
                    {
                        var pinData = GetPinData(pin);
                        // Only pins that are not already orange are repainted, so repeated picks
                        // of the same pin don't change anything.
                        if (pinData.Color != _colors[1]) SetColor(pin, _colors[1]);
                    }
                }

                var greenCount = GetPinsRemainingCount(false, _colors[2]);
                var violetCount = GetPinsRemainingCount(false, _colors[3]);
                // greenCount and violetCount are measured before either loop runs. Turning pins
                // green here can drop the orange count below its target; the loop does not top it
                // back up.
                while (greenCount < 2) //ensure 2 green
                {
                    var pin = GetRandomPin();
                    if (pin != null) SetColor(pin, _colors[2]);
                    greenCount = GetPinsRemainingCount(false, _colors[2]);
                }
                while (violetCount < 2) //ensure 2 violet
                {
                    var pin = GetRandomPin();
                    if (pin != null) SetColor(pin, _colors[3]);
                    violetCount = GetPinsRemainingCount(false, _colors[3]);
                }
            }
        }

        /// <summary>
        /// Picks a circle or a rectangle with even odds, then a random one of that kind. It returns
        /// null if the chosen list is empty even when the other list has pins, so callers must
        /// retry.
        /// </summary>
        private PhysicsEntity GetRandomPin()
        {
            PhysicsEntity pin = null;
            if (MathUtil.RandomBool())
            {
                if (_pins.Count > 0)
                {
                    pin = _pins[MathUtil.RandomInt(_pins.Count)];
                }
            }
            else
            {
                if (_rectangles.Count > 0)
                {
                    pin = _rectangles[MathUtil.RandomInt(_rectangles.Count)];
                }
            }
            return pin;
        }

        /// <summary>
        /// Passing null keeps the stored color and only refreshes the look. Static pins keep gray
        /// whatever color is passed. A touched pin is drawn at half brightness with a gray stroke.
        /// </summary>
        private void SetColor(PhysicsEntity pinEntity, Nullable<Color> color)
        {
            var pinData = GetPinData(pinEntity);

            if (color != null && !pinData.IsStatic)
            {
                pinData.Color = color.Value;
            }

            var sprite = GetPinSprite(pinEntity);
            var circleSprite = sprite as TaptitudeCircleSprite;
            var rectSprite = sprite as TaptitudeRectangleSprite;

            if (pinData.IsStatic)
            {
                sprite.Color = Color.Gray;
                if (circleSprite != null) circleSprite.StrokeColor = Color.White;
                if (rectSprite != null) rectSprite.StrokeColor = Color.White;
            }
            else if (pinData.FirstTouch == null)
            {
                // With a lerp amount of 1 the result is the pin's full color.
                sprite.Color = Color.Lerp(Color.Black, pinData.Color, 1);
                if (circleSprite != null) circleSprite.StrokeColor = Color.White;
                if (rectSprite != null) rectSprite.StrokeColor = Color.White;
            }
            else
            {
                // A lerp amount of 0.5 draws a touched pin halfway between black and its color.
                // Orange-red becomes a dark brown-red, for example.
                sprite.Color = Color.Lerp(Color.Black, pinData.Color, 0.5f);
                if (circleSprite != null) circleSprite.StrokeColor = Color.Gray;
                if (rectSprite != null) rectSprite.StrokeColor = Color.Gray;
            }
        }

        /// <summary>
        /// Only the first touch counts. Later contacts and explosions do nothing, so each pin
        /// scores and triggers its upgrade once.
        /// </summary>
        private void HitPin(PhysicsEntity pinEntity)
        {
            var pinData = GetPinData(pinEntity);
            if (pinData.FirstTouch == null)
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");
                // Green effects run before FirstTouch is set. The explosion tests for hits only
                // when its animation ends, so by then this pin is marked and is not hit a second
                // time.
                if (pinData.Color == _colors[2])
                    OnGreenPinHit(pinEntity);

                // _lastPinTouch and FirstTouch drive the timed removal in RemoveBallsAndPins.
                _lastPinTouch = DateTime.Now;
                pinData.FirstTouch = DateTime.Now;
                _highlightedPins.Add(pinEntity);

                AddPointsForHit(pinEntity);

                // Refreshes the sprite with the touched look, since FirstTouch is now set.
                if (pinEntity is TaptitudeCirclePhysicsEntity) SetColor(pinEntity as TaptitudeCirclePhysicsEntity, null);
                else if (pinEntity is TaptitudeRectanglePhysicsEntity) SetColor(pinEntity as TaptitudeRectanglePhysicsEntity, null);
            }
        }

        /// <summary>
        /// Contacts between a pin and anything that isn't a live ball, such as walls or other pins,
        /// are ignored.
        /// </summary>
        private void PinTouchAction(PhysicsEntity pinEntity, object o1, object o2)
        {
            var index = _activeBalls.IndexOf(o1 as Taptitude.Source.Entities.VelranexPhysicsEntity);
            if (index == -1) index = _activeBalls.IndexOf(o2 as Taptitude.Source.Entities.VelranexPhysicsEntity);
            if (index != -1) HitPin(pinEntity);
        }

        /// <summary>
        /// Only one green-pin effect is active, as chosen in ResetUpgrades. Precise Shot adds two
        /// aimed shots, and they are used up in MainGameSequence.
        /// </summary>
        private void OnGreenPinHit(Entity pinEntity)
        {
            if (_currentUpgrade == UpgradeOption.AimShot)
            {
                // The count adds up across green hits, and the line on screen turns precise at
                // once. For example, one green hit gives 2; the next two balls each use one and
                // aim precisely, and the third gets the normal line.
                _upgradeCount += 2;
                SetAimLine(true);
            }
            else if (_currentUpgrade == UpgradeOption.DoubleBall)
            {
                // Only a position is stored here. The ball is created in AddDoubleBall during the
                // update, outside the contact callback, and a second green hit before that
                // overwrites the position.
                _doubleBallCreateLocation = pinEntity.Position + new Vector2(0, -20) / _scale;
            }
            else if (_currentUpgrade == UpgradeOption.Explosion)
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");
                CreateExplosion(pinEntity.Position);
            }
        }

        private void CreateExplosion(Vector2 position)
        {
            // The blast sprite starts at zero scale on the gameplay layer and grows to 1.5/64 over
            // half a second.
            var bang = new FrameSprite(this._bang) { Position = position, Scale = Vector2.Zero };
            GameplayLayer.SpriteManager.Root.Children.Add(bang);

            var clock = new Vector2FromToAnimation(ClockManager);
            clock.From = Vector2.Zero;
            clock.To = new Vector2(1.5f) / _scale;
            clock.ProgressTransform = ProgressTransforms.Snake;
            clock.Duration = 0.5f;
            clock.Apply = (v) =>
                              {
                                  bang.Scale = v;
                              };
            // The blast area is tested once, at the end of the animation, using the final sprite
            // scale. Pins that overlap it count as hit and score normally.
            clock.Complete += (s, e) =>
                                  {
                                      // The sprite is detached first, but its final scale and
                                      // position are still read for the hit test below.
                                      bang.Parent.Children.Remove(bang);
                                      var boundingRect = bang.BoundingRectangle(bang.Scale.X);
                                      boundingRect.Translate(bang.Position);

                                      // HitPin does not remove pins from _pins or _rectangles;
                                      // removal waits for RemoveBallsAndPins. That keeps these
                                      // index loops in range while they run.
                                      for (int index = 0; index < _pins.Count; index++)
                                      {
                                          var pin = _pins[index];
                                          var pinRect = pin.BoundingRectangle;
                                          pinRect.Translate(pin.Position);
                                          if (BoundingRect.Intersect(boundingRect, pinRect))
                                          {
                                              HitPin(pin);
                                          }
                                      }

                                      for (int index = 0; index < _rectangles.Count; index++)
                                      {
                                          var pin = _rectangles[index];
                                          var pinRect = pin.BoundingRectangle;
                                          pinRect.Translate(pin.Position);
                                          if (BoundingRect.Intersect(boundingRect, pinRect))
                                          {
                                              HitPin(pin);
                                          }
                                      }
                                  };
            clock.Start();
        }

        /// <summary>
        /// Returns without waiting if a menu is already showing, the game is paused, or ZoomUI
        /// already has a parent. In that case _canContinue stays false.
        /// </summary>
        private IEnumerable<IOperation> ShowContinueMenu()
        {
            _canContinue = false;
            if (!_menuShowing && !IsPaused && ZoomUI.Parent == null)
            {
                _menuShowing = true;
                // Pausing before the page opens keeps the board still while the player decides.
                // The game is resumed through the base ZoomUI exit handling.
                IsPaused = true;
                OnPaused();
                BeginShowZoomUI();
                var page = BuildContinuePage(OverlayLayer);
                ZoomUI.PushPage(page);
                FinishShowZoomUI();
                // _menuShowing is cleared by OnZoomUIExit when the menu closes, whichever button
                // was pressed.
                yield return BasicOps.WaitUntil((f) => !_menuShowing);
            }
        }

        private void ShowBonus(string value, Color color, Vector2 position, float size)
        {
            // The text is on the gameplay layer, so its size is divided by _scale like everything
            // else there. Over one second it grows to full size while its color fades out, and it
            // is detached when the animation completes.
            var scale = new Vector2(size) / _scale;
            var text = new TextSprite(_font) { Text = value, Position = position, Scale = new Vector2(0), Color = color };
            GameplayLayer.SpriteManager.Root.Children.Add(text);
            {
                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 0;
                clock.To = 1;
                clock.Duration = 1;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) => { text.Color = color * (1 - v); text.Scale = scale * v; };
                clock.Start();
                clock.Complete += (s, e) => { GameplayLayer.SpriteManager.Root.Children.Remove(text); };
            }
        }

        /// <summary>
        /// Pins and path segments keep their look and their PinData on different sprite properties.
        /// This helper and GetPinData hide that difference from the callers.
        /// </summary>
        private Sprite GetPinSprite(Entity entity)
        {
            Sprite sprite = null;
            if (entity is TaptitudeCirclePhysicsEntity) sprite = (entity as TaptitudeCirclePhysicsEntity).TaptitudeSprite;
            else if (entity is TaptitudeRectanglePhysicsEntity) sprite = (entity as TaptitudeRectanglePhysicsEntity).RectangleSprite;

            return sprite;
        }

        /// <summary>
        /// PinData comes from the sprite Tag set in LoadStage. Other circle or rectangle entities,
        /// such as the catcher posts, give null, and none of them reach the calls in this screen.
        /// </summary>
        private PinData GetPinData(Entity entity)
        {
            PinData pinData = null;
            if (entity is TaptitudeCirclePhysicsEntity) pinData = (entity as TaptitudeCirclePhysicsEntity).TaptitudeSprite.Tag as PinData;
            else if (entity is TaptitudeRectanglePhysicsEntity) pinData = ((entity as TaptitudeRectanglePhysicsEntity).RectangleSprite as Sprite).Tag as PinData;

            return pinData;
        }

        /// <summary>
        /// Scores one pin for the current ball: blue 10, orange 100, green 50, violet 1000 points.
        /// Free-ball meter credit is 10, 20, 20 and 50.
        /// </summary>
        private void AddPointsForHit(Entity entity)
        {
            float pointsWorth = 10;
            float freeBallWorth = 10;
            float textSize = 0.75F;

            // Blue is the default. Any color that is not orange, green or violet scores as blue.
            var color = _colors[0];
            var pinData = GetPinData(entity);
            if(pinData.Color == _colors[1])
            {
                pointsWorth = 100;
                freeBallWorth = 20;

                color = _colors[1];
            }
            else if (pinData.Color == _colors[2])
            {
                pointsWorth = 50;
                freeBallWorth = 20;

                color = _colors[2];
            }
            else if (pinData.Color == _colors[3])
            {
                pointsWorth = 1000;
                freeBallWorth = 50;

                color = _colors[3];
                textSize = 1;
            }

            // _ballHighlightCount also multiplies the ball's total in ShowPointsSummary, so 3
            // orange hits give 300 x 3 = 900.
            _ballHighlightCount++;
            _freeBallScore += freeBallWorth;
            _ballScore += pointsWorth;
            // The popup appears 20 px above the pin. Violet hits use a larger text size of 1
            // instead of 0.75.
            ShowBonus("+" + pointsWorth, color, entity.Position - new Vector2(0, 20) / _scale, textSize);
            // At 200 meter points the meter resets to 0 and any extra is lost. For example, 190 +
            // 50 leaves 0, not 40.
            if (_freeBallScore >= _pointsToFreeBall)
            {
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("VelranexMadnessFreeBalls", 1);
                _freeBallCount++;
                _stageBalls++;
                _freeBallScore = 0;
                // Earning a free ball flashes the meter label between black and lime.
                var clock = new ColorFromToAnimation(ClockManager);
                clock.From = Color.Black * 0.5f;
                clock.To = Color.Lime * 0.5f;
                clock.Duration = 0.1f;
                clock.AutoReverse = true;
                clock.RepeatCount = 2;
                clock.Apply = (v) => { _freeBallMeterText.Color = v; };
                clock.Start();
            }
            SetFreeBallMeter();
        }

        /// <summary>
        /// Color codes from level data: 0 blue, 1 orange, 2 green, 3 violet, 4 random. The upper
        /// bound of the random call is exclusive in this use, so code 4 gives blue or orange; any
        /// other code picks from all four colors.
        /// </summary>
        private Color GetColor(int type)
        {
            switch (type)
            {
                case 4://random
                    return _colors[MathUtil.RandomInt(0, 2)];
                case 3://violet
                    return _colors[3];
                case 2://green
                    return _colors[2];
                case 1://orange
                    return _colors[1];
                case 0://blue
                    return _colors[0];
            }
            return MathUtil.RandomColor(_colors);
        }

        private void ShowHelperText()
        {
            // Four lines start fully transparent on the UI layer. The first two explain aiming and
            // firing, and the last two state the goal.
            _helperSprites.Add(new TextSprite(_font) { Text = "<-- Slide to Aim -->", Scale = new Vector2(0.5f), Position = new Vector2(_bounds.Center.X, _bounds.Center.Y - 100), Color = Color.Transparent, DropShadow = new Vector2(-3, -3), DropShadowColor = Color.Transparent });
            _helperSprites.Add(new TextSprite(_font) { Text = "Shoot with the Fire button", Scale = new Vector2(0.5f), Position = new Vector2(_bounds.Center.X, _bounds.Center.Y - 50), Color = Color.Transparent, DropShadow = new Vector2(-3, -3), DropShadowColor = Color.Transparent });
            _helperSprites.Add(new TextSprite(_font) { Text = "Clear the orange", Scale = new Vector2(0.75f), Position = new Vector2(_bounds.Center.X, _bounds.Center.Y + 50), Color = Color.Transparent, DropShadow = new Vector2(-3, -3), DropShadowColor = Color.Transparent });
            _helperSprites.Add(new TextSprite(_font) { Text = "pins to continue...", Scale = new Vector2(0.75f), Position = new Vector2(_bounds.Center.X, _bounds.Center.Y + 100), Color = Color.Transparent, DropShadow = new Vector2(-3, -3), DropShadowColor = Color.Transparent });
            foreach (var text in _helperSprites) UILayer.SpriteManager.Root.Children.Add(text);
            {
                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 0;
                clock.To = 1;
                clock.Duration = 1;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) =>
                {
                    _helperSprites[0].Color = Color.White * v; _helperSprites[0].DropShadowColor = Color.Black * v;
                    _helperSprites[1].Color = Color.White * v; _helperSprites[1].DropShadowColor = Color.Black * v;
                    _helperSprites[2].Color = Color.Orange * v; _helperSprites[2].DropShadowColor = Color.Black * v;
                    _helperSprites[3].Color = Color.Orange * v; _helperSprites[3].DropShadowColor = Color.Black * v;
                };
                // After the one-second fade-in, a timer started with a duration of 3 removes the
                // lines and clears the list. ShootBall also detaches them from the layer when the
                // first shot is fired.
                clock.Complete += (s, e) =>
                {
                    var timer = new Timer(ClockManager, 3, true, (s2, e2) =>
                    {
                        foreach (var text in _helperSprites) UILayer.SpriteManager.Root.Children.Remove(text);
                        _helperSprites.Clear();
                    });
                };
                
                clock.Start();
            }
        }

        #region Game Logic

        /// <summary>
        /// Run through ExecuteSequence. Each yield waits for its operation to finish before the
        /// next step.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());
            OnLevelComplete();
        }

        private IEnumerable<IOperation> MainGameSequence()
        {
            // The score display is moved to x 375 for this game.
            ScoreSprite.Position = new Vector2(375, ScoreSprite.Position.Y);

            // Decides which closing animation plays. A loss shows it inside the loop, and a win
            // shows it once after all stages.
            bool lost = false;
            bool showedHelperText = false;

            // This enumerates the doubled list from InitStages, so each stage in the data is
            // played at 50% orange and then again later at 80%.
            foreach (var stageToken in _stages)
            {
                var stage = stageToken as JArray;

                LoadStage(stage);
                // Each stage begins with 10 balls, and SetBallsRemaining trims or adds to reach
                // that count.
                yield return BasicOps.SubSequence(SetBallsRemaining(10));

                // The ceiling is raised before the first ball is offered, and the helper text is
                // shown only on the first stage of the run.
                yield return BasicOps.RunClock(AnimateCeiling(false));
                if (!showedHelperText)
                {
                    ShowHelperText();
                    showedHelperText = true;
                }

                // One pass of this loop is one shot. The next ball moves to the arrow, then the
                // preview is chosen for it.
                while (_ballsRemaining.Count > 0)
                {
                    yield return BasicOps.SubSequence(SetActiveBall());

                    // A stored Precise Shot charge is spent here, before the shot. Without a
                    // charge the short preview is restored.
                    if(_upgradeCount > 0 && _currentUpgrade == UpgradeOption.AimShot)
                    {
                        _upgradeCount--;
                        SetAimLine(true);
                    }
                    else
                    {
                        SetAimLine(false);
                    }

                    // Waits until the ball in the UI has been fired and every ball, including
                    // double balls, has left play or been caught.
                    yield return BasicOps.WaitUntil((f) => _activeBalls.Count == 0 && _activeUIBall == null);
                    // Highlighted pins must be cleared before the summary, so the score and
                    // removals stay in step.
                    yield return BasicOps.WaitUntil((f) => _highlightedPins.Count == 0);
                    yield return BasicOps.SubSequence(ShowPointsSummary());

                    if (_freeBallCount > 0)
                    {
                        // Banked free balls are added, but the stack is capped at 15. Balls beyond
                        // the cap are lost.
                        yield return BasicOps.SubSequence(SetBallsRemaining(Math.Min(_ballsRemaining.Count + _freeBallCount, 15)));
                        _freeBallCount = 0;
                    }

                    // Leaving as soon as the orange pins are gone keeps the remaining balls for
                    // the stage bonus.
                    if (GetPinsRemainingCount(false, _colors[1]) == 0) break;

                    if (_ballsRemaining.Count == 0)
                    {
                        // Reached only when the stack is empty and orange pins remain, because the
                        // loop breaks first when no orange is left.
                        yield return BasicOps.SubSequence(ShowContinueMenu());
                        if (_canContinue)
                        {
                            _menuShowing = false;
                            // _continueCount has already been incremented by the purchase, so the
                            // penalty starts with the second continue. The first continue is free
                            // of penalty.
                            if (_continueCount > 1) yield return BasicOps.SubSequence(ShowContinuePenalty());
                            // A bought continue always gives exactly two balls, whatever was in
                            // the stack.
                            yield return BasicOps.SubSequence(SetBallsRemaining(2));
                        }
                    }
                }

                // If the balls ran out with orange pins left, the run ends here and no later
                // stages are played.
                if (GetPinsRemainingCount(false, _colors[1]) > 0)
                {
                    lost = true;
                    yield return BasicOps.SubSequence(ShowGameOverAnimation(lost));
                    break;
                }

                // A cleared stage ends with the bonus animation, and the foreach then loads the
                // next stage.
                yield return BasicOps.SubSequence(ShowFinishStageAnimation());
            }
            if (!lost) yield return BasicOps.SubSequence(ShowGameOverAnimation(lost));
        }

        protected override void OnZoomUIExit(object sender, EventArgs e)
        {
            // Clearing the flag before the base handler lets the WaitUntil in ShowContinueMenu
            // finish once the menu has closed.
            _menuShowing = false;
            base.OnZoomUIExit(sender, e);
        }

        private IEnumerable<IOperation> ShowContinuePenalty()
        {
            // Two lines of text fade in over 0.25 s, stay for 1.5 s, then fade out and are
            // detached.
            var ts1 = new TextSprite(_font);
            var ts2 = new TextSprite(_font);

            // The penalty is 10% of the total score, truncated. For example, 12345 gives 1234.
            int points = (int)(_score * 0.1f);

            var top = string.Format("Continue Penalty!");
            var bottom = string.Format("-{0} points!", points);

            ts1.Text = top;
            ts1.Scale = new Vector2(0.5f);
            ts1.Position = new Vector2(_bounds.Center.X, _bounds.Center.Y - 50);
            ts1.Color = Color.Transparent;
            ts1.DropShadow = new Vector2(-4, 4);
            ts1.DropShadowColor = Color.Transparent;
            ts2.Text = bottom;
            ts2.Scale = new Vector2(0.75f);
            ts2.Position = new Vector2(_bounds.Center.X, _bounds.Center.Y + 50);
            ts2.Color = Color.Transparent;
            ts2.DropShadow = new Vector2(-4, 4);
            ts2.DropShadowColor = Color.Transparent;
            UILayer.SpriteManager.Root.Children.Add(ts1);
            UILayer.SpriteManager.Root.Children.Add(ts2);
            {
                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 0;
                clock.To = 1;
                clock.Duration = 0.25;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) => { ts1.Color = Color.Red * v; ts1.DropShadowColor = Color.Black * v; ts2.Color = Color.Red * v; ts2.DropShadowColor = Color.Black * v; };
                yield return BasicOps.RunClock(clock);
            }
            yield return BasicOps.Wait(1.5f);
            {
                // The deduction is applied only after the message has been on screen, just as the
                // fade-out begins. It uses the points value fixed at the start.
                _score -= points;

                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 1;
                clock.To = 0;
                clock.Duration = 0.25;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) => { ts1.Color = Color.Yellow * v; ts1.DropShadowColor = Color.Black * v; ts2.Color = Color.Yellow * v; ts2.DropShadowColor = Color.Black * v; };
                yield return BasicOps.RunClock(clock);

                UILayer.SpriteManager.Root.Children.Remove(ts1);
                UILayer.SpriteManager.Root.Children.Remove(ts2);
            }
        }

        /// <summary>
        /// The ball's total is its summed pin points times the number of pins hit. A ball that hits
        /// nothing scores 0 x 0.
        /// </summary>
        private IEnumerable<IOperation> ShowPointsSummary()
        {
            float total = _ballScore * _ballHighlightCount;

            var ts1 = new TextSprite(_font);
            var ts2 = new TextSprite(_font);
            var ts3 = new TextSprite(_font);

            // For example, a ball that hits pins worth 100, 10 and 1000 shows "1110 x 3 pins" and
            // earns 3330.
            var top = string.Format("{0} x {1} pins", _ballScore, _ballHighlightCount);
            var bottom = string.Format("= {0} points!", total);
            // The mulligan coin is flipped for every ball, but the text shows and the ball is
            // granted only when the upgrade is owned and this ball hit no pins.
            var showMulligan = _mulliganEnabled && _ballHighlightCount == 0;
            var gotFreeBall = MathUtil.RandomBool();

            ts1.Text = top;
            ts1.Scale = new Vector2(0.5f);
            ts1.Position = new Vector2(_bounds.Center.X, _bounds.Center.Y - 50);
            ts1.Color = Color.Transparent;
            ts1.DropShadow = new Vector2(-4, 4);
            ts1.DropShadowColor = Color.Transparent;
            ts2.Text = bottom;
            ts2.Scale = new Vector2(0.75f);
            ts2.Position = new Vector2(_bounds.Center.X, _bounds.Center.Y + 50);
            ts2.Color = Color.Transparent;
            ts2.DropShadow = new Vector2(-4, 4);
            ts2.DropShadowColor = Color.Transparent;
            ts3.Text = gotFreeBall ? "Free Mulligan Ball!" : "No Mulligan Ball..";
            ts3.Scale = new Vector2(0.5f);
            ts3.Position = new Vector2(_bounds.Center.X, _bounds.Center.Y + 150);
            ts3.Color = Color.Transparent;
            ts3.DropShadow = new Vector2(-4, 4);
            ts3.DropShadowColor = Color.Transparent;
            UILayer.SpriteManager.Root.Children.Add(ts1);
            UILayer.SpriteManager.Root.Children.Add(ts2);
            UILayer.SpriteManager.Root.Children.Add(ts3);
            {
                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 0;
                clock.To = 1;
                clock.Duration = 0.25;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) =>
                {
                    ts1.Color = Color.Yellow * v; ts1.DropShadowColor = Color.Black * v;
                    ts2.Color = Color.Yellow * v; ts2.DropShadowColor = Color.Black * v;
                    if (showMulligan)
                    {
                        ts3.Color = Color.GreenYellow * v; ts3.DropShadowColor = Color.Black * v;
                    }
                };
                yield return BasicOps.RunClock(clock);
            }
            yield return BasicOps.Wait(1.5f);
            {
                // Totals change only after the text has been shown for 1.5 s, as the fade-out
                // begins.
                _score += total;
                _stageScore += total;

                var clock = new FloatFromToAnimation(ClockManager);
                clock.From = 1;
                clock.To = 0;
                clock.Duration = 0.25;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) =>
                {
                    ts1.Color = Color.Yellow * v; ts1.DropShadowColor = Color.Black * v;
                    ts2.Color = Color.Yellow * v; ts2.DropShadowColor = Color.Black * v;
                    if (showMulligan)
                    {
                        ts3.Color = Color.GreenYellow * v; ts3.DropShadowColor = Color.Black * v;
                    }
                };
                yield return BasicOps.RunClock(clock);

                UILayer.SpriteManager.Root.Children.Remove(ts1);
                UILayer.SpriteManager.Root.Children.Remove(ts2);
                UILayer.SpriteManager.Root.Children.Remove(ts3);

                // Records the pins hit by this ball both as a running total and as a best-combo
                // value.
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("VelranexMadnessTotalPins", _ballHighlightCount);
                ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("VelranexMadnessComboPins", _ballHighlightCount);

                // The mulligan ball goes into _freeBallCount. MainGameSequence adds it to the
                // stack right after this summary returns.
                if (showMulligan)
                {
                    if (gotFreeBall)
                    {
                        _freeBallCount++;
                        _stageBalls++;
                    }
                }
                // The free-ball meter is cleared after every ball, so progress never carries
                // between shots.
                _ballScore = 0;
                _ballHighlightCount = 0;
                _freeBallScore = 0;
                SetFreeBallMeter();
            }

        }

        /// <summary>
        /// With false the ceiling sprite rises from y 720 to y 192 to uncover the board, and with
        /// true it comes back down. The clock is returned without being started, for RunClock to
        /// run.
        /// </summary>
        private Clock AnimateCeiling(bool down)
        {
            var topPosition = new Vector2(240, _bounds.Bottom);
            var botPosition = new Vector2(240, _bounds.Top);
            if (down)
            {
                var temp = topPosition;
                topPosition = botPosition;
                botPosition = temp;
            }
            var clock = new Vector2FromToAnimation(ClockManager);
            clock.From = topPosition;
            clock.To = botPosition;
            clock.Duration = 1f;
            clock.ProgressTransform = ProgressTransforms.Snake;
            clock.Apply = (v) =>
                              {
                                  _ceilingSprite.Position = v;
                              };
            return clock;
        }

        private IEnumerable<IOperation> SetActiveBall()
        {
            if (_ballsRemaining.Count != 0)
            {
                // The last ball in the list is the one drawn at the top of the stack, and it moves
                // to the arrow.
                var nextBall = _ballsRemaining[_ballsRemaining.Count - 1];

                // Three clocks run together. The ball moves to the arrow over 0.5 s while it grows
                // to three times its scale over 0.25 s, then shrinks to 1.5 times over the next
                // 0.25 s. Both scale clocks read nextBall.Scale when they are built, so a scale of
                // 1 goes 1 to 3, then 3 to 1.5.
                yield return BasicOps.Parallel(new IOperation[]
                {
                    BasicOps.SubSequence(MoveSprites(_arrowSprite.Position - nextBall.Position, 0.5f, nextBall)),
                    BasicOps.RunClock(new Vector2FromToAnimation(ClockManager) { From = nextBall.Scale, To = nextBall.Scale * 3, Duration = 0.25f, Apply = (f) => { nextBall.Scale = f; } }),
                    BasicOps.RunClock(new Vector2FromToAnimation(ClockManager) { From = nextBall.Scale * 3, To = nextBall.Scale * 1.5f, Duration = 0.25f, BeginOffset = 0.25f, Apply = (f) => { nextBall.Scale = f; } })
                });

                // The ball becomes fireable only after it arrives at the arrow. Until then
                // ShootBall finds _activeUIBall null and ignores taps.
                _activeUIBall = nextBall;
                _ballsRemaining.Remove(nextBall);
            }
        }

        private IEnumerable<IOperation> ShowFinishStageAnimation()
        {
            // A field of 15 colored bars comes together behind the stage results. It is built in
            // gameplay units, hence the 1/_scale size.
            var backdrop = new MadnessBackground(15);
            backdrop.Scale = new Vector2(1) / _scale;
            backdrop.Rotation = MathUtil.RandomBool() ? MathHelper.Pi / 5 : -MathHelper.Pi / 5;
            backdrop.Position = new Vector2(240, 400) / _scale;
            backdrop.BreakApart();
            GameplayLayer.SpriteManager.Root.Children.Add(backdrop);

            yield return BasicOps.RunClock(backdrop.BringTogetherAnimation(this.ClockManager, 2));

            var clear = new TextSprite(_font);
            clear.Color = Color.White;
            clear.DropShadowColor = Color.Black;
            clear.DropShadow = new Vector2(-4, 4);
            clear.Scale = new Vector2(1) / _scale;
            clear.Position = new Vector2(240, 300) / _scale;
            clear.Text = "Complete!";
            GameplayLayer.SpriteManager.Root.Children.Add(clear);

            var score = new TextSprite(_font);
            score.Color = Color.White;
            score.DropShadowColor = Color.Black;
            score.DropShadow = new Vector2(-4, 4);
            score.Scale = new Vector2(0.75f) / _scale;
            score.Position = new Vector2(240, 400) / _scale;
            score.Text = "Points: " + _stageScore;
            GameplayLayer.SpriteManager.Root.Children.Add(score);

            yield return BasicOps.Wait(1);

            // Each ball left at the end of a stage is worth 1000 points, and the balls are then
            // taken away.
            int extraBalls = this._ballsRemaining.Count;

            var ball = new TextSprite(_font);
            ball.Color = Color.White;
            ball.DropShadowColor = Color.Black;
            ball.DropShadow = new Vector2(-4, 4);
            ball.Scale = new Vector2(0.5f) / _scale;
            ball.Position = new Vector2(240, 450) / _scale;
            ball.Text = string.Format("{0} extra balls", extraBalls);
            GameplayLayer.SpriteManager.Root.Children.Add(ball);

            var score2 = new TextSprite(_font);
            score2.Color = Color.White;
            score2.DropShadowColor = Color.Black;
            score2.DropShadow = new Vector2(-4, 4);
            score2.Scale = new Vector2(0.5f) / _scale;
            score2.Position = new Vector2(240, 500) / _scale;
            score2.Text = string.Format("+{0} points", (extraBalls * 1000));
            GameplayLayer.SpriteManager.Root.Children.Add(score2);

            // The remaining stack balls shrink away before the bonus is added, so the next stage
            // begins with an empty stack. SetBallsRemaining(10) then refills it.
            yield return BasicOps.SubSequence(SetBallsRemaining(0));
            _score += extraBalls * 1000;

            yield return BasicOps.Wait(3);
            yield return BasicOps.RunClock(AnimateCeiling(true));

            GameplayLayer.SpriteManager.Root.Children.Remove(backdrop);
            GameplayLayer.SpriteManager.Root.Children.Remove(score);
            GameplayLayer.SpriteManager.Root.Children.Remove(clear);
            GameplayLayer.SpriteManager.Root.Children.Remove(ball);
            GameplayLayer.SpriteManager.Root.Children.Remove(score2);

            // Stage counters are reset only after the summary has displayed them.
            _stageBalls = 0;
            _stageScore = 0;
        }

        private IEnumerable<IOperation> ShowGameOverAnimation(bool lost)
        {
            var gameOver = "Game over!";
            MadnessBackground backdrop = null;
            // A win uses the default rainbow bars, and a loss uses shades of gray.
            if (!lost)
            {
                backdrop = new MadnessBackground(15);
                gameOver = "Good Job!";
            }
            else
            {
                var colors = new Color[] { Color.DarkGray, Color.LightGray, Color.LightSlateGray, Color.Gray, Color.DarkSlateGray, Color.SlateGray, Color.DimGray };
                backdrop = new MadnessBackground(15, colors);
            }
            backdrop.Scale = new Vector2(1) / _scale;
            backdrop.Rotation = MathUtil.RandomBool() ? MathHelper.Pi / 5 : -MathHelper.Pi / 5;
            backdrop.Position = new Vector2(240, 400) / _scale;
            backdrop.BreakApart();
            GameplayLayer.SpriteManager.Root.Children.Add(backdrop);

            // The backdrop and the closing text are left on screen. After this returns, DoGame
            // calls OnLevelComplete.
            yield return BasicOps.RunClock(backdrop.BringTogetherAnimation(this.ClockManager, 2));

            var clear = new TextSprite(_font);
            clear.Color = Color.White;
            clear.DropShadowColor = Color.Black;
            clear.DropShadow = new Vector2(-4, 4);
            clear.Scale = new Vector2(1) / _scale;
            clear.Position = new Vector2(240, 300) / _scale;
            clear.Text = gameOver;
            GameplayLayer.SpriteManager.Root.Children.Add(clear);

            yield return BasicOps.Wait(1);
        }

        /// <summary>
        /// Trims from the end or adds new balls on top so the list holds exactly count balls. Each
        /// new ball is placed 35 px above the last and drops in from 1000 px above.
        /// </summary>
        private IEnumerable<IOperation> SetBallsRemaining(int count)
        {
            if (_ballsRemaining.Count > count)
            {
                // Removal starts at index count, so the balls kept are the bottom ones nearest the
                // start of the list.
                var removing = _ballsRemaining.GetRange(count, _ballsRemaining.Count - count);
                // The extra balls shrink to zero scale, then the list is cut to its first count
                // entries and their sprites are detached.
                yield return BasicOps.Parallel(ScaleSprites(new Vector2(0), 0.5f, removing.ToArray()));
                _ballsRemaining = _ballsRemaining.GetRange(0, count);
                foreach (var ball in removing)
                {
                    UILayer.SpriteManager.Root.Children.Remove(ball);
                }
            }

            var range = new List<VelranexBounceBall>();
            // Balls are laid out in UI pixels, upward from y 702 and 35 px apart. For example,
            // with 3 balls kept and count 10, the new balls go at y 597, 562 and so on, each
            // starting 1000 px higher and then moved down.
            var start = new Vector2(18, _bounds.Bottom - 18) - new Vector2(0, 35) * _ballsRemaining.Count;
            var oldBallCnt = _ballsRemaining.Count;
            for (int add = oldBallCnt; add < count; add++)
            {
                var position = start - new Vector2(0, 35) * (add - oldBallCnt);
                var ball = new VelranexBounceBall(this) { Radius = 15, StrokeThickness = 1.5f, Position = position - new Vector2(0, 1000) };
                ball.ResetCostume();
                range.Add(ball);
                _ballsRemaining.Add(ball);
                UILayer.SpriteManager.Root.Children.Add(ball);
            }
            if (range.Count > 0)
            {
                yield return BasicOps.Parallel(MoveSprites(new Vector2(0, 1000), 0.5f, range.ToArray()));
            }
        }

        private IEnumerable<IOperation> MoveSprites(Vector2 amount, float duration, params Sprite[] sprites)
        {
            // Each sprite gets its own clock, and each starts 0.05 later than the one before, in
            // the units of Duration. When these run together in a Parallel call, the fifth sprite
            // starts 0.2 after the first.
            for (int index = 0; index < sprites.Length; index++)
            {
                var sprite = sprites[index];
                var clock = GetMoveSpriteClock(sprite, amount, index, duration);
                yield return BasicOps.RunClock(clock);
            }
        }

        private Vector2FromToAnimation GetMoveSpriteClock(Sprite sprite, Vector2 amount, int offset, float duration)
        {
            var clock = new Vector2FromToAnimation(ClockManager);
            clock.BeginOffset = 0.05f * offset;
            // The start and end points are taken from the sprite's position when the clock is
            // built, so amount is an offset from that point.
            clock.From = sprite.Position;
            clock.To = sprite.Position + amount;
            clock.Duration = duration;
            clock.ProgressTransform = ProgressTransforms.Snake;
            clock.Apply = (v) => { sprite.Position = v; };
            return clock;
        }

        private IEnumerable<IOperation> ScaleSprites(Vector2 finalScale, float duration, params Sprite[] sprites)
        {
            // Unlike MoveSprites there is no stagger, so sprites run in parallel shrink together.
            // Each clock starts from that sprite's own current scale.
            for (int index = 0; index < sprites.Length; index++)
            {
                var sprite = sprites[index];
                var start = sprite.Scale;
                var clock = new Vector2FromToAnimation(ClockManager);
                clock.From = start;
                clock.To = finalScale;
                clock.Duration = duration;
                clock.ProgressTransform = ProgressTransforms.Snake;
                clock.Apply = (v) => { sprite.Scale = v; };
                yield return BasicOps.RunClock(clock);
            }
        }

        /// <summary>
        /// Counts pins and segments whose color is in colorsToInclude, optionally skipping ones
        /// already touched. It returns the first match through entity, or null when the count is 0.
        /// </summary>
        private int GetPinsRemainingCount(bool nonHitOnly, out PhysicsEntity entity, params Color[] colorsToInclude)
        {
            int count = 0;
            entity = null;

            // Circle pins are scanned before path segments, so when any circle matches, the entity
            // returned is a circle.
            for (int index = 0; index < _pins.Count; index++)
            {
                var pinData = GetPinData(_pins[index]);
                if (nonHitOnly && pinData.FirstTouch != null) continue;
                if (colorsToInclude.Contains(pinData.Color))
                {
                    if (entity == null) entity = _pins[index];
                    count++;
                }
            }
            for (int index = 0; index < _rectangles.Count; index++)
            {
                var pinData = GetPinData(_rectangles[index]);
                if (nonHitOnly && pinData.FirstTouch != null) continue;
                if (colorsToInclude.Contains(pinData.Color))
                {
                    if (entity == null) entity = _rectangles[index];
                    count++;
                }
            }
            
            return count;
        }

        private Page BuildContinuePage(ScreenLayer layer)
        {
            var page = new Page(layer, "Continue?");

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            var msg = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "You lost for now, but you can get two more balls by spending Credits." });
            group.AddItem(msg);
            // The penalty notice appears from the second offer onward, which matches
            // MainGameSequence charging the penalty once _continueCount passes 1.
            if (_continueCount > 0)
            {
                var msg2 = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new string[] { "Continuing will incur a 10% penalty on your current score." }, Color.Gold);
                group.AddItem(msg2);
            }
            page.AddGroup(group);

            group = new Group(layer, TaptitudeGame.ZoomUIFont);
            // The credit price rises by 5 per continue and is clamped to 5..100. The first
            // continue costs 5 and the 20th and later cost 100.
            var button = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "ballymadness_continue", () => { return Math.Max(5, Math.Min(100, (_continueCount + 1) * 5)); }, new Frame(Content.Load<Texture2D>("Icons\\Levels\\ballymadness")), null, () =>
                {
                    // _canContinue is set and _continueCount raised before the menu closes, so
                    // MainGameSequence sees both when the wait ends.
                    _canContinue = true;
                    _continueCount++;
                    page.LastFocusItem = null;
                    ZoomUI.HasFocus = true;
                    ZoomUI.Close();
                });
            button.Text = "Continue with Credits";
            group.AddItem(button);

            var exit = new ZoomUIButton(layer, "End Game", TaptitudeGame.ZoomUIFont);
            exit.Icon = new Frame(Content.Load<Texture2D>("Icons\\quit"));
            // End Game only closes the menu. MainGameSequence then finds orange pins left and
            // shows the loss.
            exit.Pressed += (s, e) =>
            {
                _canContinue = false;
                page.LastFocusItem = null;
                ZoomUI.HasFocus = true;
                ZoomUI.Close();
            };
            group.AddItem(exit);

            page.AddGroup(group);

            return page;
        }

        /// <summary>
        /// Used when the caller needs only the count, not the first match.
        /// </summary>
        private int GetPinsRemainingCount(bool nonHitOnly, params Color[] colorsToInclude)
        {
            PhysicsEntity entity = null;
            return GetPinsRemainingCount(nonHitOnly, out entity, colorsToInclude);
        }

        private void UpdateDirection(Vector2 newDirection)
        {
            // The direction is normalized here, so callers may pass any nonzero vector. The
            // preview dots are moved without being rebuilt, because their count is unchanged.
            _direction = newDirection;
            _direction.Normalize();
            _aimLine.Direction = _direction;
            _aimLine.UpdateBalls(false);
            _arrowSprite.Rotation = MathHelper.PiOver2 + MathUtil.UnitVectorToRotation(_direction);
        }

        private VelranexPhysicsEntity CreateBall(Vector2 position)
        {
            // The ball's radius is 9 px in physics units. The Box2D bullet flag gives it
            // continuous collision against the thin pins and segments, and sleeping is turned off
            // so it keeps being simulated.
            var ball = new VelranexPhysicsEntity(this, this.EntityManager, BodyType.Dynamic, _ballDensity, _ballRestitution, _ballFriction) { Radius = _ballRadius / _scale };
            ball.EndInit();
            ball.IsBullet = true;
            ball.Body.AllowSleeping(false);

            ball.Layer = GameplayLayer;
            EntityManager.Entities.Add(ball);
            ball.Position = position;
            ball.VelranexSprite.ResetCostume();
            // Adding to _activeBalls is what makes pin contacts, the catcher and the WaitUntil in
            // MainGameSequence treat this body as a ball.
            _activeBalls.Add(ball);

            return ball;
        }

        private void ShootBall(Vector2 direction)
        {
            // Guards ignore a fire while a shot is animating, while a ball is still in play, or
            // when no ball is loaded.
            if (!_shotStarted && _activeBalls.Count == 0 && _activeUIBall != null)
            {
                _shotStarted = true;
                foreach (var ball in _helperSprites) UILayer.SpriteManager.Root.Children.Remove(ball);

                var clock = new Vector2FromToAnimation(ClockManager);
                clock.From = _activeUIBall.Scale;
                clock.To = Vector2.Zero;
                clock.Duration = 0.25f;
                clock.Apply = (f) => { _activeUIBall.Scale = f; };
                // The UI ball is cleared and the physics ball added in the same callback. The wait
                // in MainGameSequence therefore never sees both empty between them.
                clock.Complete += (s,e) =>
                {
                    _activeUIBall.Parent.Children.Remove(_activeUIBall);
                    _activeUIBall = null;

                    ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\gun_shot", SoundEffectPlayFlags.None);

                    // The ball appears 75 px along the aim, matching the AimLine offset, so it
                    // doesn't spawn under the arrow.
                    var ballEntity = CreateBall((_arrowSprite.Position + direction * 75) / _scale);
                    // The impulse is applied at the ball's center, so it moves the ball along the
                    // aim without spinning it.
                    ballEntity.Body.ApplyLinearImpulse(direction * _shootBallForce, ballEntity.Position);

                    _shotStarted = false;
                };
                clock.Start();
            }
        }

        /// <summary>
        /// AimShot is the option bought as Precise Shot.
        /// </summary>
        enum UpgradeOption { AimShot, Explosion, DoubleBall }
        #endregion

        #region Public Methods

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        public override void UpdateScore()
        {
            // Copies the float total into the base class score that the score display uses.
            Score = _score;
        }

        #endregion

        #region InputHandlers

        readonly List<int> _touchCaptures = new List<int>();
        readonly Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        /// <summary>
        /// The last known position of each tracked finger. OnTouchMove measures drag deltas from
        /// it, and only fingers recorded here are tracked.
        /// </summary>
        readonly Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        readonly Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();
        int _mainTouchId = -1;

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            // The upgrade HUD flag is read and then cleared, so it blocks only the touch event the
            // HUD took.
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                _touchBegins[id] = position;
                _touchLocations[id] = position;
                if (_touchLocations.Count == 1) _mainTouchId = id;
            }
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                if (_touchLocations.ContainsKey(id))
                {
                    var diff = position - _touchLocations[id];
                    _touchLocations[id] = position;

                    // Drags count only while the finger is vertically inside the play area,
                    // between y 192 and 720.
                    if (position.Y > _bounds.Top && position.Y < _bounds.Bottom)
                    {
                        // A horizontal drag across the full 480 px screen turns the aim by pi. The
                        // angle is clamped to 0..pi so it can never point upward.
                        float rot = MathUtil.UnitVectorToRotation(_direction) + -diff.X / 480 * MathHelper.Pi;
                        if (rot > Math.PI)
                            rot = MathHelper.Pi;
                        if (rot < 0)
                            rot = 0;
                        UpdateDirection(MathUtil.RotationToUnitVector(rot));
                    }
                }
            }
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);
            // Releasing a finger ends its drag tracking, even while paused.
            if(_touchLocations.ContainsKey(id)) _touchLocations.Remove(id);
            if (_mainTouchId == id) _mainTouchId = -1;
            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;
                if (_touchCaptures.Contains(id)) _touchCaptures.Remove(id);


                // Hit boxes are taken at scale 1 and moved to each sprite's position. Firing
                // happens on release, judged by where the finger lifts.
                var boundingRect = _shootButton.BoundingRectangle(1);
                boundingRect.Translate(_shootButton.Position);

                var arrowRect = _arrowSprite.BoundingRectangle(1);
                arrowRect.Translate(_arrowSprite.Position);

                if (BoundingRect.ContainsPoint(boundingRect, position) || BoundingRect.ContainsPoint(arrowRect, position))
                {
                    ShootBall(_direction);
                }
            }
        }

        #endregion

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // Slow motion follows the single ball toward the last orange pin. Time scale runs from
            // 0.35 down to 0.05 as the ball closes, and zoom grows up to 2.5x.
            if (_slowMotionOn && _activeBalls.Count == 1)
            {
                // For example, a ball 75 px or more from the pin gives a zoom of 1.5 times 64,
                // while at 0 px it is 2.5 times. At 75 px the time scale is 0.05 + 0.3 * 0.5 =
                // 0.2, and it reaches 0.35 at 150 px or more.
                var distFromPinLerp = Math.Min((_activeBalls[0].Position - _lastPin.Position).Length() / (75 / _scale), 1);
                var distFromCol = Math.Min((_activeBalls[0].Position - _lastPin.Position).Length() / (150 / _scale), 1);
                var scale = 1 + (1.5f - distFromPinLerp);
                this.ElapsedTimeScale = 0.05f + 0.3f * distFromCol;
                // The physics step is scaled with the game clock so the slowed ball stays in step
                // with animations.
                this.PhysicsManager.TimeStep = ((_is60Hz) ? this.ElapsedTimeScale * 0.016666668f : this.ElapsedTimeScale * 0.033333335f);

                _camera.DesiredPosition = _lastPin.Position;
                _camera.DesiredZoom = new Vector2(_scale * scale);
            }
            else
            {
                // Outside slow motion the time scale, physics step and camera are put back to
                // normal on every update. Zoom and position are set directly, not eased.
                this.ElapsedTimeScale = 1;
                this.PhysicsManager.TimeStep = (_is60Hz) ? 0.016666668f : 0.033333335f;
                _camera.Zoom = new Vector2(_scale);
                _camera.Position = new Vector2(240, 400) / _scale;
            }

            if (!IsPaused && !IsComplete)
            {
                // Game logic runs only while active. The begin and end touch maps are still
                // cleared every frame.
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;

                DoSlowMotion();
                AddDoubleBall();
                RemoveBallsAndPins();
            }

            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        private void DoSlowMotion()
        {
            PhysicsEntity lastPin = null;
            // Touched orange pins do not count, even though they stay on the board until removal,
            // so slow motion can start as the second-to-last orange pin is hit.
            var remainingPins = GetPinsRemainingCount(true, out lastPin, _colors[1]);
            // Only the last unhit orange pin triggers slow motion, and only within 150 px of a
            // live ball.
            if (remainingPins == 1)
            {
                bool slowDown = false;
                for (int index = 0; index < _activeBalls.Count; index++)
                {
                    if ((_activeBalls[index].Position - lastPin.Position).Length() < (150 / _scale))
                    {
                        _lastPin = lastPin;
                        slowDown = true;
                        break;
                    }
                }
                if (slowDown) _slowMotionOn = true;
                else _slowMotionOn = false;
            }
            else _slowMotionOn = false;
        }

        private void AddDoubleBall()
        {
            if (_doubleBallCreateLocation.HasValue)
            {
                var newBall = CreateBall(_doubleBallCreateLocation.Value);
                // The extra ball is pushed in a random direction with a fifth of the firing
                // impulse. It is created here in the update rather than inside the contact
                // callback.
                newBall.Body.ApplyLinearImpulse(MathUtil.RotationToUnitVector(MathUtil.RandomFloat(0, MathHelper.TwoPi)) * _shootBallForce / 5, newBall.Position);
                _doubleBallCreateLocation = null;
            }
        }

        /// <summary>
        /// Balls are removed once they pass 10 px below the play area. The loop runs in reverse so
        /// RemoveAt doesn't skip entries.
        /// </summary>
        private void RemoveBallsAndPins()
        {
            if (_activeBalls.Count > 0)
            {
                for (int index = _activeBalls.Count - 1; index >= 0; index--)
                {
                    if (_activeBalls[index].Position.Y > (_bounds.Bottom + 10) / _scale)
                    {
                        EntityManager.Entities.Remove(_activeBalls[index]);
                        _activeBalls.RemoveAt(index);
                    }
                }
            }


            if (_highlightedPins.Count > 0)
            {
                // Touched pins are removed once all balls are gone, or after 2 s with no new
                // touch. In the second case a pin also needs 1 s since its own first touch, so it
                // stays in place to deflect a trapped ball for a moment.
                if (_activeBalls.Count == 0 || DateTime.Now - _lastPinTouch > TimeSpan.FromSeconds(2))
                {
                    for (int index = _highlightedPins.Count - 1; index >= 0; index--)
                    {
                        var pin = _highlightedPins[index];

                        PinData pinData = null;
                        if (pin is TaptitudeCirclePhysicsEntity) pinData = (pin as TaptitudeCirclePhysicsEntity).TaptitudeSprite.Tag as PinData;
                        else if (pin is TaptitudeRectanglePhysicsEntity) pinData = ((pin as TaptitudeRectanglePhysicsEntity).RectangleSprite as Sprite).Tag as PinData;

                        if (_activeBalls.Count == 0 || DateTime.Now - pinData.FirstTouch > TimeSpan.FromSeconds(1))
                        {
                            EntityManager.Entities.Remove(pin);
                            // Only one of these two Remove calls matches; the other gets null and
                            // removes nothing.
                            _pins.Remove(pin as TaptitudeCirclePhysicsEntity);
                            _rectangles.Remove(pin as TaptitudeRectanglePhysicsEntity);
                            _highlightedPins.RemoveAt(index);

                            // In place of the removed pin, a small sprite in its color is placed
                            // at its position, and Explode is called on it.
                            var sprite = new TaptitudeCircleSprite(this.Content) { Radius = 10 / _scale, Position = pin.Position, Color = pinData.Color, StrokeColor = pinData.Color };
                            GameplayLayer.SpriteManager.Root.Children.Add(sprite);
                            
                            sprite.Explode(this.ClockManager, 5, 0.5f, 50 / _scale);
                        }
                    }
                }
            }
        }

        protected override bool NeedsBackgroundCulling
        {
            get { return true; }
        }

        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();
            // All touch tracking is dropped on deactivation, so a finger that was down before
            // cannot keep turning the aim after resuming.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _mainTouchId = -1;
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

        public void OnHitKillerPlatform()
        {
        }

        private class PinData
        {
            /// <summary>
            /// FirstTouch stays null until the first hit by a ball or a blast. Color is compared
            /// with _colors to find the pin's kind, and static pins keep gray.
            /// </summary>
            public Nullable<DateTime> FirstTouch { get; set; }
            public Color Color { get; set; }
            public bool IsStatic { get; set; }
        }

        private class MadnessBackground : Sprite
        {
            public static Color[] _defaultColors = new Color[] {
                                                       Color.Red,
                                                       Color.Orange,
                                                       Color.Yellow,
                                                       Color.Green,
                                                       Color.Blue,
                                                       Color.Indigo,
                                                       Color.Violet,
                                                       Color.HotPink
                                                   };
            public Color[] _colors;
            private int _numberOfBars;
            private float _widthOfBars;
            private float _totalSize = 1000;

            public MadnessBackground(int numberOfBars)
                : this(numberOfBars, _defaultColors)
            {

            }

            public MadnessBackground(int numberOfBars, Color[] colors)
            {
                _colors = colors;
                _numberOfBars = numberOfBars;
                // The 1000-unit square is split into equal bars: 15 bars are about 66.7 wide each.
                // The first bar is centered at -500 + 33.3, and colors repeat when there are more
                // bars than colors.
                _widthOfBars = _totalSize / _numberOfBars;

                var position = new Vector2(-(_totalSize / 2) + _widthOfBars / 2, 0);
                for (int index = 0; index < _numberOfBars; index++)
                {
                    this.Children.Add(new RectangleSprite() { Position = position, Color = _colors[index % _colors.Length], Width = _widthOfBars, Height = _totalSize });
                    position += new Vector2(_widthOfBars, 0);
                }
            }

            public void BreakApart()
            {
                // Each bar is pushed 1000 units up or down at random, fully out of the square.
                // BringTogetherAnimation pulls them back to y 0.
                foreach (var child in this.Children)
                {
                    Vector2 offset;
                    if (MathUtil.RandomBool()) offset = new Vector2(0, _totalSize);
                    else offset = new Vector2(0, -_totalSize);

                    child.Position += offset;
                }
            }

            public void BringTogether()
            {
                // Puts every bar back at y 0 at once, without animation.
                foreach (var child in this.Children)
                {
                    child.Position = new Vector2(child.Position.X, 0);
                }
            }

            /// <summary>
            /// Each bar moves back to the center at its own random speed of 1 to 2 times, so some
            /// bars arrive early. Direction is judged from each bar's current side of zero.
            /// </summary>
            public Clock BringTogetherAnimation(ClockManager clock, float duration)
            {
                List<float> speeds = new List<float>();
                for(int index = 0; index < Children.Count; index++)
                {
                    speeds.Add(MathUtil.RandomFloat(1, 2));
                }
                var push = new FloatFromToAnimation(clock);
                push.From = 0;
                push.To = 1;
                push.Duration = duration;
                push.ProgressTransform = ProgressTransforms.Snake;
                push.Apply = (v) =>
                {
                    for (int index = 0; index < Children.Count; index++)
                    {
                        var child = Children[index];

                        Vector2 destination;
                        if (child.Position.Y > 0) destination = new Vector2(0, _totalSize);
                        else destination = new Vector2(0, -_totalSize);

                        // A bar with speed 1.5 reaches y 0 when overall progress is 2/3. After
                        // that localV stays at 1 and the bar holds there.
                        var localV = Math.Min(1, v * speeds[index]);

                        child.Position = new Vector2(child.Position.X, Vector2.Lerp(destination, Vector2.Zero, localV).Y);
                    }
                };

                return push;
            }

        }

        private class AimLine : Sprite
        {
            /// <summary>
            /// One circle per preview dot. The dots are kept here as well as in Children so
            /// UpdateBalls can move them without rebuilding.
            /// </summary>
            List<CircleSprite> _sprites = new List<CircleSprite>();

            
            public AimLine()
            {
                // These defaults are the same as the normal form that SetAimLine sets.
                this.Length = 125;
                this.Balls = 6;
                this.Offset = 75;
                this.Radius = 5;
                this.FakeGravityAmount = 0.1f;
                UpdateBalls(true);
            }
            /// <summary>
            /// Draws the dotted preview. Each dot bends the direction downward by FakeGravityAmount
            /// and renormalizes it, so a larger amount or more dots give a stronger curve. recreate
            /// must be true whenever Balls changes, or the indexing goes out of range.
            /// </summary>
            public void UpdateBalls(bool recreate)
            {
                if (recreate)
                {
                    this.Children.Clear();
                    _sprites.Clear();
                }
                var rotation = this.Direction;
                rotation.Normalize();
                
                var start = rotation;
                // The first dot is placed one spacing past the Offset point along the aim. Each
                // later dot is one spacing past the one before.
                var position = rotation * Offset;
                // Spacing is Length / Balls: 125/6 is about 21 px for a normal shot, and 425/25 is
                // 17 px for a precise shot.
                var distance = Length / Balls;
                for (int index = 0; index < Balls; index++)
                {
                    if (recreate)
                    {
                        // Dot opacity fades along the line, from half white at the first dot
                        // toward transparent at the last.
                        var sprite = new CircleSprite() { Color = Color.Lerp(Color.White * 0.5f, Color.White * 0f, (float)index / Balls), StrokeColor = Color.Transparent, Radius = this.Radius };
                        _sprites.Add(sprite);
                        this.Children.Add(sprite);
                    }
                    {
                        var sprite = _sprites[index];
                        // For a sideways aim of (1, 0) with an amount of 0.1, the first step is
                        // along (1, 0.1) normalized, about 5.7 degrees down. A straight-down aim
                        // is not changed by the pull.
                        start += new Vector2(0, FakeGravityAmount);
                        start.Normalize();
                        sprite.Position = position + start * distance;
                        position = sprite.Position;
                    }
                }
            }

            public Vector2 Direction { get; set; }
            public float FakeGravityAmount { get; set; }
            public float Offset { get; set; }
            public float Length { get; set; }
            public float Radius { get; set; }
            public int Balls { get; set; }


        }
    }
}
