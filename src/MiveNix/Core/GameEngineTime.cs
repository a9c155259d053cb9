/*
 * Holds the per-frame and total elapsed times passed to Update methods.
 */
using System;

namespace MiveNix.Core
{
    public class GameEngineTime
    {
        public TimeSpan ElapsedGameTime { get; set; }
        public TimeSpan TotalGameTime { get; set; }
    }
}
