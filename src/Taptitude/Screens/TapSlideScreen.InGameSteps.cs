using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Util;

namespace Taptitude.Screens
{
	public partial class TapSlideScreen : TaptitudeGameScreen
	{
		public IEnumerable<IOperation> InGameSteps {
			get {
				// The loot spawner and the crossing pattern run as a race against each other.
				yield return BasicOps.Race(new[] {
					BasicOps.SubSequence (CreateRandomLoot ()),
					BasicOps.SubSequence (CrissCross (25)) });
			}
		}

#if REPEAT_OF_TapSlideScreen_cs // TapSlideScreen.cs holds Pinch (a DualSlide between outer and inner points), which most callers match; this copy uses TapShot/TapShotDesc/m_tapShots/Dt, which exist nowhere
		public IEnumerable<IOperation> Pinch( int id, Vector2 pos, bool inward, bool horiz, bool next )
		{
			float offset = 250;

			// source1 and source2 mirror each other through pos, 250 away on the chosen axis; next
			// picks which side source1 takes. For horiz and next, source1 = pos + (250, 0) and
			// source2 = pos - (250, 0).
			Vector2 source1 = pos + new Vector2( horiz ? (next ? offset : -offset) : 0, !horiz ? (next ? offset : -offset) : 0 );
			Vector2 source2 = pos + new Vector2( horiz ? (!next ? offset : -offset) : 0, !horiz ? (!next ? offset : -offset) : 0 );

			float speed = 100;

			// Only source1 is measured, since both sources lie the same distance from pos.
			float mag = MathUtil.Magnitude( source1 - pos );
			var dis1 = source1 - pos;
			var dis2 = source2 - pos;
			dis1 = MathUtil.GetNormal (dis1);
			dis2 = MathUtil.GetNormal (dis2);

			// The Tap takes the incoming id, and id++ leaves the next value for the shots below.
			yield return BasicOps.SubSequence(Tap (id++, source1, 40));			

			if (inward) {
				// Inward shots start at the two outer sources and step toward pos; the outward
				// branch below starts at pos. Each step advances t by speed * Dt, so if Dt were
				// 1/60 a 250 length gives about 150 steps and 300 shots.
				for (float t = 0; t < mag; t += speed * Dt) {
					m_tapShots.Add (TapShot.Rent (
						new TapShotDesc (id++, source1 - dis1 * t, 40, speed, new Vector2 (horiz ? -1 : 0, !horiz ? -1 : 0))));

					m_tapShots.Add (TapShot.Rent (
						new TapShotDesc (id++, source2 - dis2 * t, 40, speed, new Vector2 (horiz ? -1 : 0, !horiz ? -1 : 0))));
				}
			} else {
				for (float t = 0; t < mag; t += speed*Dt) {
					m_tapShots.Add (TapShot.Rent (
						new TapShotDesc (id++, pos + dis1 * t, 40, speed, new Vector2 (horiz ? -1 : 0, !horiz ? -1 : 0))));

					m_tapShots.Add ( TapShot.Rent(
						new TapShotDesc( id++, pos + dis2 * t, 40, speed, new Vector2( horiz ? -1 : 0, !horiz ? -1 : 0 ) )));
				}
			}

			if(MathUtil.RandomBool())
				ExecuteSequence (SpawnBang (pos, .5f));
			else
				ExecuteSequence (SpawnClock (pos, .5f));
			
			yield return BasicOps.Wait (.5f);
		}
#endif

#if REPEAT_OF_TapSlideScreen_DualTapsAndDrags // TapSlideScreen.DualTapsAndDrags.cs holds DualSlide (start1, end1, start2, end2), which most callers match; this copy uses TapShot/TapShotDesc/m_tapShots/Dt, which exist nowhere
		public IEnumerable<IOperation> DualSlide(int id, Vector2 source1, Vector2 source2,
			Vector2 destination, Vector2 destination2)
		{
			float speed = 100;
			float mag1 = MathUtil.Magnitude (destination - source1);
			float mag2 = MathUtil.Magnitude (destination2 - source2);
			var dis1 = MathUtil.GetNormal (destination - source1);
			var dis2 = MathUtil.GetNormal (destination2 - source2);

			// now, we can do it. These dual slides should overlap.
			for (float t = 40; t < Math.Max( mag1, mag2 ); t += speed * Dt) {
				float tr1 = Math.Min (mag1, t);
				float tr2 = Math.Min (mag2, t);

				Vector2 v1 = source1 + dis1 * tr1;
				Vector2 v2 = source2 + dis2 * tr2;

				m_tapShots.Add (TapShot.Rent (
					new TapShotDesc (id++, v1, 40, 100, dis1)));
				m_tapShots.Add (TapShot.Rent (
					new TapShotDesc (id++, v2, 40, 100, dis2)));
			}
			yield return BasicOps.Wait (2f);

		}
#endif

