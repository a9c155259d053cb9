/*
 * Runs a timed digging game in which a miner moves through a grid of 48-pixel tiles and collects
 * loot that adds coins or time, or costs time. The grid is generated row by row below the miner
 * and discarded above it, from depth-based spawners. Each update advances the clock, lets
 * UpdateMiner fall or act on the last recorded tap, keeps the tile window around the miner, and
 * runs the permanent upgrade timers. Taps are stored only while IsBusy is false, and BusyAction
 * clears IsBusy when a move or attack finishes. ResetUpgrades reads _miner, which LoadLevel
 * creates, and it sets the tool, armor and modifiers that later play depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Descriptors;
using Taptitude.Screens.Games.CoinMiner;
using Taptitude.Sprites;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Stats;
using Taptitude.Tutorials;

namespace Taptitude.Screens
{
    public class CoinMinerScreen : TaptitudeGameScreen
    {
        /// <summary>
        /// Count of drills still digging. OnUpgradeSelected refuses new AutoDrill or MegaDrill uses
        /// once this reaches 100, and the drill callback decrements it when a drill runs out of
        /// hits.
        /// </summary>
        private int _numDrillsOutstanding;
        /// <summary>
        /// Sliding window of spawned rows. _rowTiles[0] is grid row _minGridTiles, and the last
        /// entry is row _maxGridTiles - 1, so GetTile indexes it with y - _minGridTiles.
        /// </summary>
        private List<List<MinerTile>> _rowTiles = new List<List<MinerTile>>();

        private CameraManager _cameraManager;
        private bool _treeSpawned;
        private bool _fishSpawned;

        private long _minerMaxDepth;

        private Miner _miner;
        private ScreenLayer _tileLayer;
        private ScreenLayer _minerLayer;

        /// <summary>
        /// Grid row held at _rowTiles[0]. RemoveRowOfTiles increments it each time it drops the top
        /// row.
        /// </summary>
        private int _minGridTiles;
        /// <summary>
        /// One past the last spawned row, which is also the row index that the next AddRowOfTiles
        /// call assigns.
        /// </summary>
        private int _maxGridTiles;

        /// <summary>
        /// Screen-space tap that is waiting for UpdateMiner. It is cleared only when it is
        /// consumed, so a tap made just before a fall is still applied after the miner lands.
        /// </summary>
        private Vector2? _tapPosition;
        /// <summary>
        /// Tile that GetTile returns for any coordinate outside the window. Its far-off coordinates
        /// keep it apart from real grid cells, and every out-of-range neighbour reads as solid.
        /// </summary>
        private MinerTile _solidTile;
        private MinerTool _minerTool;
        /// <summary>
        /// Play time elapsed so far. The level ends once it reaches MaxTime.
        /// </summary>
        private TimeSpan _time;
        private TimeSpan _maxTime = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Seconds until the next automatic CollectAllLoot when PermanentMagnet is enabled.
        /// </summary>
        private double _permanentMagnetCountdown = 1;
        /// <summary>
        /// Seconds until the next automatic DetonateAllTNT when PermanentDetonator is enabled.
        /// </summary>
        private double _permanentDetonatorCountdown = 3;

        public CoinMinerScreen(ScreenManager manager, LevelDescriptor level)
            : base(manager, level)
        {
            // Shows the inventory in the upgrade HUD, stacked vertically along the bottom of the
            // screen.
            UpgradeHud.IsInventoryEnabled = true;
            UpgradeHud.Orientation = MiveNix.Layout.Orientation.Vertical;
            UpgradeHud.VerticalAlignment = MiveNix.Layout.VerticalAlignment.Bottom;
        }

        protected override void SetUpgradeHudMargin()
        {
            // Moves the HUD 40 pixels below the default top margin, inset 10 pixels from the left.
            UpgradeHud.Margin = new Thickness(10, GetDefaultHudTopMargin() + 40, 0, 0);
        }

        public override void LoadLevel()
        {
            base.LoadLevel();

            // Both layers share this camera manager, so converting through the tile layer's camera
            // also gives miner-layer coordinates.
            _cameraManager = CameraManager.CreateOverlay(ScreenManager.Game.GraphicsDevice.PresentationParameters);
            _minerLayer = AddLayer(_cameraManager);
            _tileLayer = AddLayer(_cameraManager);

            _solidTile = MinerTile.Create(MinerTileType.Solid, this);
            _solidTile.TileX = -1000;
            _solidTile.TileY = -1000;
            // Starts the miner in the centre of tile (5, 2): ToPosition(5) = 24 + 5*48 = 264 and
            // ToPosition(2) = 24 + 2*48 = 120.
            _miner = new Miner(this) { Position = new Vector2(ToPosition(5), ToPosition(2)) };
            _minerLayer.SpriteManager.Root.Children.Add(_miner);
        }

        public override void ResetUpgrades(Taptitude.Upgrades.UpgradeInventoryService inventory)
        {
            base.ResetUpgrades(inventory);

            // Detaches the previous tool sprite so that a repeated reset does not leave two tools
            // in the scene.
            if (_minerTool != null && _minerTool.Parent != null)
            {
                _minerTool.Parent.Children.Remove(_minerTool);
                _minerTool = null;
            }

            // Only the first upgrade that matches in this chain supplies the tool, so an earlier
            // entry wins over later ones even if both are enabled. When none match, the plain
            // PickAxeTool is used.
            if (EnabledUpgrades.ContainsKey("StrongPickAxe"))
            {
                _minerTool = new StrongPickAxeTool(this);
            }
            else if (EnabledUpgrades.ContainsKey("Shovel"))
            {
                _minerTool = new ShovelTool(this);
            }
            else if (EnabledUpgrades.ContainsKey("Fish"))
            {
                _minerTool = new FishTool(this);
            }
            else if (EnabledUpgrades.ContainsKey("DiamondPickAxe"))
            {
                _minerTool = new DiamondPickAxeTool(this);
            }
            else if (EnabledUpgrades.ContainsKey("DevilsPickAxe"))
            {
                _minerTool = new DevilsPickAxeTool(this);
            }
            else if (EnabledUpgrades.ContainsKey("AngelsPickAxe"))
            {
                _minerTool = new AngelsPickAxeTool(this);
            }
            else
            {
                _minerTool = new PickAxeTool(this);
            }

            // ArmorFactor scales the time lost to explosions in OnLootCollected. For example, a
            // 20-second penalty becomes 4 seconds with DiamondArmor (0.2) and 12 seconds with
            // ChainArmor (0.6).
            if (EnabledUpgrades.ContainsKey("DiamondArmor"))
            {
                ArmorFactor = 0.2f;
                _miner.Frame = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\CoinMiner\miner_diamond"));
            }
            else if (EnabledUpgrades.ContainsKey("ChainArmor"))
            {
                ArmorFactor = 0.6f;
                _miner.Frame = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\CoinMiner\miner_chain"));
            }
            else
            {
                ArmorFactor = 1;
                _miner.Frame = new Frame(ScreenManager.Game.Content.Load<Texture2D>(@"Images\CoinMiner\miner"));
            }

            // The new tool sprite is added to the miner layer here, after the earlier removal, so
            // exactly one tool is attached.
            _minerLayer.SpriteManager.Root.Children.Add(_minerTool);

            IsHourGlassUpgradeEnabled = inventory.IsUpgradeEnabled("HourGlass", LevelDescriptor.ID);
            IsLuckyCharmUpgradeEnabled = inventory.IsUpgradeEnabled("LuckyCharm", LevelDescriptor.ID);
            IsSpeedBootsUpgradeEnabled = inventory.IsUpgradeEnabled("SpeedBoots", LevelDescriptor.ID);
            IsStrengthShotUpgradeEnabled = inventory.IsUpgradeEnabled("StrengthShot", LevelDescriptor.ID);
            IsUpSwingUpgradeEnabled = inventory.IsUpgradeEnabled("UpSwing", LevelDescriptor.ID);

            IsPermanentMagnetUpgradeEnabled = inventory.IsUpgradeEnabled("PermanentMagnet", LevelDescriptor.ID);
            IsPermanentDetonatorUpgradeEnabled = inventory.IsUpgradeEnabled("PermanentDetonator", LevelDescriptor.ID);

            // Each modifier is reset to its neutral value before the upgrade is applied, so
            // calling ResetUpgrades repeatedly does not stack bonuses. HourGlass adds 3 seconds to
            // each timer pickup, LuckyCharm multiplies luck by 1.25, SpeedBoots scales speed by
            // 0.75, and StrengthShot adds 1 strength.
            TimeModifier = 0;
            TimeModifier += IsHourGlassUpgradeEnabled ? 3 : 0;

            LuckModifier = 1;
            LuckModifier *= IsLuckyCharmUpgradeEnabled ? 1.25f : 1;

            SpeedModifier = 1;
            SpeedModifier *= IsSpeedBootsUpgradeEnabled ? .75f : 1;

            StrengthModifier = 0;
            StrengthModifier += IsStrengthShotUpgradeEnabled ? 1 : 0;
        }

        protected float ArmorFactor { get; private set; }

        /// <summary>
        /// Consumable upgrades act only when TryConsume succeeds. The drill options also check the
        /// 100-drill cap before trying, so a use is not spent when no drill can be created. The
        /// base handler runs after every selection.
        /// </summary>
        protected override void OnUpgradeSelected(Taptitude.Upgrades.Upgrade upgrade)
        {
            if (upgrade.SerializeName == "RemoteDetonator")
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    DetonateAllTNT();
                }
            }
            else if (upgrade.SerializeName == "TreasureKey")
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    OpenChestsBelowMiner();
                }
            }
            else if (upgrade.SerializeName == "Magnet")
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    CollectAllLoot();
                }
            }
            else if (upgrade.SerializeName == "AutoDrill" && _numDrillsOutstanding < 100)
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    CreateDrill(false);
                }
            }
            else if (upgrade.SerializeName == "MegaDrill" && _numDrillsOutstanding < 100)
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    CreateDrill(true);
                }
            }
            else if (upgrade.SerializeName == "ExplosionPill")
            {
                if (upgrade.TryConsume(LevelDescriptor.ID, 1))
                {
                    CreateExplosionPill();
                }
            }

            base.OnUpgradeSelected(upgrade);
        }

        /// <summary>
        /// Only fires when the miner is attached to a parent. The explosion loot is created at the
        /// miner and collected at once with IgnoreArmor set, so OnLootCollected applies the full
        /// 20-second penalty whatever armor is worn.
        /// </summary>
        private void CreateExplosionPill()
        {
            if (_miner.Parent != null)
            {
                ServiceCache<SoundManager>.Get(TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None,
                                                                         @"Sounds\Explosion1", @"Sounds\Explosion2");
                new ExplosionLoot(this, _miner.Parent, _miner.Position) { IgnoreArmor = true }.Collect();
            }
        }

        /// <summary>
        /// Places a drill on the centre of the miner's tile, then digs the row below once per step
        /// through an update callback. A normal drill gets 100 hits and a mega drill 50, and only
        /// hits on a solid centre tile use them up.
        /// </summary>
        private void CreateDrill(bool mega)
        {
            var imageName = mega ? @"Images\CoinMiner\megadrill" : @"Images\CoinMiner\autodrill";

            int attackLeft = mega ? 50 : 100;
            var delay = 0.5;
            var drill = new FrameSprite(new Frame(Content.Load<Texture2D>(imageName)))
                {
                    // Snaps the drill to the centre of the miner's tile. For example, a miner X of
                    // 250 gives ToGrid 5 and then ToPosition 264.
                    Position = new Vector2(ToPosition(ToGrid(_miner.Position.X)), ToPosition(ToGrid(_miner.Position.Y)))
                };

            _minerLayer.SpriteManager.Root.Children.Add(drill);
            _numDrillsOutstanding++;
            RegisterUpdateCallback(time =>
                {
                    // While paused the callback returns early, so the countdown does not advance
                    // and the drill freezes.
                    if (IsPaused)
                    {
                        return false;
                    }

                    delay -= time.ElapsedGameTime.TotalSeconds;
                    if (delay > 0)
                    {
                        return false;
                    }

                    var tileX = ToGrid(drill.Position.X);
                    var tileY = ToGrid(drill.Position.Y);
                    var digY = tileY + 1;

                    // A mega drill also hits the tiles left and right of its target on every step,
                    // whether or not the centre tile is solid.
                    if (mega)
                    {
                        var tileLeft = GetTile(tileX - 1, digY);
                        tileLeft.TakeDamage(3);

                        var tileRight = GetTile(tileX + 1, digY);
                        tileRight.TakeDamage(3);
                    }

                    var tileCenter = GetTile(tileX, digY);
                    // Solid centre: damage it and spend one hit. Open centre: slide down one row
                    // instead, which costs nothing.
                    if (tileCenter.IsSolid)
                    {
                        tileCenter.TakeDamage(mega ? 5 : 1);
                        attackLeft--;
                        delay = mega ? .25 : .5;
                    }
                    else
                    {
                        // The slide lasts as long as the next delay, so the drill reaches the next
                        // row before its following step reads its position.
                        var animation = new Vector2FromToAnimation(ClockManager)
                        {
                            From = drill.Position,
                            To = new Vector2(drill.Position.X, ToPosition(digY)),
                            Duration = mega ? 0.25 : 0.5,
                            Apply = v => drill.Position = v,
                            ProgressTransform = ProgressTransforms.Accelerate(2),
                        };

                        animation.Start();
                        delay = mega ? .25 : .5;
                    }

                    // When the hit budget is spent, the drill releases its slot in the outstanding
                    // count and removes its sprite. It returns true only in this case and returns
                    // false on every other path.
                    if (attackLeft <= 0)
                    {
                        _numDrillsOutstanding--;
                        _minerLayer.SpriteManager.Root.Children.Remove(drill);
                        return true;
                    }

                    return false;
                });
        }

        /// <summary>
        /// Collects loot from every open tile unless the tile has SkipMagnetCollect set. It is used
        /// by the Magnet upgrade and by the PermanentMagnet timer.
        /// </summary>
        private void CollectAllLoot()
        {
            ForEachTile(t =>
                            {
                                if (!t.IsSolid && !t.SkipMagnetCollect)
                                {
                                    t.CollectLoot();
                                }
                            });
        }

        /// <summary>
        /// Deals 1000 damage to each TNT tile above the row ten below the miner's row. This
        /// includes every loaded row above the miner.
        /// </summary>
        private void DetonateAllTNT()
        {
            ForEachTile(t =>
                            {
                                if (t is TnTMinerTile && t.TileY < ToGrid(_miner.Position.Y) + 10)
                                {
                                    t.TakeDamage(1000);
                                }
                            });
        }

        /// <summary>
        /// Opens chests in the miner's column from the miner's row to nine rows below it, plus
        /// chests directly beside the miner in its own row. Each one takes damage equal to its
        /// current health.
        /// </summary>
        private void OpenChestsBelowMiner()
        {
            int minerY = ToGrid(_miner.Position.Y);
            int minerX = ToGrid(_miner.Position.X);

            ForEachTile(t =>
                            {
                                if (t is ChestMinerTile && t.TileY < minerY + 10 && t.TileY >= minerY &&
                                    (t.TileX == minerX || (t.TileY == minerY && t.TileX <= minerX + 1 && t.TileX >= minerX - 1)))
                                {
                                    t.TakeDamage(t.Health);
                                }
                            });
        }

        /// <summary>
        /// Copies the tile children into a list before running the action, so actions that add or
        /// remove sprites do not change the collection being enumerated.
        /// </summary>
        private void ForEachTile(Action<MinerTile> action)
        {
            var all = new List<MinerTile>();
            foreach (var i in _tileLayer.SpriteManager.Root.Children)
            {
                var t = i as MinerTile;
                if (t != null)
                {
                    all.Add(t);
                }
            }

            foreach (var tile in all)
            {
                action(tile);
            }
        }

        /// <summary>
        /// Coins add 1 bonus coin, dollars 5, dollar stacks 25 and diamonds 100. Timers extend
        /// MaxTime, and explosions shorten it.
        /// </summary>
        public override void OnLootCollected(Loot loot)
        {
            base.OnLootCollected(loot);
            if (loot is CoinLoot)
            {
                BonusCoins += 1;
                ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("CoinFound");
            }
            else if (loot is TimerLoot)
            {
                // With HourGlass enabled, a timer adds 5 + 3 = 8 seconds. Without it, a timer adds
                // 5 seconds.
                var extraTime = TimeSpan.FromSeconds(5 + TimeModifier);
                ServiceCache<StatsService>.Get(TaptitudeGame).AddStatValue("TimeCollected", extraTime.TotalMilliseconds);
                MaxTime += extraTime;
                ServiceCache<TutorialService>.Get(TaptitudeGame).NotifyEvent("TimerFound");
            }
            else if (loot is ExplosionLoot)
            {
                var factor = ArmorFactor;
                if ((loot as ExplosionLoot).IgnoreArmor)
                {
                    factor = 1f;
                }

                // The penalty can push MaxTime below the elapsed time, in which case OnUpdate ends
                // the level on its next frame.
                MaxTime -= TimeSpan.FromSeconds(20 * factor);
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

        protected override void OnUpdate(GameEngineTime time)
        {
            // During play this advances the clock, moves the miner, keeps the tile window filled,
            // runs the permanent upgrade timers and has the camera follow. After completion or
            // during a transition it only spawns background particles.
            if (!IsComplete && !IsTransitioning)
            {
                _time += time.ElapsedGameTime;
                if (_time >= MaxTime)
                {
                    OnLevelComplete();
                }
                else
                {
                    var camera = _minerLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;

                    UpdateMiner();

                    SpawnTiles();

                    if (IsPermanentMagnetUpgradeEnabled)
                    {
                        // Each timer is set back to a fixed value rather than having the interval
                        // added, so time beyond zero is discarded. This gives roughly one magnet
                        // pulse per second and one detonation every three seconds.
                        _permanentMagnetCountdown -= time.ElapsedGameTime.TotalSeconds;
                        if (_permanentMagnetCountdown < 0)
                        {
                            _permanentMagnetCountdown = 1;
                            CollectAllLoot();
                        }
                    }

                    if (IsPermanentDetonatorUpgradeEnabled)
                    {
                        _permanentDetonatorCountdown -= time.ElapsedGameTime.TotalSeconds;
                        if (_permanentDetonatorCountdown < 0)
                        {
                            _permanentDetonatorCountdown = 3;
                            DetonateAllTNT();
                        }
                    }

                    // The camera follows the miner vertically but never goes above Y 400, so the
                    // top of the level stays framed near the start.
                    camera.DesiredPosition = new Vector2(camera.DesiredPosition.X, Math.Max(_miner.Position.Y, 400));
                }

                // Shows the remaining time, clamped to zero so a large explosion penalty never
                // displays a negative value.
                ReasonText.Text = LevelManager.TimeConverter((float)Math.Max(0, (MaxTime - _time).TotalMilliseconds));
            }
            else
            {
                var camera = _minerLayer.SpriteManager.CameraManager.Cameras[0] as BasicCamera;
                // Five particles per frame, scattered over a box 480 wide and 800 tall that is
                // centred on the camera's target.
                for (int i = 0; i < 5; i++)
                {
                    AddParticle(
                        _minerLayer,
                        MathUtil.RandomVector2(
                            new Vector2(camera.DesiredPosition.X - 240, camera.DesiredPosition.Y - 400),
                            new Vector2(camera.DesiredPosition.X + 240, camera.DesiredPosition.Y + 400)),
                        Theme.ParticleColor);
                }
            }

            base.OnUpdate(time);
        }

        /// <summary>
        /// Keeps rows loaded for 800 pixels above and below the miner. For example, a miner at Y
        /// 1000 needs rows ToGrid(200) = 4 through ToGrid(1800) = 37: rows under 4 are dropped, and
        /// spawning continues while _maxGridTiles is still at or below 37.
        /// </summary>
        private void SpawnTiles()
        {
            var minY = ToGrid(_miner.Position.Y - 800);
            var maxY = ToGrid(_miner.Position.Y + 800);
            while (minY > _minGridTiles)
            {
                RemoveRowOfTiles();
            }
            while (maxY > _maxGridTiles)
            {
                // One spawner call can return several rows. All of them are added, so
                // _maxGridTiles may end up past maxY.
                var spawned = ChooseSpawner(_maxGridTiles);
                foreach (var items in spawned)
                {
                    AddRowOfTiles(items);
                }
            }
        }

        /// <summary>
        /// Chooses a row pattern by depth. The first five rows use the start pattern, deeper bands
        /// use progressively harder spawner sets, and from row 1000 the tree and then the fish
        /// pattern each appear once before a mixed set is used for the rest.
        /// </summary>
        private IEnumerable<IEnumerable<MinerTile>> ChooseSpawner(int y)
        {
            // No craftables drop in the start rows. Below those, the chance grows with the square
            // root of depth and is capped at 0.2. For example, at row 100 with no LuckyCharm it is
            // 0.001 * 10 = 0.01, and 0.0125 with the charm.
            CraftableDropChance = 0;
            if (y < 5)
            {
                return TileSpawners.Start(this);
            }

            CraftableDropChance = Math.Min(.2f, LuckModifier * .001f * (float)Math.Sqrt(y));

            if (y < 50)
            {
                return TileSpawners.Random(
                    new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                    {
                        TileSpawners.Soft,
                        TileSpawners.DirtPatch,
                        TileSpawners.DirtPatch2,
                        TileSpawners.DirtSeem,
                        TileSpawners.DirtSeem2,
                        TileSpawners.DirtWave
                    },
                    this);
            }

            if (y < 150)
            {
                return TileSpawners.Random(
                    new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                    {
                        TileSpawners.SeperatorLeft,
                        TileSpawners.SeperatorRight,
                        TileSpawners.RockPatch,
                        TileSpawners.RockPatch2,
                        TileSpawners.RockSeem,
                        TileSpawners.RockSeem2
                    },
                    this);
            }

            if (y < 250)
            {
                return TileSpawners.Random(
                    new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                    {
                        TileSpawners.GoldSeem,
                        TileSpawners.GoldSeem2,
                        TileSpawners.GoldSeem3,
                        TileSpawners.GoldSeem4,
                        TileSpawners.GoldSeem5,
                        TileSpawners.GoldSeem6
                    },
                    this);
            }

            if (y < 500)
            {
                return TileSpawners.Random(
                    new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                    {
                        TileSpawners.Gem1,
                        TileSpawners.Gem2,
                        TileSpawners.Gem3,
                        TileSpawners.Gem4,
                        TileSpawners.Gem5,
                        TileSpawners.Gem6
                    },
                    this);
            }

            if (y < 1000)
            {
                return TileSpawners.Random(
                    new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                    {
                        TileSpawners.Obsidian1,
                        TileSpawners.Obsidian2,
                        TileSpawners.Obsidian3,
                        TileSpawners.Obsidian4,
                        TileSpawners.Obsidian5
                    },
                    this);
            }

            // These flags make the tree and fish patterns each spawn only once per screen, on the
            // first spawn at or below row 1000.
            if (!_treeSpawned)
            {
                _treeSpawned = true;
                return TileSpawners.Tree(this);
            }
            if (!_fishSpawned)
            {
                _fishSpawned = true;
                return TileSpawners.Fish(this);
            }

            return TileSpawners.Random(
                new Func<CoinMinerScreen, IEnumerable<IEnumerable<MinerTile>>>[]
                {
                    TileSpawners.Gem1,
                    TileSpawners.Gem2,
                    TileSpawners.Gem3,
                    TileSpawners.Gem4,
                    TileSpawners.Gem5,
                    TileSpawners.Gem6,
                    TileSpawners.Gem7,
                    TileSpawners.Obsidian1,
                    TileSpawners.Obsidian2,
                    TileSpawners.Obsidian3,
                    TileSpawners.Obsidian4,
                    TileSpawners.Obsidian5,
                    TileSpawners.Obsidian6,
                    TileSpawners.Treasure1,
                    TileSpawners.Treasure2,
                    TileSpawners.Treasure3
                },
                this);
        }

        /// <summary>
        /// Appends one row at index _maxGridTiles and numbers its tiles from column 0 to the left.
        /// It places each tile at its grid centre and attaches craftables where a tile asks for
        /// one.
        /// </summary>
        private void AddRowOfTiles(IEnumerable<MinerTile> row)
        {
            // The row is copied to a list once, so the same tile objects are positioned, attached
            // and stored in _rowTiles.
            var tiles = row.ToList();

            int x = 0;
            foreach (var tile in tiles)
            {
                tile.TileX = x++;
                tile.TileY = _maxGridTiles;
                var y = ToPosition(tile.TileY);
                var x2 = ToPosition(tile.TileX);
                tile.Position = new Vector2(x2, y);
                _tileLayer.SpriteManager.Root.Children.Add(tile);
                if (tile.NeedsCraftable)
                {
                    tile.AddCraftable();
                }
            }

            _rowTiles.Add(tiles);
            _maxGridTiles++;
        }

        /// <summary>
        /// Moves a grid coordinate one step in the given direction, with Y growing downward. Any
        /// value other than the four directions throws.
        /// </summary>
        public void InDirection(MinerDirection direction, ref int x, ref int y)
        {
            switch (direction)
            {
                case MinerDirection.Left:
                    x -= 1;
                    break;
                case MinerDirection.Right:
                    x += 1;
                    break;
                case MinerDirection.Below:
                    y += 1;
                    break;
                case MinerDirection.Above:
                    y -= 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Converts a grid index to the pixel centre of that cell, which is 24 pixels into a
        /// 48-pixel tile. For example, tile 3 maps to 168.
        /// </summary>
        private float ToPosition(int tile)
        {
            return 24 + (tile * 48);
        }

        /// <summary>
        /// Drops the top row and detaches its tiles from their parent after calling RemoveCoins on
        /// each. It does nothing when no rows are loaded.
        /// </summary>
        private void RemoveRowOfTiles()
        {
            if (_rowTiles.Count > 0)
            {
                foreach (var tile in _rowTiles[0])
                {
                    tile.RemoveCoins();
                    tile.Parent.Children.Remove(tile);
                }
                _rowTiles.RemoveAt(0);
                _minGridTiles++;
            }
        }

        /// <summary>
        /// Converts a pixel coordinate to a grid index by dividing by 48. The int cast truncates
        /// toward zero, so -10 also maps to row 0.
        /// </summary>
        private int ToGrid(float pos)
        {
            return (int)(pos / 48);
        }

        /// <summary>
        /// Records a new deepest row in the stats. Then, when idle, it falls if the tile below is
        /// open, or otherwise turns a pending tap into an attack or move toward the tapped side.
        /// </summary>
        private void UpdateMiner()
        {
            int minerX = ToGrid(_miner.Position.X);
            int minerY = ToGrid(_miner.Position.Y);
            if (minerY > _minerMaxDepth)
            {
                ServiceCache<StatsService>.Get(TaptitudeGame).SetValueIfBetter("DeepestDig", minerY);
                _minerMaxDepth = minerY;
            }

            if (!IsBusy)
            {
                var mineX = minerX;
                var mineY = minerY - 1;
                MinerTile up = GetTile(mineX, mineY);

                mineY = minerY + 1;
                MinerTile down = GetTile(mineX, mineY);

                mineX = minerX + 1;
                mineY = minerY;
                MinerTile right = GetTile(mineX, mineY);

                mineX = minerX - 1;
                mineY = minerY;
                MinerTile left = GetTile(mineX, mineY);

                MinerTile actionTile = null;
                MinerDirection direction = MinerDirection.Below;
                // Falling has priority over taps. The tap is left pending and is handled once the
                // tile below is solid.
                if (!down.IsSolid)
                {
                    actionTile = down;
                    direction = MinerDirection.Below;
                }
                else
                {
                    if (_tapPosition != null)
                    {
                        var position = _tapPosition.Value;
                        // The tap arrives in screen space and is converted to world space by
                        // inverting the camera transform before its direction from the miner is
                        // measured.
                        var inverse = Matrix.Invert(
                            _tileLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                        position = Vector2.Transform(position, inverse);

                        var vector = position - _miner.Position;
                        vector.Normalize();

                        var rotation = MathUtil.UnitVectorToRotation(vector);
                        _tapPosition = null;
                        // The tap's rotation picks a side: the band from -1.178 to 1.178 radians
                        // picks right, 1.963 to 4.320 picks left, and 1.178 to 1.963 picks down.
                        // Any rotation outside these three bands picks up.
                        if (MathUtil.BetweenRotation(rotation, -1.1780972f, 1.1780972f))
                        {
                            actionTile = right;
                            direction = MinerDirection.Right;
                        }
                        else if (MathUtil.BetweenRotation(rotation, 1.9634955f, 4.3196898f))
                        {
                            actionTile = left;
                            direction = MinerDirection.Left;
                        }
                        else if (MathUtil.BetweenRotation(rotation, 1.1780972f, 1.9634955f))
                        {
                            actionTile = down;
                            direction = MinerDirection.Below;
                        }
                        else
                        {
                            actionTile = up;
                            direction = MinerDirection.Above;
                        }
                    }
                }

                if (actionTile != null)
                {
                    if (actionTile.IsSolid)
                    {
                        // Digging upward requires UpSwing. Without it an upward tap is consumed
                        // and nothing happens.
                        if (direction != MinerDirection.Above || IsUpSwingUpgradeEnabled)
                        {
                            _minerTool.Attack(_miner, actionTile, direction, BusyAction(null));
                        }
                    }
                    else if (direction != MinerDirection.Above)
                    {
                        // The miner walks into an open side or lower tile and collects that tile's
                        // loot when the move completes and clears IsBusy.
                        _miner.Move(direction, BusyAction(() => actionTile.CollectLoot()));
                    }
                    else if (IsUpSwingUpgradeEnabled)
                    {
                        // With UpSwing, an open tile above is swung at and its loot is collected
                        // at once, without the miner moving into it.
                        _minerTool.Attack(_miner, actionTile, direction, BusyAction(null));
                        actionTile.CollectLoot();
                    }
                }
            }
        }

        public override Vector2 CoinPositionInCameraSpace
        {
            get
            {
                // Converts the fixed screen point (240, 95) into world coordinates using the tile
                // layer's camera, so the result follows camera movement.
                var position = new Vector2(240f, 95);
                var inverse = Matrix.Invert(
                    _tileLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                position = Vector2.Transform(position, inverse);
                return position;
            }
        }

        public override Vector2 TimePositionInCameraSpace
        {
            get
            {
                // Same conversion as the coin position, for the screen point (240, 785).
                var position = new Vector2(240f, 785);
                var inverse = Matrix.Invert(
                    _tileLayer.SpriteManager.CameraManager.Cameras[0].Transform);
                position = Vector2.Transform(position, inverse);
                return position;
            }
        }

        /// <summary>
        /// Returns the tile at grid (x, y), or the solid sentinel for rows outside the loaded
        /// window or columns outside that row's length. Callers therefore never get null and never
        /// index out of range.
        /// </summary>
        public MinerTile GetTile(int x, int y)
        {
            if (y < _minGridTiles || y >= _maxGridTiles)
            {
                return _solidTile;
            }

            var t = _rowTiles[y - _minGridTiles];
            if (x < 0 || x >= t.Count)
            {
                return _solidTile;
            }

            return t[x];
        }

        /// <summary>
        /// IsBusy is set when the callback is created, not when it runs. The returned action clears
        /// IsBusy first and then runs the continuation, if one was given.
        /// </summary>
        private Action BusyAction(Action continuation)
        {
            IsBusy = true;
            return () =>
            {
                IsBusy = false;
                if (continuation != null)
                {
                    continuation();
                }
            };
        }

        /// <summary>
        /// True from the start of a move or attack until its completion callback runs. While it is
        /// true, UpdateMiner does nothing and taps are ignored.
        /// </summary>
        protected bool IsBusy { get; private set; }

        public TimeSpan MaxTime
        {
            get
            {
                return _maxTime;
            }
            set
            {
                _maxTime = value;
            }
        }

        /// <summary>
        /// The score is just the bonus coins gathered from loot during this run.
        /// </summary>
        public override void UpdateScore()
        {
            Score = BonusCoins;
        }

        protected override void OnDoubleTap(Vector2 position, TimeSpan timeStamp)
        {
            base.OnDoubleTap(position, timeStamp);
            // Records the tap only when the HUD did not take it and the game is idle, running and
            // unpaused. The HUD flag is then cleared so that it only suppresses the current tap.
            if (!UpgradeHudHandledInput && !IsBusy && !IsComplete && !IsPaused)
            {
                _tapPosition = position;
            }

            UpgradeHudHandledInput = false;
        }

        protected override void OnTap(Vector2 position, TimeSpan timeStamp)
        {
            base.OnTap(position, timeStamp);
            // Same gating as OnDoubleTap, so single and double taps both aim the miner.
            if (!UpgradeHudHandledInput && !IsBusy && !IsComplete && !IsPaused)
            {
                _tapPosition = position;
            }

            UpgradeHudHandledInput = false;
        }

        public bool IsHourGlassUpgradeEnabled { get; set; }

        public bool IsLuckyCharmUpgradeEnabled { get; set; }

        public bool IsSpeedBootsUpgradeEnabled { get; set; }

        public bool IsStrengthShotUpgradeEnabled { get; set; }

        public bool IsUpSwingUpgradeEnabled { get; set; }

        public bool IsPermanentMagnetUpgradeEnabled { get; set; }

        public bool IsPermanentDetonatorUpgradeEnabled { get; set; }

        /// <summary>
        /// Set by ChooseSpawner before each spawn, so it reflects the depth of the most recently
        /// generated rows.
        /// </summary>
        public float CraftableDropChance { get; private set; }

        public double TimeModifier { get; private set; }

        public float LuckModifier { get; private set; }

        public double SpeedModifier { get; private set; }

        public int StrengthModifier { get; private set; }
    }
}
