/*
 * Part of ThrowingStarScreen that lays out stages as iterators of IOperation. Each stage writes
 * positions in a 480-by-800 layout divided by _scale and places _velranex on a starting beam. It
 * creates beams, black holes, loot and targets, flies them in together with
 * Parallel(FlyInOutObjects(..., true)), and then yields a WaitUntil on target hits before laying
 * out its next wave. The Stage… wrappers turn their underscore-prefixed iterators into one
 * IOperation through SubSequence. RandomStageSequence runs the entries of _stages and keeps
 * picking stages without end.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using MiveNix;
using MiveNix.Util;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Entities;
using Taptitude.Entities;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Taptitude.Screens
{
    /// <summary>
    /// Throwing star screen class.
    /// </summary>
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        /// <summary>
        /// Stage with a maze at the top of the screen.
        /// </summary>
        /// <returns>The maze top.</returns>
        private IEnumerable<IOperation> StageMazeTop()
        {
            var beam1 = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            beam1.Position = new Vector2(240, 790) / _scale;
            // Sets _velranex on top of beam1, one radius plus 10 scaled units above the beam's
            // centre, so it starts resting on the bottom beam.
            _velranex.Position = beam1.Position + new Vector2(0, -_velranex.Radius - 10 / _scale);
            var beam2 = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            beam2.Position = new Vector2(240, 100) / _scale;
            var beam3 = CreateBeam(20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
            beam3.Position = new Vector2(10, 400) / _scale;
            var beam4 = CreateBeam(20 / _scale, 800 / _scale, ThrowingStarBeamType.Metal);
            beam4.Position = new Vector2(480 - 10, 400) / _scale;
            var blackHoles = new List<ThrowingStarBlackHole>();
            var loot = new List<LootEntity>();
            // Spaces the black-hole grid at 480/5 = 96 units across. With i = 1..4 and j = 1..3
            // this gives 12 holes at x = 96, 192, 288, 384 and y = 600, 400, 200.
            var blackHoleDistance = new Vector2(480 / 5, 800);
            for (int i = 1; i < 5; i++)
            {
                for (int j = 1; j < 4; j++)
                {
                    var blackHole = CreateBlackHole(20 / _scale);
                    blackHole.Position = new Vector2(blackHoleDistance.X * i, blackHoleDistance.Y - 200 * j) / _scale;
                    blackHoles.Add(blackHole);
                }
            }
            // Spaces the loot grid at 360/(4-1) = 120 units. With i = 1..3 and j = 1..2, the
            // points fall at x = 120, 240, 360 and y = 500, 300, and each item is then lifted 50
            // units above its point.
            blackHoleDistance = new Vector2(360 / (4 - 1), 700);
            for (int i = 1; i < 4; i++)
            {
                for (int j = 1; j < 3; j++)
                {
                    var v = new Vector2(blackHoleDistance.X * i, blackHoleDistance.Y - 200 * j) / _scale;
                    LootEntity l = null;
                    // Each of the six loot slots is, by coin flip, either timer loot or explosion
                    // loot.
                    if (MathUtil.RandomBool())
                    {
                        l = CreateTimerLoot();
                        l.Position = v - new Vector2(0, 50) / _scale;
                    }
                    else
                    {
                        l = CreateExplosionLoot();
                        l.Position = v - new Vector2(0, 50) / _scale;
                    }
                    loot.Add(l);
                }
            }
            var target1 = CreateTarget(true);
            target1.Position = new Vector2(240, 140) / _scale;
            var target2 = CreateTarget(true);
            target2.Position = new Vector2(430, 400) / _scale;
            var target3 = CreateTarget(true);
            target3.Position = new Vector2(50, 400) / _scale;
            // Flies in the walls, the first three targets, all black holes and all loot together.
            // Only target1 gates the next step, so hitting target2 or target3 first does not
            // advance the stage.
            yield return Parallel(FlyInOutObjects(new MiveNix.Entities.Entity[] { beam1, beam2, beam3, beam4, target1, target2, target3 }.Concat(blackHoles.ToArray()).Concat(loot.ToArray()), true));
            yield return WaitUntil((float f) => IsTargetHit(target1));
            var target4 = CreateTarget(true);
            target4.Position = new Vector2(50, 140) / _scale;
            var target5 = CreateTarget(true);
            target5.Position = new Vector2(430, 400) / _scale;
            var target6 = CreateTarget(true);
            target6.Position = new Vector2(50, 400) / _scale;
            yield return Parallel(FlyInOutObjects(new[] { target4, target5, target6 }, true));
            // Slides the second wave of targets toward the top row, with target4 going from the
            // left to the right side.
            StartMoveToAnimation(target4, new Vector2(430, 140) / _scale, 2);
            StartMoveToAnimation(target5, new Vector2(430, 140) / _scale, 2, 1);
            StartMoveToAnimation(target6, new Vector2(50, 140) / _scale, 2, 1);
            yield return WaitUntil((float f) => IsTargetHit(target4, target5, target6));
            var target7 = CreateTarget(false);
            // 480/2 ∓ 480/10 puts the two targets at x = 192 and x = 288, 48 units either side of
            // centre. They then slide down from y = 250 to y = 550.
            target7.Position = new Vector2(480 / 2 - 480 / 10, 250) / _scale;
            var target8 = CreateTarget(false);
            target8.Position = new Vector2(480 / 2 + 480 / 10, 250) / _scale;
            yield return Parallel(FlyInOutObjects(new[] { target7, target8 }, true));
            StartMoveToAnimation(target7, new Vector2(480 / 2 - 480 / 10, 550) / _scale, 2);
            StartMoveToAnimation(target8, new Vector2(480 / 2 + 480 / 10, 550) / _scale, 2);
            yield return WaitUntil((float f) => IsTargetHit(target7, target8));
        }

        /// <summary>
        /// Stage with variable height.
        /// </summary>
        /// <returns>The variable height.</returns>
        private IOperation StageVariableHeight()
        {
            // Wraps the iterator so the whole variable-height stage can be yielded as a single
            // operation.
            return SubSequence(_StageVariableHeight());
        }

        /// <summary>
        /// The _stage variable height.
        /// </summary>
        /// <returns>The variable height.</returns>
        private IEnumerable<IOperation> _StageVariableHeight()
        {
            var startBeam = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            startBeam.Position = new Vector2(240, 790) / _scale;
            // Puts _velranex at the left end of the start beam. Half the beam width is subtracted
            // and one radius is added back, so the body sits just inside the edge.
            _velranex.Position = startBeam.Position + new Vector2(-startBeam.Width / 2 + _velranex.Radius, -_velranex.Radius - 10 / _scale);
            yield return Parallel(FlyInOutObjects(new[] { startBeam }, true));
            var heightCount = 5;
            for (int h = 0; h < heightCount; h++)
            {
                // The (float) cast keeps h / heightCount from becoming integer division, which
                // would yield 0 on every round. For h = 0..4, firstX is 80, 129, 178, 227 and 276,
                // and firstY is 600, 520, 440, 360 and 280.
                var firstX = 80 + (float)h / heightCount * 245;
                var firstY = 600f - 400f * ((float)h / heightCount);
                var firstBeam = CreateBeam(firstX / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
                // Centring the beam at firstX/2 makes it span from x = 0 to x = firstX.
                firstBeam.Position = new Vector2(firstX / 2, firstY) / _scale;
                // The second beam runs from 80 units past firstX to the right edge, so each round
                // leaves an 80-unit gap. The gap moves right and up: on round 0 the beams cover
                // 0–80 and 160–480 at y = 600.
                var secondX = 480 - firstX - 80;
                var secondBeam = CreateBeam(secondX / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
                secondBeam.Position = new Vector2(480 - secondX / 2, firstY) / _scale;
                var secondTarget = CreateTarget(true);
                // Each round creates a new target at the same spot, (420, 160).
                secondTarget.Position = new Vector2(420, 160) / _scale;
                yield return Parallel(FlyInOutObjects(new MiveNix.Entities.Entity[] { firstBeam, secondBeam, secondTarget }, true));
                yield return WaitUntil((float f) => IsTargetHit(secondTarget));
                // Flies the two beams out before destroying them, so the next round's floor
                // replaces them.
                yield return Parallel(FlyInOutObjects(new[] { firstBeam, secondBeam }, false));
                DestroyBeam(firstBeam);
                DestroyBeam(secondBeam);
            }

        }

        /// <summary>
        /// Stage with rotating bars.
        /// </summary>
        /// <returns>The rotating bars.</returns>
        private IOperation StageRotatingBars()
        {
            return SubSequence(_StageRotatingBars());
        }

        /// <summary>
        /// The _stage rotating bars.
        /// </summary>
        /// <returns>The rotating bars.</returns>
        private IEnumerable<IOperation> _StageRotatingBars()
        {
            // The start beam here is wood, while the top beam placed at y = 150 is metal.
            var startBeam = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
            startBeam.Position = new Vector2(240, 790) / _scale;
            _velranex.Position = startBeam.Position + new Vector2(-startBeam.Width / 2 + _velranex.Radius, -_velranex.Radius - 10 / _scale);
            var topBeam = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Metal);
            topBeam.Position = new Vector2(240, 150) / _scale;
            yield return Parallel(FlyInOutObjects(new MiveNix.Entities.Entity[] { startBeam, topBeam }, true));
            for (int i = 0; i < 5; i++)
            {
                var wiggle = CreateBeam(400 / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
                // The two bars start 150 units apart at i = 0 (x = 250 and 400) and close by 20
                // units each round, down to x = 290 and 360 at i = 4. Their midpoint stays at x =
                // 325.
                wiggle.Position = new Vector2(250 + 10 * i, 570) / _scale;
                // 1.2566371 radians is 2π/5, that is 72 degrees. Both bars share this angle, so
                // they stay parallel.
                wiggle.Rotation = 1.2566371f;
                var wiggle2 = CreateBeam(400 / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
                wiggle2.Position = new Vector2(400 - 10 * i, 570) / _scale;
                wiggle2.Rotation = 1.2566371f;
                // The i < 3 argument is true for rounds 0–2 and false for rounds 3 and 4. The same
                // value goes to all three targets of a round.
                var target = CreateTarget(i < 5 - 2);
                target.Position = (wiggle.Position + wiggle2.Position) / 2;
                // A unit vector along the bars' angle. Moving half of wiggle's Width along it, in
                // either direction, places targetTop and targetBottom at the ends of a line of bar
                // length through the middle target.
                var toTargetVector = MathUtil.RotationToUnitVector(wiggle.Rotation);
                var targetTop = CreateTarget(i < 5 - 2);
                targetTop.Position = target.Position - toTargetVector * wiggle.Width / 2;
                var targetBottom = CreateTarget(i < 5 - 2);
                targetBottom.Position = target.Position + toTargetVector * wiggle.Width / 2;
                yield return Parallel(FlyInOutObjects(new MiveNix.Entities.Entity[] { wiggle, wiggle2, target, targetTop, targetBottom }, true));
                // The round advances only once all three targets of that round are hit.
                yield return WaitUntil((float f) => IsTargetHit(target, targetTop, targetBottom));
                yield return Parallel(FlyInOutObjects(new[] { wiggle, wiggle2 }, false));
                DestroyBeam(wiggle);
                DestroyBeam(wiggle2);
            }
        }

        /// <summary>
        /// Stage with random targets.
        /// </summary>
        /// <returns>The random targets.</returns>
        private IOperation StageRandomTargets()
        {
            return SubSequence(_StageRandomTargets());
        }

        /// <summary>
        /// The _stage random targets.
        /// </summary>
        /// <returns>The random targets.</returns>
        private IEnumerable<IOperation> _StageRandomTargets()
        {
            var startBeam = CreateBeam(480 / _scale, 20 / _scale, ThrowingStarBeamType.Wood);
            startBeam.Position = new Vector2(240, 790) / _scale;
            // Here _velranex starts at the centre of the start beam rather than at its left end.
            _velranex.Position = startBeam.Position + new Vector2(0, -_velranex.Radius - 10 / _scale);
            yield return Parallel(FlyInOutObjects(new[] { startBeam }, true));
            // Never ends on its own. Each time a wave is cleared, a new wave of 15 loot items and
            // 15 targets is created.
            while (true)
            {
                var lootList = new List<LootEntity>();
                var targets = new List<ThrowingStarTarget>();
                for (int i = 0; i < 15; i++)
                {
                    var loot = CreateExplosionLoot();
                    // Loot and targets are placed independently and uniformly inside the box from
                    // (50, 140) to (430, 750), so items may overlap each other.
                    loot.Position = MathUtil.RandomVector2(new Vector2(50, 140), new Vector2(430, 750)) / _scale;
                    lootList.Add(loot);
                    var target1 = CreateTarget(MathUtil.RandomBool());
                    target1.Position = MathUtil.RandomVector2(new Vector2(50, 140), new Vector2(430, 750)) / _scale;
                    targets.Add(target1);
                }
                var allEntities = new List<MiveNix.Entities.Entity>();
                allEntities.AddRange(lootList.ToArray());
                allEntities.AddRange(targets.ToArray());
                yield return Parallel(FlyInOutObjects(allEntities, true));
                foreach (var l in lootList)
                {
                    // Each item drifts to another random point in the same box, taking a random 1
                    // to 5 units of time.
                    StartMoveToAnimation(l, MathUtil.RandomVector2(new Vector2(50, 140), new Vector2(430, 750)) / _scale, MathUtil.RandomFloat(1, 5));
                }
                foreach (var t in targets)
                {
                    StartMoveToAnimation(t, MathUtil.RandomVector2(new Vector2(50, 140), new Vector2(430, 750)) / _scale, MathUtil.RandomFloat(1, 5));
                }
                // Uses the list overload of IsTargetHit to wait on the whole wave of 15 targets.
                yield return WaitUntil((float f) => IsTargetHit(targets));
            }
        }

        /// <summary>
        /// The random stage sequence.
        /// </summary>
        /// <returns>The random stage sequence.</returns>
        public IEnumerable<IOperation> RandomStageSequence()
        {
            // The first pass runs every entry of _stages once, in list order.
            foreach (var stage in _stages)
            {
                yield return SubSequence(RunStageSequence(stage));
            }
            // After that, stages are drawn from _stages at random forever. A stage can repeat back
            // to back, and this iterator never completes.
            while (true)
            {
                var stage = _stages[MathUtil.RandomInt(_stages.Count)];
                yield return SubSequence(RunStageSequence(stage));
            }

        }
    }
}
