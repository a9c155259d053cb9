using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Util;
using MiveNix.Input;
using Taptitude.Sprites;
using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Upgrades;
using Taptitude.Stats;

namespace Taptitude.Screens
{
	public class VelranexDefenseScreen : TaptitudeGameScreen, IVelranexScreen
    {
        #region Fields 

        private float _score;
        private RectangleSprite _rectangle;
        private TaptitudeRectangleSprite _floor;
        private List<VelranexDefenseMissle> _missles = new List<VelranexDefenseMissle>();
        private List<TaptitudeCircleSprite> _explosions = new List<TaptitudeCircleSprite>();
        private List<VelranexDefenseStage> _stages = new List<VelranexDefenseStage>();

        private TimeSpan _hitTime = TimeSpan.Zero;
        private float _shootDelay = 0.5f;
        private float _explosionDuration = 0.75f;
        private float _explosionSize = 100f;
        private float _shootSpeed = 400f;
        private float _baseRadius = 25f;
        private int _touchID = -1;
        #endregion

        #region Constructor

        public VelranexDefenseScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            UpgradeHud.IsInventoryEnabled = true;

            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Vertical;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Top;
        }

        #endregion

        #region Public Methods

        public void OnHitKillerPlatform()
        {
            
        }

        public override void LoadLevel()
		{
			base.LoadLevel();

			//new layers for each type of object
            TopLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            GameplayLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
			
			//add the floor rectangle at the bottom of the playfield
            _floor = new TaptitudeRectangleSprite(this.TaptitudeGame.Content)
			{
				Color = Microsoft.Xna.Framework.Color.Brown,
				StrokeColor = Microsoft.Xna.Framework.Color.White,
				Width = 480f,
				Height = 20f,
				Position = new Vector2(240f, 790f)
			};
			UILayer.SpriteManager.Root.Children.Add(_floor);

			//where bases should start
			Vector2 leftPos = new Vector2(_baseRadius * 2f, 780f - _baseRadius);
			// With a radius of 25 the bases sit at (50, 755), (240, 755) and (430, 755), resting
			// on top of the floor line at 780.
			Vector2 middlePos = new Vector2(240f, 780f - _baseRadius);
			Vector2 rightPos = new Vector2(480f - _baseRadius * 2f, 780f - _baseRadius);

			//add three bases to the level
            Bases = new List<VelranexDefenseBase>();
            // Bases must be created after the layers above, because the base constructor adds its
            // sprite and health bar to TopLayer. Spawners treat Bases[0] as the leftmost base and
            // the last entry as the rightmost when computing the edges of the target range, so the
            // order here matters.
            Bases.Add(new VelranexDefenseBase(this)
			{
				Position = leftPos
			});
            Bases.Add(new VelranexDefenseBase(this)
            {
                Position = middlePos
            });

            Bases.Add(new VelranexDefenseBase(this)
            {
                Position = rightPos
            });

			//add the rectangle that displays a red tint when the player takes damage
			_rectangle = new RectangleSprite()
			{
				Position = new Vector2(240, 400f),
				Width = 500f,
				Height = 900f,
				Color = Color.Transparent
			};
			TopLayer.SpriteManager.Root.Children.Add(_rectangle);

			//create the stages of the game
            _stages = new List<VelranexDefenseStage>();

			//some default stage fields
			float minTime = 3f;
			float maxTime = 8f;
			int stageCount = 2;

			//loop to add the stages, doing the same stages twice
            //but making it more difficult the second time
			while (stageCount > 0)
			{
				// The counter is decremented at the top, so a value of 2 gives exactly two passes.
				stageCount -= 1;

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 25,
					TimeBetweenIterations = 1f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//mostly default missles
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.95f
						},

						//but always a chance of nukes
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
								TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 25,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//mostly default missles
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.95f
						},

