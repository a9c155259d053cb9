using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MiveNix;
using MiveNix.Entities;
using MiveNix.Animation;

namespace Taptitude.Screens
{
    public partial class ThrowingStarScreen : TaptitudeGameScreen, IVelranexScreen
    {
        IEnumerable<IOperation> level1()
        {
            // Sizes and positions are given in screen units and divided by _scale, the same way
            // every level does it, so layouts keep their shape at any scale.
            var firstBeam = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            firstBeam.Position = new Vector2(240, 790) / _scale;
            // Sits the ball on top of the beam by lifting it from the beam's centre by its own
            // radius plus half the beam height. This relies on Position being the centre of both
            // entities.
            _velranex.Position = firstBeam.Position + new Vector2(0, -_velranex.Radius - firstBeam.Height / 2);

            // Gives a one-second pause after setup before the first item appears.
            yield return BasicOps.Wait(1f);
            // Each SubSequence is yielded in turn, so the next stream starts only when this one
            // has fully finished.
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(-20,600) / _scale
                    , new Vector2(500,600) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(500,400) / _scale
                    , new Vector2(-20,400) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(-20,200) / _scale
                    , new Vector2(500,200) / _scale
                    ));
            // The waypoints spiral inward, with each leg shorter than the one before. This stream
            // is faster and more tightly spaced (0.15 s) than the earlier ones.
            yield return BasicOps.SubSequence(SpawnStream(
                "TTT ttt TTT ttt BBB ttt TTT ttt TTT CCC TTT CCC TTT"
                    + " B  B  B  B  B  B  B CCCCCCCCC"
                    + " TTTTTTTTttTTTTtttTTTTttttttTTTTTTT"
                    + " ttt TTT ttt BBB ttt TTT ttt TTT CCC TTT CCC TTT"
                    + " B  B  B  B  B  B  B CCCCCCCCC"
                    + " TTTTTTTTttTTTTtttTTTTttttttTTTT"
                    , 0.15f
                    , 350f / _scale
                    , new Vector2(-20,200) / _scale
                    , new Vector2(430,200) / _scale
                    , new Vector2(430,600) / _scale
                    , new Vector2(50,600) / _scale
                    , new Vector2(50,300) / _scale
                    , new Vector2(330,300) / _scale
                    , new Vector2(330,500) / _scale
                    , new Vector2(150,500) / _scale
                    , new Vector2(150,400) / _scale
                    , new Vector2(230,400) / _scale
                    ));
        }

        IEnumerable<IOperation> level2()
        {
            var firstBeam = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            firstBeam.Position = new Vector2(240, 790) / _scale;
            _velranex.Position = firstBeam.Position + new Vector2(0, -_velranex.Radius - firstBeam.Height / 2);

            yield return BasicOps.Wait(1f);
            // A start point of x=-20 or 500 puts the item just outside the 0–480 range used by the
            // other coordinates, so items enter and leave from beyond the edges.
            yield return BasicOps.SubSequence(SpawnStream(
                "CttttC"
                    , 0.2f 
                    , 200f / _scale
                    , new Vector2(-20,150) / _scale
                    , new Vector2(500,150) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "BtTTtB"
                    , 0.2f 
                    , 200f / _scale
                    , new Vector2(500,200) / _scale
                    , new Vector2(-20,200) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "BCCCCB"
                    , 0.2f 
                    , 200f / _scale
                    , new Vector2(-20,250) / _scale
                    , new Vector2(500,250) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "TTTTTT"
                    , 0.2f 
                    , 200f / _scale
                    , new Vector2(500,300) / _scale
                    , new Vector2(-20,300) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "CCBBCC"
                    , 0.2f 
                    , 200f / _scale
                    , new Vector2(-20, 350) / _scale
                    , new Vector2(500, 350) / _scale
                    ));
            // The three streams run at the same time. Two run straight top-to-bottom at x=100 and
            // x=380. The third goes down at x=150, across at y=600, and back up at x=330.
            yield return BasicOps.Parallel(new IOperation[] { 
                BasicOps.SubSequence(SpawnStream(
                    "CCC TTT BBB ttt CCC BBB"
                        + " TtTtTtTtTtTt CCC TTT BBB ttt CCC BBB"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(100, -20) / _scale
                        , new Vector2(100, 820) / _scale
                        )),
                BasicOps.SubSequence(SpawnStream(
                    "TtTtTtTtTtTt B CCC  B B B  CCC B"
                        + " TtTtTtTtTtTt"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(380, -20) / _scale
                        , new Vector2(380, 820) / _scale
                        )),
                BasicOps.SubSequence(SpawnStream(
                    "TtTtTtTtTtTt C T C T C T C T C T C"
                        + " TtTtTtTtTtTt"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(150, -20) / _scale
                        , new Vector2(150, 600) / _scale
                        , new Vector2(330, 600) / _scale
                        , new Vector2(330, -20) / _scale
                        ))
            });
        }

        /// <summary>
        /// Uses the same setup and streams as level1.
        /// </summary>
        IEnumerable<IOperation> level1Repeat()
        {
            var firstBeam = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            firstBeam.Position = new Vector2(240, 790) / _scale;
            _velranex.Position = firstBeam.Position + new Vector2(0, -_velranex.Radius - firstBeam.Height / 2);

            yield return BasicOps.Wait(1f);
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(-20,600) / _scale
                    , new Vector2(500,600) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(500,400) / _scale
                    , new Vector2(-20,400) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "T t T t T t T t T t T t T t TTTTTttttTTTTTtttt B B B B B CCCCC B B B B B"
                    , 0.2f 
                    , 250f / _scale
                    , new Vector2(-20,200) / _scale
                    , new Vector2(500,200) / _scale
                    ));
            yield return BasicOps.SubSequence(SpawnStream(
                "TTT ttt TTT ttt BBB ttt TTT ttt TTT CCC TTT CCC TTT"
                    + " B  B  B  B  B  B  B CCCCCCCCC"
                    + " TTTTTTTTttTTTTtttTTTTttttttTTTTTTT"
                    + " ttt TTT ttt BBB ttt TTT ttt TTT CCC TTT CCC TTT"
                    + " B  B  B  B  B  B  B CCCCCCCCC"
                    + " TTTTTTTTttTTTTtttTTTTttttttTTTT"
                    , 0.15f
                    , 350f / _scale
                    , new Vector2(-20,200) / _scale
                    , new Vector2(430,200) / _scale
                    , new Vector2(430,600) / _scale
                    , new Vector2(50,600) / _scale
                    , new Vector2(50,300) / _scale
                    , new Vector2(330,300) / _scale
                    , new Vector2(330,500) / _scale
                    , new Vector2(150,500) / _scale
                    , new Vector2(150,400) / _scale
                    , new Vector2(230,400) / _scale
                    ));
        }

        IEnumerable<IOperation> level3()
        {
            var firstBeam = CreateBeam(100f / _scale, 20f / _scale, ThrowingStarBeamType.Wood);
            firstBeam.Position = new Vector2(240, 790) / _scale;
            _velranex.Position = firstBeam.Position + new Vector2(0, -_velranex.Radius - firstBeam.Height / 2);

            // The black hole sits at x=240 in the middle of the field, which is the starting
            // beam's x, so it lies between the ball and the streams.
            var blackHole = CreateBlackHole(40f / _scale);
            blackHole.Position = new Vector2(240, 450) / _scale;

            yield return BasicOps.Wait(1f);
            yield return BasicOps.Parallel(new IOperation[] {
                BasicOps.SubSequence(SpawnStream(
                    "CCC TTT BBB ttt CCC BBB"
                        + " TtTtTtTtTtTt CCC TTT BBB ttt CCC BBB"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(100, -20) / _scale
                        , new Vector2(100, 820) / _scale
                        )),
                BasicOps.SubSequence(SpawnStream(
                    "TtTtTtTtTtTt B CCC  B B B  CCC B"
                        + " TtTtTtTtTtTt"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(380, -20) / _scale
                        , new Vector2(380, 820) / _scale
                        )),
                BasicOps.SubSequence(SpawnStream(
                    "TtTtTtTtTtTt C T C T C T C T C T C"
                        + " TtTtTtTtTtTt"
                        , 0.2f
                        , 400f / _scale
                        , new Vector2(150, -20) / _scale
                        , new Vector2(150, 600) / _scale
                        , new Vector2(330, 600) / _scale
                        , new Vector2(330, -20) / _scale
                        ))
            });
        }

        /// <summary>
        /// Yields one spawn-and-wait step per character of def, in order, then a final wait. When
        /// this is wrapped in SubSequence, whatever comes next starts only after the last item is
        /// expected to be done.
        /// </summary>
