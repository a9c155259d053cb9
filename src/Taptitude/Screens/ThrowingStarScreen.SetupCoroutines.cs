/*
 * Two coroutines script the levels of the throwing star screen by yielding operations one after
 * another, building the scene level by level. Each level creates beams, targets and loot at
 * coordinates divided by _scale, flies them in with FlyInOutObjects(..., true) wrapped in
 * BasicOps.Parallel, starts move or rotate animations, then yields a WaitUntil on IsTargetHit for
 * a chosen set of targets. Entities stay in place until they are passed to FlyInOutObjects with
 * false, so later levels build on earlier ones. Beam and target variables are reassigned from
 * level to level.
 */
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Screens;
using MiveNix.Entities;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Entities;
using MiveNix.Util;

namespace Taptitude.Screens
{
	public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
	{
		/// <summary>
		/// Runs six levels in fixed order. The walls and platform stay for the whole run, while the
		/// wooden beams are flown out after level 2 and their variables are reused for level 4.
		/// </summary>
		public IEnumerable<IOperation> SetupCoroutine ()
		{
			// settings
			_velranex.Position = new Vector2 (370, 730) / _scale;
			
			// environment
			var platform = CreateBeam (500 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			platform.Position = new Vector2 (240, 100) / _scale;
			
			var leftWall = CreateBeam (20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			leftWall.Position = new Vector2 (10, 400) / _scale;
			
			var rightWall = CreateBeam (20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			rightWall.Position = new Vector2 (470, 400) / _scale;
			
			var beam1 = CreateBeam (100 / _scale, 30 / _scale, ThrowingStarBeamType.Wood);
			beam1.Position = new Vector2 (240, 400) / _scale;
			var beam2 = CreateBeam (100 / _scale, 30 / _scale, ThrowingStarBeamType.Wood);
			beam2.Position = new Vector2 (70, 250) / _scale;
			var beam3 = CreateBeam (100 / _scale, 30 / _scale, ThrowingStarBeamType.Wood);
			beam3.Position = new Vector2 (410, 250) / _scale;
			
			// level 1
			var target1 = CreateTarget (true);
			target1.Position = new Vector2 (240, 300) / _scale;
			var target2 = CreateTarget (true);
			target2.Position = new Vector2 (120, 180) / _scale;
			var target3 = CreateTarget (true);
			target3.Position = new Vector2 (360, 180) / _scale;
			// The walls, platform, beams and first targets all fly in through one Parallel
			// operation, and the next line is reached only after the yielded operation finishes.
			yield return BasicOps.Parallel (FlyInOutObjects (new Entity[] { leftWall, rightWall, platform, beam1, beam2, beam3, target1, target2, target3 }, true));
			// The lambda captures the variables target1 to target3, not their values. Reassigning
			// them for level 2 is harmless because this wait has already finished by then.
			yield return BasicOps.WaitUntil (f => IsTargetHit (new ThrowingStarTarget[] { target1, target2, target3 }));
			
			// level 2
			target1 = CreateTarget (true);
			target1.Position = new Vector2 (240, 300) / _scale;
			target2 = CreateTarget (true);
			target2.Position = new Vector2 (70, 180) / _scale;
			target3 = CreateTarget (true);
			target3.Position = new Vector2 (410, 180) / _scale;
			var lootRemove = CreateTimerLoot ();
			// Both loot items are offset 50/_scale along y from the wooden side beams they belong
			// to.
			lootRemove.Position = beam2.Position + new Vector2 (0, 50 / _scale);
			var lootWin = CreateTimerLoot ();
			lootWin.Position = beam3.Position + new Vector2 (0, 50 / _scale);
			yield return BasicOps.Parallel (FlyInOutObjects (new Entity[] { target1, target2, target3, lootRemove, lootWin }, true));
			// move targets
			StartMoveToAnimation (target1, target1.Position + new Vector2 (0, -150) / _scale, 1.25f);
			StartMoveToAnimation (target2, target2.Position + new Vector2 (170, 0) / _scale, 1f);
			StartMoveToAnimation (target3, target3.Position + new Vector2 (-170, 0) / _scale, 1f);			
			yield return BasicOps.WaitUntil (f => IsTargetHit (new ThrowingStarTarget[] { target1, target2, target3 }));
			// Only the three wooden beams are flown out here. The walls, the platform and the
			// level 2 targets and loot are not in the list.
			yield return BasicOps.Parallel (FlyInOutObjects (new Entity[] { beam3, beam2, beam1 }, false));
			
			// level 3
			var targets = new List<ThrowingStarTarget> ();
			// Despite its name, this value is the number of targets and also the divisor that
			// spreads their angles evenly around a full turn.
			var percentage = 5;
			for (int i = 0; i < percentage; i++) {
				var target = CreateTarget (true);
				target.Position = new Vector2 (240, 400) / _scale;
				targets.Add (target);
				// The fly-in is yielded inside the loop, so targets appear one at a time, and each
				// target starts moving only after its own fly-in ends.
				yield return BasicOps.Parallel (FlyInOutObjects (new MiveNix.Entities.Entity[] { target }, true));
				// The angle is i/percentage of 2π. For example, with 5 targets, i = 2 gives 0.8π,
				// so each target heads to a different point on a circle of radius 150/_scale
				// around (240, 400)/_scale.
				var direction = MathUtil.RotationToUnitVector (MathHelper.Lerp (0, MathHelper.TwoPi, (float)i / (float)percentage));
				StartMoveToAnimation (target, target.Position + direction * 150 / _scale, MathUtil.RandomFloat (0.75f, 1.25f));
			}
			yield return BasicOps.WaitUntil (f => IsTargetHit (targets));
			
			// level 4
			beam3 = CreateBeam (500 / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
			beam3.Position = new Vector2 (240, 120) / _scale;
			beam1 = CreateBeam (130 / _scale, 30 / _scale, ThrowingStarBeamType.Metal);
			beam1.Position = new Vector2 (145, 350) / _scale;
			beam2 = CreateBeam (30 / _scale, 30 / _scale, ThrowingStarBeamType.Metal);
			beam2.Position = new Vector2 (90, 150) / _scale;
			var beam4 = CreateBeam (30 / _scale, 30 / _scale, ThrowingStarBeamType.Metal);
			beam4.Position = new Vector2 (200, 150) / _scale;
			target1 = CreateTarget (true);
			// Both targets are stacked on beam1, offset 40 and 80 units along -y from its centre.
			target1.Position = beam1.Position - new Vector2 (0, 40) / _scale;
			target2 = CreateTarget (true);
			target2.Position = beam1.Position - new Vector2 (0, 80) / _scale;
			target3 = CreateTarget (false);
			target3.Position = beam4.Position + new Vector2 (0, 40) / _scale;
			var target4 = CreateTarget (false);
			target4.Position = beam2.Position + new Vector2 (0, 40) / _scale;
			lootWin = CreateExplosionLoot ();
			// The midpoint of beam2 and beam4 is ((90+200)/2, 150) = (145, 150) before scaling.
			lootWin.Position = beam2.Position + (beam4.Position - beam2.Position) / 2;
			yield return BasicOps.Parallel (FlyInOutObjects (new MiveNix.Entities.Entity[] { beam3, beam1, beam2, beam4, target1, target2, target3, target4, lootWin }, true));
			// Only target1 and target2 gate this level. Target3 and target4, created with false,
			// are not checked.
			yield return BasicOps.WaitUntil (f => IsTargetHit (new ThrowingStarTarget[] { target1, target2 }));
			
			// level 5
			target1 = CreateTarget (true);
			target1.Position = beam1.Position - new Vector2 (0, 40) / _scale;
			target2 = CreateTarget (true);
			target2.Position = beam1.Position - new Vector2 (0, 80) / _scale;
			target3 = CreateTarget (false);
			target3.Position = beam4.Position + new Vector2 (0, 40) / _scale;
			target4 = CreateTarget (false);
			target4.Position = beam2.Position + new Vector2 (0, 40) / _scale;
			lootRemove = CreateTimerLoot ();
			lootRemove.Position = beam2.Position + (beam4.Position - beam2.Position) / 2;
			// RemoveAfter is set up before the fly-in starts, so its countdown overlaps the
			// fly-in.
			RemoveAfter (lootRemove, 4);
			yield return BasicOps.Parallel (FlyInOutObjects (new MiveNix.Entities.Entity[] { target1, target2, target3, target4, lootRemove }, true));
			
			// move diagonally
			StartMoveToAnimation (target1, target1.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (target2, target2.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (target3, target3.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (target4, target4.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (lootRemove, lootRemove.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (beam1, beam1.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (beam2, beam2.Position + new Vector2 (150, 150) / _scale, 1);
			StartMoveToAnimation (beam4, beam4.Position + new Vector2 (150, 150) / _scale, 1);
			yield return BasicOps.WaitUntil (f => IsTargetHit (new ThrowingStarTarget[] { target1, target2 }));
			// Animations are stopped once the wait ends and before the beams fly out, so nothing
			// is still moving them during the fly-out.
			StopAnimations ();
			yield return BasicOps.Parallel (FlyInOutObjects (new MiveNix.Entities.Entity[] { beam3, beam1, beam2, beam4 }, false));
			
			// level 6
			targets.Clear ();
			percentage = 7;
			for (int i = 0; i < percentage; i ++) {
				var target = CreateTarget (true);
				target.Position = new Vector2 (240, 400) / _scale;
				targets.Add (target);
				yield return BasicOps.Parallel (FlyInOutObjects (new MiveNix.Entities.Entity[] { target }, true));
				var direction = MathUtil.RotationToUnitVector (MathHelper.Lerp (0, MathHelper.TwoPi, (float)i / (float)percentage));
				StartMoveToAnimation (target, target.Position + direction * 150 / _scale, MathUtil.RandomFloat (0.75f, 1.25f));
			}
			yield return BasicOps.WaitUntil (f => IsTargetHit (targets));
		}
		
		/// <summary>
		/// Builds a closed arena with angled corner beams, then runs three levels on one column of
		/// five beams that are reused throughout.
		/// </summary>
		public IEnumerable<MiveNix.IOperation> SetupCoroutinePerformance ()
		{
			// world
			var beam1 = CreateBeam (480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam1.Position = new Vector2 (240, 790) / _scale;
			// Places _velranex above the floor beam at y 790/_scale − Radius − 10/_scale, where
			// Radius is already in scaled units.
			_velranex.Position = beam1.Position + new Vector2 (0, -_velranex.Radius - 10 / _scale);
			
			var beam2 = CreateBeam (500 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam2.Position = new Vector2 (240, 100) / _scale;
			var beam3 = CreateBeam (20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			beam3.Position = new Vector2 (10, 400) / _scale;
			var beam4 = CreateBeam (20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			beam4.Position = new Vector2 (470, 400) / _scale;
			var beam5 = CreateBeam (100 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam5.Position = new Vector2 (50, 150) / _scale;
			// The angles 3π/4 and π/4 are mirrored left to right, and the bottom pair swaps them,
			// so the four corners are tilted symmetrically.
			beam5.Rotation = 3f / 4 * MathHelper.Pi;
			var beam6 = CreateBeam (100 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam6.Position = new Vector2 (430, 150) / _scale;
			beam6.Rotation = 1f / 4 * MathHelper.Pi;
			var beam7 = CreateBeam (100 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam7.Position = new Vector2 (50, 750) / _scale;
			beam7.Rotation = 1f / 4 * MathHelper.Pi;
			var beam8 = CreateBeam (100 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			beam8.Position = new Vector2 (430, 750) / _scale;
			beam8.Rotation = 3f / 4 * MathHelper.Pi;
			
			yield return BasicOps.Parallel (FlyInOutObjects (new Entity[] { beam1, beam3, beam4, beam2, beam5, beam6, beam7, beam8 }, true));
			
			// level 1
			var width1 = 300f;
			var distance1 = 100f;
			var start1 = 130f;
			var count = 5;
			var beams = new List<Entity> ();
			// Beam centres fall at 130 + 100·(i+1), which gives 230, 330, 430, 530 and 630 before
			// scaling.
			for (int i = 0; i < count; i++) {
				var beam = CreateBeam (width1 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
				beam.Position = new Vector2 (240, start1 + distance1 * (i + 1)) / _scale;
				beams.Add (beam);
			}
			yield return BasicOps.Parallel (FlyInOutObjects (beams.ToArray (), true));
			
			var targets = new List<ThrowingStarTarget> ();
			for (int i = 0; i < count; i++) {
				var target = CreateTarget (true);
				// Radius is multiplied by _scale to bring it back to unscaled units before the
				// whole sum is divided. For i = 0 this gives 230/_scale − Radius − 10/_scale.
				target.Position = new Vector2 (240, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
			}
			yield return BasicOps.Parallel (FlyInOutObjects (targets.ToArray (), true));
			yield return BasicOps.WaitUntil (f => IsTargetHit (targets));
			
			// level 2
			var lootWin = new List<Entity> ();
			for (int i = 0; i < count; i++) {
				var loot = CreateTimerLoot ();
				loot.Position = new Vector2 (240, start1 + distance1 * (i + 1) - loot.Radius * _scale - 10) / _scale;
				lootWin.Add (loot);
			}
			yield return BasicOps.Parallel (FlyInOutObjects (lootWin.ToArray (), true));
			
			targets.Clear ();
			// Two targets per row, at x 120 and x 360, give ten targets in total.
			for (int i = 0; i < count; i++) {
				var target = CreateTarget (true);
				target.Position = new Vector2 (120, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
				target = CreateTarget (true);
				target.Position = new Vector2 (360, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
			}
			yield return BasicOps.Parallel (FlyInOutObjects (targets.ToArray (), true));
			yield return BasicOps.WaitUntil (f => IsTargetHit (targets));
			
			// level 3
			for (int i = 0; i < count; i ++) {
				// Even beams are set to π/6 and rotate to −π/6 over 1, while odd beams do the
				// reverse, so neighbouring beams swing in opposite directions.
				beams [i].Rotation = (i % 2 == 0) ? 1f / 6f * MathHelper.Pi : - 1f / 6f * MathHelper.Pi;
				StartRotateToAnimation (beams [i], (i % 2 == 0) ? - 1f / 6f * MathHelper.Pi : 1f / 6f * MathHelper.Pi, 1);
			}
			targets.Clear ();
			// Three targets per row give fifteen. The middle targets are created with false, and
			// unlike in SetupCoroutine they are still included in the wait list.
			for (int i = 0; i < count; i++) {
				var target = CreateTarget (true);
				target.Position = new Vector2 (120, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
				target = CreateTarget (false);
				target.Position = new Vector2 (240, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
				target = CreateTarget (true);
				target.Position = new Vector2 (360, start1 + distance1 * (i + 1) - target.Radius * _scale - 10) / _scale;
				targets.Add (target);
			}
			yield return BasicOps.Parallel (FlyInOutObjects (targets.ToArray (), true));
			yield return BasicOps.WaitUntil (f => IsTargetHit (targets));
		}
	}
}
