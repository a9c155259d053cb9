/*
 * Builds platform sequences by wrapping or combining other PlatformSpawner instances, each
 * returning a lazy iterator. The repeater and concat spawners pass each inner call the most
 * recently yielded platform, so consecutive groups chain off one another. The moving spawner flags
 * each platform as it passes through, and the random spawner hands the whole call to one chosen
 * child.
 */
using System;
using System.Collections.Generic;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Util;
using Microsoft.Xna.Framework.Content;
using MiveNix.Graphics;
using Microsoft.Xna.Framework;

namespace Taptitude.Screens
{
    public class RepeaterSpawner : PlatformSpawner
    {
        protected PlatformSpawner _spawner;

        public RepeaterSpawner(int count, PlatformSpawner spawner)
        {
            Count = count;
            _spawner = spawner;
        }

        /// <summary>
        /// Runs the inner spawner Count times. With Count 3 and an inner spawner yielding 2
        /// platforms, 6 come out, and the second round starts from the 2nd platform. A Count of
        /// zero or less yields nothing.
        /// </summary>
        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            for (var p = 0; p < Count; p++)
            {
                foreach (var platform in _spawner.GetPlatforms(lastPlatform, content, clockManager))
                {
                    // Updated before yielding so that the next repetition's inner call, made only
                    // after this one is exhausted, receives the latest platform.
                    lastPlatform = platform;
                    yield return platform;
                }
            }
        }

        protected int Count
        {
            get;
            set;
        }
    }

    public class MovingSpawner : PlatformSpawner
    {
        protected PlatformSpawner _spawner;

        public MovingSpawner(PlatformSpawner spawner)
        {
            _spawner = spawner;
        }

        public override IEnumerable<VelranexBouncePlatform> GetPlatforms(VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            foreach (var platform in _spawner.GetPlatforms(lastPlatform, content, clockManager))
            {
                // Set as each platform passes through, so the caller never receives one still
                // unflagged.
                platform.IsMoving = true;
                yield return platform;
            }
        }
    }

    public abstract class ListSpawner : PlatformSpawner
    {
        public ListSpawner(List<PlatformSpawner> spawners)
        {
            Spawners = spawners;
        }

        public List<PlatformSpawner> Spawners
        {
            get;
            private set;
        }
    }

    public class RandomSpawner : ListSpawner
    {
        public RandomSpawner(List<PlatformSpawner> spawners)
            : base(spawners)
        {
        }

        override public IEnumerable<VelranexBouncePlatform> GetPlatforms(VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            // One child is chosen per call and its whole sequence is returned; the draw happens on
            // first iteration rather than when GetPlatforms is called.
            int index = MathUtil.RandomInt(0, Spawners.Count);

            foreach (var pf in Spawners[index].GetPlatforms(lastPlatform, content, clockManager))
                yield return pf;
        }
    }

    public class ConcatSpawner : ListSpawner
    {
        public ConcatSpawner(List<PlatformSpawner> spawners)
            : base(spawners)
        {
        }

        override public IEnumerable<VelranexBouncePlatform> GetPlatforms(VelranexBouncePlatform lastPlatform, ContentManager content, ClockManager clockManager)
        {
            for (int i = 0; i < Spawners.Count; i++)
            {
                // A child that yields nothing leaves lastPlatform unchanged for the next child.
                foreach (var pf in Spawners[i].GetPlatforms(lastPlatform, content, clockManager))
                {
                    lastPlatform = pf;
                    yield return pf;
                }
            }
        }
    }
}
