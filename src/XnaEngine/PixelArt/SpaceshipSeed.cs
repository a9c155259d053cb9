/*
 * Holds what a generated ship depends on: a style name, a size class, 32 shape bits and a colour
 * word; Equals compares all four, and Copy delegates to SpaceshipSeedHelper.
 */
using System;

namespace XNAEngine.PixelArt
{
    public class SpaceshipSeed
    {
        #region Nested Enums
        public enum SeedClass { Normal, Mini };
        #endregion

        #region Instance Members
        public string Style;
        public SeedClass Class;
        /// <summary>
        /// Color packs four hues, from low byte to high: cockpit, back, middle and front, as
        /// SpaceshipSeedHelper and PixelSpaceship read them.
        /// </summary>
        public uint Shape, Color;
        #endregion

        #region Constructor(s)
        public SpaceshipSeed()
        {   
        }
        #endregion

        #region Instance Functions
        public SpaceshipSeed Copy()
        {
            return SpaceshipSeedHelper.Copy(this);
        }

        public override bool Equals(object obj)
        {
            if (obj is SpaceshipSeed)
            {
                SpaceshipSeed seed = (SpaceshipSeed)obj;
                if (Style.Equals(seed.Style) && Class == seed.Class && Shape == seed.Shape && Color == seed.Color)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion
    }
}