		public IEnumerable<IOperation> GuidedTaps()
		{
			List<Vector2> points = new List<Vector2> ();

			float baseY = PlayArea.Min.Y + 150;

			float secondRing = 100;

			points.Add (new Vector2 (PlayArea.Center.X - secondRing, baseY));
			points.Add (new Vector2 (PlayArea.Center.X + secondRing, baseY));

			int numPoints = 7;
			float theta = (float)(3*Math.PI/4);
			float theta2 = (float)(Math.PI/4);

			float radius = 200f;

			var origin = new Vector2 (PlayArea.Center.X, PlayArea.Center.Y);
			for (int i = 0; i < numPoints; ++i) {
				// Seven points span 135 to 45 degrees, 15 degrees apart, on a 200 radius arc about
				// the centre. They come after the two fixed points above, so the arc is visited
				// after them.
				float t = theta + (theta2-theta) / (numPoints-1) * i;
				points.Add (origin + new Vector2 (radius * (float)Math.Cos (t), radius * (float)Math.Sin (t)));
			}

			int count = 1;

			yield return BasicOps.SubSequence(TapSequence(count, points, 40f, false));

		}

#if NOT_BUILT_TapSlide // uncalled; written against TapShot/TapShotDesc/m_tapShots and MathUtil.GetNormal, which exist nowhere
		public IEnumerable<IOperation> Swarms()
		{
			int id = 0;
			float offset = 40;

			List<Action<Vector2>> swarms = new List<Action<Vector2>> ();

			// Both shapes capture the same id variable, so ids keep counting up across whichever
			// shape runs.
			Action<Vector2> Wedge = delegate(Vector2 vector2) {
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(0,1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(-2,1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(2,1)) )));
			};
			swarms.Add (Wedge);

			Action<Vector2> Star = delegate( Vector2 vector2) {
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(-1,-1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(0,-1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(1,-1)) )));

				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(-2,0)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(2,0)) )));

				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(-1,1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(0,1)) )));
				m_tapShots.Add(TapShot.Rent(new TapShotDesc( id++, vector2, offset, 400, MathUtil.GetNormal(new Vector2(1,1)) )));
			};
			swarms.Add (Star);

			// Only one shape is picked, and it spawns at a random point inside the play area.
			swarms [MathUtil.RandomInt (0, swarms.Count)] (new Vector2( 
				MathUtil.RandomFloat (PlayArea.Min.X, PlayArea.Max.X),
				MathUtil.RandomFloat (PlayArea.Min.Y, PlayArea.Max.Y)));

			yield return BasicOps.Wait (1);
		}
