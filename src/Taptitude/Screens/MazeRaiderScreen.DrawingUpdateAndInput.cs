/*
 * Builds and refreshes the visible part of a maze level, runs the per-frame game logic, and turns
 * buttons and touches into player movement and slingshot shots. Each update, while the level is
 * running, counts down the time left and checks skeletons against the bullet and the player. It
 * then moves the camera onto the player and calls RedrawMaze. RedrawMaze rebuilds the floor, wall,
 * corner, hole, item and loot sprites only for cells near the camera, tinting each through a color
 * function that it also records. Input handlers share _moveTowards and _shouldTryMove to steer the
 * player, and _bullet holds the single live slingshot shot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
    /// <summary>
    /// A gameplay screen where the user guides a robot through a maze.
    /// </summary>
    public partial class MazeRaiderScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Redraws the maze based on the position of the main character.
        /// </summary>
        /// <param name="position">The position of the camera.</param>
        /// <param name="force">Whether or not to force the maze to redraw even if it is close to the position of the camera.</param>
        private void RedrawMaze(Vector2 position, bool force)
        {
            // Nothing is drawn until a maze is loaded, so _currentMazeData can be used freely
            // below.
            if (_isCurrentMazeLoaded)
            {
                // Rebuilding is skipped until the camera has moved more than one block from where
                // the last rebuild happened, unless the caller forces it. This keeps sprite churn
                // to roughly once per cell crossed.
                if (force || Math.Abs((position - _lastDrawLocation).Length()) > _sizeOfBlock)
                {
                    UpgradeInventoryService upgradeService = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                    _lastDrawLocation = position;
                    // Every sprite is cleared first, so the player and any skeletons are added
                    // back before the surrounding cells are rebuilt.
                    ClearSprites(false);
                    PlayerLayer.SpriteManager.Root.Children.Add(_currentMazeData.Player);
                    if (_currentMazeData.Skeletons != null)
                    {
                        for (int i = 0; i < _currentMazeData.Skeletons.Length; i++)
                        {
                            PlayerLayer.SpriteManager.Root.Children.Add(_currentMazeData.Skeletons[i]);
                        }
                    }
                    int minX, minY, maxX, maxY;
                    // Asks for the range of cell indices around the camera, using a reach of 400
                    // units plus one block. Max values are exclusive, as the loops below use "<".
                    GetIndexBounds(position, 400f + _sizeOfBlock, out minX, out minY, out maxX, out maxY);
                    BoundingRect myBounds = new BoundingRect();
                    FrameSprite next;
                    for (int x = minX; x < maxX; x++)
                    {
                        for (int y = minY; y < maxY; y++)
                        {
                            Point currRecord = new Point(x, y);
                            // Each cell gets a fresh list that is registered under its point and
                            // collects every sprite created for that cell in this pass.
                            List<Sprite> sprites = new List<Sprite>();
                            _pointSpriteLookup.Add(currRecord, sprites);
                            // Floors exist only for real cells, but walls and corners are also
                            // drawn for the extra column and row past the maze size, which close
                            // the east and south edges.
                            if (x < _currentMazeData.Maze.MazeSizeX && y < _currentMazeData.Maze.MazeSizeY)
                            {
                                // The floor tile fills the whole block and is centered in it. For
                                // example, with a 100-unit block, cell (1,2) spans (100,200) to
                                // (200,300), giving a center of (150,250).
                                myBounds.Min = new Vector2(_sizeOfBlock * x, _sizeOfBlock * y);
                                myBounds.Max = new Vector2(_sizeOfBlock * (x + 1), _sizeOfBlock * (y + 1));
                                next = GetFloorSprite();
                                next.Color = _floorColorAction(x, y);
                                next.Position = myBounds.Center;
                                next.Rotation = GetFloorRotation(x, y);
                                sprites.Add(next);
                                // Pairs the sprite with the function that colored it, so its color
                                // can be recomputed later from the same cell coordinates.
                                _colorActions.Add(next, _floorColorAction);
                                MazeBackgroundLayer.SpriteManager.Root.Children.Add(next);
                            }
                            if (_currentMazeData.Maze.HasNorthWall(x, y))
                            {
                                myBounds.Min = new Vector2(_widthOfLine / 2f + _sizeOfBlock * x, -(_widthOfLine / 2f) + _sizeOfBlock * y);
                                myBounds.Max = new Vector2(-(_widthOfLine / 2f) + _sizeOfBlock * (x + 1), _widthOfLine / 2f + _sizeOfBlock * y);
                                next = GetWallSprite();
                                next.Color = _wallColorAction(x, y);
                                next.Position = myBounds.Center;
                                next.Rotation = GetWallRotation(Maze.Direction.N);
                                sprites.Add(next);
                                _colorActions.Add(next, _wallColorAction);
                                MazeWallLayer.SpriteManager.Root.Children.Add(next);
                            }
                            if (_currentMazeData.Maze.HasWestWall(x, y))
                            {
                                // A west wall is the vertical counterpart along the cell's left
                                // edge, and GetWallRotation turns the same wall sprite a quarter
                                // turn to fit it.
                                myBounds.Min = new Vector2(-(_widthOfLine / 2f) + _sizeOfBlock * x, _widthOfLine / 2f + _sizeOfBlock * y);
                                myBounds.Max = new Vector2(_widthOfLine / 2f + _sizeOfBlock * x, -(_widthOfLine / 2f) + _sizeOfBlock * (y + 1));
                                next = GetWallSprite();
                                next.Color = _wallColorAction(x, y);
                                next.Position = myBounds.Center;
                                next.Rotation = GetWallRotation(Maze.Direction.W);
                                sprites.Add(next);
                                _colorActions.Add(next, _wallColorAction);
                                MazeWallLayer.SpriteManager.Root.Children.Add(next);
                            }
                            // The corner at the cell's top-left grid point is chosen by how many
                            // walls meet there and in which directions, from four-way down to
                            // straight pass-through pieces.
                            Maze.CornerState result = _currentMazeData.Maze.GetCornerState(x, y);
                            next = null;
                            if (result == Maze.CornerState.Quad)
                            {
                                next = GetQuadSprite();
                            }
                            else if (result == Maze.CornerState.TripleN ||
                                     result == Maze.CornerState.TripleS ||
                                     result == Maze.CornerState.TripleE ||
                                     result == Maze.CornerState.TripleW)
                            {
                                next = GetTripleSprite();
                            }
                            else if (result == Maze.CornerState.DoubleNE ||
                                     result == Maze.CornerState.DoubleNW ||
                                     result == Maze.CornerState.DoubleSE ||
                                     result == Maze.CornerState.DoubleSW)
                            {
                                next = GetAngleSprite();
                            }
                            else if (result == Maze.CornerState.StraightNS ||
                                     result == Maze.CornerState.StraightWE)
                            {
                                next = GetWallSprite();
                            }
                            else
                            {
                                // Any state not matched above, including the dead-end states, uses
                                // the end-cap sprite.
                                next = GetEndSprite();
                            }
                            if (next != null)
                            {
                                // The corner piece is a line-width square centered exactly on the
                                // grid point (x * block, y * block).
                                myBounds.Min = new Vector2(-(_widthOfLine / 2f) + _sizeOfBlock * x, -(_widthOfLine / 2f) + _sizeOfBlock * y);
                                myBounds.Max = new Vector2(_widthOfLine / 2f + _sizeOfBlock * x, _widthOfLine / 2f + _sizeOfBlock * y);
                                next.Color = _wallColorAction(x, y);
                                next.Position = myBounds.Center;
                                next.Rotation = GetCornerRotation(result);
                                sprites.Add(next);
                                _colorActions.Add(next, _wallColorAction);
                                MazeWallLayer.SpriteManager.Root.Children.Add(next);
                            }
                            if (_currentMazeData.Holes != null)
                            {
                                // Holes are looked up by cell point, so only cells listed in Holes
                                // get a hole sprite.
                                if (_currentMazeData.Holes.ContainsKey(currRecord))
                                {
                                    next = GetHoleSprite();
                                    next.Color = _holeColorAction(x, y);
                                    next.Position = GetPosition(x, y, true);
                                    sprites.Add(next);
                                    _colorActions.Add(next, _holeColorAction);
                                    MazeWallLayer.SpriteManager.Root.Children.Add(next);
                                }
                            }
                            // An item is shown only if the cell holds one and the maze data says
                            // it has not yet been collected.
                            if (_currentMazeData.AttributeMap[x, y].Item != null && !_currentMazeData.HasItem(_currentMazeData.AttributeMap[x, y].Item))
                            {
                                ItemData item = _currentMazeData.AttributeMap[x, y].Item;
                                next = GetItemSprite(item.Icon);
                                next.Color = _itemColorAction(x, y);
                                next.Position = GetPosition(x, y, true);
                                sprites.Add(next);
                                _colorActions.Add(next, _itemColorAction);
                                MazeWallLayer.SpriteManager.Root.Children.Add(next);
                            }
                            // Loot is identified by name. The fixed names map to their loot types,
                            // and each new loot object is also recorded in _loot under the cell
                            // point.
                            if (_currentMazeData.AttributeMap[x, y].Loot == "clock")
                            {
                                TimerLoot loot = new TimerLoot(this, MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                            else if (_currentMazeData.AttributeMap[x, y].Loot == "coin")
                            {
                                // Coins get an extra random value between 0 and 0.2 passed to the
                                // coin loot.
                                CoinLoot loot = new CoinLoot(this, MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true), MathUtil.RandomFloat(0f, 0.2f));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                            else if (_currentMazeData.AttributeMap[x, y].Loot == "dollar")
                            {
                                DollarLoot loot = new DollarLoot(this, MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                            else if (_currentMazeData.AttributeMap[x, y].Loot == "dollarstack")
                            {
                                DollarStackLoot loot = new DollarStackLoot(this, MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                            else if (_currentMazeData.AttributeMap[x, y].Loot == "diamond")
                            {
                                DiamondLoot loot = new DiamondLoot(this, MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                            else if (_currentMazeData.AttributeMap[x, y].Loot is string)
                            {
                                string upgradeName = _currentMazeData.AttributeMap[x, y].Loot;
                                if (!_upgradeCache.ContainsKey(upgradeName))
                                {
                                    // The upgrade list is searched only once per name and the
                                    // result is cached. A name that matches no upgrade is cached
                                    // as null and passed on to the loot as is.
                                    Upgrade upgrade = upgradeService.Upgrades.Where(u => u.SerializeName == upgradeName).FirstOrDefault();
                                    _upgradeCache.Add(upgradeName, upgrade);
                                }
                                UpgradeLoot loot = new UpgradeLoot(this, _upgradeCache[upgradeName], MazeWallLayer.SpriteManager.Root, GetPosition(x, y, true));
                                loot.Sprite.Color = _defaultColorAction(x, y);
                                sprites.Add(loot.Sprite);
                                _colorActions.Add(loot.Sprite, _defaultColorAction);
                                _loot.Add(currRecord, loot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the color to be displayed when rendering the specified maze location.
        /// </summary>
        /// <param name="x">The column number of the maze location.</param>
        /// <param name="y">The row number of the maze location.</param>
        /// <param name="existingColor">The color currently at the specified maze location.</param>
        /// <returns>The color to be rendered at the specified maze location.</returns>
        public Color GetVisibleColor(int x, int y, Color existingColor)
        {
            // Black is returned while no maze is loaded, so everything appears unlit.
            Color result = Color.Black;
            if (_isCurrentMazeLoaded)
            {
                result = GetVisibleColor(_currentMazeData, x, y, existingColor);
            }
            return result;
        }

        /// <summary>
        /// Gets the color to be displayed when rendering the specified maze location.
        /// </summary>
        /// <param name="data">The maze data whos color is being requested.</param>
        /// <param name="x">The column number of the maze location.</param>
        /// <param name="y">The row number of the maze location.</param>
        /// <param name="existingColor">The color currently at the specified maze location.</param>
        /// <returns>The color to be rendered at the specified maze location.</returns>
        public Color GetVisibleColor(MazeLevelData data, int x, int y, Color existingColor)
        {
            // Alpha 0 leaves the result fully black. This applies to any coordinate outside the
            // walled grid of a dark maze.
            float alpha = 0f;
            if (!data.IsDark)
            {
                // Mazes that are not dark show every location at its full existing color.
                alpha = 1f;
            }
            else if (x >= 0 && y >= 0 &&
                x < data.Maze.MazeSizeWithWallsX && y < data.Maze.MazeSizeWithWallsY)
            {
                // Coordinates in the extra wall column or row are clamped to the last real cell,
                // because AttributeMap is indexed by cell. A wall on the east edge therefore takes
                // the visibility of the cell beside it.
                if (x == data.Maze.MazeSizeX) x--;
                if (y == data.Maze.MazeSizeY) y--;
                alpha = data.AttributeMap[x, y].Visibility;
            }
            // Visibility blends from black toward the existing color. For example, a visibility of
            // 0.25 gives a color a quarter of the way from black to the existing one.
            return Color.Lerp(Color.Black, existingColor, alpha);
        }

        /// <summary>
        /// Gets the color displayed when rendering the specified maze location.
        /// </summary>
        /// <param name="x">The column number of the maze location.</param>
        /// <param name="y">The row number of the maze location.</param>
        /// <returns>The color to be rendered at the specified maze location.</returns>
        public Color GetFloorColor(int x, int y)
        {
            // Transparent is returned while no maze is loaded. Otherwise the level's base floor
            // color is tinted by nearby painted points.
            Color result = Color.Transparent;
            if (_isCurrentMazeLoaded)
            {
                result = _currentMazeData.FloorColor;
                Vector2 position = GetPosition(x, y, false);
                if (_currentMazeData.PaintedPoints != null)
                {
                    // Each painted point tints cells within Radius blocks of it, and later points
                    // blend over the result of earlier ones.
                    for (int i = 0; i < _currentMazeData.PaintedPoints.Count; i++)
                    {
                        float distance = (float)Math.Abs((GetPosition(_currentMazeData.PaintedPoints[i].Position.X, _currentMazeData.PaintedPoints[i].Position.Y, false) - position).Length());
                        float max = _currentMazeData.PaintedPoints[i].Radius * _sizeOfBlock;
                        if (distance < max)
                        {
                            // At distance 0 the painted color is used fully, and it fades to the
                            // current color at the edge of the radius. With radius 2 and block
                            // 100, max is 200, so a cell 50 units away is lerped with amount 0.25,
                            // mostly the painted color.
                            result = Color.Lerp(_currentMazeData.PaintedPoints[i].Color, result, distance / max);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the rotation to be applied to the floor sprite of the specified maze location.
        /// </summary>
        /// <param name="x">The column number of the maze location.</param>
        /// <param name="y">The row number of the maze location.</param>
        /// <returns>The rotation to be applied to the floor sprite of the specified maze location.</returns>
        public float GetFloorRotation(int x, int y)
        {
            // Rotates each floor tile by a number of quarter turns equal to x times y, which
            // varies how repeated tiles face. For example, cell (3,2) gets 6 quarter turns, which
            // is the same as a half turn.
            return MathHelper.Pi / 2 * (x * y);
        }

        /// <summary>
        /// Gets the rotation to be applied to the wall sprite of the specified maze location.
        /// </summary>
        /// <param name="direction">The compass direction of the wall.</param>
        /// <returns>The rotation to be applied to the wall sprite of the specified maze location.</returns>
        public float GetWallRotation(Maze.Direction direction)
        {
            // The wall sprite is horizontal by default and suits north walls. Only west walls,
            // which are vertical, get a quarter turn.
            float rotation = 0f;
            if (direction == Maze.Direction.W)
            {
                rotation = MathHelper.Pi / 2;
            }
            return rotation;
        }

        /// <summary>
        /// Gets the rotation to be applied to the corner sprite of the specified maze location.
        /// </summary>
        /// <param name="cornerState">The corner state in which the corner is in.</param>
        /// <returns>The rotation to be applied to the corner sprite of the specified maze location.</returns>
        public float GetCornerRotation(Maze.CornerState cornerState)
        {
            // Each corner sprite is drawn in one base orientation and turned to match the state.
            // States not listed, such as Quad, StraightWE, DoubleSE and TripleE, keep rotation
            // zero.
            float rotation = 0f;
            if (cornerState == Maze.CornerState.StraightNS)
            {
                rotation = MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.DoubleNE)
            {
                rotation = -MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.DoubleSW)
            {
                rotation = MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.DoubleNW)
            {
                rotation = MathHelper.Pi;
            }
            else if (cornerState == Maze.CornerState.TripleN)
            {
                rotation = -MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.TripleS)
            {
                rotation = MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.TripleW)
            {
                rotation = MathHelper.Pi;
            }
            else if (cornerState == Maze.CornerState.EndN)
            {
                rotation = MathHelper.Pi / 2;
            }
            else if (cornerState == Maze.CornerState.EndE)
            {
                rotation = MathHelper.Pi;
            }
            else if (cornerState == Maze.CornerState.EndS)
            {
                rotation = -MathHelper.Pi / 2;
            }
            return rotation;
        }

        /// <summary>
        /// Updates the current logic state of the screen.
        /// </summary>
        /// <param name="time">The timing used by the game engine.</param>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);
            // Game logic runs only while the level is neither paused nor complete. A completed
            // level only spawns celebration particles.
            if (!IsPaused && !IsComplete)
            {
                _elapsedTime += (float)time.ElapsedGameTime.TotalSeconds;
                if (_isCurrentMazeLoaded)
                {
                    // _lastHitTime grows every frame so HitTestSkeletons can apply its one-second
                    // grace period after a hit.
                    _lastHitTime += time.ElapsedGameTime;
                    _timeLeft -= time.ElapsedGameTime;

                    // Skeleton hits are applied before the time text is refreshed, so a 15-second
                    // penalty shows in the same frame.
                    HitTestSkeletons();
                    // The displayed time is clamped at zero so it never shows a negative
                    // countdown.
                    ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _timeLeft.TotalMilliseconds));
                    if (_timeLeft <= TimeSpan.Zero)
                    {
                        // Running out of time ends the level, but the rest of this frame's camera
                        // and redraw work still runs.
                        OnLevelComplete();
                    }

                    _camera.Position = _currentMazeData.Player.Position;
                    // The camera tracks the player, and a pending forced redraw is used once and
                    // then cleared so later frames fall back to the one-block movement check.
                    RedrawMaze(_camera.Position, _forceRedrawOnce);
                    if (_forceRedrawOnce)
                    {
                        _forceRedrawOnce = false;
                    }
                    // Visibility is updated after the redraw so it covers the sprites just
                    // created.
                    SetVisibility(_camera.Position, time);
                }
            }
            else if (IsComplete)
            {
                // Five particles are added per update at random points in a 480 by 800 area for as
                // long as the level stays complete.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(TextLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480f, 800f)), Theme.ParticleColor);
                }
            }
            // Touch begin and end records are cleared at the end of every update, whatever the
            // state, so each lasts for one frame only.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        /// <summary>
        /// Handles two kinds of contact for each skeleton: the slingshot bullet stunning it, and it
        /// hurting the player. Only skeletons whose Tag is 0 take part in either check.
        /// </summary>
        private void HitTestSkeletons()
        {
            StatsService statsService = ServiceCache<StatsService>.Get(TaptitudeGame);
            if (_currentMazeData.Skeletons != null && _currentMazeData.Skeletons.Length > 0)
            {
                for (int i = 0; i < _currentMazeData.Skeletons.Length; i++)
                {
                    FrameSprite sprite = _currentMazeData.Skeletons[i];
                    // The bullet hits when within three bullet radii of the skeleton. Since the
                    // bullet radius is a quarter of the line width, that is three quarters of a
                    // line width.
                    if (_bullet != null && (int)sprite.Tag == 0)
                    {
                        Vector2 delta = _bullet.Position - sprite.Position;
                        float distance = (float)Math.Abs(delta.Length());
                        if (distance < _bullet.Radius * 3)
                        {
                            // A stunned skeleton gets Tag 4, is faded 60% toward transparent, and
                            // awards 10 points. The bullet is removed, so one shot stuns at most
                            // one skeleton.
                            sprite.Tag = 4;
                            sprite.Color = Color.Lerp(sprite.Color, Color.Transparent, 0.6f);
                            PlayerLayer.SpriteManager.Root.Children.Remove(_bullet);
                            _bullet = null;
                            AddPoints(10, sprite.Position);
                            statsService.AddStatValue("Maze_SkeletonsStunned", 1);
                        }
                    }
                    // A skeleton stunned just above now has Tag 4, so it cannot also hurt the
                    // player in this frame.
                    if ((int)sprite.Tag == 0 && _lastHitTime.TotalSeconds > 1)
                    {
                        float distance = (float)Math.Abs((_currentMazeData.Player.Position - _currentMazeData.Skeletons[i].Position).Length());
                        // Contact means being closer than half a line width. The player then loses
                        // 15 seconds, and the timer reset blocks further hits, from this or any
                        // other skeleton, for the next second.
                        if (distance < _widthOfLine / 2)
                        {
                            _lastHitTime = TimeSpan.Zero;
                            _timeLeft -= TimeSpan.FromSeconds(15);
                            FlashScreen();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flashes the screen red due to the player being hit by a skeleton.
        /// </summary>
        private void FlashScreen()
        {
            // The rectangle is 500 by 1000 centered at (240,400), so it covers a 480 by 800 view
            // with a margin. It is drawn as a 30% blend toward red.
            RectangleSprite flashSprite = new RectangleSprite()
            {
                Position = new Vector2(240, 400),
                Width = 500,
                Height = 1000,
                Color = Color.Lerp(Color.Transparent, Color.Red, 0.3f)
            };
            OverlayLayer.SpriteManager.Root.Children.Add(flashSprite);
            // A 0.1-second timer takes the overlay away again, so each hit gives a brief flash.
            new Timer(ClockManager, 0.1f, true, (s, e) =>
                {
                    OverlayLayer.SpriteManager.Root.Children.Remove(flashSprite);
                });
        }

        #region Screen

        /// <summary>
        /// Gets whether or not this screen supports physics.
        /// </summary>
        public override bool IsPhysicsEnabled { get { return false; } }

        /// <summary>
        /// Gets the position in screen space where the time sprite is located.
        /// </summary>
        public override Vector2 TimePositionInCameraSpace
        {
            get
            {
                Vector2 position = base.TimePositionInCameraSpace;
                if (_isCurrentMazeLoaded && _currentMazeData.Player != null)
                {
                    // With a player present, the time position is anchored at the player plus
                    // (240,-400). Otherwise the base position is kept.
                    position = _currentMazeData.Player.Position + new Vector2(240, -400);
                }
                return position;
            }
        }

        /// <summary>
        /// Gets the position in screen space where the coin sprite is located.
        /// </summary>
        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                Vector2 position = base.CoinPositionInCameraSpace;
                if (_isCurrentMazeLoaded && _currentMazeData.Player != null)
                {
                    // Uses the same player-relative offset as TimePositionInCameraSpace.
                    position = _currentMazeData.Player.Position + new Vector2(240, -400);
                }
                return position;
            }
        }

        /// <summary>
        /// Called when the phone device is deactivated.
        /// </summary>
        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();
            // Every touch record is dropped on deactivation so no touch stays held or
            // half-finished when the game resumes.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }

        /// <summary>
        /// Gets whether or not the custom asynchronous load sequence is complete.
        /// (All custom on demand contents have been processed.)
        /// </summary>
        public override bool IsCustomAsyncLoadComplete { get { return base.IsCustomAsyncLoadComplete; } }

        /// <summary>
        /// Called when the loading sequence is complete.
        /// </summary>
        public override void OnLoadComplete()
        {
            base.OnLoadComplete();
            IsScoreEnabled = true;
            ScoreSprite.Position = ScoreSprite.Position;
        }

        /// <summary>
        /// Resets and generates new upgrades.
        /// </summary>
        /// <param name="inventory">The inventory service to query for the user's upgrade status.</param>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        /// <summary>
        /// Called when the player has selected an upgrade to use during the level.
        /// </summary>
        /// <param name="upgrade">The upgrade that was selected by the player.</param>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);
            // Only the slingshot is handled here, and the upgrade HUD is told about it only when a
            // shot was actually fired.
            if (_isCurrentMazeLoaded && upgrade.SerializeName == "Slingshot" && TryShootSlingshot())
            {
                UpgradeHud.OnUpgradeSelected(upgrade);
            }
        }

        /// <summary>
        /// Fires a bullet only if none is in flight and one slingshot use can be consumed for this
        /// level. It returns true whenever the bullet was created, even if no skeleton is targeted.
        /// </summary>
        private bool TryShootSlingshot()
        {
            bool result = false;
            UpgradeInventoryService upgradeService = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            if (_bullet == null && upgradeService.TryConsume("Slingshot", LevelDescriptor.ID, 1))
            {
                result = true;
                // The bullet starts at the player and copies the player's Tag, which it keeps
                // unless a target is found below.
                _bullet = new CircleSprite()
                {
                    Radius = _widthOfLine / 4,
                    Position = _currentMazeData.Player.Position,
                    Color = Color.Gray,
                    StrokeColor = Color.Black,
                    StrokeThickness = 1,
                    Tag = _currentMazeData.Player.Tag
                };
                PlayerLayer.SpriteManager.Root.Children.Add(_bullet);
                if (_currentMazeData.Skeletons != null && _currentMazeData.Skeletons.Length > 0)
                {
                    Point currentIndex = new Point();
                    Point skeletonIndex = new Point();
                    currentIndex = GetIndex(_currentMazeData.Player.Position);
                    FrameSprite closest = null;
                    // Only skeletons within 400 units can be targeted, and the nearest one wins.
                    double closestDistance = 400;
                    for (int i = 0; i < _currentMazeData.Skeletons.Length; i++)
                    {
                        FrameSprite sprite = _currentMazeData.Skeletons[i];
                        float distance = (float)Math.Abs((_currentMazeData.Player.Position - sprite.Position).Length());
                        Point index = GetIndex(sprite.Position);
                        // A skeleton qualifies only if it shares the player's cell row or column,
                        // so the shot travels along a straight line of cells.
                        if (currentIndex.X == index.X || currentIndex.Y == index.Y)
                        {
                            if (distance < closestDistance)
                            {
                                closest = sprite;
                                closestDistance = distance;
                                skeletonIndex = index;
                            }
                        }
                    }
                    if (closest != null)
                    {
                        // The bullet's Tag is set from the cell offset to the target. For example,
                        // a player at cell (3,5) and a skeleton at (3,2) give the offset (0,-3).
                        _bullet.Tag = GetDirectionFromPoint(new Point(skeletonIndex.X - currentIndex.X, skeletonIndex.Y - currentIndex.Y));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called when a loot has been collected by the player during the level.
        /// </summary>
        /// <param name="loot">The loot that the player has collected.</param>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            // Rewards are ignored once the level is complete. Coins, dollars, dollar stacks and
            // diamonds add 1, 5, 25 and 100 bonus coins.
            if (!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    BonusCoins += 1;
                }
                else if (loot is DollarLoot)
                {
                    BonusCoins += 5;
                }
                else if (loot is DollarStackLoot)
                {
                    BonusCoins += 25;
                }
                else if (loot is DiamondLoot)
                {
                    BonusCoins += 100;
                }
                else if (loot is TimerLoot)
                {
                    // A clock adds back exactly the 15 seconds that a skeleton hit removes.
                    _timeLeft += TimeSpan.FromSeconds(15);
                }
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        /// <summary>
        /// Called when the state of the screen has changed to Activated.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Starts the screen's main operation sequence every time the screen is activated.
            ExecuteSequence(MainOperationSequence());
        }

        /// <summary>
        /// Redraws the scene.
        /// </summary>
        /// <param name="time">The timing used by the game engine.</param>
        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }
        #endregion

        /// <summary>
        /// Updates the score.
        /// </summary>
        public override void UpdateScore()
        {
            // Publishes the internally kept _score through the base Score property.
            Score = _score;
        }

        #region Input
        private Vector2 GetTranslatedTouch(Vector2 screenSpace)
        {
            // Inverting the camera transform maps a screen-space point into maze world space, so
            // touches can be compared with the player's position.
            Matrix previousMatrix = Matrix.Invert(_camera.Transform);
            return Vector2.Transform(screenSpace, previousMatrix);
        }

        /// <summary>
        /// Called when the user has performed an action.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnBeginAction(object sender, ActionEventArgs e)
        {
            base.OnBeginAction(sender, e);

            // Action "A" fires the slingshot instead of moving.
            if (e.Action.Name == "A")
            {
                TryShootSlingshot();
            }
            else
            {
                // Removing before adding keeps each held action listed once, with the most recent
                // one last.
                _inputActions.Remove(e.Action.Name);
                _inputActions.Add(e.Action.Name);
                DoMoveAction(sender, e.Action.Name);
            }
        }

        /// <summary>
        /// Called when the user has repeated an action.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnRepeatAction(object sender, ActionEventArgs e)
        {
            base.OnRepeatAction(sender, e);
            if (_inputActions.Count > 0)
            {
                // Repeats follow the most recently pressed action still held. For example, if Left
                // is held, Up is pressed and then released, repeats go back to Left.
                DoMoveAction(sender, _inputActions[_inputActions.Count - 1]);
            }
        }

        /// <summary>
        /// Called when the user ends an action.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnEndAction(object sender, ActionEventArgs e)
        {
            base.OnEndAction(sender, e);
            _inputActions.Remove(e.Action.Name);
            // Movement stops only after every held action has been released.
            if (_inputActions.Count == 0)
            {
                _shouldTryMove = false;
            }
        }

        private void DoMoveAction(object sender, string action)
        {
            if (!IsPaused && !IsComplete && _isCurrentMazeLoaded)
            {
                if (action == "DPadLeft")
                {
                    // Each direction aims at a point float.MaxValue away along one axis, so the
                    // player keeps heading that way. Up subtracts Y because screen Y grows
                    // downward.
                    _moveTowards = _currentMazeData.Player.Position - (Vector2.UnitX * float.MaxValue);
                    _shouldTryMove = true;
                }
                else if (action == "DPadRight")
                {
                    _moveTowards = _currentMazeData.Player.Position + (Vector2.UnitX * float.MaxValue);
                    _shouldTryMove = true;
                }
                else if (action == "DPadUp")
                {
                    _moveTowards = _currentMazeData.Player.Position - (Vector2.UnitY * float.MaxValue);
                    _shouldTryMove = true;
                }
                else if (action == "DPadDown")
                {
                    _moveTowards = _currentMazeData.Player.Position + (Vector2.UnitY * float.MaxValue);
                    _shouldTryMove = true;
                }
            }
        }

        /// <summary>
        /// Called when the user touches the screen.
        /// </summary>
        /// <param name="id">The identifier of the touch.</param>
        /// <param name="position">The position of the touch.</param>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);
            // A touch that the upgrade HUD already consumed does not move the player.
            if (!IsPaused && !IsComplete && !UpgradeHudHandledInput)
            {
                _shouldTryMove = true;
                // The move target is in world space, while the begin and current-location records
                // keep the raw screen position under the touch id.
                _moveTowards = GetTranslatedTouch(position);
                _touchBegins[id] = position;
                _touchLocations[id] = position;
            }
            // The HUD flag is reset after every touch, so it suppresses only the touch it was
            // raised for.
            UpgradeHudHandledInput = false;
        }
        #endregion
    }
}
