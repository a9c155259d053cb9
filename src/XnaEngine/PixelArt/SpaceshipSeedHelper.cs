/*
 * Static operations on SpaceshipSeed values, all sharing one Random instance: shape distance,
 * getting and setting the four hue bytes, copying, randomizing and evolution. EvolveSeed moves a
 * seed one step toward a target. It flips at most one colour bit and, when the styles match, at
 * most one shape bit; when they differ, the shape may instead be converted into the target's
 * style. The getEvolutionIndex helpers visit the 32 bit positions in random order without repeats
 * and return the first one that moves toward the target.
 */
using System;

namespace XNAEngine.PixelArt
{
    public class SpaceshipSeedHelper
    {
        #region Class Members
        private static Random rng = new Random();
        public static Random RandomNumberGenerator { get { return rng; } }
        #endregion

        #region Class Functions
        /// <summary>
        /// Counts differing shape bits and doubles the count when the styles differ: 1010 and 0110
        /// in binary give 2, or 4 across styles. Class and Color are ignored.
        /// </summary>
        public static int Difference(SpaceshipSeed seed1, SpaceshipSeed seed2)
        {
            int diff = 0;

            uint temp = 1;
            for (int i = 0; i < 32; i++)
            {
                if ((seed1.Shape & temp) != (seed2.Shape & temp))
                {
                    diff++;
                }
                temp <<= 1;
            }
            if (seed1.Style != seed2.Style)
            {
                diff *= 2;
            }

            return diff;
        }

        /// <summary>
        /// Each setter clears its byte with a mask and ORs in the hue, which is expected in 0–255
        /// because it is not masked first.
        /// </summary>
        public static void SetCockpitColor(SpaceshipSeed seed, int hue)
        {
            seed.Color = (seed.Color & 0xFFFFFF00u) | ((uint)hue);
        }

        public static int GetCockpitColor(SpaceshipSeed seed)
        {
            return (int)(seed.Color & 0x000000FF);
        }

        /// <summary>
        /// Back hue, bits 8–15, which PixelSpaceship uses for hull rows below 6.
        /// </summary>
        public static void SetBackColor(SpaceshipSeed seed, int hue)
        {
            uint hue2 = (uint)(hue << 8);
            seed.Color = (seed.Color & 0xFFFF00FFu) | hue2;
        }

        public static int GetBackColor(SpaceshipSeed seed)
        {
            return (int)((seed.Color & 0x0000FF00u) >> 8);
        }

        /// <summary>
        /// Middle hue, bits 16–23, used for hull rows 6 to 8.
        /// </summary>
        public static void SetMidColor(SpaceshipSeed seed, int hue)
        {
            uint hue2 = (uint)(hue << 16);
            seed.Color = (seed.Color & 0xFF00FFFFu) | hue2;
        }

        public static int GetMidColor(SpaceshipSeed seed)
        {
            return (int)((seed.Color & 0x00FF0000u) >> 16);
        }

        /// <summary>
        /// Front hue, the top byte, used for hull rows from 9 up.
        /// </summary>
        public static void SetFrontColor(SpaceshipSeed seed, int hue)
        {
            uint hue2 = (uint)(hue << 24);
            seed.Color = (seed.Color & 0x00FFFFFFu) | hue2;
        }

        public static int GetFrontColor(SpaceshipSeed seed)
        {
            return (int)((seed.Color & 0xFF000000u) >> 24);
        }

        /// <summary>
        /// Field-by-field copy; Style is an immutable string, so sharing its reference keeps the
        /// copy independent.
        /// </summary>
        public static SpaceshipSeed Copy(SpaceshipSeed seed)
        {
            return new SpaceshipSeed { Color = seed.Color, Shape = seed.Shape, Style = seed.Style, Class = seed.Class };
        }
        
        /// <summary>
        /// Replaces Shape, Color and Style with random values and leaves Class unchanged.
        /// </summary>
        public static void RandomizeSeed(SpaceshipSeed seed)
        {
            seed.Shape = MathUtils.RandomUInt(SpaceshipSeedHelper.RandomNumberGenerator);
            seed.Color = MathUtils.RandomUInt(SpaceshipSeedHelper.RandomNumberGenerator);

            int num = SpaceshipSeedHelper.RandomNumberGenerator.Next(StyleManager.StyleNames.Length);
            seed.Style = StyleManager.StyleNames[num];
        }

