#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using MiveNix.Screens;
using MiveNix.Graphics;
using MiveNix.Util;

using MiveNix;

#endregion

namespace Taptitude.Screens
{
	public partial class TapSlideScreen : TaptitudeGameScreen
	{
		public IEnumerable<IOperation> DualTapSlide(int startIndex, Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
		{
			yield return BasicOps.SubSequence(DualTap(startIndex, start1, start2));
			// The slide indices follow the tap's, so the pair takes two consecutive numbers.
			yield return BasicOps.SubSequence(DualSlide(startIndex+1, start1, end1, start2, end2));
		}
		
		public IEnumerable<IOperation> SlideSequence(int startIndex, List<Vector2> starts, List<Vector2> ends)
		{
			var sliders = new List<Slider>();
			for(var i = 0; i < starts.Count; ++i)
			{
				sliders.Add(new Slider(this, (startIndex+i).ToString(), starts[i], ends[i]));
			}
			
			for(var index = 0; index < starts.Count; index++)
			{
				// The score for each slider is timed from when the previous one finished, not from
				// when all sliders were created.
				float startTime = _elapsedTime;
				// The lambda reads the loop variable, which stays fixed while this wait is pending
				// because the loop only advances after it completes.
				yield return BasicOps.WaitUntil(secs => sliders[index].IsComplete);
				AddScore(ends[index], startTime, 2.0f);
				// Progress is forced to 1 before locking so a finished slider is shown as fully
				// slid even if completion fired short of the end.
				sliders[index].Progress = 1;
				sliders[index].Lock();
				sliders[index].Remove();
			}
		}	
	
		public IEnumerable<IOperation> DoOrbitTaps()
		{
			for(var i = 0; i < 30; i++)
			{
				// The two radii sum to half the width, so one tap spirals outward while its
				// partner, half a turn ahead, spirals inward over 4.65 turns.
				float rad1 = i / 30.0f * PlayArea.Width / 2;
				float rad2 = (1-i / 30.0f) * PlayArea.Width / 2;
				double ang1 = i / 30.0f * 2 * Math.PI * 4.65;
				double ang2 = ang1 + Math.PI;
				
				yield return BasicOps.SubSequence(DualTap(i+1,
					PlayArea.Center + rad1 * new Vector2((float)Math.Cos(ang1), (float)Math.Sin(ang1)),
					PlayArea.Center + rad2 * new Vector2((float)Math.Cos(ang2), (float)Math.Sin(ang2))));
			}
		}
	
		public IEnumerable<IOperation> DoRandomBang()
		{
			for(var i = 0; i < 30; i++)
			{
				float rad1 = i / 30.0f * PlayArea.Width / 2;
				float rad2 = (1-i / 30.0f) * PlayArea.Width / 2;
				double ang1 = i / 30.0f * 2 * Math.PI * 4.65;
				double ang2 = ang1 + Math.PI;
				
				var p1 = PlayArea.Center + rad1 * new Vector2((float)Math.Cos(ang1), (float)Math.Sin(ang1));
				var p2 = PlayArea.Center + rad2 * new Vector2((float)Math.Cos(ang2), (float)Math.Sin(ang2));
				if(MathUtil.RandomBool())
				{
					var temp = p1;	p1 = p2; p2 = temp;	
				}
				
				yield return BasicOps.SubSequence(BangTap(i+1, p1, p2));
			}		
		}		
	
		public IEnumerable<IOperation> DoCircleTaps()
		{
			for(var i = 0; i < 30; i++)
			{
				// Dividing by 29 spreads the 30 steps over one full turn from pi back to -pi, so
				// the first and last angles meet.
				float ang = i / 29.0f * -2 * (float)Math.PI + (float)Math.PI;
				// Even steps sit at the center and odd steps on the rim, so taps alternate between
				// them.
				float rad = i % 2 == 0? 0 : PlayArea.Width / 2;
				if(i == 26)
				{
					// At step 26 a loot target replaces the tap and a half-second pause holds its
					// place, so later taps keep their indices.
					ExecuteSequence(SpawnBang(PlayArea.Center, 0.75f));
					yield return BasicOps.Wait(0.5f);
				}
				else
				{
					yield return BasicOps.SubSequence(Tap(i+1, PlayArea.Center + rad * new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))));
				}
			}
		}
		
