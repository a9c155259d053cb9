/*
 * Four stage scripts are written as iterators that yield IOperation steps, so each method's setup
 * code runs lazily, a piece at a time, as whatever consumes the sequence advances past each
 * yielded operation. Every stage builds beams and targets in pixel coordinates divided by _scale
 * to get world units, sets the _velranex position against its floor, and yields fly-in,
 * spawn-stream and wait operations. Objects created before a yield exist from that point on, while
 * movement started with the Start...Animation calls is not yielded, so the script carries on while
 * it plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Box2D.XNA;

using MiveNix;
using MiveNix.Entities;
using MiveNix.Screens;
using MiveNix.Audio;


using Taptitude.Entities;

namespace Taptitude.Screens
{
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        /// <summary>
        /// A floor and two full-height walls enclose the field, then six rounds each play one spawn
        /// stream and raise two converging lines of targets that must be hit before the next round.
        /// </summary>
        IEnumerable<IOperation> _1up()
        {
            var floor = CreateBeam(480f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240f, 790f) / _scale;

            // The offset is the radius plus 10 px, which is half of the 20 px floor height, so
            // _velranex rests on the floor's top face.
            _velranex.Position = floor.Position + new Vector2(0f, -_velranex.Radius - 10f / _scale);

            var leftWall = CreateBeam(20f / _scale, 800f / _scale, ThrowingStarBeamType.Wood);
            leftWall.Position = new Vector2(10f, 400f) / _scale;

            var rightWall = CreateBeam(20f / _scale, 800f / _scale, ThrowingStarBeamType.Wood);
            rightWall.Position = new Vector2(470f, 400f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { floor, leftWall, rightWall }, true));

            var targets = new List<ThrowingStarTarget>();

            // These are pixel coordinates; each round shifts them and divides by _scale.
            Vector2 firstPlayerPosition = new Vector2(430f, 750f);
            Vector2 firstTarget = new Vector2(50f, 750f);

            for (int i = 0; i < 6; i++)
            {
                yield return BasicOps.SubSequence(
                    SpawnStream(
                        "CCC TTT BBB ttt CCC BBB TtTtTtTt CCC TTT BBB ttt CCC BBB",
                        0.1f,
                        400f / _scale,
                        new Vector2(-20f, 150f) / _scale,
                        new Vector2(500f, 150f) / _scale
                    )
                );

                // The list is reused across rounds; the previous round's wait has already finished
                // before it is cleared.
                targets.Clear();

                // For i=2 this gives (430, 550) px divided by _scale, a world-space point relative
                // to _velranex.
                Vector2 position1 = (firstPlayerPosition + new Vector2(0, -100f) * i) / _scale;
                Vector2 direction1 = position1 - _velranex.Position;

                Vector2 position2 = (firstTarget + new Vector2(0, -100f) * i) / _scale;
                Vector2 direction2 = position2 - _velranex.Position;

                // The target count per line is the distance in units of 100 px minus one, but at
                // least 1. For example, 450 px gives 3.5, so j runs 0 to 3 and places four pairs.
                // Only direction1's length is measured, so both lines share this count.
                float spaceNeeded1 = Math.Max(1f, direction1.Length() / (100f / _scale) - 1);
                direction1.Normalize();

                // After normalizing, each step of j moves one world unit back from the anchor
                // toward _velranex.
                direction2.Normalize();

                for (int j = 0; j < spaceNeeded1; j++)
                {
                    targets.Add(CreateTarget(true));
                    targets[targets.Count - 1].Position = position1 - direction1 * j;

                    targets.Add(CreateTarget(true));
                    targets[targets.Count - 1].Position = position2 - direction2 * j;
                }

                yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

                // The lambda captures the list itself, so it checks exactly the targets added this
                // round.
                yield return BasicOps.WaitUntil(f => IsTargetHit(targets));
            }
        }

        /// <summary>
        /// A narrow 100 px floor with no walls; five horizontal streams run one after another, then
        /// three vertical streams run together.
        /// </summary>
        IEnumerable<IOperation> _2up()
        {
            var floor = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240f, 790f) / _scale;

            // Unlike _1up, the offset here is half the floor's own height rather than a fixed 10
            // px.
            _velranex.Position = floor.Position + new Vector2(0f, -_velranex.Radius - floor.Height / 2f);

            yield return BasicOps.Wait(1f);

            // Start and end points sit just outside the 480 px width, and successive streams
            // alternate direction, stepping 50 px lower each time.
            yield return BasicOps.SubSequence(
                SpawnStream(
                    "CttttC",
                    0.2f,
                    200f / _scale,
                    new Vector2(-20f, 150f) / _scale,
                    new Vector2(500f, 150f) / _scale
                )
            );

            yield return BasicOps.SubSequence(
                SpawnStream(
                    "BtTTtB",
                    0.2f,
                    200f / _scale,
                    new Vector2(500f, 200f) / _scale,
                    new Vector2(-20f, 200f) / _scale
                )
            );

            yield return BasicOps.SubSequence(
                SpawnStream(
                    "BCCCCB",
                    0.2f,
                    200f / _scale,
                    new Vector2(-20f, 250f) / _scale,
                    new Vector2(500f, 250f) / _scale
                )
            );

            yield return BasicOps.SubSequence(
                SpawnStream(
                    "TTTTTT",
                    0.2f,
                    200f / _scale,
                    new Vector2(500f, 300f) / _scale,
                    new Vector2(-20f, 300f) / _scale
                )
            );

            yield return BasicOps.SubSequence(
                SpawnStream(
                    "CCBBCC",
                    0.2f,
                    200f / _scale,
                    new Vector2(-20f, 350f) / _scale,
                    new Vector2(500f, 350f) / _scale
                )
            );

            // The three streams run at once. The third uses four points, tracing a U down x=150 to
            // y=600, across to x=330 and back up.
            yield return BasicOps.Parallel(new IOperation[]
            {
                BasicOps.SubSequence(
                    SpawnStream(
                        "CCC TTT BBB ttt CCC BBB TtTtTtTtTtTt CCC TTT BBB ttt CCC BBB",
                        0.2f,
                        400f / _scale,
                        new Vector2(100f, -20f) / _scale,
                        new Vector2(100f, 820f) / _scale
                    )
                ),

                BasicOps.SubSequence(
                    SpawnStream(
                        "TtTtTtTtTtTt B CCC  B B B  CCC B TtTtTtTtTtTt",
                        0.2f,
                        400f / _scale,
                        new Vector2(380f, -20f) / _scale,
                        new Vector2(380f, 820f) / _scale
                    )
                ),

                BasicOps.SubSequence(
                    SpawnStream(
                        "TtTtTtTtTtTt C T C T C T C T C T C TtTtTtTtTtTt",
                        0.2f,
                        400f / _scale,
                        new Vector2(150f, -20f) / _scale,
                        new Vector2(150f, 600f) / _scale,
                        new Vector2(330f, 600f) / _scale,
                        new Vector2(330f, -20f) / _scale
                    )
                )
            });
        }

        /// <summary>
        /// Two metal beams slide past each other while a timer loot crosses the top; once both
        /// targets are hit, a centre beam turns and a second pair of targets appears.
        /// </summary>
        IEnumerable<IOperation> _3up()
        {
            var floor = CreateBeam(480f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240f, 790f) / _scale;

            _velranex.Position = floor.Position + new Vector2(0f, -_velranex.Radius - floor.Height / 2f);

            var beam = CreateBeam(120f / _scale, 20f / _scale, ThrowingStarBeamType.Metal);
            beam.Position = new Vector2(80f, 200f) / _scale;

            var beam2 = CreateBeam(120f / _scale, 20f / _scale, ThrowingStarBeamType.Metal);
            beam2.Position = new Vector2(400f, 600f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { floor, beam, beam2 }, true));

            // These moves start only after the fly-in has completed, and because they are not
            // yielded, the script proceeds to create targets while the beams travel.
            StartMoveToAnimation(beam, new Vector2(400f, 200f) / _scale, 3f);
            StartMoveToAnimation(beam2, new Vector2(80f, 600f) / _scale, 3f);

            ThrowingStarTarget target1 = CreateTarget(true);
            target1.Position = new Vector2(100f, 150f) / _scale;
            ThrowingStarTarget target2 = CreateTarget(true);
            target2.Position = new Vector2(380f, 150f) / _scale;

            // The loot enters at x=-10 px and is sent to x=490 px over 2f.
            var horizontal = CreateTimerLoot();
            horizontal.Position = new Vector2(-10f, 150f) / _scale;
            StartMoveToAnimation(
                horizontal,
                new Vector2(490f, 150f) / _scale,
                2f
            );
            // Removal is scheduled separately from the 2f move, at 10f.
            RemoveAfter(horizontal, 10f);

            // A fresh array is built on each check; the wait ends when IsTargetHit reports true
            // for the pair.
            yield return BasicOps.WaitUntil(f => IsTargetHit(new ThrowingStarTarget[] { target1, target2 }));

            var horizontalBeam = CreateBeam(160f / _scale, 20f / _scale, ThrowingStarBeamType.Metal);
            horizontalBeam.Position = new Vector2(240f, 400f) / _scale;

            // A single object is flown in and yielded directly instead of through Parallel.
            yield return FlyInOutObject(horizontalBeam, true);

            // The target angle is Pi, a half turn, reached over 4f.
            StartRotateToAnimation(horizontalBeam, MathHelper.Pi, 4f);

            // The new targets reuse the first pair's positions and are placed without a fly-in.
            ThrowingStarTarget target3 = CreateTarget(true);
            target3.Position = new Vector2(100f, 150f) / _scale;
            ThrowingStarTarget target4 = CreateTarget(true);
            target4.Position = new Vector2(380f, 150f) / _scale;

            yield return BasicOps.WaitUntil(f => IsTargetHit(new ThrowingStarTarget[] { target3, target4 }));
        }

        /// <summary>
        /// Three rounds of two targets appear at the same side positions; ramps and side beams are
        /// added before the second round, and in the third round the targets rise while waiting.
        /// </summary>
        IEnumerable<IOperation> _4up()
        {
            var floor = CreateBeam(480f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            floor.Position = new Vector2(240f, 790f) / _scale;

            _velranex.Position = floor.Position + new Vector2(0f, -_velranex.Radius - 10f / _scale);

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { floor }, true));

            var targets = new List<ThrowingStarTarget>();

            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(50f, 500f) / _scale;
            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(430f, 500f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

            yield return BasicOps.WaitUntil(f => IsTargetHit(targets));

            var leftRamp = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Metal);
            leftRamp.Position = new Vector2(195f, 200f) / _scale;
            // The right ramp's angle 2.8274336 equals Pi minus 0.31415927, so the two ramps mirror
            // each other about the vertical centre line.
            leftRamp.Rotation = 0.31415927f;

            var rightRamp = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Metal);
            rightRamp.Position = new Vector2(285f, 200f) / _scale;
            rightRamp.Rotation = 2.8274336f;

            var leftBeam = CreateBeam(150f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            leftBeam.Position = new Vector2(75f, 600f) / _scale;

            var rightBeam = CreateBeam(150f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            rightBeam.Position = new Vector2(405f, 600f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(new Entity[] { leftRamp, rightRamp, leftBeam, rightBeam }, true));

            // Clearing only empties the list; the earlier target objects are not removed here.
            targets.Clear();

            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(50f, 500f) / _scale;
            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(430f, 500f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

            yield return BasicOps.WaitUntil(f => IsTargetHit(targets));

            targets.Clear();

            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(50f, 500f) / _scale;
            targets.Add(CreateTarget(true));
            targets[targets.Count - 1].Position = new Vector2(430f, 500f) / _scale;

            yield return BasicOps.Parallel(FlyInOutObjects(targets.ToArray(), true));

            // Indexes 0 and 1 are the two targets added just above. Each moves 150 px up from its
            // current position, because subtracting from y moves toward the top of the screen.
            StartMoveToAnimation(
                targets[0],
                targets[0].Position - new Vector2(0f, 150f) / _scale,
                3f
            );

            StartMoveToAnimation(
                targets[1],
                targets[1].Position - new Vector2(0f, 150f) / _scale,
                3f
            );

            // The wait overlaps the 3f rise, so targets can be hit while still moving.
            yield return BasicOps.WaitUntil(f => IsTargetHit(targets));
        }
    }
}