#if REPEAT_OF_ThrowingStarScreen
        IEnumerable<IOperation> SpawnStream(string def, float delay, float speed, params Vector2[] waypoints) 
        {
            foreach (var c in def)
            {
                var spawn = SpawnEntity( c );
                // SpawnEntity may return null for a character; only non-null spawns are moved
                // along the path.
                if ( spawn != null )
                {
                    // The movement is started with ExecuteSequence rather than yielded. It runs
                    // alongside this loop, so the next item spawns after one delay instead of
                    // after the previous item finishes its path.
                    ExecuteSequence( FollowWaypoints( spawn, speed, waypoints, true ) );
                }
                // This wait runs for every character, including those for which SpawnEntity
                // returns null (such as spaces). Each space therefore leaves a gap of one delay
                // between items on the path.
                yield return BasicOps.Wait( delay );
            }
            // The stream ends only once its last item has reached the end of the path. The loop
            // has already waited one delay after that item, so that delay is subtracted from the
            // travel time. Example: a two-point path from x=-20 to x=500 is 520 units long; at
            // speed 200 it takes 2.6 s, so this waits 2.4 s. Both values are divided by _scale, so
            // the scale cancels out. Max clamps the wait to zero when the path is shorter than one
            // delay's worth of travel.
            yield return BasicOps.Wait( Math.Max( 0f, PathLength( waypoints ) / speed - delay ) );
        }
#endif
    }
}
