/*
 * Builds a chest tile with 120 health that holds no coins and drops exactly one item when broken.
 * The item is an explosion at a flat 25% chance, otherwise a random loot upgrade, and each opening
 * is counted in the stats.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Util;
using Taptitude.Upgrades;
using MiveNix.Core;
using Taptitude.Stats;

namespace Taptitude.Sprites
{
    public class ChestMinerTile : MinerTile
    {
        /// <summary>
        /// Set on the first CreateLootDrop call so the second call returns null, which ends the
        /// drop loop in Die.
        /// </summary>
        private bool _droppedLoot;

        public ChestMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\chest"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\chest2"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 120;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            // Unlike the other tiles' drop odds, this chance is not scaled by the screen's luck
            // modifier.
            float chance = 0.25f;

            Loot loot = null;

            if (!_droppedLoot)
            {
                if (MathUtil.RandomBool(chance))
                {
                    loot = new ExplosionLoot(Screen, Parent, dropPosition);
                    // SkipMagnetCollect reads true only when the explosion was chosen.
                    SkipMagnetCollect = true;
                }
                else
                {
                    var service = ServiceCache<UpgradeInventoryService>.Get(Screen.ScreenManager.Game);

                    var upgrade = service.GetRandomLootUpgrade();
                    loot = new UpgradeLoot(Screen, upgrade, Parent, dropPosition);
                }

                _droppedLoot = true;
            }

            return loot;
        }

        public override void Die()
        {
            // Checked before base.Die so a repeated call adds nothing to ChestsOpened.
            if(IsDead) return;

            base.Die();

            ServiceCache<StatsService>.Get(Screen.TaptitudeGame).AddStatValue("ChestsOpened", 1d);
        }

        public override int SmallCoins { get { return 0; } }
        public override int LargeCoins { get { return 0; } }
    }
}
