/*
 * A fish status entry: a frame, a name and lines of description text.
 */
using System.Collections.Generic;
using MiveNix.Graphics;

namespace Taptitude.Screens
{
    public struct FishStatus
    {
        public Frame Frame;
        public string Name;
        public IEnumerable<string> Description;
    }
}
