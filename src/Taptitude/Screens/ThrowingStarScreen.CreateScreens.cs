/*
 * Scripts two throwing-star levels as iterators that yield operations one stage at a time, so code
 * after each yield runs only when the caller advances the enumerator. Each stage creates beams,
 * targets or loot, positions them in screen units divided by _scale, flies them in or out, and
 * then yields a wait for the targets to be hit. Both scripts place _velranex on a wood beam near
 * the bottom of the screen first, and later stages rely on the entities created by earlier ones.
 */
#region

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Taptitude.Entities;
using MiveNix;
using MiveNix.Entities;
using Entity = MiveNix.Entities.Entity;
using Vector2 = Microsoft.Xna.Framework.Vector2;

#endregion

namespace Taptitude.Screens
{
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        public IEnumerable<IOperation> CreateScreen1()
        {
            var beam = CreateBeam(100.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Wood);
            beam.Position = new Vector2(240, 790) / _scale;
            // Rests _velranex on top of the beam: with a beam centred at y 790/_scale and
            // 20/_scale high, its centre sits at 780/_scale minus its radius.
            _velranex.Position = beam.Position + new Vector2(0, -_velranex.Radius - beam.Height / 2);

            var leftBeam = CreateBeam(250f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            leftBeam.Position = new Vector2(40, 735) / _scale;
            // A quarter-pi rotation tilts the beam 45 degrees.
            leftBeam.Rotation = MathHelper.Pi / 4;

            yield return BasicOps.Parallel(FlyInOutObjects(new[] { beam, leftBeam }, true));

            var target1 = CreateTarget(true);
            target1.Position = new Vector2(75, 725) / _scale;

            yield return BasicOps.WaitUntil(f => IsTargetHit(target1));

            var midBeam = CreateBeam(100f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            midBeam.Position = new Vector2(50, 150) / _scale;
            midBeam.Rotation = 3f * MathHelper.Pi / 4f;

            yield return FlyInOutObject(midBeam, true);

            var target2 = CreateTarget(true);
            target2.Position = new Vector2(75, 175) / _scale;

            yield return BasicOps.WaitUntil(f => IsTargetHit(target2));

            var rightBeam = CreateBeam(100f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            rightBeam.Position = new Vector2(430, 150) / _scale;
            rightBeam.Rotation = 5 * MathHelper.Pi / 4f;

            var line = CreateBeam(20f / _scale, 200 / _scale, ThrowingStarBeamType.Wood);
            line.Position = new Vector2(300, 680) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new[] { rightBeam, line }, true));

            var target3 = CreateTarget(true);
            target3.Position = new Vector2(430, 750) / _scale;

            yield return BasicOps.WaitUntil(f => IsTargetHit(target3));

            var target4 = CreateTarget(true);
            target4.Position = new Vector2(550, 750) / _scale;

            StartMoveToAnimation(target4, new Vector2(425, 750) / _scale, .5f);

            yield return BasicOps.WaitUntil(f => IsTargetHit(target4));

            // Passing false flies leftBeam out, clearing the place where midBeamReversed flies in
            // next.
            yield return BasicOps.Parallel(FlyInOutObjects(new[] { leftBeam }, false));

            var midBeamReversed = CreateBeam(250 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            // Uses the same position as leftBeam but with rotation 0, so it starts flat.
            midBeamReversed.Position = new Vector2(40, 735) / _scale;
            midBeamReversed.Rotation = 0;

            yield return BasicOps.Parallel(FlyInOutObjects(new[] { midBeamReversed }, true));

            var target5 = CreateTarget(true);
            target5.Position = new Vector2(500, 750) / _scale;
            // target5 slides from x 500 to 425 while the beam under it turns a quarter turn.
            StartMoveToAnimation(target5, new Vector2(425, 750) / _scale, 4f);
            StartRotateToAnimation(midBeamReversed, midBeamReversed.Rotation + MathHelper.PiOver2, 6);

            yield return BasicOps.WaitUntil(f => IsTargetHit(target5));
        }

        public IEnumerable<IOperation> CreateScreen2()
        {
            var beam = CreateBeam(100.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Wood);
            beam.Position = new Vector2(240, 790) / _scale;
            // Places _velranex on the start beam, using the same arithmetic as the first screen.
            _velranex.Position = beam.Position + new Vector2(0, -_velranex.Radius - beam.Height / 2);

            var leftBeam = CreateBeam(100f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            leftBeam.Position = new Vector2(240, 225) / _scale;

            var target1 = CreateTarget(true);
            target1.Position = new Vector2(240, 265) / _scale;

            // The first target flies in with the beams, so it is already placed when the wait
            // below begins.
            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { beam, leftBeam, target1 }, true));

            yield return BasicOps.WaitUntil(f => IsTargetHit(target1));

            var target2 = CreateTarget(true);
            target2.Position = new Vector2(160, 265) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new[] { target2 }, true));

