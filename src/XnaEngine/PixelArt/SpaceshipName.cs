/*
 * Encodes 32-bit seed values as short readable codes and parses them back. Each byte becomes three
 * symbols from a 32-symbol alphabet: one per nibble, each nibble carrying a parity bit, plus a
 * check symbol made from the first two. The check uses OR for shape values and XOR for colour
 * values. ConvertSeed joins the style letter, four shape triples and optionally four colour
 * triples with dashes. The string overload reverses this and rejects codes whose style, length,
 * symbols, parity or check symbols fail.
 */
using System;

namespace XNAEngine.PixelArt
{
    public class SpaceshipName
    {
        /// <summary>
        /// 32 symbols, so each one carries 5 bits; a symbol's position in the array is its value,
        /// and I, O, 0 and 1 are not in the set.
        /// </summary>
        protected static string[] characters = { "A", "B", "C", "D",
                                               "E", "F", "G", "H",
                                               "J", "K", "L", "M",
                                               "N", "P", "Q", "R",
                                               "S", "T", "U", "V",
                                               "W", "X", "Y", "Z",
                                               "2", "3", "4", "5",
                                               "6", "7", "8", "9" };

        /// <summary>
        /// Values from 32 up return null, which adds nothing when concatenated; negative values
        /// would fail on the array index.
        /// </summary>
        protected static string getChar(int num)
        {
            if (num < 32)
            {
                return characters[num];
            }
            return null;
        }

        /// <summary>
        /// Looks up a symbol's value by its first character, ignoring case, and returns null for a
        /// character outside the alphabet.
        /// </summary>
        protected static int? getInt(char chr)
        {
            chr = Char.ToUpper(chr);
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i][0] == chr)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// Example for 0x5C: nibbles 5 (0101) and 12 (1100) both have an even bit count, so parity
        /// 0 gives the 5-bit values 10 and 24, symbols L and 2. The check value is 10 | 24 = 26,
        /// symbol 4, or 10 ^ 24 = 18, symbol U, giving L24 or L2U.
        /// </summary>
        protected static string get8BitChunk(int num, bool xor)
        {
            string chunk = "";
            int numA = (num & 0xF0) >> 4;
            int numB = (num & 0x0F);
            int parityA = 0;
            int parityB = 0;

            if ((numA & 0x01) == 0x01)
            {
                parityA++;
            }
            if ((numA & 0x02) == 0x02)
            {
                parityA++;
            }
            if ((numA & 0x04) == 0x04)
            {
                parityA++;
            }
            if ((numA & 0x08) == 0x08)
            {
                parityA++;
            }

            if ((numB & 0x01) == 0x01)
            {
                parityB++;
            }
            if ((numB & 0x02) == 0x02)
            {
                parityB++;
            }
            if ((numB & 0x04) == 0x04)
            {
                parityB++;
            }
            if ((numB & 0x08) == 0x08)
            {
                parityB++;
            }

            // Shifts each nibble up one bit and puts the low bit of its set-bit count in bit 0, so
            // an odd count gives 1; & binds tighter than |, so only the parity is masked.
            numA = numA << 1 | parityA & 0x01;
            numB = numB << 1 | parityB & 0x01;

            chunk += getChar(numA);
            chunk += getChar(numB);

            if (xor)
            {
                // Both values are below 32, so the check value is too and always has a symbol.
                numA ^= numB;
            }
            else
            {
                numA |= numB;
            }

            chunk += getChar(numA);

            return chunk;
        }

        /// <summary>
        /// Reverses a triple: L24 with OR gives 10, 24 and 26; the check 10 | 24 = 26 passes, both
        /// parities match, and the result is 5 &lt;&lt; 4 | 12 = 92 (0x5C). A wrong length, unknown
        /// symbol, failed check or parity mismatch returns null.
        /// </summary>
        protected static int? get8BitChunk(string chunk, bool xor)
        {
            if (chunk.Length != 3)
            {
                return null;
            }
            int? numA = getInt(chunk[0]);
            int? numB = getInt(chunk[1]);
            int? numT = getInt(chunk[2]);

            if (!numA.HasValue || !numB.HasValue || !numT.HasValue)
            {
                return null;
            }
            else
            {
                if (xor)
                {
                    if ((numA.Value ^ numB.Value) != numT.Value)
                    {
                        return null;
                    }
                }
                else
                {
                    if ((numA.Value | numB.Value) != numT.Value)
                    {
                        return null;
                    }
                }
            }

            int parityA = 0;
            int halfA = numA.Value >> 1;
            if ((halfA & 0x01) == 0x01)
            {
                parityA++;
            }
            if ((halfA & 0x02) == 0x02)
            {
                parityA++;
            }
            if ((halfA & 0x04) == 0x04)
            {
                parityA++;
            }
            if ((halfA & 0x08) == 0x08)
            {
                parityA++;
            }
            // The stored low bit must equal the low bit of the recomputed set-bit count of the
            // upper four bits.
            if ((parityA & 0x01) != (numA.Value & 0x01))
            {
                //Parity error!
                return null;
            }

            int parityB = 0;
            int halfB = numB.Value >> 1;
            if ((halfB & 0x01) == 0x01)
            {
                parityB++;
            }
            if ((halfB & 0x02) == 0x02)
            {
                parityB++;
            }
            if ((halfB & 0x04) == 0x04)
            {
                parityB++;
            }
            if ((halfB & 0x08) == 0x08)
            {
                parityB++;
            }
            if ((parityB & 0x01) != (numB.Value & 0x01))
            {
                //Parity error!
                return null;
            }

            numA = halfA << 4 | halfB;
            return numA;
        }

