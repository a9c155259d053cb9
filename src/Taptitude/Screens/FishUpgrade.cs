/*
 * A fish upgrade option: texture path, name, nullable experience and age values, price, downgrade
 * flag, description lines, and a factory that builds the resulting Fish from a FishFeederScreen.
 */
using System;
using System.Collections.Generic;

namespace Taptitude.Screens
{
    public struct FishUpgrade
    {
        public String TexturePath;
        public String Name;
        public Int32? Experience;
        public TimeSpan? Age;
        public Int32 Price;
        public Boolean IsDowngrade;
        public Func<FishFeederScreen, Fish> Create;
        public IEnumerable<string> Description;
    }
}
