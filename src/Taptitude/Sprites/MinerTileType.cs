/*
 * Miner tile kinds: solid, semi-solid and air, two variants each of grass, dirt, rock and gold,
 * plus TnT, two gems, chest and obsidian.
 */
namespace Taptitude.Sprites
{
    public enum MinerTileType
    {
        Solid,
        SemiSolid,
        Air,
        Grass1,
        Grass2,
        Dirt1,
        Dirt2,
        Rock1,
        Rock2,
        Gold1,
        Gold2,
        TnT,
        Gem,
        Gem2,
        Chest,
        Obsidian
    }
}
