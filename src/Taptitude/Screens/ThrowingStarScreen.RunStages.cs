/*
 * Three stage scripts for the throwing-star screen, each written as an iterator that yields
 * IOperation steps. Every stage divides pixel coordinates by _scale and places _velranex on a
 * bottom beam. It flies the stage's objects in through FlyInOutObjects, then yields WaitUntil
 * conditions on target hits. Later objects are created only once the caller has stepped past the
 * earlier waits, so the operations must run in order. RunMetalOne and RunBlackHoleOne share a loop
 * that rebuilds all seven targets whenever one is hit out of sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Taptitude.Entities;
using MiveNix;
using MiveNix.Entities;
using MiveNix.Util;
using ZoomShell.Screens;

namespace Taptitude.Screens
{
	public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
	{
		private IEnumerable<IOperation> RunPowerUpSlot()
		{
			var baseline = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			baseline.Position = new Vector2(240, 790) / _scale;
			// Places _velranex on top of the beam. The beam is 20 pixels tall and centred at y
			// 790, so its top is at 780. Subtracting the radius plus 10 puts the lowest point of
			// _velranex at 780.
			_velranex.Position = baseline.Position + new Vector2(0, -_velranex.Radius - 10 / _scale);

			var headHole = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			headHole.Position = new Vector2(240, 100) / _scale;

			var leftHole = CreateBeam(20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			leftHole.Position = new Vector2(10, 400) / _scale;
			var rightHole = CreateBeam(20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
			rightHole.Position = new Vector2(470, 400) / _scale;

			var holesPresented = new List<ThrowingStarBeamEntity>();
			var itemsPresented = new List<LootEntity>();
			// safeX is the grid step in X and the starting Y in pixels for the grid of small beams
			// below.
			var safeX = new Vector2(96, 800);

			for (int x = 1; x < 5; x++)
			{
				for (int y = 1; y < 4; y++)
				{
					var hole = CreateBeam(20 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
					// x runs 1 to 4 and y runs 1 to 3. That gives twelve 20-pixel beams at X 96,
					// 192, 288 and 384 and Y 600, 400 and 200.
					hole.Position = new Vector2(safeX.X * x, safeX.Y - 200 * y) / _scale;
					holesPresented.Add(hole);
				}
			}

			// The second grid uses a new step. It gives six beams at X 120, 240 and 360 and Y 500
			// and 300, each with loot on it.
			safeX = new Vector2(120, 700);

			for (int x = 1; x < 4; x++)
			{
				for (int y = 1; y < 3; y++)
				{
					var hole = CreateBeam(20 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
					hole.Position = new Vector2(safeX.X * x, safeX.Y - 200 * y) / _scale;
					holesPresented.Add(hole);

					LootEntity thing = null;
					// A coin flip picks timer or explosion loot for each hole. The loot sits 50
					// pixels above the hole's centre.
					if (MathUtil.RandomBool())
					{
						thing = CreateTimerLoot();
						thing.Position = hole.Position - new Vector2(0, 50) / _scale;
					}
					else
					{
						thing = CreateExplosionLoot();
						thing.Position = hole.Position - new Vector2(0, 50) / _scale;
					}

					itemsPresented.Add(thing);
				}
			}

			var target1 = CreateTarget(true);
			target1.Position = new Vector2(240, 140) / _scale;
			var target2 = CreateTarget(true);
			target2.Position = new Vector2(430, 400) / _scale;
			var target3 = CreateTarget(true);
			target3.Position = new Vector2(50, 400) / _scale;

			// Walls, targets, both grids and all loot fly in together as one parallel operation.
			yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { baseline, headHole, leftHole, rightHole, target1, target2, target3 }.Concat(holesPresented.ToArray()).Concat(itemsPresented.ToArray()), true));

			// The second wave of targets is created only after this wait, which checks IsTargetHit
			// on the first three.
			yield return BasicOps.WaitUntil(f => IsTargetHit(target1, target2, target3));

			var target4 = CreateTarget(true);
			target4.Position = new Vector2(50, 140) / _scale;

			var target5 = CreateTarget(true);
			target5.Position = new Vector2(430, 400) / _scale;
			var target6 = CreateTarget(true);
			target6.Position = new Vector2(50, 400) / _scale;

			yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { target4, target5, target6 }, true));

			StartMoveToAnimation(target4, new Vector2(430, 140) / _scale, 2);
			// target5 and target6 pass an extra argument of 1 that target4 does not. All three
			// move to the top row at y 140.
			StartMoveToAnimation(target5, new Vector2(430, 140) / _scale, 2, 1);
			StartMoveToAnimation(target6, new Vector2(50, 140) / _scale, 2, 1);

			// This condition includes the first three targets again, together with the three new
			// ones.
			yield return BasicOps.WaitUntil(f => IsTargetHit(target1, target2, target3, target4, target5, target6));

			var target7 = CreateTarget(false);
			target7.Position = new Vector2(192, 250) / _scale;
			var target8 = CreateTarget(false);
			target8.Position = new Vector2(288, 250) / _scale;

			yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { target7, target8 }, true));

			// Both targets slide down 300 pixels, from y 250 to 550.
			StartMoveToAnimation(target7, new Vector2(192, 550) / _scale, 2);
			StartMoveToAnimation(target8, new Vector2(288, 550) / _scale, 2);

			yield return BasicOps.WaitUntil(f => IsTargetHit(target7, target8));
		}

		private IEnumerable<IOperation> RunMetalOne()
		{
			var baseline = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			baseline.Position = new Vector2(240, 790) / _scale;
			_velranex.Position = baseline.Position + new Vector2(0, -_velranex.Radius - 10 / _scale);
			yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { baseline }, true));

			var leftPos = new Vector2(50, 400) / _scale;
			var topLeftPos = new Vector2(50, 150) / _scale;
			var topMidPos = new Vector2(240, 150) / _scale;
			var topRightPos = new Vector2(430, 150) / _scale;
			var rightPos = new Vector2(430, 400) / _scale;
			var bottomLeftPos = new Vector2(50, 750) / _scale;
			var bottomRightPos = new Vector2(430, 750) / _scale;
			// The order of this list sets the order in which targets must be hit, because
			// targets[i] is placed at tailPositions[i].
			var tailPositions = new List<Vector2> {topLeftPos, bottomRightPos, rightPos, leftPos, bottomLeftPos, topRightPos, topMidPos};
			bool retry;

			var targets = new List<ThrowingStarTarget>();
			do
			{
				// Clearing the list makes each attempt start with fresh targets. The previous set
				// was scheduled for removal before the retry.
				targets.Clear();

				for (int i = 0; i < 7; i++)
				{
					targets.Add(CreateTarget(true));
					targets[targets.Count - 1].Position = tailPositions[i];
				}

				yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

				retry = false;
				// leftTargets holds the targets not yet confirmed in order, so each wait wakes on
				// a hit among those only.
				var leftTargets = new List<ThrowingStarTarget>(targets);

				// Only six hits are checked. After six correct hits the seventh is the only target
				// left, and the final wait covers it.
				for (int i = 0; i < 6; i++)
				{
					yield return BasicOps.WaitUntil(f => IsAnyTargetHit(leftTargets));

					// For example, if the first hit lands on the bottom-right target instead of
					// the top-left one, targets[0] is not hit. All seven are then removed and the
					// loop rebuilds them.
					if (!IsTargetHit(targets[i]))
					{
						foreach (var target in targets)
						{
							RemoveAfter(target, 0, true);
						}

						// The new set is created only after IsTargetHit holds for the whole old
						// list.
						yield return BasicOps.WaitUntil(f => IsTargetHit(targets));

						retry = true;
						break;
					}

					// Dropping the confirmed target stops it from satisfying the next
					// IsAnyTargetHit wait straight away.
					leftTargets.Remove(targets[i]);
				}
			}
			while (retry);

			yield return BasicOps.WaitUntil(f => IsTargetHit(targets));
		}

		private IEnumerable<IOperation> RunBlackHoleOne()
		{
			var baseline = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
			baseline.Position = new Vector2(240, 790) / _scale;
			_velranex.Position = baseline.Position + new Vector2(0, -_velranex.Radius - 10 / _scale);
			// Four black holes of radius 30 sit at the corners of a rectangle with X 80 and 400
			// and Y 275 and 575.
			var hole1 = CreateBlackHole(30 / _scale);
			hole1.Position = new Vector2(80, 575) / _scale;
			var hole2 = CreateBlackHole(30 / _scale);
			hole2.Position = new Vector2(80, 275) / _scale;
			var hole3 = CreateBlackHole(30 / _scale);
			hole3.Position = new Vector2(400, 275) / _scale;
			var hole4 = CreateBlackHole(30 / _scale);
			hole4.Position = new Vector2(400, 575) / _scale;

			yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { baseline, hole1, hole2, hole3, hole4 }, true));

			var leftPos = new Vector2(50, 400) / _scale;
			var topLeftPos = new Vector2(50, 150) / _scale;
			var topMidPos = new Vector2(240, 150) / _scale;
			var topRightPos = new Vector2(430, 150) / _scale;
			var rightPos = new Vector2(430, 400) / _scale;
			var bottomLeftPos = new Vector2(50, 750) / _scale;
			var bottomRightPos = new Vector2(430, 750) / _scale;
			// This uses the same positions as RunMetalOne but in a different required hit order.
			var tailPositions = new List<Vector2> { topRightPos, bottomLeftPos, topMidPos, bottomRightPos, leftPos, rightPos, topLeftPos};
			bool retry;

			var targets = new List<ThrowingStarTarget>();
			do
			{
				targets.Clear();

				for (int i = 0; i < 7; i++)
				{
					targets.Add(CreateTarget(true));
					targets[targets.Count - 1].Position = tailPositions[i];
				}

				yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

				retry = false;
				var leftTargets = new List<ThrowingStarTarget>(targets);

				// This is the same ordered-hit check as in RunMetalOne. A hit out of order removes
				// every target and sets retry.
				for (int i = 0; i < 6; i++)
				{
					yield return BasicOps.WaitUntil(f => IsAnyTargetHit(leftTargets));

					if (!IsTargetHit(targets[i]))
					{
						foreach (var target in targets)
						{
							RemoveAfter(target, 0, true);
						}

						yield return BasicOps.WaitUntil(f => IsTargetHit(targets));

						retry = true;
						break;
					}

					leftTargets.Remove(targets[i]);
				}
			}
			while (retry);

			yield return BasicOps.WaitUntil(f => IsTargetHit(targets));
		}
	}
}
