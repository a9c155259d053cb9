/*
 * Holds the player-facing text for each fish type as static string arrays, one array element per
 * line of text. The FishUpgrade tables in the fish classes point their Description at these
 * fields. Every table that names the same fish therefore holds the same array instance. For
 * example, JokerFishDescription is referenced by the Beta, Fire Elemental and Guppy tables.
 */
namespace Taptitude.Screens
{
    /// <summary>
    /// The class has only static fields. They are public and not readonly, so a change to an
    /// element shows up in every upgrade table that holds that array.
    /// </summary>
    public class FishDescriptions
    {
        /// <summary>
        /// Referenced by the Joker table and the Golden Guppy table, both of which offer Guppy as a
        /// downgrade.
        /// </summary>
        public static string[] GuppyFishDescription = new string[] {
            "Guppy is the most primitive fish, but can grow into anything!",
            "Guppies drop coins and eat Fish Sprinkles"
        };

        /// <summary>
        /// Referenced by the Guppy table as an upgrade, and by the Beta and Fire Elemental tables
        /// as a downgrade.
        /// </summary>
        public static string[] JokerFishDescription = new string[] {
            "Joker fish drop dollar bills which are worth more than coins.",
            "They are larger than Guppies and must eat Fish Pellets to survive."
        };

        /// <summary>
        /// Referenced by the Joker table as an upgrade and by the Water Elemental table as a
        /// downgrade.
        /// </summary>
        public static string[] MommyFishDescription = new string[] {
            "Mommy fish can give birth to new Guppies.  When a Mommy goes into labor, give it a Blue Pill to help bring a new Guppy into your tank.",
            "They like to eat Fish Pellets and drop dollar bills."
        };

        /// <summary>
        /// Referenced by the Joker table as an upgrade and by the Earth Elemental table as a
        /// downgrade.
        /// </summary>
        public static string[] BetaFishDescription = new string[] {
            "Beta fish collect loot dropped by other fish.  They will even collect loot while you are away!",
            "They can eat Fish Sprinkles or Fish Pellets.",
        };

        public static string[] BiterFishDescription = new string[] {
            "Biter fish need to eat Guppies when they are hungry, but produce high quality loot.",
            "They survive best in tanks with Mommy fish to provide them with Guppy nourishment.",
        };

        /// <summary>
        /// Referenced by the Beta table as an upgrade, alongside DaddyFishDescription and
        /// EarthElementalFishDescription.
        /// </summary>
        public static string[] SparklesFishDescription = new string[] {
            "Sparkles Fish poop diamonds!",
            "They like to eat Fish Pellets.",
        };

        public static string[] NinjaFishDescription = new string[] {
            "Ninja Fish produce Fish Sprinkles and Fish Pellets which will feed other non-carnivorous fish.",
            "They are carnivores and eat Guppies for breakfast, so keeping some Mommas around is advised.",
            "Ninja Fish are adept collectors of loot and will collect loot while you are gone!",
        };

        public static string[] DaddyFishDescription = new string[] {
            "Daddy Fish can produce loot that you can use in other Taptitude games!",
            "They are carnivores, but they don't like Guppies.  Only Jokers will satisfy their hunger.",
        };

        public static string[] HorseyFishDescription = new string[] {
            "Horsey Fish produce diamonds at a rapid pace and eat sprinkles.",
            "They also give birth to Jokers twice a day and can go a full week without food.",
        };

        public static string[] GoldenGuppyFishDescription = new string[] {
            "Golden Guppies are a status symbol.  Only the most elite fish feeders can handle them.",
            "Golden Guppies drop diamonds and eat Fish Sprinkles"
        };

        /// <summary>
        /// The four elemental texts share their second line word for word. UpgradeDropFish, the
        /// common base of those fish, accepts pellets in CanEat.
        /// </summary>
        public static string[] FireElementalFishDescription = new string[] {
            "Fire Elemental fish drop Fire, which can be sold or used in other games.",
            "They are larger than Guppies and must eat Fish Pellets to survive."
        };

        public static string[] EarthElementalFishDescription = new string[] {
            "Earth Elemental fish drop Earth, which can be sold or used in other games.",
            "They are larger than Guppies and must eat Fish Pellets to survive."
        };

        public static string[] WaterElementalFishDescription = new string[] {
            "Water Elemental fish drop Water, which can be sold or used in other games.",
            "They are larger than Guppies and must eat Fish Pellets to survive."
        };

        public static string[] AirElementalFishDescription = new string[] {
            "Air Elemental fish drop Air, which can be sold or used in other games.",
            "They are larger than Guppies and must eat Fish Pellets to survive."
        };
    }
}
