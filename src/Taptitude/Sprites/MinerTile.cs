/*
 * Base class for the coin-miner tiles, plus a factory that builds the subclass for a
 * MinerTileType. The constructor rolls how many coins a tile holds. TakeDamage lowers Health,
 * swaps to the cracked frame at half and calls Die at zero. Die empties the tile and fills Loot,
 * either with one CoinLoot per coin or, when there are no coins, by calling the overridable
 * CreateLootDrop until it returns null. CollectLoot later collects those items in sequence,
 * followed by any craftable placed by AddCraftable; RemoveCoins discards them instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Graphics;
using MiveNix.Util;
using MiveNix.Core;
using Microsoft.Xna.Framework.Content;
using MiveNix.Input;
using Taptitude.Screens;
using Taptitude.Stats;
using Taptitude.Upgrades;

namespace Taptitude.Sprites
{
    public class MinerTile : FrameSprite
    {
        /// <summary>
        /// The "1" variants of grass, dirt, rock and gold take half their health as damage, so they
        /// start cracked. For example, Rock1 at 5 health takes 5 / 2 = 2 damage, leaving 3, which
        /// is at the crack threshold of 3.
        /// </summary>
        public static MinerTile Create(MinerTileType type, CoinMinerScreen screen)
        {
            MinerTile tile = null;

            switch (type)
            {
                case MinerTileType.Solid:
                    tile = new SolidMinerTile(screen);
                    break;
                case MinerTileType.SemiSolid:
                    tile = new SemiSolidMinerTile(screen);
                    break;
                case MinerTileType.Air:
                    tile = new AirMinerTile(screen);
                    break;
                case MinerTileType.Grass1:
                    var grassTile = new GrassMinerTile(screen);
                    grassTile.TakeDamage(grassTile.Health / 2);
                    tile = grassTile;
                    break;
                case MinerTileType.Grass2:
                    tile = new GrassMinerTile(screen);
                    break;
                case MinerTileType.Dirt1:
                    var dirtTile = new DirtMinerTile(screen);
                    dirtTile.TakeDamage(dirtTile.Health / 2);
                    tile = dirtTile;
                    break;
                case MinerTileType.Dirt2:
                    tile = new DirtMinerTile(screen);
                    break;
                case MinerTileType.Rock1:
                    var rockTile = new RockMinerTile(screen);
                    rockTile.TakeDamage(rockTile.Health / 2);
                    tile = rockTile;
                    break;
                case MinerTileType.Rock2:
                    tile = new RockMinerTile(screen);
                    break;
                case MinerTileType.Gold1:
                    var goldTile = new GoldMinerTile(screen);
                    goldTile.TakeDamage(goldTile.Health / 2);
                    tile = goldTile;
                    break;
                case MinerTileType.Gold2:
                    tile = new GoldMinerTile(screen);
                    break;
                case MinerTileType.TnT:
                    tile = new TnTMinerTile(screen);
                    break;
                case MinerTileType.Gem:
                    tile = new GemMinerTile(screen);
                    break;
                case MinerTileType.Gem2:
                    tile = new PurpleGemMinerTile(screen);
                    break;
                case MinerTileType.Chest:
                    tile = new ChestMinerTile(screen);
                    break;
                case MinerTileType.Obsidian:
                    tile = new ObsidianMinerTile(screen);
                    break;
                default:
                    // Any value not listed throws here, including an integer cast to
                    // MinerTileType.
                    throw new ArgumentOutOfRangeException("type");
            }

            // Only records the roll; placing an upgrade is left to AddCraftable.
            tile.NeedsCraftable = MathUtil.RandomBool(screen.CraftableDropChance);

            return tile;
        }

        /// <summary>
        /// Replaces any earlier VisibleLoot with a random craftable upgrade at the tile's position.
        /// </summary>
        public void AddCraftable()
        {
            var inventory = ServiceCache<UpgradeInventoryService>.Get(Screen.TaptitudeGame);
            var randomUpgrade = inventory.GetRandomCraftableUpgrade();

            VisibleLoot = new UpgradeLoot(Screen, randomUpgrade, Parent, Position);
        }

        public bool SkipMagnetCollect { get; protected set; }

        /// <summary>
        /// Filled by Die. It stays null when nothing dropped and goes back to null once the items
        /// are collected or removed.
        /// </summary>
        protected List<Loot> Loot;
        /// <summary>
        /// A null value also tells the pending shimmer timers to stop.
        /// </summary>
        protected FrameSprite Shimmer;

        protected Loot VisibleLoot;

        /// <summary>
        /// Grid coordinates that TnT uses to find its four neighbours through Screen.GetTile.
        /// </summary>
        public int TileX { get; set; }
        public int TileY { get; set; }
        public CoinMinerScreen Screen { get; set; }

        /// <summary>
        /// The crack threshold MaxHealth - MaxHealth / 2 rounds half up: MaxHealth 5 cracks at 3
        /// and MaxHealth 1000 at 500. A killing blow skips Crack and goes straight to Die.
        /// </summary>
        public virtual void TakeDamage(int amount)
        {
            Health -= amount;

            if (Health <= 0) Die();
            else if (Health <= MaxHealth - MaxHealth / 2) Crack();
        }

        public virtual void Crack()
        {
            Frame = CrackedFrame;
        }

        /// <summary>
        /// IsDead is checked and set first, so this runs once per tile. Later damage still lowers
        /// Health but changes nothing else.
        /// </summary>
        public virtual void Die()
        {
            if (IsDead) return;
            IsDead = true;

            // Clearing IsSolid also keeps TnT's override from blasting again on later damage.
            IsSolid = false;
            Frame = EmptyFrame;
            RemoveShimmer();

            ServiceCache<StatsService>.Get(Screen.TaptitudeGame)
                                      .AddStatValue("TotalBlocksDestroyed", 1d);

            // Coins and drops are exclusive, so a tile holding coins never reaches CreateLootDrop.
            if (Coins > 0)
            {
                Loot = new List<Loot>();
                for (int i = 0; i < Coins; i++)
                {
                    // The first coin sits exactly on the tile, and later coins get a random offset
                    // so they do not stack.
                    var lootPos = Position + (i == 0 ? Vector2.Zero : MathUtil.RandomCircularVector2(0.0f, 10.0f));
                    var coinLoot = new CoinLoot(Screen, Parent, lootPos);

                    Loot.Add(coinLoot);
                }
            }
            else
            {
                Loot lootDrop;
                var lootDropPos = this.Position;
                // Overrides must eventually return null. The subclasses do this with a one-shot
                // flag or a shrinking chance, and the base table stops at the first call where
                // both rolls fail.
                while ((lootDrop = CreateLootDrop(lootDropPos)) != null)
                {
                    // Created lazily, so Loot stays null when the very first call returns null.
                    if(Loot == null) Loot = new List<Loot>();

                    Loot.Add(lootDrop);

                    lootDropPos = this.Position + MathUtil.RandomCircularVector2(0.0f, 10.0f);
                }
            }
        }

        protected bool IsDead { get; set; }

        /// <summary>
        /// Default table for tiles that do not override it: a timer at 10% times luck, otherwise a
        /// diamond at 0.5% times luck. At luck 1 each call yields something with chance 0.1 + 0.9 ×
        /// 0.005 = 0.1045.
        /// </summary>
        protected virtual Loot CreateLootDrop(Vector2 dropPosition)
        {
            Loot lootDrop = MathUtil.RandomBool(0.1f * Screen.LuckModifier) ? new TimerLoot(Screen, Parent, dropPosition) : null;

            if (lootDrop == null)
            {
                lootDrop = MathUtil.RandomBool(0.005f * Screen.LuckModifier) ? new DiamondLoot(Screen, Parent, dropPosition) : null;
            }

            return lootDrop;
        }

        /// <summary>
        /// Discards pending drops without collecting them and stops the shimmer; VisibleLoot is
        /// left in place.
        /// </summary>
        public void RemoveCoins()
        {
            RemoveShimmer();
            
            if (Loot != null)
            {
                foreach (var coin in Loot)
                {
                    coin.Remove();
                }
            }

            Loot = null;
        }

        /// <summary>
        /// Collects the first item at once and each later one 0.25 after the previous, with the
        /// craftable last. For example, three drops fire at 0, 0.25 and 0.5, and VisibleLoot at
        /// 0.75. Both fields are cleared right away, so a second call finds nothing.
        /// </summary>
        public void CollectLoot()
        {
            var delay = 0.0f;
            
            if (Loot != null)
            {
                foreach (var loot in Loot)
                {
                    // A per-item copy, so each timer callback collects its own item.
                    var localLoot = loot;
                    if (delay > 0)
                    {
                        new Timer(Screen.ClockManager, delay, true, (s, e) => localLoot.Collect());
                    }
                    else
                    {
                        loot.Collect();
                    }

                    delay += 0.25f;
                }

                Loot = null;
            }

            if (VisibleLoot != null)
            {
                // Copied to a local because the field is set to null below, before the timer
                // fires.
                var visibleLoot = VisibleLoot;
                if (delay > 0)
                {
                    new Timer(Screen.ClockManager, delay, true, (s, e) =>
                        {
                            visibleLoot.Collect();
                            visibleLoot = null;
                        });
                }
                else
                {
                    visibleLoot.Collect();
                    visibleLoot = null;
                }

                VisibleLoot = null;
            }
        }

        /// <summary>
        /// The virtual coin properties are read here, before the subclass constructor body runs;
        /// this works because the overrides only return constants. The large roll comes first. For
        /// base odds that is 0.02 × luck for five coins and a shimmer, otherwise 0.15 × luck for
        /// one coin, otherwise none.
        /// </summary>
        public MinerTile(CoinMinerScreen screen)
        {
            Screen = screen;
            
            if (MathUtil.RandomBool(LargeCoinChance * Screen.LuckModifier))
            {
                Coins = LargeCoins;
                AddShimmer();
                AnimateShimmer();
            }
            else if (MathUtil.RandomBool(SmallCoinChance * Screen.LuckModifier))
            {
                Coins = SmallCoins;
            }
        }

        private void AddShimmer()
        {
            Shimmer = new FrameSprite();
            Children.Add(Shimmer);
        }

        /// <summary>
        /// After a random wait of 1.0 to 3.5 it shows shimmer1, shimmer2 and shimmer3 at 0.1
        /// intervals, then blanks the frame and restarts itself. Each step checks Shimmer, so
        /// RemoveShimmer ends the cycle at the next step.
        /// </summary>
        private void AnimateShimmer()
        {
            var content = Screen.TaptitudeGame.Content;
            new Timer(Screen.ClockManager, MathUtil.RandomFloat(1.0f, 3.5f), true,
                      (e, s) =>
                          {
                              if (Shimmer != null)
                              {
                                  Shimmer.Frame = new Frame(content.Load<Texture2D>(@"Images\CoinMiner\shimmer1"));
                                  new Timer(Screen.ClockManager, 0.1f, true,
                                            (e2, s2) =>
                                                {
                                                    if (Shimmer != null)
                                                    {
                                                        Shimmer.Frame =
                                                            new Frame(content.Load<Texture2D>(@"Images\CoinMiner\shimmer2"));
                                                        new Timer(Screen.ClockManager, 0.1f, true,
                                                                  (e3, s3) =>
                                                                      {
                                                                          if (Shimmer != null)
                                                                          {
                                                                              Shimmer.Frame = new Frame(
                                                                                  content.Load<Texture2D>(
                                                                                      @"Images\CoinMiner\shimmer3"));
                                                                              new Timer(Screen.ClockManager, 0.1f,
                                                                                        true, (e4, s4) =>
                                                                                                  {
                                                                                                      if (Shimmer != null)
                                                                                                      {
                                                                                                          Shimmer.Frame = new Frame(null);
                                                                                                          AnimateShimmer(); // loop
                                                                                                      }
                                                                                                  });
                                                                          }
                                                                      });
                                                    }
                                                });
                              }
                          });
        }

        protected void RemoveShimmer()
        {
            // Clears every child, not only the shimmer.
            Children.Clear();
            Shimmer = null;
        }

        /// <summary>
        /// Only gold overrides these; its small chance of 1.0 makes coins near certain.
        /// </summary>
        public virtual float SmallCoinChance { get { return 0.15f; } }
        public virtual float LargeCoinChance { get { return 0.02f; } }

        /// <summary>
        /// Subclasses that return 0 for both leave Coins at 0, so Die falls through to
        /// CreateLootDrop.
        /// </summary>
        public virtual int SmallCoins { get { return 1; } }
        public virtual int LargeCoins { get { return 5; } }

        public int Coins { get; set; }

        public bool IsSolid { get; protected set; }
        /// <summary>
        /// The public setter bypasses TakeDamage, so setting Health directly neither cracks nor
        /// kills the tile.
        /// </summary>
        public int Health { get; set; }
        protected int MaxHealth { get; set; }

        /// <summary>
        /// Each subclass constructor assigns both; tiles whose look should not change reuse Frame.
        /// </summary>
        protected Frame CrackedFrame { get; set; }
        protected Frame EmptyFrame { get; set; }

        public bool NeedsCraftable { get; set; }
    }
}