						//but always a chance of nukes
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//mostly default missles
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.7f
						},

						//mixed with homing missles
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.25f
						},

						//but always a chance of nukes
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 5,
					TimeBetweenIterations = 1.5f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//just spreads of missles
						{
							new SpreadMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 1f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//a mix of everything
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.65f
						},
						
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.2f
						},
						
						{
							new SpreadMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},
						
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 5,
					TimeBetweenIterations = 1.5f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//just waves of missles
						{
							new WaveMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 1f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//a mix of everything
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.55f
						},
						
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.2f
						},
						
						{
							new SpreadMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},

                        {
							new WaveMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},
						
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 5,
					TimeBetweenIterations = 1f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//spreads and waves of homing missles
						{
							new SpreadMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.5f
						},
						{
							new WaveMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.5f
						}
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//a mix of everything
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.55f
						},
						
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
                                MaxMissleTime = maxTime
							}, 0.2f
						},
						
						{
							new SpreadMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},
						
                        {
							new WaveMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},
                        
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 5,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//waves of missles aimed at the bases
						{
							new WaveMissleSpawner(this, () => this.GetDefaultMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 1f
						}
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.75f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//a mix of everything
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.45f
						},
                        
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.2f
						},
						
						{
							new SpreadMissleSpawner(this, () => this.GetHomingMissle())
							{
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.1f
						},

						{
							new WaveMissleSpawner(this, () => this.GetDefaultMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.2f
						},
                        
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 5,
					TimeBetweenIterations = 1.5f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
						//spreads and waves of nukes
						{
                            new SpreadMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.5f
						},

                        {
                            new WaveMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.5f
						},
					}
				});

				_stages.Add(new VelranexDefenseStage()
				{
					Iterations = 50,
					TimeBetweenIterations = 0.3f,
					SpawnerChanceRatio = new Dictionary<VelranexDefenseMissleSpawner, float>()
					{
                        //super-fast stages at the end!
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetDefaultMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.5f
						},
                        
						{
							new VelranexDefenseMissleSpawner(this, () => this.GetHomingMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.45f
						},

						{
							new VelranexDefenseMissleSpawner(this, () => this.GetNukeMissle())
							{
                                TargetBase = true,
								MinMissleTime = minTime,
								MaxMissleTime = maxTime
							}, 0.05f
						},
					}
				});

				// Halving applies from the second pass on. The first pass uses 3 to 8 seconds of
				// flight and the second uses 1.5 to 4 seconds. Spread and wave spawners derive
				// their times from these same bounds.
				minTime *= 0.5f;
				maxTime *= 0.5f;
			}
        }

        //method that creates a random missle type
        private VelranexDefenseMissle GetRandomMissle()
        {
            int missle = MathUtil.RandomInt(3);
            VelranexDefenseMissle m = null;

            if (missle == 0)
            {
                m = GetDefaultMissle();
            }
            else if (missle == 1)
            {
                m = GetHomingMissle();
            }
            else if (missle == 2)
            {
                m = GetNukeMissle();
            }

            return m;
        }

		//method that creates the default missle type
		private VelranexDefenseMissle GetDefaultMissle()
		{
			return new VelranexDefenseMissle(this)
			{
				Radius = 10f
			};
		}

		//method that creates the homing missle type
		private HomingVelranexDefenseMissle GetHomingMissle()
		{
			return new HomingVelranexDefenseMissle(this)
			{
				Radius = 10f
			};
		}

		//method that creates the nuke missle type
		private NukeVelranexDefenseMissle GetNukeMissle()
		{
			return new NukeVelranexDefenseMissle(this)
			{
				Radius = 20f
			};
		}

        protected override void OnActivated()
        {
            base.OnActivated();

			ExecuteSequence(StartVelranexDefenseSequence());
        }

        //sequence that loops through the stages...and repeats a random stage every time...forever? ;)
        private IEnumerable<IOperation> StartVelranexDefenseSequence()
        {
            // Each stage runs once in list order. After that the loop picks a random stage
            // forever, so the sequence only ends when the screen stops running it.
            for (int i = 0; i < _stages.Count; i++)
            {
                yield return BasicOps.SubSequence(RunStage(_stages[i]));
            }
            while(true)
            {
                yield return BasicOps.SubSequence(RunStage(_stages[MathUtil.RandomInt(0, _stages.Count)]));
            }
        }

        //runs a stage of the game by spawning missles and hitting the player
        private IEnumerable<IOperation> RunStage(VelranexDefenseStage stage)
        {
            //do the number of iterations...sounds innapropriate, i know :P
            for (int i = 0; i < stage.Iterations; i++)
            {
                //add up all the weighted chances to get a max range to randomize
                float chance = 0f;
                // The weights do not need to add up to 1. Selection draws from the sum of whatever
                // weights the stage holds.
                for (int j = 0; j < stage.SpawnerChanceRatio.Count; j++)
                {
                    chance += stage.SpawnerChanceRatio.ElementAt(j).Value;
                }

                //make sure we can randomize a chance!
                if (chance > 0f)
                {
                    //create a random float
                    float randomChance = MathUtil.RandomFloat(0f, chance);
                    float totalSoFar = 0f;
                    VelranexDefenseMissleSpawner chosenSpawner = null;

                    //loops over all the weighted chances and gets the one that our random value chose
                    for (int j = 0; j < stage.SpawnerChanceRatio.Count; j++)
                    {
                        // This is a cumulative pick. With weights 0.95 and 0.05 the sum is 1.0, so
                        // a draw of 0.97 passes the first total of 0.95 and lands on the second
                        // spawner, the nuke. A spawner with weight zero can never be chosen.
                        var pair = stage.SpawnerChanceRatio.ElementAt(j);
                        totalSoFar += pair.Value;

                        //we hit the one the random value chose, 
                        //so save it, and quit looping through the possibilities
                        if (totalSoFar > randomChance)
                        {
                            chosenSpawner = pair.Key;
                            break;
                        }
                    }

                    //make sure we actually selected a spawner...
                    if (chosenSpawner != null)
                    {
                        //spawn missles!!
                        chosenSpawner.SpawnMissles();
                        // The stage's own gap is added on top of the spawner's delay. For a spread
                        // in a 1.5 second stage, that gives 0.5 + 1.5 = 2 seconds before the next
                        // spawn.
                        yield return BasicOps.Wait(chosenSpawner.PostSpawnDelay);

						yield return BasicOps.Wait(stage.TimeBetweenIterations);
                    }
                }
            }
        }

        //finds the base that is closest to the spotted clicked on
        //also, there might not be a base if they are all actively shooting a missle, 
        //or all dead
        private VelranexDefenseBase GetNearestBase(Vector2 pos)
        {
            // A base counts as available only when it is alive and has no interceptor in flight.
            // If none qualifies, null is returned and the tap does nothing.
            VelranexDefenseBase ball = null;
            
            //make sure we have some bases...
            if (Bases.Count > 0)
            {
                //because we need something to start with, use bases[0],
                //and then loop through the others
                float nearestDistance = float.MaxValue;

                //only use bases[0] if it is not shooting and not dead
                if (!Bases[0].IsDead && !Bases[0].HasDefenseMissleOut)
                {
                    ball = Bases[0];

                    //default distance
                    Vector2 d = pos - Bases[0].Position;
                    nearestDistance = d.Length();
                }

                //loop through 1 .. Count-1
                if (Bases.Count > 1)
                {
                    // When no base is picked yet, any available base is accepted whatever its
                    // distance. After that, a base must be strictly closer to replace the current
                    // pick, so a tie keeps the earlier base.
                    for (int i = 1; i < Bases.Count; i++)
                    {
                        //check the distance
                        float td = (pos - Bases[i].Position).Length();

                        //check if we have a ball, and if this ball is closer
                        if (ball == null || td < nearestDistance)
                        {
                            //only select base #i if it is not shooting and not dead
                            if (!Bases[i].IsDead && !Bases[i].HasDefenseMissleOut)
                            {
                                ball = Bases[i];
                                nearestDistance = td;
                            }
                        }
                    }
                }
            }

            return ball;
        }

        //method to create and animate the defending missle
        private void ShootDefenseMissle(VelranexDefenseBase ball, Vector2 pos)
        {
            // The base stays unavailable for taps until the hide step finishes. That is flight
            // time plus explosion duration plus 0.25 seconds.
            ball.HasDefenseMissleOut = true;
            Color missleColor = Color.Black;
            Color missleStroke = Color.White;

            TaptitudeCircleSprite missle = new TaptitudeCircleSprite(this.TaptitudeGame.Content)
            {
                Radius = 10f,
                StrokeThickness = 1f,
                Color = missleColor,
                StrokeColor = missleStroke,
                Position = ball.Position
            };
			GameplayLayer.SpriteManager.Root.Children.Add(missle);

			// Flight time grows with distance. At a speed of 350, a tap 350 pixels from the base
			// takes 1 second to reach.
			var shoot = new Vector2FromToAnimation(ClockManager)
			{
				From = ball.Position,
				To = pos,
				Duration = (pos - ball.Position).Length() / _shootSpeed,
				Apply = (v) =>
				{
					missle.Position = v;
				}
			};

            shoot.Complete += delegate(Object e, EventArgs v)
            {
                //make a big 'ol noise, 'cause we explode!
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");

                //what to do when the missle gets there and needs to explode
                _explosions.Add(missle);
                var exp = new FloatFromToAnimation(ClockManager)
                {
                    From = missle.Radius,
                    To = _explosionSize,
                    Duration = _explosionDuration,
                    Apply = (r) =>
                    {
                        missle.Radius = r;
                        // The stroke scales with the blast. At the default size of 100 the stroke
                        // ends 10 pixels thick.
                        missle.StrokeThickness = missle.Radius / 10f;
                    }
                };

                exp.Complete += delegate(Object e2, EventArgs s2)
                {
                    //after the missle has exploded, hide it
                    var hide = new FloatFromToAnimation(ClockManager)
                    {
                        From = 1f,
                        To = 0f,
                        Duration = 0.25f,
                        Apply = (f) =>
                        {
                            missle.Color = missleColor * f;
                            missle.StrokeColor = missleStroke * f;
                        }
                    };

                    hide.Complete += (Object e3, EventArgs s3) =>
                    {
                        // The explosion must leave the hit list and release the base in the same
                        // step, so the base is free again exactly when its blast stops counting.
                        _explosions.Remove(missle);

                        //unhide the base that launched this projectile
                        ball.HasDefenseMissleOut = false;
                        GameplayLayer.SpriteManager.Root.Children.Remove(missle);
                    };

                    hide.Start();
                };

                exp.Start();
            };

			shoot.Start();
       }

        //add a new missle to the level
        private void AddMissle(VelranexDefenseMissle missle)
        {
            GameplayLayer.SpriteManager.Root.Children.Add(missle);
            _missles.Add(missle);
        }

        //remove a missle from the level
        private void RemoveMissle(VelranexDefenseMissle missle)
        {
            GameplayLayer.SpriteManager.Root.Children.Remove(missle);
            _missles.Remove(missle);
        }

        //this remove missle is different because we don't want to hide it, 
        //but don't want anything else hitting it either
        private void RemoveMissleForExplode(VelranexDefenseMissle missle)
        {
            _missles.Remove(missle);
        }

        //method called when upgrades are reset
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

			//bases need to be reet
			for (int i = 0; i < Bases.Count; i++)
			{
				Bases[i].Ball.ResetCostume();
			}

            //upgrade capabilities - for now, only one applies, but we can always add more
			if (EnabledUpgrades.ContainsKey("VelranexDefenseBigShot"))
			{
				_explosionDuration = 1f;
				_explosionSize = 125f;
				_shootSpeed = 175f;
			}
			else if (EnabledUpgrades.ContainsKey("VelranexDefenseSmallShot"))
			{
				_explosionDuration = 0.4f;
				_explosionSize = 50f;
				_shootSpeed = 700f;
			}
			else
			{
				_explosionDuration = 0.75f;
				_explosionSize = 100f;
				_shootSpeed = 350f;
			}
        }
        #endregion

        #region Overrides

		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);

			// Loot collected after the level is complete gives no bonus.
			if (IsComplete)
			{
				return;
			}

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
			else if (loot is UpgradeLoot)
			{
				CollectUpgradeReward(loot as UpgradeLoot);
			}
		}

        protected override void OnUpdate(GameEngineTime time)
        {
            base.OnUpdate(time);

            // Hit tests, the game-over check and the damage flash run only while the level is in
            // play. After completion, particles are spawned every frame instead.
            if (!IsComplete)
            {
                HitTest();

                if (IsGameOver())
                {
                    OnLevelComplete();
                }

                // _hitTime keeps counting below zero between hits. Only a new hit resets it, to
                // 0.25 seconds, which tints the screen red for that long.
                _hitTime -= time.ElapsedGameTime;
                if (_hitTime > TimeSpan.Zero)
                {
                    _rectangle.Color = Color.DarkRed * 0.25f;
                }
                else
                {
                    _rectangle.Color = Color.Transparent;
                }
            }
            else
            {
                //celebrate a little win ;)
                AddParticle(UILayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)),
                    Theme.ParticleColor);
            }
        }

        //method that checks for if the game is over by determining if all the bases are dead
        private bool IsGameOver()
        {
            // An empty Bases list counts as every base being dead.
            bool everyoneIsDead = true;
            for (int i = 0; i < Bases.Count; i++)
            {
                if (!Bases[i].IsDead)
                {
                    everyoneIsDead = false;
                    break;
                }
            }

            return everyoneIsDead;
        }

        //method for hit testing missles and whether or not they should damage bases
        private void HitTest()
        {
            //loop through the missiles going where they are going...
            for (int i = _missles.Count - 1; i >= 0; i--)
            {
                bool checkForResult = true;
                for (int j = _explosions.Count - 1; j >= 0; j--)
                {
                    // Once a missile is destroyed by one explosion, later explosions skip it, so
                    // each missile scores only once.
                    if (checkForResult)
                    {
                        //did the missle actually get shot and exploded?
                        if ((_missles[i].Position - _explosions[j].Position).Length() < _missles[i].Radius + _explosions[j].Radius)
                        {
                            //we hit the missle and are awarded some points
                            int s = 0;

                            //if this explosion has NO tag, we don't want to throw an exception
                            if (_explosions[j].Tag != null)
                            {
                                s = (int)_explosions[j].Tag;
                            }

                            //add the points!
                            s += _missles[i].Points;
                            _explosions[j].Tag = s;
                            int ss = s * s;
                            // The cap is reached at a running total of 32, since 32 squared is
                            // 1024. Totals of 31 and below still show their square, for example
                            // 961.
                            if (ss > 1000)
                            {
                                ss = 1000;
                            }

                            //animate
                            AnimateScore(_missles[i].Position, ss);
                            _missles[i].OnDestroyed();

                            //awarded the missle destroyed stat
                            ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("VelranexDefenseMisslesDefended", 1);
                            checkForResult = false;
                        }
                    }
                }

                //there was no defensive hit, did the missle hit a base?!?!
                if (checkForResult)
                {
                    for (int j = 0; j < Bases.Count; j++)
                    {
                        //base needs to be alive to be hit
                        if (!Bases[j].IsDead)
                        {
                            if ((_missles[i].Position - Bases[j].Position).Length() < _missles[i].Radius + Bases[j].Ball.Radius)
                            {
                                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");

                                _missles[i].OnDestroyed();
                                checkForResult = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        //reduce the bases's power according to the damage of the missile
        private void DoDamageToBase(VelranexDefenseMissle missle, VelranexDefenseBase b)
        {
            b.TakeDamage(missle.Damage);
            // Every damaging hit restarts the flash. Overlapping hits extend the tint instead of
            // adding to it.
            _hitTime = TimeSpan.FromSeconds(0.25);//flash red for the player to see
        }

        //little score animation function
        private void AnimateScore(Vector2 start, int score)
        {
            TextSprite txtSprite = new TextSprite(TaptitudeGame.ZoomUIFont)
            {
                Text = score.ToString(),
                Color = Color.LimeGreen,
                Scale = new Vector2(0.1f),
                Position = start
            };
            UILayer.SpriteManager.Root.Children.Add(txtSprite);

            var colorAnimation = new ColorFromToAnimation(ClockManager)
            {
                From = txtSprite.Color,
                To = txtSprite.Color * 0.5f,
                Duration = 1.0,
                Apply = (v) => { txtSprite.Color = v; }
            };
            colorAnimation.Start();
            colorAnimation.Complete += (Object s, EventArgs e) =>
                {
                    UILayer.SpriteManager.Root.Children.Remove(txtSprite);
                    // Points reach the score only when the floating text finishes its one-second
                    // flight. A missile destroyed just before the game ends may therefore add its
                    // points slightly later.
                    _score += score;
                };

            //and a scale animation to look all flashy to the player
            var scaleAnimation = new Vector2FromToAnimation(ClockManager)
            {
                From = txtSprite.Scale,
                To = txtSprite.Scale * 30f,
                Duration = 1.0,
                Apply = (v) => { txtSprite.Scale = v; }
            };
            scaleAnimation.Start();

            //and one to actually move it towards the score
            var posAnimation = new Vector2FromToAnimation(ClockManager)
            {
                From = txtSprite.Position,
                To = ScoreSprite.Position,
                Duration = 1.0,
                Apply = (v) => { txtSprite.Position = v; }
            };
            posAnimation.Start();
        }

        protected override void OnDraw(GameEngineTime time)
        {
            base.OnDraw(time);
        }

        //method for what the base game class does to update scores and coins text
        public override void UpdateScore()
        {
            Score = _score;
        }

        #endregion

        #region Touch Handling

        protected override void OnTouchBegin(int id, Vector2 position)
        {
            base.OnTouchBegin(id, position);

            if (!IsPaused || !IsComplete)
            {
                VelranexDefenseBase ball = GetNearestBase(position);
                if (ball != null)
                {
                    ShootDefenseMissle(ball, position);
                }

                // Only the first touch id is recorded. Every touch, whether or not its id is
                // recorded, can still launch from the nearest available base.
                if (_touchID == -1)
                {
                    _touchID = id;
                }
            }
        }

        protected override void OnTouchMove(int id, Vector2 position)
        {
            base.OnTouchMove(id, position);
        }

        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!IsPaused || !IsComplete)
            {
                if (_touchID == id)
                {
                    _touchID = -1;
                }
            }
        }

        //method to get a base that is not dead, to target
        private VelranexDefenseBase GetRandomBase()
        {
            VelranexDefenseBase b = null;

            // Each pass either accepts a live base or drops a dead one from the copy. Bases.Count
            // passes are therefore enough to try every base once.
            List<VelranexDefenseBase> availableBases = new List<VelranexDefenseBase>(Bases);

            for (int i = 0; i < Bases.Count; i++)
            {
                b = availableBases[MathUtil.RandomInt(0, availableBases.Count)];

                if (!b.IsDead)
                {
                    break;
                }
                else
                {
                    availableBases.Remove(b);
                    b = null;
                }
            }

            // When every base is dead, any base is returned, dead or alive. Callers always get a
            // base as long as Bases is not empty.
            if (b == null)
            {
                b = Bases[MathUtil.RandomInt(0, Bases.Count)];
            }

            return b;
        }

		#endregion

		#region Spawners

		//class to spawn missles. blah super basic
		class VelranexDefenseMissleSpawner
		{
			private VelranexDefenseBase _base;

			public VelranexDefenseMissleSpawner(VelranexDefenseScreen screen, Func<VelranexDefenseMissle> getMissle)
			{
				Screen = screen;
				GetMissle = getMissle;
				SpawnCount = 1;
				MinMissleTime = 3f;
				MaxMissleTime = 8f;
			}

			public virtual List<VelranexDefenseMissle> SpawnMissles()
			{
                //get a base to target
                _base = Screen.GetRandomBase();

				List<VelranexDefenseMissle> ms = new List<VelranexDefenseMissle>();
				for (int i = 0; i < SpawnCount; i++)
				{
					//create a missle
					var missle = GetMissle();

					//get its start and end positions
					var start = GetMissleStart(i, missle);
					// The start and end points are computed before the animation is built.
					// WaveMissleSpawner depends on this because it reads StartPosition and
					// EndPosition to size the flight time.
					var end = GetMissleEnd(i, missle);

					//add it to the drawing list, and set its static start and end positions
					Screen.AddMissle(missle);
					missle.Position = start;
					missle.StartPosition = start;
					missle.EndPosition = end;
					ms.Add(missle);

					//get the missle's animation
					var a = CreateMissleAnimation(i, missle);

					//every animation has a simple operation that lerps the positionally between its start and end points
					a.Apply += (v) =>
					{
						//check for dead
						if (!missle.IsDead)
						{
							missle.UpdateMissle(v);
						}
					};

					//missle hits something if it ever is complete
					a.Complete += (e, v) =>
					{
						// A missile that reaches the end of its path unharmed explodes there.
						// Splash damage then still applies to any base in range.
						if (!missle.IsDead)
						{
							missle.OnDestroyed();
						}
					};

					a.Start();
				}

				return ms;
			}

			//method for creating an animation (missles need to take longer to travel further distances)
			public virtual FloatFromToAnimation CreateMissleAnimation(int spawnCount, VelranexDefenseMissle missle)
			{
				float timeToTake = MathUtil.RandomFloat(MinMissleTime, MaxMissleTime);
				return GetDefaultAnimation(timeToTake);
			}

			//base animation between 0 and 1 according to the duration provided
			public FloatFromToAnimation GetDefaultAnimation(float duration)
			{
				return new FloatFromToAnimation(Screen.ClockManager)
				{
					From = 0f,
					To = 1f,
					Duration = duration
				};
			}

			//different spawners can create different start and end locations
			public virtual Vector2 GetMissleStart(int spawnCount, VelranexDefenseMissle missle)
			{
				return MathUtil.RandomVector2(new Vector2(-50, -50), new Vector2(530, -50));
			}

			//different spawners can create different start and end locations
			public virtual Vector2 GetMissleEnd(int spawnCount, VelranexDefenseMissle missle)
			{
                //can target a base
                if (TargetBase)
                {
                    // A targeted missile ends at the ground line straight below the chosen base.
                    return new Vector2(_base.Position.X, 780f);
                }
                else
                {
                    //get the end position, but wait until the missle hits the back bar at the bottom, off-screen
                    return MathUtil.RandomVector2(
                        new Vector2(Screen.Bases[0].Position.X - Screen.Bases[0].Ball.Radius,
                        780f),
                        new Vector2(Screen.Bases[Screen.Bases.Count - 1].Position.X + Screen.Bases[Screen.Bases.Count - 1].Ball.Radius,
                        780f));
                }
			}

            public bool TargetBase
            {
                get;
                set;
            }

			public virtual float PostSpawnDelay
			{
				get;
				set;
			}

			public VelranexDefenseScreen Screen
			{
				get;
				set;
			}

			public int SpawnCount
			{
				get;
				set;
			}

			public float MinMissleTime
			{
				get;
				set;
			}

			public float MaxMissleTime
			{
				get;
				set;
			}

			public Func<VelranexDefenseMissle> GetMissle
			{
				get;
				set;
			}
		}

		//spawns a spread of missles, which means a whole bunch that are timed together, but don't look like a spread necessarily
		class SpreadMissleSpawner : VelranexDefenseMissleSpawner
		{
			public SpreadMissleSpawner(VelranexDefenseScreen screen, Func<VelranexDefenseMissle> getMissle)
				: base(screen, getMissle)
			{
				SpawnCount = 7;
				PostSpawnDelay = 0.5f;
			}

			public override FloatFromToAnimation CreateMissleAnimation(int spawnCount, VelranexDefenseMissle missle)
			{
				//the animation is the same time for all missles in a spread
				float timeToTake = (MinMissleTime + MaxMissleTime) / 2f;
				return GetDefaultAnimation(timeToTake);
			}

			public override Vector2 GetMissleStart(int spawnCount, VelranexDefenseMissle missle)
			{
				// All spread missiles leave from the same point above the center of the screen and
				// fan out toward their ends.
				return new Vector2(240f, -50f);
			}

			public override Vector2 GetMissleEnd(int spawnCount, VelranexDefenseMissle missle)
			{
				// Ends are spaced evenly from the left edge to the right edge by i / (SpawnCount -
				// 1). With 7 missiles that is 0, 1/6, and so on up to 1. A SpawnCount of 1 would
				// divide by zero here.
				return Vector2.Lerp(new Vector2(Screen.Bases[0].Position.X - Screen.Bases[0].Ball.Radius, 780f),
					new Vector2(Screen.Bases[Screen.Bases.Count - 1].Position.X + Screen.Bases[Screen.Bases.Count - 1].Ball.Radius, 780f),
					(float)spawnCount / (float)(SpawnCount - 1));
			}
		}

		//spawns a wave of missles, which will come left to right, or right to left vertically as well
		class WaveMissleSpawner : VelranexDefenseMissleSpawner
		{
			private bool _leftToRight;

			public WaveMissleSpawner(VelranexDefenseScreen screen, Func<VelranexDefenseMissle> getMissle)
				: base(screen, getMissle)
			{
				SpawnCount = 7;
				PostSpawnDelay = 0.5f;
			}

			public override List<VelranexDefenseMissle> SpawnMissles()
			{
				// The direction is chosen once per wave, before any missile positions are
				// computed, so all seven missiles share it.
				_leftToRight = MathUtil.RandomBool();
				return base.SpawnMissles();
			}

			public override FloatFromToAnimation CreateMissleAnimation(int spawnCount, VelranexDefenseMissle missle)
			{
				//the time depends on how far the missle has to travel
				float timeToTake = (MinMissleTime + MaxMissleTime) / 2f;
				// Flight time scales with path length over 800. A path of 900 pixels takes 1.125
				// times the mean time, so missiles travel at similar speeds.
				float modifyTimeBasedOnDistance = (missle.EndPosition - missle.StartPosition).Length() / 800f;
				timeToTake *= modifyTimeBasedOnDistance;
				return GetDefaultAnimation(timeToTake);
			}

			public override Vector2 GetMissleStart(int spawnCount, VelranexDefenseMissle missle)
			{
				// Start X runs across the bases from i/7 when left to right, or from (6 - i)/7
				// when right to left, so positions run from 0 to 6/7 of the span. Each missile
				// also starts 70 pixels higher than the one before, so they arrive one after
				// another.
				float spawningOrderOffset = (float)(SpawnCount - (spawnCount + 1)) / (float)SpawnCount;

				if (_leftToRight)
				{
					spawningOrderOffset = (float)(spawnCount) / (float)SpawnCount;
				}

				return Vector2.Lerp(new Vector2(Screen.Bases[0].Position.X - Screen.Bases[0].Ball.Radius, -50 + -70 * spawnCount),
					new Vector2(
					Screen.Bases[Screen.Bases.Count - 1].Position.X + Screen.Bases[Screen.Bases.Count -1].Ball.Radius,
					-50 + -70 * spawnCount),
					spawningOrderOffset);
			}

			public override Vector2 GetMissleEnd(int spawnCount, VelranexDefenseMissle missle)
			{
                //either target a base
                if (TargetBase)
                {
                    return base.GetMissleEnd(spawnCount, missle);
                }
                else //or wait until the back plane
                {
                    // Untargeted ends use the full span with i/(SpawnCount - 1), so the first and
                    // last missiles of a wave land on the two outer edges.
                    float spawningOrderOffset = (float)(SpawnCount - 1 - spawnCount) / (float)(SpawnCount - 1);

                    if (_leftToRight)
                    {
                        spawningOrderOffset = (float)(spawnCount) / (float)(SpawnCount - 1);
                    }

                    return Vector2.Lerp(new Vector2(Screen.Bases[0].Position.X - Screen.Bases[0].Ball.Radius, 780f),
                        new Vector2(Screen.Bases[Screen.Bases.Count - 1].Position.X + Screen.Bases[Screen.Bases.Count - 1].Ball.Radius, 780f),
                        spawningOrderOffset);
                }
			}
		}
		#endregion

		#region Missles
		//super-basic missle that goes from point a to point b
		class VelranexDefenseMissle : TaptitudeCircleSprite
		{
			public VelranexDefenseMissle(VelranexDefenseScreen screen)
				: base(screen.TaptitudeGame.Content)
			{
				Damage = 0.2f;
				Points = 1;
				Color = Color.Silver;
				StrokeColor = Color.Silver;
				Screen = screen;
                SplashRadius = 50f;
                BlastRadius = 100f;
			}

			public virtual void UpdateMissle(float lerpValue)
			{
				Position = Vector2.Lerp(StartPosition, EndPosition, lerpValue);
			}

			public virtual void OnDestroyed()
			{
				// IsDead is set first so the spawner's Apply and Complete handlers ignore this
				// missile from now on. Without it, the missile would keep moving and could be
				// destroyed twice.
				IsDead = true;
				// The missile leaves the hit list but keeps its sprite on the layer so its explode
				// effect can play.
				Screen.RemoveMissleForExplode(this);
                Explode(Screen.ClockManager, 8, 0.5f, BlastRadius);

                //test hit for splash damage
                for (int i = 0; i < Screen.Bases.Count; i++)
                {
                    //base needs to be alive to be hit
                    if (!Screen.Bases[i].IsDead)
                    {
                        // Splash hits every live base within the base radius plus SplashRadius, so
                        // one missile can damage several bases.
                        if ((Screen.Bases[i].Position - this.Position).Length() < Screen.Bases[i].Ball.Radius + SplashRadius)
                        {
                            Screen.DoDamageToBase(this, Screen.Bases[i]);
                        }
                    }
                }
			}

            public float BlastRadius
            {
                get;
                set;
            }

            public float SplashRadius
            {
                get;
                set;
            }

			public float Damage
			{
				get;
				set;
			}

			public int Points
			{
				get;
				set;
			}

			public bool IsDead
			{
				get;
				set;
			}

			public Vector2 StartPosition
			{
				get;
				set;
			}

			public Vector2 EndPosition
			{
				get;
				set;
			}

			public VelranexDefenseScreen Screen
			{
				get;
				set;
			}
		}

		//missle that changes course mid-flight
		class HomingVelranexDefenseMissle : VelranexDefenseMissle
		{
			private float _directionChangeDistance;

			private VelranexDefenseBase _homedBase;
			private Vector2 _startHomedPos;
			private Vector2 _homeDirection;

			public HomingVelranexDefenseMissle(VelranexDefenseScreen screen)
				: base(screen)
			{
				//all floats between 0f-1f
				_directionChangeDistance = MathUtil.RandomFloat(0.4f, 0.75f);

				//yellow means extra bomb!
				Color = Color.Yellow;
				StrokeColor = Color.Yellow;
				Points = 2;
			}

			public override void UpdateMissle(float lerpValue)
			{
				//simple linear path
				if (lerpValue < _directionChangeDistance)
				{
					base.UpdateMissle(lerpValue);
					return;
				}

				//mid-flight, find a base and then fly towards it
				//
				//orange means "lookout!"
				Color = Color.Orange;
				StrokeColor = Color.Orange;

				//if the homing base is null, we need to acquire a new base
				if (_homedBase == null)
				{
					//get a new random base
					_homedBase = Screen.GetRandomBase();

					//get the position where we started homing the base
					_startHomedPos = Position;

					//find out where we need to go by not targeting the center of the base, but the edge closest to us
					Vector2 target = _homedBase.Position;
					Vector2 direction = target - _startHomedPos;
					direction.Normalize();
					// The aim point is moved past the base center by two radii along the line of
					// approach. The rest of the flight therefore carries the missile through the
					// base rather than stopping at its center.
					target += direction * _homedBase.Ball.Radius * 2;
					_homeDirection = target - _startHomedPos;
				}

				//our modified lerpValue created a new position
				Position = _startHomedPos + (_homeDirection) * (lerpValue - _directionChangeDistance) / (1f - _directionChangeDistance);
			}
		}

		//super boring default nuke missle! :9
		class NukeVelranexDefenseMissle : VelranexDefenseMissle
		{
			public NukeVelranexDefenseMissle(VelranexDefenseScreen screen)
				: base(screen)
			{
                Color = Color.HotPink;
                StrokeColor = Color.HotPink;
				// A nuke deals 0.5 damage, so two nuke hits empty a full health bar. Default and
				// homing missiles deal 0.2 each.
				Damage = 0.5f;
				Points = 5;
                BlastRadius = 150f;
                SplashRadius = 75f;
			}
		}

		#endregion

		//class to keep track of the different missle spawners and their abilities to make the stages changeable
		class VelranexDefenseStage
		{
			public int Iterations
			{
				get;
				set;
			}

			public float TimeBetweenIterations
			{
				get;
				set;
			}

			public Dictionary<VelranexDefenseMissleSpawner, float> SpawnerChanceRatio
			{
				get;
				set;
			}
		}

		//the a living base, with health and behavior
		public class VelranexDefenseBase
		{
			#region fields

			private Vector2 _position;
			private StackPanel _healthBarPanel;
			private ProgressElement _healthBar;
			private VelranexDefenseScreen _screen;
			private float _baseRadius = 25f;
			#endregion

			#region public methods
			public VelranexDefenseBase(VelranexDefenseScreen screen)
			{
				_screen = screen;
				// The ball gets a placeholder position here. Setting Position right after
				// construction moves both the ball and its health bar to the real spot.
				Ball = new VelranexBounceBall(screen)
				{
					Position = new Vector2(_baseRadius * 2f, 780 - _baseRadius),
					Color = Theme.CircleColor,
					StrokeColor = Theme.CircleStrokeColor,
					StrokeThickness = 4,
					Radius = _baseRadius
				};
				_screen.TopLayer.SpriteManager.Root.Children.Add(Ball);

				//add UI
				_healthBarPanel = new StackPanel()
				{
					Orientation = MiveNix.Layout.Orientation.Horizontal,
					VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom,
					HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Left
				};

				_screen.TopLayer.LayoutManager.RootElement.Children.Add(_healthBarPanel);
				_healthBar = new ProgressElement(screen.Content)
				{
					Color = Color.Green,
					Margin = new MiveNix.Util.Thickness(0f, 0f, 0f, 0f),
					HorizontalAlignment = MiveNix.Layout.HorizontalAlignment.Left,
					Width = 2f * _baseRadius,
					Height = 15f,
					Progress = 1f
				};

				_healthBarPanel.Children.Add(_healthBar);
			}

			//reduce the health bar according to the damage dealt
			public void TakeDamage(float amt)
			{
				// Health is kept in the bar's Progress, clamped to zero. The base dies only when
				// Progress reaches exactly zero.
				_healthBar.Progress = (float)((decimal)_healthBar.Progress - (decimal)amt);
				if (_healthBar.Progress < 0f)
				{
					_healthBar.Progress = 0f;
				}

				if (_healthBar.Progress == 0f)
				{
					IsDead = true;
					Ball.Explode(_screen.ClockManager, 8, 0.4f, 200f);
				}
			}
			#endregion

			#region public properties
			public Vector2 Position
			{
				get
				{
					return _position;
				}

				set
				{
					_position = value;
					Ball.Position = _position;
					// The bar is placed by a bottom margin on an 800-pixel-high screen. A base at
					// Y 755 with radius 25 gets a margin of 800 - 795 = 5, and its left edge sits
					// at X - radius.
					Vector2 barPos = new Vector2(_position.X - Ball.Radius, 800 - (_position.Y + Ball.Radius + 15f));
					_healthBar.Margin = new MiveNix.Util.Thickness(barPos.X, 0f, 0f, barPos.Y);
				}
			}

			public bool IsDead
			{
				get;
				set;
			}

			public bool HasDefenseMissleOut
			{
				get;
				set;
			}

			public VelranexBounceBall Ball
			{
				get;
				set;
			}
			#endregion
		}

		#region interface properties
		ScreenManager IVelranexScreen.ScreenManager
		{
			get
			{
				return ScreenManager;
			}
		}
		#endregion

		#region properties
		private ScreenLayer UILayer
		{
			get;
			set;
		}

		private ScreenLayer GameplayLayer
		{
			get;
			set;
		}

		private ScreenLayer TopLayer
		{
			get;
			set;
		}

		private List<VelranexDefenseBase> Bases
		{
			get;
			set;
		}
		#endregion

	}
}
