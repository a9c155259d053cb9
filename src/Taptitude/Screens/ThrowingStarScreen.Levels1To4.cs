/*
 * Scripts the first four levels of the throwing-star screen. Each level is an iterator of
 * IOperation steps, and each yield hands the caller an operation that must finish before the level
 * continues. Every level follows one pattern. It builds beams, targets, loot or black holes in a
 * 480×800 layout divided by _scale and rests _velranex on a launch beam. It then flies the objects
 * in with Parallel(FlyInOutObjects(..., true)) and blocks on WaitUntil(IsTargetHit) before the
 * next wave. Level2 draws its waves at random, and Level3 grows a black hole from round to round.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SelsaVik;
using Taptitude.Entities;
using MiveNix;
using MiveNix.Entities;
using MiveNix.Util;
using static MiveNix.BasicOps;

#endregion

namespace Taptitude.Screens
{
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        /// <summary>
        /// Builds a fixed layout of metal beams, then runs four waves. Each wave flies its objects
        /// in and waits for the stated targets before the next wave is created.
        /// </summary>
        protected IEnumerable<IOperation> Level1()
        {
            // set up 'til' first hit
            ThrowingStarBeamEntity top, lb, rb, fr, fl, a, b;

            // Positions and sizes are written in 480×800 layout units and divided by _scale. This
            // beam is 480 wide and centred at x 240, so it spans the whole width near the bottom
            // edge.
            top = CreateBeam(480/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            top.Position = new Vector2(240, 790)/_scale;
            // Shifts _velranex up from the beam's centre by its own radius plus a 10-unit gap, so
            // it rests just above the beam.
            _velranex.Position = top.Position + new Vector2(0, -_velranex.Radius - 10/_scale);

            lb = CreateBeam(400/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            lb.Position = new Vector2(200, 255)/_scale;
            // lb and rb mirror each other about x 240 (x 200/280, ±126°) and form a V. The fr/fl
            // and a/b pairs below mirror each other the same way.
            lb.Rotation = MathHelper.ToRadians(126);

            rb = CreateBeam(400/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            rb.Position = new Vector2(280, 255)/_scale;
            rb.Rotation = MathHelper.ToRadians(-126);

            fr = CreateBeam(150/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            fr.Position = new Vector2(140, 530)/_scale;
            fr.Rotation = MathHelper.ToRadians(45);

            fl = CreateBeam(150/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            fl.Position = new Vector2(340, 530)/_scale;
            fl.Rotation = MathHelper.ToRadians(-45);

            a = CreateBeam(100/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            a.Position = new Vector2(212, 400)/_scale;
            a.Rotation = MathHelper.ToRadians(-45);

            b = CreateBeam(100/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            b.Position = new Vector2(268, 400)/_scale;
            b.Rotation = MathHelper.ToRadians(45);


            var target1 = CreateTarget(true);
            target1.Position = new Vector2(90, 450)/_scale;

            var target2 = CreateTarget(true);
            target2.Position = new Vector2(390, 450)/_scale;

            // The level pauses here until every object has flown in, so the fly-by targets created
            // next appear only once the layout is in place.
            yield return
                Parallel(FlyInOutObjects(new Entity[] {
                    top, lb, rb, fr, fl,
                    a, b, target1, target2
                }, true));
            // The returned fly-by targets are not kept, so they don't gate this wave. Only target1
            // is awaited, and target2 plays no part in the wait.
            CreateFlyByTargets(2, 0f);
            yield return WaitUntil(f => IsTargetHit(target1));

            var target3 = CreateTarget(true);
            target3.Position = new Vector2(240, 250)/_scale;

            // Timer loot sits 50 units below target3.
            var time = CreateTimerLoot();
            time.Position = new Vector2(240, 300)/_scale;

            yield return Parallel(FlyInOutObjects(new Entity[] {
                target3,
                time
            }, true));

            // Unlike the first wave, this wave waits on the fly-by targets, not on the stationary
            // target3.
            var movingTargets2 = CreateFlyByTargets(3, 0f);
            yield return WaitUntil(f => IsTargetHit(movingTargets2));

            // obstacle-ish
            var beam2 = CreateBeam(20/_scale, 20/_scale, ThrowingStarBeamType.Wood);
            // beam2 and beam3 are 20×20 wood blocks placed as mirror images at x 130 and 350.
            beam2.Position = new Vector2(130, 380)/_scale;
            beam2.Rotation = MathHelper.ToRadians(126);

            var beam3 = CreateBeam(20/_scale, 20/_scale, ThrowingStarBeamType.Wood);
            beam3.Position = new Vector2(350, 380)/_scale;
            beam3.Rotation = MathHelper.ToRadians(-126);

            var expl1 = CreateExplosionLoot();
            expl1.Position = new Vector2(90, 450)/_scale;

            var expl2 = CreateExplosionLoot();
            expl2.Position = new Vector2(390, 450)/_scale;

            var target4 = CreateTarget(true);
            target4.Position = new Vector2(240, 250)/_scale;

            yield return
                Parallel(FlyInOutObjects(new Entity[] {
                    beam2, beam3, target4
                }, true));
            var movingTargets3 = CreateFlyByTargets(3, 0f);
            yield return WaitUntil(f => IsTargetHit(movingTargets3));

            var targetA = CreateTarget(true);
            targetA.Position = new Vector2(90, 450)/_scale;

            var targetB = CreateTarget(true);
            targetB.Position = new Vector2(390, 450)/_scale;

            var targetC = CreateTarget(true);
            targetC.Position = new Vector2(240, 250)/_scale;

            yield return Parallel(FlyInOutObjects(new[] {
                targetA,
                targetB,
                targetC
            }, true));

            // Once flown in, targetA and targetB glide 100 units up to y 350. Only the fly-by
            // targets gate the wave.
            StartMoveToAnimation(targetA, new Vector2(90, 350)/_scale, 1);
            StartMoveToAnimation(targetB, new Vector2(390, 350)/_scale, 1);
            var movingTargets4 = CreateFlyByTargets(3, 0f);

            yield return WaitUntil(f => IsTargetHit(movingTargets4));
        }

        /// <summary>
        /// Encloses the field with four beams, then runs ten batches of randomly placed targets and
        /// loot. Each batch must be cleared before the next spawns.
        /// </summary>
        protected IEnumerable<IOperation> Level2()
        {
            // set up 'til' first hit
            ThrowingStarBeamEntity bottom, top, left, right;
            // A wood floor and ceiling plus two 800-tall metal walls at x 10 and 470 close off the
            // 480-wide field.
            bottom = CreateBeam(480/_scale, 20/_scale, ThrowingStarBeamType.Wood);
            bottom.Position = new Vector2(240, 790)/_scale;
            _velranex.Position = bottom.Position + new Vector2(0, -_velranex.Radius - 10/_scale);

            top = CreateBeam(480/_scale, 20/_scale, ThrowingStarBeamType.Wood);
            top.Position = new Vector2(240, 100)/_scale;

            left = CreateBeam(20/_scale, 800/_scale, ThrowingStarBeamType.Metal);
            left.Position = new Vector2(10, 400)/_scale;

            right = CreateBeam(20/_scale, 800/_scale, ThrowingStarBeamType.Metal);
            right.Position = new Vector2(470, 400)/_scale;
            yield return Parallel(FlyInOutObjects(new Entity[] {
                bottom, top, left, right
            }, true));

            // 10 batches of random targets
            for (int i = 0; i < 10; i++)
            {
                // spawn new batch
                var ctx = new
                {
                    targets = new List<ThrowingStarTarget>()
                };

                // create a number of targets
                for (var k = 0; k < MathUtil.RandomInt(2, 10); k++)
                {
                    var rt = CreateTarget(MathUtil.RandomBool());
                    // Targets land anywhere in the rectangle x 50–430, y 150–750, and each one's
                    // flag is a coin flip.
                    rt.Position = MathUtil.RandomVector2(new Vector2(50, 150)/_scale, new Vector2(430, 750)/_scale);

                    // The distance to _velranex is rescaled so the full 800-unit height counts as
                    // 3. A target 400 units away gives 3·400/800 = 1.5, so it lives 1.5 plus 1–5
                    // extra before RemoveAfter removes it, and farther targets last longer.
                    var d = 3*(_velranex.Position - rt.Position).Length()/(800/_scale);
                    ctx.targets.Add(rt);

                    RemoveAfter(rt, d + MathUtil.RandomFloat(1,5));
                }

                // random loot!!!
                var loots = new List<Entity>();
                for (var k = 0; k < MathUtil.RandomInt(0, 4); k++)
                {
                    // Each loot item is a timer or an explosion with even odds. It uses the same
                    // rectangle as the targets and lives for a random 1–5.
                    LootEntity l = null;
                    if (MathUtil.RandomBool())
                    {
                        l = CreateTimerLoot();
                    }
                    else
                    {
                        l = CreateExplosionLoot();
                    }

                    l.Position = MathUtil.RandomVector2(new Vector2(50, 150) / _scale, new Vector2(430, 750) / _scale);
                    loots.Add(l);

                    RemoveAfter(l, MathUtil.RandomFloat(1, 5));
                }

                // Targets and loot are merged so a single fly-in brings the whole batch in. Only
                // the targets gate the wait below.
                List<Entity> all = new List<Entity>();
                all.AddRange(ctx.targets.ToArray());
                all.AddRange(loots);

                yield return Parallel(FlyInOutObjects(all, true));

                // Each pass creates its own ctx, so the lambda checks only this batch's targets.
                yield return WaitUntil(f => IsTargetHit(ctx.targets)); 
            }
        }

        /// <summary>
        /// Starts from a metal floor, then runs rounds with a black hole whose radius grows by 10
        /// from 10 up to 60, which makes six rounds. Each round has one target above the hole and
        /// then a ring of ten around it.
        /// </summary>
        protected IEnumerable<IOperation> Level3()
        {
            // bottom beam
            var bottom = CreateBeam(480/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            bottom.Position = new Vector2(240, 790)/_scale;
            _velranex.Position = bottom.Position + new Vector2(0, -_velranex.Radius - 10/_scale);
            yield return Parallel(FlyInOutObjects(new[] {bottom}, true));

            var radiusMin = 10f;
            var radiusMax = 70f;

            for (var radius = radiusMin; radius < radiusMax; radius += 10)
            {
                var ctx = new
                {
                    targets = new List<ThrowingStarTarget>()
                };
                var blackHole = CreateBlackHole(radius/_scale);
                blackHole.Position = new Vector2(240, 450)/_scale;

                // single target
                var target1 = CreateTarget(ctx.targets.Count%2 == 0);
                // ctx.targets is still empty when target1 is created, so its flag argument is
                // always true. It sits 300 units straight above the hole.
                target1.Position = new Vector2(240, 150)/_scale;

                yield return Parallel(FlyInOutObjects(new Entity[] {
                    blackHole,
                    target1
                }, true));
                yield return WaitUntil(f => IsTargetHit(target1));

                // starting angle
                var angleAdd = MathUtil.RandomFloat(0, (float) System.Math.PI);
                // The ring starts at a random angle in [0, π) and places ten targets 36° (2π/10)
                // apart.
                for (var q = 0; q < 10; q++)
                {
                    var angle = angleAdd + q*2*(float) System.Math.PI/10;
                    var newTarget = CreateTarget(MathUtil.RandomBool());
                    // The ring radius is four times the hole radius, clamped to at least 80/_scale
                    // and at most 220. A 10/_scale hole gives 40/_scale, which is raised to
                    // 80/_scale.
                    var dist = blackHole.Radius*4;
                    if (dist < 80/_scale)
                    {
                        dist = 80/_scale;
                    }
                    if (dist > 220)
                    {
                        dist = 220;
                    }

                    // RotationToUnitVector(angle) times dist puts each target on a circle centred
                    // on the hole.
                    newTarget.Position = blackHole.Position + MathUtil.RotationToUnitVector(angle)*dist;
                    ctx.targets.Add(newTarget);
                }

                yield return Parallel(FlyInOutObjects(ctx.targets.ToArray(), true));
                yield return WaitUntil(f => IsTargetHit(ctx.targets));
                // The hole flies out before it is destroyed, and the next round then creates a
                // larger one.
                yield return Parallel(FlyInOutObjects(new[] {blackHole}, false));

                DestroyBlackHole(blackHole);
            }
        }

        /// <summary>
        /// Puts the launcher at the left end of the floor, below a wooden wall, then runs two waves
        /// around black holes.
        /// </summary>
        protected IEnumerable<IOperation> Level4()
        {
            // set up 'til' first hit
            ThrowingStarBeamEntity top, wall;

            top = CreateBeam(480/_scale, 20/_scale, ThrowingStarBeamType.Metal);
            top.Position = new Vector2(240, 790)/_scale;
            // Moves _velranex left by half the beam width minus its radius, so its left edge lines
            // up with the beam's left end.
            _velranex.Position = top.Position + new Vector2(-(top.Width/2) + _velranex.Radius, -_velranex.Radius - 10/_scale);

            // The wall is centred at x 125 with width 250, so it spans x 0–250 at y 300.
            wall = CreateBeam(250/_scale, 20/_scale, ThrowingStarBeamType.Wood);
            wall.Position = new Vector2(125, 300)/_scale;

            var target = CreateTarget(true);
            target.Position = new Vector2(300, 140)/_scale;

            var hole = CreateBlackHole(30/_scale);
            hole.Position = new Vector2(300, 250)/_scale;
            yield return Parallel(FlyInOutObjects(new Entity[] {
                top, wall, hole, target
            }, true));

            yield return WaitUntil(f => IsTargetHit(target));

            var hole2 = CreateBlackHole(40/_scale);
            hole2.Position = new Vector2(300, 450)/_scale;

            var target2 = CreateTarget(true);
            target2.Position = new Vector2(50, 245)/_scale;

            var target3 = CreateTarget(true);
            target3.Position = new Vector2(300, 190)/_scale;

            var target4 = CreateTarget(true);
            target4.Position = new Vector2(170, 215)/_scale;

            var target5 = CreateTarget(true);
            target5.Position = new Vector2(300, 610)/_scale;

            yield return Parallel(FlyInOutObjects(new Entity[] {
                hole2, target2, target3, target4, target5
            }, true));

            // The second wave ends only after all four listed targets are hit, since IsTargetHit
            // is given them together.
            yield return WaitUntil(f => IsTargetHit(target2, target3, target4, target5));
        }
    }
}