            // Starts only after the fly-in stage, moving target2 from x 160 to 320.
            StartMoveToAnimation(target2, new Vector2(320, 265) / _scale, 1);

            yield return BasicOps.WaitUntil(f => IsTargetHit(target2));

            List<ThrowingStarTarget> targets = new List<ThrowingStarTarget>();

            // Builds a column of five targets at y 265, 295, 325, 355 and 385, each scaled by
            // _scale.
            for (int x = 0; x <= 4; x++)
            {
                var target = CreateTarget(true);
                target.Position = new Vector2(160, 265 + 30 * x) / _scale;
                targets.Add(target);
            }

            yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

            for (int x = 0; x < targets.Count; x++)
            {
                // Each target shifts 150 units right, and its start is delayed by 0.15 per index,
                // so the last one begins 0.6 after the first.
                StartMoveToAnimation(targets[x], targets[x].Position + new Vector2(150, 0) / _scale, 1f, 0.15f * x);
            }

            // The lambda calls ToArray on every evaluation, so it checks whatever the list holds
            // at that moment.
            yield return BasicOps.WaitUntil(f => IsTargetHit(targets.ToArray()));

            var pivotBeam = CreateBeam(100f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            pivotBeam.Position = new Vector2(60, 425) / _scale;

            var pivotBeam2 = CreateBeam(100f / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            pivotBeam2.Position = new Vector2(420, 425) / _scale;


            var target3 = CreateTarget(true);
            // Takes the spot of target1, which has already been hit.
            target3.Position = new Vector2(240, 265) / _scale;

            var target4 = CreateTarget(true);
            target4.Position = new Vector2(60, 385) / _scale;

            var target5 = CreateTarget(true);
            target5.Position = new Vector2(420, 385) / _scale;

            var timerLoot = CreateTimerLoot();
            // The timer loot sits under pivotBeam2 on the right and timerLoot2 under pivotBeam on
            // the left, each 30 units below its beam.
            timerLoot.Position = new Vector2(420, 455) / _scale;

            var timerLoot2 = CreateTimerLoot();
            timerLoot2.Position = new Vector2(60, 455) / _scale;


            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { pivotBeam, pivotBeam2, target3, target4, target5, timerLoot, timerLoot2 }, true));

            yield return BasicOps.WaitUntil(f => IsTargetHit(target3));

            // Starts turning leftBeam to pi once target3 is hit, while the side targets are still
            // waiting.
            StartRotateToAnimation(leftBeam, MathHelper.Pi, 1);

            yield return BasicOps.WaitUntil(f => IsTargetHit(target4, target5));

            var explosionLoot = CreateExplosionLoot();
            // The explosion loot takes the positions the timer loot used, this time with the first
            // one on the left.
            explosionLoot.Position = new Vector2(60, 455) / _scale;

            var explosionLoot2 = CreateExplosionLoot();
            explosionLoot2.Position = new Vector2(420, 455) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { leftBeam, explosionLoot, explosionLoot2 }, true));

            // Reuses the list for the next wave; the lambda at the earlier wait reads this same
            // list.
            targets.Clear();

            // Three targets stack upward from y 385 at x 60 and three more at x 420, so indices 0
            // to 2 are on the left and 3 to 5 on the right.
            for (int x = 0; x < 3; x++)
            {
                var target = CreateTarget(true);
                target.Position = new Vector2(60, 385 - 30 * x) / _scale;
                targets.Add(target);
            }

            for (int x = 0; x < 3; x++)
            {
                var target = CreateTarget(true);
                target.Position = new Vector2(420, 385 - 30 * x) / _scale;
                targets.Add(target);
            }

            yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

            for (int x = 0; x < targets.Count; x++)
            {
                var offset = 125;
                // The left column moves right and the right column moves left, each by 125.
                if (x >= 3)
                    offset = -125;

                StartMoveToAnimation(targets[x], targets[x].Position + new Vector2(offset, 0) / _scale, 1.25f);
            }

            // The pivot beams and explosion loot move by the same offset and duration as the
            // targets on their side, so each group travels together.
            StartMoveToAnimation(pivotBeam, pivotBeam.Position + new Vector2(125, 0) / _scale, 1.25f);
            StartMoveToAnimation(explosionLoot, explosionLoot.Position + new Vector2(125, 0) / _scale, 1.25f);
            StartMoveToAnimation(pivotBeam2, pivotBeam2.Position + new Vector2(-125, 0)/_scale, 1.25f);
            StartMoveToAnimation(explosionLoot2, explosionLoot2.Position + new Vector2(-125, 0) / _scale, 1.25f);

            // Unlike the first wave, these moves have no stagger, so all six targets start sliding
            // together.
            yield return BasicOps.WaitUntil(f => IsTargetHit(targets.ToArray()));
        }
    }
}
