/*
 * Holds a sprite that draws a closed chain of circles and flags crossing edges, plus two timed tap
 * mini-games built on TaptitudeGameScreen. In the falling-circle game, a spawn routine driven from
 * the update loop drops waves of circles down three tracks. Taps on three fixed pads destroy
 * circles that overlap them. A tap that misses, or a circle reaching the bottom, goes through a
 * shared death counter that ends the level at three. In the size game, each correct tap on the
 * named circle of three rebuilds the set, while a wrong tap or the 30-second clock ends the level.
 * Both screens report their counters as the score.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Descriptors;
using System.Linq;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Sprites;

namespace Taptitude.Screens
{
    /// <summary>
    /// Draws a line from each circle's center to the next one in list order, closing back to the
    /// first, so the circles form a polygon outline; an edge that crosses any other edge is drawn
    /// red.
    /// </summary>
    public class LinesSprite : Sprite
    {
        /// <summary>
        /// Held by reference, so changes the owner makes to positions or list membership show up on
        /// the next draw.
        /// </summary>
        readonly List<TaptitudeCircleSprite> _circles;

        public LinesSprite(SpriteManager manager, List<TaptitudeCircleSprite> circles)
        {
            _circles = circles;
            // Reads true until the first draw recomputes it.
            HasIntersection = true;
        }

        protected override void DrawCore(DrawingContext context, ref Matrix global)
        {
            // Recomputed from scratch on every draw by ORing in each edge's result below, so it
            // reflects only the positions seen by the latest DrawCore.
            HasIntersection = false;
            for (int i = 0; i < _circles.Count; ++i)
            {
                var point1 = _circles[i].Position;
                // The modulo wraps the last edge back to circle 0; with 3 circles the edges are
                // 0→1, 1→2 and 2→0, and with a single circle the edge runs from that circle to
                // itself.
                var point2 = _circles[(i + 1) % _circles.Count].Position;
                var intersect = false;
                for (int j = 0; j < _circles.Count; ++j)
                {
                    // Only the identical edge is skipped; neighbouring edges share one endpoint
                    // with edge i and are still tested, relying on Intersect's open parameter
                    // range so the shared corner does not count.
                    if (i != j)//skip checking against our two points
                    {
                        var point3 = _circles[j].Position;
                        var point4 = _circles[(j + 1) % _circles.Count].Position;
                        intersect = Intersect(point1, point2, point3, point4);
                        if (intersect)
                        {
                            // The first crossing found is enough to color this edge red.
                            break;
                        }
                    }
                }

                HasIntersection = HasIntersection || intersect;
                var color = intersect ? Color.Red : Theme.CircleColor;
                context.DrawLine(point1, point2, color, 6, ref global);
            }
        }

        /// <summary>
        /// Solves point1 + ua·(point2−point1) = point3 + ub·(point4−point3): referenceExpression1
        /// and 2 become the numerators of ua and ub, and referenceExpression3 is their shared
        /// denominator. Example: (0,0)–(2,2) against (0,2)–(2,0) gives −4, −4 and −8, so ua = ub =
        /// 0.5 and the segments cross at their midpoints.
        /// </summary>
        bool Intersect(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4)
        {
            //From http://stackoverflow.com/questions/2279530/how-can-i-find-if-two-lines-intersect
            var referenceExpression1 = (point4.X - point3.X) * (point1.Y - point3.Y) - (point4.Y - point3.Y) * (point1.X - point3.X);
            var referenceExpression2 = (point2.X - point1.X) * (point1.Y - point3.Y) - (point2.Y - point1.Y) * (point1.X - point3.X);
            var referenceExpression3 = (point4.Y - point3.Y) * (point2.X - point1.X) - (point4.X - point3.X) * (point2.Y - point1.Y);

            // Stays false when the denominator is within 1e-05 of zero, that is for parallel or
            // collinear segments, whether or not they overlap.
            var intersects = false;

            //dont divide by 0
            if (Math.Abs(referenceExpression3) > 1e-05f)
            {
                referenceExpression1 /= referenceExpression3;
                referenceExpression2 /= referenceExpression3;

                // Both parameters must lie strictly inside about (0.0001, 0.999), so a crossing at
                // or very near either end of either segment, such as the corner two neighbouring
                // edges share, is not counted.
                if ((referenceExpression1 > 0.0001f && referenceExpression1 < 0.999f) &&
                   (referenceExpression2 > 0.0001f && referenceExpression2 < 0.999f))
                {
                    intersects = true;
                }
            }

            return intersects;
        }

        /// <summary>
        /// True when at least one edge crossed another during the latest DrawCore.
        /// </summary>
        public bool HasIntersection { get; private set; }
    }

    #region Buster
    /// <summary>
    /// Three-lane tapping game: circles fall from above the top edge toward pads near the bottom,
    /// and the player taps the pad under a circle while the two overlap.
    /// </summary>
    public class BusterScreen : TaptitudeGameScreen
    {
        #region members
        /// <summary>
        /// Circles currently falling and tappable; each is removed when tapped or when its fall
        /// animation completes, and all that remain burst on level completion.
        /// </summary>
        readonly List<TaptitudeCircleSprite> _circleSprites = new List<TaptitudeCircleSprite>();

        /// <summary>
        /// Set on the first Die call, so the Oopsie upgrade can absorb at most one miss on this
        /// screen.
        /// </summary>
        bool _usedOopsie;

        Vector2FromToAnimation _deathAnim;

        ScreenLayer _buttonLayer;
        int _deaths;
        /// <summary>
        /// Milliseconds between waves; starts at _baseTempo, drops to 75% at each speed-up step,
        /// and also scales how long each fall takes.
        /// </summary>
        int _lastTempo;
        TaptitudeCircleSprite _leftSprite;
        TaptitudeCircleSprite _middleSprite;

        /// <summary>
        /// Waves spawned since the last speed-up; compared against _numSpawnsUntilTempoIncrease.
        /// </summary>
        int _numSpawnsSinceTempoIncrease;

        int _points;

        TaptitudeCircleSprite _rightSprite;

        ScreenLayer _spawnLayer;
        /// <summary>
        /// The value of _time at which the next wave is due; OnUpdate compares against it.
        /// </summary>
        TimeSpan _tempo;
        /// <summary>
        /// Play time, accumulated from ElapsedGameTime in OnUpdate only while the level is not
        /// complete.
        /// </summary>
        TimeSpan _time;
        Vector2 _trackLeft;
        Vector2 _trackMiddle;
        Vector2 _trackRight;

        /// <summary>
        /// True during the pause that follows a speed-up; it blocks spawning until its timer
        /// completes.
        /// </summary>
        bool _waitingOnTimer;
        #endregion

        #region settings
        int _baseTempo = 1500;
        int _maxDeaths = 3;
        /// <summary>
        /// Multiplied by 1.5 after each speed-up and capped at 100, so speed-ups grow rarer: 5, 7,
        /// 10, 15, 22, 33, 49, 73, 100.
        /// </summary>
        int _numSpawnsUntilTempoIncrease = 5;
        /// <summary>
        /// Radius of both the falling circles and the pads; it also fixes the track x positions and
        /// the spawn height just above the screen.
        /// </summary>
        float _spawnRadius = 60f;
        #endregion

        public BusterScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
        }

        protected override void OnUpgradeSelected(Upgrades.Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);
            // Ignored while slow motion is already running. TryConsume is evaluated last, so a
            // charge is spent only when the other two conditions hold.
            if (!_slowMotionOn && upgrade.SerializeName == "SlowMo" && upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                _slowMotionOn = true;
                // Counted down in OnUpdate.
                _slowMotionDuration = TimeSpan.FromSeconds(2.5);
            }
        }


        protected override void OnPaused()
        {
            base.OnPaused();

            // Pausing cancels any remaining slow motion instead of keeping it for later.
            _slowMotionOn = false;
        }

        bool _slowMotionOn;
        TimeSpan _slowMotionDuration;

        /// <summary>
        /// Either performs a speed-up step and spawns nothing, or spawns one wave and schedules the
        /// next one at _time + _lastTempo. OnActivated makes the first call, and OnUpdate calls it
        /// whenever that deadline has passed.
        /// </summary>
        void ChooseNextSpawn()
        {
            var numSpawns = MathUtil.RandomInt(1, 3);

            // Speed-up step: the tempo drops to 75% (1500 → 1125 → 843 ms, truncated to int) and a
            // timer of duration 2 holds spawning. _tempo is not updated here, so once the timer
            // clears, the already-passed deadline makes OnUpdate spawn on its next tick.
            if (_numSpawnsSinceTempoIncrease >= _numSpawnsUntilTempoIncrease)
            {
                var tempoMult = 0.75f;
                _numSpawnsUntilTempoIncrease = (int)(_numSpawnsUntilTempoIncrease * 1.5f);
                _numSpawnsUntilTempoIncrease = Math.Min(_numSpawnsUntilTempoIncrease, 100);
                _numSpawnsSinceTempoIncrease = 0;
                _lastTempo = (int)(_lastTempo * tempoMult);
                _waitingOnTimer = true;
                var timer = new MiveNix.Animation.Timer(ClockManager) { Duration = 2 };
                timer.Start();
                timer.Complete += (s, e) => _waitingOnTimer = false;
                return;
            }

            var placedLeft = false;
            var placedRight = false;
            var placedMiddle = false;
            // Each circle in a wave takes a distinct track; random picks are retried until one
            // lands on an unused track, so the loop can only finish while numSpawns is at most
            // three.
            for (var i = 0; i < numSpawns; ++i)
            {
                var start = _trackMiddle;
                var done = false;
                while (!done)
                {
                    var number = MathUtil.RandomInt(0, 3);
                    if (number == 0)
                    {
                        if (!placedLeft)
                        {
                            done = true;
                            placedLeft = true;
                            start = _trackLeft;
                        }
                    }
                    else if (number == 1)
                    {
                        if (!placedMiddle)
                        {
                            done = true;
                            placedMiddle = true;
                            start = _trackMiddle;
                        }
                    }
                    else
                    {
                        if (!placedRight)
                        {
                            done = true;
                            placedRight = true;
                            start = _trackRight;
                        }
                    }
                }

                var from = start;
                // The circle falls 800 + radius straight down, from one radius above the top edge
                // (y = −60) to y = 800.
                var to = start + new Vector2(0, 800f + _spawnRadius);

                var circleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content) { Color = Theme.CircleColor, StrokeColor = Theme.CircleStrokeColor, StrokeThickness = 4, Radius = _spawnRadius, Position = from };

                // If Ice Bling is enabled, a 15% roll gives the circle a diamond; otherwise Bling,
                // if enabled, gives every circle a coin. Each loot sprite's Tag points back to its
                // loot, so a tap can find it among the circle's children.
                var blingEnabled = EnabledUpgrades.ContainsKey("Bling");
                var iceBlingEnabled = EnabledUpgrades.ContainsKey("IceBling");
                if (iceBlingEnabled && MathUtil.RandomFloat() < 0.15f)
                {
                    var diamond = new DiamondLoot(this, circleSprite, Vector2.Zero);
                    diamond.Sprite.Tag = diamond;
                }
                else if (blingEnabled)
                {
                    var coin = new CoinLoot(this, circleSprite, Vector2.Zero, 0.0f);
                    coin.Sprite.Tag = coin;
                }

                _circleSprites.Add(circleSprite);
                _spawnLayer.SpriteManager.Root.Children.Add(circleSprite);
                // Duration scales with the tempo ratio: 6 at 1500 ms and 4.5 at 1125 ms, so faster
                // waves also fall faster.
                var anim = new Vector2FromToAnimation(ClockManager)
                {
                    To = to,
                    From = from,
                    Duration = 6 * ((float)_lastTempo / _baseTempo),
                    Apply = v => circleSprite.Position = v
                };
                // OnTouchBegin reads this Tag back to stop the fall.
                circleSprite.Tag = anim;

                anim.Start();
                // Reaching the bottom counts as a miss. The circle leaves the tappable list first;
                // if it still has a parent, its fill and stroke colors are swapped for the burst
                // and Die records the death.
                anim.Complete += (s, e) =>
                {
                    _circleSprites.Remove(circleSprite);

                    if (circleSprite.Parent != null)
                    {
                        var tempColor = circleSprite.Color;
                        circleSprite.Color = circleSprite.StrokeColor;
                        circleSprite.StrokeColor = tempColor;

                        circleSprite.Explode(ClockManager, 12, 2, 200);
                        Die();
                    }
                };
            }

            // The next wave is due _lastTempo milliseconds after the current play time.
            _tempo = _time + new TimeSpan(0, 0, 0, 0, _lastTempo);
            _numSpawnsSinceTempoIncrease++;
        }

        /// <summary>
        /// Records a miss. If Oopsie is enabled and not yet used, the miss costs nothing and an
        /// oopsie sound plays. Otherwise the death count rises, reaching _maxDeaths (3) completes
        /// the level, and the count is shown as a row of X characters that pulses in scale.
        /// </summary>
        void Die()
        {
            var startDeaths = _deaths;

            if (_usedOopsie || !EnabledUpgrades.ContainsKey("Oopsie"))
            {
                _deaths++;

                if (_deaths >= _maxDeaths)
                {
                    OnLevelComplete();
                }
                // This check is separate from the completion check above: the third death both
                // ends the level and draws XXX, while any later death leaves the text unchanged.
                if (_deaths <= _maxDeaths)
                {
                    var text = "";

                    for (var i = 0; i < _deaths; ++i)
                    {
                        text += "X";
                    }

                    // Rotated a quarter turn and placed near the left edge.
                    ReasonText.Rotation = MathHelper.PiOver2;
                    ReasonText.Position = new Vector2(30, 400);
                    ReasonText.Color = Color.Red;
                    ReasonText.Text = text;

                    // Stopping the previous pulse keeps two animations from writing
                    // ReasonText.Scale at once; the new one starts from the current scale,
                    // continuing from wherever the interrupted one stopped.
                    if (_deathAnim != null)
                        _deathAnim.Stop();

                    _deathAnim = new Vector2FromToAnimation(ClockManager)
                    {
                        From = ReasonText.Scale,
                        To = new Vector2(1.5f),
                        Duration = .25,
                        ProgressTransform = ProgressTransforms.Snake,
                        Apply = v => ReasonText.Scale = v,
                    };
                    _deathAnim.Start();
                    // After growing to 1.5, a second animation shrinks the text back to 1. It
                    // replaces _deathAnim, so a later death stops whichever half is running.
                    _deathAnim.Complete += (s, e) =>
                    {
                        _deathAnim = new Vector2FromToAnimation(ClockManager)
                        {
                            From = ReasonText.Scale,
                            To = new Vector2(1f),
                            Duration = .25,
                            ProgressTransform = ProgressTransforms.Snake,
                            Apply = v => ReasonText.Scale = v
                        };
                        _deathAnim.Start();
                    };
                }
            }
            // Set on every call, so only the first miss on this screen can ever be absorbed.
            _usedOopsie = true;

            if (startDeaths == _deaths)
            {
                ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
            }
        }

        /// <summary>
        /// Feedback for tapping an empty pad. The burst uses a WhiteSmoke stroke that is restored
        /// afterwards, and the pad is added back to the parent read before Explode, so it is in its
        /// layer for later taps.
        /// </summary>
        void ExplodePad(TaptitudeCircleSprite sprite)
        {
            var parent = sprite.Parent;
            var tempColor = sprite.StrokeColor;
            sprite.StrokeColor = Color.WhiteSmoke;
            sprite.Explode(ClockManager, 12, 2, 200);
            sprite.StrokeColor = tempColor;
            parent.Children.Add(sprite);
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            _buttonLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
            _spawnLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);

            // Track centers sit at x = 60, 240 and 420 across a 480-wide area, one radius above
            // the top edge, so circles enter from off screen.
            _trackLeft = new Vector2(_spawnRadius, -_spawnRadius);
            _trackMiddle = new Vector2(480 / 2, -_spawnRadius);
            _trackRight = new Vector2(480 - _spawnRadius, -_spawnRadius);

            var spawnRadius = _spawnRadius;
            // Pads sit 795 below the track starts (y = 735), near where falls end, drawn at 70%
            // opacity in the secondary color.
            _leftSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content) { Color = Theme.SecondaryCircleColor * 0.7f, StrokeColor = Color.White * 0.7f, Radius = spawnRadius, StrokeThickness = 4, Position = _trackLeft + new Vector2(0, 795) };
            _middleSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content) { Color = Theme.SecondaryCircleColor * 0.7f, StrokeColor = Color.White * 0.7f, Radius = spawnRadius, StrokeThickness = 4, Position = _trackMiddle + new Vector2(0, 795) };
            _rightSprite = new TaptitudeCircleSprite(ScreenManager.Game.Content) { Color = Theme.SecondaryCircleColor * 0.7f, StrokeColor = Color.White * 0.7f, Radius = spawnRadius, StrokeThickness = 4, Position = _trackRight + new Vector2(0, 795) };

            _buttonLayer.SpriteManager.Root.Children.Add(_leftSprite);
            _buttonLayer.SpriteManager.Root.Children.Add(_middleSprite);
            _buttonLayer.SpriteManager.Root.Children.Add(_rightSprite);

            // The tempo restarts at 1500 ms each time the level loads.
            _lastTempo = _baseTempo;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The first wave spawns on activation; later waves come from OnUpdate.
            ChooseNextSpawn();
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            // Circles still falling burst along with the finishing transition.
            foreach (var circle in _circleSprites)
            {
                circle.Explode(ClockManager, 6, FinishTransitionLength, 200);
            }
        }

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            if (!IsComplete && !IsPaused)
            {
                // Only the button layer is hit-tested, so only pads are tap targets; falling
                // circles are reached through their overlap with a pad.
                var sprite = _buttonLayer.SpriteManager.Root.HitTestPoint(position) as TaptitudeCircleSprite;

                if (sprite == _leftSprite || sprite == _rightSprite || sprite == _middleSprite)
                {
                    TaptitudeCircleSprite circleToRemove = null;
                    // The first falling circle overlapping the pad wins, meaning the distance
                    // between centers is under the summed radii (120 here). For example, a circle
                    // 100 above a pad counts and one 130 above does not.
                    foreach (var circle in _circleSprites)
                    {
                        if ((sprite.Position - circle.Position).Length() < circle.Radius + sprite.Radius)
                        {
                            circleToRemove = circle;
                            break;
                        }
                    }

                    if (circleToRemove != null)
                    {
                        _circleSprites.Remove(circleToRemove);
                        circleToRemove.Explode(ClockManager, 6, 1, 200);
                        // The fall animation stored in Tag is stopped so the tapped circle no
                        // longer moves.
                        var v2FromTo = (Vector2FromToAnimation)circleToRemove.Tag;
                        v2FromTo.Stop();
                        if (circleToRemove.Children.Count > 0)
                        {
                            // Loot sprites are found among the circle's children by their Tag;
                            // each is collected, with diamonds adding 100 bonus coins and coins
                            // adding 1.
                            foreach (Sprite child in circleToRemove.Children)
                            {
                                var loot = child.Tag as Loot;
                                if (loot != null)
                                {
                                    loot.Collect();
                                    if (loot is DiamondLoot)
                                    {
                                        BonusCoins += 100;
                                    }
                                    else if (loot is CoinLoot)
                                    {
                                        BonusCoins += 1;
                                    }
                                }
                            }
                        }
                        // _noMistakeScore counts consecutive hits; the SolidRun stat is passed the
                        // current streak through SetValueIfBetter.
                        _points++;
                        _noMistakeScore++;
                        ServiceCache<Stats.StatsService>.Get(TaptitudeGame).SetValueIfBetter("SolidRun", _noMistakeScore);
                    }
                    else
                    {
                        // Tapping a pad with no circle over it is a miss: the streak resets, a
                        // death is recorded and the pad bursts.
                        _noMistakeScore = 0;
                        Die();
                        ExplodePad(sprite);
                    }
                }
            }
            // Forwarded to the base for every touch, including those ignored while paused or
            // complete.
            base.OnTouchBegin(id, position);
        }

        int _noMistakeScore;

        protected override void OnUpdate(GameEngineTime time)
        {
            // While slow motion runs, engine time is scaled to a quarter; the 2.5-second countdown
            // subtracts ElapsedGameTime as delivered here.
            if (_slowMotionOn)
            {
                _slowMotionDuration -= time.ElapsedGameTime;
                if (_slowMotionDuration <= TimeSpan.Zero)
                {
                    _slowMotionOn = false;
                }
                ElapsedTimeScale = 0.25f;
            }
            else
            {
                ElapsedTimeScale = 1;
            }

            if (!IsComplete)
            {
                _time += time.ElapsedGameTime;
                // Spawning waits for both the wave deadline and the end of any speed-up pause.
                if (_time > _tempo && !_waitingOnTimer)
                {
                    ChooseNextSpawn();
                }
            }
            else
            {
                // After completion, five particles per update appear at random spots in the 480 by
                // 800 area.
                for (var i = 0; i < 5; ++i)
                {
                    AddParticle(_spawnLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                }
            }
            base.OnUpdate(time);
        }

        public override void UpdateScore()
        {
            // The score counts circles destroyed by taps; misses do not lower it.
            Score = _points;
        }
    }
    #endregion

    #region ChooseTheRightSize
    /// <summary>
    /// Size quiz: three circles of clearly different sizes sit in a row and a word names one of
    /// them. Each correct tap rebuilds the row, until a wrong tap or 30 seconds end the level.
    /// </summary>
    public class ChooseTheRightSizeScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Round length; the remaining time is written to ReasonText on every update.
        /// </summary>
        readonly TimeSpan _maxTime = new TimeSpan(0, 0, 30);

        TaptitudeCircleSprite _circleLarge;
        ScreenLayer _circleLayer;
        TaptitudeCircleSprite _circleMedium;

        TaptitudeCircleSprite _circleSmall;
        TextSprite _commandSprite;
        ScreenLayer _explosionLayer;
        int _numCorrect;
        TimeSpan _time;

        public ChooseTheRightSizeScreen(ScreenManager manager, LevelDescriptor level) : base(manager, level)
        { }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Circles that burst are moved to this separate layer, so SpawnCircles can clear and
            // refill the circle layer while they explode.
            _explosionLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            _circleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            SpawnCircles();
        }

        public override void OnLevelComplete()
        {
            base.OnLevelComplete();
            // All three current circles burst, each with its own random value between 300 and 400.
            _circleLarge.Explode(ClockManager, 5, 1, MathUtil.RandomFloat(300, 400));
            _circleSmall.Explode(ClockManager, 5, 1, MathUtil.RandomFloat(300, 400));
            _circleMedium.Explode(ClockManager, 5, 1, MathUtil.RandomFloat(300, 400));
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            if (IsComplete)
                return;

            // The correct circle is derived back from the displayed word; any text other than
            // Large or Medium maps to the small circle.
            var correctCircle = _commandSprite.Text == "Large" ? _circleLarge : _commandSprite.Text == "Medium" ? _circleMedium : _circleSmall;

            // Anything else that is hit, including the command text or empty space, counts as
            // wrong and ends the level at once.
            var sprite = _circleLayer.SpriteManager.Root.HitTestPoint(position);
            if (sprite == correctCircle)
            {
                // Reparenting to the explosion layer keeps the burst out of the circle layer that
                // SpawnCircles clears next.
                _circleLayer.SpriteManager.Root.Children.Remove(sprite);
                _explosionLayer.SpriteManager.Root.Children.Add(sprite);
                sprite.Position = position;
                (sprite as TaptitudeCircleSprite).Explode(ClockManager, 5, 1, 400);
                _numCorrect++;
                SpawnCircles();
            }
            else
            {
                OnLevelComplete();
            }
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            if (!IsComplete)
            {
                _time += time.ElapsedGameTime;
                // Remaining milliseconds are clamped at zero, so the display never goes negative
                // on the frame that passes 30 seconds.
                ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, (_maxTime - _time).TotalMilliseconds));
                if (_time >= _maxTime)
                {
                    ReasonText.Text = LevelManager.TimeConverter(0);
                    OnLevelComplete();
                }
            }
            else
            {
                // After completion, one particle per update appears at a random spot in the 800 by
                // 600 area.
                AddParticle(_circleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(800, 600)), Theme.ParticleColor);
            }
            base.OnUpdate(time);
        }

        void SpawnCircles()
        {
            // Skipped on the first call, when no row exists yet; otherwise the previous row and
            // word leave the circle layer.
            if (_circleSmall != null)
            {
                _circleLayer.SpriteManager.Root.Children.Remove(_circleSmall);
                _circleLayer.SpriteManager.Root.Children.Remove(_circleMedium);
                _circleLayer.SpriteManager.Root.Children.Remove(_circleLarge);
                _circleLayer.SpriteManager.Root.Children.Remove(_commandSprite);
            }

            // The ranges don't overlap, so small < medium < large holds every round.
            var small = MathUtil.RandomFloat(52, 70);
            var medium = MathUtil.RandomFloat(90, 115);
            var large = MathUtil.RandomFloat(125, 140);

            var content = ScreenManager.Game.Content;

            _circleSmall = new TaptitudeCircleSprite(content) { Color = Theme.CircleColor, StrokeColor = Theme.CircleStrokeColor, StrokeThickness = 4, Radius = small };
            _circleMedium = new TaptitudeCircleSprite(content) { Color = Theme.CircleColor, StrokeColor = Theme.CircleStrokeColor, StrokeThickness = 4, Radius = medium };
            _circleLarge = new TaptitudeCircleSprite(content) { Color = Theme.CircleColor, StrokeColor = Theme.CircleStrokeColor, StrokeThickness = 4, Radius = large };

            var circles = new List<TaptitudeCircleSprite> { _circleSmall, _circleMedium, _circleLarge };

            // A random circle goes in the middle at (400,250), a random one of the other two
            // touches it on the left, and the last touches it on the right. Example: a large
            // circle of radius 130 in the middle, a small one of 60 on the left at x = 210, and a
            // medium one of 100 on the right at x = 630.
            var first = MathUtil.RandomInt(0, 3);

            var firstSpawnTarget = circles[first];
            firstSpawnTarget.Position = new Vector2(400, 250);

            // Removing by index shrinks the list, so the next pick chooses between two, and the
            // single circle left ends up as circles[0].
            circles.Remove(circles[first]);

            first = MathUtil.RandomInt(0, 2);

            circles[first].Position = firstSpawnTarget.Position - new Vector2(firstSpawnTarget.Radius + circles[first].Radius, 0);

            circles.Remove(circles[first]);

            circles[0].Position = firstSpawnTarget.Position + new Vector2(firstSpawnTarget.Radius + circles[0].Radius, 0);

            // The word mapping is 0 for Large, 1 for Small and anything else for Medium;
            // OnTouchEnd maps the text back to a circle.
            var pick = MathUtil.RandomInt(0, 3);
            var pickName = pick == 0 ? "Large" : pick == 1 ? "Small" : "Medium";

            _commandSprite = new TextSprite(ScreenManager.Game.Content.Load<SpriteFont>("Fonts\\Taptitude")) { Color = ZoomUIControl.DefaultTextColor, Text = pickName, Scale = new Vector2(1), Position = new Vector2(400, 64) };

            _circleLayer.SpriteManager.Root.Children.Add(_circleSmall);
            _circleLayer.SpriteManager.Root.Children.Add(_circleMedium);
            _circleLayer.SpriteManager.Root.Children.Add(_circleLarge);
            // The command word is added last on the same layer, so the hit test in OnTouchEnd can
            // return it.
            _circleLayer.SpriteManager.Root.Children.Add(_commandSprite);
        }

        public override void UpdateScore()
        {
            // The score is the number of correct taps before the level ended.
            Score = _numCorrect;
        }
    }
    #endregion
}
