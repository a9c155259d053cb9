/*
 * A named fish event with its frame and a time span.
 */
using System;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public struct FishEvent
    {
        public Frame Frame;
        public String Name;
        public TimeSpan Time;
    }
}
