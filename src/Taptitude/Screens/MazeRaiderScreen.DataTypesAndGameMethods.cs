/*
 * Holds the nested data types that describe a maze level: its generation settings, colors, painted
 * floor points, warp holes, items and per-cell attributes. It also holds the screen's touch
 * handling, a per-image sprite pool, per-cell color lookups and the callbacks used while sprites
 * move. LoadCurrentMaze turns the current MazeLevelData into live state: Initialize builds the
 * maze, attribute map and sprites, then the player is placed at the start cell or at the last
 * hole's warp cell. The wall, item and ink color helpers return Transparent until
 * _isCurrentMazeLoaded is set, and every color helper passes its base color through
 * GetVisibleColor. Touch moves set a target that ShouldPlayerMove and GetPlayerMoveTarget pass to
 * the movement code, and the Notify callbacks update frames and tags after each step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;

namespace Taptitude.Screens
{   
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Settings for one sliding text entry: its text, screen position, alignment, display
        /// duration, scale and an optional condition delegate.
        /// </summary>
        public class TextSlideData
        {
 	        public string Text { get; set; }
            public Vector2 Position { get; set; }
            public bool LeftAlign { get; set; }
            public float Duration { get; set; }
            public float Scale { get; set; }
            public Func<bool> Condition { get; set; }
        }

        public class PaintedPoint
        {
            public PaintedPoint()
            {
                // Starts as Transparent, so a point whose color is never set paints nothing
                // visible.
                Color = Color.Transparent;
            }

            public Color Color { get; set; }
            public Point Position { get; set; }
            public int Radius { get; set; }
        }

        public class ItemData
        {
            public ItemData()
            {
                // Points is a delegate that callers evaluate. The default always returns 25.
                Points = () => 25;
            }

            public string Name { get; set; }
            public string Icon { get; set; }
            public Color Color { get; set; }
            public Point Position { get; set; }
            public Func<int> Points { get; set; }
            public string AwardLoot { get; set; }

            /// <summary>
            /// Called whenever the character collects this item from the map
            /// </summary>
            public Action OnCollected { get; set; }
        }

        /// <summary>
        /// A warp hole in a level. GetWarpLocation has the same shape as the GetLevelEnd methods
        /// below, and Condition has the same shape as CheckRedAndBlueCrystal.
        /// </summary>
        public class MazeHole
        {
            public MazeHole()
            {
                Name = "warp hole";
                Color = Color.DarkGray;
            }

            public string Name { get; set; }
            public string[] PostWarpMessage { get; set; }
            public Color Color { get; set; }
            public MazeLevelData WarpLevel { get; set; }
            public Func<MazeLevelData, Point> GetWarpLocation { get; set; }
            public Func<MazeLevelData, bool> Condition { get; set; }
        }

        public class MazeCellAttribute
        {
            /// <summary>
            /// Amount off sight provided to the player when one of its blocks are in
            /// </summary>
            public float Visibility { get; set; }

            /// <summary>
            /// When the player walks over this block they get a loot box containing
            /// the amount specified in this attribute
            /// </summary>
            public string Loot { get; set; }

            /// <summary>
            /// Contains the item at this location
            /// </summary>
            public ItemData Item { get; set; }
        }

        public class MazeLevelData
        {
            public MazeLevelData()
            {
                FloorColor = Color.Gray;
                // Lerp by 0.8 moves LightBlue 80% of the way toward black, which gives a very dark
                // blue.
                WallColor = Color.Lerp(Color.LightBlue, Color.Black, .8f);
            }

            /// <summary>
            /// Scans Items linearly and compares names. It returns the collected flag of the first
            /// entry whose Name matches. For example, with Items = {Red Crystal: true}, "Red
            /// Crystal" gives true and "Blue Crystal" gives false. A null Items dictionary or no
            /// matching name also gives false.
            /// </summary>
            public bool HasItem(string name)
            {
                bool hasItem = false;

                if(Items != null)
                {
                    foreach (var item in Items)
                    {
                        if(item.Key.Name == name)
                        {
                            hasItem = item.Value;
                            break;
                        }
                    }
                }

                return hasItem;
            }

            /// <summary>
            /// Looks the item up as a dictionary key. ItemData does not override Equals or
            /// GetHashCode, so only the same instance matches, not another item with the same name.
            /// </summary>
            public bool HasItem(ItemData item)
            {
                bool hasItem = false;

                if(Items != null && Items.ContainsKey(item))
                {
                    hasItem = Items[item];
                }

                return hasItem;
            }

            /// <summary>
            /// The player sprite is recreated on every call with frame 2 and Tag 2. Maze and
            /// AttributeMap are built only when null, so a level entered again keeps its layout and
            /// cell state. Skeletons are rebuilt from SkeletonPositions each time.
            /// </summary>
            public void Initialize(MazeRaiderScreen screen)
            {   
                // Initialize must run before anything reads Player; LoadCurrentMaze sets its
                // position right after this call.
                Player = new FrameSprite(screen._playerFrames[2]) { Color = Color.White, Scale = new Vector2(1.5f, 1.5f), Tag = 2 };

                if (Maze == null)
                {
                    Maze = new Maze();
                    Maze.GenerateMaze(MazeSizeX, MazeSizeY, RandomSeed, Smoothness);
                }

                if (AttributeMap == null)
                {
                    AttributeMap = screen.GetAttributeMap();
                }

                if (SkeletonPositions != null)
                {
                    Skeletons = new FrameSprite[SkeletonPositions.Count];

                    for (int i = 0; i < SkeletonPositions.Count; ++i)
                    {
                        // Tag 0 means MoveSkeleton picks a new direction on its next call. The
                        // starting color depends on whether the skeleton's cell is visible.
                        var spr = new FrameSprite(screen._skeletonFrames[2])
                        {
                            Position = screen.GetPosition(SkeletonPositions[i].X, SkeletonPositions[i].Y, true),
                            Scale = new Vector2(1.5f, 1.5f),
                            Tag = 0,
                            Color = screen.GetVisibleColor(this, SkeletonPositions[i].X, SkeletonPositions[i].Y, Color.White)
                        };

                        Skeletons[i] = spr;
                    }
                }
            }

            /// <summary>
            /// Only the sprites are released. Maze, AttributeMap and Items stay, so a later
            /// Initialize reuses the same layout and the same collected flags.
            /// </summary>
            public void EndLevel()
            {
                Player = null;
                Skeletons = null;
            }

            public List<Point> SkeletonPositions { get; set; }

            public string[] Description { get; set; }

            /// <summary>
            /// Describes the type of wall in this maze
            /// </summary>
            public int Smoothness { get; set; }

            /// <summary>
            /// A random seed that generates the maze
            /// </summary>
            public int RandomSeed { get; set; }

            /// <summary>
            /// X Size of the maze
            /// </summary>
            public int MazeSizeX { get; set; }

            /// <summary>
            /// Y Size of the maze
            /// </summary>
            public int MazeSizeY { get; set; }

            public bool IsDark { get; set; }

            /// <summary>
            /// The color of the floor tiles in this level
            /// </summary>
            public Color FloorColor { get; set; }

            /// <summary>
            /// The color of the wall tiles in this level
            /// </summary>
            public Color WallColor { get; set; }

            /// <summary>
            /// The position the player starts in the maze according
            /// to the maze coordinate system
            /// </summary>
            public Point StartPosition { get; set; }

            /// <summary>
            /// Stores a list of maze points and their radius with a designated color
            /// in this maze, used to "paint" certain floor tiles with a certain color.
            /// This is used to create start/exit locations for the user
            /// </summary>
            public List<PaintedPoint> PaintedPoints { get; set; }

            /// <summary>
            /// A variable that can optionally be added to a level
            /// </summary>
            public Dictionary<Point, MazeHole> Holes { get; set; }

            /// <summary>
            /// A variable that can optionally be added to a level
            /// </summary>
            public Dictionary<ItemData, bool> Items { get; set; }

            /// <summary>
            /// Generated maze of this level
            /// </summary>
            public Maze Maze { get; set; }

            /// <summary>
            /// Map the describes the positions of an item tile (like visibility, loot)
            /// </summary>
            public MazeCellAttribute[,] AttributeMap { get; set; }

            public FrameSprite Player { get; set; }

            public FrameSprite[] Skeletons { get; set; }
        }

        private ScreenLayer TextLayer { get; set; }

        private ScreenLayer EffectLayer { get; set; }

        private ScreenLayer PlayerLayer { get; set; }

        private ScreenLayer MazeWallLayer { get; set; }

        private ScreenLayer MazeBackgroundLayer { get; set; }

        /// <summary>
        /// Only touches already in _touchLocations can steer the player. The screen position is
        /// translated into _moveTowards, which GetPlayerMoveTarget returns.
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                if (_touchLocations.ContainsKey(id))
                {
                    _shouldTryMove = true;
                    _moveTowards = GetTranslatedTouch(position);
                    _touchLocations[id] = position;
                }
            }

            // This flag is cleared on every move event, so a HUD that handles input suppresses
            // only one event.
            UpgradeHudHandledInput = false;
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            // The touch location is removed even while paused or complete, so an ended id never
            // stays registered.
            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);
            }

            if (!IsPaused && !IsComplete)
            {
                // Any touch ending stops movement, even when another registered touch is still
                // down.
                _shouldTryMove = false;
                _touchEnds[id] = position;

                if (_touchCaptures.Contains(id))
                {
                    _touchCaptures.Remove(id);
                }
            }

            UpgradeHudHandledInput = false;
        }

        #region Colors and Colliders

        /// <summary>
        /// The scale makes the texture span _sizeOfBlock pixels. For example, a 64-pixel texture
        /// with _sizeOfBlock 32 gets scale 0.5. The color is reset to White because a pooled sprite
        /// may still carry a color from an earlier use.
        /// </summary>
        private FrameSprite GetFloorSprite()
        {
            var sprite = GetCachedSprite(_floorImage);
            sprite.Scale = new Vector2(_sizeOfBlock / (float)sprite.Frame.Texture.Width, _sizeOfBlock / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        /// <summary>
        /// Walls, corners, holes and items are scaled to _widthOfLine in the same way, each from
        /// its own image pool.
        /// </summary>
        private FrameSprite GetWallSprite()
        {
            var sprite = GetCachedSprite(_wallImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetEndSprite()
        {
            var sprite = GetCachedSprite(_cornerEndImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetAngleSprite()
        {
            var sprite = GetCachedSprite(_cornerAngleImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetTripleSprite()
        {
            var sprite = GetCachedSprite(_cornerTripleImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetQuadSprite()
        {
            var sprite = GetCachedSprite(_cornerQuadImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetHoleSprite()
        {
            var sprite = GetCachedSprite(_holeImage);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        private FrameSprite GetItemSprite(string iconPath)
        {
            var sprite = GetCachedSprite(iconPath);
            sprite.Scale = new Vector2(_widthOfLine / (float)sprite.Frame.Texture.Width, _widthOfLine / (float)sprite.Frame.Texture.Height);
            sprite.Color = Color.White;

            return sprite;
        }

        /// <summary>
        /// Each image path has a list of sprites and a running count. The count selects the next
        /// sprite to hand out. Once the count reaches the list length, a new sprite is created from
        /// the loaded texture and added to the list. For example, with 3 pooled sprites and a count
        /// of 3, a fourth sprite is created and the count becomes 4.
        /// </summary>
        private FrameSprite GetCachedSprite(string cacheImage)
        {
            FrameSprite sprite = null;

            if (!_cachedCounts.ContainsKey(cacheImage))
            {
                _cachedCounts.Add(cacheImage, 0);
            }

            if (!_cachedSprites.ContainsKey(cacheImage))
            {
                _cachedSprites.Add(cacheImage, new List<FrameSprite>());
            }

            if (_cachedCounts[cacheImage] < _cachedSprites[cacheImage].Count)
            {
                sprite = _cachedSprites[cacheImage][_cachedCounts[cacheImage]];
            }
            else
            {
                var frame = new Frame(Content.Load<Texture2D>(cacheImage));
                sprite = new FrameSprite(frame);
                _cachedSprites[cacheImage].Add(sprite);
            }

            // The count grows on every call, so each caller in a pass gets a distinct sprite
            // instead of sharing one.
            _cachedCounts[cacheImage]++;

            return sprite;
        }

        private Color GetVisibleFloorColor(int x, int y)
        {
            return GetVisibleColor(x, y, GetFloorColor(x, y));
        }

        /// <summary>
        /// Before a level is loaded there is no level data to read, so walls stay transparent.
        /// </summary>
        private Color GetWallColor(int x, int y)
        {
            Color color = Color.Transparent;

            if(_isCurrentMazeLoaded)
            {
                color = _currentMazeData.WallColor;
            }

            return GetVisibleColor(x, y, color);
        }

        /// <summary>
        /// A cell with no registered hole falls back to White rather than Transparent.
        /// </summary>
        private Color GetHoleColor(int x, int y)
        {
            Color color = Color.White;
            Point position = new Point(x, y);

            if (_isCurrentMazeLoaded && _currentMazeData.Holes != null && _currentMazeData.Holes.ContainsKey(position))
            {
                color = _currentMazeData.Holes[position].Color;
            }

            return GetVisibleColor(x, y, color);
        }

        private Color GetItemColor(int x, int y)
        {
            Color color = Color.Transparent;

            // The loaded check comes first, so AttributeMap is never indexed before
            // LoadCurrentMaze has built it.
            if (_isCurrentMazeLoaded && _currentMazeData.AttributeMap[x, y].Item != null)
            {
                color = _currentMazeData.AttributeMap[x, y].Item.Color;
            }

            return GetVisibleColor(x, y, color);
        }

        private Color GetInkColor(int x, int y)
        {
            Color color = Color.Transparent;

            if (_isCurrentMazeLoaded)
            {
                color = Color.White;
            }

            return GetVisibleColor(x, y, color);
        }

        #endregion Colors

        #region Levels

        /// <summary>
        /// Checks the red, blue and green crystals and collects one message for each crystal not
        /// yet collected. Any messages are shown as sliding text, and the method then returns
        /// false. For example, with only the red crystal collected, it shows two messages and
        /// returns false. It matches the shape of MazeHole.Condition.
        /// </summary>
        private bool CheckRedAndBlueCrystal(MazeLevelData level)
        {
            bool result = true;
            var messages = new List<string>();

            if (!level.HasItem("Red Crystal"))
            {
                messages.Add("need red crystal!");
            }

            if (!level.HasItem("Blue Crystal"))
            {
                messages.Add("need blue crystal!");
            }

            if (!level.HasItem("Green Crystal"))
            {
                messages.Add("need green crystal!");
            }

            if (messages.Count > 0)
            {
                AddMultiLineSlidingText(messages, 400f, true, 2f);
                result = false;
            }

            return result;
        }

        /////MAZE DATA
        private static Point GetLevelEnd0MazeData(MazeLevelData level)
        {
            // The GetLevelEnd methods return fixed cells and ignore their level argument.
            // LoadCurrentMaze uses a returned cell to index AttributeMap, so the cell must lie
            // inside the target level's maze.
            return new Point(0, 0);
        }

        private static Point GetLevelEnd1MazeData(MazeLevelData level)
        {
            return new Point(49, 49);
        }

        private static Point GetLevelEnd2MazeData(MazeLevelData level)
        {
            return new Point(49, 0);
        }

        private static Point GetLevelEnd3MazeData(MazeLevelData level)
        {
            return new Point(0, 49);
        }

        private static Point GetLevelEnd4MazeData(MazeLevelData level)
        {
            return new Point(49, 0);
        }

        private static Point GetLevelEnd5MazeData(MazeLevelData level)
        {
            return new Point(0, 0);
        }

        private static Point GetLevelEnd6MazeData(MazeLevelData level)
        {
            return new Point(49, 0);
        }

        private static Point GetLevelEnd7MazeData(MazeLevelData level)
        {
            return new Point(0, 0);
        }

        private static Point GetLevelEnd8MazeData(MazeLevelData level)
        {
            return new Point(24, 25);
        }
        /////END MAZE DATA

        private int GetTextFrequency()
        {
            // Seconds left times five, truncated. For example, 12.5 seconds left gives 62.
            return (int)(_timeLeft.TotalSeconds * 5.0f);
        }

        #endregion {Levels}

        #region Game Methods

        private void LevelFinished()
        {
            OnLevelComplete();
        }

        private void LoadCurrentMaze()
        {
            // Initialize comes first because it creates the Player sprite that the following lines
            // position.
            _currentMazeData.Initialize(this);

            Point start = new Point(_currentMazeData.StartPosition.X, _currentMazeData.StartPosition.Y);

            // After a warp, the hole's GetWarpLocation overrides the level's StartPosition.
            if (_lastHole != null && _lastHole.GetWarpLocation != null)
            {
                start = _lastHole.GetWarpLocation(_currentMazeData);
            }

            _currentMazeData.Player.Position = GetPosition(start.X, start.Y, true);
            // The camera is snapped straight onto the player's new position.
            _camera.Position = _currentMazeData.Player.Position;
            // Loot on the start cell is cleared, so standing there at spawn gives no loot box.
            _currentMazeData.AttributeMap[start.X, start.Y].Loot = null;
            // MinValue coordinates cannot match any real position used with this field.
            _lastDrawLocation = new Vector2(float.MinValue, float.MinValue);

            ClearItemList();

            // The item list is rebuilt with only the uncollected items, those whose flag is false.
            if (_currentMazeData.Items != null)
            {
                foreach (var item in _currentMazeData.Items)
                {
                    if (!item.Value)
                    {
                        AddItemToItemList(item.Key);
                    }
                }
            }

            // The flag is set last, so the color helpers and ShouldPlayerMove stay inactive until
            // setup is done.
            _isCurrentMazeLoaded = true;
        }

        /// <summary>
        /// These checks take the elapsed time so they fit a predicate signature, but their result
        /// depends only on current state.
        /// </summary>
        private bool IsAtHole(float elapsed)
        {
            return _currentHole != null;
        }

        private bool AreHoleSpritesUsed(float elapsed)
        {
            return GetHoleSpritesUsed() > 0;
        }

        private bool HasSlidingText(float elapsed)
        {
            return _slideData.Count > 0;
        }

        private void SetLoadingSpriteColor(Color color)
        {
            _loadingSprite.Color = color;
        }

        private void SetLoadingSpriteFadeColor(Color color)
        {
            _loadingSprite.Color = color;
        }

        private bool IsBulletActive(float elapsed)
        {
            return _bullet != null;
        }

        /// <summary>
        /// A bullet advances each step by the vector from GetDirectionFromSprite.
        /// </summary>
        private Vector2 GetMovePosition(MiveNix.Graphics.Sprite s)
        {
            Vector2 direction = GetDirectionFromSprite(s);

            return s.Position + direction;
        }

        private static void NotifyBulletMove(MiveNix.Graphics.Sprite s, int i, bool moved, Point p)
        {
            // Stores the direction index passed by the movement code in the sprite's Tag.
            s.Tag = i;
        }

        private void NotifyBulletMoved(MiveNix.Graphics.Sprite s, bool moved)
        {
            // When the bullet cannot move, it is taken off the player layer and _bullet is
            // cleared, so IsBulletActive becomes false.
            if (!moved)
            {
                PlayerLayer.SpriteManager.Root.Children.Remove(_bullet);
                _bullet = null;
            }
        }

        /// <summary>
        /// Tag works as a countdown. While it is positive, it is decreased and the skeleton stays
        /// where it is. When it reaches 0, a new unit direction is chosen: toward the player with
        /// probability 0.5, otherwise random. For example, a Tag of 1 drops to 0 and a direction is
        /// chosen in the same call, while a Tag of 0 gets a new direction on every call.
        /// </summary>
        private Vector2 MoveSkeleton(MiveNix.Graphics.Sprite s)
        {
            Vector2 direction = Vector2.Zero;

            if ((int)s.Tag > 0)
            {
                s.Tag = (int)s.Tag - 1;
            }

            if ((int)s.Tag == 0)
            {
                direction = MathUtil.RandomCircularVector2(1f, 1f);

                if (MathUtil.RandomFloat() < 0.5f)
                {
                    direction = _currentMazeData.Player.Position - s.Position;
                }

                direction.Normalize();
            }

            return s.Position + direction;
        }

        private void NotifySkeletonMove(MiveNix.Graphics.Sprite s, int i, bool moved, Point p)
        {
            ((FrameSprite)s).Frame = _skeletonFrames[i];

            // The color is updated only when Tag is 0, the same case in which MoveSkeleton picks a
            // direction.
            if ((int)s.Tag == 0)
            {
                s.Color = GetVisibleColor(p.X, p.Y, Color.White);
            }
        }

        private static void NotifySkeletonMoved(MiveNix.Graphics.Sprite s, bool moved)
        {
        }

        private bool ShouldPlayerMove(float elapsed)
        {
            // Movement needs both a loaded level and an active touch drag set by OnTouchMove.
            return _isCurrentMazeLoaded && _shouldTryMove;
        }

        private Vector2 GetPlayerMoveTarget(MiveNix.Graphics.Sprite s)
        {
            return _moveTowards;
        }

        private void NotifyMoveMaze(MiveNix.Graphics.Sprite s, int i, bool moved, Point p)
        {
            ((FrameSprite)s).Frame = _playerFrames[i];

            s.Tag = i;

            if (moved)
            {
                // An actual step clears _currentHole, so IsAtHole turns false once the player
                // leaves the hole.
                _currentHole = null;
            }
        }

        #endregion
    }
}