        /// <summary>
        /// The random target keeps the default class Normal, so only Normal seeds pass EvolveSeed's
        /// class check; with probability 1, the roll never blocks the step.
        /// </summary>
        public static void MutateSeed(SpaceshipSeed seed)
        {
            SpaceshipSeed mutatedSeed = new SpaceshipSeed();
            SpaceshipSeedHelper.RandomizeSeed(mutatedSeed);

            EvolveSeed(seed, mutatedSeed, 1.0f);
        }

        /// <summary>
        /// Returns false when the classes differ or the first roll fails; a null probability skips
        /// every roll. The colour then steps through the private overload, which rolls again.
        /// Same-style shapes step one bit toward the target. Otherwise the original shape is
        /// converted into the target style, and a differing bit decides whether the original style
        /// is kept with that cell flipped, or the converted shape is adopted with that bit flipped.
        /// With no differing bit, the converted shape and target style are adopted outright.
        /// </summary>
        public static bool EvolveSeed(SpaceshipSeed originalSeed, SpaceshipSeed targetSeed, float? probability)
        {
            bool anychangemade = false;

            if (originalSeed.Class != targetSeed.Class)
            {
                return false;
            }

            if (probability.HasValue && SpaceshipSeedHelper.rng.NextDouble() > probability.Value)
            {
                return false;
            }

            uint? newColor = SpaceshipSeedHelper.EvolveSeed(originalSeed.Color, targetSeed.Color, probability);
            if (newColor.HasValue)
            {
                originalSeed.Color = newColor.Value;
                anychangemade = true;
            }

            if (originalSeed.Style == targetSeed.Style)
            {
                uint? newShape = SpaceshipSeedHelper.EvolveSeed(originalSeed.Shape, targetSeed.Shape, probability);
                if (newShape.HasValue)
                {
                    originalSeed.Shape = newShape.Value;
                    anychangemade = true;
                }
            }
            else
            {
                SpaceshipStyle targetSpaceshipStyle = StyleManager.GetStyle(targetSeed.Style, targetSeed.Class);
                SpaceshipStyle originalSpaceshipStyle = StyleManager.GetStyle(originalSeed.Style, originalSeed.Class);
                uint? convertedShape = targetSpaceshipStyle.ConvertSeed(originalSpaceshipStyle, originalSeed.Shape);
                if (convertedShape.HasValue)
                {
                    int? evoIndex = SpaceshipSeedHelper.getEvolutionIndex(convertedShape.Value, targetSeed.Shape);
                    if (evoIndex.HasValue)
                    {
                        // The differing bit is mapped to a cell through the target style and then
                        // to an index in the original style; a null coordinate leaves the shape
                        // unchanged.
                        SpaceshipStyle.Coordinates coord = targetSpaceshipStyle.getCoordinatesFor(evoIndex.Value);
                        if (coord != null)
                        {
                            int? evoIndex2 = originalSpaceshipStyle.getIndexFor(coord);
                            if (evoIndex2.HasValue)
                            {
                                uint temp = 1U << evoIndex2.Value;
                                originalSeed.Shape = originalSeed.Shape ^ temp;
                                anychangemade = true;
                            }
                            else
                            {
                                //swap the other value
                                uint temp = 1U << evoIndex.Value;
                                originalSeed.Shape = convertedShape.Value ^ temp;
                                originalSeed.Style = targetSeed.Style;
                                anychangemade = true;
                            }
                        }
                    }
                    else
                    {
                        originalSeed.Shape = convertedShape.Value;
                        originalSeed.Style = targetSeed.Style;
                        anychangemade = true;
                    }
                }
                else
                {
                    // When conversion fails, the cross-style search picks one bit of the original
                    // shape to flip, and the style is kept.
                    int? evoIndex = SpaceshipSeedHelper.getEvolutionIndex(originalSeed.Shape, originalSpaceshipStyle, targetSeed.Shape, targetSpaceshipStyle);
                    if (evoIndex.HasValue)
                    {
                        uint temp = 1U << evoIndex.Value;
                        originalSeed.Shape = originalSeed.Shape ^ temp;
                        anychangemade = true;
                    }
                }
            }

            return anychangemade;
        }

