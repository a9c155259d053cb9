/*
 * Declares the state of a maze screen built on TaptitudeGameScreen: score, a countdown, a camera,
 * tile colour callbacks, image asset paths, sprite caches and per-touch tables, each starting from
 * a fixed default. The constructor hands the manager and level to the base class, then sets the
 * upgrade HUD to show its inventory in a vertical stack aligned to the bottom. The screen names no
 * background image asset.
 */
using System;
using System.Collections.Generic;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using Microsoft.Xna.Framework;
using MiveNix;
using Taptitude.Descriptors;
using SelsaVik.Objects;


namespace Taptitude.Screens
{
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        #region Declarations

        private float _score = 0f;



        private TextSprite _loadingSprite;

        /// <summary>
        /// Each callback takes two integers and returns a colour, and the five are declared as
        /// separate fields.
        /// </summary>
        private Func<int, int, Color> _floorColorAction;
        private Func<int, int, Color> _wallColorAction;
        private Func<int, int, Color> _holeColorAction;
        private Func<int, int, Color> _itemColorAction;
        private Func<int, int, Color> _defaultColorAction;

        private List<MazeLevelData> _levels = new List<MazeLevelData>();

        private List<Frame> _playerFrames;
        private List<Frame> _skeletonFrames;

        private CircleSprite _bullet;

        private bool _forceRedrawOnce = false;
        private bool _isCurrentMazeLoaded = false;
        /// <summary>
        /// Has no initializer, so it starts false by C# defaults, the same as the two flags above
        /// that set false explicitly.
        /// </summary>
        private bool _isSameLevel;

        private MazeLevelData _currentMazeData;
        private MazeHole _currentHole;
        private MazeHole _lastHole;
        private BasicCamera _camera;

        private TimeSpan _timeLeft = TimeSpan.FromMinutes(3);

        private long _moveCounter = 0;

        private TimeSpan _lastHitTime = TimeSpan.FromSeconds(0);

        /// <summary>
        /// A line is half a block: 64 against 128.
        /// </summary>
        private float _sizeOfBlock = 128;
        private float _widthOfLine = 64;

        private float _visibilityStart = 64;
        /// <summary>
        /// Three times the 64-unit start value, so 192.
        /// </summary>
        private float _visibilityDistance = 64 * 3;

        private bool _shouldTryMove = false;

        private float _elapsedTime;

        /// <summary>
        /// Each grid point maps to a list, so several sprites can be stored under one cell.
        /// </summary>
        private Dictionary<Point, List<Sprite>> _pointSpriteLookup = new Dictionary<Point, List<Sprite>>();
        private Dictionary<Sprite, Func<int, int, Color>> _colorActions = new Dictionary<Sprite, Func<int, int, Color>>();

        /// <summary>
        /// Each doubled backslash in these regular string literals becomes one backslash, giving
        /// paths such as Images\MazeRaider\cornerAngle.
        /// </summary>
        private string _cornerAngleImage = "Images\\MazeRaider\\cornerAngle";
        private string _cornerEndImage = "Images\\MazeRaider\\cornerEnd";
        private string _cornerQuadImage = "Images\\MazeRaider\\cornerQuad";
        private string _cornerTripleImage = "Images\\MazeRaider\\cornerTriple";
        private string _crystalImage = "Images\\MazeRaider\\crystal";
        private string _floorImage = "Images\\MazeRaider\\floor";
        private string _holeImage = "Images\\MazeRaider\\hole";
        private string _wallImage = "Images\\MazeRaider\\wall";


        private List<FrameSprite> _items = new List<FrameSprite>();

        private Dictionary<Point, Taptitude.Sprites.Loot> _loot = new Dictionary<Point, Taptitude.Sprites.Loot>();

        private Dictionary<string, List<FrameSprite>> _cachedSprites = new Dictionary<string, List<FrameSprite>>();
        private Dictionary<string, int> _cachedCounts = new Dictionary<string, int>();

        private Dictionary<string, Taptitude.Upgrades.Upgrade> _upgradeCache = new Dictionary<string, Taptitude.Upgrades.Upgrade>();

        /// <summary>
        /// Starts at the most negative float on both axes instead of at zero, so it does not
        /// coincide with the origin.
        /// </summary>
        private Vector2 _lastDrawLocation = new Vector2(float.MinValue, float.MinValue);

        private Vector2 _moveTowards = Vector2.Zero;

        private List<string> _inputActions = new List<string>();
        private List<TextSlideData> _slideData = new List<TextSlideData>();

        private List<int> _touchCaptures = new List<int>();
        Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// The base constructor runs before the body, so these HUD settings are applied after it
        /// and take precedence over any it made.
        /// </summary>
        public MazeRaiderScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Vertical;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
        }
        #endregion

        public override string GetBackgroundImageAsset()
        {
            return null;
        }
    }
}
