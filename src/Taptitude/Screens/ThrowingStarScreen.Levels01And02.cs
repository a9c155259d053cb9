/*
 * Builds the first two levels of the throwing-star screen as iterator methods that yield
 * operations wave by wave. Each wave creates beams, targets or loot, places them with layout
 * numbers divided by _scale, yields a parallel fly-in of the new objects, then yields a wait whose
 * condition checks the wave's targets with IsTargetHit. Because these are iterators, code after
 * each yield runs only when the consumer asks for the next operation, so a later wave is not built
 * until then. Level01 keeps its beams across waves and rebuilds targets beside them, while Level02
 * adds moving targets, fly-by targets and loot removed after set times.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiveNix;
using MiveNix.Entities;
using Taptitude.Entities;

namespace Taptitude.Screens
{
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        #region level_01
        public IEnumerable<IOperation> Level01()
        {
            // The floor is 480/_scale wide and centered at x = 240/_scale, so it spans x from 0 to
            // 480/_scale, the same range the later layout numbers stay inside.
            ThrowingStarBeamEntity floor = CreateBeam(480.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240, 790) / _scale;
            // The player body goes above the floor by its own radius plus 10/_scale, which is half
            // the floor's 20/_scale height.
            _velranex.Position = floor.Position + new Vector2(0.0f, -_velranex.Radius - 10.0f / _scale);

            ThrowingStarBeamEntity beam1 = CreateBeam(100.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            // 0.78539816 is pi/4, so beam1 and beam3 tilt 45 degrees one way and beam2 tilts 45
            // degrees the other way.
            beam1.Rotation = 0.78539816f;
            beam1.Position = new Vector2(240, 200) / _scale;

            ThrowingStarBeamEntity beam2 = CreateBeam(100.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            beam2.Rotation = -0.78539816f;
            beam2.Position = new Vector2(100, 200) / _scale;

            ThrowingStarBeamEntity beam3 = CreateBeam(100.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            beam3.Rotation = 0.78539816f;
            beam3.Position = new Vector2(100, 600) / _scale;

            ThrowingStarTarget target1 = CreateTarget(true);
            // Each target sits at a fixed offset from its beam, e.g. beam1 at (240,200) plus
            // (-30,40) puts target1 at (210,240), all divided by _scale.
            target1.Position = beam1.Position + new Vector2(-30, 40) / _scale;

            ThrowingStarTarget target2 = CreateTarget(true);
            target2.Position = beam2.Position + new Vector2(+30, 40) / _scale;

            ThrowingStarTarget target3 = CreateTarget(true);
            target3.Position = beam3.Position + new Vector2(+30, -40) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { floor, beam1, beam2, beam3, target1, target2, target3 }, true));

            // The float argument is ignored, so the wait depends only on IsTargetHit for this
            // wave's three targets.
            yield return BasicOps.WaitUntil(delegate(float f)
            {
                return IsTargetHit(target1, target2, target3);
            });

            // The 75 by 150 block stands at (170,400), between the upper beams and beam3 at
            // (100,600).
            ThrowingStarBeamEntity block1 = CreateBeam(75.0f / _scale, 150.0f / _scale, ThrowingStarBeamType.Wood);
            block1.Position = new Vector2(170, 400) / _scale;

            // The second wave reuses the first wave's target offsets, but passes false to
            // CreateTarget.
            target1 = CreateTarget(false);
            target1.Position = beam1.Position + new Vector2(-30, 40) / _scale;

            target2 = CreateTarget(false);
            target2.Position = beam2.Position + new Vector2(+30, 40) / _scale;

            target3 = CreateTarget(false);
            target3.Position = beam3.Position + new Vector2(+30, -40) / _scale;

            // Only the block and the new targets fly in; the floor and beams stay where they were
            // placed.
            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { block1, target1, target2, target3 }, true));

            yield return BasicOps.WaitUntil(delegate(float f)
            {
                return IsTargetHit(target1, target2, target3);
            });

            // With offset 20 and stagger 40 the list cycles four points: beam2 plus (20,40) gives
            // (120,240), beam3 plus (20,-40) gives (120,560), then (220,560), and beam1 plus
            // (-20,40) gives (220,240), all divided by _scale. The pattern string holds nine 't'
            // characters, and nine positions follow it.
            int offset = 20;
            int staggerDistance = 40;
            yield return BasicOps.SubSequence(SpawnStream("CtttCtttCtttC", 0.2f, 200.0f / _scale,
                beam2.Position + new Vector2(offset, staggerDistance) / _scale,
                beam3.Position + new Vector2(offset, -staggerDistance) / _scale,
                new Vector2(240 - offset, 600 - staggerDistance) / _scale,
                beam1.Position + new Vector2(-offset, staggerDistance) / _scale,
                beam2.Position + new Vector2(offset, staggerDistance) / _scale,
                beam3.Position + new Vector2(offset, -staggerDistance) / _scale,
                new Vector2(240 - offset, 600 - staggerDistance) / _scale,
                beam1.Position + new Vector2(-offset, staggerDistance) / _scale,
                beam2.Position + new Vector2(offset, staggerDistance) / _scale));

            ThrowingStarBeamEntity wall1 = CreateBeam(20.0f / _scale, 100.0f / _scale, ThrowingStarBeamType.Wood);
            wall1.Position = new Vector2(280, 750) / _scale;

            ThrowingStarBeamEntity wall2 = CreateBeam(200.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            wall2.Position = new Vector2(450, 520) / _scale;
            // wall3 copies this -75 degree rotation, so the two metal walls are parallel.
            wall2.Rotation = (float)MathHelper.ToRadians(-75);

            ThrowingStarBeamEntity wall3 = CreateBeam(200.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            wall3.Position = new Vector2(320, 420) / _scale;
            wall3.Rotation = wall2.Rotation;

            target1 = CreateTarget(true);
            target1.Position = wall2.Position + new Vector2(-50, +30) / _scale;

            target2 = CreateTarget(true);
            target2.Position = wall3.Position + new Vector2(+30, +30) / _scale;

            target3 = CreateTarget(false);
            // This target is made with false and sits 150/_scale above wall2.
            target3.Position = wall2.Position + new Vector2(0, -150) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { wall1, wall2, wall3, target1, target2, target3 }, true));

            // Only target1 and target2 are checked, so this wave can finish while target3 is still
            // unhit.
            yield return BasicOps.WaitUntil(delegate(float f)
            {
                return IsTargetHit(target1, target2);
            });

            // The last wave rebuilds the three wall targets and the three beam targets, and all
            // six are then checked together.
            target1 = CreateTarget(true);
            target1.Position = wall2.Position + new Vector2(-50, +30) / _scale;

            target2 = CreateTarget(true);
            target2.Position = wall3.Position + new Vector2(+30, +30) / _scale;

            target3 = CreateTarget(false);
            target3.Position = wall2.Position + new Vector2(0, -150) / _scale;

            ThrowingStarTarget target4 = CreateTarget(true);
            target4.Position = beam1.Position + new Vector2(-30, 40) / _scale;

            ThrowingStarTarget target5 = CreateTarget(true);
            target5.Position = beam2.Position + new Vector2(+30, 40) / _scale;

            ThrowingStarTarget target6 = CreateTarget(true);
            target6.Position = beam3.Position + new Vector2(+30, -40) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { target1, target2, target3, target4, target5, target6 }, true));
            yield return BasicOps.WaitUntil(delegate(float f)
            {
                return IsTargetHit(target1, target2, target3, target4, target5, target6);
            });
        }
        #endregion

        #region level_02
        private IEnumerable<IOperation> Level02()
        {
            ThrowingStarBeamEntity floor = CreateBeam(480.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240, 790) / _scale;
            _velranex.Position = floor.Position + new Vector2(0.0f, -_velranex.Radius - 10.0f / _scale);

            // Level02 frames the play area with a ceiling at y = 100 and two 800-tall side walls
            // at x = 10 and x = 470.
            ThrowingStarBeamEntity ceiling = CreateBeam(480.0f / _scale, 20.0f / _scale, ThrowingStarBeamType.Metal);
            ceiling.Position = new Vector2(240, 100) / _scale;

            ThrowingStarBeamEntity beam1 = CreateBeam(20.0f / _scale, 800.0f / _scale, ThrowingStarBeamType.Wood);
            beam1.Position = new Vector2(10, 400) / _scale;

            ThrowingStarBeamEntity beam2 = CreateBeam(20.0f / _scale, 800.0f / _scale, ThrowingStarBeamType.Metal);
            beam2.Position = new Vector2(470, 400) / _scale;

            ThrowingStarTarget target1 = CreateTarget(true);
            target1.Position = new Vector2(240, 140) / _scale;

            ThrowingStarTarget target2 = CreateTarget(true);
            target2.Position = new Vector2(430, 400) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { floor, ceiling, beam1, beam2, target1, target2 }, true));

            ThrowingStarTarget movingTarget1 = CreateTarget(true);
            // The moving target starts at x = -50, to the left of the floor's left edge, and is
            // moved to x = 100.
            movingTarget1.Position = new Vector2(-50, 400) / _scale;
            StartMoveToAnimation(movingTarget1, new Vector2(100, 400) / _scale, 3.0f, 1.0f);
            // RemoveAfter is given 6.0 for this target, while 3.0 was passed to its move.
            RemoveAfter(movingTarget1, 6.0f);
            List<ThrowingStarTarget> flyByTargets1 = CreateFlyByTargets(3, 0.0f);

            yield return BasicOps.WaitUntil(delegate(float f)
            {
                // IsTargetHit on the fly-by list runs only after the three fixed and moving
                // targets report true, so this works like an && of the two checks.
                if (IsTargetHit(target1, target2, movingTarget1))
                    return IsTargetHit(flyByTargets1);
                else
                    return false;
            });

            target1 = CreateTarget(true);
            target1.Position = new Vector2(430, 140) / _scale;

            target2 = CreateTarget(true);
            target2.Position = new Vector2(430, 770) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { target1, target2 }, true));

            // These moves start only after the fly-in yield above returns: target1 slides left
            // along the ceiling row to x = 40 and target2 climbs the right side to y = 140.
            StartMoveToAnimation(target1, new Vector2(40, 140) / _scale, 6.0f);
            StartMoveToAnimation(target2, new Vector2(430, 140) / _scale, 6.0f);

            LootEntity timerLoot = CreateTimerLoot();
            timerLoot.Position = new Vector2(430, 400) / _scale;
            // RemoveAfter is given 3.0 for this timer loot, sitting at (430,400) on target2's
            // climb path.
            RemoveAfter(timerLoot, 3.0f);

            ThrowingStarTarget movingTarget2 = CreateTarget(true);
            movingTarget2.Position = new Vector2(-50, 400) / _scale;
            StartMoveToAnimation(movingTarget2, new Vector2(100, 400) / _scale, 3.0f, 1.0f);
            RemoveAfter(movingTarget2, 6.0f);
            List<ThrowingStarTarget> flyByTargets2 = CreateFlyByTargets(3, 0.0f);

            yield return BasicOps.WaitUntil(delegate(float f)
            {
                if (IsTargetHit(target1, target2, movingTarget2))
                    return IsTargetHit(flyByTargets2);
                else
                    return false;
            });

            // The third wave places false targets where the second wave's moves ended, (40,140)
            // and the bottom-right corner.
            target1 = CreateTarget(false);
            target1.Position = new Vector2(40, 140) / _scale;

            target2 = CreateTarget(false);
            target2.Position = new Vector2(430, 770) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { target1, target2 }, true));

            // Both targets head for the same point, (430,140), with the same 4.0 argument.
            StartMoveToAnimation(target1, new Vector2(430, 140) / _scale, 4.0f);
            StartMoveToAnimation(target2, new Vector2(430, 140) / _scale, 4.0f);

            LootEntity timerLoot2 = CreateTimerLoot();
            timerLoot2.Position = new Vector2(50, 140) / _scale;
            RemoveAfter(timerLoot2, 10.0f);

            LootEntity explosionLoot = CreateExplosionLoot();
            explosionLoot.Position = new Vector2(-50, 600) / _scale;
            // This loot crosses from x = -50 to x = 530 at y = 600, and the same 5.0 is passed
            // both to the move and to RemoveAfter.
            StartMoveToAnimation(explosionLoot, new Vector2(530, 600) / _scale, 5.0f);
            RemoveAfter(explosionLoot, 5.0f);

            LootEntity movingExplosionLoot = CreateExplosionLoot();
            movingExplosionLoot.Position = new Vector2(530, 300) / _scale;
            // A second explosion loot crosses in the opposite direction at y = 300, with the same
            // 5.0 values.
            StartMoveToAnimation(movingExplosionLoot, new Vector2(-50, 300) / _scale, 5.0f);
            RemoveAfter(movingExplosionLoot, 5.0f);

            ThrowingStarTarget movingTarget3 = CreateTarget(false);
            movingTarget3.Position = new Vector2(-50, 400) / _scale;
            // Compared with the earlier moving targets, this one is passed 1.5 instead of 3.0 and
            // is removed after 4.0 instead of 6.0.
            StartMoveToAnimation(movingTarget3, new Vector2(100, 400) / _scale, 1.5f, 1.0f);
            RemoveAfter(movingTarget3, 4.0f);
            // This wave asks CreateFlyByTargets for five fly-by targets, where the earlier waves
            // asked for three.
            List<ThrowingStarTarget> flyByTargets3 = CreateFlyByTargets(5, 0.0f);

            yield return BasicOps.WaitUntil(delegate(float f)
            {
                // As in the earlier waves, the fly-by list counts only after the three other
                // targets report true, and that ends Level02.
                if (IsTargetHit(target1, target2, movingTarget3))
                    return IsTargetHit(flyByTargets3);
                else
                    return false;
            });
        }
        #endregion
    }
}