        /// <summary>
        /// Writes the bytes from most to least significant, e.g. 0x5C000000 becomes
        /// L24-AAA-AAA-AAA.
        /// </summary>
        protected static string Convert(uint seed)
        {
            string result = "";
            int chunk = (int)((seed & 0xFF000000u) >> 24);
            result += get8BitChunk(chunk, false) + "-";
            chunk = (int)((seed & 0x00FF0000u) >> 16);
            result += get8BitChunk(chunk, false) + "-";
            chunk = (int)((seed & 0x0000FF00u) >> 8);
            result += get8BitChunk(chunk, false) + "-";
            chunk = (int)((seed & 0x000000FFu));
            result += get8BitChunk(chunk, false);
            return result;
        }

        protected static string ConvertColor(uint seed)
        {
            string result = "";
            int chunk = (int)((seed & 0xFF000000u) >> 24);
            result += get8BitChunk(chunk, true) + "-";
            chunk = (int)((seed & 0x00FF0000u) >> 16);
            result += get8BitChunk(chunk, true) + "-";
            chunk = (int)((seed & 0x0000FF00u) >> 8);
            result += get8BitChunk(chunk, true) + "-";
            chunk = (int)((seed & 0x000000FFu));
            result += get8BitChunk(chunk, true);
            return result;
        }

        /// <summary>
        /// Encodes only the top byte, with the OR check and no dash.
        /// </summary>
        public static string ConvertFirstByte(uint seed)
        {
            string result = "";
            int chunk = (int)((seed & 0xFF000000u) >> 24);
            result += get8BitChunk(chunk, false);
            return result;
        }

        /// <summary>
        /// Dashes are removed first, so any dash placement is accepted as long as 12 symbols
        /// remain. Shifting bytes of 128 and up by 24 reaches the int sign bit, and the cast to
        /// uint keeps the bit pattern in the default unchecked context.
        /// </summary>
        protected static uint? Convert(string seed)
        {
            seed = seed.Replace("-", "");
            if (seed.Length != 12)
            {
                return null;
            }

            int? intA = get8BitChunk(seed.Substring(0, 3), false);
            int? intB = get8BitChunk(seed.Substring(3, 3), false);
            int? intC = get8BitChunk(seed.Substring(6, 3), false);
            int? intD = get8BitChunk(seed.Substring(9, 3), false);

            if (!intA.HasValue || !intB.HasValue || !intC.HasValue || !intD.HasValue)
            {
                return null;
            }

            uint result = 0;
            result |= (uint)(intA.Value << 24);
            result |= (uint)(intB.Value << 16);
            result |= (uint)(intC.Value << 8);
            result |= (uint)(intD.Value);

            return result;
        }

        /// <summary>
        /// Works like the shape decoder but checks each triple with XOR, matching ConvertColor.
        /// </summary>
        protected static uint? ConvertColor(string seed)
        {
            seed = seed.Replace("-", "");
            if (seed.Length != 12)
            {
                return null;
            }

            int? intA = get8BitChunk(seed.Substring(0, 3), true);
            int? intB = get8BitChunk(seed.Substring(3, 3), true);
            int? intC = get8BitChunk(seed.Substring(6, 3), true);
            int? intD = get8BitChunk(seed.Substring(9, 3), true);

            if (!intA.HasValue || !intB.HasValue || !intC.HasValue || !intD.HasValue)
            {
                return null;
            }

            uint result = 0;
            result |= (uint)(intA.Value << 24);
            result |= (uint)(intB.Value << 16);
            result |= (uint)(intC.Value << 8);
            result |= (uint)(intD.Value);

            return result;
        }

        /// <summary>
        /// Style A with Shape 0x5C000000 gives A-L24-AAA-AAA-AAA; when color is true, the colour
        /// code follows after one more dash. Class is not encoded.
        /// </summary>
        public static string ConvertSeed(SpaceshipSeed seed, bool color)
        {
            string result = seed.Style + "-" + Convert(seed.Shape);
            if (color)
            {
                result += "-" + ConvertColor(seed.Color);
            }
            return result;
        }

        /// <summary>
        /// Only the first character is read as the style, upper-cased and looked up among the
        /// Normal-class styles, and an empty code throws from Substring. With dashes removed, the
        /// rest must hold 12 shape symbols, or 24 with colour. The seed is randomized first, so a
        /// missing or undecodable colour leaves a random colour, while a bad shape returns null.
        /// The class is always Normal.
        /// </summary>
        public static SpaceshipSeed ConvertSeed(string code)
        {
            string style = code.Substring(0, 1).ToUpper();
            if (!StyleManager.Styles[SpaceshipSeed.SeedClass.Normal].ContainsKey(style))
            {
                return null;
            }
            code = code.Substring(1).Replace("-", "");
            if (code.Length == 12 || code.Length == 24)
            {
                uint? shape = Convert(code.Substring(0, 12));
                uint? color = null;
                if (code.Length == 24)
                {
                    color = ConvertColor(code.Substring(12, 12));
                }

                if (shape.HasValue)
                {
                    SpaceshipSeed seed = new SpaceshipSeed();
                    SpaceshipSeedHelper.RandomizeSeed(seed);

                    seed.Class = SpaceshipSeed.SeedClass.Normal;
                    seed.Style = style;
                    seed.Shape = shape.Value;
                    if (color.HasValue)
                    {
                        seed.Color = color.Value;
                    }
                    return seed;
                }
            }
            return null;
        }
    }
}
