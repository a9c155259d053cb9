/*
 * Loot kinds: three coin amounts and three upgrade rarities.
 */
namespace Taptitude.Sprites
{
    public enum LootType
    {
        LowCoins,
        MediumCoins,
        HighCoins,
        CommonUpgrade,
        UncommonUpgrade,
        RareUpgrade,
    }
}
