/*
 * Runs a timed fish-tank session: a tap either switches between tank pages 0 and 1, opens a
 * tank-unlock menu, or acts with the selected tool (collecting loot, inspecting fish, or dropping
 * food and pills). LoadLevel builds five overlay layers, the arrow buttons and the trait list,
 * then starts an asynchronous FishStorage load whose callback FinishFishLoad seeds starter fish,
 * picks a tank with fish and attaches it. Each Tank owns four sprite roots and a clock manager;
 * normally only the current tank's roots sit in the layers and only its clock and fish are updated
 * each frame, while a slide briefly shows two. Collected loot adds coins or shifts the 60-second
 * timer, and the session completes when the timer runs out or no tank holds a fish.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Taptitude.Descriptors;
using Taptitude.Layout;
using Taptitude.Sprites;
using Taptitude.Stats;
using Taptitude.Store;
using Taptitude.Upgrades;
using MiveNix.Animation;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Layout;
using MiveNix.Screens;
using MiveNix.Storage;
using MiveNix.Util;
using Control = MiveNix.Layout.Control;

namespace Taptitude.Screens
{
    /// <summary>
    /// Screen state lives in the tanks, the dead-fish list and the traits list, all created in
    /// LoadLevel; FishStorage is marked dirty and flushed as fish are added, removed, renamed,
    /// upgraded or sold.
    /// </summary>
    public class FishFeederScreen : TaptitudeGameScreen
    {
        public const int MaxTanks = 2;

        /// <summary>
        /// Maps each falling drop to its fall animation so RemoveDrop can stop it. AddDrop adds the
        /// entry and RemoveDrop deletes it; adding the same drop twice would throw, because
        /// Dictionary.Add rejects a duplicate key.
        /// </summary>
        private readonly Dictionary<Loot, FloatFromToAnimation> _dropAnimations = new Dictionary<Loot, FloatFromToAnimation>();

        /// <summary>
        /// Index of the tank whose roots are attached to the layers and whose clock and fish are
        /// updated. AddNewFish also stamps new fish with it. It changes when a slide completes, in
        /// FinishFishLoad, and briefly inside AddInitialFish.
        /// </summary>
        public int CurrentTankIndex;
        /// <summary>
        /// UI layer holding the two arrow buttons. The other four layers each receive one root from
        /// whichever tanks are attached.
        /// </summary>
        public ScreenLayer UILayer;
        public ScreenLayer ExpressionLayer;
        public ScreenLayer FishLayer;
        public ScreenLayer DropLayer;
        public ScreenLayer DecorationLayer;

        /// <summary>
        /// The "&lt;" and "&gt;" circle buttons. They are never removed: ResetTankButtons hides
        /// them by making their colours transparent, and OnTouchEnd repeats the same index checks
        /// before it hit-tests them.
        /// </summary>
        private TaptitudeCircleSprite _previousTank;
        private TaptitudeCircleSprite _nextTank;

        /// <summary>
        /// Session countdown. It starts at 60 s, gains 3 s per TimerLoot, loses 20 s per
        /// ExplosionLoot, and is reduced by elapsed game time each active frame. OnUpdate clamps it
        /// to zero on completion, so an explosion can leave it negative for one frame.
        /// </summary>
        private TimeSpan _timeLeft;
        private Fish _fishToDrop;
        /// <summary>
        /// False until FinishFishLoad runs. It holds back IsCustomAsyncLoadComplete, keeps AddFish
        /// from marking storage dirty while saved fish are restored, and switches the timer text
        /// from "Loading..." to the countdown.
        /// </summary>
        private bool _loadedFish;
        /// <summary>
        /// Per-tank cap, checked before dropping a crafted fish, opening the revive page and
        /// listing move targets. AddFish itself does not enforce it.
        /// </summary>
        public static int MaxFish = 100;
        /// <summary>
        /// Spawn rectangle for new, revived and test fish. Its Bottom is the point where drops stop
        /// falling, and its LowerLeft and Max place the arrow buttons.
        /// </summary>
        public BoundingRect TankArea = new BoundingRect(new Vector2(20, 80 + 120), new Vector2(460, 480 + 200));
        public BoundingRect BottomTankArea = new BoundingRect(new Vector2(20, 80 + 400), new Vector2(460, 480 + 200));
        /// <summary>
        /// Only its Height is read here, in AddBubbleDrop, where it pushes the bubble target above
        /// TankArea.Top.
        /// </summary>
        public BoundingRect TopTankArea = new BoundingRect(new Vector2(20, 80 + 120), new Vector2(460, 400));
        /// <summary>
        /// Number of usable tanks, starting at 1. Tapping "&gt;" opens the unlock page whenever the
        /// next index is at least this value. A purchase sets it to the unlocked index plus one,
        /// and it bounds the "Move To" list.
        /// </summary>
        public int MaxTanksUnlocked = 1;
        /// <summary>
        /// Chosen by ResetUpgrades from the enabled upgrades, and forced to Collect on a first
        /// load. It decides what a plain tap does in OnTouchEnd.
        /// </summary>
        private Tool _currentTool;
        /// <summary>
        /// Seconds of game time left until the oldest-fish and most-fish stats are refreshed. It
        /// starts at 5 and is reset to 5 each time it drops below zero.
        /// </summary>
        private float _timeUntilStatsUpdate;

        public FishFeederScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Replaces the content manager with a ThreadSafeContentManager that shares the
            // original service provider and root directory, before any asset is loaded through it.
            Content = new ThreadSafeContentManager(Content.ServiceProvider, Content.RootDirectory);
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = Orientation.Horizontal;
            UpgradeHud.VerticalAlignment = VerticalAlignment.Bottom;
            _timeUntilStatsUpdate = 5f;
            // FishStorage keeps a reference to this screen. It must exist before LoadLevel calls
            // LoadAsync and before any deactivation handler flushes.
            FishStorage = new FishStorage(this);

        }

        protected override void SetUpgradeHudMargin()
        {
            // Places the horizontal upgrade HUD 10 px from the left and 40 px below the default
            // top margin.
            UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + 40, 0, 0);
        }

        protected override void OnDeactivated()
        {
            // Marks storage dirty before flushing. The phone deactivation and closing handlers
            // below flush without setting the flag first.
            FishStorage.IsDirty = true;
            FishStorage.FlushAsync();
            base.OnDeactivated();
        }

        public override void OnPhoneDeactivated()
        {
            FishStorage.FlushAsync();
            base.OnPhoneDeactivated();
        }

        public override void OnPhoneClosing()
        {
            FishStorage.FlushAsync();
            base.OnPhoneClosing();
        }

        public override string GetBackgroundImageAsset()
        {
            // Returns no background asset; instead each tank adds its own background sprite in
            // AddTankBackground.
            return null;
        }

        public override void UpdateScore()
        {
            // The score is simply the bonus coins gathered from loot this session.
            Score = BonusCoins;
        }

        /// <summary>
        /// The base handler always runs, but once the session is complete loot changes nothing
        /// here. Coin, dollar, dollar-stack and diamond loot add 1, 5, 25 and 100 coins; for
        /// example two coins plus a stack add 27. Timer and explosion loot move _timeLeft by +3 s
        /// and -20 s, upgrade loot goes to CollectUpgradeReward, and any other loot type, such as
        /// food, falls through unchanged.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);

            if (IsComplete) return;

            if (loot is CoinLoot)
            {
                BonusCoins += 1;
            }
            else if (loot is TimerLoot)
            {
                _timeLeft += TimeSpan.FromSeconds(3);
            }
            else if (loot is ExplosionLoot)
            {
                _timeLeft -= TimeSpan.FromSeconds(20);
            }
            else if (loot is DollarLoot)
            {
                BonusCoins += 5;
            }
            else if (loot is DollarStackLoot)
            {
                BonusCoins += 25;
            }
            else if (loot is DiamondLoot)
            {
                BonusCoins += 100;
            }
            else if (loot is UpgradeLoot)
            {
                CollectUpgradeReward(loot as UpgradeLoot);
            }
        }

        public override void LoadLevel()
        {
            // Order matters: the layers must exist before AddTank, and Tanks must exist before the
            // FishStorage callback sums fish counts, so the async load is started last.
            base.LoadLevel();

            // LootCollector is enabled for this level on every load, not only on the first one.
            UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
            var lc = inventory.GetUpgrade("LootCollector");
            lc.SetIsEnabled(LevelDescriptor.ID, true);

            // Five full-screen overlay layers are created in this order. Tanks attach to four of
            // them, and the UI layer holds only the arrow buttons.
            UILayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            ExpressionLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            FishLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            DropLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));
            DecorationLayer = AddLayer(CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters));

            // The back button sits 32 px right of TankArea.LowerLeft and 75 px further along y,
            // mirroring the forward button placed from TankArea.Max.
            _previousTank = new TaptitudeCircleSprite(Content)
            {
                Position = TankArea.LowerLeft + new Vector2(32, 75),
                Radius = 32,
                StrokeColor = Color.White,
                StrokeThickness = 5,
                Color = Color.Black,
                TextColor = Color.White,
                Text = "<",
            };
            UILayer.SpriteManager.Root.Children.Add(_previousTank);

            _nextTank = new TaptitudeCircleSprite(Content)
            {
                Position = TankArea.Max + new Vector2(-32, 75),
                Radius = 32,
                StrokeColor = Color.White,
                StrokeThickness = 5,
                Color = Color.Black,
                TextColor = Color.White,
                Text = ">",
            };
            UILayer.SpriteManager.Root.Children.Add(_nextTank);

            // Each session lasts 60 seconds unless loot changes the timer.
            _timeLeft = TimeSpan.FromSeconds(60);

            // The lists start empty. GetTank creates tanks on demand as FishStorage restores fish
            // into them.
            Tanks = new List<Tank>();
            DeadFish = new List<Fish>();

            // Scales every trait's EXP cost. At 1.0 the costs are 100, 500, 700, 1000, 1500 and
            // 2000, and the int cast truncates fractional products; at 0.5, for instance, 700
            // would become 350.
            float rateModifier = 1.0f;

            var allTraits = new List<FishTrait>();
            allTraits.Add(new FishTrait { DisplayName = "Speed Demon", SerializeName = "SpeedDemon", Cost = (int)(rateModifier * 100), Description = new[] { "The fish is able to swim at double the normal speed." } });

            allTraits.Add(new FishTrait { DisplayName = "High Metabolism", SerializeName = "HighMetabolism", Cost = (int)(rateModifier * 500), Description = new[] { "The fish can upgrade to more advanced fish earlier, but becomes hungry more often." } });

            allTraits.Add(new FishTrait { DisplayName = "Anorexia", SerializeName = "Anorexia", Cost = (int)(rateModifier * 700), Description = new[] { "The fish doesn't get hungry as often, and doesn't gain EXP from eating.", "This trait can be desirable if you sometimes forget to feed your fish for a while." } });

            allTraits.Add(new FishTrait { DisplayName = "Clock Bubbles", SerializeName = "ClockBubbles", Cost = (int)(rateModifier * 1000), Description = new[] { "The fish will periodically produce bubbles with clocks in them.", "Clocks can be collected to add time to the current feeding session." } });

            // The IsEnabled predicates limit Surge Bubbles to fish whose CanDropLoot is true and
            // Keen Eye to collector fish. Traits without a predicate carry no such check.
            allTraits.Add(new FishTrait { DisplayName = "Surge Bubbles", SerializeName = "SurgeBubbles", Cost = (int)(rateModifier * 1500), Description = new[] { "The fish will periodically produce strange bubbles.", "Popping these bubbles will cause the fish to produce a surge of loot.", "This trait is only active on fish that produce loot." }, IsEnabled = (f) => f.CanDropLoot() });

            allTraits.Add(new FishTrait { DisplayName = "Keen Eye", SerializeName = "KeenEye", Cost = (int)(rateModifier * 2000), Description = new[] { "The fish has a keen eye for loot.", "It is more efficient at collecting loot, which allows it to get double the loot while you are gone.", "This trait is only active on fish that collect loot." }, IsEnabled = (f) => f.IsCollector });

            // The list order here is the row order on the traits page.
            AllTraits = allTraits;

            // FinishFishLoad runs as the load's callback. Until then the screen reports its async
            // load incomplete and the timer shows "Loading...".
            FishStorage.LoadAsync(FinishFishLoad);
        }

        public override bool IsCustomAsyncLoadComplete
        {
            get
            {
                // Both the base screen's async work and the fish load must be finished.
                return base.IsCustomAsyncLoadComplete && _loadedFish;
            }
        }

        /// <summary>
        /// Setting the flag first lets AddFish mark storage dirty for the starter fish added below.
        /// When no tank holds a fish, tank 0 is seeded; on a first-ever load starter food is also
        /// awarded and the collect tool is chosen. The current index then moves to the first
        /// non-empty tank if needed, that tank is attached at offset zero, and the arrows are
        /// refreshed.
        /// </summary>
        private void FinishFishLoad()
        {
            _loadedFish = true;

            if (Tanks.Sum(t => t.Fish.Count) == 0)
            {
                AddInitialFish(0);

                if (FishStorage.IsFirstLoad)
                {
                    FishStorage.IsFirstLoad = false;
                    UpgradeInventoryService inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);

                    var upgrade = inventory.GetUpgrade("FishSprinkles");
                    // Awards one purchase-quantity's worth of sprinkles through TryAward.
                    upgrade.TryAward(upgrade.PurchaseQuantity);

                    var pellets = inventory.GetUpgrade("FishPellets");
                    pellets.TryAward(upgrade.PurchaseQuantity);

                    var collector = inventory.GetUpgrade("LootCollector");
                    collector.SetIsEnabled(LevelDescriptor.ID, true);
                    // ResetUpgrades picks a tool from the enabled upgrades and rebuilds
                    // decorations. The next line then overrides the tool, so a first session
                    // always starts in collect mode.
                    ResetUpgrades(inventory);

                    _currentTool = Tool.Collect;
                }
            }

            // Reading CurrentTank goes through GetTank, which creates tanks up to the current
            // index if they are missing. The loop then picks the lowest-indexed tank that holds
            // fish.
            if (CurrentTank.Fish.Count == 0)
            {
                for (int i = 0; i < Tanks.Count; i++)
                {
                    if (Tanks[i].Fish.Count > 0)
                    {
                        CurrentTankIndex = i;
                        break;
                    }
                }
            }
            // Only the chosen tank's roots are attached. Other tanks stay detached until a slide
            // adds them.
            AddTank(CurrentTankIndex);
            SetTankOffet(CurrentTankIndex, 0);

            ResetTankButtons();
        }

        /// <summary>
        /// AddNewFish stamps each fish with CurrentTankIndex, so the index is pointed at the target
        /// tank for the five additions and then restored. The seed is four guppies and one mommy
        /// fish at random points in TankArea. The unlock flow also uses it to stock a newly bought
        /// tank before sliding to it.
        /// </summary>
        private void AddInitialFish(int tankIndex)
        {
            var oldTank = CurrentTankIndex;
            CurrentTankIndex = tankIndex;
            for (int i = 0; i < 4; i++)
            {
                AddNewFish(new GuppyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }
            AddNewFish(new MommyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });

            CurrentTankIndex = oldTank;
        }

        private void ResetTankButtons()
        {
            // With only pages 0 and 1 reachable, exactly one arrow is visible: "<" when the index
            // is above 0 and ">" when it is below 1. All four colour channels are switched
            // together so a hidden button leaves no stroke or shadow behind.
            _previousTank.Color = CurrentTankIndex > 0 ? Color.Black : Color.Transparent;
            _nextTank.Color = CurrentTankIndex < 1 ? Color.Black : Color.Transparent;

            _previousTank.TextColor = CurrentTankIndex > 0 ? Color.White : Color.Transparent;
            _nextTank.TextColor = CurrentTankIndex < 1 ? Color.White : Color.Transparent;

            _previousTank.StrokeColor = CurrentTankIndex > 0 ? Color.White : Color.Transparent;
            _nextTank.StrokeColor = CurrentTankIndex < 1 ? Color.White : Color.Transparent;

            _previousTank.DropShadowColor = CurrentTankIndex > 0 ? Color.Black : Color.Transparent;
            _nextTank.DropShadowColor = CurrentTankIndex < 1 ? Color.Black : Color.Transparent;
        }

        /// <summary>
        /// True while a slide between tanks runs. It blocks taps, the current tank's clock and fish
        /// updates until the slide's Complete handler clears it.
        /// </summary>
        public bool IsTransitioningTank { get; set; }

        /// <summary>
        /// Nothing happens when the target is already current. Otherwise the target is attached 480
        /// px off to the right (right=true) or left, and a 1-second animation drives v from 0 to
        /// 480. The current tank moves by -v or +v while the target moves from ±480 toward 0; for
        /// example, at v=240 going right the current tank sits at -240 and the target at 240.
        /// </summary>
        private void TransitionToTank(int tankIndex, bool right)
        {
            if (CurrentTankIndex != tankIndex)
            {
                IsTransitioningTank = true;
                AddTank(tankIndex);
                SetTankOffet(tankIndex, right ? 480 : -480);

                var transitionClock = new FloatFromToAnimation(ClockManager)
                {
                    From = 0,
                    To = 480,
                    Duration = 1,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = (v) =>
                        {
                            // Both tanks are moved from the same v, so they stay exactly 480 px
                            // apart throughout the slide.
                            SetTankOffet(CurrentTankIndex, right ? -v : v);
                            SetTankOffet(tankIndex, right ? 480 - v : v - 480);
                        }
                };
                transitionClock.Complete += (s, e) =>
                    {
                        // The old tank is detached before the index changes, because RemoveTank
                        // resolves the tank by the still-current CurrentTankIndex.
                        RemoveTank(CurrentTankIndex);
                        CurrentTankIndex = tankIndex;
                        ResetTankButtons();
                        IsTransitioningTank = false;
                    };
                transitionClock.Start();
            }
        }

        /// <summary>
        /// Puts one tank's four roots into the matching layers. RemoveTank below reverses this,
        /// root for root.
        /// </summary>
        private void AddTank(int tankIndex)
        {
            var tank = GetTank(tankIndex);
            ExpressionLayer.SpriteManager.Root.Children.Add(tank.ExpressionRoot);
            FishLayer.SpriteManager.Root.Children.Add(tank.FishRoot);
            DropLayer.SpriteManager.Root.Children.Add(tank.DropRoot);
            DecorationLayer.SpriteManager.Root.Children.Add(tank.DecorationRoot);
        }

        private void RemoveTank(int tankIndex)
        {
            var tank = GetTank(tankIndex);
            ExpressionLayer.SpriteManager.Root.Children.Remove(tank.ExpressionRoot);
            FishLayer.SpriteManager.Root.Children.Remove(tank.FishRoot);
            DropLayer.SpriteManager.Root.Children.Remove(tank.DropRoot);
            DecorationLayer.SpriteManager.Root.Children.Remove(tank.DecorationRoot);
        }

        /// <summary>
        /// All four roots get the same horizontal offset so expressions, fish, drops and
        /// decorations slide as one picture. GetTank creates the tank if the index is new.
        /// </summary>
        private void SetTankOffet(int tankIndex, float offset)
        {
            var tank = GetTank(tankIndex);
            tank.ExpressionRoot.Position = new Vector2(offset, 0);
            tank.FishRoot.Position = new Vector2(offset, 0);
            tank.DropRoot.Position = new Vector2(offset, 0);
            tank.DecorationRoot.Position = new Vector2(offset, 0);
        }

        /// <summary>
        /// Empties the current tank from its last fish backward, then adds three of each of
        /// thirteen species plus one ninja fish, 40 in all, and pads with guppies until the tank
        /// holds 100. Each removal goes through RemoveFish, so each one flushes storage.
        /// </summary>
        private void AddTestFish()
        {
            while (CurrentTank.Fish.Count > 0)
            {
                RemoveFish(CurrentTank.Fish[CurrentTank.Fish.Count - 1]);
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new GuppyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new GoldenGuppyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new FireElementalFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new EarthElementalFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new WaterElementalFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new AirElementalFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new JokerFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new BetaFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new MommyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new BiterFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new SparklesFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 1; i++)
            {
                AddNewFish(new NinjaFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new DaddyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            for (int i = 0; i < 3; i++)
            {
                AddNewFish(new HorseyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }

            // Stops at the literal 100, the same number MaxFish starts with, rather than reading
            // MaxFish.
            while (CurrentTank.Fish.Count < 100)
            {
                AddNewFish(new GuppyFish(this) { Position = MathUtil.RandomPointInRect(TankArea) });
            }
        }

        /// <summary>
        /// The entry point for brand-new fish: they join the current tank and get a default name.
        /// Revived, moved and replacement fish go straight to AddFish and keep their existing tank
        /// index and name.
        /// </summary>
        public void AddNewFish(Fish fish)
        {
            fish.TankIndex = CurrentTankIndex;
            fish.SetDefaultName();
            AddFish(fish);
        }

        /// <summary>
        /// Keeps at most 50 dead fish and drops the earliest-added first; a 51st death removes
        /// entry 0.
        /// </summary>
        public void AddDeadFish(Fish fish)
        {
            DeadFish.Add(fish);
            while (DeadFish.Count > 50)
            {
                DeadFish.RemoveAt(0);
            }
        }

        /// <summary>
        /// The tank is taken from fish.TankIndex, and GetTank creates it when missing. The fish is
        /// added to both the tank's list and its FishRoot. Storage is marked dirty only once
        /// loading has finished, and the most-fish stats are updated on every add, including during
        /// restore.
        /// </summary>
        public void AddFish(Fish fish)
        {
            var tank = GetTank(fish.TankIndex);
            tank.Fish.Add(fish);
            tank.FishRoot.Children.Add(fish);

            if (_loadedFish)
            {
                FishStorage.IsDirty = true;
            }

            StatsService stats = ServiceCache<StatsService>.Get(TaptitudeGame);
            UpdateMostFishStat(stats);
        }

        /// <summary>
        /// Removes the fish from its own tank's list and root, then marks storage dirty and flushes
        /// straight away, so every single removal triggers a flush.
        /// </summary>
        public void RemoveFish(Fish fish)
        {
            var tank = GetTank(fish.TankIndex);
            tank.Fish.Remove(fish);
            tank.FishRoot.Children.Remove(fish);
            FishStorage.IsDirty = true;
            FishStorage.FlushAsync();
        }

        /// <summary>
        /// Nothing happens when the fish is already in that tank. Removing before changing
        /// TankIndex matters, since RemoveFish finds the tank through the fish's current index.
        /// </summary>
        private void MoveFish(Fish fish, int newTank)
        {
            if (newTank != fish.TankIndex)
            {
                RemoveFish(fish);
                fish.TankIndex = newTank;
                AddFish(fish);
            }
        }

        /// <summary>
        /// Grows the list on demand, so GetTank(1) on an empty list creates tanks 0 and 1. Each
        /// tank is added before ResetDecorations runs, because that method reads Tanks[index] and
        /// fills the tank's decoration root from the enabled upgrades.
        /// </summary>
        public Tank GetTank(int index)
        {
            while (Tanks.Count <= index)
            {
                Tanks.Add(new Tank(TaptitudeGame));
                ResetDecorations(Tanks.Count - 1);
            }
            return Tanks[index];
        }

        /// <summary>
        /// Puts the revived fish at a random point in the current tank and takes it off the dead
        /// list. The per-tank cap is checked earlier, when PhoenixDown is selected in
        /// OnUpgradeSelected.
        /// </summary>
        public void ReviveFish(Fish fish)
        {
            fish.Position = MathUtil.RandomPointInRect(TankArea);
            DeadFish.Remove(fish);
            fish.TankIndex = CurrentTankIndex;
            AddFish(fish);
        }

        /// <summary>
        /// Each fish is resolved by its own TankIndex, so newFish must already carry the tank it
        /// belongs in. The removal flushes storage and the add marks it dirty again.
        /// </summary>
        public void ReplaceFish(Fish oldFish, Fish newFish)
        {
            RemoveFish(oldFish);
            AddFish(newFish);
        }

        /// <summary>
        /// Stops the drop's fall animation and forgets it, if one is registered, then removes the
        /// drop from the tank's list. The sprite is not detached here; callers call drop.Remove
        /// themselves.
        /// </summary>
        public void RemoveDrop(Loot drop, int tankIndex)
        {
            if (_dropAnimations.ContainsKey(drop))
            {
                var animation = _dropAnimations[drop];
                if (animation != null)
                {
                    animation.Stop();
                }
                _dropAnimations.Remove(drop);
            }
            GetTank(tankIndex).Drops.Remove(drop);
        }

        /// <summary>
        /// Detaches the bubble if it is still attached and stops tracking it. A surge bubble also
        /// keeps a colour animation in its first child's Tag, which is stopped here.
        /// </summary>
        public void RemoveBubble(TaptitudeCircleSprite bubble, int tankIndex)
        {
            if (bubble.Parent != null)
            {
                bubble.Parent.Children.Remove(bubble);
            }
            GetTank(tankIndex).Bubbles.Remove(bubble);
            var countDown = bubble.Tag as Fish.BubbleDropCountdown;
            if (countDown != null && countDown.Type == Fish.BubbleDropType.Surge)
            {
                var clock = bubble.Children[0].Tag as ColorFromToAnimation;
                if (clock != null)
                {
                    clock.Stop();
                }
            }
        }

        /// <summary>
        /// These four loot types are food for the fish. CollectDrops skips them so a tap never
        /// picks them up.
        /// </summary>
        public bool IsFood(Loot drop)
        {
            return (drop is FishSprinklesLoot || drop is FishPelletLoot || drop is BlueBirthPillLoot || drop is GoldenBirthPillLoot);
        }

        /// <summary>
        /// Taps do nothing while the HUD has consumed the touch, the session is complete, the
        /// screen is paused or a slide is running. Otherwise the arrows are checked first, then the
        /// current tool acts at the tap point. The HUD flag is cleared at the end on every path.
        /// </summary>
        protected override void OnTouchEnd(int id, Vector2 position)
        {
            base.OnTouchEnd(id, position);

            if (!UpgradeHudHandledInput && !IsComplete && !IsPaused && !IsTransitioningTank)
            {
                if (CurrentTankIndex > 0 && _previousTank.HitTestPoint(position) != null)
                {
                    TransitionToTank(CurrentTankIndex - 1, false);
                }
                else if (CurrentTankIndex < 1 && _nextTank.HitTestPoint(position) != null)
                {
                    // At the start MaxTanksUnlocked is 1, so tapping ">" on tank 0 offers the
                    // unlock page. After buying tank 2 the value is 2, and the same tap slides
                    // instead.
                    if (CurrentTankIndex + 1 >= MaxTanksUnlocked)
                    {
                        UnlockTankPage(CurrentTankIndex + 1);
                    }
                    else
                    {
                        TransitionToTank(CurrentTankIndex + 1, true);
                    }
                }
                else
                {
                    // Each feeding tool takes one item from this level's inventory before it
                    // spawns the matching drop at the tap. When the item is out of stock the tap
                    // does nothing, and OnUpgradeStateChanged is raised only after a successful
                    // consume.
                    var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                    switch (_currentTool)
                    {
                        case Tool.Collect:
                            CollectDrops(position);
                            break;

                        case Tool.Inspect:
                            if (CurrentTank.Fish.Count > 0)
                            {
                                // The nearby fish within 60 units are passed along.
                                // BuildInspectionPage falls back to the whole tank when that set
                                // is empty, so a tap far from any fish lists every fish.
                                InspectFish(CurrentTank.Fish.Near(position, 60));
                            }
                            break;

                        case Tool.Sprinkles:
                            if (inventory.TryConsume("FishSprinkles", LevelDescriptor.ID, 1))
                            {
                                OnUpgradeStateChanged(this, EventArgs.Empty);
                                var sprinkles = new FishSprinklesLoot(this, CurrentTank.DropRoot, position);
                                AddDrop(sprinkles, CurrentTankIndex);
                            }
                            break;

                        case Tool.Pellets:
                            if (inventory.TryConsume("FishPellets", LevelDescriptor.ID, 1))
                            {
                                OnUpgradeStateChanged(this, EventArgs.Empty);
                                var sprinkles = new FishPelletLoot(this, CurrentTank.DropRoot, position);
                                AddDrop(sprinkles, CurrentTankIndex);
                            }
                            break;

                        case Tool.BlueBirthPill:
                            if (inventory.TryConsume("BlueBirthPill", LevelDescriptor.ID, 1))
                            {
                                OnUpgradeStateChanged(this, EventArgs.Empty);
                                var sprinkles = new BlueBirthPillLoot(this, CurrentTank.DropRoot, position);
                                AddDrop(sprinkles, CurrentTankIndex);
                            }
                            break;

                        case Tool.GoldenBirthPill:
                            if (inventory.TryConsume("GoldenBirthPill", LevelDescriptor.ID, 1))
                            {
                                OnUpgradeStateChanged(this, EventArgs.Empty);
                                var sprinkles = new GoldenBirthPillLoot(this, CurrentTank.DropRoot, position);
                                AddDrop(sprinkles, CurrentTankIndex);
                            }
                            break;

                        default:
                            // Reached only if _currentTool holds a value outside the enum's six
                            // members.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            UpgradeHudHandledInput = false;
        }

        /// <summary>
        /// The price is 50 credits times the target index, so "Unlock Tank 2" (index 1) costs 50.
        /// The purchase callback raises MaxTanksUnlocked, flushes storage, closes the menu, seeds
        /// the new tank with starter fish and slides to it. Both buttons clear LastFocusItem and
        /// give the menu focus before closing it.
        /// </summary>
        private Page BuildUnlockTankPage(int tankToUnlock)
        {
            ScreenLayer layer = OverlayLayer;

            var unlockTankPageName = "Unlock tank?";
            var unlockTankPage = new Page(layer, unlockTankPageName);

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            var txt = TaptitudeGame.ZoomUiBuilder.BuildDescription(layer, new[] { "Would you like to buy another tank?" });
            group.AddItem(txt);
            unlockTankPage.AddGroup(group);

            group = new Group(layer, TaptitudeGame.ZoomUIFont);

            // The price is passed as a lambda, so it is computed whenever the builder asks for it
            // rather than once here.
            var purchaseWithCreditsButton = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "fishfeeder_tank", () => (50 * tankToUnlock), new Frame(Content.Load<Texture2D>(@"Icons\Upgrades\fishbaggie")), null, () =>
               {
                   MaxTanksUnlocked = tankToUnlock + 1;
                   FishStorage.IsDirty = true;
                   FishStorage.FlushAsync();
                   unlockTankPage.LastFocusItem = null;
                   ZoomUI.HasFocus = true;
                   ZoomUI.Close();
                   AddInitialFish(tankToUnlock);
                   TransitionToTank(tankToUnlock, true);
               });
            purchaseWithCreditsButton.Text = "Unlock Tank " + (tankToUnlock + 1);
            group.AddItem(purchaseWithCreditsButton);

            var noButton = new ZoomUIButton(layer, "No Thanks", TaptitudeGame.ZoomUIFont) { Icon = new Frame(Content.Load<Texture2D>(@"Icons\x")) };
            noButton.Pressed += (s, e) =>
            {
                unlockTankPage.LastFocusItem = null;
                ZoomUI.HasFocus = true;
                ZoomUI.Close();
            };
            group.AddItem(noButton);

            unlockTankPage.AddGroup(group);

            return unlockTankPage;
        }

        /// <summary>
        /// Follows the same pattern as the other menu openers: pause, begin showing the menu, push
        /// the freshly built page, then finish showing it.
        /// </summary>
        private void UnlockTankPage(int tankToUnlock)
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = BuildUnlockTankPage(tankToUnlock);
            ZoomUI.PushPage(page);
            ZoomUI.HasFocus = true;
            FinishShowZoomUI();
        }

        private void DropFish()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = BuildDropFishPage(OverlayLayer);
            ZoomUI.PushPage(page);
            ZoomUI.HasFocus = true;
            FinishShowZoomUI();
        }

        /// <summary>
        /// Unlike the unlock and drop menus, this opener does not set ZoomUI.HasFocus itself.
        /// </summary>
        private void ReviveFish()
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = BuildRevivePage(OverlayLayer);
            ZoomUI.PushPage(page);
            FinishShowZoomUI();
        }

        private void InspectFish(IEnumerable<Fish> fish)
        {
            IsPaused = true;
            OnPaused();
            BeginShowZoomUI();
            var page = BuildInspectionPage(OverlayLayer, fish);
            ZoomUI.PushPage(page);
            FinishShowZoomUI();
        }

        /// <summary>
        /// Called once, on the first update. The summary menu opens only when the simulation
        /// produced at least one event.
        /// </summary>
        private void SimulateMissingTime()
        {
            var simulationEvents = GetSimulatoinEvents().ToArray();
            if (simulationEvents.Length > 0)
            {
                IsPaused = true;
                OnPaused();
                BeginShowZoomUI();
                var page = BuildSimulationSummaryPage(OverlayLayer, simulationEvents);
                ZoomUI.PushPage(page);
                FinishShowZoomUI();
            }
        }

        /// <summary>
        /// Every fish in every tank simulates the span from SaveTime to now; the events are
        /// flattened and sorted by TimeAgo in ascending order. ToArray runs the simulation before
        /// any starvation check. Each tank is then walked from its last fish backward, so the loop
        /// stays valid if a check removes a fish.
        /// </summary>
        private IEnumerable<FishSimulationEvent> GetSimulatoinEvents()
        {
            var now = DateTime.UtcNow;
            var events = Tanks.SelectMany(t => t.Fish)
                              .SelectMany(f => f.RunSimulation(SaveTime, now))
                              .OrderBy(e => e.TimeAgo)
                              .ToArray();

            foreach (Tank tank in Tanks)
            {
                for (int i = tank.Fish.Count - 1; i >= 0; i--)
                {
                    tank.Fish[i].CheckStarvation(now);
                }
            }

            return events;
        }

        /// <summary>
        /// One row per event showing fish name, event name and, when TimeAgo is set, "&lt;time&gt;
        /// ago" from FormatTime. The return button backs out of the menu.
        /// </summary>
        private Page BuildSimulationSummaryPage(ScreenLayer layer, IEnumerable<FishSimulationEvent> events)
        {
            var summaryPageName = "While you were gone...";
            var summaryPage = new Page(layer, summaryPageName);
            summaryPage.StaticLayout = true;

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            group.StaticLayout = true;
            summaryPage.AddGroup(group);

            foreach (var evt in events)
            {
                var button = new SuperSubpageButton(layer, evt.FishName, TaptitudeGame.ZoomUIFont) { Icon = evt.EventFrame, HideArrow = true };
                button.SetValue1(evt.EventName);
                if (evt.TimeAgo != null)
                {
                    button.SetValue2(FormatTime(evt.TimeAgo.Value) + " ago");
                }
                group.AddItem(button);
            }

            group = new Group(layer, TaptitudeGame.ZoomUIFont);
            summaryPage.AddGroup(group);

            var returnButton = new ZoomUIButton(layer, "Return to game.", TaptitudeGame.ZoomUIFont);
            returnButton.Pressed += (s, e) => summaryPage.ZoomUI.HandleBackPressed();
            group.AddItem(returnButton);

            return summaryPage;
        }

        /// <summary>
        /// Rows are ordered youngest first by Age. A row's detail page is rebuilt each time the row
        /// is pressed, covering rename, traits, move-to, status, events, upgrades and selling.
        /// </summary>
        private Page BuildInspectionPage(ScreenLayer layer, IEnumerable<Fish> fish)
        {
            var inspectionPageName = "Fish Inspector";
            var inspectionPage = new Page(layer, inspectionPageName);
            inspectionPage.StaticLayout = true;

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            group.StaticLayout = true;
            inspectionPage.AddGroup(group);

            if (fish.Count() <= 0)
            {
                fish = CurrentTank.Fish;
            }

            foreach (var theFish in fish.OrderBy(fishy => fishy.Age))
            {
                var fishButton = new SuperSubpageButton(layer, theFish.Name, TaptitudeGame.ZoomUIFont)
                {
                    Icon = theFish.Frame
                };

                fishButton.SetValue1("Exp:  " + FormatCount(theFish.Experience));
                fishButton.SetValue2("Age: " + FormatTime(theFish.Age));

                // The status array is taken once, when the list is built, and the detail page
                // reuses it; the status shown there reflects that moment.
                var status = theFish.GetStatus().ToArray();
                foreach (var s in status)
                {
                    fishButton.AddStatus(s.Frame);
                }

                group.AddItem(fishButton);

                fishButton.Pressed += (s, e) =>
                    {
                        fishButton.SubPage = new Page(layer, "Fish Details");

                        var statusGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        fishButton.SubPage.AddGroup(statusGroup);

                        var nameButton = new SuperSubpageButton(layer, theFish.Name, TaptitudeGame.ZoomUIFont)
                        {
                            Icon = theFish.Frame,
                            HideArrow = false
                        };

                        var page1 = new Page(layer, "Name Fish");
                        // Empty input is ignored. Other input is sanitized with a width of 425 in
                        // the menu font, then written to the fish and to both buttons, and storage
                        // is flushed.
                        var name = TaptitudeGame.ZoomUiBuilder.BuildKeyboardInputGroup(layer, "Set Name", theFish.Name,
                            kb =>
                                {
                                    if (!string.IsNullOrEmpty(kb.Result))
                                    {
                                        var sanitizedName = TaptitudeZoomUIBuilder.SanitizeText(kb.Result, 425, TaptitudeGame.ZoomUIFont);
                                        theFish.Name = sanitizedName;
                                        nameButton.Text = theFish.Name;
                                        fishButton.Text = theFish.Name;
                                        FishStorage.IsDirty = true;
                                        FishStorage.FlushAsync();
                                    }
                                },
                            completedName => { }, page1, true);
                        page1.AddGroup(name);

                        nameButton.SubPage = page1;
                        statusGroup.AddItem(nameButton);
                        nameButton.SetValue1("Exp:  " + FormatCount(theFish.Experience));
                        nameButton.SetValue2("Age:  " + FormatTime(theFish.Age));

                        var traitsButton = new SubPageButton(layer, "      Traits", TaptitudeGame.ZoomUIFont);
                        traitsButton.Icon = new Frame(Content.Load<Texture2D>(@"Images\FishFeeder\Experience"), new Vector2(7, 8));
                        traitsButton.Pressed += (a, b) =>
                        {
                            traitsButton.SubPage = BuildTraitsPage(theFish, layer);
                        };
                        statusGroup.AddItem(traitsButton);

                        // "Move To" appears only with more than one tank unlocked. It skips the
                        // fish's own tank and any tank already at MaxFish, and it is left out when
                        // no target remains; newTank copies i so each button keeps its own index.
                        if (MaxTanksUnlocked > 1)
                        {
                            var tankGroup = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Move To" };
                            for (int i = 0; i < MaxTanksUnlocked; i++)
                            {
                                if (i == theFish.TankIndex) continue;
                                if (GetTank(i).Fish.Count >= MaxFish) continue;
                                var newTank = i;
                                var tankButton = new ZoomUIButton(layer, "Tank " + (i + 1), TaptitudeGame.ZoomUIFont);
                                tankButton.Icon = new Frame(Content.Load<Texture2D>(@"Icons\Upgrades\fishbaggie"));
                                tankButton.Pressed += (q, w) =>
                                    {
                                        MoveFish(theFish, newTank);
                                        inspectionPage.ZoomUI.Close();
                                    };
                                tankGroup.AddItem(tankButton);
                            }
                            if (tankGroup.ItemCount > 0)
                            {
                                fishButton.SubPage.AddGroup(tankGroup);
                            }
                        }

                        var statusMeters = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Status" };
                        fishButton.SubPage.AddGroup(statusMeters);

                        // A fish with no status gets a synthetic "Happy" entry, so the Status
                        // group is never empty.
                        if (status.Length > 0)
                        {
                            foreach (var st in status)
                            {
                                var fs = st;
                                var statusIcon = fs.Frame;
                                var statusButton = BuildStatusButton(layer, statusIcon, fs);
                                statusMeters.AddItem(statusButton);
                            }
                        }
                        else
                        {
                            var statusIcon = new Frame(Content.Load<Texture2D>(@"Images\Velranex\laughmouth"));
                            var aFS = new FishStatus
                            {
                                Name = "Happy",
                                Description = new[] { "This fish is perfectly content with life." }
                            };
                            var statusButton = BuildStatusButton(layer, statusIcon, aFS);
                            statusMeters.AddItem(statusButton);
                        }

                        // GetEvents is called once to test for events and again to list them.
                        var v = theFish.GetEvents();
                        if (v.Count() > 0)
                        {
                            var eventsMeters = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Events" };
                            fishButton.SubPage.AddGroup(eventsMeters);

                            foreach (var ev in theFish.GetEvents())
                            {
                                var statusButton = new ZoomUIButton(layer, ev.Name + " in  " + FormatTime(ev.Time), TaptitudeGame.ZoomUIFont);
                                statusButton.Icon = ev.Frame;
                                eventsMeters.AddItem(statusButton);
                            }
                        }

                        var upgradeMeters = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Upgrades" };
                        var downgradeMeters = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Downgrades" };

                        // Upgrades are sorted into the upgrade or downgrade group. A non-downgrade
                        // whose requirements are all met gets the ready badge whether or not the
                        // player can afford it.
                        var availableUpgrades = theFish.GetFishUpgrades();
                        foreach (var upgrade in availableUpgrades)
                        {
                            var upgradeName = upgrade.Name;
                            var fishFrame = new Frame(Content.Load<Texture2D>(upgrade.TexturePath));
                            var upgradeButton = new SuperSubpageButton(layer, upgradeName, TaptitudeGame.ZoomUIFont)
                            {
                                Icon = fishFrame,

                            };
                            upgradeButton.ShrinkToNormalHeight();

                            if (upgrade.IsDowngrade)
                            {
                                downgradeMeters.AddItem(upgradeButton);
                            }
                            else
                            {
                                upgradeMeters.AddItem(upgradeButton);
                            }

                            bool allRequirementsMet = true;
                            var requirements = theFish.GetRequirements(upgrade);
                            foreach (var r in requirements)
                            {
                                allRequirementsMet = allRequirementsMet && r.RequirementMet;
                            }

                            if (!upgrade.IsDowngrade && allRequirementsMet)
                            {
                                upgradeButton.AddStatus(new Frame(Content.Load<Texture2D>(@"Images\FishFeeder\UpgradeReady")));
                            }

                            // Coins are read when the row is pressed. The button text checks
                            // requirements before price: with cost 5000 and 3200 coins it reads
                            // "Need 1,800 More Coins" (n0 adds group separators by culture). The
                            // coin handler clears canAfford on its first press, so further presses
                            // do nothing.
                            upgradeButton.Pressed += (s2, e2) =>
                            {
                                upgradeButton.SubPage = new Page(layer, upgradeName);

                                var aGroup = new Group(layer, TaptitudeGame.ZoomUIFont);

                                var image = new ImageItem(layer, fishFrame);
                                aGroup.AddItem(image);

                                if (upgrade.Description != null)
                                {
                                    var item = BuildFishDescription(layer, upgrade);
                                    aGroup.AddItem(item);
                                }

                                upgradeButton.SubPage.AddGroup(aGroup);

                                if (requirements.Count() > 0)
                                {
                                    var rGroup = new Group(layer, TaptitudeGame.ZoomUIFont) { Text = "Requirements" };
                                    upgradeButton.SubPage.AddGroup(rGroup);

                                    foreach (var r in requirements)
                                    {
                                        var reqButton = BuildRequirementButton(layer, r);
                                        rGroup.AddItem(reqButton);
                                    }
                                }

                                var buyGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                                upgradeButton.SubPage.AddGroup(buyGroup);

                                var cost = upgrade.Price;
                                var coins = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame).GetCoinCount();
                                var canAfford = coins >= cost;

                                string buttonText = "Purchase Now";
                                if (!allRequirementsMet)
                                {
                                    buttonText = "Requirements Not Met";
                                }
                                else if (!canAfford)
                                {
                                    buttonText = "Need " + string.Format("{0:n0}", cost - coins) + " More Coins";
                                }

                                var sellButton = new UpgradeStoreZoomUIButton(layer, buttonText, cost, true, TaptitudeGame.ZoomUiBuilder.CoinIcon, TaptitudeGame.ZoomUIFont)
                                {
                                    Icon = upgradeButton.Icon,
                                    HideArrow = true,
                                };
                                if (canAfford && allRequirementsMet)
                                {
                                    sellButton.Pressed += (s, e) =>
                                        {
                                            if (canAfford)
                                            {
                                                canAfford = false;
                                                theFish.Upgrade(upgrade, false);
                                                inspectionPage.ZoomUI.Close();
                                            }
                                        };
                                }
                                buyGroup.AddItem(sellButton);

                                // When coins or requirements fall short, a credits button is
                                // added, priced through ExchangeCoinsForCredits(cost). Its own
                                // flag keeps it to one upgrade per page.
                                if (!canAfford || !allRequirementsMet)
                                {
                                    bool canPurchaseWithCredits = true;
                                    StoreService store = ServiceCache<StoreService>.Get(TaptitudeGame);
                                    var purhcaseWithCreditsButton = TaptitudeGame.ZoomUiBuilder.BuildPurchaseWithCreditsButton(layer, "fish_upgrade", () => (int)store.ExchangeCoinsForCredits(cost), TaptitudeGame.ZoomUiBuilder.CreditIcon, null, () =>
                                    {
                                        if (canPurchaseWithCredits)
                                        {
                                            canPurchaseWithCredits = false;
                                            theFish.Upgrade(upgrade, true);
                                            inspectionPage.ZoomUI.Close();
                                        }
                                    });
                                    buyGroup.AddItem(purhcaseWithCreditsButton);
                                }
                            };
                        }

                        if (upgradeMeters.ItemCount > 0)
                        {
                            fishButton.SubPage.AddGroup(upgradeMeters);
                        }
                        if (downgradeMeters.ItemCount > 0)
                        {
                            fishButton.SubPage.AddGroup(downgradeMeters);
                        }

                        var sellGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        fishButton.SubPage.AddGroup(sellGroup);

                        // The sale price is SellCoins cast to int, and the button opens a
                        // confirmation page.
                        var sellTheFish = new UpgradeStoreZoomUIButton(layer, "Sell", (int)theFish.SellCoins, true, TaptitudeGame.ZoomUiBuilder.CoinIcon, TaptitudeGame.ZoomUIFont)
                        {
                            Icon = new Frame(Content.Load<Texture2D>(@"Icons\Upgrades\upthestakes")),
                            SubPage = new Page(layer, "Confirm Sell"),
                            IgnoreCostColor = true,
                        };
                        sellGroup.AddItem(sellTheFish);

                        var confirmSellGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        sellTheFish.SubPage.AddGroup(confirmSellGroup);

                        // The confirmation text is XML built by concatenation, with the price
                        // formatted using group separators.
                        confirmSellGroup.AddItem(new TextFlowItem(layer, XElement.Parse(@"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"" Color=""White"">Are you sure you want to sell this fish for " + string.Format("{0:n0}", theFish.SellCoins) + " coins?</Text>")));

                        var cgroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        sellTheFish.SubPage.AddGroup(cgroup);

                        {
                            var button = new ZoomUIButton(layer, "Yes", TaptitudeGame.ZoomUIFont);
                            button.Icon = new Frame(Content.Load<Texture2D>(@"Icons\check"));
                            button.Pressed += (s, e) =>
                                {
                                    // The sale passes the same int-cast price the button shows.
                                    theFish.Sell((int)theFish.SellCoins);
                                    inspectionPage.ZoomUI.Close();
                                };
                            cgroup.AddItem(button);
                        }
                        {
                            var button = new ZoomUIButton(layer, "No", TaptitudeGame.ZoomUIFont);
                            button.Icon = new Frame(Content.Load<Texture2D>(@"Icons\x"));
                            button.Pressed += (s, e) =>
                            {
                                inspectionPage.ZoomUI.HandleBackPressed();
                            };
                            cgroup.AddItem(button);
                        }
                    };
            }

            return inspectionPage;
        }

        /// <summary>
        /// Looks up the level with ID "craftitude", and the page stays empty if it is absent.
        /// Crafted fish are counted in that level's inventory under fourteen species names. The
        /// page then shows one of three things: a prompt to play Craftitude when none are owned, a
        /// full-tank notice, or one button per owned species.
        /// </summary>
        private Page BuildDropFishPage(ScreenLayer layer)
        {
            var dropPageName = "Drop Fish";
            var dropPage = new Page(layer, dropPageName);
            dropPage.StaticLayout = true;

            var craftitudeLevelDescriptor = TaptitudeGame.LevelManager.AllLevels.Where(lvl => lvl.ID == "craftitude").FirstOrDefault();
            if (craftitudeLevelDescriptor != null)
            {
                var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                var fishUpgrades = new List<Upgrade>();
                var fishTypes = new[] {
                    "guppy",
                    "joker",
                    "fireelementalfish",
                    "mommy",
                    "waterelementalfish",
                    "beta",
                    "airelementalfish",
                    "earthelementalfish",
                    "sparkles",
                    "biter",
                    "ninja",
                    "daddy",
                    "horsey",
                    "goldenguppy",
                };
                var hasItems = false;
                foreach (var fish in fishTypes)
                {
                    var fishUpgrade = inventory.GetUpgrade(fish);
                    if (fishUpgrade != null)
                    {
                        var upgradeState = fishUpgrade.GetUpgradeState(craftitudeLevelDescriptor.ID);
                        // A single species with a positive count is enough for the selection list
                        // to be shown.
                        hasItems = hasItems || (upgradeState.Quantity > 0);
                        fishUpgrades.Add(fishUpgrade);
                    }
                }

                var dropGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                dropGroup.StaticLayout = true;
                dropPage.AddGroup(dropGroup);

                if (!hasItems)
                {
                    dropGroup.AddItem(new TextFlowItem(layer, XElement.Parse(@"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"" Color=""White"">You do not have any fish to add to the tank.  Play Craftitude to craft droppable fish.</Text>")));
                    var volume = TaptitudeGame.LevelManager.GameReleaseDescriptor.Volumes.Where(v => v.Levels.Contains(craftitudeLevelDescriptor)).FirstOrDefault();
                    if (volume != null)
                    {
                        var x = new Group(layer, TaptitudeGame.ZoomUIFont);
                        dropPage.AddGroup(x);

                        // The button is locked when the volume's star requirement exceeds the
                        // player's current stars.
                        var g = TaptitudeGame.ZoomUiBuilder.BuildPlayOrLockedButton(layer, volume, craftitudeLevelDescriptor, volume.StarRequirement > TaptitudeGame.CurrentStars, ZoomUI.Parser, this);
                        ((g as ButtonBase)).Text = craftitudeLevelDescriptor.Name;
                        x.AddItem(g);
                    }
                }
                else if (CurrentTank.Fish.Count >= MaxFish)
                {
                    dropGroup.AddItem(new TextFlowItem(layer, XElement.Parse(@"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"" Color=""White"">Sorry, your tank is full so you cannot drop in any more fish until you have fewer fish.</Text>")));
                }
                else
                {
                    dropGroup.Text = "Select Fish to Drop";

                    foreach (var fish in fishUpgrades)
                    {
                        var fishUpgrade = fish;
                        var upgradeState = fishUpgrade.GetUpgradeState(craftitudeLevelDescriptor.ID);
                        if (upgradeState.Quantity > 0)
                        {
                            var fishButton = new SuperSubpageButton(layer, fishUpgrade.DisplayName, TaptitudeGame.ZoomUIFont)
                            {
                                HideArrow = true,
                                Icon = new Frame(Content.Load<Texture2D>(fishUpgrade.IconPath)),
                            };
                            dropGroup.AddItem(fishButton);

                            fishButton.SetValue1("x" + LevelManager.CountConverter((float)upgradeState.Quantity));
                            // One fish is taken from Craftitude's inventory, not this level's, and
                            // placed at a random point in the current tank. The menu closes even
                            // when the consume fails.
                            fishButton.Pressed += (s, e) =>
                                {
                                    if (inventory.TryConsume(fishUpgrade.SerializeName, craftitudeLevelDescriptor.ID, 1))
                                    {
                                        var theFish = Fish.Create(this, fishUpgrade.SerializeName);
                                        theFish.Position = MathUtil.RandomPointInRect(TankArea);
                                        AddNewFish(theFish);
                                    }

                                    dropPage.ZoomUI.Close();
                                };
                        }
                    }
                }
            }

            return dropPage;
        }

        private Page BuildRevivePage(ScreenLayer layer)
        {
            var revivePageName = "Revive Dead Fish";
            var revivePage = new Page(layer, revivePageName);
            revivePage.StaticLayout = true;

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);
            group.StaticLayout = true;
            revivePage.AddGroup(group);

            if (DeadFish.Count == 0)
            {
                group.AddItem(new TextFlowItem(layer, XElement.Parse(@"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"" Color=""White"">You have no dead fish to revive at this time.</Text>")));
            }
            else
            {
                // The descending sort by DeathTime is computed on the first step of the loop,
                // before the next line fills in missing times. Fish without a DeathTime therefore
                // come last, then get BirthTime and show an age of "0m 0s".
                foreach (var fish in DeadFish.OrderByDescending(f => f.DeathTime))
                {
                    var theFish = fish;
                    if (!theFish.DeathTime.HasValue) theFish.DeathTime = theFish.BirthTime;
                    var button = new SuperSubpageButton(layer, theFish.Name, TaptitudeGame.ZoomUIFont)
                    {
                        Icon = theFish.Frame
                    };

                    button.SetValue1("Exp:  " + FormatCount(theFish.Experience));
                    button.SetValue2("Age: " + FormatTime(theFish.DeathTime.Value - theFish.BirthTime));
                    button.AddStatus(new Frame(Content.Load<Texture2D>(@"Images\FishFeeder\Death")));

                    group.AddItem(button);

                    button.SubPage = new Page(layer, "Revive");
                    var warningGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    button.SubPage.AddGroup(warningGroup);

                    // The quoted cost is integer half of the fish's Experience, so 101 EXP reads
                    // 50.
                    warningGroup.AddItem(new TextFlowItem(layer, XElement.Parse(@"<Text Font=""Fonts\TaptitudeZoomUI"" Scale=""0.5"" Color=""White"">Are you sure you want to revive this fish?  It will cost you " + (theFish.Experience / 2) + @" Exp.</Text>")));

                    var yesnogroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    button.SubPage.AddGroup(yesnogroup);

                    var yes = new ZoomUIButton(layer, "Yes", TaptitudeGame.ZoomUIFont);
                    yes.Icon = new Frame(Content.Load<Texture2D>(@"Icons\check"));
                    // Reviving takes one PhoenixDown from this level's inventory. The menu closes
                    // whether or not the consume succeeds.
                    yes.Pressed += (s, e) =>
                        {
                            var inventory = ServiceCache<UpgradeInventoryService>.Get(TaptitudeGame);
                            if (inventory.TryConsume("PhoenixDown", LevelDescriptor.ID, 1))
                            {
                                theFish.Revive();
                            }
                            revivePage.ZoomUI.Close();
                        };
                    yesnogroup.AddItem(yes);

                    var no = new ZoomUIButton(layer, "No", TaptitudeGame.ZoomUIFont);
                    no.Icon = new Frame(Content.Load<Texture2D>(@"Icons\x"));
                    no.Pressed += (s, e) =>
                        {
                            revivePage.ZoomUI.HandleBackPressed();
                        };
                    yesnogroup.AddItem(no);
                }
            }

            return revivePage;
        }

        /// <summary>
        /// Shows a check or x for the requirement. The progress bar is full when the requirement is
        /// met and otherwise shows RequirementProgress.
        /// </summary>
        private SuperSubpageButton BuildRequirementButton(ScreenLayer layer, UpgradeRequirement requirement)
        {
            var button = new SuperSubpageButton(layer, requirement.Name, TaptitudeGame.ZoomUIFont)
            {
                Icon = requirement.Icon,
                HideArrow = true
            };

            var theIcon = requirement.RequirementMet ? (@"Icons\check") : (@"Icons\x");
            button.AddStatus(new Frame(layer.Screen.Content.Load<Texture2D>(theIcon)));

            button.ShowProgress(requirement.RequirementMet ? 1 : requirement.RequirementProgress);

            return button;
        }

        /// <summary>
        /// The detail page, holding the icon and the description, is built again each time the
        /// button is pressed.
        /// </summary>
        private SubPageButton BuildStatusButton(ScreenLayer layer, Frame icon, FishStatus status)
        {
            var statusButton = new SubPageButton(layer, status.Name, TaptitudeGame.ZoomUIFont)
            {
                Icon = icon
            };

            statusButton.Pressed += (s, e) =>
                {
                    var page = new Page(layer, status.Name);

                    var aGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                    var image = new ImageItem(layer, statusButton.Icon);
                    aGroup.AddItem(image);

                    var item = BuildStatusDescription(layer, status);
                    aGroup.AddItem(item);

                    page.AddGroup(aGroup);
                    statusButton.SubPage = page;
                };

            return statusButton;
        }

        private TextFlowItem BuildStatusDescription(ScreenLayer layer, FishStatus status)
        {
            return BuildDescriptionItem(layer, status.Description);
        }

        private TextFlowItem BuildFishDescription(ScreenLayer layer, FishUpgrade upgrade)
        {
            return BuildDescriptionItem(layer, upgrade.Description);
        }

        /// <summary>
        /// Builds a Text element with scale, colour and font attributes, and puts two NewLine
        /// elements between description strings but none after the last. Three strings give text,
        /// NL, NL, text, NL, NL, text. descs.Count() is re-evaluated on each pass.
        /// </summary>
        private TextFlowItem BuildDescriptionItem(ScreenLayer layer, IEnumerable<string> descs)
        {
            var txt = new XElement("Text");
            txt.SetAttributeValue("Scale", "0.5");
            txt.SetAttributeValue("Color", Color.White);
            txt.SetAttributeValue("Font", @"Fonts\TaptitudeZoomUI");

            int i = 0;
            foreach (var d in descs)
            {
                var line = d;
                var tx = new XText(line);
                txt.Add(tx);
                if (i < descs.Count() - 1)
                {
                    var y = new XElement("NewLine");
                    txt.Add(y);
                    y = new XElement("NewLine");
                    txt.Add(y);
                }
                i = i + 1;
            }

            var item = new TextFlowItem(layer, txt);
            return item;
        }

        /// <summary>
        /// Unlock state and affordability are captured when the page is built. An unlocked trait
        /// shows a check, or an x when the fish has it disabled for its species. A locked one shows
        /// its cost and a ready badge once Experience covers the cost.
        /// </summary>
        public Page BuildTraitsPage(Fish fish, ScreenLayer layer)
        {
            var page = new Page(layer, "Traits");

            var group = new Group(layer, TaptitudeGame.ZoomUIFont);

            foreach (var trait in AllTraits)
            {
                var theTrait = trait;

                var isUnlocked = fish.IsTraitUnlocked(theTrait.SerializeName);

                var traitButton = new SuperSubpageButton(layer, theTrait.DisplayName, TaptitudeGame.ZoomUIFont);
                var canAfford = fish.Experience >= theTrait.Cost;
                if (isUnlocked)
                {
                    if (fish.IsTraitEnabled(theTrait.SerializeName))
                    {
                        traitButton.Icon = new Frame(Content.Load<Texture2D>(@"Icons\check"));
                    }
                    else
                    {
                        traitButton.Icon = new Frame(Content.Load<Texture2D>(@"Icons\x"));
                        traitButton.SetValue2("Trait disabled for this species.");
                    }
                }
                else
                {
                    traitButton.Icon = new Frame(Content.Load<Texture2D>(@"Icons\lock"));
                    traitButton.SetValue1("Cost:  " + FormatCount(theTrait.Cost) + "  EXP");
                    if (canAfford)
                    {
                        traitButton.AddStatus(new Frame(Content.Load<Texture2D>(@"Images\FishFeeder\UpgradeReady"))); ;
                    }
                }

                traitButton.Pressed += (s, e) =>
                    {
                        traitButton.SubPage = new Page(layer, theTrait.DisplayName);


                        var aGroup = new Group(layer, TaptitudeGame.ZoomUIFont);
                        if (!isUnlocked)
                        {
                            // With 300 EXP and High Metabolism at 500, the text asks for
                            // FormatCount(200) more EXP.
                            var unlockButtonText = canAfford ? "Unlock Now" : "Need " + FormatCount(theTrait.Cost - fish.Experience) + " More EXP";
                            var unlockButton = new SuperSubpageButton(layer, unlockButtonText, TaptitudeGame.ZoomUIFont)
                            {
                                Icon = canAfford ? (new Frame(Content.Load<Texture2D>(@"Icons\check"))) : (new Frame(Content.Load<Texture2D>(@"Icons\x"))),
                                HideArrow = true
                            };
                            if (canAfford)
                            {
                                unlockButton.SetValue1("-" + FormatCount(theTrait.Cost) + " EXP");
                                var fDidPurchase = false;
                                // Deducts the cost and unlocks the trait once; fDidPurchase
                                // ignores repeat presses, so 1200 EXP spent on Clock Bubbles
                                // leaves 200.
                                unlockButton.Pressed += (s2, e2) =>
                                    {
                                        if (!fDidPurchase)
                                        {
                                            fDidPurchase = true;
                                            fish.Experience -= theTrait.Cost;
                                            fish.UnlockTrait(theTrait.SerializeName);
                                            page.ZoomUI.Close();
                                        }
                                    };
                            }

                            aGroup.AddItem(unlockButton);
                        }

                        //explanation
                        {
                            aGroup.AddItem(BuildDescriptionItem(layer, theTrait.Description));
                        }

                        traitButton.SubPage.AddGroup(aGroup);
                    };

                group.AddItem(traitButton);
            }

            page.AddGroup(group);

            return page;
        }

        /// <summary>
        /// The unit pair depends on size: 1 day 5 h 30 m gives "1d 5h", 2 h 7 m gives "2h 7m " with
        /// a trailing space, and 45 s gives "0m 45s".
        /// </summary>
        public static string FormatTime(TimeSpan time)
        {
            if (time.TotalDays >= 1)
            {
                return string.Format("{0:0}d {1:0}h", Math.Floor(time.TotalDays), time.Hours);
            }
            else if (time.TotalHours >= 1)
            {
                return string.Format("{0:0}h {1:0}m ", Math.Floor(time.TotalHours), time.Minutes);
            }

            return string.Format("{0:0}m {1:0}s", Math.Floor(time.TotalMinutes), time.Seconds);
        }

        public string FormatCount(int exp)
        {
            return Stat.CountConverter(exp);
        }

        /// <summary>
        /// The bubble joins the tank's drop root and bubble list, then rises at 30 px/s to above
        /// the tank. If Top reads 200 and Height 200, a radius-20 bubble goes from y=600 to -20 in
        /// 620/30 ≈ 20.7 s. It runs on the tank's own clock, so it only moves while that tank is
        /// current and unpaused, and it is removed when it arrives.
        /// </summary>
        public void AddBubbleDrop(TaptitudeCircleSprite bubble, int tankIndex)
        {
            GetTank(tankIndex).DropRoot.Children.Add(bubble);
            GetTank(tankIndex).Bubbles.Add(bubble);

            const float rate = 30f;
            var targetY = TankArea.Top - TopTankArea.Height - bubble.Radius;

            var animation = new FloatFromToAnimation(GetTank(tankIndex).ClockManager)
            {
                From = bubble.Position.Y,
                To = targetY,
                Duration = Math.Abs(bubble.Position.Y - targetY) / rate,
                Apply = v => bubble.Position = new Vector2(bubble.Position.X, v),
            };
            animation.Complete += (s, e) => RemoveBubble(bubble, tankIndex);
            animation.Start();
        }

        /// <summary>
        /// The drop falls at 45 px/s to TankArea.Bottom, so 300 px takes about 6.7 s, on the tank's
        /// clock. It then flashes by scaling its captured colour toward 0 and back, fades out over
        /// 0.5 s, and is removed. It is registered for RemoveDrop before its fall animation starts.
        /// </summary>
        public void AddDrop(Loot drop, int tankIndex)
        {
            const float rate = 45f;
            var animation = new FloatFromToAnimation(GetTank(tankIndex).ClockManager)
            {
                From = drop.Sprite.Position.Y,
                To = TankArea.Bottom,
                Duration = Math.Abs(TankArea.Bottom - drop.Sprite.Position.Y) / rate,
                Apply = v => drop.Sprite.Position = new Vector2(drop.Sprite.Position.X, v),
            };

            _dropAnimations.Add(drop, animation);

            animation.Complete += delegate
            {
                var baseColor = drop.Sprite.Color;
                var flashOut = new FloatFromToAnimation(GetTank(tankIndex).ClockManager)
                {
                    From = 1,
                    To = 0,
                    AutoReverse = true,
                    RepeatCount = 1,
                    Duration = 0.5,
                    ProgressTransform = ProgressTransforms.Snake,
                    Apply = v => drop.Sprite.Color = baseColor * v,
                };
                flashOut.Complete += delegate
                {
                    var fadeOut = new FloatFromToAnimation(GetTank(tankIndex).ClockManager)
                    {
                        From = 1,
                        To = 0,
                        Duration = 0.5,
                        ProgressTransform = ProgressTransforms.Snake,
                        Apply = v => drop.Sprite.Color = baseColor * v,
                    };
                    fadeOut.Complete += (s3, e3) =>
                        {
                            // A drop already detached elsewhere, such as one collected during the
                            // fade, is left alone.
                            if (drop.Sprite.Parent != null)
                            {
                                drop.Remove();
                                RemoveDrop(drop, tankIndex);
                            }
                        };
                    fadeOut.Start();
                };
                flashOut.Start();
            };

            animation.Start();

            GetTank(tankIndex).Drops.Add(drop);
        }

        /// <summary>
        /// Picks the nearest non-food drop strictly closer than 50 units: a drop exactly 50 away
        /// from the tap is missed. That drop's fish, found through Sprite.Tag, is notified before
        /// the drop is collected, untracked and counted in stats. Bubbles are then checked on their
        /// own, so one tap can take both a drop and a bubble.
        /// </summary>
        public void CollectDrops(Vector2 position)
        {
            Loot closestDrop = null;
            const float tolerance = 50;
            var minDistance = float.MaxValue;
            foreach (var drop in CurrentTank.Drops)
            {
                var dist = (drop.Sprite.Position - position).Length();
                if (!IsFood(drop) && dist < tolerance && dist < minDistance)
                {
                    minDistance = dist;
                    closestDrop = drop;
                }
            }
            if (closestDrop != null)
            {
                var fish = closestDrop.Sprite.Tag as Fish;
                if (fish != null)
                {
                    fish.OnDropCollected(closestDrop);
                }
                closestDrop.Collect();
                RemoveDrop(closestDrop, CurrentTankIndex);
                var stats = ServiceCache<StatsService>.Get(TaptitudeGame);
                stats.AddStatValue("DropsCollected", 1);
            }

            TaptitudeCircleSprite closestBubble = null;
            minDistance = float.MaxValue;
            foreach (var bubble in CurrentTank.Bubbles)
            {
                var dist = (bubble.Position - position).Length();
                if (dist < tolerance && dist < minDistance)
                {
                    minDistance = dist;
                    closestBubble = bubble;
                }
            }

            if (closestBubble != null)
            {
                // Every bubble is expected to carry a BubbleDropCountdown tag. A surge bubble
                // starts its fish's surge, and a clock bubble releases the clock loot held in its
                // first child at the bubble's position.
                var bubble = closestBubble.Tag as Fish.BubbleDropCountdown;
                if (bubble.Type == Fish.BubbleDropType.Surge)
                {
                    bubble.Fish.StartSurge();
                }
                else if (bubble.Type == Fish.BubbleDropType.Clock)
                {
                    var clock = closestBubble.Children[0].Tag as Loot;
                    if (clock != null)
                    {
                        clock.Remove();
                        closestBubble.Parent.Children.Add(clock.Sprite);
                        clock.Sprite.Position = closestBubble.Position;
                        clock.Collect();
                    }
                }

                closestBubble.Parent.Children.Remove(closestBubble);
                RemoveBubble(closestBubble, CurrentTankIndex);
            }
        }

        /// <summary>
        /// PhoenixDown opens the revive menu when the current tank is below the cap and still
        /// reaches the base handler. FishBaggie opens the drop menu and skips the base, and every
        /// other upgrade goes only to the base handler.
        /// </summary>
        protected override void OnUpgradeSelected(Upgrade upgrade)
        {
            var base_method = true;

            if (upgrade.SerializeName == "PhoenixDown" && CurrentTank.Fish.Count < MaxFish)
            {
                ReviveFish();
            }
            else if (upgrade.SerializeName == "FishBaggie")
            {
                base_method = false;
                DropFish();
            }

            if (base_method)
            {
                base.OnUpgradeSelected(upgrade);
            }
        }

        /// <summary>
        /// The tool is picked in priority order Inspector, Sprinkles, Pellets, Blue pill, Golden
        /// pill, and falls back to Collect. Decorations in every tank are then rebuilt to match the
        /// enabled upgrades.
        /// </summary>
        public override void ResetUpgrades(UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            if (EnabledUpgrades.ContainsKey("Inspector"))
            {
                _currentTool = Tool.Inspect;
            }
            else if (EnabledUpgrades.ContainsKey("FishSprinkles"))
            {
                _currentTool = Tool.Sprinkles;
            }
            else if (EnabledUpgrades.ContainsKey("FishPellets"))
            {
                _currentTool = Tool.Pellets;
            }
            else if (EnabledUpgrades.ContainsKey("BlueBirthPill"))
            {
                _currentTool = Tool.BlueBirthPill;
            }
            else if (EnabledUpgrades.ContainsKey("GoldenBirthPill"))
            {
                _currentTool = Tool.GoldenBirthPill;
            }
            else
            {
                _currentTool = Tool.Collect;
            }

            ResetDecorations();
        }

        private void ResetDecorations()
        {
            for (int i = 0; i < Tanks.Count; i++)
            {
                ResetDecorations(i);
            }
        }

        /// <summary>
        /// Clears the tank's decoration root and rebuilds it: a background first, then seaweed and
        /// a starfish when those upgrades are enabled.
        /// </summary>
        private void ResetDecorations(int tankIndex)
        {
            var tank = Tanks[tankIndex];
            tank.DecorationRoot.Children.Clear();

            AddTankBackground(tankIndex);

            if (EnabledUpgrades.ContainsKey("Seaweed"))
            {
                AddSeaweed(tankIndex);
            }
            if (EnabledUpgrades.ContainsKey("Starfish"))
            {
                AddStarfish(tankIndex);
            }
        }

        /// <summary>
        /// Even-numbered tanks use the first background image and odd ones the second. The image is
        /// centred at (240,400) and scaled to 480×800, so a 240×400 texture is scaled by 2.
        /// </summary>
        private void AddTankBackground(int tankIndex)
        {
            var pos = new Vector2(480 / 2, 800 / 2);
            var texAsset = (tankIndex % 2 == 0) ? @"Images\FishFeeder\tank" : @"Images\FishFeeder\tank2";
            var tex = new Frame(Content.Load<Texture2D>(texAsset));
            var tankBackground = new FrameSprite(tex)
            {
                Position = pos,
                Scale = new Vector2(480.0f / tex.Texture.Width, 800.0f / tex.Texture.Height)
            };
            GetTank(tankIndex).DecorationRoot.Children.Add(tankBackground);
        }

        /// <summary>
        /// Three seaweed sprites share the position (100,680) and the origin (79,267). Each sways
        /// from 0 to a random 0.8–1.2 times 2π/50 radians (about 5.8° to 8.6°) over 4 s, reversing
        /// forever. Their start times are staggered by 0.5 s.
        /// </summary>
        private void AddSeaweed(int tankIndex)
        {
            for (int i = 0; i < 3; i++)
            {
                var texAsset = @"Images\FishFeeder\seaweed" + (i + 1);
                var sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(texAsset), new Vector2(79, 267)));
                sprite.Position = new Vector2(100, 480 + 200);
                GetTank(tankIndex).DecorationRoot.Children.Add(sprite);

                var swayClock = new FloatFromToAnimation(GetTank(tankIndex).ClockManager)
                {
                    BeginOffset = 0.5f * i,
                    From = 0,
                    To = MathUtil.RandomFloat(0.8f, 1.2f) * MathHelper.TwoPi / 50.0f,
                    Duration = 4,
                    ProgressTransform = ProgressTransforms.Snake,
                    AutoReverse = true,
                    RepeatCount = int.MaxValue,
                    Apply = (v) => sprite.Rotation = v,
                };
                swayClock.Start();
            }
        }


        /// <summary>
        /// A single static starfish at (350,680), with no animation.
        /// </summary>
        private void AddStarfish(int tankIndex)
        {
            var sprite = new FrameSprite(new Frame(Content.Load<Texture2D>(@"Images\FishFeeder\starfish")));
            sprite.Position = new Vector2(350, 480 + 200);
            GetTank(tankIndex).DecorationRoot.Children.Add(sprite);
        }

        /// <summary>
        /// On the first update the offline summary runs and the method returns early. That frame
        /// skips the countdown, FishStorage.Update and base.OnUpdate.
        /// </summary>
        private bool firstUpdate = true;
        protected override void OnUpdate(GameEngineTime time)
        {
            if (HasFocus && !IsPaused && !IsTransitioningTank)
            {
                // Only the current tank's clock advances, so drops, bubbles and seaweed in other
                // tanks freeze, and all of them stop while paused or sliding.
                CurrentTank.ClockManager.Update(time);
            }

            if (firstUpdate)
            {
                firstUpdate = false;
                SimulateMissingTime();
                return;
            }
            else if (IsComplete)
            {
                // After completion, two particles a frame appear at random points across the
                // 480×800 screen.
                AddParticle(FishLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
                AddParticle(FishLayer, MathUtil.RandomVector2(Vector2.Zero, new Vector2(480, 800)), Theme.ParticleColor);
            }
            else if (!IsTransitioning)
            {
                _timeLeft -= time.ElapsedGameTime;
                // The session completes on time-out or when no fish remain. If an explosion hits
                // with 15 s left, the next frame sees -5 s, clamps it to 0 and completes.
                if (_timeLeft <= TimeSpan.Zero || Tanks.Sum(t => t.Fish.Count) <= 0)
                {
                    _timeLeft = TimeSpan.Zero;
                    OnLevelComplete();
                }

                CheckForCheaters();

                if (!IsTransitioningTank)
                {
                    // Fish are not updated during a slide, though the countdown keeps running.
                    UpdateFish(time, DateTime.UtcNow);
                }

                UpdateStats((float)time.ElapsedGameTime.TotalSeconds);
            }
            if (_loadedFish)
            {
                // The displayed time never goes below zero.
                ReasonText.Text = ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, _timeLeft.TotalMilliseconds));
            }
            else
            {
                ReasonText.Text = "Loading...";
            }

            FishStorage.Update(time);
            base.OnUpdate(time);
        }

        /// <summary>
        /// When SaveTime is more than one day later than the current UTC time, it queues
        /// "fish"/"cheater" telemetry and clears every fish. The empty tanks then complete the
        /// session on the next active frame.
        /// </summary>
        private void CheckForCheaters()
        {
            if (SaveTime - DateTime.UtcNow > TimeSpan.FromDays(1))
            {
                TaptitudeGame.TalreRia.QueueTelemetry("fish", "cheater");
                ResetFish();
            }
        }

        /// <summary>
        /// Runs on game time and only in the active branch of OnUpdate, so the stats refresh about
        /// every 5 s while the session runs.
        /// </summary>
        private void UpdateStats(float elapsed)
        {
            _timeUntilStatsUpdate -= elapsed;
            if (_timeUntilStatsUpdate < 0)
            {
                _timeUntilStatsUpdate = 5;
                var stats = ServiceCache<StatsService>.Get(TaptitudeGame);
                UpdateOldestFishStat(stats);
                UpdateMostFishStat(stats);
            }
        }

        /// <summary>
        /// Finds the greatest Age across all tanks and offers it to the stats in milliseconds,
        /// keeping it only if it beats the stored value.
        /// </summary>
        private void UpdateOldestFishStat(StatsService stats)
        {
            var maxAge = TimeSpan.Zero;
            foreach (var tank in Tanks)
            {
                foreach (var fish in tank.Fish)
                {
                    var age = fish.Age;
                    if (age > maxAge)
                    {
                        maxAge = age;
                    }
                }
            }
            stats.SetValueIfBetter("OldestFish", maxAge.TotalMilliseconds);
        }

        /// <summary>
        /// Totals across all tanks both the fish and the golden guppies, and keeps each only if it
        /// beats the stored value.
        /// </summary>
        private void UpdateMostFishStat(StatsService stats)
        {
            stats.SetValueIfBetter("MostFish", Tanks.Sum(t => t.Fish.Count));

            stats.SetValueIfBetter("MostGoldenGuppies", Tanks.Sum(t => t.Fish.Where(f => f is GoldenGuppyFish).Count()));
        }

        /// <summary>
        /// Counter for fish code to call when a baby is born.
        /// </summary>
        public void OnBirth()
        {
            StatsService stats = ServiceCache<StatsService>.Get(TaptitudeGame);
            stats.AddStatValue("BabiesBorn", 1);
        }

        public void OnFishEaten()
        {
            StatsService stats = ServiceCache<StatsService>.Get(TaptitudeGame);
            stats.AddStatValue("FishEaten", 1);
        }

        /// <summary>
        /// Only the current tank's fish are updated. They are walked from the end so a fish removed
        /// or replaced during its own Update does not cause another to be skipped; real UTC time is
        /// passed along with game time.
        /// </summary>
        private void UpdateFish(GameEngineTime time, DateTime realTime)
        {
            for (int i = CurrentTank.Fish.Count - 1; i >= 0; i--)
            {
                CurrentTank.Fish[i].Update(time, realTime);
            }
        }

        /// <summary>
        /// Clears the dead list, then removes every fish in every tank from the end backward; each
        /// removal flushes storage.
        /// </summary>
        public void ResetFish()
        {
            DeadFish.Clear();
            foreach (var tank in Tanks)
            {
                for (int i = tank.Fish.Count - 1; i >= 0; i--)
                {
                    RemoveFish(tank.Fish[i]);
                }
            }
        }

        #region Serialized Properties

        public FishStorage FishStorage { get; private set; }

        /// <summary>
        /// Created in LoadLevel and grown only by GetTank, so an index always maps to a tank, even
        /// an empty one.
        /// </summary>
        public List<Tank> Tanks { get; private set; }

        /// <summary>
        /// Goes through GetTank, so even reading this property can create missing tanks up to
        /// CurrentTankIndex.
        /// </summary>
        public Tank CurrentTank
        {
            get
            {
                return GetTank(CurrentTankIndex);
            }
        }

        /// <summary>
        /// Capped at 50 entries by AddDeadFish.
        /// </summary>
        public List<Fish> DeadFish { get; private set; }

        public List<FishTrait> AllTraits { get; private set; }

        /// <summary>
        /// Start of the offline simulation window in GetSimulatoinEvents. CheckForCheaters also
        /// compares it with the current UTC time.
        /// </summary>
        public DateTime SaveTime { get; set; }

        #endregion

        /// <summary>
        /// The tap actions OnTouchEnd can dispatch; ResetUpgrades and FinishFishLoad choose among
        /// them.
        /// </summary>
        private enum Tool
        {
            Collect = 0,
            Inspect = 1,
            Sprinkles = 2,
            Pellets = 3,
            BlueBirthPill = 4,
            GoldenBirthPill = 5,
        }
    }
}
