/*
 * Describes a fish kind: type name, its Type, and a factory that builds a Fish from a
 * FishFeederScreen.
 */
using System;

namespace Taptitude.Screens
{
    public struct FishData
    {
        public string TypeName;
        public Type Type;
        public Func<FishFeederScreen, Fish> Creator;
    }
}
