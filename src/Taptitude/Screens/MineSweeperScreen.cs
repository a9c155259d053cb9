/*
 * Runs a Minesweeper level on a 20 by 24 grid of tappable cells, with cell sprites and bomb,
 * revealed and flag state kept in parallel arrays indexed [col, row]. A tap is mapped through the
 * inverse camera transform to a cell, stored in _hitCol/_hitRow, and handed to HitSquare, which
 * toggles a flag, reveals a square (flood-filling through empty ones) or runs the pro tap on an
 * already revealed square. Bombs are placed only on the first reveal, so the opening tap never
 * hits one. A win or loss goes through OnLevelComplete, which marks the board and saves a best
 * score per difficulty, while UpdateScore turns the elapsed time into the score. Drag, pinch and
 * the Zoom button move one overlay camera between its starting view and a 2x zoom.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using MiveNix;
using Taptitude.Stats;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Input.Touch;
#endregion

namespace Taptitude.Screens
{
    public class MineSweeperScreen : TaptitudeGameScreen
    {
        SpriteFont _spriteFont;
        /// <summary>
        /// _cells, _bombs, _hitSquares and _flags are all sized [_width, _height] in LoadLevel and
        /// indexed [col, row]; a null entry in _flags means the square has no flag.
        /// </summary>
        TaptitudeRectangleSprite[,] _cells;
        bool[,] _bombs;
        FrameSprite[,] _flags;
        Frame _bombFrame;
        Frame _flagFrame;

        /// <summary>
        /// Stays false until the first reveal tap, which places the bombs; flag taps made before
        /// that do not generate the board.
        /// </summary>
        bool _isBoardGenerated = false;
        /// <summary>
        /// Set when a bomb is revealed with loseOnBomb true; OnLevelComplete and UpdateScore read
        /// it to show the bombs, skip saving the stat and force a score of zero.
        /// </summary>
        bool _lost;

        #region Tap Logic

        bool _isFlagMode = false;
        /// <summary>
        /// A value of -1 means no pending tap; OnTap sets both before calling HitSquare, and
        /// ClearBoardTap resets them afterwards.
        /// </summary>
        int _hitCol = -1, _hitRow = -1;
        bool[,] _hitSquares;
        /// <summary>
        /// Counts placed flags, not correctly flagged bombs; it is shown against Difficulty as
        /// flags/bombs in _bombsLeftSprite.
        /// </summary>
        int _flagCount = 0;

        TextSprite _bombsLeftSprite;
        #endregion Tap Logic

        #region Camera/Zoom

        #region Camera

        CameraManager _cameraManager;
        BasicCamera _camera;
        Vector2 _startZoom, _startPos;
        /// <summary>
        /// Records the target of the last ZoomIn or ZoomOut call so the Zoom button can toggle
        /// between them.
        /// </summary>
        bool zoomedOut = true;
        float _fontScale, _iconScale;

        #endregion Camera

        #endregion Camera/Zoom


        #region Level Settings

        /// <summary>
        /// Board size in cells, 480 in all; LoadLevel derives cell width, font scale and icon scale
        /// from _width. The three difficulty constants are bomb counts out of those 480 cells.
        /// </summary>
        int _width = 20, _height = 24;
        private const int EasyDifficulty = 60;
        private const int MediumDifficulty = 75;
        private const int HardDifficulty = 99;

        int _scoreMultiplier = 1;
        TimeSpan _timeToSolve = TimeSpan.Zero;
        string _font = "Fonts\\Menu";

        #endregion Level Settings

        float _blockWidth;
        public ScreenLayer _boardLayer, _boardBackgroundLayer;
        Vector2 _start;

        ToggleButton _flagButton;
        GameButton _zoomButton;

        /// <summary>
        /// The score counts down from this cap: each second spent solving costs one point before
        /// the multiplier is applied.
        /// </summary>
        TimeSpan _maxTime = TimeSpan.FromMinutes(60);
        float _minScore = 100.0f;
        Vector2 _finalZoom = new Vector2(2f, 2f);

        TimeSpan _tapDelayCheck = TimeSpan.FromSeconds(.1f);

        /// <summary>
        /// Indexed by neighbouring bomb count, 1 through 8; entry 0 is never read because a square
        /// with no neighbouring bombs shows no number.
        /// </summary>
        Color[] _textColors = new Color[]
        {
            Color.Black,
            Color.LightGreen,
            Color.Blue,
            Color.Yellow,
            Color.Orange,
            Color.Red,
            Color.Purple,
            Color.Turquoise,
            Color.Black
        };

        /// <summary>
        /// Column and row offsets of the eight neighbours; every loop over them bounds-checks the
        /// result against _width and _height.
        /// </summary>
        Point[] _nearSquares = new Point[]
        {
            new Point(-1,-1),
            new Point(-1,0),
            new Point(-1,1),
            new Point(0,-1),
            new Point(0,1),
            new Point(1,-1),
            new Point(1,0),
            new Point(1,1),
        };

        public int Difficulty { get; set; }

        public MineSweeperScreen(ScreenManager manager, Taptitude.Descriptors.LevelDescriptor level)
            : base(manager, level)
        {
            // Places the upgrade HUD at bottom centre, then applies the currently owned upgrades
            // through ResetUpgrades.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            UpgradeHud.HorizontalAlignment = HorizontalAlignment.Center;
            UpgradeHud.Orientation = Orientation.Vertical;

            var inventory = ServiceCache<Upgrades.UpgradeInventoryService>.Get(TaptitudeGame);
            ResetUpgrades(inventory);
        }

        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // Easy is the default. MediumMode is checked first, so if both mode upgrades are
            // enabled, Medium applies. The _minScore set here is the floor used by UpdateScore and
            // replaces the field's initial 100.
            Difficulty = EasyDifficulty;
            _minScore = 0;
            if (EnabledUpgrades.ContainsKey("MediumMode"))
            {
                Difficulty = MediumDifficulty;
                _minScore = 1200;
            }
            else if (EnabledUpgrades.ContainsKey("HardMode"))
            {
                Difficulty = HardDifficulty;
                _minScore = 2500;
            }
        }

        protected override void OnUpgradeSelected(Upgrades.Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Flips the pinch bit rather than setting it, so this relies on OnDeactivated flipping
            // it back; the two calls must stay paired.
            TouchPanel.EnabledGestures ^= GestureType.Pinch;

            // The elapsed-time text that UpdateScore writes into ReasonText appears where the
            // score sprite sits.
            ReasonText.Position = ScoreSprite.Position;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            TouchPanel.EnabledGestures ^= GestureType.Pinch;
        }

        void ZoomOut()
        {
            // Returns to the zoom and position captured in LoadLevel, using speed values of .4
            // against .2 in ZoomIn.
            _camera.DesiredZoom = _startZoom;
            _camera.DesiredPosition = _startPos;
            _camera.Speed = .4f;
            _camera.ZoomSpeed = .4f;
            zoomedOut = true;
        }

        void ZoomIn(Vector2 position)
        {
            // Targets 2x zoom with the camera aimed at the given point; SetDragPosition pans only
            // while DesiredZoom equals this value.
            _camera.DesiredZoom = _finalZoom;
            _camera.DesiredPosition = position;
            _camera.Speed = .2f;
            _camera.ZoomSpeed = .2f;
            zoomedOut = false;
        }

        void SetDragPosition(Vector2 delta)
        {
            // Panning happens only when the target zoom is exactly _finalZoom, so drags do nothing
            // while zoomed out or once ZoomOut has started.
            if (_camera.DesiredZoom == _finalZoom)
            {
                var inverseTransform = Matrix.Invert(_camera.Transform);
                Vector2.Transform(delta, inverseTransform);
                // Moves the camera opposite the finger and divides by the zoom so the board
                // follows the finger: at 2x, a 10-pixel drag to the right shifts the camera by -5
                // in X.
                var translate = -(delta / _camera.DesiredZoom);

                // Movement further toward a limit is dropped once the camera reaches X 0 or 480,
                // or Y 100 or 700; movement back toward the board is still allowed.
                if (_camera.Position.X <= 0 && translate.X < 0)
                    translate.X = 0;
                else if (_camera.Position.X >= 480 && translate.X > 0)
                    translate.X = 0;


                if (_camera.Position.Y <= 100 && translate.Y < 0)
                    translate.Y = 0;
                else if (_camera.Position.Y >= 700 && translate.Y > 0)
                    translate.Y = 0;

                _camera.Position = _camera.Position + translate;
            }
        }

        protected override void OnFreeDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnFreeDrag(position, delta, timeStamp);

            // All three drag directions feed the same pan logic, and each is ignored once the
            // level is complete or paused.
            if (!IsComplete && !IsPaused)
            {
                SetDragPosition(delta);
            }
        }

        protected override void OnHorizontalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnHorizontalDrag(position, delta, timeStamp);

            if (!IsComplete && !IsPaused)
            {
                SetDragPosition(delta);
            }
        }

        protected override void OnVerticalDrag(Vector2 position, Vector2 delta, TimeSpan timeStamp)
        {
            base.OnVerticalDrag(position, delta, timeStamp);

            if (!IsComplete && !IsPaused)
            {
                SetDragPosition(delta);
            }
        }

        protected override void OnPinch(Vector2 position, Vector2 position2, Vector2 delta, Vector2 delta2, TimeSpan timeStamp)
        {
            base.OnPinch(position, position2, delta, delta2, timeStamp);

            if (!IsComplete && !IsPaused)
            {
                // Ignores pinches where neither finger moved more than 10 pixels in this event. It
                // then compares finger spacing before and after the deltas: fingers moving from
                // 200 apart to 150 apart zoom out, and spreading fingers zoom in at their
                // midpoint.
                if (delta.Length() > 10 || delta2.Length() > 10)
                {
                    float fingerDistance = (position - position2).Length();
                    float newFingerDistance = (position + delta - (position2 + delta2)).Length();

                    if (fingerDistance > newFingerDistance)
                    {
                        ZoomOut();
                    }
                    else
                    {
                        ZoomIn((position + position2) / 2);
                    }
                }
            }
        }

        protected override void OnTap(Vector2 position, TimeSpan timeStamp)
        {
            base.OnTap(position, timeStamp);

            if (!IsComplete && !IsPaused)
            {
                // The button area is the bottom-right corner of the 480x800 screen, as wide as the
                // wider button and as tall as both buttons stacked; two 85x85 buttons give
                // (395,630) to (480,800). Taps there go to the buttons, not the board.
                var buttonRect = new BoundingRect(new Vector2(480, 800) - new Vector2(Math.Max(_flagButton.Width, _zoomButton.Width), _flagButton.Height + _zoomButton.Height), new Vector2(480, 800));

                if (!BoundingRect.ContainsPoint(buttonRect, position))
                {

                    // Inverting the camera transform turns the screen tap into board coordinates,
                    // so hit testing works at any zoom and pan.
                    var inverseTransform = Matrix.Invert(_camera.Transform);
                    var translate = Vector2.Transform(position, inverseTransform);

                    var hitSprite = _boardBackgroundLayer.SpriteManager.Root.HitTestPoint(translate);

                    if (hitSprite != null)
                    {
                        // A linear search turns the hit sprite back into its column and row.
                        // ClearBoardTap runs right after HitSquare so a later tap never sees a
                        // stale cell.
                        for (int col = 0; col < _width; col++)
                        {
                            for (int row = 0; row < _height; row++)
                            {
                                if (_cells[col, row] == hitSprite)
                                {
                                    _hitCol = col;
                                    _hitRow = row;

                                    HitSquare();
                                    ClearBoardTap();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a flag sprite at the cell's position in the board layer, or removes the existing
        /// one, keeping _flagCount and the counter text in step with _flags.
        /// </summary>
        void ToggleFlagSquare(int col, int row)
        {
            if (_flags[col, row] == null)
            {
                var flag = new FrameSprite(_flagFrame)
                {
                    Position = _cells[col, row].Position,
                    Scale = new Vector2(_iconScale, _iconScale),
                };

                _flagCount++;
                _flags[col, row] = flag;
                _boardLayer.SpriteManager.Root.Children.Add(_flags[col, row]);
            }
            else
            {
                _flagCount--;
                _boardLayer.SpriteManager.Root.Children.Remove(_flags[col, row]);
                _flags[col, row] = null;
            }

            _bombsLeftSprite.Text = _flagCount.ToString() + "/" + Difficulty.ToString();
        }

        /// <summary>
        /// Counts real bombs and placed flags among the neighbours; when they match, every
        /// unflagged neighbour is revealed with loseOnBomb true. Only the counts are compared, not
        /// positions: with 2 bombs nearby and 2 flags, one of them on a safe square, the unflagged
        /// bomb is revealed and the game is lost.
        /// </summary>
        void TryProTap(int col, int row)
        {
            var nearBombs = 0;
            var nearFlags = 0;

            //Loop through all near squares and count bomb and flag sprites
            for (int i = 0; i < _nearSquares.Length; i++)
            {
                var nearCol = col + _nearSquares[i].X;
                var nearRow = row + _nearSquares[i].Y;

                if (nearCol >= 0 && nearCol < _width && nearRow >= 0 && nearRow < _height)
                {
                    if (_bombs[nearCol, nearRow])
                        nearBombs++;

                    if (_flags[nearCol, nearRow] != null)
                        nearFlags++;
                }
            }

            //If all the nearby bombs have been flagged, reveal all nearby squares
            if (nearBombs == nearFlags)
            {
                RevealNearbySquares(col, row, true);
            }
        }

        /// <summary>
        /// On a revealed square, the pending tap runs the pro tap, but only outside flag mode and
        /// with the MineSweeperProTap upgrade. On an unrevealed square, flag mode toggles the flag;
        /// otherwise an unflagged square is revealed. Flagged squares ignore normal taps, and a win
        /// check follows each reveal path.
        /// </summary>
        void HitSquare()
        {
            if (_hitCol != -1 && _hitRow != -1)
            {
                if (_hitSquares[_hitCol, _hitRow])
                {
                    if (!_isFlagMode && EnabledUpgrades.ContainsKey("MineSweeperProTap"))
                    {
                        TryProTap(_hitCol, _hitRow);
                        if (IsGameWon())
                        {
                            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\applause", SoundEffectPlayFlags.None);

                            OnLevelComplete();
                        }
                    }
                }
                else
                {
                    if (_isFlagMode)
                    {
                        ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\pop1", "Sounds\\pop2");

                        ToggleFlagSquare(_hitCol, _hitRow);
                    }
                    else if (_flags[_hitCol, _hitRow] == null)
                    {
                        // The first reveal places the bombs while keeping the tapped square's
                        // whole row and column clear, so the opening tap is always safe.
                        if (!_isBoardGenerated)
                        {
                            GenerateBoard(_hitCol, _hitRow);

                            _isBoardGenerated = true;
                        }

                        RevealSquare(_hitCol, _hitRow, true);
                        if (IsGameWon())
                        {
                            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect("Sounds\\applause", SoundEffectPlayFlags.None);

                            OnLevelComplete();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Out-of-range, flagged and already revealed squares are ignored. A bomb ends the game
        /// only when loseOnBomb is true and is otherwise left hidden. A safe square is greyed,
        /// marked revealed and labelled with its neighbour bomb count; a count of 0 reveals its
        /// neighbours recursively.
        /// </summary>
        void RevealSquare(int col, int row, bool loseOnBomb)
        {
            if (col >= 0 && col < _width && row >= 0 && row < _height)
            {
                if (_flags[col, row] == null && _hitSquares[col, row] == false)
                {
                    if (_bombs[col, row])
                    {
                        if (loseOnBomb)
                        {
                            ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");

                            _lost = true;

                            OnLevelComplete();
                        }
                    }
                    else
                    {
                        _cells[col, row].Color = Color.Gray;

                        // The square is marked revealed before counting and recursing, so the
                        // flood fill never revisits it and always terminates.
                        _hitSquares[col, row] = true;

                        var bombCount = 0;
                        for (int i = 0; i < _nearSquares.Length; i++)
                        {
                            var nearCol = col + _nearSquares[i].X;
                            var nearRow = row + _nearSquares[i].Y;

                            if (nearCol >= 0 && nearCol < _width && nearRow >= 0 && nearRow < _height)
                            {
                                if (_bombs[nearCol, nearRow])
                                    bombCount++;
                            }
                        }

                        if (bombCount > 0)
                        {
                            _cells[col, row].Text = bombCount.ToString();
                            _cells[col, row].TextScale = new Vector2(_fontScale, _fontScale);
                            _cells[col, row].TextColor = _textColors[bombCount];
                        }
                        else
                        {
                            // This square has no neighbouring bombs, so none of the neighbours
                            // revealed by this cascade is a bomb.
                            RevealNearbySquares(col, row, false);
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Reveals the in-range, unflagged, unrevealed neighbours; RevealSquare repeats the same
        /// checks, so callers may pass any cell.
        /// </summary>
        void RevealNearbySquares(int col, int row, bool loseOnBomb)
        {
            for (int i = 0; i < _nearSquares.Length; i++)
            {
                var nearCol = col + _nearSquares[i].X;
                var nearRow = row + _nearSquares[i].Y;

                if (nearCol >= 0 && nearCol < _width && nearRow >= 0 && nearRow < _height)
                {
                    if (_flags[nearCol, nearRow] == null && _hitSquares[nearCol, nearRow] == false)
                    {
                        RevealSquare(nearCol, nearRow, loseOnBomb);
                    }
                }
            }
        }

        void ClearBoardTap()
        {
            _hitCol = -1;
            _hitRow = -1;
        }

        /// <summary>
        /// Places exactly Difficulty bombs by random retry, skipping cells that already hold a bomb
        /// and every cell in the safe column or row. That leaves 19 × 23 = 437 eligible cells, more
        /// than the hard count of 99, so the loop can always finish.
        /// </summary>
        void GenerateBoard(int safeCol, int safeRow)
        {
            //Generate Bombs
            var bombCount = 0;
            while (bombCount < Difficulty)
            {
                var col = MathUtil.RandomInt(0, _width);
                var row = MathUtil.RandomInt(0, _height);

                if (col != safeCol && row != safeRow && !_bombs[col, row])
                {
                    _bombs[col, row] = true;
                    bombCount++;
                }
            }
        }

        /// <summary>
        /// The game is won when every non-bomb cell is revealed. Flags play no part, so unflagged
        /// bombs do not block a win, but a flagged safe square does, because it can never be
        /// revealed.
        /// </summary>
        bool IsGameWon()
        {
            //If all non-bomb squares have been hit, return true
            for (int col = 0; col < _width; col++)
            {
                for (int row = 0; row < _height; row++)
                {
                    if (!_bombs[col, row] && !_hitSquares[col, row])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // After completion, adds a particle at a random point in the 480x800 area on each
            // update. Otherwise it accumulates solve time and updates the camera, so the timer
            // stops once the level is complete.
            if (IsComplete)
            {
                AddParticle(_boardLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
            }
            else
            {
                _timeToSolve += time.ElapsedGameTime;
                _cameraManager.Update(time);
            }
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Uses the same mode precedence as ResetUpgrades; the multiplier also selects which
            // stat OnLevelComplete saves.
            if (EnabledUpgrades.ContainsKey("MediumMode"))
            {
                _scoreMultiplier = 2;
            }
            else if (EnabledUpgrades.ContainsKey("HardMode"))
            {
                _scoreMultiplier = 3;
            }

            _bombFrame = new Frame(Content.Load<Texture2D>("Images\\CoinMiner\\bang"));
            _flagFrame = new Frame(Content.Load<Texture2D>("Icons\\Levels\\minesweeper"));
            _spriteFont = ScreenManager.Game.Content.Load<SpriteFont>(_font);

            _cameraManager = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            _camera = _cameraManager.Cameras[0] as BasicCamera;
            _startPos = _camera.Position;
            _startZoom = _camera.DesiredZoom;

            _boardLayer = AddLayer(_cameraManager);
            _boardBackgroundLayer = AddLayer(_cameraManager);

            _cells = new TaptitudeRectangleSprite[_width, _height];
            _bombs = new bool[_width, _height];
            _hitSquares = new bool[_width, _height];
            _flags = new FrameSprite[_width, _height];

            // With 20 columns each cell is 24 pixels wide, so the board spans the full 480 width.
            // The icon scale is then 24/64 = .375 and the font scale .75 × 12/20 = .45.
            _blockWidth = (int)(480 / _width);

            _fontScale = .75f * (12.0f / _width);
            _iconScale = _blockWidth / 64;

            // The grid starts half a cell in from the left edge and 140 down; cell [2,3] therefore
            // sits at (12 + 48, 140 + 72) = (60, 212).
            _start = new Vector2((0) + (_blockWidth / 2), 140);

            _bombsLeftSprite = new TextSprite(_spriteFont) { Text = "0/" + Difficulty.ToString(), Position = new Vector2(430, 110), Color = Color.Green };
            OverlayLayer.SpriteManager.Root.Children.Add(_bombsLeftSprite);

            for (int i = 0; i < _width; i++)
            {
                for (int j = 0; j < _height; j++)
                {
                    var square = new TaptitudeRectangleSprite(TaptitudeGame.Content)
                    {
                        Color = Color.White,
                        StrokeColor = Color.Transparent,
                        StrokeThickness = 0,
                        Width = _blockWidth,
                        Height = _blockWidth,
                        Position = _start + new Vector2(i * _blockWidth, j * _blockWidth)
                    };

                    // Cells live in the background layer, which OnTap hit-tests, while flags and
                    // end-of-game markers go into _boardLayer.
                    _boardBackgroundLayer.SpriteManager.Root.Children.Add(square);

                    _cells[i, j] = square;
                }
            }

            // The Zoom button sits above the flag toggle in the bottom-right stack, which is the
            // corner OnTap excludes from board taps.
            var hudStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            OverlayLayer.LayoutManager.RootElement.Children.Add(hudStack);

            float cornerButtonHeight = 85;
            float cornerButtonWidth = 85;

            var stackPanel1 = new StackPanel()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Orientation = Orientation.Vertical,
            };

            hudStack.Children.Add(stackPanel1);

            _zoomButton = new GameButton(this, OverlayLayer, Color.LightGray, Color.Green)
            {
                Width = cornerButtonWidth,
                Height = cornerButtonHeight,
                IsEnabled = true,
                SuperText =
                "<Text Align=\"Center\" Font=\"" + _font + "\" Color=\"White\" Scale=\".75\">Zoom</Text>"
            };

            // Toggles between the starting view and a 2x zoom centred on the screen middle (240,
            // 400).
            _zoomButton.Pressed += (s, e) =>
            {
                if (zoomedOut)
                {
                    ZoomIn(new Vector2(240, 400));
                }
                else
                {
                    ZoomOut();
                }
            };

            stackPanel1.Children.Add(_zoomButton);

            _flagButton = new ToggleButton(this, OverlayLayer, Color.LightGray, Color.Green)
            {
                Width = cornerButtonWidth,
                Height = cornerButtonHeight,
                IsEnabled = true,
                SuperText = "<Text Align=\"Center\" Font=\"" + _font + "\" Color=\"White\" Scale=\"1\"><Image Source=\"Icons\\Levels\\minesweeper\" Scale=\".75\" /></Text>"
            };

            // Clears any pending cell, then makes flag mode follow the toggle state.
            _flagButton.Pressed += (s, e) =>
            {
                ClearBoardTap();
                _isFlagMode = _flagButton.IsToggled;
            };

            stackPanel1.Children.Add(_flagButton);
        }

        /// <summary>
        /// Zooms out and marks the board. After a loss every bomb shows the bomb image; after a win
        /// each bomb without a flag gets one; any flag on a safe square gets a red X. Only a win
        /// saves the current Score as a best value, under the stat chosen by _scoreMultiplier.
        /// </summary>
        public override void OnLevelComplete()
        {
            ZoomOut();

            for (int i = 0; i < _width; i++)
            {
                for (int j = 0; j < _height; j++)
                {
                    Sprite sprite = null;

                    if (_bombs[i, j])
                    {
                        if (_lost)
                        {
                            sprite = new FrameSprite(_bombFrame)
                            {
                                Position = _cells[i, j].Position,
                                Scale = new Vector2(_iconScale, _iconScale)
                            };
                        }
                        else if (_flags[i, j] == null)
                        {
                            sprite = new FrameSprite(_flagFrame)
                            {
                                Position = _cells[i, j].Position,
                                Scale = new Vector2(_iconScale, _iconScale)
                            };
                        }
                    }
                    else if (_flags[i, j] != null && !_bombs[i, j])
                    {
                        sprite = new TextSprite(_spriteFont) { Position = _cells[i, j].Position, Color = Color.Red, Text = "X" };
                    }

                    if (sprite != null)
                    {
                        _boardLayer.SpriteManager.Root.Children.Add(sprite);
                    }
                }
            }

            if (!_lost)
            {
                if (_scoreMultiplier == 2)
                {
                    ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("MineSweeperMedium", Score);
                }
                else if (_scoreMultiplier == 3)
                {
                    ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("MineSweeperHard", Score);
                }
                else
                {
                    ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("MineSweeperEasy", Score);
                }
            }

            base.OnLevelComplete();
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            IsScoreEnabled = false;
        }

        /// <summary>
        /// The score is the seconds left under the 60-minute cap times the difficulty multiplier,
        /// floored at _minScore, and zero after a loss. Medium solved in 5 minutes gives (3600 −
        /// 300) × 2 = 6600; after 59 minutes the raw 120 is raised to the 1200 floor.
        /// </summary>
        public override void UpdateScore()
        {
            Score = (float)(_maxTime - _timeToSolve).TotalSeconds;
            Score *= _scoreMultiplier;
            if (Score < _minScore)
            {
                Score = _minScore;
            }

            if (_lost) 
           {
               Score = 0;
           }

            // Shows elapsed time as minutes'seconds", so 125 seconds becomes 2'05".
            ReasonText.Text = string.Format("{0}'{1:00}\"", (int)_timeToSolve.TotalMinutes, _timeToSolve.Seconds);
        }

    }
}
