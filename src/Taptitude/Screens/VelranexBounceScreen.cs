/*
 * Sets up the climbing version of the ball level on top of the shared base screen, which drives
 * play and calls back into the two overrides here. SetStages replaces the base screen's stage list
 * with thirteen stages, from Height 0 down to -100000. Each stage pairs a height with a
 * RandomSpawner, built from platform spawners that are combined with the *, + and % operators.
 * OnVelranexHeightGained passes each height change to the base handler and also records upward
 * gains in the "HeightGained" stat. The class keeps no fields of its own, so all level state lives
 * in the base class.
 */
using System.Collections.Generic;
using MiveNix;
using Microsoft.Xna.Framework;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Graphics;
using Taptitude.Sprites;
using MiveNix.Util;
using Microsoft.Xna.Framework.Input.Touch;
using Taptitude.Descriptors;
using Taptitude.Stats;

namespace Taptitude.Screens
{
    /// <summary>
    /// Climbing level: the ball bounces upward, so stage heights grow more negative as the player
    /// rises and each stage takes over from the one before it.
    /// </summary>
    public class VelranexBounceScreen : VelranexScreen
    {
        /// <summary>
        /// Passes both arguments straight to the base screen and adds no setup of its own. This
        /// means the spawn direction and other level state are whatever the base class and shared
        /// spawner settings already hold.
        /// </summary>
        public VelranexBounceScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
        }

        /// <summary>
        /// Adds only positive gains to the "HeightGained" stat, so falling back never lowers the
        /// stat.
        /// </summary>
        protected override void OnVelranexHeightGained(float amount)
        {
            // The base handler runs first for every amount, including zero and negative ones, so
            // only the stat update below is filtered.
            base.OnVelranexHeightGained(amount);

            // An amount of 12.5 adds 12.5 to the stat, while a fall that arrives as -8, or an
            // amount of 0, adds nothing. The stats service is fetched from ServiceCache on each
            // positive call rather than stored in a field.
            if (amount > 0)
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("HeightGained", amount);
        }

        /// <summary>
        /// Stages are listed in order of height. A number times a spawner appears to add that
        /// spawner several times to the random pool, which makes its type more common than the
        /// one-off entries in the same stage.
        /// </summary>
        protected override void SetStages()
        {
            // Assigns a fresh list each time the method runs, replacing any stages set before.
            // Heights step from 0 to -100000, spaced 2000 to 10000 apart. The -2000 stage lists
            // 3*StaticPlatformSpawner four separate times alongside seven single entries. The
            // -40000 and -100000 stages each hold a single entry built with a multiplier.
            Stages = new List<VelranexBounceStage>()
            {
                new VelranexBounceStage()
                {
                    // The first stage starts at the spawn line and uses only static platforms, so
                    // the opening stretch has no hazards.
                    Height = 0,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new StaticPlatformSpawner()
                        }),
                },

                new VelranexBounceStage()
                {
                    Height = -2000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            3*new StaticPlatformSpawner(),
                            3*new StaticPlatformSpawner(),
                            3*new StaticPlatformSpawner(),
                            3*new StaticPlatformSpawner(),
                            new BreakingPlatformSpawner(),
                            new DinkyPlatformSpawner(),
                            new SuperBouncePlatformSpawner(),
                            new FloatyBouncePlatformSpawner(),
                            new FadeAwayPlatformSpawner(),
                            new MovingSpawner(new StaticPlatformSpawner()),
                            new DeathPlatformSpawner()
                        }),
                },

                new VelranexBounceStage()
                {
                    Height = -10000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new StaticPlatformSpawner(),
                            new SuperBouncePlatformSpawner(),
                            new RepeaterSpawner(5, new BreakingPlatformSpawner()),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -13000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new StaticPlatformSpawner(),
                            new SuperBouncePlatformSpawner(),
                            new FloatyBouncePlatformSpawner(),
                            new BreakingPlatformSpawner(),
                            5 * new MovingSpawner(new StaticPlatformSpawner()),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -20000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            5*new StaticPlatformSpawner(),
                            5*new MovingSpawner(new BreakingPlatformSpawner()),
                            3*new DinkyPlatformSpawner(), 
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -30000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            5*new MovingSpawner(new DeathPlatformSpawner()), 
                            5*new DinkyPlatformSpawner(), 
                            new SuperBouncePlatformSpawner()
                        })
                },
                
                new VelranexBounceStage()
                {
                    Height = -40000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            10*(new FadeAwayPlatformSpawner() % new MovingSpawner(new FadeAwayPlatformSpawner()))
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -50000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            new FloatyBouncePlatformSpawner(),
                            new DeathBridgePlatformSpawner(),
                            3*new DeathBridgePlatformSpawner(),
                            3*new MovingSpawner(new StaticPlatformSpawner()), 
                            7*new BreakingPlatformSpawner(), 
                            5*new DinkyPlatformSpawner(), 
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -60000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            5*new EdgePlatformSpawner(new BreakingPlatformSpawner(), 1),
                            new DeathBridgePlatformSpawner(),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -70000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            10*(new MovingSpawner(new DeathPlatformSpawner()) + new DeathBridgePlatformSpawner()),
                            new FloatyBouncePlatformSpawner(),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -80000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            5*new EdgePlatformSpawner(new DinkyPlatformSpawner(), 1),
                            5*new MovingSpawner(new EdgePlatformSpawner(new BreakingPlatformSpawner(), 1)),
                            5*new MovingSpawner(new EdgePlatformSpawner(new DinkyPlatformSpawner(), 1)),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -90000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            5*new MovingSpawner(new DinkyPlatformSpawner()),
                            5*new MovingSpawner(new FadeAwayPlatformSpawner()),
                            5*new MovingSpawner(new FadeAwayPlatformSpawner() % new DinkyPlatformSpawner()),
                        })
                },

                new VelranexBounceStage()
                {
                    Height = -100000,
                    Spawner = new RandomSpawner(new List<PlatformSpawner>()
                        {
                            30*new MovingSpawner(new SuperBouncePlatformSpawner()),
                        })
                },
                                       
            };
        }
    }
}
