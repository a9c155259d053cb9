/*
 * Runs a survival mini-game in which a player disc orbits a fixed center disc and has to stay
 * inside colored blots that are pulled in from far outside the screen, scoring while covered and
 * taking damage otherwise. OnActivated starts DoGame, which steps MainGameSequence through a fixed
 * list of rounds. Each round races endless loot and hole spawners against a gameplay coroutine
 * that either steers PathBlotter emitters around the center or spawns rings of blots directly.
 * OnUpdate advances the shared state every frame: it eases the player toward the touch-set angle,
 * pulls and shrinks every blot, hole and loot disc, hit-tests them, and then credits score or
 * damage. Damage builds up in _healthTime and is drawn as a red disc growing over the center; the
 * level completes when that disc fills the center or when the last round ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix.Screens;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using MiveNix;
using MiveNix.Input;
using Microsoft.Xna.Framework.Input;
using Taptitude.Upgrades;
using MiveNix.Layout;
using MiveNix.Audio;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    /// <summary>
    /// The spawn coroutines append to _blots, _holes and _upgrades, and OnUpdate moves, hit-tests
    /// and removes those discs. RemoveBlot takes a disc out of all three lists and the sprite tree
    /// at once.
    /// </summary>
    public class BlotsGameScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Turns on the upgrade inventory and lays the upgrade HUD out horizontally along the top
        /// edge. Of the selected upgrades, only HealthPotion is acted on, in OnUpgradeSelected.
        /// </summary>
        public BlotsGameScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Top;
        }

        public override string GetBackgroundImageAsset()
        {
            // Names no image asset; the scene is built from the circle sprites created in
            // LoadLevel.
            return null;
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Three overlay layers. The center, the player, the health disc and all texts go on
            // the foreground. Holes and loot go on the middle layer. Blots and the safe zone go on
            // the background.
            ForegroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            MiddleLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            BackgroundLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // Sits at (240, 400), the middle of the 480x800 area in _screenRect. Its radius of 75
            // also sets the blot shrink limit in UpdateBlots, the full health-disc size and the
            // starting size of the safe zone.
            _center = new TaptitudeCircleSprite(Content)
            {
                Position = new Vector2(240, 400),
                Radius = 75,
                Color = Color.White,
                StrokeColor = Color.Black,
                StrokeThickness = 5,
            };

            // The zero position is replaced on the first UpdatePlayerPosition, which puts the
            // player 100 units from the center along its Rotation.
            _player = new TaptitudeCircleSprite(Content)
            {
                Position = Vector2.Zero,
                Radius = 25,
                Rotation = _desiredRotation,
                StrokeThickness = 5,
                StrokeColor = Color.White,
                Color = Color.Black,
            };

            // Health indicator. It starts at radius 0 over the center, and UpdateHealth grows it
            // toward the center radius as damage time builds.
            _health = new CircleSprite()
            {
                Position = _center.Position,
                Radius = 0,
                Color = Color.Red * 0.5f,
                StrokeThickness = 0,
            };

            ForegroundLayer.SpriteManager.Root.Children.Add(_center);
            ForegroundLayer.SpriteManager.Root.Children.Add(_player);
            ForegroundLayer.SpriteManager.Root.Children.Add(_health);
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                return base.IsCustomAsyncLoadComplete;
            }
        }

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            // The score display is only enabled once loading is done. Its value comes from
            // UpdateScore copying _score.
            IsScoreEnabled = true;
            ScoreSprite.Position = ScoreSprite.Position;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Starts the round coroutine; DoGame completes the level after the last round.
            ExecuteSequence(DoGame());
            // Besides zeroing the streak, this records the current streak in stats.
            ResetMultiplier();
        }

        public override void OnPhoneDeactivated()
        {
            base.OnPhoneDeactivated();
            // Drops all per-touch state so that a touch that began before deactivation cannot
            // steer the player afterwards. OnTouchMove ignores ids missing from _touchLocations.
            _touchBegins.Clear();
            _touchEnds.Clear();
            _touchCaptures.Clear();
            _touchLocations.Clear();
        }
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);
        }

        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            base.OnUpgradeSelected(upgrade);

            // TryConsume is only attempted for the HealthPotion upgrade, and the heal runs only if
            // one unit could be consumed for this level.
            if (upgrade.SerializeName == "HealthPotion" &&
                upgrade.TryConsume(LevelDescriptor.ID, 1))
            {
                DoHealthPotion();
            }
        }

        private void DoHealthPotion()
        {
            // Heals by taking 0.1 s off the accumulated damage, clamped at zero. With the 1 s
            // limit in _totalHealthTime that is a tenth of the bar: 0.45 s becomes 0.35 s, and the
            // red disc shrinks from radius 33.75 to 26.25.
            _healthTime -= TimeSpan.FromSeconds(0.1f);

            if (_healthTime < TimeSpan.Zero)
            {
                _healthTime = TimeSpan.Zero;
            }

            // Resizes the health disc right away instead of waiting for the next update.
            UpdateHealth();
        }

        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            // Bonus coins are only credited while the level is still running.
            if (!IsComplete)
            {
                if (loot is CoinLoot)
                {
                    // Values per loot type: coin 1, dollar 5, dollar stack 25, diamond 100.
                    // Upgrade loot grants its upgrade instead of coins.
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
                else if (loot is UpgradeLoot)
                {
                    CollectUpgradeReward(loot as UpgradeLoot);
                }
            }
        }

        public TaptitudeCircleSprite Center
        {
            get
            {
                return _center;
            }
        }

        public TaptitudeCircleSprite Player
        {
            get
            {
                return _player;
            }
        }

        /// <summary>
        /// Assigned once in LoadLevel. Every spawn method and text helper adds sprites through
        /// these layers, so none of them may run before LoadLevel.
        /// </summary>
        public ScreenLayer ForegroundLayer
        {
            get;
            set;
        }

        public ScreenLayer MiddleLayer
        {
            get;
            set;
        }

        public ScreenLayer BackgroundLayer
        {
            get;
            set;
        }

        /// <summary>
        /// Returns white unless the BlotsPsychedelicTime upgrade is enabled; in that case
        /// successive calls fade through eight color pairs. Every call advances _blotCounter,
        /// colored or not, so the fade position depends on how many blots have been spawned
        /// overall.
        /// </summary>
        public Color GetBlotColor()
        {
            Color c = Color.White;

            if (EnabledUpgrades.ContainsKey("BlotsPsychedelicTime"))
            {
                int countdown = 25;

                // Position within the current fade. Counter 0 gives 0, counter 12 gives 12/24 =
                // 0.5, counter 24 gives exactly 1, and counter 25 wraps back to 0, so each pair
                // spans 25 blots.
                float ratio = (_blotCounter % countdown) / (float)(countdown - 1);

                Color start = Color.White;
                Color end = Color.White;

                Color red = Color.OrangeRed;
                Color lightblue = Color.LightBlue;
                Color green = Color.LimeGreen;
                Color orange = Color.Orange;
                Color yellow = Color.Yellow;
                Color pink = Color.HotPink;
                Color violet = Color.Lavender;

                // _psychoStage stays in 0..7. With the tests in this order, each stage picks one
                // pair whose end color is the next stage's start: 0 yellow to red, 1 red to light
                // blue, 2 light blue to green, 3 green to orange, 4 orange to yellow, 5 yellow to
                // pink, 6 pink to lavender (the %6 test wins over %3 and %2), 7 lavender to
                // yellow, then back to 0.
                if (_psychoStage % 8 == 0)
                {
                    start = yellow;
                    end = red;
                }
                else if (_psychoStage % 7 == 0)
                {
                    start = violet;
                    end = yellow;
                }
                else if (_psychoStage % 6 == 0)
                {
                    start = pink;
                    end = violet;
                }
                else if (_psychoStage % 5 == 0)
                {
                    start = yellow;
                    end = pink;
                }
                else if (_psychoStage % 4 == 0)
                {
                    start = orange;
                    end = yellow;
                }
                else if (_psychoStage % 3 == 0)
                {
                    start = green;
                    end = orange;
                }
                else if (_psychoStage % 2 == 0)
                {
                    start = lightblue;
                    end = green;
                }
                else
                {
                    start = red;
                    end = lightblue;
                }

                // Blends the pair's start and end colors at the fade position.
                c = Color.Lerp(start, end, ratio);

                // The stage only advances on the call that reaches ratio 1, when the counter is 24
                // modulo 25. The following call then begins the next pair at its start color.
                if (ratio >= 1)
                {
                    _psychoStage++;
                    _psychoStage %= 8;
                }
            }
            
            // Incremented even when the upgrade is off.
            _blotCounter++;

            return c;
        }

        /// <summary>
        /// Creates a scoring blot at pos with the current blot color. It is registered both in
        /// _blots, for movement and hit tests, and in the background layer, for drawing; RemoveBlot
        /// undoes both.
        /// </summary>
        private Blot SpawnBlot(Vector2 pos, float size, float speed)
        {
            Blot b = new Blot()
            {
                Color = GetBlotColor(),
                Radius = size,
                PullSpeed = speed,
                Position = pos,
            };
            _blots.Add(b);
            BackgroundLayer.SpriteManager.Root.Children.Add(b);

            return b;
        }

        private void SpawnHole(Blot blot)
        {
            if(blot != null)
            {
                // Random vector inside the square from (-1, -1) to (1, 1), normalized to unit
                // length to serve as a direction.
                Vector2 direction = MathUtil.RandomVector2(new Vector2(-1), new Vector2(1));
                direction.Normalize();

                // The hole radius lies between a sixth and a half of the parent blot's radius.
                float holeSize = MathUtil.RandomFloat(blot.Radius/6, blot.Radius/2);

                // Offsetting by blot radius minus hole radius puts the hole inside the blot,
                // touching its rim. A blot of radius 120 and a hole of 30 give a hole centered 90
                // out, spanning 60 to 120 from the blot center. The shared PullSpeed makes the
                // hole travel with its blot.
                Blot b = new Blot()
                {
                    Color = Color.Black,
                    Radius = holeSize,
                    PullSpeed = blot.PullSpeed,
                    Position = blot.Position + direction*(blot.Radius-holeSize),
                };
                _holes.Add(b);
                MiddleLayer.SpriteManager.Root.Children.Add(b);
            }
        }

        /// <summary>
        /// Places a hole at a given position and speed without a parent blot.
        /// </summary>
        private void SpawnHole(Vector2 pos, float size, float speed)
        {
            Blot b = new Blot()
            {
                Color = Color.Black,
                Radius = size,
                PullSpeed = speed,
                Position = pos,
            };
            _holes.Add(b);
            MiddleLayer.SpriteManager.Root.Children.Add(b);
        }


        /// <summary>
        /// Drops a collectible disc of radius 32 somewhere within three quarters of the parent
        /// blot's radius. It shares the parent's pull speed so it rides with the blot toward the
        /// center. The Loot object stored in Tag decides what HitTestLoot grants when it is
        /// touched.
        /// </summary>
        private void SpawnLoot(Blot blot, int minValue, int maxValue)
        {
            if (blot != null)
            {
                float radius = 32;

                Vector2 direction = MathUtil.RandomVector2(new Vector2(-1), new Vector2(1));
                direction.Normalize();

                Blot b = new Blot()
                {
                    StrokeColor = Color.Gold,
                    StrokeThickness = 5,
                    Color = Color.White,
                    Radius = radius,
                    PullSpeed = blot.PullSpeed,
                    Position = blot.Position + direction*MathUtil.RandomFloat(0, blot.Radius*0.75f),
                };

                // One random draw picks the kind: above 0.8 a random upgrade from the inventory
                // service, above 0.6 a diamond, otherwise a coin.
                float d = MathUtil.RandomFloat();

                if (d > 0.8f)
                {
                    UpgradeInventoryService inv = ServiceCache<UpgradeInventoryService>
                    .Get(TaptitudeGame);
                    Upgrade rand = inv.GetRandomLootUpgrade();
                    UpgradeLoot ul = new UpgradeLoot(this, rand, b, Vector2.Zero);
                    b.Tag = ul;
                }
                else if (d > 0.6f)
                {
                    DiamondLoot dl = new DiamondLoot(this, b, Vector2.Zero);
                    b.Tag = dl;
                }
                else
                {
                    CoinLoot cl = new CoinLoot(this, b, Vector2.Zero, 0);
                    b.Tag = cl;
                }
                
                // Loot discs go in _upgrades, the list HitTestLoot scans.
                _upgrades.Add(b);

                MiddleLayer.SpriteManager.Root.Children.Add(b);
            }
        }

        /// <summary>
        /// Same size and placement as SpawnLoot, but always an ExplosionLoot, which HitTestLoot
        /// turns into damage.
        /// </summary>
        private void SpawnBang(Blot blot)
        {
            if (blot != null)
            {
                float radius = 32;

                Vector2 direction = MathUtil.RandomVector2(new Vector2(-1), new Vector2(1));
                direction.Normalize();

                Blot b = new Blot()
                {
                    StrokeColor = Color.Gold,
                    StrokeThickness = 5,
                    Color = Color.White,
                    Radius = radius,
                    PullSpeed = blot.PullSpeed,
                    Position = blot.Position + direction*MathUtil.RandomFloat(0, blot.Radius*0.75f),
                };

                ExplosionLoot ul = new ExplosionLoot(this, b, Vector2.Zero);
                b.Tag = ul;

                _upgrades.Add(b);

                MiddleLayer.SpriteManager.Root.Children.Add(b);
            }
        }

        /// <summary>
        /// Called with discs from any of the three lists, so it removes from all of them;
        /// List.Remove just returns false for the lists that do not hold b.
        /// </summary>
        private void RemoveBlot(Blot b)
        {
            _blots.Remove(b);
            _holes.Remove(b);
            _upgrades.Remove(b);
            b.Parent.Children.Remove(b);
        }

        /// <summary>
        /// Coroutine that slides a text sprite in from one screen width (480) off to (x, y), drifts
        /// it, then throws it out past the edge and detaches it. With leftAlign false the text
        /// enters from the right and keeps moving left throughout; with leftAlign true every
        /// direction is mirrored.
        /// </summary>
        private IEnumerable<IOperation> SlideText(string text, bool leftAlign, float scale, float x, float y)
        {
            // 480 matches the screen width used by _screenRect. The call in MainGameSequence with
            // x = 510 therefore starts the text at 990.
            float move = 480 * (leftAlign ? -1 : 1);

            TextSprite textSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Position = new Vector2(x + move, y),
                HorizontalAlignment = (leftAlign ? TextHorizontalAlignment.Left : TextHorizontalAlignment.Right),
                Text = text,
                Scale = new Vector2(scale),
                DropShadow = new Vector2(scale) * 3,             
            };
            ForegroundLayer.SpriteManager.Root.Children.Add(textSprite);

            // The drift is a quarter of the scaled text width, but at least 50 units. A measured
            // width of 400 at scale 0.65 gives 400 * 0.65 / 4 = 65, while a short word gets the
            // minimum of 50. The sign makes the drift continue in the entry direction.
            float oldWidth = textSprite.MeasureSize.X * scale / 4;
            float twitch = Math.Min(-oldWidth, -50) * (leftAlign ? -1 : 1);
            float outMove = -600 * (leftAlign ? -1 : 1);

            // Each phase starts from the sprite's current position, so the three moves chain
            // without jumps: 0.5 s accelerating in, 1.5 s slow drift, then 0.5 s decelerating out.
            yield return BasicOps.RunClock(
                    new Vector2FromToAnimation(ClockManager)
                    {
                        From = textSprite.Position,
                        To = new Vector2(x, y),
                        Duration = 0.5f,
                        ProgressTransform = ProgressTransforms.Accelerate(2),
                        Apply = (v) =>
                        {
                            textSprite.Position = v;
                        }
                        
                    }
                    );

            yield return BasicOps.RunClock(
                    new Vector2FromToAnimation(ClockManager)
                    {
                        From = textSprite.Position,
                        To = new Vector2(x + twitch, y),
                        Duration = 1.5f,
                        Apply = (v) =>
                        {
                            textSprite.Position = v;
                        }
                        
                    }
                    );

            yield return BasicOps.RunClock(
                    new Vector2FromToAnimation(ClockManager)
                    {
                        From = textSprite.Position,
                        To = new Vector2(x + outMove, y),
                        Duration = 0.5f,
                        ProgressTransform = ProgressTransforms.Decelerate(2),
                        Apply = (v) =>
                        {
                            textSprite.Position = v;
                        }
                        
                    }
                    );

            // The sprite is only detached if it still has a parent.
            if (textSprite.Parent != null)
            {
                textSprite.Parent.Children.Remove(textSprite);
            }
        }

        /// <summary>
        /// Grows a white disc outward from the center radius by distance, over 0.25 s. While
        /// _safeZone is non-null, OnUpdate treats the player as safe wherever it is. With distance
        /// 100 the disc reaches radius 175, beyond the player's orbit of 100 plus its radius of 25.
        /// </summary>
        private IEnumerable<IOperation> ShowSafeZone(float distance)
        {
            // Waits until any earlier zone has been fully removed by EndSafeZone, so at most one
            // zone exists at a time.
            yield return BasicOps.WaitUntil((f) =>
                {
                    return _safeZone == null;
                });

            // Starts at the center's radius so that it grows out from under the center disc.
            _safeZone = new CircleSprite()
            {
                Position = _center.Position,
                Radius = _center.Radius,
                Color = Color.White,
                StrokeColor = Color.Black,
            };
            BackgroundLayer.SpriteManager.Root.Children.Add(_safeZone);

            yield return BasicOps.RunClock(
                new FloatFromToAnimation(ClockManager)
                {
                    From = _center.Radius,
                    To = _center.Radius + distance,
                    Duration = 0.25f,
                    Apply = (f) =>
                        {
                            _safeZone.Radius = f;
                        },
                    ProgressTransform = ProgressTransforms.Snake,
                }
                );
        }

        /// <summary>
        /// Shrinks the zone back to the center radius, and only then detaches it and clears
        /// _safeZone. Protection therefore lasts until the shrink animation completes.
        /// </summary>
        private IEnumerable<IOperation> EndSafeZone()
        {
            // Waits until a zone exists, so a call made before ShowSafeZone has created one does
            // not read a null _safeZone.
            yield return BasicOps.WaitUntil((f) =>
            {
                return _safeZone != null;
            });

            var anim = new FloatFromToAnimation(ClockManager)
            {
                From = _safeZone.Radius,
                To = _center.Radius,
                Duration = 0.25f,
                Apply = (f) =>
                {
                    _safeZone.Radius = f;
                },
                ProgressTransform = ProgressTransforms.Snake,
            };
            // Hooked up before RunClock, so the handler is in place when the animation finishes.
            anim.Complete += (s2, e2) =>
                {
                    BackgroundLayer.SpriteManager.Root.Children.Remove(_safeZone);
                    _safeZone = null;
                };

            yield return BasicOps.RunClock(anim);
        }

        /// <summary>
        /// Swings each blotter around the center by rotateAmount radians. The blotters move one
        /// after another, because each animation is yielded before the next one begins. The start
        /// angle is read from the blotter's current offset, and each frame places it at exactly
        /// _blotterDistance, so a blotter off that ring snaps onto it on the first frame.
        /// </summary>
        private IEnumerable<IOperation> Rotate(float duration, float rotateAmount,
            params PathBlotter[] blotters)
        {            
            foreach (PathBlotter b in blotters)
            {
                Vector2 start = b.Position - _center.Position;
                start.Normalize();
                float startRotation = MathUtil.UnitVectorToRotation(start);

                yield return BasicOps.RunClock(
                    new FloatFromToAnimation(ClockManager)
                    {
                        From = startRotation,
                        To = startRotation + rotateAmount,
                        Duration = duration,
                        Apply = (f) =>
                        {
                            Vector2 v = MathUtil.RotationToUnitVector(f);
                            // The position is recomputed from the angle each frame, so the blotter
                            // follows the arc rather than the chord.
                            b.Position = _center.Position + v * _blotterDistance;
                        }
                        
                    }
                    );
            }
        }

        /// <summary>
        /// Moves each blotter in a straight line to the point on the _blotterDistance ring opposite
        /// its current angle. From (240, 1400) it travels through the center (240, 400) to (240,
        /// -600). The trail of blots it leaves therefore cuts straight across the center instead of
        /// circling it.
        /// </summary>
        private IEnumerable<IOperation> CrossOver(float duration, params PathBlotter[] blotters)
        {
            foreach (PathBlotter b in blotters)
            {
                Vector2 start = b.Position - _center.Position;
                start.Normalize();
                // Adding pi flips the angle to the opposite direction.
                double d = MathUtil.UnitVectorToRotation(start) + Math.PI;
                Vector2 finalDirection = MathUtil.RotationToUnitVector((float)d);
                finalDirection.Normalize();

                yield return BasicOps.RunClock(
                    new Vector2FromToAnimation(ClockManager)
                    {
                        From = b.Position,
                        To = _center.Position + finalDirection * _blotterDistance,
                        Duration = duration,
                        Apply = (f) =>
                        {
                            b.Position = f;
                        }
                        
                    }
                    );
            }
        }

        /// <summary>
        /// First spends 20% of duration turning the blotters half a turn. Then, for the remaining
        /// 80%, each blotter is reset and held every frame at the point on the ring opposite the
        /// player, so it follows the player's rotation.
        /// </summary>
        private IEnumerable<IOperation> OppositeSide(float duration, params PathBlotter[] blotters)
        {
            // A half turn either way ends at the same spot; only the sweep direction differs.
            float r = (MathUtil.RandomBool() ? (float)-Math.PI : (float)Math.PI);
            
            yield return BasicOps.SubSequence(
                Rotate(duration*0.2f, r,
                    blotters
                    )
                );

            foreach (PathBlotter b in blotters)
            {
                b.Reset();
                // Placed before the animation, so the blotter is already opposite the player when
                // following starts. The 0-to-1 animation only paces the following; each frame
                // re-pins the blotter.
                b.Position = GetRelativePlayerPosition((float)Math.PI);

                yield return BasicOps.RunClock(
                        new FloatFromToAnimation(ClockManager)
                        {
                            From = 0,
                            To = 1,
                            Duration = duration*0.8f,
                            Apply = (f) =>
                                {
                                    b.Position = GetRelativePlayerPosition((float)Math.PI);
                                }
                        }
                        );
            }
        }

        /// <summary>
        /// Point on the _blotterDistance ring at the player's rotation plus rotateAmount; pi gives
        /// the spot straight across from the player.
        /// </summary>
        private Vector2 GetRelativePlayerPosition(float rotateAmount)
        {
            float r = _player.Rotation + rotateAmount;
            Vector2 v = MathUtil.RotationToUnitVector((float)r);
            return _center.Position + v * _blotterDistance;
        }

        /// <summary>
        /// Endless spawner. Each cycle waits twice for a random time between minDelay and maxDelay,
        /// so spawns come two delays apart: 0.5 to 10 s for the first round's 0.25 to 5. bangChance
        /// splits each spawn between an ExplosionLoot and ordinary loot.
        /// </summary>
        private IEnumerable<IOperation> LootSequence(float minDelay, float maxDelay, int minPrice, int maxPrice, float bangChance)
        {
            while (true)
            {
                yield return BasicOps.Wait(
                    MathUtil.RandomFloat(minDelay, maxDelay)
                    );

                // Emitters take priority, and loot goes on a random emitter's LastBlot; SpawnBang
                // and SpawnLoot do nothing when that is null. In rounds without emitters, loot
                // goes on a blot still outside the screen, so it arrives with that blot instead of
                // appearing in view.
                if (_blotters.Count > 0)
                {
                    PathBlotter b = _blotters[MathUtil.RandomInt(_blotters.Count)];

                    if (MathUtil.RandomFloat() < bangChance)
                    {
                        SpawnBang(b.LastBlot);
                    }
                    else
                    {
                        SpawnLoot(b.LastBlot, minPrice, maxPrice);
                    }
                }
                else if (_blots.Count > 0)
                {
                    Blot b = GetOffscreenBlot();

                    if (b != null)
                    {
                        if (MathUtil.RandomFloat() < bangChance)
                        {
                            SpawnBang(b);
                        }
                        else
                        {
                            SpawnLoot(b, minPrice, maxPrice);
                        }
                    }
                }

                yield return BasicOps.Wait(
                    MathUtil.RandomFloat(minDelay, maxDelay)
                    );
            }
        }

        /// <summary>
        /// Same cadence and blot choice as LootSequence, but it spawns holes. Rounds that want no
        /// holes pass float.MaxValue for both delays, so the first Wait practically never ends.
        /// </summary>
        private IEnumerable<IOperation> HoleSequence(float minDelay, float maxDelay)
        {
            while (true)
            {
                yield return BasicOps.Wait(
                    MathUtil.RandomFloat(minDelay, maxDelay)
                    );

                if (_blotters.Count > 0)
                {
                    PathBlotter b = _blotters[MathUtil.RandomInt(_blotters.Count)];
                    SpawnHole(b.LastBlot);
                }
                else if (_blots.Count > 0)
                {
                    Blot b = GetOffscreenBlot();

                    if (b != null)
                    {
                        SpawnHole(b);
                    }
                }

                yield return BasicOps.Wait(
                    MathUtil.RandomFloat(minDelay, maxDelay)
                    );
            }
        }

        /// <summary>
        /// Scans from the most recently added blot backwards and returns the first one whose
        /// bounding square lies entirely outside the 480x800 screen rectangle, or null if there is
        /// none. Blots are spawned on the ring at distance 1000, far outside the screen, so recent
        /// ones are checked first.
        /// </summary>
        private Blot GetOffscreenBlot()
        {
            Blot b = null;

            if (_blots.Count > 0)
            {
                for (int i = _blots.Count - 1; i >= 0; i--)
                {
                    Blot b2 = _blots[i];
                    // Square of half-size Radius around the blot. A blot at (240, -300) with
                    // radius 150 spans y from -450 to -150 and counts as offscreen.
                    Vector2 diag = new Vector2(b2.Radius);
                    BoundingRect r = new BoundingRect(b2.Position - diag, b2.Position + diag);

                    if (!BoundingRect.Intersect(_screenRect, r))
                    {
                        b = b2;
                        break;
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// Completes the level once every round of MainGameSequence has finished; damage can
        /// complete it earlier through UpdateHealth.
        /// </summary>
        private IEnumerable<IOperation> DoGame()
        {
            yield return BasicOps.SubSequence(MainGameSequence());

            OnLevelComplete();
        }

        private IEnumerable<IOperation> MainGameSequence()
        {
            // One entry per round, played in order. Hole delays of float.MaxValue switch holes off
            // for that round. StartDelay is how long the safe zone stays up before it starts to
            // shrink. RoundGameplay is a method called at the start of each round to build that
            // round's coroutine.
            RoundInfo[] banger = 
                {
                    new RoundInfo()
                    {
                        // The first round spawns no bangs; the second sets BangChance to 1, so
                        // every loot spawn becomes a bang.
                        BangChance=0f,
                        MinLootTime=0.25f,
                        MaxLootTime=5f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=StartingRound,
                        Message="Stay away from the dark..."
                    },
                    new RoundInfo()
                    {
                        BangChance=1f,
                        MinLootTime=0.5f,
                        MaxLootTime=8f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=StartingRound,
                        Message="Bangs are dangerous!"
                    },
                    new RoundInfo()
                    {
                        BangChance=0.2f,
                        MinLootTime=0.5f,
                        MaxLootTime=5f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=5,
                        RoundGameplay=PositionRound,
                        Message="Position is key"
                    },
                    new RoundInfo()
                    {
                        BangChance=0.1f,
                        MinLootTime=0.1f,
                        MaxLootTime=3f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=CrossoverRound,
                        Message="Collect the loot"
                    },
                    new RoundInfo()
                    {
                        BangChance=0.2f,
                        MinLootTime=0.5f,
                        MaxLootTime=5f,
                        MinHoleTime=5f,
                        MaxHoleTime=30f,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=HoleRound,
                        Message="Watch out for holes..."
                    },
                    new RoundInfo()
                    {
                        BangChance=0.05f,
                        MinLootTime=0.5f,
                        MaxLootTime=5f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 0,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=FastPathRound,
                        Message="Keep up!"
                    },
                    new RoundInfo()
                    {
                        BangChance=0.05f,
                        MinLootTime=0.1f,
                        MaxLootTime=5f,
                        MinHoleTime=float.MaxValue,
                        MaxHoleTime=float.MaxValue,
                        MinUpgradePrice = 200,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=ChooseRightPathRound,
                        Message="Choose the right path..."
                    },
                    new RoundInfo()
                    {
                        BangChance=0.2f,
                        MinLootTime=0.1f,
                        MaxLootTime=5f,
                        MinHoleTime=5f,
                        MaxHoleTime=20f,
                        MinUpgradePrice = 200,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=OppositeSideRound,
                        Message="Other Side!"
                    },
                    new RoundInfo()
                    {
                        BangChance=0.2f,
                        MinLootTime=0.1f,
                        MaxLootTime=5f,
                        MinHoleTime=10f,
                        MaxHoleTime=30f,
                        MinUpgradePrice = 200,
                        MaxUpgradePrice = int.MaxValue,
                        StartDelay=3,
                        RoundGameplay=SmallPathRound,
                        Message="Nice work"
                    }
                };

            // Order within each round: open the safe zone, wait until every blot left from the
            // previous round is gone, slide in the message, pause 2, then play.
            foreach (RoundInfo info in banger)
            {
                yield return BasicOps.SubSequence(
                        ShowSafeZone(100)
                        );

                // Blots from the previous round keep moving during this wait, while the safe zone
                // protects the player.
                yield return BasicOps.WaitUntil((f) =>
                    {
                        return _blots.Count == 0;
                    });

                yield return BasicOps.SubSequence(
                    SlideText(info.Message, false, 0.65f, 510, 650)
                );
                
                yield return BasicOps.Wait(2);

                // LootSequence and HoleSequence loop forever, so the race is settled by the third
                // branch. That branch runs the delayed safe-zone shutdown alongside the round's
                // own gameplay.
                yield return BasicOps.Race(new IOperation[]
                    {
                        BasicOps.SubSequence(
                            LootSequence(info.MinLootTime, info.MaxLootTime, info.MinUpgradePrice, info.MaxUpgradePrice, info.BangChance)
                        ),
                        BasicOps.SubSequence(
                            HoleSequence(info.MinHoleTime, info.MaxHoleTime)
                        ),
                        BasicOps.Parallel(new IOperation[]
                            {
                                BasicOps.SubSequence(new IOperation[]
                                    {
                                        BasicOps.Wait(info.StartDelay),
                                        BasicOps.SubSequence(
                                            EndSafeZone()
                                        )
                                    }),
                                BasicOps.SubSequence(
                                    info.RoundGameplay()
                                    )
                            })
                    });

                // Drops this round's emitters, so the next round's spawners cannot pick them and
                // UpdateBlotters stops calling CreateBlots on them. Their blots stay in _blots
                // until they are removed.
                _blotters.Clear();
            }
        }
        
        /// <summary>
        /// For 60 s of game time, keeps one emitter on the ring, starting at (240, 1400), and
        /// swings it by a randomly chosen 45, 90 or 180 degrees either way. Swings take 0.25, 0.5
        /// or 1 s, so the angular speed is always pi radians per second. The end time is only
        /// checked between swings.
        /// </summary>
        private IEnumerable<IOperation> StartingRound()
        {
            // Based on _totalElapsedTime, which only advances while play is running, so pauses do
            // not shorten the round.
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(60);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(35, 250),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 300,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(45), blotter)),
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(-45), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(90), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(-90), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(180), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(-180), blotter))
                    }); 
            }
        }

        /// <summary>
        /// Like StartingRound, but for 90 s, with swings at half the angular speed (90 degrees in 1
        /// s) and a 2 s crossover through the center added to the choices.
        /// </summary>
        private IEnumerable<IOperation> CrossoverRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(90);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(35, 250),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 300,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(CrossOver(2f, blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(45), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(-45), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(90), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(-90), blotter)),
                    BasicOps.SubSequence(Rotate(2, MathUtil.ToRadians(180), blotter)),
                    BasicOps.SubSequence(Rotate(2, MathUtil.ToRadians(-180), blotter))
                    }); 
            }
        }

        /// <summary>
        /// StartingRound's swing speeds plus the 2 s crossover, for 90 s. The holes themselves come
        /// from HoleSequence, which this round's entry enables with 5 to 30 s delays.
        /// </summary>
        private IEnumerable<IOperation> HoleRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(90);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(35, 250),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 300,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(CrossOver(2f, blotter)),
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(45), blotter)),
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(-45), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(90), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(-90), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(180), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(-180), blotter))
                    }); 
            }
        }

        /// <summary>
        /// StartingRound's moves for 90 s, but with pull speed 600 instead of 300 and a blot size
        /// range of 35 to 150 instead of 35 to 250.
        /// </summary>
        private IEnumerable<IOperation> FastPathRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(90);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(35, 150),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 600,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(45), blotter)),
                    BasicOps.SubSequence(Rotate(0.25f, MathUtil.ToRadians(-45), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(90), blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, MathUtil.ToRadians(-90), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(180), blotter)),
                    BasicOps.SubSequence(Rotate(1, MathUtil.ToRadians(-180), blotter))
                    }); 
            }
        }

        
        /// <summary>
        /// Spawns waves directly instead of using an emitter. Each cycle sends a full ring of
        /// evenly spaced blots at a random angle, then one lone blot of radius 100, each followed
        /// by a wait. Progress through the 90 s raises pull speed from 200 to 275 and cuts each
        /// wait from 0.75 s to 0.5 s; halfway through, speed is 237.5 and each wait is 0.625 s.
        /// </summary>
        private IEnumerable<IOperation> PositionRound()
        {
            TimeSpan duration = TimeSpan.FromSeconds(90);
            TimeSpan end = _totalElapsedTime + duration;

            while (_totalElapsedTime < end)
            {
                int count = MathUtil.RandomInt(15, 20);

                // Fraction of the round already played: with 30 s left, (90 - 30) / 90 = 0.667.
                float diff = (float)((duration.TotalSeconds - (end - _totalElapsedTime).TotalSeconds) / duration.TotalSeconds);
                
                SpawnCircle(count, count, 80, 120, 
                    MathHelper.Lerp(200, 275, diff), 
                    MathUtil.RandomFloat(0, MathHelper.TwoPi));

                yield return BasicOps.Wait(
                    MathHelper.Lerp(0.75f, 0.5f, diff)
                    );

                // A single larger blot at its own random angle between the rings.
                SpawnCircle(1, 1, 100, 100,
                    MathHelper.Lerp(200, 275, diff),
                    MathUtil.RandomFloat(0, MathHelper.TwoPi));

                yield return BasicOps.Wait(
                    MathHelper.Lerp(0.75f, 0.5f, diff)
                    );
            }
        }

        /// <summary>
        /// Places parts blots on the _blotterDistance ring at angles start + 2 * pi * i / count.
        /// count sets the spacing and parts says how many slots are filled, starting at start. (20,
        /// 10) fills half a ring with a blot every 18 degrees. (4, 3) puts blots at 0, 90 and 180
        /// degrees and leaves the 270 degree slot empty.
        /// </summary>
        private void SpawnCircle(int count, int parts, float minRadius, float maxRadius, float speed, float start)
        {
            for (int i = 0; i < parts; i++)
            {
                float rotation = start + MathHelper.TwoPi * i / (float)count;
                Vector2 unit = MathUtil.RotationToUnitVector(rotation);

                Vector2 pos = _center.Position + unit * _blotterDistance;

                SpawnBlot(pos, MathUtil.RandomFloat(minRadius, maxRadius), speed);
            }
        }

        /// <summary>
        /// Fires waves of blots with radius 75 and pull speed 300: a half ring, then six
        /// three-quarter rings 0.4 s apart. All waves share one rotation, so the empty quarter is
        /// at the same angle in each.
        /// </summary>
        private IEnumerable<IOperation> ChooseRightPathRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(90);

            float rotation = MathUtil.RandomFloat(0, MathHelper.TwoPi);

            while (_totalElapsedTime < end)
            {
                SpawnCircle(20, 10, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                yield return BasicOps.Wait(0.4f);
                SpawnCircle(4, 3, 75, 75, 300, rotation);
                // Turning back a quarter or half turn moves the gap for the next set. No wait
                // follows the last three-quarter ring, so it and the next half ring are spawned in
                // the same step, at the old and new rotations.
                rotation -= MathUtil.RandomBool() ? (float)Math.PI / 2 : (float)Math.PI;
            }
        }

        /// <summary>
        /// For 60 s, repeats OppositeSide with a 10 s duration on one fast emitter (pull speed 600,
        /// sizes 80 to 150). The Random call has a single choice, so it always picks that one.
        /// </summary>
        private IEnumerable<IOperation> OppositeSideRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(60);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(80, 150),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 600,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(OppositeSide(10, blotter))
                    }); 
            }
        }

        /// <summary>
        /// The last and longest round, 120 s. A fast emitter with sizes 50 to 120 either crosses
        /// the center in 0.5 or 0.25 s, or swings a quarter or half turn at pi radians per second.
        /// </summary>
        private IEnumerable<IOperation> SmallPathRound()
        {
            TimeSpan end = _totalElapsedTime + TimeSpan.FromSeconds(120);

            var blotter = new PathBlotter(BackgroundLayer, _blots, this)
            {
                BlotSizeRange = new Vector2(50, 120),
                Position = new Vector2(240, _center.Position.Y + _blotterDistance),
                PullSpeed = 600,
                IsActive = true,
            };

            _blotters.Add(blotter);

            while (_totalElapsedTime < end)
            {
                yield return BasicOps.Random(new IOperation[] {
                    BasicOps.SubSequence(CrossOver(0.5f, blotter)),
                    BasicOps.SubSequence(CrossOver(0.25f, blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, (float)Math.PI/2, blotter)),
                    BasicOps.SubSequence(Rotate(0.5f, (float)-Math.PI/2, blotter)),
                    BasicOps.SubSequence(Rotate(1, (float)Math.PI, blotter)),
                    BasicOps.SubSequence(Rotate(1, (float)-Math.PI, blotter))
                    }); 
            }
        }

        /// <summary>
        /// Publishes the float _score accumulated in OnUpdate to the base Score.
        /// </summary>
        public override void UpdateScore()
        {
            Score = _score;
        }

        /// <summary>
        /// Records the touch and steers toward it, unless the upgrade HUD handled this input. The
        /// HUD flag is cleared after every touch event, so it only applies to one event.
        /// </summary>
        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused && !IsComplete)
            {
                _touchBegins[id] = position;
                _touchLocations[id] = position;

                if (!UpgradeHudHandledInput)
                {
                    SetDesiredRotation(position);
                }
            }

            UpgradeHudHandledInput = false;
        }
        /// <summary>
        /// Only touches that began while play was running are in _touchLocations. A drag that
        /// started during a pause or after completion therefore never steers.
        /// </summary>
        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);

            if (!IsPaused && !IsComplete)
            {
                if (_touchLocations.ContainsKey(id))
                {
                    if (!UpgradeHudHandledInput)
                    {
                        SetDesiredRotation(position);
                    }
                }
            }

            UpgradeHudHandledInput = false;
        }
        /// <summary>
        /// The location entry is dropped even when paused or complete, so no id stays tracked after
        /// release. The release point still sets the direction while play is running.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (_touchLocations.ContainsKey(id))
            {
                _touchLocations.Remove(id);
            }

            if (!IsPaused && !IsComplete)
            {
                _touchEnds[id] = position;

                if (_touchCaptures.Contains(id))
                {
                    _touchCaptures.Remove(id);
                }

                if (!UpgradeHudHandledInput)
                {
                    SetDesiredRotation(position);
                }
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// The player heads for the angle of the touch as seen from the center, whatever its
        /// distance. A touch exactly on the center normalizes a zero vector; if that leaves
        /// _desiredRotation as NaN, the NaN check in UpdatePlayerPosition holds the player still.
        /// </summary>
        private void SetDesiredRotation(Vector2 position)
        {
            Vector2 v = position - _center.Position;
            v.Normalize();

            _desiredRotation = MathUtil.UnitVectorToRotation(v);
        }

        /// <summary>
        /// Eases the player's angle toward the desired one and places the player 100 units from the
        /// center. That is the center radius 75 plus the player radius 25, so the two discs touch.
        /// </summary>
        private void UpdatePlayerPosition(GameEngineTime time)
        {
            Vector2 u = MathUtil.RotationToUnitVector(_desiredRotation);
            Vector2 c = MathUtil.RotationToUnitVector(_player.Rotation);

            // Both angles pass through unit vectors and Atan2, so they land in (-pi, pi]. Their
            // difference can then reach up to 2 pi either way, and one wrap turns it the short way
            // round: a desired 170 degrees against a current -170 gives 340, wrapped to -20.
            double delta = Math.Atan2(u.Y, u.X) - Math.Atan2(c.Y, c.X);

            if (double.IsNaN(delta))
            {
                delta = 0;
            }
            else if (delta > Math.PI)
            {
                delta -= Math.PI * 2;
            }
            else if (delta < -Math.PI)
            {
                delta += Math.PI * 2;
            }
            
            // Turns by the remaining gap times 2 pi times the frame time, an exponential approach.
            // At 1/60 s per frame, about 10.5% of the gap is closed each frame.
            float d = (float)(delta * time.ElapsedGameTime.TotalSeconds * Math.PI * 2);
            
            _player.Rotation += d;

            Vector2 v = MathUtil.RotationToUnitVector((float)_player.Rotation);
            _player.Position = _center.Position + v * 100;
        }

        /// <summary>
        /// Pulls every disc in col straight toward the center at PullSpeed units per second, and
        /// shrinks it so it never reaches past the far rim of the center disc. Iterates backwards
        /// because RemoveBlot takes entries out of col.
        /// </summary>
        private void UpdateBlots(GameEngineTime time, List<Blot> col)
        {
            for (int i = col.Count - 1; i >= 0; i--)
            {
                Blot b = col[i];

                // A disc is dropped once its Expires time has passed on the game clock, or once it
                // sits exactly on the center.
                if (_totalElapsedTime > b.Expires || b.Position == _center.Position)
                {
                    RemoveBlot(b);
                }
                else
                {
                    Vector2 v = _center.Position - b.Position;
                    float len = v.Length();

                    float speed = (float)(time.ElapsedGameTime.TotalSeconds * b.PullSpeed);

                    // A step longer than the remaining distance would overshoot. The disc snaps to
                    // the center instead and is removed on the next update.
                    if (speed > len)
                    {
                        b.Position = _center.Position;
                    }
                    else
                    {
                        v.Normalize();
                        b.Position += v*speed;
                    }

                    // The limit is the distance to the center plus the center radius, so a disc
                    // may reach at most to the far side of the center disc. An oversized disc is
                    // pushed out by half the excess and given the old limit plus half the excess
                    // as radius, which equals its new distance plus 75. Radius 250 at distance 100
                    // gives limit 175 and excess 75, so the disc moves out to 137.5 with radius
                    // 212.5.
                    float currentDistance = (_center.Position - b.Position).Length() + _center.Radius;

                    float deltaRadius;

                    if (currentDistance < b.Radius)
                    {
                        deltaRadius = b.Radius - currentDistance;
                        b.Position -= v * (deltaRadius/2);
                        b.Radius = currentDistance + deltaRadius/2;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each emitter of the current round a chance to emit; with no emitters it does
        /// nothing.
        /// </summary>
        private void UpdateBlotters()
        {
            for (int i = 0; i < _blotters.Count; i++)
            {
                _blotters[i].CreateBlots();
            }
        }

        /// <summary>
        /// True if the player's center lies more than a fifth of the player's radius (5 units)
        /// inside any hole. This is the same margin HitTestBlots uses, so brushing an edge does not
        /// count.
        /// </summary>
        private bool HitTestHoles()
        {
            bool r = false;

            for (int i = 0; i < _holes.Count; i++)
            {
                Blot b = _holes[i];

                if ((b.Position - _player.Position).Length() <
                    (b.Radius - 0.2f * _player.Radius))
                {
                    r = true;
                    break;
                }
            }

            return r;
        }

        /// <summary>
        /// Handles each loot disc whose radius contains the player's center: the Loot in its Tag is
        /// collected, yellow particles are emitted and the disc is removed. Iterates backwards
        /// because RemoveBlot shrinks _upgrades.
        /// </summary>
        private void HitTestLoot()
        {
            for (int i = _upgrades.Count - 1; i >= 0; i--)
            {
                Blot b = _upgrades[i];

                if ((b.Position - _player.Position).Length() < b.Radius)
                {
                    for (int j = 0; j < b.Children.Count; j++)
                    {
                        // Tag holds the Loot set by SpawnLoot or SpawnBang; a disc without one is
                        // just removed.
                        Loot loot = b.Tag as Loot;

                        if (loot != null)
                        {
                            if (loot is ExplosionLoot)
                            {
                                // 0.2 s of damage is a fifth of the 1 s health bar, and the streak
                                // multiplier is lost as well.
                                _healthTime += TimeSpan.FromSeconds(0.2);
                                ResetMultiplier();
                                UpdateHealth();

                                ServiceCache<SoundManager>
                                .Get(TaptitudeGame)
                                .PlayEffect(
                                SoundEffectPlayFlags.None,
                                "Sounds\\Explosion1", 
                                "Sounds\\Explosion2");
                            }
                            loot.Collect();

                            for (int x = 0; x < 5; x++)
                            {
                                AddParticle(MiddleLayer, b.Position, Color.Yellow);
                            }
                        }
                    }
                    // Removed after handling, so the same disc cannot be collected again on the
                    // next frame.
                    RemoveBlot(b);
                }
            }
        }

        /// <summary>
        /// True as soon as the player's center is more than 5 units inside any scoring blot; stops
        /// at the first hit.
        /// </summary>
        private bool HitTestBlots()
        {
            bool r = false;

            for (int i = 0; i < _blots.Count; i++)
            {
                Blot b = _blots[i];

                if ((b.Position - _player.Position).Length() <
                    (b.Radius - 0.2f * _player.Radius))
                {
                    r = true;
                    break;
                }
            }

            return r;
        }

        /// <summary>
        /// The health disc radius is the center radius times the damage fraction, capped at 1: 0.4
        /// s of damage gives 30. After 1 s of damage the Min clamps the ratio to exactly 1, the
        /// radius equals 75, and the level ends.
        /// </summary>
        private void UpdateHealth()
        {
            _health.Radius = _center.Radius *
                (float)(((float)Math.Min((double)_totalHealthTime, _healthTime.TotalSeconds)) / _totalHealthTime);

            if (_health.Radius == _center.Radius)
            {
                OnLevelComplete();
            }
        }

        /// <summary>
        /// Per-frame step while playing: advance the game clock, move the player, move all three
        /// disc lists, let emitters emit, hit-test, then credit score or damage. Once the level is
        /// complete, it only sprays particles.
        /// </summary>
        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            if (!IsPaused && !IsComplete)
            {
                // The game clock only advances here, so round timers and blot expiry freeze during
                // pauses.
                _totalElapsedTime += time.ElapsedGameTime;

                UpdatePlayerPosition(time);

                UpdateBlots(time, _blots);
                UpdateBlots(time, _holes);
                UpdateBlots(time, _upgrades);

                UpdateBlotters();

                // Hit tests run after movement and emission, so they see this frame's positions.
                bool hitB = HitTestBlots();
                bool hitH = HitTestHoles();
                HitTestLoot();

                // The player is safe while the safe zone is up, or while inside a blot and not
                // over a hole. A hole cancels blot cover even if another blot overlaps it.
                if (_safeZone != null || (hitB && !hitH))
                {
                    UpdateScore(time);
                    _player.Color = Color.Black;
                    _bonusTime += time.ElapsedGameTime;
                }
                else
                {
                    _player.Color = Color.Red;
                    // Each unsafe frame adds its frame time to damage and restarts the streak.
                    // Accumulated unsafe time, minus potions, ends the level once it reaches one
                    // second.
                    _healthTime += time.ElapsedGameTime;
                    ResetMultiplier();
                }

                // Multiplier and health are refreshed every frame, after the safe or unsafe
                // decision.
                UpdateMultiplier();
                UpdateHealth();
            }
            else if (IsComplete)
            {
                // Five particles per frame at random points across the 480x800 screen once the
                // level is complete.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(ForegroundLayer, 
                        MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)),
                        Theme.ParticleColor);
                }
            }

            // Begin and end points only live for one frame and are cleared on every update, even
            // while paused.
            _touchBegins.Clear();
            _touchEnds.Clear();
        }

        /// <summary>
        /// 10 points per second times the multiplier: 2 s at 3x adds 60.
        /// </summary>
        private void UpdateScore(GameEngineTime time)
        {
            _score += (float)time.ElapsedGameTime.TotalSeconds * _scoreMultiplier * 10;
        }

        /// <summary>
        /// Saves the streak that just ended, in milliseconds, if it beats the stored best. The loss
        /// message only appears if a multiplier above 1 was active. Then the streak restarts at 1x
        /// with green score text. OnUpdate calls this on every unsafe frame.
        /// </summary>
        private void ResetMultiplier()
        {
            ServiceCache<StatsService>.Get(TaptitudeGame)
                .SetValueIfBetter("Blots_Longest_Streak", 
                _bonusTime.TotalMilliseconds);

            if (_scoreMultiplier != 1)
            {
                ShowMultiplier("lost multiplier!", 
                    Color.Red, 
                    new Vector2(240, 560));
            }

            _scoreMultiplier = 1;
            _bonusTime = TimeSpan.Zero;
            ScoreSprite.TextColor = Color.Green;
        }

        /// <summary>
        /// Raises the multiplier to 2x, 3x, 4x and 5x as the unbroken streak passes 15 s, 30 s, 1
        /// min and 2 min. The else-if chain with below-target tests raises at most one step per
        /// frame: at a 31 s streak already at 2x, the first test fails on the multiplier and the
        /// second sets 3x. Reaching 4x or 5x also increments a stat counter.
        /// </summary>
        private void UpdateMultiplier()
        {
            if (_bonusTime > TimeSpan.FromSeconds(15) && _scoreMultiplier < 2)
            {
                _scoreMultiplier = 2;

                ShowMultiplier("2x multiplier!", 
                    Color.GreenYellow, 
                    new Vector2(240, 240));
                
                ScoreSprite.TextColor = Color.GreenYellow;
            }
            else if (_bonusTime > TimeSpan.FromSeconds(30) && _scoreMultiplier < 3)
            {
                _scoreMultiplier = 3;
                
                ShowMultiplier("3x multiplier!", 
                    Color.Yellow, 
                    new Vector2(240, 240));
                
                ScoreSprite.TextColor = Color.Yellow;
            }
            else if (_bonusTime > TimeSpan.FromMinutes(1) && _scoreMultiplier < 4)
            {
                _scoreMultiplier = 4;
                
                ShowMultiplier("4x multiplier!", 
                    Color.Orange, 
                    new Vector2(240, 240));
                
                ServiceCache<StatsService>.Get(TaptitudeGame)
                    .AddStatValue("Blots_4x_Multipliers", 1);
                
                ScoreSprite.TextColor = Color.Orange;
            }
            else if (_bonusTime > TimeSpan.FromMinutes(2) && _scoreMultiplier < 5)
            {
                _scoreMultiplier = 5;
                
                ShowMultiplier("5x multiplier!",
                    Color.OrangeRed,
                    new Vector2(240, 240));
                
                ServiceCache<StatsService>.Get(TaptitudeGame)
                    .AddStatValue("Blots_5x_Multipliers", 1);
                
                ScoreSprite.TextColor = Color.OrangeRed;
            }
        }

        /// <summary>
        /// Pops up a colored message whose scale and color both follow one animated 0-to-1 value.
        /// Once that animation completes, a Timer on ClockManager removes the text from the
        /// foreground layer.
        /// </summary>
        private void ShowMultiplier(string t, Color color, Vector2 position)
        {
            Vector2 scale = new Vector2(1);

            TextSprite text = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Text = t,
                Position = position,
                Scale = new Vector2(0),
                Color = color,
            };
            ForegroundLayer.SpriteManager.Root.Children.Add(text);

            var anim = new FloatFromToAnimation(ClockManager)
            {
                From = 0,
                To = 1,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Snake,
                Apply = (v) =>
                {
                    // Multiplying an XNA Color by v scales alpha along with RGB, so the text fades
                    // as it scales.
                    text.Color = color * v;
                    text.Scale = scale * v;
                },
            };

            anim.Start();
            anim.Complete += (s, e) =>
                {
                    new Timer(ClockManager, 2, true, (s2, e2) =>
                        {
                            ForegroundLayer.SpriteManager.Root.Children.Remove(text);
                        });
                };
        }
        
        /// <summary>
        /// Counts every GetBlotColor call; gives the 25-step fade position.
        /// </summary>
        private uint _blotCounter = 0;
        /// <summary>
        /// Index 0..7 of the current psychedelic color pair.
        /// </summary>
        private int _psychoStage = 0;

        /// <summary>
        /// Accumulated score as a float; UpdateScore() copies it into Score.
        /// </summary>
        private float _score = 0;
        
        private TaptitudeCircleSprite _center;
        private TaptitudeCircleSprite _player;

        private CircleSprite _health;
        /// <summary>
        /// Non-null from ShowSafeZone until EndSafeZone's shrink finishes; while it is set,
        /// OnUpdate treats the player as safe.
        /// </summary>
        private CircleSprite _safeZone;
        /// <summary>
        /// The 480x800 screen area used by GetOffscreenBlot; its middle is the center disc's
        /// position.
        /// </summary>
        private BoundingRect _screenRect = new BoundingRect(new Vector2(0, 0), new Vector2(480, 800));

        /// <summary>
        /// Target orbit angle set from touches; also the player's starting Rotation in LoadLevel.
        /// </summary>
        private float _desiredRotation = MathHelper.PiOver2;
        /// <summary>
        /// Radius of the ring where emitters and ring waves place their blots, far outside the
        /// 480x800 screen.
        /// </summary>
        private float _blotterDistance = 1000;
        /// <summary>
        /// Seconds of damage that fill the health disc and end the level.
        /// </summary>
        private float _totalHealthTime = 1;
        /// <summary>
        /// Accumulated damage time. Unsafe frames and explosions raise it; DoHealthPotion lowers
        /// it, never below zero.
        /// </summary>
        private TimeSpan _healthTime = TimeSpan.Zero;

        /// <summary>
        /// Current score multiplier, from 1 to 5.
        /// </summary>
        private float _scoreMultiplier = 1;
        /// <summary>
        /// Length of the current unbroken safe streak; drives UpdateMultiplier and the
        /// longest-streak stat.
        /// </summary>
        private TimeSpan _bonusTime = TimeSpan.Zero;

        /// <summary>
        /// Game clock for round timing and blot expiry.
        /// </summary>
        private TimeSpan _totalElapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Scoring blots; also handed to every PathBlotter that is created.
        /// </summary>
        private List<Blot> _blots = new List<Blot>();
        /// <summary>
        /// Black discs that cancel blot cover.
        /// </summary>
        private List<Blot> _holes = new List<Blot>();
        /// <summary>
        /// Loot and bang discs, scanned by HitTestLoot.
        /// </summary>
        private List<Blot> _upgrades = new List<Blot>();
        /// <summary>
        /// Emitters of the running round, cleared after each round.
        /// </summary>
        private List<PathBlotter> _blotters = new List<PathBlotter>();

        private List<int> _touchCaptures = new List<int>();
        /// <summary>
        /// Per-id start points, cleared on every update.
        /// </summary>
        private Dictionary<int, Vector2> _touchBegins = new Dictionary<int, Vector2>();
        /// <summary>
        /// Ids of held touches that began during play, with their last known point.
        /// </summary>
        private Dictionary<int, Vector2> _touchLocations = new Dictionary<int, Vector2>();
        /// <summary>
        /// Per-id release points, cleared on every update.
        /// </summary>
        private Dictionary<int, Vector2> _touchEnds = new Dictionary<int, Vector2>();

        /// <summary>
        /// Settings for one round of MainGameSequence; the delay values are passed straight to
        /// BasicOps.Wait.
        /// </summary>
        private class RoundInfo
        {
            public int MinUpgradePrice { get; set; }
            public int MaxUpgradePrice { get; set; }
            public float MinLootTime { get; set; }
            public float MaxLootTime { get; set; }
            public float BangChance { get; set; }
            public float MinHoleTime { get; set; }
            public float MaxHoleTime { get; set; }
            public float StartDelay { get; set; }
            public string Message { get; set; }

            /// <summary>
            /// A factory rather than a ready sequence, so each round builds a fresh iterator when
            /// it starts.
            /// </summary>
            public Func<IEnumerable<IOperation>> RoundGameplay { get; set; }
        }
    }
}
