/*
 * Draws a two-piece cannon and, when given a target, turns toward it and launches a bullet from
 * the screen's enemy bullet pool. Update does all the firing: the inherited Target setter sets
 * shouldFire, Update clears that flag, and it shoots only while loaded is true. After a shot, a
 * two-stage recoil animation runs, and its final completion sets loaded again. The loaded and
 * loading flags together stop a second reload cycle from starting while one is still running.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Particles;
using MiveNix.Graphics;
using MiveNix.Animation;
using Taptitude.Screens;
using XNAEngine;
using Math = System.Math;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class BigCannonWeapon : Weapon
    {
        /// <summary>
        /// Second cannon piece, held as a child of baseSprite; SetColor tints it along with the
        /// base.
        /// </summary>
        protected FrameSprite topSprite;

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            topSprite.Color = color;
        }

        public BigCannonWeapon(ParticleShooterScreen screen, ParticleShooterContent content,
            ClockManager clockManager, ShipComponent parent, float damageMultiplier)
            : base(screen, content, clockManager, parent, damageMultiplier)
        {
            // The origin (28, 80) is the rest pivot, and the reload animation returns to the same
            // value, so the base ends each reload where it started.
            baseSprite.Frame = new Frame(content.CannonsTexture, new Rectangle(98, 6, 56, 28),
                new Vector2(28, 80), SpriteEffects.None);
            
            baseSprite.Position = Offset;
            baseSprite.Rotation = MathHelper.Pi;

            topSprite = new FrameSprite();
            topSprite.Frame = new Frame(content.CannonsTexture, new Rectangle(98, 38, 56, 92),
                new Vector2(28, 60), SpriteEffects.None);

            baseSprite.Children.Add(topSprite);
        }

        public override void Update(float time)
        {
            if (shouldFire)
            {
                // Cleared even when not loaded, so a target set during a reload only turns the
                // sprite and is then dropped rather than queued.
                shouldFire = false;

                // Angle from the weapon's position to the stored target; the Target setter always
                // stores a value here before shouldFire can be true.
                double angle = MathUtils.GetAngle(Position, targetLocation.Value);

                Sprite.Rotation = (float)angle;

                if (loaded)
                {
                    Bullet[] particles = screen.EnemyBullets.CreateParticles(3);
                    // One rotation turns both the spawn offset and the velocity so they line up
                    // with the aimed direction.
                    Matrix transform = Matrix.CreateRotationZ(Sprite.Rotation);
                    for (int i = 0; i < 1; i++)
                    {
                        Bullet bullet = particles[i];
                        bullet.Texture = content.BulletTexture;
                        bullet.EnemyBullet = true;
                        // With the default bulletSize 2 and a multiplier of 1 this is 2;
                        // WaveBossShip passes its difficulty as the multiplier.
                        bullet.Damage = bulletSize * damageMultiplier;
                        bullet.CannonPosition = new Vector2(0, 48);
                        bullet.TextureOrigin = new Vector2(32, 28);
                        bullet.Screen = screen;
                        bullet.Size = bulletSize;

                        // Sizes are grouped in pairs onto one source rectangle each; any size not
                        // listed, such as 6 or a negative size, falls to the last rectangle.
                        switch (bulletSize)
                        {
                            case 0:
                            case 1:
                                bullet.TextureRectangle = new Rectangle(64, 0, 60, 64);
                                break;
                            case 2:
                            case 3:
                                bullet.TextureRectangle = new Rectangle(64, 64, 60, 64);
                                break;
                            case 4:
                            case 5:
                                bullet.TextureRectangle = new Rectangle(128, 64, 60, 64);
                                break;
                            case 7:
                            default:
                                bullet.TextureRectangle = new Rectangle(128, 128, 60, 64);
                                break;
                        }

                        if (PowerUp.HasValue)
                        {
                            switch (PowerUp.Value)
                            {
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Air:
                                    Vector2 cannonPos = new Vector2(bullet.CannonPosition.X, 16 + bullet.CannonPosition.Y);
                                    float bulletAngle = MathUtils.GetAngle(cannonPos);
                                    if (Math.Abs(bulletAngle - MathHelper.Pi) > 0.0001)
                                        bullet.Rotation = bulletAngle;
                                    break;
                                // Each remaining element swaps the bullet's behaviour type, except
                                // Nature, which leaves the bullet as it is and spawns a poison
                                // cloud at the weapon's position.
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Earth: // piercing
                                    bullet.Type = Bullet.BulletType.Piercing;
                                    break;
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Fire: // explosive
                                    bullet.Type = Bullet.BulletType.Explosive;
                                    break;
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Nature: // cloud
                                    screen.CreatePoisonCloud(Position, false);
                                    break;
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Spirit: // homing
                                    bullet.Type = Bullet.BulletType.Homing;
                                    break;
                                case Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Water: // wave
                                    bullet.Type = Bullet.BulletType.Wave;
                                    break;
                            }
                            // The element's enum value is shifted by one when indexing the
                            // palette, so value n takes MediumColors[n + 1].
                            bullet.Color = screen.PixelContent.MediumColors[(int)PowerUp.Value + 1];
                        }

                        bullet.InitialRotation = bullet.Rotation = (float)angle;
                        // Spawns 48 units out along the barrel. At angle π/2 the matrix turns (0,
                        // -48) into (48, 0), and the velocity (0, -200) into (200, 0).
                        bullet.Position = this.Position + Vector2.Transform(new Vector2(0, -48), transform);
                        bullet.Life = 5.0f;
                        bullet.Velocity = Vector2.Transform(new Vector2(0, -200), transform);
                        bullet.SpeedFalloff = 1f;
                    }
                    screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\laser");
                    // Clearing loaded here is what lets the reload block below start on this same
                    // Update.
                    this.loaded = false;
                }
            }

            // Both flags must be false. loading stays true until the second animation finishes, so
            // later Update calls don't start overlapping reload animations.
            if (!loaded && !loading)
            {
                loading = true;

                Vector2FromToAnimation toReloading = new Vector2FromToAnimation(clockManager);
                toReloading.From = new Vector2(28, 80);
                toReloading.To = new Vector2(28, 56);
                // The reload time is split evenly across the two stages. With the default 0.2 each
                // stage lasts 0.1, and the next shot is possible only after both finish.
                toReloading.Duration = reloadTime / 2;
                toReloading.ProgressTransform = ProgressTransforms.Snake;
                // Only the frame's origin changes, so the frame is rebuilt from the current source
                // rectangle with the animated origin. Moving the origin from (28, 80) to (28, 56)
                // shifts the drawn base by 24 units.
                toReloading.Apply = (v) => { baseSprite.Frame = new Frame(content.CannonsTexture,
                    baseSprite.Frame.SourceRect, v, SpriteEffects.None); };
                // The return stage is created only when the pull-back finishes, so the two stages
                // always run one after the other.
                toReloading.Complete += (s, e) =>
                    {
                        Vector2FromToAnimation toLoading = new Vector2FromToAnimation(clockManager);
                        toLoading.From = new Vector2(28, 56);
                        toLoading.To = new Vector2(28, 80);
                        toLoading.Duration = reloadTime / 2;
                        toLoading.ProgressTransform = ProgressTransforms.Snake;
                        toLoading.Apply = (v) => { baseSprite.Frame = new Frame(content.CannonsTexture,
                            baseSprite.Frame.SourceRect, v, SpriteEffects.None); };
                        toLoading.Complete += (s2, e2) =>
                            {
                                // This is the only place the weapon becomes loaded again after
                                // firing.
                                loaded = true;
                                loading = false;
                            };
                        toLoading.Start();
                    };
                toReloading.Start();
            }
        }
    }
}
