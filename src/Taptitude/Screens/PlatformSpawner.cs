/*
 * Creates the platforms for each new stretch of a vertically scrolling bounce level, placing every
 * group relative to the Y position of the previous platform. Leaf spawners derived from
 * BasicPlatformSpawner only choose a platform type through GetPlatform, while the pattern spawners
 * call GetPlatform or constructors several times and lay the results out in fixed shapes. Spawners
 * can be combined with the +, % and * operators into ConcatSpawner, RandomSpawner and
 * RepeaterSpawner objects. The static ShouldSpawnDown flag is shared by every spawner and decides
 * whether new platforms go to larger or smaller Y. All GetPlatforms methods are iterators, so
 * platforms are created and placed only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Taptitude.Sprites;
using Microsoft.Xna.Framework.Content;
using MiveNix.Animation;
using Microsoft.Xna.Framework;
using MiveNix.Util;

namespace Taptitude.Screens
{
    /// <summary>
    /// Spawner abstraction to create multiple sprites
    /// </summary>
    public abstract class PlatformSpawner
    {
        /// <summary>
        /// Range of the random vertical gap used by BasicPlatformSpawner; EdgePlatformSpawner also
        /// scales _maxSpawnDist by its separation factor.
        /// </summary>
        public const float _minSpawnDist = 75f, _maxSpawnDist = 250f;

        /// <summary>
        /// Global and mutable: when true every spawner adds its distance to lastPlatform's Y,
        /// otherwise it subtracts it, so changing it affects all later enumerations.
        /// </summary>
        public static bool ShouldSpawnDown = false;

        /// <summary>
        /// Each shown implementation reads lastPlatform.Position, so a null lastPlatform throws,
        /// but only once enumeration begins.
        /// </summary>
        public abstract IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager);

        /// <summary>
        /// Puts left before right in a two-element list and wraps it in a ConcatSpawner.
        /// </summary>
        public static ConcatSpawner operator +(PlatformSpawner left, PlatformSpawner right)
        {
            var spawners = new List<PlatformSpawner>();
            spawners.Add(left);
            spawners.Add(right);
            return new ConcatSpawner(spawners);
        }

        /// <summary>
        /// Same two-element list as +, but wrapped in a RandomSpawner.
        /// </summary>
        public static RandomSpawner operator %(PlatformSpawner left, PlatformSpawner right)
        {
            var spawners = new List<PlatformSpawner>();
            spawners.Add(left);
            spawners.Add(right);
            return new RandomSpawner(spawners);
        }

        /// <summary>
        /// Only int-on-the-left is declared, so 3 * spawner compiles and spawner * 3 does not.
        /// </summary>
        public static RepeaterSpawner operator *(int count, PlatformSpawner right)
        {
            return new RepeaterSpawner(count, right);
        }
    }

    /// <summary>
    /// Provides a base class for creating a platform spawner that has only one platform instance.
    /// </summary>
    public abstract class BasicPlatformSpawner : PlatformSpawner
    {
        /// <summary>
        /// Returns a new platform without setting its position; the caller is responsible for
        /// placing it.
        /// </summary>
        public abstract VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager);
        

        /// <summary>
        /// Yields exactly one platform. Example: last Y 1000, random distance 120, ShouldSpawnDown
        /// false, gives Y 880.
        /// </summary>
        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            float lastPlatformY = lastPlatform.Position.Y;
            VelranexBouncePlatform platform = GetPlatform(content, clockManager);
            // The width is taken before positioning because it bounds the random X range.
            BoundingRect boundingRect = platform.BoundingRectangle(1);

            var spawnDistance = MathUtil.RandomFloat(PlatformSpawner._minSpawnDist, PlatformSpawner._maxSpawnDist);

            // X is drawn between half the width and ScreenWidth minus half the width, which keeps
            // the platform on screen if Position is its centre.
            platform.Position = new Vector2(MathUtil.RandomFloat(boundingRect.Width / 2, TaptitudeConstants.ScreenWidth - boundingRect.Width / 2),
                ShouldSpawnDown ? lastPlatformY + spawnDistance : lastPlatformY - spawnDistance
            );

            yield return platform;
        }
    }


    /// <summary>
    /// This and the following BasicPlatformSpawner subclasses only choose the platform type;
    /// placement is inherited.
    /// </summary>
    public class StaticPlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new StaticPlatform(content, clockManager);
        }

    }

    public class DeathPlatformSingleSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new DeathPlatform(content, clockManager);
        }
    }

    public class SuperBouncePlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new SuperBouncePlatform(content, clockManager);
        }
    }

    public class BreakingPlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new BreakingPlatform(content, clockManager);
        }
    }

    public class DinkyPlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new DinkyPlatform(content, clockManager);
        }
    }

    public class FadeAwayPlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new FadeAwayPlatform(content, clockManager);
        }
    }

    public class FloatyBouncePlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new FloatyBouncePlatform(content, clockManager);
        }
    }

    public class DropBoostPlatformSpawner : BasicPlatformSpawner
    {
        public override VelranexBouncePlatform GetPlatform(ContentManager content, ClockManager clockManager)
        {
            return new DropBoostPlatform(content, clockManager);
        }
    }

    /// <summary>
    /// Places two platforms of the same type, one against the left edge and one against the right
    /// edge, at two successive heights.
    /// </summary>
    public class EdgePlatformSpawner : PlatformSpawner
    {
        BasicPlatformSpawner _spawner;
        float _separation;

        public EdgePlatformSpawner(BasicPlatformSpawner spawner, float separation)
        {
            _spawner = spawner;
            _separation = separation;
        }

        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            var p1 = _spawner.GetPlatform(content, clockManager);
            var p2 = _spawner.GetPlatform(content, clockManager);

            // The first gap is floored at 30 but the second is not. Example: separation 0.4 gives
            // gaps of 100 and 100; separation 0.1 gives a first gap of max(30, 25) = 30 and a
            // second gap of 25.
            float minDist = Math.Max(30f, _maxSpawnDist * _separation);
            float yPos1 = ShouldSpawnDown ? lastPlatform.Position.Y + minDist : lastPlatform.Position.Y - minDist;
            float yPos2 = ShouldSpawnDown ? yPos1 + _maxSpawnDist * _separation : yPos1 - _maxSpawnDist * _separation;

            var rect = p1.BoundingRectangle(1);
            // X is a full platform width from each side, not half, so there is an extra margin if
            // Position is the centre.
            p1.Position = new Vector2(rect.Width, yPos1);

            var rect2 = p2.BoundingRectangle(1);
            p2.Position = new Vector2(TaptitudeConstants.ScreenWidth - rect2.Width, yPos2);
            
            yield return p1;
            yield return p2;
        }
    }

    /// <summary>
    /// Pairs a death platform with a safe static platform that is always 250 beyond lastPlatform,
    /// farther than the death platform's 125 to 175.
    /// </summary>
    public class DeathPlatformSpawner : PlatformSpawner
    {


        public DeathPlatformSpawner()
        {
        }

        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            StaticPlatform safePlatform = new StaticPlatform(content, clockManager);
            var safeRect = safePlatform.BoundingRectangle(1);
            // The safe platform gets a random X of its own, so it may or may not sit directly
            // behind the death platform.
            safePlatform.Position = new Vector2(
                MathUtil.RandomFloat(
                    safeRect.Width / 2,
                    TaptitudeConstants.ScreenWidth - safeRect.Width / 2),
                ShouldSpawnDown ? lastPlatform.Position.Y + 250 : lastPlatform.Position.Y - 250);

            DeathPlatform deathPlatform = new DeathPlatform(content, clockManager);
            var deathRect = deathPlatform.BoundingRectangle(1);
            

            float spawnDistance = MathUtil.RandomFloat(125, 175);
            deathPlatform.Position = new Vector2(
                MathUtil.RandomFloat(
                    deathRect.Width / 2,
                    TaptitudeConstants.ScreenWidth - deathRect.Width / 2),
                ShouldSpawnDown ? lastPlatform.Position.Y + spawnDistance : lastPlatform.Position.Y - spawnDistance);

            // The death platform is yielded first and the farther safe platform last.
            yield return deathPlatform;
            yield return safePlatform;
        }
    }

    /// <summary>
    /// Lays a death platform between two dinky platforms in one horizontal row.
    /// </summary>
    public class DeathBridgePlatformSpawner : PlatformSpawner
    {
        public DeathBridgePlatformSpawner()  {}

        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            DinkyPlatform safePlatform1 = new DinkyPlatform(content, clockManager);
            DeathPlatform death = new DeathPlatform(content, clockManager);
            DinkyPlatform safePlatform2 = new DinkyPlatform(content, clockManager);

            var safeRect1 = safePlatform1.BoundingRectangle(1);
            float safeW2 = safeRect1.Width / 2;
            var deathRect = death.BoundingRectangle(1);
            float deathW2 = deathRect.Width / 2;
            // This is the half-width of the row plus one extra safe half-width of margin. Example:
            // safe width 60 and death width 80 give width 4*30 + 40 = 160.
            float width = safeW2 * 4 + deathW2;

            var spawnDistance = MathUtil.RandomFloat(125, 250);
            // The row centre is kept at least width from both screen edges; the Y gap is drawn
            // from 125 to 250.
            var pos = new Vector2(
                    MathUtil.RandomFloat(
                        width,
                        TaptitudeConstants.ScreenWidth - width),
                    ShouldSpawnDown ? lastPlatform.Position.Y + spawnDistance : lastPlatform.Position.Y - spawnDistance);

            // The offset is the death half-width plus a full safe width. Using the example
            // numbers, the offset is 100, so with centred positions each safe platform's inner
            // edge sits 70 from the middle and leaves a 30 gap to the death platform's edge at 40.
            // The first platform's width is used for both safe platforms because they share one
            // type.
            safePlatform1.Position = pos - new Vector2(deathW2 + safeW2 * 2, 0);
            death.Position = pos;
            safePlatform2.Position = pos + new Vector2(deathW2 + safeW2 * 2, 0);

            yield return safePlatform1;
            yield return death;
            yield return safePlatform2;
        }
    }

    /// <summary>
    /// Fills a row across the screen with copies of one platform type and leaves one random slot
    /// empty as the gap.
    /// </summary>
    public class GapSpawner : PlatformSpawner
    {
        protected BasicPlatformSpawner _spawner;

        public GapSpawner(BasicPlatformSpawner spawner)
        {
            _spawner = spawner;
        }

        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(
            VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            var platform = _spawner.GetPlatform(content, clockManager);
            var rect = platform.BoundingRectangle(1);
            float x = rect.Width / 2;
            // The row sits a fixed 250 from lastPlatform, and X is built up from 0.
            var startPos = new Vector2(0, ShouldSpawnDown ? lastPlatform.Position.Y + 250 : lastPlatform.Position.Y - 250);

            // The fraction is truncated. Example: ScreenWidth 480 and width 100 give 4 slots
            // centred at 50, 150, 250 and 350. A platform wider than the screen gives 0 slots, so
            // nothing is yielded.
            int numPlatforms = (int)(TaptitudeConstants.ScreenWidth / rect.Width);
            // If the drawn index falls outside 0 to numPlatforms - 1, no slot is skipped.
            int safePlatform = MathUtil.RandomInt(0, numPlatforms);

            for (int i = 0; i < numPlatforms; ++i)
            {
                platform.Position = startPos + new Vector2(x, 0);
                x += rect.Width;

                if (i != safePlatform)
                {
                    yield return platform;
                }

                lastPlatform = platform;
                
                // A new instance is made for every slot so each yielded platform is a separate
                // object; the instance for the skipped slot is just never yielded.
                platform = _spawner.GetPlatform(content, clockManager);
            }
        }
    }
}
