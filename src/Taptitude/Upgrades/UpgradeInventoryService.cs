/*
 * Holds the game's upgrade catalogue, the player's coin balance and the music and sound-effect
 * settings, and reads and writes them as XML through a storage system. The constructor builds
 * every upgrade, appends the per-game sets, sorts the list by unit cost, works out the
 * inverse-weight totals used for random loot and crafting draws, then starts an async load. A load
 * goes through Load into the coin, sound and upgrade readers. OnLoadComplete then grants free
 * upgrades and copies purchases and consumable counts between levels. Changes such as AddCoins or
 * SetSongSetting only mark the storage dirty, and both that and FlushState are ignored while
 * IsLoaded is false. The random draws walk the list in its sorted order, so they depend on the
 * sort done in the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using MiveNix.Core;
using MiveNix.Util;
using MiveNix.Screens;
using MiveNix.Layout;
using Taptitude.Storage;
using MiveNix.Input;
using MiveNix.Audio;
using Taptitude.Layout;
using Taptitude.Descriptors;
using Taptitude.Source.Screens.Games.NomMan;
using Taptitude.Screens.Shooter;
using Taptitude.Crafting;
using Taptitude.Screens.Isometric;
using Taptitude.Screens;
using Taptitude.Stats;
using Microsoft.Xna.Framework.Graphics;

namespace Taptitude.Upgrades
{
    /// <summary>
    /// One instance is registered as a game service while it is being built. Load and Save read and
    /// write a single XML root made of Coins, Sounds and Upgrades children. Every Upgrade is built
    /// with a reference to this instance. OnUpgradeStateChanged, SaveState and FlushState are
    /// public, so code outside the class can raise the change event and request saves, subject to
    /// the IsLoaded guard.
    /// </summary>
    public class UpgradeInventoryService : GameEngineComponent, IDataContext
    {
        /// <summary>
        /// The master catalogue. Near the end of the constructor it is replaced by a new sorted
        /// list. GetUpgrade, the save and load walks, OnLoadComplete, the StorageChanged reset and
        /// the loot walk all read this field, so they all see the list as it stands at that moment,
        /// including any later AddUpgrade or InsertUpgrade changes.
        /// </summary>
        private List<Upgrade> _upgrades = new List<Upgrade>();
        /// <summary>
        /// Filled once in the constructor and never rebuilt. Upgrades added later through
        /// AddUpgrade or InsertUpgrade never appear here, so GetRandomCraftableUpgrade never draws
        /// them and GetMaximumCraftableInput never counts their recipes.
        /// </summary>
        private List<Upgrade> _upgradesByCraftPoints = new List<Upgrade>();
        /// <summary>
        /// The coin balance. AddCoins clamps it at zero and RemoveCoins refuses to take it below
        /// zero. It can still hold a negative value if a save's Count attribute is negative,
        /// because long.Parse in LoadCoinState accepts a leading minus sign and nothing there
        /// clamps it.
        /// </summary>
        private long _coins;
        /// <summary>
        /// Zero means music off, and any other value is passed to TaptitudeGame.PlaySong. Neither
        /// SetSongSetting nor LoadSoundState checks the range, so whatever integer arrives is
        /// stored and played as it is.
        /// </summary>
        private int _songState;
        /// <summary>
        /// Copied into SoundManager.EffectsEnabled each time OnEffectsSettingChange runs. It is
        /// saved as the Effects attribute of the Sounds element.
        /// </summary>
        private bool _effectsOn;
        /// <summary>
        /// Normaliser for GetRandomLootUpgrade. Dividing each eligible item's inverse unit cost by
        /// this value scales the weights of the items it counted so that they add up to 1.
        /// </summary>
        private double _totalInversePriceForConsumableLoot;
        /// <summary>
        /// Normaliser for GetRandomCraftableUpgrade: the sum of 1 / CraftPoints over
        /// _upgradesByCraftPoints. It is 0 when that list is empty, and the walk then has no items
        /// to divide.
        /// </summary>
        private double _totalInverseCraftPointsForCraftableLoot;

        /// <summary>
        /// Assigned only near the end of the constructor. Update, SaveState, FlushState and TryLoad
        /// all dereference it, so none of them may run before that point.
        /// </summary>
        private StorageSystem _storage;

        /// <summary>
        /// Public field filled by the cast below. The constructor reaches SoundManager through it
        /// straight away, and the later LevelManager and service lookups go through it too. If the
        /// engine passed in is not a TaptitudeGame, it stays null and those calls throw.
        /// </summary>
        public TaptitudeGame TaptitudeGame;
        /// <summary>
        /// Order matters here: the service is registered, the catalogue and per-game sets are
        /// added, recipes are initialised, the Common upgrades are appended, then come the sort and
        /// the weight totals, the storage lookup, the first load, and the StorageChanged
        /// subscription. An upgrade added after a load has run gets no saved state until the next
        /// load.
        /// </summary>
        public UpgradeInventoryService(GameEngine game)
            : base(game)
        {
            // The as operator gives null instead of throwing when game is some other GameEngine
            // subtype.
            TaptitudeGame = game as TaptitudeGame;
            // These run with the fields at their defaults (song 0, effects off), so music and
            // effects stay off until OnLoadComplete applies the stored settings.
            OnMusicSettingChange();
            OnEffectsSettingChange();

            // The service is registered before the upgrades are built, so anything that looks it
            // up during construction can find it.
            game.Services.AddService(typeof(UpgradeInventoryService), this);

            // The second constructor argument is the name used for lookups and saves; compare the
            // Recipe Book entry further down with GetUpgrade("RecipeBook") in OnLoadComplete. Cost
            // 0 puts this entry in OnLoadComplete's free grant, which calls TryPurchase for each
            // level where IsVisible is true, here "coinminer".
            _upgrades.Add(new Upgrade(this, "Pick Axe", "PickAxe")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "Just a regular old pick axe.  Nothing special."
                },
                Cost = 0,
                IconPath = "Images\\CoinMiner\\axe1",
                VisibleLevels = new string[] { "coinminer" }
            });
            // A nonzero Cost keeps this entry out of the free grant. Its purchase state comes from
            // the save, from TryPurchase calls made elsewhere, or from the sharing pass if the
            // upgrade turns out to be sharable.
            _upgrades.Add(new Upgrade(this, "Strong Pick Axe", "StrongPickAxe")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "Dig deeper with this improved pick axe!  It is nearly twice as strong as the basic pick axe."
                },
                Cost = 1000,
                IconPath = "Images\\CoinMiner\\axe2",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Fish", "Fish")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "This fish isn't that good at digging, but it makes a funny squishy sound."
                },
                Cost = 1000,
                IconPath = "Images\\CoinMiner\\fish",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Shovel", "Shovel")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "The shovel gives you greater reach while digging."
                },
                Cost = 25000,
                IconPath = "Images\\CoinMiner\\shovel",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Diamond Pick Axe", "DiamondPickAxe")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "This axe can bust diamonds like it ain't no thing."
                },
                Cost = 50000,
                IconPath = "Images\\CoinMiner\\axe3",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Devil's Pick Axe", "DevilsPickAxe")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "The Devil lost his Pick Axe deep in the mine.  Buy now before he comes looking for it."
                },
                Cost = 500000,
                IconPath = "Images\\CoinMiner\\axe4",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Angel's Pick Axe", "AngelsPickAxe")
            {
                Category = "Tool",
                IsRadioToggle = true,
                Description = new string[] {
                    "You can feel the power of this holy pick axe!"
                },
                Cost = 1000000,
                IconPath = "Images\\CoinMiner\\axe5",
                VisibleLevels = new string[] { "coinminer" }
            });
            // Free entry in Category "Armor". The same Category text is used again by the shirt
            // and armor entries for "hurdlehero" further down. This class never reads Category, so
            // the only difference between the two groups here is their VisibleLevels.
            _upgrades.Add(new Upgrade(this, "No Armor", "NoArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "No Armor is stylish, but doesn't provide any protection from bangs."
                },
                Cost = 0,
                IconPath = "Images\\CoinMiner\\miner",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Chainmail Armor", "ChainArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "Chainmail Armor provides the miner with some protection against Bangs."
                },
                Cost = 200000,
                IconPath = "Images\\CoinMiner\\miner_chain",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Diamond Armor", "DiamondArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "Diamond Armor provides the miner with serious protection against Bangs.  Only the most hardcore miners can afford it."
                },
                Cost = 2000000,
                IconPath = "Images\\CoinMiner\\miner_diamond",
                VisibleLevels = new string[] { "coinminer" }
            });
            // Has no Category and is not consumable. Whether OnLoadComplete shares a purchase of
            // it across levels depends on IsSharable, which this entry leaves at the Upgrade
            // default.
            _upgrades.Add(new Upgrade(this, "Permanent Magnet", "PermanentMagnet")
            {
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This magnet is always on.  It will collect loot automatically."
                },
                Cost = 1000000,
                IconPath = "Images\\CoinMiner\\permanentmagnet",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Permanent Detonator", "PermanentDetonator")
            {
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This detonator always fires periodically.  It will blow up TNT automatically."
                },
                Cost = 5000000,
                IconPath = "Images\\CoinMiner\\permanentdetonator",
                VisibleLevels = new string[] { "coinminer" }
            });
            // A consumable visible in four levels. On each load, OnLoadComplete raises its
            // Quantity in every one of those levels up to the value QuantityMaxFromAnyLevel
            // reports, so stock held in "coinminer" also shows up in "craftitude", "swapcraft" and
            // "craftquiz".
            _upgrades.Add(new Upgrade(this, "Remote Detonator", "RemoteDetonator")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Use this upgrade to detonate all TNT on the screen."
                },
                Cost = 7500, PurchaseQuantity = 10,
                IconPath = "Images\\CoinMiner\\remotedetonator",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            _upgrades.Add(new Upgrade(this, "Treasure Key", "TreasureKey")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Use this upgrade to unlock all chests directly below you."
                },
                Cost = 1000, PurchaseQuantity = 10,
                IconPath = "Icons\\Upgrades\\treasurekey",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            _upgrades.Add(new Upgrade(this, "Magnet", "Magnet")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Each time you use the Magnet, all the loot on screen will be collected."
                },
                Cost = 7500, PurchaseQuantity = 10,
                IconPath = "Images\\CoinMiner\\magnet",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            _upgrades.Add(new Upgrade(this, "Auto Drill", "AutoDrill")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Each Auto Drill digs down into the ground.  Use this tool to mine large quantities of rare earth metals."
                },
                Cost = 50000, PurchaseQuantity = 50,
                IconPath = "Images\\CoinMiner\\autodrill",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            _upgrades.Add(new Upgrade(this, "Mega Drill", "MegaDrill")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "The Mega Drill is the latest in mining technology.  Each Mega Drill digs massive amounts of land.  Use this tool to break up the hardest of materials."
                },
                Cost = 100000, PurchaseQuantity = 25,
                IconPath = "Images\\CoinMiner\\megadrill",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            // CanLootDrop false keeps this entry out of the loot normaliser, GetRandomLootUpgrade
            // and GetRandomUpgrade. The craft-point list does not check CanLootDrop, so
            // GetRandomCraftableUpgrade can still return it if it has positive CraftPoints.
            _upgrades.Add(new Upgrade(this, "Explosion Pill", "ExplosionPill")
            {
                Category = "Consumable",
                CraftCategory = "Mining",
                IsConsumable = true,
                CanLootDrop = false,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                     "Watch out!  Explosion Pills are dangerous for your health.",
                     "Eat these to run down the clock when you are ready to return to camp."
                },
                Cost = 10000, PurchaseQuantity = 30,
                IconPath = "Images\\CoinMiner\\bang",
                VisibleLevels = new string[] { "coinminer", "craftitude", "swapcraft", "craftquiz" },
            });
            _upgrades.Add(new Upgrade(this, "Strength Shot", "StrengthShot")
            {
                Description = new string[] {
                    "Increases the miners strength."
                },
                Cost = 5000,
                IconPath = "Images\\CoinMiner\\strength",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Up Swing", "UpSwing")
            {
                Description = new string[] {
                    "Allows the miner to swing his axe upwards.",
                    "Smash those pesky blocks above you and collect the loot."
                },
                Cost = 15000,
                IconPath = "Icons\\Upgrades\\upswing",
                VisibleLevels = new string[] { "coinminer" }
            });
            _upgrades.Add(new Upgrade(this, "Stencil", "Stencil")
            {
                Description = new string[] {
                    "It's easier to trace...",
                    "With the Stencil enabled the reference image will not disappear, helping you to draw an even more perfect shape!"
                },
                Cost = 3000,
                IconPath = "Icons\\Upgrades\\stencil",
                VisibleLevels = new string[] { "drawheart", "drawstar", "drawtriangle", "drawcircle", "drawsquare", "drawshapes" }
            });
            _upgrades.Add(new Upgrade(this, "Sneak Peek", "SneakPeek")
            {
                Description = new string[] {
                    "Catch a glimpse of the card faces at the beginning of the game.",
                    "When you are ready, tap to continue - but don't stare too long!"
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\sneakpeek",
                VisibleLevels = new string[] { "memorymatch" }
            });
            _upgrades.Add(new Upgrade(this, "Blacker Jack", "BlackerJack")
            {
                Description = new string[] {
                    "Increases your payout when you get a Black Jack"
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\blackerjack",
                VisibleLevels = new string[] { "blackjack" }
            });
            _upgrades.Add(new Upgrade(this, "Soft Spot", "SoftSpot")
            {
                Description = new string[] {
                    "Makes the dealer hit on soft 17.",
                    "Soft 17 is a hand that totals 17 and contains an Ace counted as an 11."
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\softspot",
                VisibleLevels = new string[] { "blackjack" }
            });
            _upgrades.Add(new Upgrade(this, "Double Down", "DoubleDown")
            {
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "If your first flip is successful, your bet will be doubled and the coin will flip again.  Double or nothing!"
                },
                Cost = 2000,
                IconPath = "Icons\\Upgrades\\doubledown",
                VisibleLevels = new string[] { "headsup" }
            });
            // Cost 0 means each player gets this stakes option in all four of its levels on load.
            // The three paid "Stakes" entries after it are not granted that way.
            _upgrades.Add(new Upgrade(this, "Low Stakes", "LowStakes")
            {
                Category = "Stakes",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This is for people that don't have the courage to put real money on the line."
                },
                Cost = 0,
                IconPath = "Icons\\Upgrades\\lowstakes",
                VisibleLevels = new string[] { "coinslots", "blackjack", "videopoker", "wordup"}
            });
            _upgrades.Add(new Upgrade(this, "Up The Stakes", "UpTheStakes")
            {
                Category = "Stakes",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This upgrade increases your maximum bet by a factor of 10."
                },
                Cost = 500,
                IconPath = "Icons\\Upgrades\\upthestakes",
                VisibleLevels = new string[] { "coinslots", "blackjack", "videopoker", "wordup"}
            });
            _upgrades.Add(new Upgrade(this, "High Roller", "HighRoller")
            {
                Category = "Stakes",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This upgrade increases your maximum bet by a factor of 100."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\highroller",
                VisibleLevels = new string[] { "coinslots", "blackjack", "videopoker", "wordup"}
            });
            _upgrades.Add(new Upgrade(this, "The Whale", "TheWhale")
            {
                Category = "Stakes",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "This upgrade increases your maximum bet by a factor of 1,000."
                },
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\thewhale",
                VisibleLevels = new string[] { "coinslots", "blackjack", "videopoker", "wordup"}
            });
            _upgrades.Add(new Upgrade(this, "Color Reducer", "ColorReducer")
            {
                Description = new string[] {
                    "Removes three colors from the game.",
                    "Get better combos and higher scores!"
                },
                Cost = 2000,
                IconPath = "Icons\\Upgrades\\colorreducer",
                VisibleLevels = new string[] { "swapmatch" }
            });
            _upgrades.Add(new Upgrade(this, "Solid Base", "SolidBase")
            {
                Description = new string[] {
                    "Increases the width of the stacker base by one"
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\solidbase",
                VisibleLevels = new string[] { "stacker" }
            });
            _upgrades.Add(new Upgrade(this, "Color Enhancer", "ColorEnhancer")
            {
                Description = new string[] {
                    "Adds extra color to the game!"
                },
                Cost = 2000,
                IconPath = "Icons\\Upgrades\\colorenhancer",
                VisibleLevels = new string[] { "copycat" }
            });
            _upgrades.Add(new Upgrade(this, "Mind Boggler", "MindBoggler")
            {
                Description = new string[] {
                    "Adds additional buttons to the game.",
                    "Try this for an extra challenge!"
                },
                Cost = 7500,
                IconPath = "Icons\\Upgrades\\mindboggler",
                VisibleLevels = new string[] { "copycat" }
            });
            // A consumable visible in five levels. The top-up in OnLoadComplete evens out its
            // Quantity across all five, so a Hint left over in "copycat" is also available in
            // "elematch" and the craft games.
            _upgrades.Add(new Upgrade(this, "Hint", "Hint")
            {
                Category = "Consumable",
                CraftCategory = "Miscellaneous",
                IsUpgradeHudVisible = true,
                IsConsumable = true,
                PurchaseQuantity = 10,
                Description = new string[] {
                    "Consume one of these upgrades when you are stuck to reveal the next sequence.",
                    "Be careful and only use this when you need it!"
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\hint",
                VisibleLevels = new string[] { "copycat", "craftitude", "swapcraft", "craftquiz", "elematch" }
            });
            // Free entry in "PaddleInput", so it is granted in both paddle levels on load. Tilt
            // Paddle below costs 2500 and is not granted.
            _upgrades.Add(new Upgrade(this, "Touch Paddle", "TouchPaddle")
            {
                Description = new string[] {
                    "Control the paddles with touch input."
                },
                Cost = 0,
                Category = "PaddleInput",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\touchpaddle",
                VisibleLevels = new string[] { "ballypaddle", "brickbreaker" }
            });
            _upgrades.Add(new Upgrade(this, "Tilt Paddle", "TiltPaddle")
            {
                Description = new string[] {
                    "Control the paddles with tilt input."
                },
                Cost = 2500,
                Category = "PaddleInput",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\tiltpaddle",
                VisibleLevels = new string[] { "ballypaddle", "brickbreaker" }
            });
            _upgrades.Add(new Upgrade(this, "Quick Start", "QuickStart1")
            {
                Description = new string[] {
                    "Starts Velranex with a huge bounce to take you where the action's at."
                },
                Cost = 10000,
                IconPath = "Icons\\Upgrades\\quickstart1",
                VisibleLevels = new string[] { "ballybounce" }
            });
            _upgrades.Add(new Upgrade(this, "Ninja Boots", "NinjaBoots")
            {
                Category = "VelranexBoots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Bounce off breaking platforms without breaking them!",
                    "Velranex can only wear one pair of boots at a time."
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\ninjaboots",
                VisibleLevels = new string[] { "ballybounce", "ballyninja" }
            });
            _upgrades.Add(new Upgrade(this, "Rubber Boots", "RubberBoots")
            {
                Category = "VelranexBoots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Get an extra boost from green platforms!",
                    "Velranex can only wear one pair of boots at a time."
                },
                Cost = 7500,
                IconPath = "Icons\\Upgrades\\rubberboots",
                VisibleLevels = new string[] { "ballybounce" }
            });
            _upgrades.Add(new Upgrade(this, "Fire Boots", "FireBoots")
            {
                Category = "VelranexBoots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Bounce off red platforms without dying!",
                    "Velranex can only wear one pair of boots at a time."
                },
                Cost = 15000,
                IconPath = "Icons\\Upgrades\\fireboots",
                VisibleLevels = new string[] { "ballybounce", "ballyninja" }
            });
            _upgrades.Add(new Upgrade(this, "Stunted Growth", "StuntedGrowth")
            {
                Description = new string[] {
                    "Allows Nom Nom to eat more before growing."
                },
                Cost = 8000,
                IconPath = "Icons\\Upgrades\\stuntedgrowth",
                VisibleLevels = new string[] { "nomnomsnake" }
            });
            _upgrades.Add(new Upgrade(this, "Inertial Dampener", "InertialDampener")
            {
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Reduces bouncing effects."
                },
                Cost = 3000,
                IconPath = "Icons\\Upgrades\\inertialdampener",
                VisibleLevels = new string[] { "colorsort", "ballydrop" }
            });
            // One upgrade visible in nine levels. Each level keeps its own UpgradeState, found by
            // level ID through GetUpgradeState, so buying or enabling it in one level does not
            // change another level's state here.
            _upgrades.Add(new Upgrade(this, "Oopsie", "Oopsie")
            {
                Description = new string[] {
                    "Your first mistake will be ignored."
                },
                Cost = 1000,
                IconPath = "Icons\\Upgrades\\oopsie",
                VisibleLevels = new string[] { "buster", "balljuggler", "bombdiffuser", "collectdodge", "linedodge", "stayinsidedodge", "dodgeball", "shapeninja", "remembory" }
            });
            // Consumable with no Category. This class never reads Category, so leaving it unset
            // does not keep the entry out of loot or out of the quantity top-up.
            _upgrades.Add(new Upgrade(this, "Draw One", "DrawOne")
            {
                CraftCategory = "Miscellaneous",
                Description = new string[] {
                    "Draw just one card at a time by using this upgrade in Solitaire."
                },
                Cost = 10000,
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsUpgradeHudVisible = true,
                IconPath = "Icons\\Upgrades\\drawone",
                VisibleLevels = new string[] { "solitaire", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Auto Scribble", "AutoScribble")
            {
                Category = "scribble",
                CraftCategory = "Miscellaneous",
                Description = new string[] {
                    "Automatically fill in a square with the valid options."
                },
                Cost = 1000,
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsUpgradeHudVisible = true,
                IconPath = "Icons\\Upgrades\\autoscribble",
                VisibleLevels = new string[] { "sudoku", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Mega Scribble", "MegaScribble")
            {
                Category = "scribble",
                CraftCategory = "Miscellaneous",
                Description = new string[] {
                    "Fills in all open squares with the valid options."
                },
                Cost = 10000,
                IsConsumable = true,
                PurchaseQuantity = 1,
                IsUpgradeHudVisible = true,
                IconPath = "Icons\\Upgrades\\megascribble",
                VisibleLevels = new string[] { "sudoku", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Puzzle Genie", "PuzzleBuddy")
            {
                Description = new string[] {
                    "Points out your invalid entries."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\puzzlegenie",
                VisibleLevels = new string[] { "sudoku" }
            });
            // Free entry in "PuzzleDifficulty", granted in both "sudoku" and "minesweeper" on
            // load. The medium and hard entries after it are paid.
            _upgrades.Add(new Upgrade(this, "Easy Mode", "EasyMode")
            {
                Description = new string[] {
                    "Easy puzzle, but you get less points than the other modes."
                },
                Category = "PuzzleDifficulty",
                IsRadioToggle = true,
                Cost = 0,
                IconPath = "Icons\\Upgrades\\easymode",
                VisibleLevels = new string[] { "sudoku", "minesweeper" }
            });
            _upgrades.Add(new Upgrade(this, "Medium Mode", "MediumMode")
            {
                Description = new string[] {
                    "Medium difficulty puzzle that gives you bonus points."
                },
                Category = "PuzzleDifficulty",
                IsRadioToggle = true,
                Cost = 1500,
                IconPath = "Icons\\Upgrades\\mediummode",
                VisibleLevels = new string[] { "sudoku", "minesweeper" }
            });
            _upgrades.Add(new Upgrade(this, "Hard Mode", "HardMode")
            {
                Description = new string[] {
                    "Hard difficulty puzzle that gives you lots of bonus points."
                },
                Category = "PuzzleDifficulty",
                IsRadioToggle = true,
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\hardmode",
                VisibleLevels = new string[] { "sudoku", "minesweeper" }
            });
            _upgrades.Add(new Upgrade(this, "Pro Tap", "MineSweeperProTap")
            {
                Description = new string[] {
                    "When enabled, tapping a square with a number in it will automatically hit the squares around it if there are the same number of flags as the square's number.",
                    "This will only apply when you are not in 'flag mode'."
                },
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\puzzlegenie",
                VisibleLevels = new string[] { "minesweeper" }
            });
            // Free entry in the "shot" group for "ballydefense". The faster shot below costs 25000
            // and has to be bought.
            _upgrades.Add(new Upgrade(this, "Normal Shot", "VelranexDefenseNormalShot")
            {
                Description = new string[] {
                    "Standard shot to defend Velranex!"
                },
                Cost = 0,
                Category = "shot",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                IconPath = "Icons\\Upgrades\\normalmissleshot",
                VisibleLevels = new string[] { "ballydefense" }
            });
            _upgrades.Add(new Upgrade(this, "Small Shot", "VelranexDefenseSmallShot")
            {
                Description = new string[] {
                    "Provides a smaller, but faster, missile to defend Velranex."
                },
                Cost = 25000,
                Category = "shot",
                IsRadioToggle = true,
                IsUpgradeHudVisible = true,
                IconPath = "Icons\\Upgrades\\smallmissleshot",
                VisibleLevels = new string[] { "ballydefense" }
            });
            _upgrades.Add(new Upgrade(this, "In The Zone", "InTheZone")
            {
                Description = new string[] {
                    "Provides a moving hot zone worth bonus points."
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\inthezone",
                VisibleLevels = new string[] { "ultratapper" }
            });
            _upgrades.Add(new Upgrade(this, "Fat Finger", "FatFinger")
            {
                Description = new string[] {
                    "With Fat Finger enabled, the game has larger circles making it easier to play."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\fatfinger",
                VisibleLevels = new string[] { "stayinside", "twister" }
            });
            _upgrades.Add(new Upgrade(this, "Sequential Vision", "SequentialVision")
            {
                Description = new string[] {
                    "Highlights the next number in the sequence after a short delay."
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\sequentialvision",
                VisibleLevels = new string[] { "tapsequence" }
            });
            // Visible in twelve levels. It is not consumable, so the quantity top-up does not
            // apply, and a purchase in one level reaches the others only if IsSharable is true for
            // this entry.
            _upgrades.Add(new Upgrade(this, "Bling Bling", "Bling")
            {
                Description = new string[] {
                    "With Bling Bling enabled, bonus coins will be made available in this game."
                },
                Cost = 500,
                IconPath = "Icons\\Upgrades\\blingbling",
                VisibleLevels = new string[] { "ballybounce", "ballydrop", "ballypaddle", "nomnomsnake", "swapmatch", "copycat", "linedodge",
                    "buster", "bubblebooyah", "ballyninja", "shootinggallery", "remembory" }
            });
            _upgrades.Add(new Upgrade(this, "Ice Bling", "IceBling")
            {
                Description = new string[] {
                    "With Ice Bling enabled, diamonds will be made available in this game."
                },
                Cost = 5000,
                IconPath = "Images\\CoinMiner\\diamond",
                VisibleLevels = new string[] { "ballybounce", "ballydrop", "ballypaddle", "linedodge", "shapeninja", "ultratapper",
                    "buster", "bubblebooyah", "ballyninja", "shootinggallery", "remembory" }
            });
            // The display name "Speed Boots" appears again further down with the serialize name
            // HHSpeedBoots. Lookups and saves use the serialize name, so the repeated display name
            // causes no clash.
            _upgrades.Add(new Upgrade(this, "Speed Boots", "SpeedBoots")
            {
                Description = new string[] {
                    "Increases speed."
                },
                Cost = 1500,
                IconPath = "Images\\CoinMiner\\speedboots",
                VisibleLevels = new string[] { "coinminer", "swapmatch", "copycat", "nomnomsnake" }
            });
            _upgrades.Add(new Upgrade(this, "Normal Thrower", "NormalThrower")
            {
                Category = "ThrowSpeed",
                IsRadioToggle = true,
                Description = new string[] {
                    "Throw stars at normal speed!"
                },
                Cost = 0,
                VisibleLevels = new string[] { "throwingstar2" }
            });
            _upgrades.Add(new Upgrade(this, "Quick Thrower", "QuickThrower")
            {
                Category = "ThrowSpeed",
                IsRadioToggle = true,
                Description = new string[] {
                    "Throw stars twice as fast!"
                },
                Cost = 25000,
                IconPath = "Icons\\Upgrades\\quickshots",
                VisibleLevels = new string[] { "throwingstar2" }
            });
            _upgrades.Add(new Upgrade(this, "Kevlar Vest", "KevlarVest")
            {
                Category = "GunAccessory",
                Description = new string[] {
                    "Feel secure in this state of the art kevlar vest",
                    "Bangs from targets reduce less time."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\kevlarvest",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Quick Reload", "QuickReload")
            {
                Category = "GunAccessory",
                Description = new string[] {
                    "Reload your gun twice as fast."
                },
                Cost = 10000,
                IconPath = "Icons\\Upgrades\\quickreload",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            // Normal Ammo, Normal Shots and Normal Gun are the free entries of the "Ammo",
            // "GunShots" and "GunType" groups. All three are visible only in "shootinggallery", so
            // a new save gets each of them there on load.
            _upgrades.Add(new Upgrade(this, "Normal Ammo", "NormalAmmo")
            {
                Category = "Ammo",
                IsRadioToggle = true,
                Description = new string[] {
                    "Gun holds up to 6 bullets."
                },
                Cost = 0,
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Ammo Boost 1", "AmmoBoost1")
            {
                Category = "Ammo",
                IsRadioToggle = true,
                Description = new string[] {
                    "Gun holds up to 8 bullets"
                },
                Cost = 25000,
                IconPath = "Icons\\Upgrades\\ammoboost1",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Ammo Boost 2", "AmmoBoost2")
            {
                Category = "Ammo",
                IsRadioToggle = true,
                Description = new string[] {
                    "Gun holds up to 10 bullets"
                },
                Cost = 75000,
                IconPath = "Icons\\Upgrades\\ammoboost2",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Ammo Boost 3", "AmmoBoost3")
            {
                Category = "Ammo",
                IsRadioToggle = true,
                Description = new string[] {
                    "Gun holds up to 12 bullets"
                },
                Cost = 250000,
                IconPath = "Icons\\Upgrades\\ammoboost3",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Normal Shots", "NormalShots")
            {
                Category = "GunShots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Shoot your gun at normal speed."
                },
                Cost = 0,
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Quick Shots", "QuickShots")
            {
                Category = "GunShots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Shoot your gun 30% faster than normal."
                },
                Cost = 25000,
                IconPath = "Icons\\Upgrades\\quickshots",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Lightning Shots", "LightningShots")
            {
                Category = "GunShots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Shoot your gun 60% faster than normal."
                },
                Cost = 100000,
                IconPath = "Icons\\Upgrades\\lightningshots",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Normal Gun", "NormalGun")
            {
                Category = "GunType",
                IsRadioToggle = true,
                Description = new string[] {
                    "Regular gun, shoots once per tap."
                },
                Cost = 0,
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Burst Fire Gun", "BurstFireGun")
            {
                Category = "GunType",
                IsRadioToggle = true,
                Description = new string[] {
                    "Fires up to 3 bullets while your finger is down.",
                    "Burst speed is based on gun firing speed, so pair this with Lightning Shots for best results."
                },
                Cost = 150000,
                IconPath = "Icons\\Upgrades\\burstfiregun",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            _upgrades.Add(new Upgrade(this, "Automatic Gun", "AutomaticGun")
            {
                Category = "GunType",
                IsRadioToggle = true,
                Description = new string[] {
                    "Hold your finger down for continuous fire.",
                    "Autofire speed is based on gun firing speed, so pair this with Lightning Shots for best results."
                },
                Cost = 2500000,
                IconPath = "Icons\\Upgrades\\automaticgun",
                VisibleLevels = new string[] { "shootinggallery" }
            });
            // Free entry of the "combos" group, granted in all three of its levels. Super, Mega
            // and Ultra Combos cost 5000, 15000 and 50000.
            _upgrades.Add(new Upgrade(this, "Normal Combos", "NormalCombos")
            {
                IsRadioToggle = true,
                Category = "combos",
                Description = new string[] {
                    "Normal bonus for longer chains."
                },
                Cost = 0,
                VisibleLevels = new string[] { "shapeninja", "bubblebooyah", "mathemagician" }
            });
            _upgrades.Add(new Upgrade(this, "Super Combos", "SuperCombos")
            {
                IsRadioToggle = true,
                Category = "combos",
                Description = new string[] {
                    "Increases combo bonuses exponentially for longer chains."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\supercombos",
                VisibleLevels = new string[] { "shapeninja", "bubblebooyah", "mathemagician" }
            });
            _upgrades.Add(new Upgrade(this, "Mega Combos", "MegaCombos")
            {
                IsRadioToggle = true,
                Category = "combos",
                Description = new string[] {
                    "Increases combo bonuses exponentially for longer chains.",
                    "More effective than Super Combos."
                },
                Cost = 15000,
                IconPath = "Icons\\Upgrades\\megacombos",
                VisibleLevels = new string[] { "shapeninja", "bubblebooyah", "mathemagician" }
            });
            _upgrades.Add(new Upgrade(this, "Ultra Combos", "UltraCombos")
            {
                IsRadioToggle = true,
                Category = "combos",
                Description = new string[] {
                    "Increases combo bonuses exponentially for longer chains.",
                    "More effective than Mega Combos."
                },
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\ultracombos",
                VisibleLevels = new string[] { "shapeninja", "bubblebooyah", "mathemagician" }
            });
            _upgrades.Add(new Upgrade(this, "Heart Breaker", "HeartBreaker")
            {
                Description = new string[] {
                    "Makes heart shapes worth 5 points instead of 1."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\heartbreaker",
                VisibleLevels = new string[] { "shapeninja" }
            });
            _upgrades.Add(new Upgrade(this, "Tilt Bubbles", "TiltBubbles")
            {
                Description = new string[] {
                    "Control the direction of gravity by tilting your device."
                },
                Cost = 8000,
                IconPath = "Icons\\Upgrades\\tiltbubbles",
                VisibleLevels = new string[] { "bubblebooyah" }
            });
            _upgrades.Add(new Upgrade(this, "Lucky Charm", "LuckyCharm")
            {
                Description = new string[] {
                    "Feeling lucky?  Well with this charm you will be!"
                },
                Cost = 3000,
                IconPath = "Images\\CoinMiner\\charm",
                VisibleLevels = new string[] { "coinminer", "headsup" }
            });
            _upgrades.Add(new Upgrade(this, "Hour Glass", "HourGlass")
            {
                Description = new string[] {
                    "Increases the amount of time added for time bonuses."
                },
                Cost = 7500,
                IconPath = "Images\\CoinMiner\\hourglass",
                VisibleLevels = new string[] { "coinminer", "swapmatch", "ballydrop", "bubblebooyah", "mathemagician" }
            });
            _upgrades.Add(new Upgrade(this, "Control Freak", "ControlFreak")
            {
                Description = new string[] {
                    "Increases the tilt sensitivity and speed.",
                    "This can be difficult to master, but it is very rewarding!"
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\controlfreak",
                VisibleLevels = new string[] { "collectdodge", "linedodge", "stayinsidedodge", "dodgeball" }
            });
            _upgrades.Add(new Upgrade(this, "Black Hole", "BlackHole")
            {
                Description = new string[] {
                    "Increases the effect of gravity on everything in the game!"
                },
                Cost = 2500,
                IconPath = "Icons\\Upgrades\\blackhole",
                IsUpgradeHudVisible = true,
                VisibleLevels = new string[] { "madrush", "laprush", "splitrush", "waypointrush", "interferencerush", "ballydrop" }
            });
            _upgrades.Add(new Upgrade(this, "Karate Training", "KarateTraining")
            {
                Description = new string[] {
                    "Master the techniques of Karate.",
                    "Kick through breakable platforms without bouncing."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\karatetraining",
                IsUpgradeHudVisible = true,
                VisibleLevels = new string[] { "ballydrop" }
            });
            // GetRandomLootUpgrade returns this entry by its serialize name "DoubleJump" when all
            // 500 draws fail. Renaming that second argument would make the fallback return null.
            _upgrades.Add(new Upgrade(this, "Double Jump", "DoubleJump")
            {
                IsConsumable = true,
                PurchaseQuantity = 5,
                IsUpgradeHudVisible = true,
                CraftCategory = "Miscellaneous",
                Description = new string[] {
                    "After bouncing, tap the screen to bounce again.",
                    "Double Jump may cancel the effects of special platforms."
                },
                Cost = 1000,
                IconPath = "Icons\\Upgrades\\doublejump",
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballyninja", "craftitude", "swapcraft", "craftquiz" }
            });
            // Free, so it is granted in each of its seven levels. Unlike the paid hats it does not
            // set IsSharable, but the free grant already covers every level where it is visible.
            _upgrades.Add(new Upgrade(this, "No Hat", "NoHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Some people are too poor for a Velranex hat."
                },
                Cost = 0,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            // IsSharable true and not consumable. OnLoadComplete calls TryAward(1) on it once for
            // each of the seven levels in AllLevels where its state shows it as purchased.
            _upgrades.Add(new Upgrade(this, "Dunce Cap", "DunceCap")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Derp!"
                },
                Cost = 500,
                IconPath="Images\\Velranex\\duncecap",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Top Hat", "TopHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "High scores require high class."
                },
                Cost = 2000,
                IconPath="Images\\Velranex\\tophat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Santa Hat", "SantaHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Ho Ho Hop your way to the top of the leaderboards!"
                },
                Cost = 6000,
                IconPath="Images\\Velranex\\santahat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
             _upgrades.Add(new Upgrade(this, "Afro Hair", "AfroHair")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "This is Velranex's natural hair style, he normally shaves his head."
                },
                Cost = 12000,
                IconPath="Images\\Velranex\\afrohair",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Hustler Hat", "HustlerHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex is not just a ball, he's a baller."
                },
                Cost = 20000,
                IconPath="Images\\Velranex\\hustlerhat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Brain Hat", "BrainHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex is smarter with this hat.",
                    "brought to you by IronCrow"
                },
                Cost = 50000,
                IconPath="Images\\Velranex\\brainhat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
             _upgrades.Add(new Upgrade(this, "Flight Helmet", "FlightHelmet")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "When Velranex isn't jumping around he likes to fly jets.",
                    "brought to you by velvetkite (aka pbrook)"
                },
                Cost = 100000,
                IconPath="Images\\Velranex\\flighthelmet",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Kings Crown", "KingsCrown")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Show the world how rich and powerful you are!"
                },
                Cost = 1000000,
                IconPath="Images\\Velranex\\kingscrown",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Ninja Headband", "NinjaHeadband")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "I know Kung-Fu!"
                },
                Cost = 5000000,
                IconPath="Images\\Velranex\\ninjaband",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Pumpkin Hat", "PumpkinHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Trick-or-Treat!"
                },
                Cost = 10000000,
                IconPath = "Images\\Velranex\\pumpkinhat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Football Helmet", "FootballHat")
            {
                SubpageCategory = "Hat",
                Category = "Hat",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex loves playing football.",
                    "brought to you by tk swoosh (aka ember22)"
                },
                Cost = 500000,
                IconPath="Images\\Velranex\\footballhat",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            // Free default of the "Eyes" group, granted in its seven levels on load.
            // SubpageCategory is set on this and the other face entries but is never read in this
            // class.
            _upgrades.Add(new Upgrade(this, "No Eyes", "NoEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex doesn't need to see."
                },
                Cost = 0,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Googly Eyes", "GooglyEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Super zany, but better than nothing!"
                },
                Cost = 2000,
                IconPath = "Images\\Velranex\\googlyeyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Sexy Eyes", "SexyEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Hey there..."
                },
                Cost = 8000,
                IconPath = "Images\\Velranex\\sexyeyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Green Eyes", "GreenEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Great pair of normal looking eyes."
                },
                Cost = 8000,
                IconPath = "Images\\Velranex\\greeneyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Mean Eyes", "MeanEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Make velranex look mean, even though he's not!"
                },
                Cost = 25000,
                IconPath = "Images\\Velranex\\meaneyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Hipster Eyes", "HipsterEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex was wearing these before being a Hipster was cool"
                },
                Cost = 100000,
                IconPath = "Images\\Velranex\\glasseseyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Cyclops Eye", "CyclopsEye")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Sometimes one eye is better than two",
                    "brought to you by tk swoosh (aka ember22)"
                },
                Cost = 200000,
                IconPath = "Images\\Velranex\\cyclopseye",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Zombie Eyes", "ZombieEyes")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "Zombies have crazy eyes like they want to eat your brains.",
                    "brought to you by IronCrow"
                },
                Cost = 300000,
                IconPath = "Images\\Velranex\\zombieeyes",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Aviator Glasses", "AviatorGlasses")
            {
                SubpageCategory = "Eyes",
                Category = "Eyes",
                IsRadioToggle = true,
                Description = new string[] {
                    "These glasses look so cool Velranex wears them everywhere he goes.",
                    "brought to you by velvetkite (aka pbrook)"
                },
                Cost = 200000,
                IconPath = "Images\\Velranex\\aviatorglasses",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            // Free default of the "Mouth" group. Like No Hat and No Eyes, it has no IconPath and
            // relies on the free grant to be owned in each visible level.
            _upgrades.Add(new Upgrade(this, "No Mouth", "NoMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "..."
                },
                Cost = 0,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Frown Mouth", "FrownMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Make Velranex look down on his luck."
                },
                Cost = 500,
                IconPath = "Images\\Velranex\\frownmouth_white",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Smile Mouth", "SmileMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Turn that frown upside down!"
                },
                Cost = 2500,
                IconPath = "Images\\Velranex\\smilemouth_white",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Laugh Mouth", "LaughMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "lol"
                },
                Cost = 5000,
                IconPath = "Images\\Velranex\\laughmouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Tongue Mouth", "TongueMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Lick your way to the top of the leaderboards!"
                },
                Cost = 10000,
                IconPath = "Images\\Velranex\\tonguemouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Sexy Mouth", "SexyMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Ooh la la!"
                },
                Cost = 20000,
                IconPath = "Images\\Velranex\\sexymouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Happy Mouth", "HappyMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Say cheese!"
                },
                Cost = 50000,
                IconPath = "Images\\Velranex\\happymouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Angry Mouth", "AngryMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Grr!"
                },
                Cost = 75000,
                IconPath = "Images\\Velranex\\angrymouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Spitting Mouth", "SpittingMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex's got a bad habit."
                },
                Cost = 100000,
                IconPath = "Images\\Velranex\\spitmouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Stupid Mouth", "StupidMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex's IQ drops 50% with this mouth."
                },
                Cost = 250000,
                IconPath = "Images\\Velranex\\stupidmouth_white",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Monster Mouth", "MonsterMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex gains +10 to Scary with this mouth."
                },
                Cost = 500000,
                IconPath = "Images\\Velranex\\monstermouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Stitched Mouth", "StitchedMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "This mouth is stitched shut to keep Velranex quiet.",
                    "brought to you by IronCrow"
                },
                Cost = 1000000,
                IconPath = "Images\\Velranex\\stitchedmouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            _upgrades.Add(new Upgrade(this, "Half Smile", "HalfSmileMouth")
            {
                SubpageCategory = "Mouth",
                Category = "Mouth",
                IsRadioToggle = true,
                Description = new string[] {
                    "Velranex is too cool to give a full smile, half a smile is all he needs.",
                    "brought to you by velvetkite (aka pbrook)"
                },
                Cost = 20000,
                IconPath = "Images\\Velranex\\halfsmilemouth",
                IsSharable = true,
                VisibleLevels = new string[] { "ballydrop", "ballybounce", "ballypaddle", "ballyninja", "throwingstar2", "ballydefense", "ballymadness" }
            });
            // A consumable visible in six levels. Its stock is evened out across "shapeninja",
            // "buster", "elematch" and the three craft games on each load.
            _upgrades.Add(new Upgrade(this, "Slow Mo", "SlowMo")
            {
                IsConsumable = true,
                PurchaseQuantity = 5,
                IsUpgradeHudVisible = true,
                CraftCategory = "Miscellaneous",
                Description = new string[] {
                    "Consume this to slow down time."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\slowmo",
                VisibleLevels = new string[] { "shapeninja", "buster", "craftitude", "swapcraft", "craftquiz", "elematch" }
            });
            // Loot Collector and Inspector are both free entries in "Tools" for "fishfeeder", so
            // both are owned there from the first load. The consumable feed and pill entries in
            // the same Category are paid.
            _upgrades.Add(new Upgrade(this, "Loot Collector", "LootCollector")
            {
                IsRadioToggle = true,
                Category = "Tools",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "When selected, allows you to collect loot by tapping on the screen.",
                    "Use this tool when you need some quick cash."
                },
                Cost = 0,
                IconPath = "Icons\\Upgrades\\collect",
                VisibleLevels = new string[] { "fishfeeder" }
            });
            _upgrades.Add(new Upgrade(this, "Inspector", "Inspector")
            {
                IsRadioToggle = true,
                Category = "Tools",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "When selected, allows you to inspect fish details by tapping on the screen.",
                    "Use this tool to track progress, buy upgrades, and to sell fish."
                },
                Cost = 0,
                IconPath = "Icons\\Upgrades\\inspect",
                VisibleLevels = new string[] { "fishfeeder" }
            });
            // Both IsConsumable and IsRadioToggle are set. The top-up in OnLoadComplete calls
            // SetIsEnabled(id, true) for each visible level that receives stock, so this tool is
            // switched on in those levels as well as given the stock.
            _upgrades.Add(new Upgrade(this, "Fish Sprinkles", "FishSprinkles")
            {
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsRadioToggle = true,
                Category = "Tools",
                IsUpgradeHudVisible = true,
                CraftCategory = "Fish",
                Description = new string[] {
                    "When selected, allows you to feed fish by tapping on the screen.",
                    "Use this tool when you see a chicken wing icon near a fish.",
                    "Not all fish like to eat sprinkles."
                },
                Cost = 500,
                IconPath = "Icons\\Upgrades\\flakes",
                VisibleLevels = new string[] { "fishfeeder", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Fish Pellets", "FishPellets")
            {
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsRadioToggle = true,
                Category = "Tools",
                CraftCategory = "Fish",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "When selected, allows you to feed fish by tapping on the screen.",
                    "Use this tool when you seek a chicken wing icon near a fish.",
                    "Not all fish like to eat pellets."
                },
                Cost = 2000,
                IconPath = "Icons\\Upgrades\\pellet",
                VisibleLevels = new string[] { "fishfeeder", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Blue Birth Pill", "BlueBirthPill")
            {
                IsConsumable = true,
                PurchaseQuantity = 5,
                IsRadioToggle = true,
                Category = "Tools",
                CraftCategory = "Fish",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "When fish are in labor, give them this pill to help them give birth."
                },
                Cost = 15000,
                IconPath = "Icons\\Upgrades\\bluepill",
                VisibleLevels = new string[] { "fishfeeder", "craftitude", "swapcraft", "craftquiz" }
            });
            // PurchaseQuantity 1 at Cost 5000000. As a consumable, its single-unit stock is still
            // copied across all four visible levels by the top-up on load.
            _upgrades.Add(new Upgrade(this, "Golden Birth Pill", "GoldenBirthPill")
            {
                IsConsumable = true,
                PurchaseQuantity = 1,
                IsRadioToggle = true,
                Category = "Tools",
                CraftCategory = "Fish",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "When a horsey fish is in labor, give it this pill and it will produce a Golden Guppy.",
                    "Be very careful not to accidentally drop this pill at the wrong time or you could waste it!",
                    "WARNING: Mommy fish don't like Golden Birth Pills."
                },
                Cost = 5000000,
                IconPath = "Icons\\Upgrades\\goldpill",
                VisibleLevels = new string[] { "fishfeeder", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Seaweed", "Seaweed")
            {
                Category = "Decoration",
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Add this decoration to your fish tank to give it a more natural look."
                },
                Cost = 500000,
                IconPath = "Icons\\Upgrades\\seaweed",
                VisibleLevels = new string[] { "fishfeeder" }
            });
            _upgrades.Add(new Upgrade(this, "Starfish", "Starfish")
            {
                Category = "Decoration",
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Add this decoration to your fish tank to give it a more exotic look."
                },
                Cost = 1000000,
                IconPath = "Images\\FishFeeder\\starfish",
                VisibleLevels = new string[] { "fishfeeder" }
            });
            _upgrades.Add(new Upgrade(this, "Phoenix Down", "PhoenixDown")
            {
                Category = "ExtraTools",
                CraftCategory = "Fish",
                IsConsumable = true,
                PurchaseQuantity = 1,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Revives starved fish.",
                    "Fish come back with less experience, but it's better than being dead!",
                    "Only the last 50 fish to starve can be revived."
                },
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\pheonixdown",
                VisibleLevels = new string[] { "fishfeeder", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Fish Baggie", "FishBaggie")
            {
                Category = "ExtraTools",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Allows you to drop crafted fish into your tank.",
                    "Play Craftitude to create each type of fish from raw ingredients."
                },
                Cost = 50000,
                IconPath = "Icons\\Upgrades\\fishbaggie",
                VisibleLevels = new string[] { "fishfeeder" }
            });
            // Visible in "blots" and "moonminer" as well as the hero and craft games, so the
            // top-up evens out its stock across all six levels.
            _upgrades.Add(new Upgrade(this, "Health Potion", "HealthPotion")
            {
                Category = "Consumable",
                CraftCategory = "Miscellaneous",
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Recovers 10 HP",
                    "On sale now!"
                },
                Cost = 1000,
                IconPath = "Icons\\HurdleHero\\HealthPotion",
                VisibleLevels = new string[] { "hurdlehero", "craftitude", "swapcraft", "blots", "craftquiz", "moonminer" }
            });
            _upgrades.Add(new Upgrade(this, "Magic Potion", "MagicPotion")
            {
                Category = "Consumable",
                CraftCategory = "Miscellaneous",
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Recovers 10 MP",
                    "On sale now!"
                },
                Cost = 1500,
                IconPath = "Icons\\HurdleHero\\MagicPotion",
                VisibleLevels = new string[] { "hurdlehero", "craftitude", "swapcraft", "craftquiz" }
            });
            _upgrades.Add(new Upgrade(this, "Stamina Potion", "StaminaPotion")
            {
                Category = "Consumable",
                CraftCategory = "Miscellaneous",
                IsConsumable = true,
                PurchaseQuantity = 10,
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Recovers 10 SP",
                    "On sale now!"
                },
                Cost = 1000,
                IconPath = "Icons\\HurdleHero\\StaminaPotion",
                VisibleLevels = new string[] { "hurdlehero", "tapandfield", "craftitude", "swapcraft", "craftquiz" }
            });
            // Cost 0, so it is bought for "tapandfield" on every load. Its on or off choice
            // therefore comes from the enabled flag in its level state, not from purchase.
            _upgrades.Add(new Upgrade(this, "Right Side Jump", "RightSideJump")
            {
                Description = new string[] {
                    "When turned On, the Jump and Throw button will be on the right.",
                    "When turned Off, the Jump and Throw button will be on the left."
                },
                Cost = 0,
                IconPath = "Icons\\play",
                VisibleLevels = new string[] { "tapandfield" },
            });
            // The only free spell here, granted in "hurdlehero" on load. The other three spells
            // use the award-only setup.
            _upgrades.Add(new Upgrade(this, "Spell: Rejuvenate", "RejuvinateSpell")
            {
                IsRadioToggle = true,
                Category = "Spells",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "While casting, your hero will regain 10 Health and Stamina per second."
                },
                Cost = 0,
                IconPath = "Icons\\HurdleHero\\RejuvinateSpell",
                VisibleLevels = new string[] { "hurdlehero"}
            });
            // A cost of int.MaxValue together with IsPurchasable false means this spell can only
            // be awarded, never bought.
            _upgrades.Add(new Upgrade(this, "Spell: Barrier", "BarrierSpell2")
            {
                IsRadioToggle = true,
                Category = "Spells",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Charge up a barrier shield which absorbs impacts with obstacles.",
                    "The longer you cast, the more barrier charges appear - up to 5 charges.",
                    "An impact with an obstacle removes a barrier charge, and prevents all damage.",
                    "This spell is awarded to you for making it to Beginner's Pass"
                },
                Cost = int.MaxValue,
                IsPurchasable = false,
                IconPath = "Icons\\HurdleHero\\BarrierSpell",
                VisibleLevels = new string[] { "hurdlehero"}
            });
            // Same award-only setup as the barrier spell. Its Cost is not 0, so the free grant in
            // OnLoadComplete skips it.
            _upgrades.Add(new Upgrade(this, "Spell: Dash", "DashSpell2")
            {
                IsRadioToggle = true,
                Category = "Spells",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Use Magic to dash forward with lighting speed.",
                    "In air, you will come to a halt when the dash is finished.",
                    "This spell is awarded to you for making it to Brandon's Byway.",
                },
                Cost = int.MaxValue,
                IsPurchasable = false,
                IconPath = "Icons\\HurdleHero\\DashSpell",
                VisibleLevels = new string[] { "hurdlehero"}
            });
            _upgrades.Add(new Upgrade(this, "Spell: Shrinky", "ShrinkySpell2")
            {
                IsRadioToggle = true,
                Category = "Spells",
                IsUpgradeHudVisible = true,
                Description = new string[] {
                    "Use Magic shrink to smaller proportions",
                    "Shrinky remains active until uncast or Magic runs out.",
                    "This spell is awarded to you for making it to Steve's Starry Way."
                },
                Cost = int.MaxValue,
                IsPurchasable = false,
                IconPath = "Icons\\HurdleHero\\ShrinkySpell",
                VisibleLevels = new string[] { "hurdlehero"}
            });
            // Shoes, Shirt, No Left Ring and No Right Ring are the free entries for "hurdlehero",
            // one per Category "Boots", "Armor", "LeftRing" and "RightRing", and each is granted
            // there on load.
            _upgrades.Add(new Upgrade(this, "Shoes", "HHShoes")
            {
                Category = "Boots",
                IsRadioToggle = true,
                Description = new string[] {
                    "Poor Heros cannot afford good boots."
                },
                Cost = 0,
                IconPath = "Images\\HurdleHero\\boot",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Speed Boots", "HHSpeedBoots")
            {
                Category = "Boots",
                IsRadioToggle = true,
                Description = new string[] {
                    "+20% Running Speed"
                },
                Cost = 2500,
                IconPath = "Images\\HurdleHero\\speedboot",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Jump Boots", "JumpBoots")
            {
                Category = "Boots",
                IsRadioToggle = true,
                Description = new string[] {
                    "+20% Jumping Duration"
                },
                Cost = 25000,
                IconPath = "Images\\HurdleHero\\jumpboot",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Berserker Boots", "BerserkerBoots")
            {
                Category = "Boots",
                IsRadioToggle = true,
                Description = new string[] {
                    "20% of damage taken is added to Stamina"
                },
                Cost = 50000,
                IconPath = "Images\\HurdleHero\\berserkerboot",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Shirt", "HHShirt")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "Poor Heros cannot afford good armor."
                },
                Cost = 0,
                IconPath = "Images\\HurdleHero\\body",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Leather Armor", "HHLeatherArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "-1 Damage taken from obstacles"
                },
                Cost = 5000,
                IconPath = "Images\\HurdleHero\\leatherarmor",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Scalemail Armor", "HHScalemailArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "-2 Damage taken from obstacles",
                    "Recover +2 more from potions and regen tiles."
                },
                Cost = 15000,
                IconPath = "Images\\HurdleHero\\scalemailarmor",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Obsidian Armor", "HHObsidianArmor")
            {
                Category = "Armor",
                IsRadioToggle = true,
                Description = new string[] {
                    "-3 Damage taken from obstacles",
                    "Recover +4 more from potions and regen tiles.",
                    "+1 EXP from jumping small bombs."
                },
                Cost = 100000,
                IconPath = "Images\\HurdleHero\\obsidianarmor",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "No Left Ring", "NoLeftRing")
            {
                Category = "LeftRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "Poor Heros cannot afford rings."
                },
                Cost = 0,
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Endurance", "RingOfEndurance")
            {
                Category = "LeftRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+20% Stamina Regen Rate"
                },
                Cost = 25000,
                IconPath = "Icons\\HurdleHero\\RingOfEndurance",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Stamina", "RingOfStamina")
            {
                Category = "LeftRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+25 Max Stamina"
                },
                Cost = 75000,
                IconPath = "Icons\\HurdleHero\\RingOfStamina",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Magic", "RingOfMagic")
            {
                Category = "LeftRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+25 Max Magic"
                },
                Cost = 100000,
                IconPath = "Icons\\HurdleHero\\RingOfMagic",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "No Right Ring", "NoRightRing")
            {
                Category = "RightRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "Poor Heros cannot afford rings."
                },
                Cost = 0,
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Constitution", "RingOfConstitution")
            {
                Category = "RightRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+20% Health Regen Rate"
                },
                Cost = 25000,
                IconPath = "Icons\\HurdleHero\\RingOfConstitution",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Health", "RingOfHealth")
            {
                Category = "RightRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+25 Max Health"
                },
                Cost = 75000,
                IconPath = "Icons\\HurdleHero\\RingOfHealth",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            _upgrades.Add(new Upgrade(this, "Ring of Intelligence", "RingOfIntelligence")
            {
                Category = "RightRing",
                IsRadioToggle = true,
                Description = new string[] {
                    "+20% Magic Regen Rate"
                },
                Cost = 100000,
                IconPath = "Icons\\HurdleHero\\RingOfIntelligence",
                VisibleLevels = new string[] { "hurdlehero" }
            });
            // Free entry of the "edition" group for "mysticsquare". The two themed editions cost
            // 10000 each.
            _upgrades.Add(new Upgrade(this, "Classic Edition", "ClassicEdition")
            {
                Category = "edition",
                IsRadioToggle = true,
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Play this game with the classic theme!"
                },
                Cost = 0,
                IconPath="Icons\\Upgrades\\mysticdefault",
                VisibleLevels = new string[] { "mysticsquare" }
            });
            _upgrades.Add(new Upgrade(this, "Xmas Edition", "XmasEdition")
            {
                Category = "edition",
                IsRadioToggle = true,
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Play this game with a xmas theme!"
                },
                Cost = 10000,
                IconPath="Icons\\Upgrades\\mysticxmas",
                VisibleLevels = new string[] { "mysticsquare" }
            });
            _upgrades.Add(new Upgrade(this, "Heart <3 Edition", "HeartEdition")
            {
                Category = "edition",
                IsRadioToggle = true,
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Play this game with a heart theme!"
                },
                Cost = 10000,
                IconPath="Icons\\Upgrades\\mysticheart",
                VisibleLevels = new string[] { "mysticsquare" }
            });
            _upgrades.Add(new Upgrade(this, "Balla'", "HyperHoopsBalla")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Play with more basketballs!"
                },
                Cost = 10000,
                IconPath = "Icons\\Upgrades\\balla",
                VisibleLevels = new string[] { "hyperhoops" }
            });
             _upgrades.Add(new Upgrade(this, "Master Work Bench", "MasterWorkBench")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Upgrades your workbench to give you up to 500 quarks each time you start Craftitude.",
                    "This makes it easier to craft larger batches of ingredients."
                },
                Cost = 100000,
                IconPath = "Images\\Craftitude\\pipeline",
                VisibleLevels = new string[] {"craftitude"}
            });
            // IsCreditOnly is stored on the upgrade but never read in this class. OnLoadComplete
            // looks this entry up as "RecipeBook", so that name has to stay as it is. Owning it in
            // any level makes each load call UnlockAll.
            _upgrades.Add(new Upgrade(this, "Recipe Book", "RecipeBook")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "This book unlocks all recipes in Taptitude."
                },
                IsCreditOnly = true,
                Cost = 50,
                IconPath = "Images\\Craftitude\\recipebook",
                VisibleLevels = new string[] {"craftitude", "craftquiz", "swapcraft"}
            });

            // Free entry of "stage". The entries below are listed out of their numeric
            // serialize-name order, which has no effect because the list is later sorted by unit
            // cost and lookups go by name.
            _upgrades.Add(new Upgrade(this, "Default Stage", "MahjongStage1")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "The default stage for mahjong"
                },
                Cost = 0,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage1",
                VisibleLevels = new string[] {"mahjong"},
            });
            _upgrades.Add(new Upgrade(this, "Arrow Stage", "MahjongStage2")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "A nice change from the default stage."
                },
                Cost = 1000,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage2",
                VisibleLevels = new string[] {"mahjong"},
            });
            _upgrades.Add(new Upgrade(this, "Classic Stage", "MahjongStage3")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Slightly harder, but much more fun than the default stage."
                },
                Cost = 10000,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage3",
                VisibleLevels = new string[] {"mahjong"},
            });
            _upgrades.Add(new Upgrade(this, "Taptitude Stage", "MahjongStage5")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Taptitude logo, mahjong style."
                },
                Cost = 15000,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage5",
                VisibleLevels = new string[] {"mahjong"},
            });
            _upgrades.Add(new Upgrade(this, "Lines Stage", "MahjongStage4")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Full of lines and fun!"
                },
                Cost = 25000,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage4",
                VisibleLevels = new string[] {"mahjong"},
            });
            _upgrades.Add(new Upgrade(this, "Sheet Stage", "MahjongStage6")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Now that's a lot of tiles!"
                },
                Cost = 35000,
                Category = "stage",
                IsRadioToggle = true,
                IconPath = "Icons\\Upgrades\\mahjongstage6",
                VisibleLevels = new string[] {"mahjong"},
            });
            // IsRadioToggle is set to false explicitly here, whatever the Upgrade default is.
            _upgrades.Add(new Upgrade(this, "Extended Preview", "QuadropExtendedPreview")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Shows a series of 'Next' quads instead of just one!"
                },
                Cost = 100000,
                IsRadioToggle = false,
                IconPath = "Icons\\Upgrades\\quadropextendedpreview",
                VisibleLevels = new string[] {"quadrop"},
            });


            // Free entry of "swapcraftsize", granted in "swapcraft". The larger grids cost 100000
            // and 1000000.
            _upgrades.Add(new Upgrade(this, "Default", "SwapCraftDefault")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "The normal 4x4 swap grid.",
                    "Changes will take place after the level is restarted"
                },
                Cost = 0,
                IsRadioToggle = true,
                Category = "swapcraftsize",
                IconPath = "Icons\\Upgrades\\defaultswap",
                VisibleLevels = new string[] {"swapcraft"},
            });
            _upgrades.Add(new Upgrade(this, "Pro Swap", "SwapCraftProSwap")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Increases your puny 4x4 grid to 5x5!",
                    "Changes will take place after the level is restarted"
                },
                Cost = 100000,
                IsRadioToggle = true,
                Category = "swapcraftsize",
                IconPath = "Icons\\Upgrades\\proswap",
                VisibleLevels = new string[] {"swapcraft"},
            });
            _upgrades.Add(new Upgrade(this, "Master Swap", "SwapCraftMasterSwap")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "A master deserves room to breathe!",
                    "Increases the grid to 6x6.",
                    "Changes will take place after the level is restarted"
                },
                Cost = 1000000,
                IsRadioToggle = true,
                Category = "swapcraftsize",
                IconPath = "Icons\\Upgrades\\masterswap",
                VisibleLevels = new string[] {"swapcraft"},
            });

            _upgrades.Add(new Upgrade(this, "Psychedelic Time", "BlotsPsychedelicTime")
            {
                IsUpgradeHudVisible = false,
                Description = new string[] {
                    "Makes the game more colorful",
                },
                Cost = 10000,
                IconPath = "Icons\\Upgrades\\psychedelictime",
                VisibleLevels = new string[] {"blots"},
            });
            // A consumable with no Category, visible in "mazeraider" and the three craft games.
            // Its stock is evened out across those four on load.
            _upgrades.Add(new Upgrade(this, "Slingshot", "Slingshot")
            {
                CraftCategory = "Miscellaneous",
                IsUpgradeHudVisible = true,
                IsConsumable = true,
                PurchaseQuantity = 10,
                Cost = 2000,
                Description = new string[] {
                    "Shoots a single slingshot bullet in the direction that you are facing.",
                    "This stuns skeletons and you can sneak by!"
                },
                IconPath = "Icons\\Upgrades\\slingshot",
                VisibleLevels = new string[] {"mazeraider", "craftitude", "craftquiz", "swapcraft"},
            });

            // Its only visible level is "taptitude", which OnLoadComplete checks apart from
            // AllLevels. This free entry is therefore bought there on load even if that ID is not
            // among the managed levels.
            _upgrades.Add(new Upgrade(this, "Game of the Day", "GameOfTheDay")
            {
                Description = new string[] {
                    "Adds a \"Game of the Day\" button to the top of the game selection menu."
                },
                Cost = 0,
                IconPath = "Icons\\Upgrades\\gameoftheday",
                VisibleLevels = new string[] {"taptitude"},
            });

            // Paid menu entry. Cost 500 keeps it out of the free grant that covers Game of the
            // Day.
            _upgrades.Add(new Upgrade(this, "Last Played Game", "LastPlayedGame")
            {
                Description = new string[] {
                    "Adds a \"Last Played\" button to the top of the game selection menu."
                },
                Cost = 500,
                IconPath = "Icons\\Upgrades\\lastplayed",
                VisibleLevels = new string[] {"taptitude"},
            });

            _upgrades.Add(new Upgrade(this, "Random Game", "RandomGame")
            {
                Description = new string[] {
                    "Adds a \"Random\" button to the top of the game selection menu."
                },
                Cost = 1000,
                IconPath = "Icons\\Upgrades\\randomgame",
                VisibleLevels = new string[] {"taptitude"},
            });

            _upgrades.Add(new Upgrade(this, "Game of the Hour", "GameOfTheHour")
            {
                Description = new string[] {
                    "Adds a \"Game of the Hour\" button to the top of the game selection menu."
                },
                Cost = 5000,
                IconPath = "Icons\\Upgrades\\gameofthehour",
                VisibleLevels = new string[] {"taptitude"},
            });

            // The per-game upgrade sets are appended after the built-in list. They are all in
            // place before sorting and before the loot totals are computed.
            VelraRiaUpgrades.InitUpgrades(_upgrades, this);
            // These calls get the list object itself. At this point AddUpgrade appends to that
            // same list, so either path gives the same result, because the sort and the weight
            // totals have not run yet.
            BubblePoppleUpgrades.InitUpgrades(_upgrades, this);
            NomManUpgrades.InitUpgrades(_upgrades, this);
            IsometricUpgrades.InitUpgrades(_upgrades, this);
            ShooterUpgrades.InitUpgrades(_upgrades, this);
            ElematchUpgrades.InitUpgrades(_upgrades, this);
            VelranexMadnessGameScreen.InitUpgrades(_upgrades, this);
            MoonMinerUpgrades.InitUpgrades(_upgrades, this);
            // The recipes are initialised after every game's upgrades are added and before the
            // craft-point list is built below.
            ServiceCache<CraftingService>.Get(this.TaptitudeGame).RecipeBook.InitRecipes();

            // The Common upgrades are not sharable, so each game buys them separately. They are
            // also left out of loot, because loot needs IsSharable.
            _upgrades.Add(new Upgrade(this, "Auto Submit", "AutoSubmit")
            {
                IsSharable = false,
                Category = "Common",
                Description = new string[]
                {
                    "Auto Submit can be purchased for each game, and once enabled your scores in this game will automatically be submitted to local and online leaderboards.",
                    "You can change your name in the Options menu, or by visiting this upgrade after purchasing it."
                },
                Cost = 250,
                IconPath = "Icons\\submit",
                BuildExtraButtonCallback = (builder, layer) =>
                {
                    // The lambda is stored on the upgrade and is not run here. When it runs, it
                    // returns whatever the builder makes for a leaderboard-name button on the
                    // given layer.
                    return builder.BuildSetLeaderboardNameButton("Set Leaderboard Name", layer, null, true);
                }
            });

            // IsSharable false keeps it out of the first sharing branch in OnLoadComplete, so a
            // purchase in one game is not awarded in others.
            _upgrades.Add(new Upgrade(this, "VIP Pass", "VIPPass")
            {
                IsSharable = false,
                Category = "Common",
                Description = new string[] {
                    "VIP Pass can be purchased for each game and when it is enabled you get to skip the countdown before playing that game!"
                },
                Cost = 500,
                IconPath = "Icons\\Upgrades\\vippass"
            });

            // None of the three Common entries sets VisibleLevels or IsConsumable, and each has a
            // nonzero Cost, so OnLoadComplete neither grants nor shares them.
            _upgrades.Add(new Upgrade(this, "Star Power", "StarPower")
            {
                IsSharable = false,
                Category = "Common",
                Description = new string[] {
                    "Star Power increases the coins earned per star when completing this game.",
                    "Instead of getting 5 coins per star, you will get 250 coins per star"
                },
                Cost = 15000,
                IconPath = "Icons\\Upgrades\\starpower"
            });

            // Sorting by unit cost gives the order that the weighted loot walk below steps
            // through. OrderBy is stable, so entries with equal unit cost keep the order they were
            // added in.
            _upgrades = _upgrades.OrderBy(u => u.UnitCost).ToList();

            // Each loot weight is the inverse of the unit cost, so cheaper consumables drop more
            // often. For two eligible items costing 100 and 400, the weights are 0.01 and 0.0025,
            // the total is 0.0125, and the chances are 80% and 20%. This total is computed once
            // here, so upgrades added later through AddUpgrade or InsertUpgrade do not change it.
            _totalInversePriceForConsumableLoot = _upgrades.Where(upgrade => upgrade.IsConsumable && upgrade.UnitCost > 1 && upgrade.IsSharable && upgrade.CanLootDrop).
                Sum(u => 1.0 / u.UnitCost);
            // Only consumables with positive CraftPoints can be crafted. They are listed from
            // fewest points up, and the craftable walk relies on this order. This runs after the
            // recipe book has been initialised above.
            _upgradesByCraftPoints = _upgrades.Where(upgrade => upgrade.IsConsumable && upgrade.CraftPoints > 0).
                OrderBy(u => u.CraftPoints).ToList();
            // This uses the same inverse weighting as loot, with craft points in place of price.
            // Items with 10 and 40 points get chances of 80% and 20%.
            _totalInverseCraftPointsForCraftableLoot = _upgradesByCraftPoints.Sum(u => 1.0 / u.CraftPoints);
            
            // The storage must exist before TryLoad, because TryLoad calls LoadAsync on it
            // straight away.
            _storage = ServiceCache<CloudStorageManager>.Get(this.TaptitudeGame)
                .GetStorageSystem(CloudStorageManager.UpgradeInventoryStorageName);
            // The first load starts inside the constructor. Because it is async, the constructor
            // may return with IsLoaded still false and the TryLoad defaults in place.
            TryLoad();

            // The same CloudStorageManager service used above. Only its StorageChanged event is
            // needed here.
            var storage = ServiceCache<CloudStorageManager>.Get(this.TaptitudeGame);
            // When cloud storage reports new data, every upgrade's in-memory state is cleared
            // before the reload. Without the clear, purchases from the old data would survive
            // wherever the new data has no element for that upgrade.
            storage.StorageChanged += (s, e) =>
            {
                // The clear runs over the current list, so upgrades added later through AddUpgrade
                // are cleared as well.
                foreach (var up in _upgrades)
                    up.ClearUpgradeState();
                // Until this reload's callback runs, GetCoinCount reports 0 and SaveState and
                // FlushState do nothing.
                TryLoad();  
            };
        }

        /// <summary>
        /// This resets to the defaults before the async load starts. If the stored data has no
        /// Coins or Sounds element, the player gets 0 coins, song 3 and effects on.
        /// </summary>
        private void TryLoad()
        {
            // Resetting here as well as on the first load means a reload after StorageChanged does
            // not keep the old balance when the new data has no Coins element.
            _coins = 0;
            _songState = 3;
            _effectsOn = true;
            // While IsLoaded is false, SaveState and FlushState do nothing. The defaults above
            // therefore can never overwrite stored data before the load returns.
            IsLoaded = false;

            // This object is passed as the context and the lambda as the completion callback. If
            // the callback never runs, IsLoaded stays false and every later SaveState and
            // FlushState call is dropped.
            _storage.LoadAsync(this, () =>
            {
                // OnLoadComplete catches its own exceptions, so IsLoaded is still set to true
                // after a failure inside it.
                OnLoadComplete();
                // IsLoaded is set only after OnLoadComplete. The auto-purchases and sharing done
                // there mark no save, even though they change state.
                IsLoaded = true;
            });
        }

        /// <summary>
        /// This runs after the stored state has been read. It grants free upgrades and spreads
        /// shared purchases and consumable counts across levels. Any exception is swallowed, so a
        /// failure part way leaves the later upgrades unprocessed with no error shown.
        /// </summary>
        private void OnLoadComplete()
        {
            // One try block covers the per-upgrade pass, the recipe unlock and the sound reapply.
            // If GetUpgrade("RecipeBook") returns null, the property access throws and the same
            // catch also skips reapplying the sound settings.
            try
            {
                // Walks the cost-sorted list, including upgrades from the per-game sets and any
                // that AddUpgrade appended after construction.
                foreach (var upgrade in _upgrades)
                {
                    // Despite the name, this holds the catalogue Cost. Zero means the upgrade is
                    // free, and free upgrades are bought automatically for every level where they
                    // are visible.
                    int maxQuantityFromAnyLevel = upgrade.Cost;
                    // The "taptitude" id is checked apart from the level list, because the menu
                    // upgrades are visible only there.
                    if (maxQuantityFromAnyLevel == 0 && upgrade.IsVisible("taptitude"))
                    {
                        upgrade.TryPurchase("taptitude");
                    }
                    // Each check below runs once per level in AllLevels. A level ID that is in
                    // VisibleLevels but not in AllLevels gets no free grant and no purchase check
                    // from this loop, though the consumable top-up still reaches it through
                    // VisibleLevels.
                    foreach (var lvl in TaptitudeGame.LevelManager.AllLevels)
                    {
                        // A free upgrade visible in three levels gets three TryPurchase calls, one
                        // per level ID, and gets them again on every reload.
                        if (maxQuantityFromAnyLevel == 0 && upgrade.IsVisible(lvl.ID))
                        {
                            upgrade.TryPurchase(lvl.ID);
                        }

                        // A sharable, non-consumable upgrade bought in any level is passed to
                        // TryAward once for every level where it is found purchased.
                        if (upgrade.IsSharable && !upgrade.IsConsumable)
                        {
                            // Copy the levels through sharing.
                            UpgradeState state = upgrade.GetUpgradeState(lvl.ID);
                            // Only sharable, non-consumable upgrades reach this point. The
                            // IsPurchased flag is read from this level's state.
                            if (state.IsPurchased)
                            {
                                // The amount is always 1, so an upgrade found purchased in two
                                // levels gets two calls on the same upgrade.
                                upgrade.TryAward(1);
                            }
                        }
                        else if (upgrade.IsConsumable)
                        {
                            // Copy the maximum levels through sharing.
                            var usedMax = upgrade.QuantityMaxFromAnyLevel;
                            // This inner loop sits inside the AllLevels loop, so with N levels it
                            // runs N times for each consumable. After the first pass every visible
                            // level is at usedMax, and later passes add nothing as long as that
                            // maximum does not change.
                            foreach (var id in upgrade.VisibleLevels)
                            {
                                var state = upgrade.GetUpgradeState(id);
                                // For example, with usedMax 7 and a level holding 3, currentMax is
                                // 4 and the level ends at 7. A level already at 7 gives 0 and is
                                // left alone.
                                var currentMax = usedMax - state.Quantity;
                                if (currentMax > 0)
                                {
                                    // A level that never bought the item is marked purchased once
                                    // it receives stock this way.
                                    state.IsPurchased = true;
                                    state.Quantity += currentMax;
                                    // Writing the state back after changing it keeps this correct
                                    // whether GetUpgradeState hands out a copy or the stored
                                    // instance.
                                    upgrade.SetUpgradeState(id, state);
                                    // Stock received through the top-up is also switched on for
                                    // that level.
                                    upgrade.SetIsEnabled(id, true);
                                }
                            }
                        }
                    }
                }
                
                // Owning the Recipe Book in any level unlocks every recipe.
                if (GetUpgrade("RecipeBook").IsUpgradePurchasedForAnyLevel)
                {
                    // Runs on every load, including reloads after StorageChanged, as long as the
                    // Recipe Book is purchased in some level.
                    ServiceCache<CraftingService>.Get(this.TaptitudeGame).RecipeBook.UnlockAll();
                }
                
                // The sound settings are applied again now that the stored values have been read.
                OnMusicSettingChange();
                // OnEffectsSettingChange only copies _effectsOn into SoundManager, so running it
                // again changes nothing else.
                OnEffectsSettingChange();
            }
            catch
            {
            }
        }

        /// <summary>
        /// SaveState only sets a dirty flag, so a marked save depends on this method continuing to
        /// hand the storage its chance to act.
        /// </summary>
        public override void Update(GameEngineTime elapsedTime)
        {
            // Storage is polled every frame. Pending dirty-marks and async work are handled there.
            _storage.Update(elapsedTime, this);
        }

        /// <summary>
        /// This picks a consumable weighted by inverse unit cost. A random value in the running sum
        /// selects an item: with weights 0.8 and 0.2, a value of 0.5 returns the first item and 0.9
        /// returns the second. If 500 draws all fail to land inside the summed range, DoubleJump is
        /// returned.
        /// </summary>
        public Upgrade GetRandomLootUpgrade()
        {
            // 500 separate attempts. Each draws a fresh target and starts the running sum again
            // from 0.
            for (int tryCount = 0; tryCount < 500; ++tryCount)
            {
                // An attempt fails only when the target is at or above the final running sum after
                // the last eligible item.
                float targetValue = MathUtil.RandomFloat();
                double housePreferenceTotalCost = 0.0;
                // The walk follows list order. After the cost sort, the cheapest eligible items,
                // which have the largest weights, are tested first.
                for (int itemIndex = 0; itemIndex != _upgrades.Count; ++itemIndex)
                {
                    var upg = _upgrades[itemIndex];
                    // This filter decides which items count toward the running sum here. The
                    // normalising total above was computed with a filter requiring UnitCost
                    // greater than 1.
                    if (upg.IsConsumable && upg.UnitCost > 0 && upg.IsSharable && upg.CanLootDrop)
                    {
                        // For example, unit costs 50, 100 and 200 give inverses 0.02, 0.01 and
                        // 0.005 with a total of 0.035, so the steps are about 0.571, 0.286 and
                        // 0.143. A target of 0.7 passes the first item (sum 0.571) and returns the
                        // second (sum 0.857).
                        housePreferenceTotalCost += (1.0 / _upgrades[itemIndex].UnitCost) / _totalInversePriceForConsumableLoot;
                        if (housePreferenceTotalCost > targetValue)
                            return upg;
                    }
                }
            }

            // Reached only when every attempt fails. GetUpgrade returns null if no entry has the
            // serialize name "DoubleJump".
            return GetUpgrade("DoubleJump");
        }

        /// <summary>
        /// This is the same weighted draw over craftable consumables, using craft points. If no
        /// draw succeeds, including when the list is empty, it falls back to the upgrade named
        /// "earth".
        /// </summary>
        public Upgrade GetRandomCraftableUpgrade()
        {
            for (int tryCount = 0; tryCount < 500; ++tryCount)
            {
                float targetValue = MathUtil.RandomFloat();
                double housePreferenceTotalCost = 0.0;
                // There is no eligibility test here, because every entry in _upgradesByCraftPoints
                // was already filtered when the list was built.
                for (int itemIndex = 0; itemIndex != _upgradesByCraftPoints.Count; ++itemIndex)
                {
                    var upg = _upgradesByCraftPoints[itemIndex];

                    // For example, craft points 5, 10 and 20 give inverses 0.2, 0.1 and 0.05 with
                    // a total of 0.35, so the steps are about 0.571, 0.286 and 0.143. A target of
                    // 0.3 returns the 5-point item straight away.
                    housePreferenceTotalCost += (1.0 / upg.CraftPoints) / _totalInverseCraftPointsForCraftableLoot;
                    if (housePreferenceTotalCost > targetValue)
                        return upg;
                }
            }

            // Returns null when nothing in the list has the serialize name "earth".
            return GetUpgrade("earth");
        }

        /// <summary>
        /// This returns a random eligible consumable whose SellValue is within slackPercent of
        /// approxValue. With approxValue 1000 and slack 0.2, the window is 800 to 1200.
        /// </summary>
        public Upgrade GetRandomUpgrade(int approxValue, float slackPercent)
        {
            // Holds the nearest eligible item found so far. On a tie the earlier item in cost
            // order is kept, because the replacement test uses a strict greater-than.
            Upgrade clostMatchUpgrade = null;
            var items = new List<Upgrade>();
            // For example, approxValue 1000 and slackPercent 0.25 give a window from 750 to 1250,
            // and both ends count as inside.
            float minValue = approxValue - (approxValue * slackPercent);
            float maxValue = approxValue + (approxValue * slackPercent);

            // Every eligible item is checked, because both the closest match and the window need a
            // full pass over the catalogue.
            for (int itemIndex = 0; itemIndex < _upgrades.Count; ++itemIndex)
            {
                var upg = _upgrades[itemIndex];
                // The same eligibility test as the loot walk, so Common upgrades and entries with
                // CanLootDrop false are never returned.
                if (upg.IsConsumable && upg.UnitCost > 0 && upg.IsSharable && upg.CanLootDrop)
                {
                    // This tracks the eligible item whose SellValue is nearest to approxValue. It
                    // is used as the new target when the window is empty.
                    if (clostMatchUpgrade == null ||
                        Math.Abs(clostMatchUpgrade.SellValue - approxValue) > Math.Abs(upg.SellValue - approxValue))
                        clostMatchUpgrade = upg;
                    if (upg.SellValue >= minValue && upg.SellValue <= maxValue)
                        items.Add(upg);
                }
            }

            // The items in the window are not weighted by price here, unlike in
            // GetRandomLootUpgrade.
            if (items.Count > 0)
                return MathUtil.RandomItem(items);

            // The retry targets the closest item's own value, so with a slack of zero or more that
            // item falls inside the next window and the recursion ends after one step. There must
            // be at least one eligible upgrade, or clostMatchUpgrade is still null here.
            return GetRandomUpgrade(clostMatchUpgrade.SellValue, slackPercent);
        }

        /// <summary>
        /// This returns the largest ingredient count across all recipes that produce a craftable
        /// consumable. It returns int.MinValue when there are no such recipes.
        /// </summary>
        public int GetMaximumCraftableInput()
        {
            // Starting at int.MinValue lets the first recipe seen always replace the value, so a
            // lone recipe with zero inputs still gives 0.
            int maximum = int.MinValue;
            for (int u = 0; u < _upgradesByCraftPoints.Count; ++u)
            {
                // Only recipes that produce a craftable consumable are counted. Recipes producing
                // anything else are ignored.
                for (int r = 0; r < _upgradesByCraftPoints[u].RecipesThatProduceThis.Count; ++r)
                {
                    int recipeIngredientCount = _upgradesByCraftPoints[u].RecipesThatProduceThis[r].Inputs.Length;
                    if (recipeIngredientCount > maximum)
                        maximum = recipeIngredientCount;
                }
            }
            return maximum;
        }

        /// <summary>
        /// Reports 0 between the reset in TryLoad and the point where LoadCoinState reads a stored
        /// Count.
        /// </summary>
        public long GetCoinCount()
        {
            return _coins;
        }

        /// <summary>
        /// Negative amounts subtract, but the balance is clamped at zero instead of going negative.
        /// Only positive amounts count toward the TotalCoinsEarned stat, and a zero amount neither
        /// records nor saves.
        /// </summary>
        public void AddCoins(long coins)
        {
            // For example, with a balance of 50, AddCoins(-80) gives -30 here and the next line
            // raises it to 0. No stat is recorded, but a save is still marked.
            _coins += coins;
            _coins = Math.Max(0L, _coins);

            // The stat gets the requested amount, not the change in balance, so the two can differ
            // only on the clamped path, and that path never adds to the stat.
            if (coins > 0)
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("TotalCoinsEarned", coins);

            if (coins != 0)
                SaveState();
        }

        /// <summary>
        /// Despite the name, this only marks the state dirty through AddCoins and does not flush.
        /// </summary>
        public void AddCoinsAndFlush(int coins)
        {
            // The int argument widens to long, so the same clamp, stat and save rules as AddCoins
            // apply.
            AddCoins(coins);
        }

        /// <summary>
        /// This throws if the balance is too small, so check GetCoinCount first. A zero or negative
        /// amount passes the check and changes nothing.
        /// </summary>
        public void RemoveCoins(int coins)
        {
            // For example, with a balance of 100, RemoveCoins(150) throws and the balance stays
            // 100, while RemoveCoins(100) leaves 0 and marks a save.
            if (_coins < coins)
                throw new InvalidOperationException();

            if (coins > 0)
            {
                _coins -= coins;
                SaveState();
            }
        }

        public int GetSongSetting()
        {
            return _songState;
        }

        /// <summary>
        /// Song 0 turns the music off. Any other value is played as a song number.
        /// </summary>
        public void SetSongSetting(int songNumber)
        {
            // There is no range check: any int is stored and, unless it is 0, sent to PlaySong.
            _songState = songNumber;

            // The sound system is updated before the save is marked, so during loading, when
            // SaveState is ignored, the music still changes.
            OnMusicSettingChange();
            SaveState();
        }

        /// <summary>
        /// Exposes the live list in its cost-sorted order. Calling AddUpgrade or InsertUpgrade
        /// while a caller is enumerating it makes the List enumerator throw.
        /// </summary>
        public IEnumerable<Upgrade> Upgrades
        {
            get { return _upgrades; }
        }


        /// <summary>
        /// Raised through OnUpgradeStateChanged, which passes on the caller's sender and arguments
        /// unchanged.
        /// </summary>
        public event EventHandler UpgradeStateChanged;

        /// <summary>
        /// Public, so code outside this class can raise UpgradeStateChanged.
        /// </summary>
        public void OnUpgradeStateChanged(object sender, EventArgs e)
        {
            // With no subscribers, the call does nothing.
            if (UpgradeStateChanged != null)
                UpgradeStateChanged(sender, e);
        }

        /// <summary>
        /// This scans from the end, so if two entries share a serialize name, the one later in cost
        /// order wins. It returns null when no entry has the name.
        /// </summary>
        public Upgrade GetUpgrade(string serializeName)
        {
            // A linear scan on every call, so IsUpgradeEnabled and TryConsume each cost one pass
            // over the whole catalogue.
            for (int i = _upgrades.Count - 1; i >= 0; --i)
                if (_upgrades[i].SerializeName == serializeName)
                    return _upgrades[i];
            return null;
        }

        /// <summary>
        /// An unknown name counts as not enabled instead of failing.
        /// </summary>
        public bool IsUpgradeEnabled(string serializeName, string lvlID)
        {
            var u = GetUpgrade(serializeName);
            // The answer comes from the state for lvlID alone. An upgrade enabled in one level is
            // reported as off in another unless that level's state is enabled too, as the
            // consumable top-up does for the levels it fills.
            if (u != null && u.GetUpgradeState(lvlID).IsEnabled)
                return true;
            return false;
        }

        /// <summary>
        /// An unknown name returns false, the same as a failed consume.
        /// </summary>
        public bool TryConsume(string serializeName, string lvlID, int count)
        {
            var u = GetUpgrade(serializeName);
            // The upgrade's own TryConsume decides whether it succeeds. This wrapper only adds the
            // name lookup.
            if (u != null && u.TryConsume(lvlID, count))
                return true;

            return false;
        }

        /// <summary>
        /// This only marks the storage dirty, and the actual write happens later through storage.
        /// Calls made before loading finishes are dropped.
        /// </summary>
        public void SaveState()
        {
            if (IsLoaded)
                _storage.IsDirty = true;
        }

        /// <summary>
        /// A second name for FlushState, with the same IsLoaded guard.
        /// </summary>
        public void FlushStorage()
        {
            FlushState();
        }

        /// <summary>
        /// This starts an async write right away, but only once loading has finished.
        /// </summary>
        public void FlushState()
        {
            if (IsLoaded)
                _storage.FlushAsync(this);
        }

        /// <summary>
        /// Called from the constructor, OnLoadComplete and SetSongSetting. It calls PlaySong or
        /// StopSong every time, even when the song number has not changed.
        /// </summary>
        public void OnMusicSettingChange()
        {
            if (_songState != 0)
            {
                TaptitudeGame.SoundManager.MusicEnabled = true;
                // The stored number goes straight to PlaySong without any filtering here.
                TaptitudeGame.PlaySong(_songState);
            }
            else
            {
                TaptitudeGame.SoundManager.MusicEnabled = false;
                TaptitudeGame.StopSong();
            }
        }

        public bool GetSoundEffectsSetting()
        {
            return _effectsOn;
        }

        public void SetSoundEffectsSetting(bool value)
        {
            _effectsOn = value;
            // Same order as SetSongSetting: the setting is applied to SoundManager first, then a
            // save is marked.
            OnEffectsSettingChange();
            SaveState();
        }

        /// <summary>
        /// Protected, so it is called from inside the class, by the constructor, OnLoadComplete and
        /// SetSoundEffectsSetting.
        /// </summary>
        protected void OnEffectsSettingChange()
        {
            if (_effectsOn)
            {
                TaptitudeGame.SoundManager.EffectsEnabled = true;
            }
            else
            {
                TaptitudeGame.SoundManager.EffectsEnabled = false;
            }
        }

        /// <summary>
        /// It has a public setter, so outside code can change whether SaveState and FlushState do
        /// anything. TryLoad sets it to false and the load callback sets it to true.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// Coins and sounds are read before the upgrades. A malformed coin count or sound value
        /// throws out of here before the upgrades are read, while errors inside the upgrade section
        /// are swallowed.
        /// </summary>
        public void Load(XElement root)
        {
            // Each reader keeps the value TryLoad set when its element or attribute is missing.
            LoadCoinState(root);
            LoadSoundState(root);
            // Upgrade elements are found by name, so their order in the XML makes no difference.
            LoadUpgradeState(root);
        }

        /// <summary>
        /// Writes the three elements as children of the root in the order Coins, Sounds, Upgrades.
        /// Load finds them by name, so that order is not needed when reading.
        /// </summary>
        public void Save(XElement root)
        {
            SaveCoinState(root);
            SaveSoundState(root);
            SaveUpgradeState(root);
        }

        #region Saving & Loading

        private void SaveCoinState(XElement state)
        {
            var e = new XElement("Coins");
            // With the balance kept at zero or above, ToString gives plain digits, which
            // long.Parse reads back.
            e.SetAttributeValue("Count", _coins.ToString());
            state.Add(e);
        }

        private void SaveSoundState(XElement state)
        {
            var e = new XElement("Sounds");
            // SetAttributeValue turns the int into its decimal text, which int.Parse in
            // LoadSoundState reads back.
            e.SetAttributeValue("SongState", _songState);
            // SetAttributeValue writes a bool as "true" or "false", and bool.Parse accepts both.
            e.SetAttributeValue("Effects", _effectsOn);
            state.Add(e);
        }

        /// <summary>
        /// Every upgrade is written as its own element. Loading finds each one by SerializeName, so
        /// renaming a SerializeName orphans the saved state for that upgrade.
        /// </summary>
        private void SaveUpgradeState(XElement state)
        {
            // Every upgrade in the list is written, including the Common ones and any added by
            // AddUpgrade. Each upgrade's element is whatever its own Serialize returns.
            var upgrades = new XElement("Upgrades");
            foreach (var upgrade in _upgrades)
            {
                XElement u = upgrade.Serialize();
                upgrades.Add(u);
            }
            state.Add(upgrades);
        }
	
        private void LoadCoinState(XElement state)
        {
            var root = state.Element("Coins");
            if (root != null)
            {
                // A Coins element with no Count attribute is accepted and leaves the balance at
                // the TryLoad default.
                var countAttr = root.Attribute("Count");
                if (countAttr != null)
                {
                    // long.Parse throws on a malformed value, and the default of zero set in
                    // TryLoad stays in place.
                    _coins = long.Parse(countAttr.Value);
                }
            }
        }

        private void LoadSoundState(XElement state)
        {
            var root = state.Element("Sounds");
            if (root != null)
            {
                // Each attribute is optional and read on its own. A save with only SongState keeps
                // effects at the TryLoad default of on.
                var songNumberAttr = root.Attribute("SongState");
                if (songNumberAttr != null)
                {
                    _songState = int.Parse(songNumberAttr.Value);
                }

                var effectsAttr = root.Attribute("Effects");
                if (effectsAttr != null)
                {
                    // bool.Parse ignores case and surrounding whitespace but rejects values such
                    // as "1" or "yes", and the exception then leaves Load before the upgrades are
                    // read.
                    _effectsOn = bool.Parse(effectsAttr.Value);
                }

            }
        }

        /// <summary>
        /// An upgrade with no saved element keeps its current state. After a StorageChanged, that
        /// state is the cleared one. Any exception is swallowed, so upgrades after a bad element
        /// stay unloaded.
        /// </summary>
        private void LoadUpgradeState(XElement state)
        {
            try
            {
                // A save with no Upgrades element leaves every upgrade's state untouched.
                var root = state.Element("Upgrades");
                if (root != null)
                {
                    foreach (var upgrade in _upgrades)
                    {
                        // The serialize name is converted to an XName here. A name that is not a
                        // valid XML element name, such as one containing a space, throws, and the
                        // catch ends the loop.
                        var upgradeState = root.Element(upgrade.SerializeName);
                        // Element returns the first child with that name, so a duplicate element
                        // in the save is ignored.
                        if (upgradeState != null)
                        {
                            upgrade.Deserialize(upgradeState);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Upgrades appended here are left out of the sort and the loot totals, which are computed
        /// once in the constructor.
        /// </summary>
        internal void AddUpgrade(Upgrade u)
        {
            // GetUpgrade scans from the end, so an appended upgrade wins lookups over an older one
            // with the same serialize name. Being in the list also means it is saved, loaded,
            // cleared on StorageChanged and visited by OnLoadComplete.
            _upgrades.Add(u);
        }

        /// <summary>
        /// The caller chooses the position. This can break the cost order that the weighted loot
        /// walk relies on.
        /// </summary>
        internal void InsertUpgrade(Upgrade u, int idx)
        {
            // List.Insert throws ArgumentOutOfRangeException when idx is negative or greater than
            // the count. An idx equal to the count appends.
            _upgrades.Insert(idx, u);
        }
    }
}
