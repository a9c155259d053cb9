/*
 * A simulated fish event: fish and event frames, fish and event names, and a nullable time since
 * it happened.
 */
using System;
using MiveNix.Graphics;

namespace Taptitude.Screens
{

    public struct FishSimulationEvent
    {
        public Frame FishFrame;
        public Frame EventFrame;
        public string FishName;
        public string EventName;
        public TimeSpan? TimeAgo;

    }
}
