/*
 * Wraps a Loot item as a pickup mobile whose look is the loot's own child sprite. Collecting it
 * moves that sprite to the foreground layer, adds score and records the stat.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveNix.Core;

using Taptitude.Sprites;
using Taptitude.Screens;
using Taptitude.Screens.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public class LootMob : Collectable
    {
        protected Loot loot;

        public LootMob(ShooterScreen screen, Loot loot) : base(screen)
        {
            this.loot = loot;
            Sprite.Children.Add(loot.Sprite);
            turnRate = MathHelper.TwoPi;
            
        }

        protected override void UpdateSprite()
        {
        }

        public override void Update(GameEngineTime time)
        {
            base.Update(time);
        }

        /// <summary>
        /// Only the first collection while life is above zero counts. Life is then forced to 0, so
        /// later calls do nothing. The sprite is placed at (240, 400), offset by the mob's position
        /// relative to the player.
        /// </summary>
        public override void Collect(Mobile collector)
        {
            if (life > 0)
            {
                this.Sprite.Children.Remove(this.loot.Sprite);
                this.loot.Sprite.Position = new Vector2(240, 400) + (this.Position - this.Screen.Player.Position);
                Screen.ForegroundLayer.SpriteManager.Root.Children.Add(this.loot.Sprite);
                this.loot.Collect();
                this.Screen.AddScore(100);

                ShooterStats.OnLootCollected(this.Screen.TaptitudeGame, 1);
            }
            life = 0;
        }
    }
}
