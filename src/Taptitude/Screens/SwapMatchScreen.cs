/*
 * Runs a timed match-three game on a grid of coloured squares kept as columns, where the player
 * swipes to exchange two neighbouring squares. Each column is a list ordered top to bottom; a
 * cleared square is replaced by a new one appended below the column, and OnUpdate slides squares
 * upward until they rest, re-checking matches each time one stops. A swap never moves sprites:
 * OnTouchEnd picks the neighbour, plays a two-stage squash animation, then exchanges colours and
 * coin children and calls CheckNearbySquares on both squares. CheckNearbySquares clears runs of
 * three or more, adds squared points and may extend the clock; when time runs out the level
 * completes and every remaining square explodes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Upgrades;
using AColor = Android.Graphics.Color;
using Color = Microsoft.Xna.Framework.Color;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Taptitude.Screens
{
    public class SwapMatchScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Number of columns; LoadLevel divides the 480-unit width by it to size each square.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance and replaced on each ResetUpgrades call;
        /// AddSquare picks each new square's colour from it.
        /// </summary>
        private static List<Color> AvailableColors { get; set; }
        /// <summary>
        /// Counts down in OnUpdate and grows by the match time bonus; the display is clamped at
        /// zero but this value may go negative on the last frame.
        /// </summary>
        private TimeSpan _timeLeft = TimeSpan.FromMinutes (1);
        private float _blockSize;
        private float _score;
        private Vector2 _touchPos;
        /// <summary>
        /// Column index to the squares of that column, index 0 at the top. Each column always holds
        /// Height squares because RemoveSquare appends a replacement before taking one out.
        /// </summary>
        private Dictionary<int, List<TaptitudeRectangleSprite>> _blocks = new Dictionary<int, List<TaptitudeRectangleSprite>> ();
        /// <summary>
        /// Square to its column index; GetHorizontal and CanSwap read the column from here, and
        /// RemoveSquare uses a missing entry to skip a square already removed.
        /// </summary>
        private Dictionary<TaptitudeRectangleSprite, int> _blockIndexLookup = new Dictionary<TaptitudeRectangleSprite, int> ();
        /// <summary>
        /// Square to the column list that holds it; the row of a square is its IndexOf in this
        /// list, not its screen position, so it can differ while squares are still rising.
        /// </summary>
        private Dictionary<TaptitudeRectangleSprite, List<TaptitudeRectangleSprite>> _blockListLookup = new Dictionary<TaptitudeRectangleSprite, List<TaptitudeRectangleSprite>> ();
        /// <summary>
        /// -1 means no touch is being tracked; OnTouchEnd ignores any release whose id does not
        /// match the touch recorded in OnTouchBegin.
        /// </summary>
        private int _touchId = -1;
        private TaptitudeRectangleSprite _touchStart;
        private TaptitudeRectangleSprite _touchEnd;
        private ScreenLayer _blockLayer;
        private ScreenLayer _explodeLayer;
        private bool _hasTimeBonusUpgrade;
        private bool _blingblingEnabled;
        private float _coinScale = 0.75f;
        /// <summary>
        /// Multiplier on the rise time per block and the swap duration; 0.75 with the SpeedBoots
        /// upgrade makes both shorter.
        /// </summary>
        private float _gameSpeed = 1;
        private Frame _timeFrame;
        /// <summary>
        /// True from the start of a swap animation until its second stage completes; both touch
        /// handlers ignore input while it is set.
        /// </summary>
        private bool _isSwapAnimation = false;
        /// <summary>
        /// Squares that OnUpdate is still sliding upward; CanSwap refuses them, and OnUpdate checks
        /// a square for matches once it comes to rest and is taken out of here.
        /// </summary>
        private List<TaptitudeRectangleSprite> _blocksInAnimation = new List<TaptitudeRectangleSprite>();

        public SwapMatchScreen (ScreenManager manager, LevelDescriptor level)
            : base (manager, level)
        {
            // Fixed 6 by 8 grid; with a 480-unit width this gives 80-unit squares.
            Width = 6;
            Height = 8;
            var upgrades = ServiceCache<UpgradeInventoryService>.Get (TaptitudeGame);
            ResetUpgrades (upgrades);
        }

        public override void ResetUpgrades (UpgradeInventoryService inventory)
        {
            base.ResetUpgrades (inventory);
            _hasTimeBonusUpgrade = inventory.IsUpgradeEnabled ("HourGlass", LevelDescriptor.ID);
            _blingblingEnabled = inventory.IsUpgradeEnabled ("Bling", LevelDescriptor.ID);
            // A factor below 1 shortens the time per block in OnUpdate, so squares rise faster and
            // swaps finish sooner.
            _gameSpeed = inventory.IsUpgradeEnabled ("SpeedBoots", LevelDescriptor.ID) ? 0.75f : 1;
            // The reduced palette has 7 colours instead of 10, which makes runs of equal colour
            // more likely.
            if (inventory.IsUpgradeEnabled ("ColorReducer", LevelDescriptor.ID)) {
                AvailableColors = new List<Color> { Color.DarkRed, Color.DarkBlue, Color.DarkGreen, Color.Purple, Color.Magenta, Color.Orange, Color.Yellow };
            } else {
                AvailableColors = new List<Color> { Color.DarkRed, Color.DarkBlue, Color.DarkGreen, Color.Purple, Color.Magenta, Color.Orange, Color.Yellow, Color.White, Color.Turquoise, Color.Lime };
            }
        }

        public override void LoadLevel ()
        {
            base.LoadLevel ();

            // The explode layer is created separately so exploding squares leave the block layer
            // and are no longer found by the hit test in OnTouchBegin.
            _explodeLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));
            _blockLayer = AddLayer (CameraManager.CreateOverlay (ScreenManager.Game.GraphicsDevice.PresentationParameters));

            _timeFrame = new Frame (TaptitudeGame.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D> ("Icons\\Levels\\reactiontime"));
            _blockSize = 480f / Width;

            for (int x = 0; x < Width; x++) {
                for (int y = 0; y < Height; y++) {
                    // Each call appends one square below the last one in column x, so Height calls
                    // build the column from top to bottom.
                    AddSquare (x);
                }
            }
        }

        /// <summary>
        /// Clears any runs the random starting grid contains. Checking every square of column 0
        /// covers horizontal runs that start in that column and vertical runs within it.
        /// </summary>
        protected override void OnActivated ()
        {
            base.OnActivated ();
            for (int y = 0; y < Height; y++) {
                CheckNearbySquares (_blocks [0] [y]);
            }
        }

        /// <summary>
        /// Creates one square at the bottom of column x and registers it in all three lookups and
        /// the block layer; every square must pass through here for neighbour lookups to find it.
        /// </summary>
        private void AddSquare(int x) {
            // For Height 8 and 80-unit squares this is (40, 200), the resting centre of the top
            // square of column 0.
            Vector2 _startPos = new Vector2 (_blockSize / 2, 800 + _blockSize / 2 - Height * _blockSize);
            Vector2 pos = Vector2.Zero;
            if (!_blocks.ContainsKey (x)) {
                _blocks.Add (x, new List<TaptitudeRectangleSprite> ());
            }
            if (_blocks [x].Count > 0) {
                pos = _blocks [x] [_blocks [x].Count - 1].Position + new Vector2 (0, _blockSize);
            } else {
                // The single-argument Vector2 puts x * _blockSize into both X and Y, so column x
                // starts x squares lower than column 0 and then rises into place in OnUpdate.
                pos = _startPos + new Vector2 (x * _blockSize);
            }
            var rect = new TaptitudeRectangleSprite (TaptitudeGame.Content) { 
                Width = _blockSize, 
                Height = _blockSize, 
                Position = pos, 
                Color = AvailableColors [MathUtil.RandomInt (AvailableColors.Count)], 
                StrokeColor = Color.Transparent, 
                StrokeThickness = _blockSize / 10 
            };
            // With the Bling upgrade each new square has a 10% chance to carry a spinning coin as
            // its child; RemoveSquare and the swap code treat any child as that coin.
            double coinChance = _blingblingEnabled ? 0.1 : 0.0;
            if (MathUtil.RandomFloat (0, 1) < coinChance) {
                CoinSprite coin = new CoinSprite (TaptitudeGame.ZoomUiBuilder.CoinIcon) { Scale = new Vector2(_coinScale) };
                coin.BeginSpinning( ClockManager );
                rect.Children.Add (coin);
            }
            _blocks [x].Add (rect);
            _blockListLookup.Add( rect, _blocks[x] );
            _blockIndexLookup.Add( rect, x );
            _blockLayer.SpriteManager.Root.Children.Add (rect);
        }

        /// <summary>
        /// Takes a matched square out of the grid, pays for its coin, and hands it to
        /// ExplodeSquare. The guard makes a second call for the same square a no-op, which
        /// CheckNearbySquares relies on because the matched square can be in both runs.
        /// </summary>
        private void RemoveSquare(TaptitudeRectangleSprite rect, float delay) {
            if (!_blockListLookup.ContainsKey (rect) || !_blockIndexLookup.ContainsKey (rect)) {
                return;
            }
            // The replacement is added before the removal, so it is placed below the current last
            // square and the column never drops below Height entries.
            AddSquare (_blockIndexLookup [rect]);
            if (rect.Children.Count > 0) {
                for (int i = 0; i < 5; i++) {
                    AddParticle (_explodeLayer, rect.Position, Color.Gold);
                }
                BonusCoins += 25;
            }
            // Removing the square shifts every square below it up one list index; OnUpdate then
            // slides them up to match their new rows.
            _blockListLookup [rect].Remove (rect);
            _blockListLookup.Remove (rect);
            _blockIndexLookup.Remove (rect);
            ExplodeSquare (rect, delay);
        }

        /// <summary>
        /// Moves the square to the explode layer at once, so it stops taking part in hit tests, and
        /// starts its explosion only after delay seconds.
        /// </summary>
        private void ExplodeSquare(TaptitudeRectangleSprite rect, float delay) {
            _blockLayer.SpriteManager.Root.Children.Remove (rect);
            _explodeLayer.SpriteManager.Root.Children.Add (rect);
            new Timer (ClockManager, delay, true, (s, e) => {
                rect.StrokeColor = rect.Color;
                rect.Explode (ClockManager, MathUtil.RandomInt (3, 8), MathUtil.RandomFloat (0.75f, 1.0f), MathUtil.RandomFloat (200, 400));
            });
        }

        /// <summary>
        /// Counts the clock down, slides squares up into their rows and ends the level when time is
        /// out; nothing here runs once the level is complete or transitioning.
        /// </summary>
        protected override void OnUpdate (GameEngineTime time)
        {
            base.OnUpdate (time);

            if (!IsComplete && !IsTransitioning) {
                _timeLeft -= time.ElapsedGameTime;

                var remainingTimeMs = (float)_timeLeft.TotalMilliseconds;
                if (remainingTimeMs < 0) {
                    remainingTimeMs = 0;
                }
                ReasonText.Text = LevelManager.TimeConverter(remainingTimeMs);

                // Seconds to travel one block; at 60 frames per second with 80-unit squares,
                // distance is 80 * (1/60) / 0.2, about 6.7 units per frame, or about 8.9 with
                // SpeedBoots.
                var speed = 0.2f * _gameSpeed;
                float distance = (float)(_blockSize * time.ElapsedGameTime.TotalSeconds / speed);
                // With 80-unit squares this is 120, so the resting centre of row i is offset + (i
                // + 1) * _blockSize, 200 for row 0 and 760 for row 7.
                float offset = 800 - _blockSize / 2 - (Height * _blockSize);

                // Only column lists change during this loop, never the dictionary's keys, because
                // AddSquare adds a key only for a column that does not exist yet.
                foreach (var kvp in _blocks) {
                    if (kvp.Value.Count > 0) {
                        int removeStart = -1;
                        float amountMoved = 0;
                        for (int i = 0; i < kvp.Value.Count; i++) {
                            var rect = kvp.Value [i];
                            // Gap between the square and its resting spot, capped at this frame's
                            // distance. Zero means the square is at rest; the first square with a
                            // gap marks where the moving part of the column starts.
                            amountMoved = System.Math.Abs (offset + (i * _blockSize) - rect.Position.Y) - _blockSize;
                            amountMoved = amountMoved > distance ? distance : amountMoved;
                            if (amountMoved != 0) {
                                removeStart = i;
                                break;
                            } else {
                                if (_blocksInAnimation.Contains(rect)) {
                                    _blocksInAnimation.Remove(rect);
                                    CheckNearbySquares (rect);
                                }
                            }
                        }
                        // Every square from the first moving one down is moved by the same amount,
                        // so squares below it keep their spacing while the column closes up.
                        if (removeStart != -1) {
                            for (int j = removeStart; j < kvp.Value.Count; j++) {
                                var rect = kvp.Value [j];
                                _blocksInAnimation.Add (rect);
                                rect.Position -= new Vector2 (0, amountMoved);
                            }
                        }
                    }
                }

                if (_timeLeft <= TimeSpan.Zero) {
                    OnLevelComplete ();
                }
            }
        }

        protected override void OnTouchBegin (int id, Vector2 position)
        {
            base.OnTouchBegin (id, position);
            if (IsComplete || _isSwapAnimation || id == -1 || IsPaused) {
                return;
            }
            _touchId = id;
            _touchPos = position;
            // May be null when the touch lands outside any square; CanSwap then refuses the swipe.
            _touchStart = _blockLayer.SpriteManager.Root.HitTestPoint (position) as TaptitudeRectangleSprite;
        }

        /// <summary>
        /// Turns a swipe into a swap with the neighbouring square in the swipe's dominant
        /// direction. Taps with no movement are ignored; a vertical swipe with negative Y picks the
        /// square above, since row 0 is at the top.
        /// </summary>
        protected override void OnTouchEnd (int id, Vector2 position)
        {
            base.OnTouchEnd (id, position);
            if (IsComplete || _isSwapAnimation || _touchId == -1 || id != _touchId || IsPaused) {
                return;
            }
            bool isLeftRight = false;
            _touchId = -1;
            Vector2 dif = position - _touchPos;
            if (dif == Vector2.Zero) {
                return;
            }
            dif.Normalize ();
			// The larger component of the normalised swipe decides the axis; the first lookup
			// picks left or up, replaced by right or down when the component is positive.
			if (System.Math.Abs (dif.X) > System.Math.Abs (dif.Y)) {
                isLeftRight = true;
                _touchEnd = GetHorizontal (_touchStart, true);
                if (dif.X > 0) {
                    _touchEnd = GetHorizontal (_touchStart, false);
                }
            } else {
                _touchEnd = GetVertical (_touchStart, true);
                if (dif.Y > 0) {
                    _touchEnd = GetVertical (_touchStart, false);
                }
            }
            if (CanSwap()) {
                _isSwapAnimation = true;
                var touchStartColor = _touchStart.Color;
                var touchEndColor = _touchEnd.Color;
                // Local copies, because the fields are overwritten by the next touch while the
                // animation closures still need these two squares.
                var touchStart = _touchStart;
                var touchEnd = _touchEnd;
                // Each of the two stages takes half of this, 0.25 seconds each, or 0.1875 with
                // SpeedBoots.
                float duration = 0.5f * _gameSpeed;
                var anim = new FloatFromToAnimation (ClockManager) {
                    From = 1,
                    To = 0,
                    Duration = duration / 2,
                    Apply = (v) => {
                        if (!IsComplete) {
                            Vector2 scaleV = new Vector2(_coinScale,_coinScale);
                            if (isLeftRight) {
                                touchStart.Width = _blockSize * v;
                                touchEnd.Width = _blockSize * v;
                                scaleV = new Vector2(v * _coinScale, _coinScale);
                            } else {
                                touchStart.Height = _blockSize * v;
                                touchEnd.Height = _blockSize * v;
                                scaleV = new Vector2(_coinScale, v * _coinScale);
                            }
                            foreach (var child in touchStart.Children) {
                                child.Scale = scaleV;
                            }
                            foreach (var child in touchEnd.Children) {
                                child.Scale = scaleV;
                            }
                            // As v goes from 1 to 0 this stays at 1 until v is 0.5 and then falls
                            // to 0.5, so both colours meet at their midpoint when the squares are
                            // fully squashed.
                            float val = 0.5f + v;
                            if (val > 1) {
                                val = 1;
                            }
                            touchStart.Color = Color.Lerp (touchEndColor, touchStartColor, val);
                            touchEnd.Color = Color.Lerp (touchStartColor, touchEndColor, val);
                        } 
                    }
                };
                anim.Start ();

                // At the squashed midpoint the coin children are exchanged; copying them with
                // ToList first avoids changing the children collections while iterating them.
                anim.Complete += delegate {
                    var startChildren = touchStart.Children.ToList();
                    var endChildren = touchEnd.Children.ToList();
                    foreach(var child in endChildren) {
                        touchEnd.Children.Remove(child);
                        touchStart.Children.Add(child);
                    }
                    foreach(var child in startChildren) {
                        touchStart.Children.Remove(child);
                        touchEnd.Children.Add(child);
                    }

                    // The second stage reverses the squash while each colour moves from the
                    // midpoint to the other square's colour, reaching it once v passes 0.5.
                    var anim2 = new FloatFromToAnimation (ClockManager) {
                        From = 0,
                        To = 1,
                        Duration = duration / 2,
                        Apply = (v) => {
                            if (!IsComplete) {
                                Vector2 scaleV = new Vector2(_coinScale,_coinScale);
                                if (isLeftRight) {
                                    touchStart.Width = _blockSize * v;
                                    touchEnd.Width = _blockSize * v;
                                    scaleV = new Vector2(v * _coinScale, _coinScale);
                                } else {
                                    touchStart.Height = _blockSize * v;
                                    touchEnd.Height = _blockSize * v;
                                    scaleV = new Vector2(_coinScale, v * _coinScale);
                                }
                                foreach (var child in touchStart.Children) {
                                    child.Scale = scaleV;
                                }
                                foreach (var child in touchEnd.Children) {
                                    child.Scale = scaleV;
                                }
                                float val = 0.5f + v;
                                if (val > 1) {
                                    val = 1;
                                }
                                touchStart.Color = Color.Lerp (touchStartColor, touchEndColor, val);
                                touchEnd.Color = Color.Lerp (touchEndColor, touchStartColor, val);
                            } 
                        }
                    };

                    // Snaps both squares to their final size and swapped colours, restarts coin
                    // spinning after the scaling, then checks both squares for new runs before
                    // input is allowed again.
                    anim2.Complete += (p1, p2) => {
                        touchStart.Width = _blockSize;
                        touchStart.Height = _blockSize;
                        touchEnd.Width = _blockSize;
                        touchEnd.Height = _blockSize;
                        touchStart.Color = touchEndColor;
                        touchEnd.Color = touchStartColor;
                        foreach (var child in touchStart.Children) {
                            var coin = child as CoinSprite;
                            if (coin != null) {
                                coin.BeginSpinning( ClockManager );
                            }
                        }
                        foreach (var child in touchEnd.Children) {
                            var coin = child as CoinSprite;
                            if (coin != null) {
                                coin.BeginSpinning( ClockManager );
                            }
                        }
                        if (!IsComplete) {
                            CheckNearbySquares (touchStart);
                            CheckNearbySquares (touchEnd);
                        }
                        _isSwapAnimation = false;
                    };
                    anim2.Start ();
                };
            }
        }

        /// <summary>
        /// Clears the runs through rect, scores them and shows the bonus sprites. Both runs are
        /// collected before anything is removed, because removal changes the lookups the neighbour
        /// searches read.
        /// </summary>
        private void CheckNearbySquares(TaptitudeRectangleSprite rect) {
            List<TaptitudeRectangleSprite> verts = new List<TaptitudeRectangleSprite> ();
            List<TaptitudeRectangleSprite> hors = new List<TaptitudeRectangleSprite> ();
            verts.Add (rect);
            hors.Add (rect);
            // isUpDown is false here, so verts gathers the run along the row and hors below
            // gathers the run along the column; rect itself starts both lists.
            verts.AddRange (GetMatchingSquares (rect, false, true));
            verts.AddRange (GetMatchingSquares (rect, false, false));
            hors.AddRange (GetMatchingSquares (rect, true, true));
            hors.AddRange (GetMatchingSquares (rect, true, false));
            int points = 0;

            bool hasVert = false;
            bool hasHor = false;

            Vector2 positionMatched = new Vector2 ();
            // A run counts only with at least three squares including rect; a square in both runs
            // is counted in points twice.
            if (verts.Count >= 3) {
                points += verts.Count;
                hasVert = true;
                foreach (var vert in verts) {
                    // A run holding either square of the most recent swipe gives no time bonus, so
                    // the clock grows only for runs without them, such as chain matches from
                    // rising squares.
                    if (vert == _touchStart || vert == _touchEnd) {
                        hasVert = false;
                    }
                    positionMatched += vert.Position;
                    RemoveSquare (vert, 0);
                }
            }
            if (hors.Count >= 3) {
                points += hors.Count;
                hasHor = true;
                foreach (var hor in hors) {
                    if (hor == _touchStart || hor == _touchEnd) {
                        hasHor = false;
                    }
                    positionMatched += hor.Position;
                    RemoveSquare (hor, 0);
                }
            }
            // With no runs points is 0 and this gives NaN components, but the position is only
            // used below when a run was found.
            positionMatched /= (float)points;

            float bonusScale = 5f;
            // Did we match??
            if (hasVert || hasHor) {
                // clock
                TimeSpan gainedTime = TimeSpan.FromSeconds(2);
                // A match adds 2 seconds, or 5 with the HourGlass upgrade.
                if (_hasTimeBonusUpgrade) {
                    gainedTime = TimeSpan.FromSeconds(5);
                }
                _timeLeft += gainedTime;

                // A clock icon starts at five times size over the match and flies to the timer
                // text while shrinking to nothing over half a second; MoveTo's callback removes
                // it.
                FrameSprite addClockSprite = new FrameSprite (_timeFrame) { 
                    Scale = new Vector2 (bonusScale),
                    Position = positionMatched,
                    Color = Color.White * 0.5f
                };
                _blockLayer.SpriteManager.Root.Children.Add (addClockSprite);
                addClockSprite.MoveTo (ReasonText.Position, 0, ClockManager, () => _blockLayer.SpriteManager.Root.Children.Remove (addClockSprite));
                var anim = new FloatFromToAnimation (ClockManager) {
                    Duration = 0.5f,
                    From = 0,
                    To = 1,
                    Apply = (v) => {
                        if (addClockSprite != null) {
                            addClockSprite.Scale = new Vector2(bonusScale - (bonusScale * v));
                        }
                    }
                };
                anim.Start();
            }

            // score
            if (points > 0) {
                // Points are squared, so one run of 3 scores 9, and a row and column of 3 sharing
                // rect count as 6 points and score 36.
                float scorePow = (float)System.Math.Pow (points, 2);
                _score += scorePow;
                TextSprite scoreSprite = new TextSprite (ScreenManager.Game.Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont> ("Fonts\\Taptitude")){ 
                    Text = "" + ((int)scorePow),
                    Scale = new Vector2(bonusScale),
                    Position = positionMatched,
                    Color = Color.White * 0.5f
                };
                _blockLayer.SpriteManager.Root.Children.Add (scoreSprite);
                // The score popup flies to the score display and shrinks the same way as the clock
                // icon, removed from the layer when the move finishes.
                scoreSprite.MoveTo (ScoreSprite.Position, 0, ClockManager, () => _blockLayer.SpriteManager.Root.Children.Remove (scoreSprite));
                var anim2 = new FloatFromToAnimation (ClockManager) {
                    Duration = 0.5f,
                    From = 0,
                    To = 1,
                    Apply = (v) => {
                        if (scoreSprite != null) {
                            scoreSprite.Scale = new Vector2(bonusScale - (bonusScale * v));
                        }
                    }
                };
                anim2.Start();
            }
        }

        /// <summary>
        /// Walks from rect in one direction and yields each square of the same colour until a
        /// different colour or the grid edge. isUpDown picks columns versus rows, toggle picks up
        /// or left when true.
        /// </summary>
        private IEnumerable<TaptitudeRectangleSprite> GetMatchingSquares(TaptitudeRectangleSprite rect, bool isUpDown, bool toggle) {
            var nextRect = rect;
            var color = nextRect.Color;
            do {
                if (isUpDown) {
                    nextRect = GetVertical (nextRect, toggle);
                } else {
                    nextRect = GetHorizontal (nextRect, toggle);
                }
                if (nextRect == null) {
                    break;
                }
                color = nextRect.Color;
                if (color == rect.Color) {
                    yield return nextRect;
                }
            } while(color == rect.Color);
        }

        private TaptitudeRectangleSprite GetHorizontal(TaptitudeRectangleSprite rect, bool left = true) {
            TaptitudeRectangleSprite nextRect = null;
            if (rect != null && _blockIndexLookup.ContainsKey (rect)) {
                int newIndex = left ? _blockIndexLookup [rect] - 1 : _blockIndexLookup [rect] + 1;
                if (newIndex >= 0 && newIndex < Width && _blocks.ContainsKey (newIndex)) {
                    // Uses the same list index in the neighbouring column, which works because
                    // every column holds Height squares.
                    nextRect = _blocks [newIndex] [_blockListLookup [rect].IndexOf (rect)];
                }
            }
            return nextRect;
        }

        /// <summary>
        /// Returns the square above (top true) or below within rect's own column, or null at the
        /// top or bottom row or for an unregistered square.
        /// </summary>
        private TaptitudeRectangleSprite GetVertical(TaptitudeRectangleSprite rect, bool top = true) {
            TaptitudeRectangleSprite nextRect = null;
            if (rect != null && _blockIndexLookup.ContainsKey (rect)) {
                int newIndex = top ? _blockListLookup [rect].IndexOf (rect) - 1 : _blockListLookup [rect].IndexOf (rect) + 1;
                if (newIndex >= 0 && newIndex < Height) {
                    nextRect = _blockListLookup [rect] [newIndex];
                }
            }
            return nextRect;
        }

        /// <summary>
        /// Allows a swap only between two distinct squares sharing a column with rows one apart, or
        /// sharing a row with columns one apart, and neither still rising.
        /// </summary>
        private bool CanSwap() {
            bool ret = false;
            if (_touchStart != null && _touchEnd != null && _touchStart != _touchEnd && !_blocksInAnimation.Contains(_touchStart) && !_blocksInAnimation.Contains(_touchEnd)) {
                int start_x = _blockIndexLookup [_touchStart];
                int start_y = _blockListLookup [_touchStart].IndexOf (_touchStart);
                int end_x = _blockIndexLookup [_touchEnd];
                int end_y = _blockListLookup [_touchEnd].IndexOf (_touchEnd);
                if (start_x == end_x) {
                    if (start_y == end_y + 1 || start_y == end_y - 1) {
                        ret = true;
                    }
                }
                if (start_y == end_y) {
                    if (end_x == start_x + 1 || end_x == start_x - 1) {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the float score from matches into the base class's Score.
        /// </summary>
        public override void UpdateScore () {
            Score = _score;
        }

        /// <summary>
        /// Explodes every remaining square with its own random delay up to half a second; the
        /// squares stay in the lookups, and further touches are ignored once IsComplete is set.
        /// </summary>
        public override void OnLevelComplete()
        {
            base.OnLevelComplete ();
            foreach (var kvp in _blocks) {
                foreach (var block in kvp.Value) {
                    if (block != null) {
                        ExplodeSquare (block, MathUtil.RandomFloat (0, 0.5f));
                    }
                }
            }
        }
    }
}
