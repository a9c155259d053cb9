/*
 * Runs a timed, downward-scrolling variant of the bounce level. The player starts with 30 seconds
 * on a clock shown in ReasonText. Hitting a killer platform takes off 15 seconds and tints the
 * screen red for a moment, and timer loot adds seconds back. The level ends when the clock reaches
 * zero. Platforms are spawned below the ball and removed once they scroll off the top. Distance is
 * measured downward from OffsetZero, and the stage list picks harder spawner mixes as that
 * distance grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveNix;
using Microsoft.Xna.Framework;
using MiveNix.Screens;
using MiveNix.Core;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using Taptitude.Sprites;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Descriptors;

namespace Taptitude.Screens
{
    public class VelranexDropScreen : VelranexScreen
    {
        public VelranexDropScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Switched on before any platform or loot is spawned. TrySpawnLoot reads the same flag
            // to decide which of two platforms lies lower.
            PlatformSpawner.ShouldSpawnDown = true;
        }

        /// <summary>
        /// The clock pulse animation currently running, if any. DoTimeAnimation stops it before
        /// starting a new one, so overlapping pulses don't fight over ReasonText.Scale.
        /// </summary>
        Vector2FromToAnimation _clockScaleAnim = null;
        RectangleSprite _rectangle = null;
        /// <summary>
        /// Counts down in OnUpdate and is clamped at zero there. Penalties subtract from it and
        /// timer loot adds to it, with no upper bound.
        /// </summary>
        TimeSpan _timeRemaining = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Spans the whole 480 by 800 screen from the origin. The rectangle built from it covers
        /// the full background.
        /// </summary>
        BoundingRect _tapArea = new BoundingRect(new Vector2(0, 0), new Vector2(480, 800));
        readonly TimeSpan _penaltyDelay = TimeSpan.FromSeconds(0.25);
        /// <summary>
        /// Counts down every frame and tints the screen while it is positive. It starts at -5
        /// seconds so there is no tint at the start, and each penalty resets it to _penaltyDelay.
        /// </summary>
        TimeSpan _penaltyTime = TimeSpan.FromSeconds(-5);

        public override void OnLoadComplete()
        {
            base.OnLoadComplete();

            // Swaps the clock text and the score: the clock moves to where the score was, and the
            // score goes 35 units above the clock's old place.
            var pos = ReasonText.Position;
            ReasonText.Position = ScoreSprite.Position;
            ScoreSprite.Position = pos - new Vector2(0, 35);

            // Stays transparent except while a penalty is active, when OnUpdate gives it a dark
            // red tint.
            _rectangle = new RectangleSprite()
            {
                Position = _tapArea.Center,
                Width = _tapArea.Width,
                Height = _tapArea.Height,
                Color = Color.Transparent
            };

            BackgroundLayer.SpriteManager.Root.Children.Add(_rectangle);
        }

        protected override void SetStages()
        {
            // Each stage's Height is compared against the last spawn height by ShouldUseStage. The
            // integer multipliers and the + and % operators on spawners are defined on the spawner
            // types.
            Stages = new List<VelranexBounceStage>()
            {
                new VelranexBounceStage()
                {
                    Height = 0,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new StaticPlatformSpawner()
                        }),
                },

                new VelranexBounceStage()
                {
                    Height = 2000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*new GapSpawner(new BreakingPlatformSpawner()),
                            3*new StaticPlatformSpawner(),
                            new BreakingPlatformSpawner(),
                            new DropBoostPlatformSpawner(),
                            new MovingSpawner(new StaticPlatformSpawner()),
                            new DeathPlatformSpawner()
                        }),
                },

                new VelranexBounceStage()
                {
                    Height = 10000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new StaticPlatformSpawner(),
                            new DeathPlatformSpawner(), 
                            new DropBoostPlatformSpawner(),
                            new RepeaterSpawner(5, new BreakingPlatformSpawner()),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 13000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*new GapSpawner(new StaticPlatformSpawner()), 
                            new DropBoostPlatformSpawner(), 
                            new BreakingPlatformSpawner(), 
                            2*new MovingSpawner(new DeathPlatformSpawner()), 
                            5*new MovingSpawner(new BreakingPlatformSpawner())
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 20000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*new DropBoostPlatformSpawner(), 
                            new DinkyPlatformSpawner(), 
                            5*new MovingSpawner(new BreakingPlatformSpawner()),
                            3*new MovingSpawner(new DeathPlatformSpawner()), 
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 30000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new GapSpawner(new BreakingPlatformSpawner()) + new GapSpawner(new DeathPlatformSingleSpawner()), 
                            3*new DinkyPlatformSpawner(), 
                            new DropBoostPlatformSpawner(),
                        })
                },
                
                new VelranexBounceStage()
                {
                    Height = 40000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*((new DinkyPlatformSpawner() % new MovingSpawner(new DeathPlatformSpawner())) % new BreakingPlatformSpawner()), 
                            1*new DeathPlatformSingleSpawner(), 
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 50000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new DropBoostPlatformSpawner(), 
                            new DeathBridgePlatformSpawner(),
                            3*new DeathBridgePlatformSpawner(),
                            new MovingSpawner(new BreakingPlatformSpawner()), 
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 60000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new GapSpawner(new BreakingPlatformSpawner()) + new GapSpawner(new DeathPlatformSingleSpawner()),
                            3*new DeathBridgePlatformSpawner(),
                            2*new DropBoostPlatformSpawner()
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 70000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*(new MovingSpawner(new DeathPlatformSpawner()) + new DeathBridgePlatformSpawner()),
                            (new DinkyPlatformSpawner() + new GapSpawner(new DeathPlatformSingleSpawner()))
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 80000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*new MovingSpawner(new DinkyPlatformSpawner()),
                            3*new MovingSpawner(new BreakingPlatformSpawner()),
                            2*new MovingSpawner(new DeathPlatformSingleSpawner()),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 90000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            2*new MovingSpawner(new DeathPlatformSingleSpawner()) + new DeathPlatformSpawner(), 
                            new DropBoostPlatformSpawner(),
                            new GapSpawner(new BreakingPlatformSpawner())
                        })
                },

                new VelranexBounceStage()
                {
                    Height = 100000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            30*new MovingSpawner(new DropBoostPlatformSpawner()),
                        })
                },
                                       
            };
        }

        public override void OnHitKillerPlatform()
        {
            base.OnHitKillerPlatform();

            // Starts the red flash, which lasts 0.25 seconds as OnUpdate counts _penaltyTime down.
            _penaltyTime = _penaltyDelay;

            int timingPenalty = 15;
            // The time can go below zero here. The next OnUpdate clamps it to zero and, if the
            // level is not yet complete, ends the run.
            _timeRemaining -= TimeSpan.FromSeconds(timingPenalty);
            DoTimeAnimation();
        }

        /// <summary>
        /// Pulses the clock text up to 1.3 times over 0.25 seconds, then back to 1 over another
        /// 0.25 seconds. Both steps start from the current scale, so a pulse that interrupts
        /// another carries on smoothly.
        /// </summary>
        protected void DoTimeAnimation()
        {
            if (_clockScaleAnim != null)
                _clockScaleAnim.Stop();

            _clockScaleAnim = new Vector2FromToAnimation(ClockManager)
            {
                From = ReasonText.Scale,
                To = new Vector2(1.3f),
                Duration = 0.25,
                Apply = v => ReasonText.Scale = v
            };
            _clockScaleAnim.Start();
            // The handler is attached after Start. It replaces _clockScaleAnim with the shrink
            // animation, so a later call stops whichever half is running.
            _clockScaleAnim.Complete += (s, e) =>
            {
                _clockScaleAnim = new Vector2FromToAnimation(ClockManager)
                {
                    From = ReasonText.Scale,
                    To = new Vector2(1),
                    Duration = 0.25,
                    Apply = v => ReasonText.Scale = v
                };
                _clockScaleAnim.Start();
            };
        }

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // The countdown only runs while the level is active. Once IsComplete is set, the time
            // freezes and Die and OnLevelComplete are not called again.
            if (!IsComplete)
            {
                _timeRemaining -= time.ElapsedGameTime;
                if (_timeRemaining < TimeSpan.Zero)
                    _timeRemaining = TimeSpan.Zero;

                // The time is displayed after clamping, so the text never shows a negative value.
                ReasonText.Text = LevelManager.TimeConverter((float)_timeRemaining.TotalMilliseconds);

                if (_timeRemaining <= TimeSpan.Zero)
                {
                    _velranex.Die(ClockManager);
                    OnLevelComplete();
                }
            }

            if (_penaltyTime > TimeSpan.Zero)
            {
                _rectangle.Color = Color.DarkRed * 0.25f;
            }
            else
            {
                _rectangle.Color = Color.Transparent;
            }

            // Counts down even after the level completes, so a tint still showing when the clock
            // hits zero will still clear.
            _penaltyTime -= time.ElapsedGameTime;
        }

        public override void ResetUpgrades(Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // The InertialDampener upgrade lowers the bounce amplifier from 0.5 to 0.3. BlackHole
            // raises the fall velocity from 15 to 20.
            _velranex.BounceVelocityAmplifier = EnabledUpgrades.ContainsKey("InertialDampener") ? 0.3f : 0.5f;
            _velranex.FallVelocity = EnabledUpgrades.ContainsKey("BlackHole") ? 20 : 15;
        }

        protected override void TrySpawnLoot(VelranexBouncePlatform plat)
        {
            // The chance of timer loot rises linearly with distance: 0.1 at zero and 0.2 from
            // 100000 on. For example, at 50000 it is 0.15. When the roll fails, the base loot
            // logic runs instead.
            var chance = MathHelper.Lerp(0.1f, 0.2f, Math.Min(1, CurrentDistanceScore / 100000));

            if (MathUtil.RandomFloat(0, 1) < chance)
            {
                // When spawning downward, LastPlatform has the larger Y and the loot goes at the
                // new platform's X. Otherwise the roles swap.
                float biggestPosition = PlatformSpawner.ShouldSpawnDown ? LastPlatform.Position.Y : plat.Position.Y;
                float smallestPosition = PlatformSpawner.ShouldSpawnDown ? plat.Position.Y : LastPlatform.Position.Y;
                var xPosition = PlatformSpawner.ShouldSpawnDown ? plat.Position.X : LastPlatform.Position.X;
                
                // The result is the smaller of the midpoint and the smaller Y minus 30. With
                // platforms at 1000 and 1200 the midpoint is 1100, so the loot sits at Y 970.
                Vector2 lootPos = new Vector2(xPosition, Math.Min(smallestPosition - 30, MathHelper.Lerp(smallestPosition, biggestPosition, 0.5f)));
                TimerLoot loot = new TimerLoot(this, _platformLayer.SpriteManager.Root, lootPos);
                _loot.Add(loot);
            }
            else
            {
                base.TrySpawnLoot(plat);
            }
        }

        protected override void OnLootHit(Loot loot)
        {
            if (loot is TimerLoot)
            {
                // The HourGlass upgrade raises the bonus from 5 to 8 seconds. The clock pulses so
                // the player sees the added time.
                float time = EnabledUpgrades.ContainsKey("HourGlass") ? 8 : 5;

                _timeRemaining += TimeSpan.FromSeconds(time);
                DoTimeAnimation();
            }
            else
            {
                // Any loot other than TimerLoot goes to the base collection handling.
                base.OnLootCollected(loot);
            }
        }

        protected override void SpawnStartPlatform()
        {
            // The loop body runs exactly once.
            for (int i = 0; i < 1; i++)
            {
                // Only None and TwentyFiveThousand assign a platform. Any other mode leaves
                // LastPlatform as it already was, and that platform is then positioned and added.
                switch (QuickStartMode)
                {
                    case QuickStartMode.None:
                        LastPlatform = new StaticPlatform(ScreenManager.Game.Content, ClockManager);
                        break;
                    case QuickStartMode.TwentyFiveThousand:
                        LastPlatform = new QuickStart1Platform(ScreenManager.Game.Content, ClockManager);
                        break;
                }

                // Places the platform one ball radius below OffsetZero, directly under the ball's
                // X.
                LastPlatform.Position = new Vector2(_velranex.Position.X, OffsetZero + _velranex.Radius);
                _platformLayer.SpriteManager.Root.Children.Add(LastPlatform);
                _platforms.Add(LastPlatform);
            }
        }

        /// <summary>
        /// The Y coordinate that counts as zero distance. Score, high-score marker and camera
        /// position are all measured from it.
        /// </summary>
        protected override float OffsetZero
        {
            get { return 400; }
        }

        protected override Vector2 GetHighScorePosition(float highScore)
        {
            // The high-score marker is drawn at X 240, the middle of the 480-wide tap area, at the
            // Y that distance corresponds to.
            return new Vector2(240, OffsetZero + highScore);
        }

        protected override Vector2 GetCameraDesiredPosition(BasicCamera basicCam)
        {
            // Follows the deepest point reached, not the ball's current Y, and never goes above Y
            // 400. For example, with a score of 1000 the camera aims at Y 1400.
            return new Vector2(basicCam.DesiredPosition.X, Math.Max(CurrentDistanceScore + OffsetZero, 400));
        }

        protected override void UpdateCurrentDistanceScore(Vector2 newPos)
        {
            // The score only ever grows. Bouncing back up leaves it unchanged, so the camera above
            // never scrolls back.
            CurrentDistanceScore = Math.Max(CurrentDistanceScore, newPos.Y - OffsetZero);
        }

        /// <summary>
        /// Left empty: the ball falling past the bottom of the screen has no effect on this screen.
        /// </summary>
        protected override void OnVelranexBelowScreen()
        {

        }

        protected override float EndGameHeight
        {
            get { return 130000; }
        }

        protected override bool ShouldSpawnEndgame(float lastHeight)
        {
            // Endgame spawning starts only once the last spawn height goes past 130000, beyond the
            // deepest stage threshold of 100000.
            return lastHeight > EndGameHeight;
        }

        protected override bool ShouldUseStage(VelranexBounceStage stage, float lastHeight)
        {
            // A stage qualifies while its Height is still greater than the last spawn height.
            return stage.Height > lastHeight;
        }

        protected override bool NeedSpawn(float topY, float bottomY)
        {
            // A new platform is needed whenever the bottom edge of the view has moved below the
            // most recently spawned platform.
            return bottomY > LastPlatform.Position.Y;
        }

        protected override bool NeedRemovePlatform(VelranexBouncePlatform plat, float topY, float bottomY)
        {
            // A platform is removed once its lower half-height edge has scrolled above the top of
            // the view.
            return plat.Position.Y + plat.BoundingRectangle(1).Height / 2 < topY;
        }

        protected override bool NeedRemoveLoot(Loot loot, float topY, float bottomY)
        {
            // Same test as for platforms, but the sprite height is scaled by the sprite's Y scale
            // first.
            return loot.Sprite.Position.Y + (loot.Sprite.BoundingRectangle(1).Height * loot.Sprite.Scale.Y) / 2 < topY;
        }

        protected override int GetNumCoinsToSpawn(VelranexBouncePlatform plat)
        {
            // MathHelper.Lerp does not clamp, and the cast truncates. A 125-unit gap below
            // LastPlatform gives 3 coins, 250 gives 5, and 500 gives 9.
            return (int)MathHelper.Lerp(1, 5, ((plat.Position.Y - LastPlatform.Position.Y) / 250));
        }

        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                // A fixed screen point near the top left. It is mapped through the inverse of the
                // ball layer's first camera transform to get world coordinates.
                var pos = new Vector2(40, 150);
                var mat = Matrix.Invert(_ballLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                return Vector2.Transform(pos, mat);
            }
        }

        public override Vector2 TimePositionInCameraSpace
        {
            get
            {
                // A point 20 units below the clock text, converted from screen to world
                // coordinates the same way as the coin position.
                var pos = ReasonText.Position + new Vector2(0, 20);
                var mat = Matrix.Invert(_ballLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                return Vector2.Transform(pos, mat);
            }
        }
    }
}
