/*
 * Holds one tile as a type byte and a flag byte, and offers static bit helpers that other code
 * applies to raw bytes in a tile array. The flag byte packs the impassable bit, a platform bit, a
 * small-gem bit and a four-bit gem code.
 */
using System;

namespace Taptitude.Source.Screens.Games.MoonMiner
{
    /// <summary>
    /// Stores information on a particular tile
    /// </summary>
    public class TileData
    {
        #region BIT DATA
        //IF-Sffff
        //I - On bit for tiles that are impassible, such as ores, dirt
        //F - On bit for platform (may be removed)
        //S - On bit for small ores
        //ffff - 4 bits for mineable item, such as Amethyst

        public const byte MASK_IMPASSIBLE = 0x80;
        public const byte MAST_PLATFORM = 0x40;
        /// <summary>
        /// Gem codes 1..7 fit in these four bits, and HasFlag with this mask is true for any
        /// nonzero gem.
        /// </summary>
        public const byte MASK_GEM = 0x0f;

        public const byte FLAG_SMALL = 0x10;

        #endregion

        #region ENUMS

        public enum GemType
        {
            None = 0,
            Diamond,
            Ruby,
            Sapphire,
            Amethyst,
            Pearl,
            Emerald,
            Amber,
            Count
        }

        public enum TileType
        {
            Space = 0,
            Dirt,
            Stone,
            Ore,
            Metal,
            Lava,
            Count
        }
        #endregion

        private byte type;
        private byte flags;


        public static void UnsetFlag(ref byte data, byte flag)
        {
            // flag ^ 0xff is the complement of flag, so the AND clears exactly those bits; for
            // example, 0x93 with flag 0x10 gives 0x83.
            data = (byte)(data & (flag ^ 0xff));
        }

        public static void SetFlag(ref byte data, byte flag)
        {
            data = (byte)(data | flag);
        }

        public static bool HasFlag(byte data, byte flag)
        {
            // True if any bit of flag is set, not only when all of them are.
            return ((data & flag) != 0);
        }

        public static bool IsType(byte data, byte type)
        {
            return (data == (byte)type);
        }

        private static byte Mask(byte data, byte type)
        {
            return (byte)((data) & type);
        }
        public bool IsType(byte type)
        {
            return IsType(this.type, type);
        }

        public void SetType(byte type)
        {
            this.type = type;
        }
        public bool HasFlag(byte flag)
        {
            return HasFlag(flags, flag);
        }

        public void SetFlag(byte flag)
        {
            SetFlag(ref flags, flag);
        }

        public void UnsetFlag(byte flag)
        {
            UnsetFlag(ref flags, flag);
        }

        public TileType Type
        {
            get { return (TileType)type; }
            set { type = (byte)value; }
        }

        /// <summary>
        /// Read-only, so the flags change only through SetFlag and UnsetFlag.
        /// </summary>
        public byte Flags
        {
            get { return flags; }
        }

        public GemType Gem
        {
            get
            {
                // Matches the low four bits against codes 1..7; codes 0 and 8..15 give None.
                for (int i = 1; i < (int)GemType.Count; i++)
                {
                    if (Mask(flags, MASK_GEM) == (byte)i)
                        return (GemType)i;
                }
                return GemType.None;
            }
        }

        public TileData(byte tileType, byte tileFlags)
        {
            this.type = tileType;
            this.flags = tileFlags;
        }
    }
}