        /// <summary>
        /// Walks bit indexes in random order and returns the first whose cell would move toward the
        /// target. That is a set bit on a cell the target style has EMPTY, a clear bit on a target
        /// SOLID cell, or a bit that disagrees with the target's bit for the same cell. Indexes
        /// without a coordinate are skipped, and null means none qualify.
        /// </summary>
        private static int? getEvolutionIndex(uint initialSeed, SpaceshipStyle initialStyle, uint targetSeed, SpaceshipStyle targetStyle)
        {
            if (initialStyle == targetStyle)
            {
                return getEvolutionIndex(initialSeed, targetSeed);
            }
            else
            {
                int num = 0;
                //Stop when we find something to change!
                uint excluded = 0;
                for (; num < 32; num++)
                {
                    // Picks the randomIndex-th index not yet excluded: with bits 0 and 2 excluded
                    // and randomIndex 1, the walk skips 0, counts 1, skips 2 and stops at 3.
                    int randomIndex = SpaceshipSeedHelper.rng.Next(32 - num);
                    uint temp = 0;
                    int diffIndex = -1;
                    int countTrue = -1;
                    while (countTrue < randomIndex)
                    {
                        diffIndex++;
                        if ((excluded & (1 << diffIndex)) == 0)
                        {
                            countTrue++;
                        }
                    }
                    temp = 1U << diffIndex;

                    SpaceshipStyle.Coordinates coord = initialStyle.getCoordinatesFor(diffIndex);
                    if (coord != null)
                    {
                        if (((initialSeed & temp) != 0) && (targetStyle.getCellType(coord) == SpaceshipStyle.CellType.EMPTY))
                        {
                            return diffIndex;
                        }
                        else if (((initialSeed & temp) == 0) && (targetStyle.getCellType(coord) == SpaceshipStyle.CellType.SOLID))
                        {
                            return diffIndex;
                        }
                        else
                        {
                            int? targetIndex = targetStyle.getIndexFor(coord);
                            if (targetIndex.HasValue)
                            {
                                if (((initialSeed & temp) == 0) && ((targetSeed & (1U << targetIndex.Value)) != 0))
                                {
                                    return diffIndex;
                                }
                                else if (((initialSeed & temp) != 0) && ((targetSeed & (1U << targetIndex.Value)) == 0))
                                {
                                    return diffIndex;
                                }
                            }
                        }
                    }

                    //Move on to the next!
                    excluded |= temp;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries each of the 32 indexes once in random order and returns the first where the values
        /// differ, so each differing bit is equally likely; returns null when the values are equal.
        /// </summary>
        private static int? getEvolutionIndex(uint initialSeed, uint targetSeed)
        {
            int num = 0;
            //Stop when we find something to change!
            uint excluded = 0;
            for (; num < 32; num++)
            {
                int randomIndex = SpaceshipSeedHelper.rng.Next(32 - num);
                uint temp;
                int diffIndex = -1;
                int countTrue = -1;
                while (countTrue < randomIndex)
                {
                    diffIndex++;
                    if ((excluded & (1 << diffIndex)) == 0)
                    {
                        countTrue++;
                    }
                }
                temp = 1U << diffIndex;

                if ((initialSeed & temp) != (targetSeed & temp))
                {
                    return diffIndex;
                }

                //Move on to the next!
                excluded |= temp;
            }

            return null;
        }

        /// <summary>
        /// Returns null only when the roll fails. Otherwise it flips one differing bit, e.g. 0101
        /// toward 0001 flips bit 2 to give 0001, or returns initialSeed unchanged when the two
        /// values are equal.
        /// </summary>
        private static uint? EvolveSeed(uint initialSeed, uint targetSeed, float? probability)
        {
            if (probability.HasValue && SpaceshipSeedHelper.rng.NextDouble() > probability.Value)
            {
                return null;
            }

            int? anywayin = getEvolutionIndex(initialSeed, targetSeed);
            if (anywayin.HasValue)
            {
                uint temp = 1U << anywayin.Value;
                return (initialSeed ^ temp);
            }

            return initialSeed;
        }
        #endregion
    }
}
