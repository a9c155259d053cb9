/*
 * Builds a one-health TnT tile that drops a single ExplosionLoot instead of coins. When first
 * damaged while solid, it waits 0.25 on the screen's clock, plays an explosion sound and deals 100
 * damage to its four neighbours. Neighbouring TnT tiles react the same way, so blasts chain across
 * the grid.
 */
using Microsoft.Xna.Framework;
using MiveNix.Graphics;
using Taptitude.Screens;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Screens;
using MiveNix.Animation;
using MiveNix.Audio;
using MiveNix.Util;

namespace Taptitude.Sprites
{
    public class TnTMinerTile : MinerTile
    {
        /// <summary>
        /// Lets CreateLootDrop return the explosion once and then null, which ends Die's loop.
        /// </summary>
        private bool _exploded;

        public TnTMinerTile(CoinMinerScreen screen) : base(screen)
        {
            Frame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\tnt"));

            CrackedFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\tnt"));
            EmptyFrame = new Frame(screen.Content.Load<Texture2D>(@"Images\CoinMiner\rock_empty"));

            IsSolid = true;
            Health = MaxHealth = 1;

            SkipMagnetCollect = true;
        }

        protected override Loot CreateLootDrop(Vector2 dropPosition)
        {
            if (!_exploded)
            {
                _exploded = true;

                return new ExplosionLoot(Screen, Parent, dropPosition);
            }

            return null;
        }

        public override void TakeDamage(int amount)
        {
            // Read before the base call because Die clears IsSolid. This limits the blast to the
            // first hit, and a chained blast coming back from a neighbour finds this tile already
            // non-solid.
            bool wasSolid = IsSolid;

            base.TakeDamage(amount);

            if (wasSolid)
            {
                // Neighbours are looked up now; when the timer fires, any whose Parent is null is
                // skipped.
                var left = Screen.GetTile(TileX - 1, TileY);
                var right = Screen.GetTile(TileX + 1, TileY);
                var top = Screen.GetTile(TileX, TileY - 1);
                var bottom = Screen.GetTile(TileX, TileY + 1);

                new Timer(Screen.ClockManager, 0.25f, true, (s, e) =>
                                                                {
                                                                    ServiceCache<SoundManager>.Get(Screen.TaptitudeGame).PlayEffect(SoundEffectPlayFlags.None, @"Sounds\Explosion1", @"Sounds\Explosion2");

                                                                    // 100 damage breaks every tile up to obsidian's 84
                                                                    // health. It leaves a chest cracked at 20 of 120 and
                                                                    // takes a semi-solid tile from 1000 to 900.
                                                                    if(left.Parent != null) left.TakeDamage(100);
                                                                    if (right.Parent != null) right.TakeDamage(100);
                                                                    if (top.Parent != null) top.TakeDamage(100);
                                                                    if (bottom.Parent != null) bottom.TakeDamage(100);
                                                                });

            }
        }

        public override int SmallCoins { get { return 0; } }
        public override int LargeCoins { get { return 0; } }
    }
}