		public IEnumerable<IOperation> DoFunCircleTaps()
		{
			for(var i = 0; i < 30; i++)
			{
				float ang = i / 29.0f * -2 * (float)Math.PI + (float)Math.PI;
				float rad = PlayArea.Width / 2;
				if(i != 0 && i % 3 == 0)
				{
					if(i == 27)
						ExecuteSequence(SpawnBang(PlayArea.Center, 0.75f));
					else
						ExecuteSequence(SpawnClock(PlayArea.Center, 0.75f));
				}

				yield return BasicOps.SubSequence(Tap(i+1, PlayArea.Center + rad * new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))));
			}
		}
		
		public IEnumerable<IOperation> DoInverseRandomTaps()
		{
			for(var i = 0; i < 50; i++)
			{				
				var ramp = i/49.0f;
				var ramp2 = 1-ramp;
				// Loot chance rises from 0 to 25% while target lifetime falls from 1.5 to 0.75
				// seconds and spacing from 0.65 to 0.35.
				if(MathUtil.RandomBool(0.25f * ramp))
				{
					ExecuteSequence(SpawnBang(MathUtil.RandomPointInRect(PlayArea), 0.75f + 0.75f*ramp2));
				}
				else
				{
					ExecuteSequence(SpawnClock(MathUtil.RandomPointInRect(PlayArea), 0.75f + 0.75f*ramp2));
				}

				yield return BasicOps.Wait(0.35f + 0.3f*ramp2);
			}
		}
		
		public IEnumerable<IOperation> SpawnClock(Vector2 position, float duration)
		{
			int radius = 40;
			var clock = new Sprite{Position = position};
			var symbol = new FrameSprite(new Frame(Content.Load<Texture2D>("Icons\\Levels\\reactiontime")));
			clock.Children.Add(symbol);
			MainLayer.SpriteManager.Root.Children.Add(clock);
			
			DoAddAnimation(clock);
			bool tappedClock = false;
			yield return BasicOps.WaitUntil(secs => {
				// A touch counts when it began within 1.5 times the radius, 60 units, and no other
				// target has captured it yet.
				var nearbyStarts = _touchBegins.Where(t => (t.Value-position).Length() < radius * 1.5
					&& !_touchCaptures.Contains(t.Key)).Select(t => t.Key);
				if(nearbyStarts.Count() != 0)
				{
					// Only the first nearby touch is captured, so one tap catches at most one
					// target and cannot also hit an overlapping one.
					_touchCaptures.Add(nearbyStarts.First());
					HandleTappedClock(clock);
					tappedClock = true;
					return true;
				}
				else
					return secs > duration;
			});
			// A caught clock is left to HandleTappedClock, and only an expired one gets the remove
			// animation.
			if(!tappedClock)
			{
				DoRemoveAnimation(clock);
			}
		}
		
#if REPEAT_OF_TapSlideScreen_Spawners // TapSlideScreen.Spawners.cs holds SpawnBang (a bang sprite handled by HandleTappedBang); this copy spawns an upgrade loot and hands it to HandleTappedLoot, which exists nowhere
		public IEnumerable<IOperation> SpawnBang(Vector2 position, float duration)
		{
			int radius = 40;
			var loot = new Taptitude.Sprites.UpgradeLoot{Position = position};
			MainLayer.SpriteManager.Root.Children.Add(loot);
			
			DoAddAnimation(loot);
			bool tappedLoot = false;
			yield return BasicOps.WaitUntil(secs => {
				var nearbyStarts = _touchBegins.Where(t => (t.Value-position).Length() < radius * 1.5
					&& !_touchCaptures.Contains(t.Key)).Select(t => t.Key);
				if(nearbyStarts.Count() != 0)
				{
					_touchCaptures.Add(nearbyStarts.First());
					HandleTappedLoot(loot);
					tappedLoot = true;
					return true;
				}
				else
					return secs > duration;
			});
			if(!tappedLoot)
			{
				DoRemoveAnimation(loot);
			}
		}
#endif
	}
}