#endif

		public IEnumerable<IOperation> SlidingAwayAndTowards( )
		{
			float dt = .5f;
			for (int i = 0; i < 300; ++i) {
				// About one spawn in five is a clock; the rest are loot.
				if (MathUtil.RandomBool (.2f))
					ExecuteSequence (SpawnClock (MathUtil.RandomPointInRect (PlayArea), 1f));
				else
					ExecuteSequence (SpawnLoot (MathUtil.RandomPointInRect (PlayArea), 1f));
	
				yield return BasicOps.Wait (dt);
				// Each gap is 2% shorter than the last. It starts at 0.5 s and drops to about
				// 0.001 s by the 300th spawn, so the whole run takes about 25 s.
				dt *= .98f;
			}
			yield return BasicOps.Wait (1f);
		}

		public IEnumerable<IOperation> WilliamTell()
		{
			int count = 1;
			for (int i = 0; i < 3; ++i) {
				for (int j = 0; j < 99; ++j)
					yield return BasicOps.SubSequence (Tap (count++, PlayArea.Center, 40));
				yield return BasicOps.SubSequence (SpawnBang (PlayArea.Center, 1f));
				// This skips one id after each bang, so each group of 99 taps starts on a fresh
				// range.
				count++;
			}
		}

		public IEnumerable<IOperation> SlidingTaps(int amount )
		{
			int count = 1;

			// we need a level that builds up from just single taps, to having to use
			// paths to hit multiple things at once.

			foreach (var point in GetRandomPositions(5))
				ExecuteSequence(SpawnClock(point, 1f));
			yield return BasicOps.Wait (1f);

			yield return BasicOps.SubSequence(TapLine (count, 5, PlayArea.Min, PlayArea.Size / 5f));
			// count moves on by the number of targets just spawned, so later ids follow on from
			// them.
			count += 5;
			yield return BasicOps.SubSequence(SpawnBang (PlayArea.Max, 1f));

			foreach (var point in GetRandomPositions(5))
				ExecuteSequence(SpawnClock(point, 1f));
			yield return BasicOps.Wait (1f);

			// Basic Tap
			for (int i = 0; i < 10; ++i) {
				yield return BasicOps.SubSequence(Tap (count++, MathUtil.RandomPointInRect (PlayArea), 40));
			}

			foreach (var point in GetRandomPositions(5))
				ExecuteSequence(SpawnClock(point, 1f));
			yield return BasicOps.Wait (1f);

			for (int i = 0; i < 10; ++i) {
				yield return BasicOps.SubSequence(RandomSlide (count++));
			}

			foreach (var point in GetRandomPositions(5))
				ExecuteSequence(SpawnClock(point, 1f));
			yield return BasicOps.Wait (1f);

			yield return BasicOps.SubSequence(TapSequence (count, GetRandomPositions(10), 40f, false));
			count += 10;

			foreach (var point in GetRandomPositions(5))
				ExecuteSequence(SpawnClock(point, 1f));
			yield return BasicOps.Wait (1f);

			// Perpendicular slides
			var rect = PlayArea;
			// The rect is shrunk by 40 on each side, so slide end points sit a target's width
			// inside the play area.
			rect.Expand (-40, -40, -40, -40);

			for (int i = 0; i < 10; ++i) {
				// Even rounds slide from Min to Max and from LowerLeft to UpperRight. Odd rounds
				// swap the two start corners, so the paths cross the other way.
				yield return BasicOps.SubSequence(DualSlide (count++, i % 2 == 0 ? rect.Min : rect.LowerLeft, i % 2 == 0 ? rect.Max : rect.UpperRight, i % 2 == 0 ? rect.LowerLeft : rect.Min, i % 2 == 0 ? rect.UpperRight : rect.Max));
			}
			for (int i = 0; i < 10; ++i) {
				foreach (var point in GetRandomPositions(5))
					ExecuteSequence(SpawnClock(point, 1f));
				yield return BasicOps.Wait (.75f);
			}
		}

		#region testing

	

#if REPEAT_OF_TapSlideScreen_cs // TapSlideScreen.cs holds CrissCross, which most callers match
		public IEnumerable<IOperation> CrissCross( int intensity )
		{
			int count = 1;

			List<Vector2> points = new List<Vector2> ();
			// Size / 4 with i and j from 0 to 4 gives a 5 by 5 grid that includes both edges. That
			// makes 25 points from Min to Max.
			for(int i = 0; i < 5; i++)
				for (int j = 0; j < 5; j++)
					points.Add (PlayArea.Min + new Vector2 (i, j) * PlayArea.Size / 4); 

			for (int i = 0; i < 3; ++i) {
				// The grid is reshuffled before each of the three rounds, so the tap order changes
				// each time.
				RandomSwaps (points);
				yield return BasicOps.SubSequence (TapSequence (count, points, 40, false));
				// The next round's ids start after the 25 just used.
				count += points.Count;
			}

			// Clocks appear on every grid point 0.1 s apart, about 2.5 s in all, and then there is
			// a 2 s pause.
			foreach (var p in points) {
				ExecuteSequence (SpawnClock (p, 2));
				yield return BasicOps.Wait (.1f);
			}
			yield return BasicOps.Wait (2);
		}
#endif

		public IEnumerable<IOperation> DoubleCross()
		{
			yield return BasicOps.Wait (1f);
		}

		public IEnumerable<IOperation> SwarmTest()
		{
			// The starting ids 1, 6 and 16 follow on from the 5 and 10 targets before them.
			yield return BasicOps.SubSequence(TapSequence (1, GetRandomPositions(5), 40f, true));
			yield return BasicOps.SubSequence(TapSequence(6, GetRandomPositions(10), 40f, true));
			yield return BasicOps.SubSequence(TapSequence(16, GetRandomPositions(20), 40f, true));
		}

		public IEnumerable<IOperation> PinchThenLoot()
		{
			int id = 1;

			for (int i = 0; i < 10; ++i) {
				yield return BasicOps.SubSequence (Pinch (id++, PlayArea.Center, false, MathUtil.RandomBool (), MathUtil.RandomBool ()));
				yield return BasicOps.SubSequence (Pinch (id++, PlayArea.Center, true, MathUtil.RandomBool (), MathUtil.RandomBool ()));

				if (MathUtil.RandomBool ())
					yield return BasicOps.SubSequence (SpawnBang (PlayArea.Center, .5f));
				else
					yield return BasicOps.SubSequence (SpawnClock (PlayArea.Center, .5f));
			}
		}

		#endregion
	}
}
