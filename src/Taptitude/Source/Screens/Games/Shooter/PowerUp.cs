/*
 * Pickup that changes its collector's stats by type: one point of life, one point of shield, or a
 * rapid-fire timer. Each collection also adds 100 score and records the pickup in the shooter
 * stats. UpdateSprite picks the icon cell and tint from the type, while movement and collection
 * come from the Mobile and Collectable bases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveNix;
using MiveNix.Util;
using MiveNix.Input;
using MiveNix.Core;
using MiveNix.Graphics;

using Taptitude.Sprites;
using Taptitude.Screens;
using Taptitude.Screens.Shooter;

using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Taptitude.Source.Screens.Games.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    /// <summary>
    /// Pickup granting health, shield or rapid fire to its collector, plus 100 score.
    /// </summary>
    public class PowerUp : Collectable
    {
        /// <summary>
        /// NumTypes comes after the real types, so its value equals their count, 3.
        /// </summary>
        public enum PowerUpType
        {
            Health = 0,
            Shield,
            RapidFire,
            NumTypes
        }
        protected PowerUpType type;
        protected Frame frame;

        public PowerUp(ShooterScreen screen, PowerUpType type)
            : base(screen)
        {
            this.type = type;
            frame = new Frame(Screen.ShooterContent.PowerUpsTexture,
                new Vector2(40, 40));

            Sprite.Frame = frame;
            Sprite.Scale = .5f * Vector2.One;
            turnRate = MathHelper.TwoPi;
        }

        protected override void UpdateSprite()
        {
            switch (this.type)
            {
                case PowerUpType.Health:
                    // Health and Shield share one icon and differ only by tint.
                    frame.SourceRect = new Rectangle(160, 0, 80, 80);
                    Sprite.Color = Color.PaleVioletRed;
                    break;
                case PowerUpType.Shield:
                    frame.SourceRect = new Rectangle(160, 0, 80, 80);
                    Sprite.Color = Color.LimeGreen;
                    break;
                case PowerUpType.RapidFire:
                    frame.SourceRect = new Rectangle(80, 0, 80, 80);
                    Sprite.Color = Color.Yellow;
                    break;
            }
            Sprite.Frame = frame;
        }

        public override void Update(GameEngineTime time)
        {
            
            base.Update(time);
        }

        public override void Collect(Mobile collector)
        {
            switch (this.type)
            {
                case PowerUpType.Health:
                    // HealDamage adds one raw life point and caps it at maxLife; a plain player
                    // body has 3 × 10/3 = 10 maximum life, so this restores a tenth.
                    collector.HealDamage(1);
                    break;
                case PowerUpType.Shield:
                    // HealShield caps at maxShield, so at full shield this pickup still gives
                    // score but adds no shield.
                    collector.HealShield(1);
                    break;
                case PowerUpType.RapidFire:
                    // The RapidFire setter resets the timer to the collector's rapidFireDuration
                    // instead of adding to it, so a second pickup only restarts the countdown.
                    collector.RapidFire = true;
                    break;
            }

            // Plays the sound only within 400 units of the player.
            if ((Screen.Player.Position - this.Position).LengthSquared() <= 160000f)
                Screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\heal");
            Screen.AddScore(100);

            ShooterStats.OnPowerUpCollected(Screen.TaptitudeGame, 1);

            // Zero life ends the pickup; unlike LootMob, calling Collect again repeats the effect.
            life = 0;
        }
    }
}
