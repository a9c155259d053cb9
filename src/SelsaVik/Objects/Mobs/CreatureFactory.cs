/*
 * Maps a CreatureType value to a new, uninitialized monster object. The switch picks the concrete
 * class and its constructor arguments: flags for skeletons and zombies, a damage type for dragons
 * and hatchlings, or a kind for elementals and animals. None has no case, so it gets null, and so
 * does any value outside the switch. The objects come back with only their constructor set up;
 * level-dependent setup such as the level and sprites is done by their Initialize methods.
 */
using SelsaVik.Objects;

namespace SelsaVik.Objects.Mobs
{
    /// <summary>
    /// The class has no instance state; callers use the static CreateCreature.
    /// </summary>
    public class CreatureFactory
    {
        /// <summary>
        /// The types of creatures that exist in velraria
        /// </summary>
        public enum CreatureType
        {
            /// <summary>
            /// None has no case in CreateCreature, so requesting it returns null.
            /// </summary>
            None = 0,

            // Normal creatures
            Slime,
            Bat,
            Skeleton,
            Zombie,
            KingSkeleton,
            KingZombie,
            Minotaur,
            
            // Animals
            AnimalBat,
            AnimalBird,
            AnimalCat,
            AnimalDireRat,
            AnimalDog,
            AnimalFrog,
            AnimalMouse,
            AnimalPig,
            AnimalRabbit,
            AnimalRat,
            AnimalSnake,

            // Dragons
            DragonRed,
            DragonBlue,
            DragonYellow,
            DragonGreen,
            DragonBlack,
            DragonGray,

            // Hatchling Dragons
            HatchlingRed,
            HatchlingBlue,
            HatchlingYellow,
            HatchlingGreen,
            HatchlingBlack,
            HatchlingGray,

            // Elemental creatures
            ElementalNone,
            /// <summary>
            /// The order of the elemental values differs from Elemental.ElementalType. They are
            /// matched by name in the switch, not by number, so neither enum can be cast to the
            /// other.
            /// </summary>
            ElementalFire,
            ElementalLightning,
            ElementalIce,
            ElementalAcid,
            ElementalWater,
            ElementalDark,
            ElementalLight,
            ElementalPoison,
            ElementalEarth,
            ElementalAir,
            ElementalSand,
            ElementalStone,
            ElementalSteam,
            ElementalMetal,
            ElementalGold,
        }

        /// <summary>
        /// Creates a new creature from the given type
        /// </summary>
        /// <param name="type">The type of creature to create</param>
        /// <returns>The new creature object</returns>
        public static Mobile CreateCreature(CreatureType type)
        {
            // Each call builds a new object, so two calls with the same type never share an
            // instance.
            switch (type)
            {
                // Normal creatures
                case CreatureType.Bat:              return new Bat();
                case CreatureType.Slime:            return new Slime();
                // The second flag is true only for the king variants; the first flag is false for
                // every skeleton and zombie built here.
                case CreatureType.Skeleton:         return new Skeleton(false, false);
                case CreatureType.Zombie:           return new Zombie(false, false);
                case CreatureType.KingSkeleton:     return new Skeleton(false, true);
                case CreatureType.KingZombie:       return new Zombie(false, true);
                case CreatureType.Minotaur:         return new Minotaur();

                // Dragons
                case CreatureType.DragonBlack:      return new Dragon(Damage.DamageType.Unknown);
                // Black and gray dragons get Unknown and Weapon, which Dragon's resistance switch
                // does not match, so the Dragon constructor sets no immunity or weakness for them.
                // The same damage type is also the key for the dragon texture.
                case CreatureType.DragonBlue:       return new Dragon(Damage.DamageType.Ice);
                case CreatureType.DragonGray:       return new Dragon(Damage.DamageType.Weapon);
                case CreatureType.DragonGreen:      return new Dragon(Damage.DamageType.Acid);
                case CreatureType.DragonRed:        return new Dragon(Damage.DamageType.Fire);
                case CreatureType.DragonYellow:     return new Dragon(Damage.DamageType.Lightning);

                // Hatchling Dragons
                case CreatureType.HatchlingBlack:   return new Hatchling(Damage.DamageType.Unknown);
                // Hatchlings take the same colour-to-damage-type mapping as the full-grown dragons
                // above.
                case CreatureType.HatchlingBlue:    return new Hatchling(Damage.DamageType.Ice);
                case CreatureType.HatchlingGray:    return new Hatchling(Damage.DamageType.Weapon);
                case CreatureType.HatchlingGreen:   return new Hatchling(Damage.DamageType.Acid);
                case CreatureType.HatchlingRed:     return new Hatchling(Damage.DamageType.Fire);
                case CreatureType.HatchlingYellow:  return new Hatchling(Damage.DamageType.Lightning);

                // Elementals
                case CreatureType.ElementalNone:        return new Elemental(Elemental.ElementalType.None);
                // ElementalNone reaches Elemental's default branches, which give it the generic
                // stats, Luck 2 and the generic blob sprite.
                case CreatureType.ElementalFire:        return new Elemental(Elemental.ElementalType.Fire);
                case CreatureType.ElementalLightning:   return new Elemental(Elemental.ElementalType.Lightning);
                case CreatureType.ElementalIce:         return new Elemental(Elemental.ElementalType.Ice);
                case CreatureType.ElementalAcid:        return new Elemental(Elemental.ElementalType.Acid);
                case CreatureType.ElementalWater:       return new Elemental(Elemental.ElementalType.Water);
                case CreatureType.ElementalDark:        return new Elemental(Elemental.ElementalType.Dark);
                case CreatureType.ElementalLight:       return new Elemental(Elemental.ElementalType.Light);
                case CreatureType.ElementalPoison:      return new Elemental(Elemental.ElementalType.Poison);
                case CreatureType.ElementalEarth:       return new Elemental(Elemental.ElementalType.Earth);
                case CreatureType.ElementalAir:         return new Elemental(Elemental.ElementalType.Air);
                case CreatureType.ElementalSand:        return new Elemental(Elemental.ElementalType.Sand);
                case CreatureType.ElementalSteam:       return new Elemental(Elemental.ElementalType.Steam);
                case CreatureType.ElementalStone:       return new Elemental(Elemental.ElementalType.Stone);
                case CreatureType.ElementalMetal:       return new Elemental(Elemental.ElementalType.Metal);
                case CreatureType.ElementalGold:        return new Elemental(Elemental.ElementalType.Gold);

                // Animals
                case CreatureType.AnimalBat:        return new Animal(Animal.AnimalType.Bat);
                case CreatureType.AnimalBird:       return new Animal(Animal.AnimalType.Bird);
                case CreatureType.AnimalCat:        return new Animal(Animal.AnimalType.Cat);
                case CreatureType.AnimalDireRat:    return new Animal(Animal.AnimalType.DireRat);
                case CreatureType.AnimalDog:        return new Animal(Animal.AnimalType.Dog);
                case CreatureType.AnimalFrog:       return new Animal(Animal.AnimalType.Frog);
                case CreatureType.AnimalMouse:      return new Animal(Animal.AnimalType.Mouse);
                case CreatureType.AnimalPig:        return new Animal(Animal.AnimalType.Pig);
                case CreatureType.AnimalRabbit:     return new Animal(Animal.AnimalType.Rabbit);
                case CreatureType.AnimalRat:        return new Animal(Animal.AnimalType.Rat);
                case CreatureType.AnimalSnake:      return new Animal(Animal.AnimalType.Snake);


            }


            // This is reached only for None or a value not listed above, so callers must check for
            // null before initializing the result.
            return null;
        }
    }
}
