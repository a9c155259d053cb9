/*
 * Builds a fixed catalogue of summonable creatures in five menu categories. Each option pairs a
 * display name, a sprite frame cut from a loaded texture, a creature type and a resource cost.
 * LoadContent fills two structures from the same option objects: the ordered category list the
 * menu reads, and a map from creature type to option. BeginSelectMonster stores the caller's
 * callback and hands the category list to the screen's summon UI, with OnOptionSelected as the
 * handler for the result. OnOptionSelected turns the chosen option into a creature type, passes it
 * to the stored callback and then clears it. PayCost later uses the map to find that type's option
 * again and consumes its cost.
 */
using System;
using System.Collections.Generic;
using SelsaVik;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using SelsaVik.Objects.Mobs;
using Taptitude.Upgrades;
using static SelsaVik.Damage;
using static SelsaVik.Objects.Animal;

namespace Taptitude.Screens
{
    /// <summary>
    /// Builds the summon menu and hands the chosen creature type to the game. LoadContent must run
    /// before BeginSelectMonster or PayCost, because until then the category list and the cost map
    /// are both empty.
    /// </summary>
    class SummonMonsterSelector : SelsaVik.Actions.IMonsterSelector
    {
        /// <summary>
        /// Set once in the constructor and used in two places: LoadContent reads its TaptitudeGame
        /// to bind every ResourceRequirement, and BeginSelectMonster calls its ShowSummonUI. A null
        /// screen is accepted here and only fails at those later uses.
        /// </summary>
        private VelraRiaScreen velraRiaScreen;
        /// <summary>
        /// This returns the live list rather than a copy, so the menu reads the same categories
        /// that LoadContent filled. Their order is the order the categories are shown in.
        /// </summary>
        public List<SummonCategory> List { get { return summonList; } } List<SummonCategory> summonList = new List<SummonCategory>();
        /// <summary>
        /// Maps each creature type to its option so PayCost can find the cost from the type alone.
        /// Dictionary.Add throws on a duplicate key, so each CreatureType may be registered only
        /// once.
        /// </summary>
        Dictionary<CreatureFactory.CreatureType, SummonOption> optionMap = new Dictionary<CreatureFactory.CreatureType, SummonOption>();
        /// <summary>
        /// Only stores the screen and loads nothing, so List stays empty and PayCost finds no
        /// entries until LoadContent has run.
        /// </summary>
        public SummonMonsterSelector( VelraRiaScreen screen )
        {
            this.velraRiaScreen = screen;
        }
        /// <summary>
        /// Works in four steps: it loads five icon textures through the ContentManager, cuts
        /// creature frames from textures that engine.MobContentLoader already holds, creates the
        /// five categories, and finally builds each option, registers it in optionMap and appends
        /// it to one category. It must run once per instance. A second call would append another
        /// five categories to summonList, and the first optionMap.Add would then throw
        /// ArgumentException because that type is already a key. In total it registers 41 options:
        /// 15 elementals, 10 animals, 2 undead, 2 monsters and 12 dragons.
        /// </summary>
        public void LoadContent( Microsoft.Xna.Framework.Content.ContentManager content, GameWrapper engine )
        {
            // Spell icons are 32x32 with the origin at their centre (16,16). They serve only as
            // category icons.
            Frame spellSlime = new Frame( content.Load<Texture2D>( "Sprites/Upgrades/SpellSlime" ), new Rectangle( 0, 0, 32, 32 ), new Vector2( 16, 16 ), SpriteEffects.None );
            // Each icon is loaded by an asset name relative to the content root. A name with no
            // matching asset makes ContentManager.Load throw, which stops LoadContent before any
            // category exists.
            Frame spellBat = new Frame( content.Load<Texture2D>( "Sprites/Upgrades/SpellBat" ), new Rectangle( 0, 0, 32, 32 ), new Vector2( 16, 16 ), SpriteEffects.None );
            Frame spellSkeleton = new Frame( content.Load<Texture2D>( "Sprites/Upgrades/SpellSkeleton" ), new Rectangle( 0, 0, 32, 32 ), new Vector2( 16, 16 ), SpriteEffects.None );
            Frame spellMinotaur = new Frame( content.Load<Texture2D>( "Sprites/Upgrades/SpellMinotaur" ), new Rectangle( 0, 0, 32, 32 ), new Vector2( 16, 16 ), SpriteEffects.None );
            Frame spellDragon = new Frame( content.Load<Texture2D>( "Sprites/Upgrades/SpellDragon" ), new Rectangle( 0, 0, 32, 32 ), new Vector2( 16, 16 ), SpriteEffects.None );
            // Creature frames are the top-left 32x48 cell of each sheet, with the origin at the
            // cell centre (16,24). The larger creatures below use a 64x64 cell centred at (32,32).
            Frame bat = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Bat ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // The animal frames do not load anything themselves; they take textures the engine's
            // mob loader already holds, keyed by AnimalType. Because every animal uses the same
            // 32x48 rectangle and (16,24) origin, their icons line up around the same point when
            // drawn.
            Frame bird = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Bird ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame cat = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Cat ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame dire_rat = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.DireRat ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame dog = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Dog ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame frog = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Frog ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame mouse = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Mouse ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame pig = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Pig ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame rabbit = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Rabbit ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame cow = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Rat ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame snake = new Frame( engine.MobContentLoader.AnimalTexture[ AnimalType.Snake ], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // The slime frame is the second cell of its sheet (x = 32), not the first.
            Frame slime = new Frame( engine.MobContentLoader.SlimeTexture, new Rectangle( 32, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // Skeleton and zombie each come from a dedicated texture property rather than a keyed
            // lookup, but they use the same first-cell rectangle and origin as the animals.
            Frame skeleton = new Frame( engine.MobContentLoader.SkeletonTexture, new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame zombie = new Frame( engine.MobContentLoader.ZombieTexture, new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame minotaur = new Frame( engine.MobContentLoader.MinotaurTexture, new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            // Hatchling variants are chosen by a DamageType key: Unknown for dark, Ice, Weapon for
            // metallic, Acid, Fire and Lightning. The adult dragons below use the same six keys on
            // DragonTexture, so adding a colour variant needs an entry under the same key in both
            // collections.
            Frame darkDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Unknown], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame iceDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Ice], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame metallicDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Weapon], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame acidDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Acid], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame flameDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Fire], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame lightningDragonHatchling = new Frame( engine.MobContentLoader.HatchlingTexture[DamageType.Lightning], new Rectangle( 0, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // Adult dragons take a 64x64 cell centred at (32,32), while their hatchlings use the
            // 32x48 cell. The larger rectangle and origin are what make the adult icon twice as
            // wide on screen.
            Frame darkDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Unknown], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            Frame iceDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Ice], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            Frame metallicDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Weapon], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            Frame acidDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Acid], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            Frame flameDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Fire], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            Frame lightningDragon = new Frame( engine.MobContentLoader.DragonTexture[DamageType.Lightning], new Rectangle( 0, 0, 64, 64 ), new Vector2( 32, 32 ), SpriteEffects.None );
            // Elementals are all taken from the column at x = 64, one 48-pixel row per creature.
            // The row is y / 48, so ice at y = 96 is row 2 of ElementalTexture.
            Frame fireElemental = new Frame( engine.MobContentLoader.ElementalTexture, new Rectangle( 64, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // Following the row rule, lightning at y = 48 is row 1 and water at y = 192 is row 4.
            // This means each elemental sheet provides five rows (0 to 4), and the ten elementals
            // here are split evenly across two sheets.
            Frame lightningElemental = new Frame( engine.MobContentLoader.ElementalTexture, new Rectangle( 64, 48, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame iceElemental = new Frame( engine.MobContentLoader.ElementalTexture, new Rectangle( 64, 96, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame acidElemental = new Frame( engine.MobContentLoader.ElementalTexture, new Rectangle( 64, 144, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame waterElemental = new Frame( engine.MobContentLoader.ElementalTexture, new Rectangle( 64, 192, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // ElementalTexture2 has the same layout as the first sheet: air is row 0, darkness row
            // 1, light row 2, poison row 3 and earth row 4, all in the x = 64 column.
            Frame airElemental = new Frame( engine.MobContentLoader.ElementalTexture2, new Rectangle( 64, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame darknessElemental = new Frame( engine.MobContentLoader.ElementalTexture2, new Rectangle( 64, 48, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame lightElemental = new Frame( engine.MobContentLoader.ElementalTexture2, new Rectangle( 64, 96, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame poisonElemental = new Frame( engine.MobContentLoader.ElementalTexture2, new Rectangle( 64, 144, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame earthElemental = new Frame( engine.MobContentLoader.ElementalTexture2, new Rectangle( 64, 192, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // The material sheets skip rows: on MaterialTexture, row 3 (y = 144) is not used here,
            // and gold is row 3 of MaterialTexture2.
            Frame sandElemental = new Frame( engine.MobContentLoader.MaterialTexture, new Rectangle( 64, 0, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            // On MaterialTexture, sand is row 0 (y = 0), stone is row 1 (y = 48), steam is row 2
            // (y = 96) and metal is row 4 (y = 192).
            Frame stoneElemental = new Frame( engine.MobContentLoader.MaterialTexture, new Rectangle( 64, 48, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame steamElemental = new Frame( engine.MobContentLoader.MaterialTexture, new Rectangle( 64, 96, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame metalElemental = new Frame( engine.MobContentLoader.MaterialTexture, new Rectangle( 64, 192, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );
            Frame goldElemental = new Frame( engine.MobContentLoader.MaterialTexture2, new Rectangle( 64, 144, 32, 48 ), new Vector2( 16, 24 ), SpriteEffects.None );            

            // Each category gets one spell icon, matched by position: Elementals shows the slime
            // spell, Animals the bat, Undead the skeleton, Monsters the minotaur and Dragons the
            // dragon. The title string is what the menu shows for the group.
            SummonCategory elementals = new SummonCategory( "Elementals", spellSlime );
            SummonCategory animals = new SummonCategory( "Animals", spellBat );
            SummonCategory undead = new SummonCategory( "Undead", spellSkeleton );
            SummonCategory monsters = new SummonCategory( "Monsters", spellMinotaur );
            SummonCategory dragons = new SummonCategory( "Dragons", spellDragon );

            // Categories are added in this order, so Elementals is listed first and Dragons last.
            summonList.Add( elementals );
            summonList.Add( animals );
            summonList.Add( undead );
            summonList.Add( monsters );
            summonList.Add( dragons );

            // Every cost is bound to the game through ResourceRequirement. Coins = 0 means no coin
            // cost, and each ConsumableResource takes Count units of the resource named by
            // UpgradeID.
            SummonOption optionSlime = new SummonOption( "Slime", slime, CreatureFactory.CreatureType.Slime, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 500,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "blue" },
                                                                    new ConsumableResource { Count = 2, UpgradeID = "water" } } } );
            // The map key is the option's own Type, so the map and the menu always refer to the
            // same SummonOption object. Registering in the map and adding to a category are
            // separate steps, so an option that is only in the map cannot be picked from the menu
            // but can still be paid for. PayCost(CreatureType.Slime) reaches this requirement and
            // asks it to consume 500 coins, 1 blue and 2 water.
            optionMap.Add( optionSlime.Type, optionSlime );
            // The slime goes under Monsters, not Elementals. Moving an option only means changing
            // the category list it is added to; the map entry stays the same.
            monsters.Options.Add( optionSlime );


            // The "Bat" entry creates CreatureType.AnimalBat. The display name and the creature type
            // are set independently of each other.
            SummonOption optionBat = new SummonOption( "Bat", bat, CreatureFactory.CreatureType.AnimalBat, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "air" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "rat" } } } );
            // Three animals draw on the same "rat" resource: the bat takes 1 together with 2 air,
            // the mouse takes 1 and the dire rat takes 2.
            optionMap.Add( optionBat.Type, optionBat );
            animals.Options.Add( optionBat );

            // The bird is one of several animals whose whole cost is a single unit of an
            // identically named resource. The cat, dog, snake and minotaur follow the same
            // one-unit pattern.
            SummonOption optionBird = new SummonOption( "Bird", bird, CreatureFactory.CreatureType.AnimalBird, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "bird" } } } );
            optionMap.Add( optionBird.Type, optionBird );
            animals.Options.Add( optionBird );

            SummonOption optionCat = new SummonOption( "Cat", cat, CreatureFactory.CreatureType.AnimalCat, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "cat" } } } );
            optionMap.Add( optionCat.Type, optionCat );
            animals.Options.Add( optionCat ); 

            // The display text "Dire Rat" contains a space, while the type is AnimalDireRat. The
            // menu shows the string and the game receives the enum, so the two never need to
            // match.
            SummonOption optionDireRat = new SummonOption( "Dire Rat", dire_rat, CreatureFactory.CreatureType.AnimalDireRat, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "rat" } } } );
            optionMap.Add( optionDireRat.Type, optionDireRat );
            animals.Options.Add( optionDireRat );

            SummonOption optionDog = new SummonOption( "Dog", dog, CreatureFactory.CreatureType.AnimalDog, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "dog" } } } );
            optionMap.Add( optionDog.Type, optionDog );
            animals.Options.Add( optionDog );

            // The frog costs 2 water and 1 lizard. Water is also an ingredient of the slime,
            // several elementals and the ice and acid dragons, so summoning any of them draws on
            // the same stock.
            SummonOption optionFrog = new SummonOption( "Frog", frog, CreatureFactory.CreatureType.AnimalFrog, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "water" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "lizard" } } } );
            optionMap.Add( optionFrog.Type, optionFrog );
            animals.Options.Add( optionFrog );

            SummonOption optionMouse = new SummonOption( "Mouse", mouse, CreatureFactory.CreatureType.AnimalMouse, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "rat" } } } );
            optionMap.Add( optionMouse.Type, optionMouse );
            animals.Options.Add( optionMouse );

            // The pig consumes a "dog" unit along with 1 soil. Summoning a pig therefore reduces
            // the same resource that the Dog option spends.
            SummonOption optionPig = new SummonOption( "Pig", pig, CreatureFactory.CreatureType.AnimalPig, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "soil" }, 
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dog" } } } );
            optionMap.Add( optionPig.Type, optionPig );
            animals.Options.Add( optionPig );

            // The rabbit takes 2 white and 1 cat, so it shares the "cat" resource with the Cat
            // option.
            SummonOption optionRabbit = new SummonOption( "Rabbit", rabbit, CreatureFactory.CreatureType.AnimalRabbit, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "white" },
                                                                        new ConsumableResource { Count = 1, UpgradeID = "cat" } } } );
            optionMap.Add( optionRabbit.Type, optionRabbit );
            animals.Options.Add( optionRabbit );

