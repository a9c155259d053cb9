/*
 * Runs a shape-slicing minigame. Shapes launch from y 830 and fall under gravity that is
 * integrated each frame, and the player cuts them with touch swipes. The touch handlers keep one
 * SwipeData per touch id. Each update moves whole shapes and split halves, hit-tests every live
 * swipe against every shape, and turns each cut shape into two falling halves. A miss is counted
 * when a non-bomb shape falls back past y 830 or when a bomb is cut, and three counted misses
 * complete the level. A spawn sequence started on activation runs ten milestone routines in order,
 * then picks among them at random forever; each routine reads the shared _score to decide when to
 * stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Descriptors;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Tutorials;
using Taptitude.Upgrades;

namespace Taptitude.Screens
{
	/// <summary>
	/// The screen owns three pieces of mutable state that the update loop and the spawn sequence
	/// share: _shapes holds live whole shapes, _splitShapes holds falling halves, and _swipes holds
	/// in-progress touches keyed by touch id.
	/// </summary>
	public class ShapeNinjaScreen
		: TaptitudeGameScreen
	{		
		/// <summary>
		/// Radius in pixels of every generated shape. It is also the left margin for launch columns
		/// and is added to the HUD top margin.
		/// </summary>
		public const float c_radius = 40;
		/// <summary>
		/// Built on the first star request and then shared by every star sprite, so all stars
		/// reference the same list instance.
		/// </summary>
		private List<Vector2> _starVertices;
		private List<Vector2> _circleVertices;
		/// <summary>
		/// Raised by one per cut, by four more for hearts with HeartBreaker, and by combo awards.
		/// Milestone routines compare against it, and UpdateScore publishes it.
		/// </summary>
		private float _score;
		private int _numMisses;
		/// <summary>
		/// Caps how many X marks HandleMiss draws. The end-of-level check in OnUpdate compares
		/// against a literal 3 instead.
		/// </summary>
		private int _maxDeaths = 3;
		private int _consecutiveCuts;
		/// <summary>
		/// Set once the Oopsie upgrade has forgiven a miss, so at most one miss per screen is
		/// forgiven.
		/// </summary>
		private bool _oopsieUsed;
		
		private ScreenLayer _shapeLayer;
		private ScreenLayer _particleLayer;
		
		/// <summary>
		/// Seconds left until the next batch of trail particles behind split halves, refilled in
		/// steps of 1/30 s (about 0.0333).
		/// </summary>
		private float particleThrottle = (1000.0f / 30.0f) / 1000.0f;
		
		/// <summary>
		/// Holds the current scale pulse on the miss marks, so a new miss can stop a pulse still in
		/// progress.
		/// </summary>
		private Vector2FromToAnimation _deathAnim;
		
		private bool _slowMotionOn;
		private TimeSpan _slowMotionDuration;
		
		public ShapeNinjaScreen(ScreenManager manager, LevelDescriptor level)
			: base(manager, level)
		{			
			UpgradeHud.IsInventoryEnabled = true;
			UpgradeHud.Orientation = MiveNix.Layout.Orientation.Horizontal;
			UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Center;
		}

		protected override void SetUpgradeHudMargin ()
		{
			// Places the upgrade HUD one shape radius below the default top margin, 10 pixels from
			// the left.
			UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + c_radius, 0, 0);
		}

		protected override void OnUpgradeSelected (Upgrade upgrade)
		{
			base.OnUpgradeSelected (upgrade);
			
			// Slow motion starts only when it is off, so selecting SlowMo again while it runs
			// neither consumes a charge nor extends the timer.
			if(!_slowMotionOn && upgrade.SerializeName == "SlowMo")
			{
				if(upgrade.TryConsume(LevelDescriptor.ID, 1))
				{
					_slowMotionOn = true;
					// Counted down in OnUpdate. The time scale drops to 0.25 while this is
					// positive.
					_slowMotionDuration = TimeSpan.FromSeconds(2.5);
				}
			}
		}
		public override void OnLootCollected(Loot loot)
		{
			base.OnLootCollected(loot);
			
			// A diamond adds 100 bonus coins; upgrade loot grants its upgrade through
			// CollectUpgradeReward.
			if(loot is DiamondLoot)
				BonusCoins += 100;
			else if(loot is UpgradeLoot)
				CollectUpgradeReward(loot as UpgradeLoot);
		}
		
		public override Vector2 CoinPositionInCameraSpace
		{
			get
			{
				return new Vector2(45, 150);
			}
		}

		public override void LoadLevel()
		{
			base.LoadLevel();
			// Three extra layers for swipe trails, shapes and particles, added in this order after
			// the base layers.
			SwipeLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
			_shapeLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
			_particleLayer = AddLayer(OverlayLayer.SpriteManager.CameraManager);
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			
			
			// Starts the endless spawn sequence; AddShape ignores its launches once the level is
			// complete.
			ExecuteSequence(SpawnShapes());
		}
		
		private Dictionary<int, SwipeData> _swipes = new Dictionary<int, SwipeData>();
		private List<ShapeNinjaSprite> _shapes = new List<ShapeNinjaSprite>();
		private List<ShapeNinjaSprite> _splitShapes = new List<ShapeNinjaSprite>();
		
		protected override void OnDraw (GameEngineTime time)
		{			
			base.OnDraw (time);
			// Swipe trails are drawn only during active play, so stale trails do not show while
			// paused or after the end.
			if(!IsComplete && !IsPaused)
				foreach(var sw in _swipes.Values)
					sw.Draw(ScreenManager.DrawingContext);
		}
		
		protected override void OnUpdate(GameEngineTime time)
		{
			base.OnUpdate(time);
			
			// Gravity is added to velocity per normalised frame step. Split halves get 0.5 instead
			// of 0.4, so they drop away faster than whole shapes.
			var gravity = new Vector2(0, .4f);
			if(_slowMotionOn)
			{
				// The scale is still set to 0.25 on the frame the countdown reaches zero and
				// returns to 1 on the next frame.
				_slowMotionDuration -= time.ElapsedGameTime;
				if(_slowMotionDuration <= TimeSpan.Zero)
					_slowMotionOn = false;
				ElapsedTimeScale = .25f;
			}
			else
			{
				ElapsedTimeScale = 1;
			}
			UpdateShapes(time, gravity);
			UpdateSplitShapes(time, gravity + new Vector2(0, .1f));
			// Swipes are hit-tested only during play. After completion, three white particles per
			// frame are scattered over the 480 by 800 area instead.
			if(!IsComplete)
			{
				UpdateSwipes(time);
				// The second IsComplete check covers a bomb cut inside UpdateSwipes; it keeps
				// OnLevelComplete from running again once the level has completed.
				if(_numMisses >= 3 && !IsComplete)
				{
					OnLevelComplete();
				}
			}
			else
			{
				const int particleCount = 3;
				for(var i = 0; i < particleCount; i++)
				{ 
					AddParticle(_particleLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Color.White);
				}
				
			}
			
		}
		
		public override void OnLevelComplete()
		{
			base.OnLevelComplete();
			// Every remaining shape is split and removed without collecting its loot, so the
			// screen clears visually when the level ends.
			DestroyAllShapes();
		}
		
		
		private void DestroyAllShapes()
		{
			// Iterates backward because RemoveShape calls RemoveAt, which would shift entries that
			// have not been visited yet.
			for(var idx = _shapes.Count - 1; idx >= 0; idx--)
			{
				SplitShape(_shapes[idx], MathUtil.RandomBool() ? HitTestResult.Horizontal : HitTestResult.Vertical);
				RemoveShape(idx, false);
			}
		}
		
		/// <summary>
		/// Drops a shape from _shapes and settles its loot: collected on a cut, removed otherwise.
		/// It does not detach the sprite from its parent; SplitShape's animation or UpdateShapes
		/// does that.
		/// </summary>
		private void RemoveShape(int idx, bool collectLoot)
		{
			var shape = _shapes[idx];
			
			if(shape.Loot != null)
			{
				if(collectLoot)
				{
					shape.Loot.Collect();
					shape.Loot = null;
				}
				else
				{
					shape.Loot.Remove();
					shape.Loot = null;
				}
			}
			// A bomb's pulsing colour animation repeats int.MaxValue times, so it is stopped here
			// when the bomb leaves play.
			if(shape.IsBomb)
				ClearBombAnim(shape);
			_shapes.RemoveAt(idx);
		}
		
		private void ClearBombAnim(ShapeNinjaSprite shape)
		{
			// CreateBombShape stores the bomb's colour animation in Tag; any other Tag value is
			// left untouched.
			var alpha = shape.Tag as ColorFromToAnimation;
			if(alpha != null)
			{
				alpha.Stop();
				shape.Tag = null;
			}
		}
		
		/// <summary>
		/// Plays one of two explosion sounds, then starts ten timers whose delays step by 0.1 s (0,
		/// 0.1, … 0.9). Each timer bursts a white circle at a random point on the screen.
		/// </summary>
		private void CreateExplosion()
		{	
			var totalPerSound = 10;			
			ServiceCache<SoundManager>.Get(TaptitudeGame)
							.PlayEffect(SoundEffectPlayFlags.None, "Sounds\\Explosion1", "Sounds\\Explosion2");			
			var startTime = 0f;
			for(var i = 0; i < totalPerSound; i++)
			{
				var delay = new Timer(ClockManager) { Duration = startTime };
				delay.Complete += (s, e) =>
				{
					var sprite = new TaptitudeCircleSprite(TaptitudeGame.Content)
					{
						Color = Color.White,
						StrokeColor = Color.White,
						Radius = 50,
						Position = MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800))
					};
					
					_particleLayer.SpriteManager.Root.Children.Add(sprite);
					sprite.Explode(ClockManager, 8, 2, 200);
				};
				delay.Start();
				startTime += (1f / totalPerSound);
			}
			
		}		
		private void UpdateSwipes(GameEngineTime time)
		{
			foreach(var swipe in _swipes.Values)
			{
				// The combo window counts down every frame. When it runs out after this frame's
				// hit tests, the accumulated cuts are scored.
				swipe.ComboTime -= time.ElapsedGameTime;
				for(var idx = _shapes.Count - 1; idx >= 0; idx--)
				{
					var shape = _shapes[idx];
					var result = swipe.HitTest(shape);
					if(result != HitTestResult.None)
					{  
						// Cutting a bomb destroys every shape, which empties _shapes, and counts a
						// miss without the miss beep. It also clears this swipe's combo; the break
						// is needed because idx no longer refers to a valid entry.
						if(shape.IsBomb)
						{
							CreateExplosion();
							DestroyAllShapes();
							HandleMiss(false);
							swipe.ClearCombos();
							break;
						}
						_score++;
						_consecutiveCuts++;
						ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("ShapesCut", 1);
						ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("ConsecutiveShapes", _consecutiveCuts);
						ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("ShapeCut", null);
						if(shape is HeartSprite)
						{
							// With HeartBreaker a heart is worth 5 points in total.
							if(EnabledUpgrades.ContainsKey("HeartBreaker"))
								_score += 4;
						}
						swipe.AddCombo(shape);
						
						// The hit sound index bounces between the ends of _sounds. Cuts play 0
						// through 7, then 7 down to 0, then 0 up again; the repeated end sound
						// comes from the index being clamped back into range.
						if(_soundIdx >= _sounds.Length)
						{
							_soundIdx = _sounds.Length - 1;
							_soundCountDown = true;
						}
						if(_soundIdx < 0)
						{
							_soundIdx = 0;
							_soundCountDown = false;
						}
						ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect(_sounds[_soundCountDown ? _soundIdx-- : _soundIdx++], SoundEffectPlayFlags.None, .7f);
						// Split first, because SplitShape needs the shape's parent and position.
						// Removal with loot collection comes after.
						SplitShape(shape, result);
						RemoveShape(idx, true);
					}
				}
				if(swipe.ComboTime <= TimeSpan.Zero)
				{
					AwardCombo(swipe);
				}
			}
		}
		
		public static string[] _sounds = new[]{"Sounds\\hitbeep1", "Sounds\\hitbeep2", "Sounds\\hitbeep3", "Sounds\\hitbeep4", "Sounds\\hitbeep5", "Sounds\\hitbeep6", "Sounds\\hitbeep7", "Sounds\\hitbeep8"};
		private int _soundIdx;
		private bool _soundCountDown;

		
		protected override void OnPaused ()
		{
			// Dropping in-progress swipes on pause means a touch held across the pause cannot keep
			// cutting; slow motion is also cancelled rather than resumed.
			_swipes.Clear();
			_slowMotionOn = false;
			ElapsedTimeScale = 1;
			base.OnPaused ();
		}

		/// <summary>
		/// Scores a swipe's combo only when it holds 3 or more cuts. The award is count raised to
		/// an exponent chosen by the best combo upgrade, then truncated. With 4 cuts: no upgrade
		/// gives 4, SuperCombos 4^1.27 ≈ 5.8 → 5, MegaCombos ≈ 7.7 → 7, UltraCombos ≈ 9.7 → 9.
		/// Combos of 1 or 2 are not cleared, so they keep accumulating until the touch ends.
		/// </summary>
		private void AwardCombo(SwipeData swipe)
		{
			var count = swipe.ComboList.Count();
			if(count > 2)
			{	
				var exp = 1d;
				if(EnabledUpgrades.ContainsKey("UltraCombos"))
					exp = 1.64;
				else if(EnabledUpgrades.ContainsKey("MegaCombos"))
					exp = 1.475;
				else if(EnabledUpgrades.ContainsKey("SuperCombos"))
					exp = 1.27;
				var award = (int)Math.Pow(count, exp);					
				ShowComboAward(award);
				_score += award;
				swipe.ClearCombos();
				if(count >= 3)
					ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("ShapeCombo", null);
			}
		}
		
		private void ShowComboAward(int award)
		{
			// Shows the award at screen centre. The animation value v sets scale to 5v and fades
			// the colour by 1 − v, and the sprite is removed when the animation completes.
			var startSize = new Vector2(5);
			var startColor = Color.White;
			var sprite = new TextSprite(TaptitudeGame.ZoomUIFont)
			{
				Text = "+" + award,
				Position = new Vector2(240, 400),
				Scale = new Vector2(0),
				Color = startColor,
			};
			_particleLayer.SpriteManager.Root.Children.Add(sprite); 
			
			var anim = new FloatFromToAnimation(ClockManager) { From = 0, To = 1, Duration = 1, ProgressTransform = ProgressTransforms.Snake };
			anim.Apply = (v) => {
				sprite.Color = startColor * (1 - v);
				sprite.Scale = startSize * (v);
			};
			anim.Start();
			anim.Complete += (s, e) => {
				_particleLayer.SpriteManager.Root.Children.Remove(sprite);
			};
		}

		/// <summary>
		/// Asks the shape for two halves, adds them beside it under the same parent, and hands them
		/// to UpdateSplitShapes. The original loses its fill, and its outline grows to six times
		/// its scale while fading over 0.5 s before it is detached.
		/// </summary>
		private void SplitShape(ShapeNinjaSprite shape, HitTestResult result)
		{
			ShapeNinjaSprite s1, s2;
			shape.Split(result, out s1, out s2);
			shape.Parent.Children.Add(s1);
			_splitShapes.Add(s1);
			shape.Parent.Children.Add(s2);
			_splitShapes.Add(s2);
			
			shape.Color = Color.Transparent;
			var origiScale = shape.Scale;
			var origColor = shape.StrokeColor;
			var anim = new FloatFromToAnimation(ClockManager) { From = 0, To = 1, Duration = .5, ProgressTransform = ProgressTransforms.Decelerate(3) };
			anim.Apply = (v) => {
				shape.Scale = origiScale * (1 + 5 * v);
				shape.StrokeColor = origColor * (1 - v);
			};
			anim.Start();
			anim.Complete += (s, e) => {
				shape.Parent.Children.Remove(shape);
			};
		}
		
		private void UpdateSplitShapes(GameEngineTime time, Vector2 gravity)
		{
			// The particle timer is charged once per frame, so every split half gets a trail
			// particle on the same frames.
			particleThrottle -= (float)time.ElapsedGameTime.TotalSeconds;
			//Animate!
			for(var idx = _splitShapes.Count - 1; idx >= 0; idx--)
			{
				// Normalises movement to frames of about 30.3 ms. A 16 ms frame gives mult ≈ 0.53,
				// so position, velocity and rotation advance about half a step.
				var mult = time.ElapsedGameTime.Milliseconds / 30.3f;
				_splitShapes[idx].Position += _splitShapes[idx].Velocity * mult;
				_splitShapes[idx].Velocity += gravity * mult;
				_splitShapes[idx].Rotation += _splitShapes[idx].AngularVelocity * mult;
				
				// Halves below y 830 have left the screen and are detached and dropped; the loop
				// runs backward so RemoveAt is safe.
				if(_splitShapes[idx].Position.Y > 830)
				{
					_splitShapes[idx].Parent.Children.Remove(_splitShapes[idx]);
					_splitShapes.RemoveAt(idx);
					continue;
				}
				else if(particleThrottle <= 0)
				{
					AddParticle(_particleLayer, _splitShapes[idx].Position, _splitShapes[idx].StrokeColor * .75f);
				}
			}
			// The timer is refilled in 1/30 s steps until positive, which keeps one long frame
			// from producing particles on every later frame. For example, −0.05 becomes 0.0167
			// after two steps.
			while(particleThrottle <= 0)
				particleThrottle += (1000f / 30) / 1000f;
		}
		
		private void UpdateShapes(GameEngineTime time, Vector2 gravity)
		{
			//Animate!
			for(var idx = _shapes.Count - 1; idx >= 0; idx--)
			{
				var shape = _shapes[idx];
				// Once the level is complete, bombs still in the list are no longer moved.
				if(IsComplete && shape.IsBomb)
					continue;
				var mult = time.ElapsedGameTime.Milliseconds / 30.3f;
				shape.Position += shape.Velocity * mult;
				shape.Velocity += gravity * mult;
				shape.Rotation += shape.AngularVelocity * mult;
				// Loot travels with its shape, because loot is created before the shape is given a
				// position.
				if(shape.Loot != null)
					shape.Loot.Sprite.Position = shape.Position;
				// Shapes launch at exactly y 830 with upward velocity, so the strict check only
				// fires after a shape has risen and fallen back below its start.
				var height = 830;
				if(shape.Position.Y > height)
				{
					// Only non-bomb shapes count as misses when they drop off the bottom; an uncut
					// bomb falling away is harmless.
					if(!shape.IsBomb)
						HandleMiss(true);
					_shapes[idx].Parent.Children.Remove(shape);
					RemoveShape(idx, false);
				}				
			}
		}

		/// <summary>
		/// Resets the cut streak. If Oopsie is enabled, the first miss plays its sound and is not
		/// counted. Otherwise the miss beep plays when asked and the miss is counted. The marks are
		/// redrawn only while misses are at or below _maxDeaths.
		/// </summary>
		private void HandleMiss(bool playmissSound)
		{
			_consecutiveCuts = 0;
			if(!_oopsieUsed && EnabledUpgrades.ContainsKey("Oopsie"))
			{
				_oopsieUsed = true;
				ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\oopsie", SoundEffectPlayFlags.None);
			} 
			else
			{
				if(playmissSound)		
                	ServiceCache<SoundManager>.Get(ScreenManager.Game).PlayEffect("Sounds\\Beep7", SoundEffectPlayFlags.None);
				_numMisses++;
			}
			if(_numMisses <= _maxDeaths)
			{
				// Builds one X per counted miss, for example "XX" after two misses, shown in red
				// 180 pixels right of the score.
				var XString = "";
				for(var i = 0; i < _numMisses; i++)
					XString += "X";
				ReasonText.Position = ScoreSprite.Position + new Vector2(180, 0);
				ReasonText.Color = Color.Red;
				ReasonText.Text = XString;
				// A pulse in progress is stopped so two animations do not fight over the scale.
				// The mark grows to 1.5 over 0.25 s, then a second animation, stored in the same
				// field, returns it to 1.
				if(_deathAnim != null)
					_deathAnim.Stop();
				_deathAnim = new Vector2FromToAnimation(ClockManager) { 
					From = ReasonText.Scale, 
					To = new Vector2(1.5f, 1.5f),
					Duration = .25, 
					ProgressTransform = ProgressTransforms.Snake 
				};
				_deathAnim.Apply = (v) => ReasonText.Scale = v;
				_deathAnim.Start();
				_deathAnim.Complete += (s, e) => {
					_deathAnim = new Vector2FromToAnimation(ClockManager) { 
						From = ReasonText.Scale, 
						To = new Vector2(1f, 1f),
						Duration = .25, 
						ProgressTransform = ProgressTransforms.Snake 
					};
					_deathAnim.Apply = (v) => ReasonText.Scale = v;
					_deathAnim.Start();
				};
			}
		}
		
		public ScreenLayer SwipeLayer { get; private set; }
		
		/// <summary>
		/// Launches are ignored after completion, so spawn operations that still run once the level
		/// ends add nothing.
		/// </summary>
		public void AddShape(ShapeNinjaSprite shape)
		{
			if(!IsComplete)
			{
				_shapes.Add(shape);
				_shapeLayer.SpriteManager.Root.Children.Add(shape);
			}
		}
		
		/// <summary>
		/// Runs the ten milestones once in order, then repeats a random one forever. Iterator
		/// bodies run lazily, so each milestone reads _score when it actually starts, even though
		/// the random array constructs all ten enumerables up front.
		/// </summary>
		IEnumerable<IOperation> SpawnShapes()
		{	
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone1());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone2());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone3());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone4());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone5());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone6());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone7());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone8());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone9());
			yield return MiveNix.BasicOps.SubSequence(SpawnMilestone10());
			while(true)
			{
				yield return MiveNix.BasicOps.Random(new IOperation[] {
						MiveNix.BasicOps.SubSequence(SpawnMilestone1()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone2()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone3()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone4()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone5()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone6()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone7()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone8()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone9()),
						MiveNix.BasicOps.SubSequence(SpawnMilestone10())
				});
			}
		}		
		
		/// <summary>
		/// Launches waves of 1, 2, 3 … random shapes every 3 s until the score reaches 20. This is
		/// the only milestone that uses an absolute target instead of the score at its start plus
		/// an amount.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone1()
		{
			var count = 1;
			while(_score < 20)
			{
				for(var i = 0; i < count; i++)
				{
					yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateRandomShape())));
				}
				yield return MiveNix.BasicOps.Wait(3f);
				count++;
			}
			yield return MiveNix.BasicOps.Wait(3f);
		}
		
		/// <summary>
		/// Three rounds, each a bomb followed by a wave of 3, 5 and then 7 shapes.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone2()
		{
			for(var count = 3; count <= 7; count += 2)
			{
				yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
				yield return MiveNix.BasicOps.Wait(1.5f);
				yield return MiveNix.BasicOps.SubSequence(SpawnWave(count));
				yield return MiveNix.BasicOps.Wait(3f);
			}
			yield return MiveNix.BasicOps.Wait(3f);
		}
		
		/// <summary>
		/// Until 50 more points are scored, each step is either a flood of random shapes or a
		/// single bomb, with a random pause between steps. The milestone ends with a flood of
		/// bombs.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone3()
		{
			var target = _score + 50;
			while(_score < target)
			{
				if(MathUtil.RandomBool())
				{
					// Flood
					yield return MiveNix.BasicOps.SubSequence(SpawnFlood(MathUtil.RandomInt(2, 5)));
				}
				else
				{
					// Bomb
					yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
				}
				yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(.5f, 2));
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}
		
		/// <summary>
		/// Spinner runs of 20 to 30 shapes, each followed by a bomb, until 150 more points are
		/// scored.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone4()
		{
			var target = _score + 150;
			while(_score < target)
			{
				yield return MiveNix.BasicOps.SubSequence(SpawnSpinner(MathUtil.RandomInt(20, 30), 0));
				yield return MiveNix.BasicOps.Wait(1f);
				yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
				yield return MiveNix.BasicOps.Wait(3f);
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}

		/// <summary>
		/// Each round runs several staggered fountain or bomb launches in parallel. Once anyBomb is
		/// set, every later slot becomes a fountain, so a round holds at most one bomb. Half the
		/// rounds end with a bomb flood.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone5()
		{
			var target = _score + 100;
			while(_score < target)
			{
				var ops = new IOperation[MathUtil.RandomInt(2, 5)];
				var anyBomb = false;
				for(var i = 0; i < ops.Length; i++)
				{
					if(anyBomb || MathUtil.RandomBool())
						ops[i] = MiveNix.BasicOps.SubSequence(SpawnHesitateFountain(MathUtil.RandomFloat(.1f, .5f)));
					else
					{
						anyBomb = true;
						ops[i] = MiveNix.BasicOps.SubSequence(SpawnHesitateBomb(MathUtil.RandomFloat(.5f, 1.5f)));
					}
				}
				yield return MiveNix.BasicOps.Parallel(ops);
				yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(.5f, 1.5f));
				if(MathUtil.RandomBool())
				{
					yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
					yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(1.5f, 3));
				}
			}
			yield return MiveNix.BasicOps.Wait(3f);
		}
		
		/// <summary>
		/// Alternates at random between floods or fountains of harmless shapes and SpawnDeadly
		/// mixes, until 100 more points are scored.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone6()
		{
			var target = _score + 100;
			while(_score < target)
			{
				if(MathUtil.RandomBool())
				{
					if(MathUtil.RandomBool())
						yield return MiveNix.BasicOps.SubSequence(SpawnFlood(MathUtil.RandomInt(3, 10)));
					else
						yield return MiveNix.BasicOps.SubSequence(SpawnFountain(MathUtil.RandomInt(5, 12)));
					yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(.5f, 1));
				}
				else
				{
					yield return MiveNix.BasicOps.SubSequence(SpawnDeadly(MathUtil.RandomInt(5, 10)));
					yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(.5f, 1));
				}
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}
		
		/// <summary>
		/// Delays a fountain so parallel fountains in SpawnMilestone5 start at different moments.
		/// </summary>
		IEnumerable<IOperation> SpawnHesitateFountain(float hesitation)
		{
			yield return MiveNix.BasicOps.Wait(hesitation);
			yield return MiveNix.BasicOps.SubSequence(SpawnFountain(MathUtil.RandomInt(5, 12)));
		}

		IEnumerable<IOperation> SpawnHesitateBomb(float hesitation)
		{
			yield return MiveNix.BasicOps.Wait(hesitation);
			yield return MiveNix.BasicOps.Action(() => AddShape(BasicLaunchShape(CreateBombShape())));
		}
		
		/// <summary>
		/// Two spinners run in parallel. The one starting at column 7 immediately bounces back to
		/// column 6, so the pair sweep in opposite directions.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone7()
		{
			var target = _score + 200;
			while(_score < target)
			{
				yield return MiveNix.BasicOps.Parallel(new IOperation[]
				{
					MiveNix.BasicOps.SubSequence(SpawnSpinner(45, 0)),
					MiveNix.BasicOps.SubSequence(SpawnSpinner(45, 7))
				});
				yield return MiveNix.BasicOps.Wait(1f);
				yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
				yield return MiveNix.BasicOps.Wait(3f);
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}		

		/// <summary>
		/// Two fountains and a bomb run together each round, until 100 more points are scored.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone8()
		{
			var target = _score + 100;
			while(_score < target)
			{
				yield return MiveNix.BasicOps.Parallel(new IOperation[]
				{
					MiveNix.BasicOps.SubSequence(SpawnFountain(MathUtil.RandomInt(5, 12))),
					MiveNix.BasicOps.SubSequence(SpawnFountain(MathUtil.RandomInt(5, 12))),
					MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())))
				});
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}
		
		/// <summary>
		/// Three rows of seven across the width, alternating bombs and shapes. The three launch
		/// speeds (−21, −19, −17) separate the rows vertically as they rise.
		/// </summary>
		IEnumerable<IOperation> SpawnMilestone9()
		{
			var target = _score + 150;
			while(_score < target)
			{
				if(MathUtil.RandomBool())
				{
					yield return MiveNix.BasicOps.SubSequence(SpawnBombRow(-21));
					yield return MiveNix.BasicOps.SubSequence(SpawnShapeRow(-19));
					yield return MiveNix.BasicOps.SubSequence(SpawnBombRow(-17));
				}
				else
				{
					yield return MiveNix.BasicOps.SubSequence(SpawnShapeRow(-21));
					yield return MiveNix.BasicOps.SubSequence(SpawnBombRow(-19));
					yield return MiveNix.BasicOps.SubSequence(SpawnShapeRow(-17));
				}
				yield return MiveNix.BasicOps.Wait(4f);
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(5f);
		}		
		
		IEnumerable<IOperation> SpawnMilestone10()
		{
			// The target here is only 5 points, but every round pairs a single shape with a full
			// bomb flood.
			var target = _score + 5;
			while(_score < target)
			{
				yield return MiveNix.BasicOps.Parallel(new IOperation[]
				{
					MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12))),
					MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateRandomShape())))
				});
				yield return MiveNix.BasicOps.Wait(4f);
			}
			yield return MiveNix.BasicOps.SubSequence(SpawnBombFlood(MathUtil.RandomInt(8, 12)));
			yield return MiveNix.BasicOps.Wait(4f);
		}		
		
		IEnumerable<IOperation> SpawnWave(int count)
		{
			for(var j = 0; j < count; j++)
			{
				// Spaces shapes evenly from x 40. With count 5 the step is 440 / 5 = 88, giving x
				// = 40, 128, 216, 304 and 392, launched 0.5 s apart.
				yield return MiveNix.BasicOps.Action(()=>AddShape(UpLaunchShape(CreateRandomShape(), c_radius + (480 - c_radius) / count * j)));
				yield return MiveNix.BasicOps.Wait(.5f);
			}
		}
		
		/// <summary>
		/// Seven columns spaced 440 / 7 ≈ 62.9 pixels apart, with no waits between launches.
		/// </summary>
		IEnumerable<IOperation> SpawnShapeRow(float yvelocity)
		{
			const int count = 7;
			for(var j = 0; j < count; j++)
			{
				yield return MiveNix.BasicOps.Action(()=>AddShape(UpLaunchShape(CreateRandomShape(), c_radius + (480 - c_radius) / count * j, yvelocity)));
			}
		}

		IEnumerable<IOperation> SpawnBombRow(float yvelocity)
		{
			const int count = 7;
			for(var j = 0; j < count; j++)
			{
				yield return MiveNix.BasicOps.Action(()=>AddShape(UpLaunchShape(CreateBombShape(), c_radius + (480 - c_radius) / count * j, yvelocity)));
			}
		}		
		
		/// <summary>
		/// Picks x in [40, 440] and a sideways velocity that leans away from the nearer edge.
		/// Progress p = (x − 40) / 440 gives the range [−3.5p, 3.5 − 3.5p]; at x 260, p is 0.5 and
		/// the range is [−1.75, 1.75]. In extreme mode an endpoint is chosen. The result is packed
		/// as X = position and Y = horizontal velocity.
		/// </summary>
		Vector2 GetRandomPositionVelocity(bool extreme)
		{
			float xoffset = MathUtil.RandomFloat(c_radius, 480-c_radius);
			float progress = (xoffset - c_radius) / (480 - c_radius);
			
			float MinXVelocity = -3.5f * progress;
			float MaxXVelocity = 3.5f + MinXVelocity;
			float XVelocity = MathUtil.RandomFloat(MinXVelocity, MaxXVelocity);
			if(extreme)
				XVelocity = MathUtil.RandomBool() ? MinXVelocity : MaxXVelocity;
			return new Vector2(xoffset, XVelocity);
		}
		
		ShapeNinjaSprite ExtremeLaunchShape(ShapeNinjaSprite sprite)
		{
			var pv = GetRandomPositionVelocity(true);
			var xoffset = pv.X;
			var XVelocity = pv.Y;
			
			// Upward launch speed between 17 and 22 per step; the angular velocity stays within
			// ±π/30 per step.
			var YVelocity = MathUtil.RandomFloat(-22, -17);
			sprite.Position = new Vector2(xoffset, 830);
			sprite.Velocity = new Vector2(XVelocity, YVelocity);
			sprite.AngularVelocity = MathUtil.RandomFloat(-MathHelper.Pi / 30, MathHelper.Pi / 30);
			return sprite;
		}
		
		ShapeNinjaSprite BasicLaunchShape(ShapeNinjaSprite sprite)
		{
			var pv = GetRandomPositionVelocity(false);
			var xoffset = pv.X;
			var XVelocity = pv.Y;
			
			var YVelocity = MathUtil.RandomFloat(-22, -17);
			sprite.Position = new Vector2(xoffset, 830);
			sprite.Velocity = new Vector2(XVelocity, YVelocity);
			sprite.AngularVelocity = MathUtil.RandomFloat(-MathHelper.Pi / 30, MathHelper.Pi / 30);
			return sprite;
		}
		
		ShapeNinjaSprite UpLaunchShape(ShapeNinjaSprite sprite, float xoffset)
		{
			return UpLaunchShape (sprite, xoffset, -21);
		}
		
		/// <summary>
		/// The third argument becomes the vertical velocity, and horizontal velocity is zero, so
		/// the shape rises straight up.
		/// </summary>
		ShapeNinjaSprite UpLaunchShape(ShapeNinjaSprite sprite, float xoffset, float xvelocity)
		{
			sprite.Position = new Vector2(xoffset, 830);
			sprite.Velocity = new Vector2(0, xvelocity);
			sprite.AngularVelocity = MathUtil.RandomFloat(-MathHelper.Pi / 30, MathHelper.Pi / 30);
			return sprite;
		}
		
		/// <summary>
		/// Launches shapes 0.3 s apart across eight columns 55 pixels apart (x = 40 + 55j). The
		/// column index bounces: 0…7, then 6…0, then 1 and up again, because leaving either end
		/// resets j one step inside.
		/// </summary>
		IEnumerable<IOperation> SpawnSpinner(int count, int offset)
		{
			const int divisor = 8;
			var i = -1;
			var j = offset;
			var reverse = false;
			while(++i < count)
			{
				var xoffset = c_radius + j * (480 - c_radius) / divisor;
				yield return MiveNix.BasicOps.Action(()=>AddShape(UpLaunchShape(CreateRandomShape(), xoffset)));
				yield return MiveNix.BasicOps.Wait(.3f);
				if(reverse)
					j--;
				else
					j++;
				if(j >= divisor)
				{
					j = divisor - 2;
					reverse = true;
				}
				if(j < 0)
				{
					j = 1;
					reverse = false;
				}
			}
		}
		
		/// <summary>
		/// Each of count launches is a coin flip between a shape and a bomb, 0.5 to 1 s apart.
		/// </summary>
		IEnumerable<IOperation> SpawnDeadly(int count)
		{
			while(--count >= 0)
			{
				if(MathUtil.RandomBool())
					yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateRandomShape())));
				else
					yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
				yield return MiveNix.BasicOps.Wait(MathUtil.RandomFloat(.5f, 1));
			}
		}
		
		/// <summary>
		/// All bombs are launched with no wait between them.
		/// </summary>
		IEnumerable<IOperation> SpawnBombFlood(int count)
		{
			while(--count >= 0)
			{
				yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateBombShape())));
			}			
		}
		
		/// <summary>
		/// The first shape gets an extreme launch, and the rest copy its position, velocity and
		/// spin, so they follow the same arc 0.5 s apart.
		/// </summary>
		IEnumerable<IOperation> SpawnFountain(int count)
		{
			var pos = Vector2.Zero;
			var vel = Vector2.Zero;
			var ang = 0f;
			var i = -1;
			while(++i < count)
			{
				var shape = CreateRandomShape();
				if(i == 0)
				{
					ExtremeLaunchShape(shape);
					pos = shape.Position;
					vel = shape.Velocity;
					ang = shape.AngularVelocity;
				}
				else
				{
					shape.Position = pos;
					shape.Velocity = vel;
					shape.AngularVelocity = ang;
				}
				yield return MiveNix.BasicOps.Action(() => AddShape(shape));
				yield return MiveNix.BasicOps.Wait(.5f);
			}
		}
		
		IEnumerable<IOperation> SpawnFlood(int count)
		{
			while(--count >= 0)
			{
				yield return MiveNix.BasicOps.Action(()=>AddShape(BasicLaunchShape(CreateRandomShape())));
			}			
		}
		
		ShapeNinjaSprite CreateRandomShape()
		{
			// Five shape kinds, with squares also taking any out-of-range value.
			var rnd = MathUtil.RandomInt(5);
			ShapeNinjaSprite sprite = null;
			switch(rnd)
			{
			case 0:
				sprite = CreateTriangleShape();
				break;
			case 1:
				sprite = CreateCircleShape();
				break;
			case 2:
				sprite = CreateStarShape();
				break;
			case 3:
				sprite = CreateHeartShape();
				break;
			case 4:
			default:
				sprite = CreateSquareShape();
				break;				
			}

			
			// A 1% chance of upgrade loot; otherwise, with IceBling enabled, a 25% chance of a
			// diamond. The loot starts at the sprite's current position, and UpdateShapes moves it
			// with the shape.
			if(MathUtil.RandomBool(.01f))
			{
				sprite.Loot = new UpgradeLoot(this, ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetRandomLootUpgrade(), _particleLayer.SpriteManager.Root, sprite.Position);
			}
			else
			{               
				var icepack = EnabledUpgrades.ContainsKey("IceBling");
                
	            if(icepack && MathUtil.RandomBool(.25f))
		            sprite.Loot = new DiamondLoot(this, _particleLayer.SpriteManager.Root, sprite.Position);
			}
			return sprite;
		}
		
		ShapeNinjaSprite CreateBombShape()
		{
			// A circle stretched to 0.75 by 1.25 with a red outline. Its fill pulses between half
			// white and half black every 0.25 s, and the animation is kept in Tag so ClearBombAnim
			// can stop it.
			var shape = CreateCircleShape ();
			shape.Scale = new Vector2(.75f, 1.25f);
			shape.Color = Color.White * .5f;
			shape.StrokeColor = Color.Red;
			shape.IsBomb = true;
			
			var anim = new ColorFromToAnimation(ClockManager) { From = shape.Color, To = Color.Black * .5f, Duration = .25, AutoReverse = true, RepeatCount = int.MaxValue};
			anim.Apply = (v) => shape.Color = v;
			anim.Start();
			shape.Tag = anim;
			
			return shape;
		}
		
		ShapeNinjaSprite CreateHeartShape()
		{			
			return new HeartSprite{ 
                Radius = c_radius, 
                StrokeThickness = 4, 
                Color = Color.Salmon * .5f, 
                StrokeColor = Color.Pink,
            };
		}
		
		ShapeNinjaSprite CreateTriangleShape()
		{
			// Three points at angles −π/2, π/6 and 5π/6 on a circle of radius 40. Left and Right
			// cut along the vertical line through a. Top is the small triangle above the edge
			// midpoints p and q, and Bottom is the quadrilateral below them.
			var a = MathUtil.RotationToUnitVector(-MathHelper.PiOver2) * c_radius;
			var b = MathUtil.RotationToUnitVector(MathHelper.Pi / 6) * c_radius;
			var c = MathUtil.RotationToUnitVector(MathHelper.Pi / 6 * 5) * c_radius;
			var verts = new List<Vector2>
			{
				a, b, c
			};
			
			var left = new List<Vector2>
			{
				a, new Vector2(a.X, c.Y), c
			};
			var right = new List<Vector2>
			{
				a, b, new Vector2(a.X, b.Y)
			};
			
			var p = Vector2.Lerp(c, a, .5f);
			var q = Vector2.Lerp(b, a, .5f);
			var top = new List<Vector2>
			{
				a, q, p,
			};
			var bottom = new List<Vector2>
			{
				q, b, c, p
			};
			
			return new ShapeNinjaSprite{ 
				Vertices = verts,
				Left = left,
				Right = right,
				Top = top,
				Bottom = bottom,
				StrokeThickness = 4, 
				Color = Color.ForestGreen * .5f, 
				StrokeColor = Color.LawnGreen,
			};
		}
		
		ShapeNinjaSprite CreateStarShape()
		{
			if(_starVertices == null)
			{
				_starVertices = new List<Vector2>();
				for(var i = 0; i < 10; i++)
				{
					// Alternates outer points at radius 40 with inner points at 40·(3 − √5)/2 ≈
					// 15.3, placed 36° apart around the centre.
					var radius = (i % 2 == 0) ? c_radius : c_radius * (3 - (float)Math.Sqrt(5)) / 2;
					var angle = -MathHelper.PiOver2 + i * MathHelper.TwoPi / 10;
					_starVertices.Add(MathUtil.RotationToUnitVector(angle) * radius);
				}
			}			
			return new StarShapeNinjaSprite{ 
				Vertices = _starVertices,
				StrokeThickness = 4, 
				Color = Color.Orange * .5f, 
				StrokeColor = Color.Yellow,
			};
		}

		ShapeNinjaSprite CreateCircleShape()
		{
			if(_circleVertices == null)
			{
				_circleVertices = new List<Vector2>();
				for(var i = 0; i < 24; i++)
				{
					// 24 points 15° apart; the list is built once and shared.
					var angle = -MathHelper.PiOver2 + i * MathHelper.Pi / 12;
					_circleVertices.Add(MathUtil.RotationToUnitVector(angle) * c_radius);
				}
			}
			
			// Halves split by the sign of X or Y. Points on an axis land in both halves, so the
			// two pieces share their seam vertices.
			var right = _circleVertices.Where(v => v.X >= 0);
			var left = _circleVertices.Where(v => v.X <= 0);
			var top = _circleVertices.Where(v => v.Y >= 0);
			var bottom = _circleVertices.Where(v => v.Y <= 0);
			
			return new ShapeNinjaSprite{ 
				Vertices = _circleVertices,
				Left = left.ToList(),
				Right = right.ToList(),
				Top = top.ToList(),
				Bottom = bottom.ToList(),
				StrokeThickness = 4, 
				Color = Color.DarkViolet * .5f, 
				StrokeColor = Color.Magenta,
				IgnoreRotation = true,
			};
		}
		
		ShapeNinjaSprite CreateSquareShape()
		{
			// Corners at odd multiples of 45° give an axis-aligned square with half-side 40/√2 ≈
			// 28.3. The halves are cut through the centre along x = 0 and y = 0.
			var a = MathUtil.RotationToUnitVector(-MathHelper.PiOver4) * c_radius;
			var b = MathUtil.RotationToUnitVector(MathHelper.PiOver4) * c_radius;
			var c = MathUtil.RotationToUnitVector(MathHelper.PiOver4 * 3) * c_radius;
			var d = MathUtil.RotationToUnitVector(MathHelper.PiOver4 * 5) * c_radius;
			var verts = new List<Vector2>
			{
				a, b, c, d
			};
			
			var left = new List<Vector2>
			{
				d, new Vector2(0, d.Y), new Vector2(0, c.Y), c
			};
			var right = new List<Vector2>
			{
				new Vector2(0, a.Y), a, b, new Vector2(0, b.Y)
			};
			
			var top = new List<Vector2>
			{
				d, a, new Vector2(a.X, 0), new Vector2(d.X, 0),
			};
			var bottom = new List<Vector2>
			{
				new Vector2(d.X, 0), new Vector2(a.X, 0), b, c
			};
			
			return new ShapeNinjaSprite{ 
				Vertices = verts,
				Left = left,
				Right = right,
				Top = top,
				Bottom = bottom,
				StrokeThickness = 4, 
				Color = Color.Blue * .5f, 
				StrokeColor = Color.Turquoise,
			};
		}

		public override void UpdateScore ()
		{
			Score = _score;
		}
		
		#region InputReceiver

		/// <summary>
		/// Starts a fresh swipe for this touch id and replaces any swipe already stored under it.
		/// </summary>
		protected override void OnTouchBegin (int id, Vector2 position)
		{
			base.OnTouchBegin (id, position);
			
			if(!IsPaused && !IsComplete)
			{
				var swipe = new SwipeData();
				swipe.AddPoint(position);
				_swipes[id] = swipe;
			}
		}

		protected override void OnTouchMove (int id, Vector2 position)
		{
			base.OnTouchMove (id, position);
			if(!IsPaused && !IsComplete && _swipes.ContainsKey(id))
			{
				var swipe = _swipes[id];
				swipe.AddPoint(position);
			}
		}		
		
		protected override void OnTouchEnd (int id, Vector2 position)
		{
			base.OnTouchEnd (id, position);
			if(!IsPaused && !IsComplete && _swipes.ContainsKey(id))
			{
				// Ending a touch scores its combo first, then discards the swipe.
				AwardCombo(_swipes[id]);
				_swipes.Remove(id);			
			}
		}		
		
		#endregion
	} 
}
