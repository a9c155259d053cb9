/*
 * Drives a ball sprite's vertical motion and its visual effects on Velranex screens. Every bounce
 * variant goes through DoBounce, which stops any running bounce or fall animation, sets an upward
 * Y velocity scaled by BounceVelocityAmplifier and eases it to half its size over a duration. When
 * that animation completes, OnBounceComplete eases the velocity toward FallVelocity. The two
 * animation fields hold the running phase, so a new bounce or DropBoost can stop it first.
 * Particle helpers add short-lived circle sprites to the parent's children and remove them when
 * their animation completes, and ResetCostume rebuilds hat, eyes and mouth layers from the
 * screen's enabled upgrade keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Screens;

namespace Taptitude.Sprites
{
    public class VelranexBounceBall : TaptitudeCircleSprite
    {
	    private bool _drawingGhost;
	    /// <summary>
	    /// Container for the costume layers; it stays empty until ResetCostume fills it.
	    /// </summary>
	    private VelranexBounceCostume _costume;
        /// <summary>
        /// Upward phase of the current bounce; it is cleared when that phase completes or is
        /// interrupted.
        /// </summary>
        private FloatFromToAnimation _bounceAnimation;
        /// <summary>
        /// Phase that eases Velocity.Y toward FallVelocity after a bounce; DoBounce and DropBoost
        /// stop it.
        /// </summary>
        private FloatFromToAnimation _fallAnimation;

        public VelranexBounceBall(IVelranexScreen screen)
            : base(screen.ScreenManager.Game.Content)
        {
            Screen = screen;

            // A factor of 1 leaves each bounce's base velocity unchanged; DoBounce multiplies
            // every bounce's base velocity by it.
            BounceVelocityAmplifier = 1;
            // Positive Y is downward here (IsFalling tests Velocity.Y > 0), so 25 is the downward
            // speed the ball settles at after each bounce.
            FallVelocity = 25;

            _costume = new VelranexBounceCostume();
            // The costume is a child sprite, so it is drawn along with the ball.
            Children.Add(_costume);
        }

    	public bool KarateTrainingEnabled
        {
            // Each upgrade flag is a key lookup in the screen's EnabledUpgrades; only the key's
            // presence matters, not its value.
            get { return Screen.EnabledUpgrades.ContainsKey("KarateTraining"); }
        }

        public bool NinjaBootsEnabled
        {
			get { return Screen.EnabledUpgrades.ContainsKey("NinjaBoots"); }
		}

        public bool RubberBootsEnabled
        {
            get { return Screen.EnabledUpgrades.ContainsKey("RubberBoots"); }
        }

        public bool FireBootsEnabled
        {
            get { return Screen.EnabledUpgrades.ContainsKey("FireBoots"); }
        }

        public float BounceVelocityAmplifier { get; set; }

        /// <summary>
        /// On VelranexDropScreen, a killer platform notifies the screen and bounces the ball instead
        /// of killing it. On every other screen the ball dies.
        /// </summary>
        public void OnHitKillerPlatform(ClockManager clock)
        {
        	if (Screen is VelranexDropScreen)
            {
                Screen.OnHitKillerPlatform();
                Bounce(clock);
            }
            else
            {
        	    Die(clock);
            }
        }

        public void Die(ClockManager clock)
        {
            IsDead = true;
            Explode(clock, 12, 2, 600);
        }

        public void Bounce(ClockManager clock)
        {
            DoBounce(-35, 0.3f, clock);
        }

        public void SuperBounce(ClockManager clock)
        {
            // With RubberBoots the bounce is both stronger and longer: -100 over 1 instead of -80
            // over 0.75, before the amplifier is applied.
            var maxVelY = RubberBootsEnabled ? -100 : -80;
            var duration = RubberBootsEnabled ? 1 : 0.75f;

            DoBounce(maxVelY, duration, clock);
            // The particle emitter runs for the same duration as the upward phase, so particles
            // trail the ball only while it rises.
            AddSuperBounceParticles(duration, clock);
        }

        public void QuickStart1Bounce(ClockManager clock)
        {
            // The largest base velocity held for a duration of 10, about thirteen times a normal
            // super bounce, with particles emitted for that whole span.
            DoBounce(-100, 10, clock);
            AddSuperBounceParticles(10, clock);
        }

        private void AddSuperBounceParticles(float duration, ClockManager clock)
        {
            // From and To are not set because the value is ignored; the animation serves only as a
            // timed driver whose Apply runs repeatedly for the given duration.
            var clMoreParticles = new FloatFromToAnimation(clock)
            {
                Duration = duration,
                Apply = v =>
                {
                    // Each Apply call spawns a particle three times in four, which thins the trail
                    // and makes it uneven.
                    if (!MathUtil.RandomBool(0.75f))
                        return;

                    AddSuperBounceParticle(clock);
                },
            };
            clMoreParticles.Start();
        }

        private void AddSuperBounceParticle(ClockManager clock)
        {
            // The spawn point is a random point within the ball's radius of its centre.
            var spawnPos = Position + MathUtil.RandomCircularVector2(0, Radius);
            var spawnRadius = 8;
            // With a zero offset the particle does not drift: it only grows and fades where it
            // spawned.
            var offset = Vector2.Zero;

            var particle = new TaptitudeCircleSprite(Content)
                           {
                               Position = spawnPos,
                               Radius = spawnRadius,
                               Color = Color.LightGreen,
                               StrokeColor = Color.LightGreen,
                               StrokeThickness = 0,
                           };

            var cl = new FloatFromToAnimation(clock)
            {
                From = 0,
                To = 1,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Decelerate(3),
                Apply = v =>
                {
                    particle.Position = Vector2.Lerp(spawnPos, spawnPos + offset, v);
                    // Over the one-unit animation the radius grows from 8 to 16 while the colour
                    // is multiplied by 1 - v, fading to transparent.
                    particle.Radius = spawnRadius + (8 * v);
                    particle.StrokeColor = particle.Color = Color.LightGreen * (1 - v);
                }
            };

            cl.Complete += (s, e) =>
            {
                // Parent is read when the animation completes, not when it starts, so a particle
                // added to one parent is removed from whatever parent the ball has by then.
                if (Parent != null)
                    Parent.Children.Remove(particle);
            };

            cl.Start();

            // If the ball has no parent, the particle still animates but is never shown.
            if (Parent != null)
                Parent.Children.Add(particle);
        }

        /// <summary>
        /// Stops both motion phases and starts no fall animation, so the tripled fall speed (75
        /// with the default FallVelocity of 25) holds until the next bounce in this class.
        /// </summary>
        public void DropBoost(ClockManager clock)
        {
            if (_bounceAnimation != null)
            {
                _bounceAnimation.Stop();
                _bounceAnimation = null;
            }

            if (_fallAnimation != null)
            {
                _fallAnimation.Stop();
                _fallAnimation = null;
            }

            Velocity = new Vector2(Velocity.X, FallVelocity * 3);
            
			AddFloatyParticles(1f, clock, Color.Pink, Color.LightGreen);
        }

        public void FloatyBounce(ClockManager clock)
        {
            // A weak push of -10 eased to -5 over 5 gives a slow, drawn-out rise before the normal
            // fall phase.
            DoBounce(-10, 5, clock);

            AddFloatyParticles(5f, clock, Color.Black, Color.White);
        }

        private void AddFloatyParticles(float duration, ClockManager clock, Color color, Color stroke)
        {
            var clMoreParticles = new FloatFromToAnimation(clock)
            {
                Duration = duration,
                Apply = v =>
                {
                    if (!MathUtil.RandomBool(0.75f))
                        return;

                    AddFloatyParticle(clock, color, stroke);
                },
            };
            clMoreParticles.Start();
        }

        private void AddFloatyParticle(ClockManager clock, Color color, Color stroke)
        {
            var spawnPos = Position + MathUtil.RandomCircularVector2(0, Radius);
            var spawnRadius = 8;
            // A random offset of length 10 to 20, with its angle limited to the range from PiOver4
            // to three times PiOver4, so all floaty particles drift in the same general direction.
            var offset = MathUtil.RandomCircularVector2(10, 20, MathHelper.PiOver4, MathHelper.PiOver4 * 3);

            var particle = new TaptitudeCircleSprite(Content)
                           {
                               Position = spawnPos,
                               Radius = spawnRadius,
                               Color = color,
                               StrokeColor = stroke,
                               StrokeThickness = 2,
                           };

            var cl = new FloatFromToAnimation(clock)
            {
                From = 0,
                To = 1,
                Duration = 1,
                ProgressTransform = ProgressTransforms.Decelerate(3),
                Apply = v =>
                {
                    particle.Position = Vector2.Lerp(spawnPos, spawnPos + offset, v);
                    // The radius grows from 8 to 32, and only the stroke fades (to transparent
                    // white); the fill colour keeps its passed value.
                    particle.Radius = spawnRadius + (24 * v);
                    particle.StrokeColor = Color.White * (1 - v);
                }
            };

            cl.Complete += (s, e) =>
            {
                if (Parent != null)
                    Parent.Children.Remove(particle);
            };
            
			cl.Start();
			
            if (Parent != null)
                Parent.Children.Insert(Parent.Children.IndexOf(this), particle);
        }

        private void DoBounce(float maxVelY, float duration, ClockManager clock)
        {
            // Both running phases are stopped first, so an older animation cannot keep writing
            // Velocity.Y over the new bounce.
            if (_bounceAnimation != null)
            {
                _bounceAnimation.Stop();
                _bounceAnimation = null;
            }

            if (_fallAnimation != null)
            {
                _fallAnimation.Stop();
                _fallAnimation = null;
            }

            // Example for Bounce with the amplifier at 1: Y velocity becomes -35, eases to -17.5
            // over 0.3, and then OnBounceComplete eases it toward 25 over 0.5.
            Velocity = new Vector2(Velocity.X, maxVelY * BounceVelocityAmplifier);
            _bounceAnimation = new FloatFromToAnimation(clock)
            {
                From = Velocity.Y,
                To = Velocity.Y / 2,
                Duration = duration,
                Apply = v =>
                {
                    Velocity = new Vector2(Velocity.X, v);
                },
            };
            _bounceAnimation.Start();
            // Complete is subscribed to after Start, which assumes the animation does not complete
            // during Start itself.
            _bounceAnimation.Complete += OnBounceComplete;

            AddBounceParticles(clock);
        }
        
        public float FallVelocity { get; set; }

        public void OnBounceComplete(object sender, EventArgs e)
        {
            _bounceAnimation = null;

            // The clock manager is taken from the sender, so the fall phase uses the same manager
            // as the bounce animation that just completed.
            _fallAnimation = new FloatFromToAnimation((sender as Clock).Manager)
            {
                From = Velocity.Y,
                To = FallVelocity,
                Duration = 0.5f,
                Apply = v =>
                {
                    Velocity = new Vector2(Velocity.X, v);
                }
            };
            _fallAnimation.Start();
        }
        
        public void AddBounceParticles(ClockManager clock)
        {
            // Particles spawn at the bottom edge of the ball; with a random factor of 0.8, the
            // first offset (125, -25) becomes (100, -20), which moves right and slightly up.
            AddBounceParticles(clock, Position + new Vector2(0f, Radius), new[]
                              {
                              	  new Vector2( 125, -25) * MathUtil.RandomFloat(0.5f, 1f), 
                                  new Vector2( 125, -50) * MathUtil.RandomFloat(0.5f, 1f), 
                                  new Vector2(-125, -25) * MathUtil.RandomFloat(0.5f, 1f), 
                                  new Vector2(-125, -50) * MathUtil.RandomFloat(0.5f, 1f), 
                              });
        }

        public void AddBounceParticles(ClockManager clock, Vector2 spawnPosition, params Vector2[] offsets)
        {
            var spawnRadius = 8;

            foreach (var o in offsets)
            {
                // Copying the loop variable gives each Apply lambda its own offset.
                var localOffset = o;

                var particle = new TaptitudeCircleSprite(Content)
                               {
                                   Position = spawnPosition,
                                   Radius = spawnRadius,
                                   Color = Color.White,
                                   StrokeColor = Color.White,
                                   StrokeThickness = 0,
                               };

                var cl = new FloatFromToAnimation(clock)
                {
                    From = 0,
                    To = 1,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Decelerate(3),
                    Apply = v =>
                    {
                        // Because Decelerate(3) shapes the progress, each particle moves quickly
                        // at first and slows toward spawnPosition plus its offset.
                        particle.Position = Vector2.Lerp(spawnPosition, spawnPosition + localOffset, v);
                        particle.Radius = spawnRadius + (8 * v);
                        particle.StrokeColor = particle.Color = Color.White * (1 - v);
                    }
                };

                cl.Complete += (s, e) =>
                {
                    if (Parent != null)
                        Parent.Children.Remove(particle);
                };

                cl.Start();

                if (Parent != null)
                    Parent.Children.Add(particle);
            }
        }

		public void ResetCostume()
		{
		    // Both collections are cleared so that the layers added from earlier upgrades do not
		    // remain once the costume is rebuilt.
		    _costume.Children.Clear();
			_costume.Parts.Clear();

			Sprite part = null;

		    // The else-if chain takes only the first enabled key in this order, so at most one hat
		    // is worn, and keys earlier in the list win over later ones.
		    if (Screen.EnabledUpgrades.ContainsKey("DunceCap")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\duncecap"), new Vector2(32, 75)));
            else if (Screen.EnabledUpgrades.ContainsKey("TopHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\tophat"), new Vector2(32, 65)));
            else if (Screen.EnabledUpgrades.ContainsKey("SantaHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\santahat"), new Vector2(32, 75)));
            else if (Screen.EnabledUpgrades.ContainsKey("AfroHair")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\afrohair"), new Vector2(41, 52)));
            else if (Screen.EnabledUpgrades.ContainsKey("HustlerHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\hustlerhat"), new Vector2(39, 79)));
            else if (Screen.EnabledUpgrades.ContainsKey("KingsCrown")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\kingscrown"), new Vector2(32, 65)));
            else if (Screen.EnabledUpgrades.ContainsKey("NinjaHeadband")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\ninjaband"), new Vector2(32, 25)));
            else if (Screen.EnabledUpgrades.ContainsKey("PumpkinHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\pumpkinhat"), new Vector2(43, 50)));
            else if (Screen.EnabledUpgrades.ContainsKey("FootballHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\footballhat"), new Vector2(39, 49)));
            else if (Screen.EnabledUpgrades.ContainsKey("BrainHat")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\brainhat"), new Vector2(39, 39)));
            else if (Screen.EnabledUpgrades.ContainsKey("FlightHelmet")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\flighthelmet"), new Vector2(39, 39)));

            if (part != null)
            {
                // Layers are scaled relative to a radius of 30: for a ball of radius 45 the scale
                // is 1.5.
                part.Scale = new Vector2(Radius / 30f);

				_costume.Children.Add(part);
				_costume.Parts.Add(part);
				
				// Resetting part to null keeps this hat from being added again if no eye upgrade
				// matches below.
				part = null;
            }

            // The eye slot follows the same first-match rule, and it is added after the hat.
            if (Screen.EnabledUpgrades.ContainsKey("GooglyEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\googlyeyes"), new Vector2(27, 21)));
            else if (Screen.EnabledUpgrades.ContainsKey("SexyEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\sexyeyes"), new Vector2(32, 13)));
            else if (Screen.EnabledUpgrades.ContainsKey("GreenEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\greeneyes"), new Vector2(33, 12)));
            else if (Screen.EnabledUpgrades.ContainsKey("MeanEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\meaneyes"), new Vector2(34, 9)));
            else if (Screen.EnabledUpgrades.ContainsKey("HipsterEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\glasseseyes"), new Vector2(32, 13)));
            else if (Screen.EnabledUpgrades.ContainsKey("CyclopsEye")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\cyclopseye"), new Vector2(18, 15)));
            else if (Screen.EnabledUpgrades.ContainsKey("ZombieEyes")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\zombieeyes"), new Vector2(31, 13)));
            else if (Screen.EnabledUpgrades.ContainsKey("AviatorGlasses")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\aviatorglasses"), new Vector2(31, 13)));

            if (part != null)
            {
                part.Scale = new Vector2(Radius / 30f);

				_costume.Children.Add(part);
				_costume.Parts.Add(part);
				
				part = null;
            }

            // The mouth is chosen last, so in both collections it follows the hat and eyes.
            if (Screen.EnabledUpgrades.ContainsKey("FrownMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\frownmouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("SmileMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\smilemouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("LaughMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\laughmouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("TongueMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\tonguemouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("SexyMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\sexymouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("HappyMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\happymouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("AngryMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\angrymouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("SpittingMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\spitmouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("StupidMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\stupidmouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("MonsterMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\monstermouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("StitchedMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\stitchedmouth"), new Vector2(32, 32)));
            else if (Screen.EnabledUpgrades.ContainsKey("HalfSmileMouth")) part = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\Velranex\halfsmilemouth"), new Vector2(32, 32)));

            if (part != null)
            {
                part.Scale = new Vector2(Radius / 30f);

				_costume.Children.Add(part);
				_costume.Parts.Add(part);
				
				part = null;
            }
		}

	    protected override void DrawCore(DrawingContext context, ref Matrix global)
	    {
		    base.DrawCore(context, ref global);
		    
		    if (!_drawingGhost)
		    {
			    _drawingGhost = true;
			    _drawingGhost = false;
		    }
	    }

	    public bool IsFalling
        {
            // Zero counts as not falling, as does any upward (negative) velocity, such as during
            // the bounce phase.
            get { return Velocity.Y > 0; }
        }
        
        /// <summary>
        /// Only Die sets this, and nothing shown clears it.
        /// </summary>
        public bool IsDead { get; protected set; }
        
        public IVelranexScreen Screen { get; protected set; }
    }
}