            SummonOption optionSnake = new SummonOption( "Snake", snake, CreatureFactory.CreatureType.AnimalSnake, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "snake" } } } );
            optionMap.Add( optionSnake.Type, optionSnake );
            // Animals ends with the snake. The category therefore lists its ten entries in the
            // order they are added here: Bat, Bird, Cat, Dire Rat, Dog, Frog, Mouse, Pig, Rabbit,
            // Snake.
            animals.Options.Add( optionSnake );

            // Zombie and Skeleton cost exactly the same: 2 darkness and 1 human.
            SummonOption optionZombie = new SummonOption( "Zombie", zombie, CreatureFactory.CreatureType.Zombie, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "darkness" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "human" } } } );
            optionMap.Add( optionZombie.Type, optionZombie );
            undead.Options.Add( optionZombie );

            // Only the name, the frame and the creature type differ from the zombie option.
            // PayCost for either type consumes an identical set of resources, through two separate
            // requirement objects.
            SummonOption optionSkeleton = new SummonOption( "Skeleton", skeleton, CreatureFactory.CreatureType.Skeleton, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "darkness" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "human" } } } );
            optionMap.Add( optionSkeleton.Type, optionSkeleton );
            undead.Options.Add( optionSkeleton );

            // Monsters receives the slime earlier and the minotaur here. Because options are shown
            // in the order they are added, Slime comes before Minotaur in that category.
            SummonOption optionMinotaur = new SummonOption( "Minotaur", minotaur, CreatureFactory.CreatureType.Minotaur, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "minotaur" } } } );
            optionMap.Add( optionMinotaur.Type, optionMinotaur );
            monsters.Options.Add( optionMinotaur );

            // The hatchling types are named by colour while the display names use elements: dark
            // is HatchlingBlack, ice Blue, metallic Gray, acid Green, flame Red and lightning
            // Yellow. Each hatchling costs 1 dragon plus ingredients of its element. Here that is
            // 2 darkness, the same as the Darkness Elemental recipe.
            SummonOption optionDarkDragonHatchling = new SummonOption( "Dark Dragon Hatchling", darkDragonHatchling, CreatureFactory.CreatureType.HatchlingBlack, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "darkness" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionDarkDragonHatchling.Type, optionDarkDragonHatchling );
            dragons.Options.Add( optionDarkDragonHatchling );

            // The ice hatchling's cost is the Ice Elemental recipe (1 air, 1 water) plus 1 dragon.
            // The acid and lightning hatchlings below follow the same rule with their elementals'
            // recipes.
            SummonOption optionIceDragonHatchling = new SummonOption( "Ice Dragon Hatchling", iceDragonHatchling, CreatureFactory.CreatureType.HatchlingBlue, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "air" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "water" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionIceDragonHatchling.Type, optionIceDragonHatchling );
            dragons.Options.Add( optionIceDragonHatchling );

            // The metallic hatchling adds 1 dragon to the Metal Elemental recipe of 1 metal.
            SummonOption optionMetallicDragonHatchling = new SummonOption( "Metallic Dragon Hatchling", metallicDragonHatchling, CreatureFactory.CreatureType.HatchlingGray, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "metal" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionMetallicDragonHatchling.Type, optionMetallicDragonHatchling );
            dragons.Options.Add( optionMetallicDragonHatchling );

            SummonOption optionAcidDragonHatchling = new SummonOption( "Acid Dragon Hatchling", acidDragonHatchling, CreatureFactory.CreatureType.HatchlingGreen, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "fire" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "water" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionAcidDragonHatchling.Type, optionAcidDragonHatchling );
            dragons.Options.Add( optionAcidDragonHatchling );

            // The flame hatchling adds 1 dragon to the Fire Elemental recipe of 2 fire.
            SummonOption optionFlameDragonHatchling = new SummonOption( "Flame Dragon Hatchling", flameDragonHatchling, CreatureFactory.CreatureType.HatchlingRed, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "fire" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionFlameDragonHatchling.Type, optionFlameDragonHatchling );
            dragons.Options.Add( optionFlameDragonHatchling );

            SummonOption optionLightningDragonHatchling = new SummonOption( "Lightning Dragon Hatchling", lightningDragonHatchling, CreatureFactory.CreatureType.HatchlingYellow, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "light" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "energy" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "dragon" } } } );
            optionMap.Add( optionLightningDragonHatchling.Type, optionLightningDragonHatchling );
            // All six hatchlings are added before any adult dragon, so the Dragons category lists
            // the hatchlings first and the adults after them, in the same colour order.
            dragons.Options.Add( optionLightningDragonHatchling );

            // A full dragon costs far more than its hatchling. For example, the flame hatchling
            // needs 2 fire and 1 dragon, while the flame dragon needs 10 fire and 10 dragon.
            SummonOption optionDarkDragon = new SummonOption( "Dark Dragon", darkDragon, CreatureFactory.CreatureType.DragonBlack, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 10, UpgradeID = "darkness" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionDarkDragon.Type, optionDarkDragon );
            dragons.Options.Add( optionDarkDragon );

            // The ice dragon needs five times the hatchling's air and water (5 each) plus 10
            // dragon, while the hatchling needs 1 of each. The acid and lightning dragons scale
            // the same way: 5 of each element and 10 dragon.
            SummonOption optionIceDragon = new SummonOption( "Ice Dragon", iceDragon, CreatureFactory.CreatureType.DragonBlue, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 5, UpgradeID = "air" },
                                                                    new ConsumableResource { Count = 5, UpgradeID = "water" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionIceDragon.Type, optionIceDragon );
            dragons.Options.Add( optionIceDragon );

            // The metallic dragon departs from that scaling: it needs only 2 metal against the
            // hatchling's 1, though it still needs 10 dragon.
            SummonOption optionMetallicDragon = new SummonOption( "Metallic Dragon", metallicDragon, CreatureFactory.CreatureType.DragonGray, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "metal" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionMetallicDragon.Type, optionMetallicDragon );
            dragons.Options.Add( optionMetallicDragon );

            SummonOption optionAcidDragon = new SummonOption( "Acid Dragon", acidDragon, CreatureFactory.CreatureType.DragonGreen, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 5, UpgradeID = "fire" },
                                                                    new ConsumableResource { Count = 5, UpgradeID = "water" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionAcidDragon.Type, optionAcidDragon );
            dragons.Options.Add( optionAcidDragon );

            // Flame and dark dragons take 10 of their element, five times the 2 their hatchlings
            // need, plus 10 dragon.
            SummonOption optionFlameDragon = new SummonOption( "Flame Dragon", flameDragon, CreatureFactory.CreatureType.DragonRed, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 10, UpgradeID = "fire" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionFlameDragon.Type, optionFlameDragon );
            dragons.Options.Add( optionFlameDragon );

            SummonOption optionLightningDragon = new SummonOption( "Lightning Dragon", lightningDragon, CreatureFactory.CreatureType.DragonYellow, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 5, UpgradeID = "light" },
                                                                    new ConsumableResource { Count = 5, UpgradeID = "energy" },
                                                                    new ConsumableResource { Count = 10, UpgradeID = "dragon" } } } );
            optionMap.Add( optionLightningDragon.Type, optionLightningDragon );
            dragons.Options.Add( optionLightningDragon );

            // The gold elemental costs coins only. Its ConsumableResources is null instead of an
            // empty list.
            SummonOption optionGoldElemental = new SummonOption( "Gold Elemental", goldElemental, CreatureFactory.CreatureType.ElementalGold, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 500, ConsumableResources = null } );
            optionMap.Add( optionGoldElemental.Type, optionGoldElemental );
            // Gold is added first, so it heads the Elementals category. The remaining fourteen are
            // added in alphabetical order of their display names, from Acid down to Water, and the
            // menu shows them in that order.
            elementals.Options.Add( optionGoldElemental );

            // The acid elemental takes 1 fire and 1 water. This is the same pair that the acid
            // hatchling adds 1 dragon to.
            SummonOption optionAcidElemental = new SummonOption( "Acid Elemental", acidElemental, CreatureFactory.CreatureType.ElementalAcid, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "fire" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "water" } } } );
            optionMap.Add( optionAcidElemental.Type, optionAcidElemental );
            elementals.Options.Add( optionAcidElemental );

            // Air, darkness, earth, fire, light and water elementals each cost 2 of the resource
            // with the matching name. For example, PayCost(CreatureType.ElementalFire) consumes 2
            // fire.
            SummonOption optionAirElemental = new SummonOption( "Air Elemental", airElemental, CreatureFactory.CreatureType.ElementalAir, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "air" } } } );
            optionMap.Add( optionAirElemental.Type, optionAirElemental );
            elementals.Options.Add( optionAirElemental );

            SummonOption optionDarknessElemental = new SummonOption( "Darkness Elemental", darknessElemental, CreatureFactory.CreatureType.ElementalDark, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "darkness" } } } );
            optionMap.Add( optionDarknessElemental.Type, optionDarknessElemental );
            elementals.Options.Add( optionDarknessElemental );

            SummonOption optionEarthElemental = new SummonOption( "Earth Elemental", earthElemental, CreatureFactory.CreatureType.ElementalEarth, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "earth" } } } );
            optionMap.Add( optionEarthElemental.Type, optionEarthElemental );
            elementals.Options.Add( optionEarthElemental );

            SummonOption optionFireElemental = new SummonOption( "Fire Elemental", fireElemental, CreatureFactory.CreatureType.ElementalFire, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "fire" } } } );
            optionMap.Add( optionFireElemental.Type, optionFireElemental );
            elementals.Options.Add( optionFireElemental );

            SummonOption optionIceElemental = new SummonOption( "Ice Elemental", iceElemental, CreatureFactory.CreatureType.ElementalIce, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "air" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "water" } } } );
            optionMap.Add( optionIceElemental.Type, optionIceElemental );
            elementals.Options.Add( optionIceElemental );

            SummonOption optionLightElemental = new SummonOption( "Light Elemental", lightElemental, CreatureFactory.CreatureType.ElementalLight, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "light" } } } );
            optionMap.Add( optionLightElemental.Type, optionLightElemental );
            elementals.Options.Add( optionLightElemental );

            // Lightning is a two-ingredient recipe of 1 light and 1 energy. The lightning
            // hatchling and dragon reuse this same pair.
            SummonOption optionLightningElemental = new SummonOption( "Lightning Elemental", lightningElemental, CreatureFactory.CreatureType.ElementalLightning, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "light" },
                                                                    new ConsumableResource { Count = 1, UpgradeID = "energy" } } } );
            optionMap.Add( optionLightningElemental.Type, optionLightningElemental );
            elementals.Options.Add( optionLightningElemental );

            SummonOption optionMetalElemental = new SummonOption( "Metal Elemental", metalElemental, CreatureFactory.CreatureType.ElementalMetal, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "metal" } } } );
            optionMap.Add( optionMetalElemental.Type, optionMetalElemental );
            elementals.Options.Add( optionMetalElemental );

            // The poison elemental's resource ID is "spore", not a name matching the element. A
            // lookup by resource ID must therefore use "spore".
            SummonOption optionPoisonElemental = new SummonOption( "Poison Elemental", poisonElemental, CreatureFactory.CreatureType.ElementalPoison, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "spore" } } } );
            optionMap.Add( optionPoisonElemental.Type, optionPoisonElemental );
            elementals.Options.Add( optionPoisonElemental );

            // Sand, steam and stone each cost 1 unit of the resource with the same name. Metal
            // follows the same pattern.
            SummonOption optionSandElemental = new SummonOption( "Sand Elemental", sandElemental, CreatureFactory.CreatureType.ElementalSand, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "sand" } } } );
            optionMap.Add( optionSandElemental.Type, optionSandElemental );
            elementals.Options.Add( optionSandElemental );

            SummonOption optionSteamElemental = new SummonOption( "Steam Elemental", steamElemental, CreatureFactory.CreatureType.ElementalSteam, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "steam" } } } );
            optionMap.Add( optionSteamElemental.Type, optionSteamElemental );
            elementals.Options.Add( optionSteamElemental );

            SummonOption optionStoneElemental = new SummonOption( "Stone Elemental", stoneElemental, CreatureFactory.CreatureType.ElementalStone, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 1, UpgradeID = "stone" } } } );
            optionMap.Add( optionStoneElemental.Type, optionStoneElemental );
            elementals.Options.Add( optionStoneElemental );

            // Water is the last option registered. After this line the map holds 41 types, and
            // every category has its final contents for the menu.
            SummonOption optionWaterElemental = new SummonOption( "Water Elemental", waterElemental, CreatureFactory.CreatureType.ElementalWater, new ResourceRequirement( velraRiaScreen.TaptitudeGame ) { Coins = 0,
                ConsumableResources = new List<ConsumableResource> { new ConsumableResource { Count = 2, UpgradeID = "water" } } } );
            optionMap.Add( optionWaterElemental.Type, optionWaterElemental );
            elementals.Options.Add( optionWaterElemental );



        }
        /// <summary>
        /// Stores the callback and opens the menu. A second call before a selection arrives
        /// replaces the earlier callback, so only the latest caller is notified.
        /// </summary>
        public void BeginSelectMonster( Action<CreatureFactory.CreatureType> callback )
        {
            // The callback must be stored before the UI is shown. If the UI reported a choice
            // during ShowSummonUI itself, OnOptionSelected would then find it already in place.
            this.callback = callback;



            // The cost is not deducted here. The caller must call PayCost when the summon actually
            // happens.
            velraRiaScreen.ShowSummonUI( List, OnOptionSelected );
        }
        /// <summary>
        /// Null before the first BeginSelectMonster and again after each selection. It holds a
        /// value only while a menu opened by this class is waiting for its answer.
        /// </summary>
        Action<CreatureFactory.CreatureType> callback;
        /// <summary>
        /// A null option is how the menu reports that nothing was chosen. In that case the callback
        /// receives default(CreatureType), the enum member whose value is zero.
        /// </summary>
        public void OnOptionSelected( SummonOption option )
        {
            CreatureFactory.CreatureType creature = default( CreatureFactory.CreatureType );
            // Whether the menu returned an option or null, the callback is still invoked. The
            // caller cannot tell a cancel from a real choice of the zero-valued creature type.
            if ( option != null )
            {
                creature = option.Type;
            }
            // The callback is invoked once and then cleared. A second selection without a new
            // BeginSelectMonster call would invoke a null delegate and throw
            // NullReferenceException.
            callback( creature );
            // This line runs only after the callback returns normally. If the callback throws, it
            // stays stored, and a later selection would invoke it again.
            callback = null;
        }

        /// <summary>
        /// Deducts the cost of a summoned creature. The type must be one that was registered in
        /// LoadContent, otherwise the dictionary lookup throws KeyNotFoundException. That includes
        /// the default value returned on a cancelled selection, unless that value happens to be a
        /// registered type.
        /// </summary>
        public void PayCost( CreatureFactory.CreatureType type )
        {
            // The lookup uses the type alone and does not check that the type came from a
            // selection made through this menu. Any registered type can be charged. For example,
            // PayCost(CreatureType.DragonRed) asks the flame dragon's requirement to consume 10
            // fire and 10 dragon. Calling it twice charges twice.
            optionMap[ type ].ResourceRequirement.ConsumeResources();
        }
    }
}
