/*
 * Four cannons at quarter turns around a round top piece form an enemy weapon that fires one
 * bullet out of each cannon per shot. Update works in two stages on flags held by Weapon. When
 * shouldFire is set, it turns the whole sprite toward targetLocation and, if loaded, spawns four
 * bullets. Then, if the weapon is neither loaded nor loading, it starts a two-part recoil
 * animation. The recoil moves every cannon's origin out and back over reloadTime, and only its
 * final completion sets loaded again, so shots can never come faster than one reload cycle.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Taptitude.Screens;
using MiveNix.Core;
using XnaEngine.Particles;
using XNAEngine;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using PowerUpType = Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType;
#endregion

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class QuadSpinnerWeapon : Weapon
    {
        /// <summary>
        /// Kept as fields, and added as children of baseSprite, so that SetColor and the recoil
        /// animation can reach each cannon and the top.
        /// </summary>
        protected FrameSprite leftMuzzle;
        protected FrameSprite rightMuzzle;
        protected FrameSprite downMuzzle;
        protected FrameSprite topSprite;

        /// <summary>
        /// Set the color of the weapon
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            // Each child is recolored by hand, so a new child sprite needs its own line here to
            // match the rest of the weapon.
            leftMuzzle.Color = color;
            rightMuzzle.Color = color;
            downMuzzle.Color = color;
            topSprite.Color = color;
        }

        #region Setup
        public QuadSpinnerWeapon(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent, float damageMultiplier)
            : base(screen, content, clockManager, parent, damageMultiplier)
        {
            // Base
            baseSprite.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(0, 8, 40, 28),
                new Vector2(20f, 80f),
                SpriteEffects.None);
            // The base cannon and the three muzzles share one source rectangle and origin (20, 80)
            // and differ only in their rotation by quarter turns.
            baseSprite.Position = Offset;
            baseSprite.Rotation = MathHelper.Pi;

            // Left cannon
            leftMuzzle = new FrameSprite();
            leftMuzzle.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(0, 8, 40, 28),
                new Vector2(20f, 80f),
                SpriteEffects.None);
            leftMuzzle.Rotation = -MathHelper.PiOver2;
            baseSprite.Children.Add(leftMuzzle);

            // Right cannon
            rightMuzzle = new FrameSprite();
            rightMuzzle.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(0, 8, 40, 28),
                new Vector2(20f, 80f),
                SpriteEffects.None);
            rightMuzzle.Rotation = MathHelper.PiOver2;
            baseSprite.Children.Add(rightMuzzle);

            // Down cannon
            downMuzzle = new FrameSprite();
            downMuzzle.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(0, 8, 40, 28),
                new Vector2(20f, 80f),
                SpriteEffects.None);
            downMuzzle.Rotation = MathHelper.Pi;
            baseSprite.Children.Add(downMuzzle);

            // Top
            topSprite = new FrameSprite();
            topSprite.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(4, 132, 120, 120),
                new Vector2(60f, 60f),
                SpriteEffects.None);
            baseSprite.Children.Add(topSprite);
        }
        #endregion

        public override void Update(float time)
        {
            // Firing
            if (shouldFire)
            {
                shouldFire = false;

                // The sprite turns toward the target on every fire request, even when unloaded, so
                // the weapon keeps aiming during a reload.
                double angle = MathUtils.GetAngle(Position, targetLocation.Value);
                Sprite.Rotation = (float)angle;

                if (loaded)
                {
                    Bullet[] bullets = screen.EnemyBullets.CreateParticles(4);
                    // The weapon's current rotation is applied on top of each bullet's own cannon
                    // direction, both to where it spawns and to how it moves.
                    Matrix matrix = Matrix.CreateRotationZ(Sprite.Rotation);

                    for (int i = 0; i < 4; i++)
                    {
                        Bullet bullet = bullets[i];

                        bullet.Texture = content.BulletTexture;
                        bullet.EnemyBullet = true;
                        // Damage scales with size, so a bulletSize of 0 deals nothing; for
                        // example, size 3 with multiplier 1.5 gives 4.5.
                        bullet.Damage = bulletSize * damageMultiplier;
                        // Each bullet takes one of four quarter turns. Rotating (0, 72) gives (0,
                        // 72), (-72, 0), (0, -72) and (72, 0) for i = 0 to 3, one offset per
                        // cannon.
                        float angleMod = MathHelper.PiOver2 * i;
                        Matrix angleModModel = Matrix.CreateRotationZ(angleMod);
                        bullet.CannonPosition = Vector2.Transform(new Vector2(0f, 72f), angleModModel);
                        bullet.TextureOrigin = new Vector2(32f, 28f);
                        bullet.Screen = screen;
                        bullet.Size = bulletSize;

                        // Sizes are paired onto sprite rectangles: 0–1, 2–3 and 4–5. Any other
                        // value, negative or 6 and up, uses the last rectangle.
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
                            default:
                                bullet.TextureRectangle = new Rectangle(128, 128, 60, 64);
                                break;
                        }

                        // Without a power-up, bullets keep their default type and color. Air and
                        // Darkness change only the color. Nature spawns a poison cloud at the
                        // weapon inside the loop, so one shot makes four clouds.
                        if (PowerUp != null)
                        {
                            switch (PowerUp.Value)
                            {
                                case PowerUpType.Earth:
                                    bullet.Type = Bullet.BulletType.Piercing;
                                    break;
                                case PowerUpType.Fire:
                                    bullet.Type = Bullet.BulletType.Explosive;
                                    break;
                                case PowerUpType.Nature:
                                    screen.CreatePoisonCloud(Position, false);
                                    break;
                                case PowerUpType.Spirit:
                                    bullet.Type = Bullet.BulletType.Homing;
                                    break;
                                case PowerUpType.Water:
                                    bullet.Type = Bullet.BulletType.Wave;
                                    break;
                                case PowerUpType.Air:
                                    break;
                                case PowerUpType.Darkness:
                                    break;
                            }

                            // The palette index is the power-up's enum value plus one.
                            bullet.Color = screen.PixelContent.MediumColors[(int)PowerUp.Value + 1];
                        }

                        // Spawn point is the cannon offset turned by the weapon's rotation and
                        // added to the weapon's position, so bullets start at the muzzle tips.
                        bullet.Position = Position + Vector2.Transform(bullet.CannonPosition, matrix);
                        bullet.Life = 5f;
                        // (0, 200) goes through the same two rotations as (0, 72), so each bullet
                        // travels straight outward from the center along its own cannon at speed
                        // 200.
                        bullet.Velocity = Vector2.Transform(Vector2.Transform(new Vector2(0f, 200f), angleModModel), matrix);
                        // Rotation and InitialRotation both face the direction of travel.
                        bullet.InitialRotation = bullet.Rotation = MathUtils.GetAngle(bullet.Velocity);
                        bullet.SpeedFalloff = 1f;
                    }

                    screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\laser");

                    // Clearing loaded here lets the reload block below start in this same Update
                    // call.
                    loaded = false;
                }
            }

            // Reloading
            if (!loaded && !loading)
            {
                loading = true;
                // First half of the recoil moves the cannons' origin from (20, 80) to (20, 56),
                // shifting each drawn image 24 units along its own length.
                Vector2FromToAnimation rolledBack = new Vector2FromToAnimation(clockManager);
                rolledBack.From = new Vector2(20f, 80f);
                rolledBack.To = new Vector2(20f, 56f);
                // The two halves each take reloadTime / 2, so a full cycle lasts reloadTime.
                rolledBack.Duration = reloadTime / 2;
                rolledBack.ProgressTransform = ProgressTransforms.Snake;
                rolledBack.Apply = v =>
                {
                    // Every cannon frame is rebuilt with the new origin and the shared source
                    // rectangle; the top piece is not touched, so it stays still.
                    baseSprite.Frame = new Frame(
                        content.CannonsTexture,
                        baseSprite.Frame.SourceRect,
                        v,
                        SpriteEffects.None);
                    leftMuzzle.Frame = new Frame(
                        content.CannonsTexture,
                        baseSprite.Frame.SourceRect,
                        v,
                        SpriteEffects.None);
                    rightMuzzle.Frame = new Frame(
                        content.CannonsTexture,
                        baseSprite.Frame.SourceRect,
                        v,
                        SpriteEffects.None);
                    downMuzzle.Frame = new Frame(
                        content.CannonsTexture,
                        baseSprite.Frame.SourceRect,
                        v,
                        SpriteEffects.None);
                };
                // Completion chains a second animation that carries the origin back from (20, 56)
                // to (20, 80) with the same easing and duration.
                rolledBack.Complete += (s, e) =>
                {
                    Vector2FromToAnimation reset = new Vector2FromToAnimation(clockManager);
                    reset.From = new Vector2(20f, 56f);
                    reset.To = new Vector2(20f, 80f);
                    reset.Duration = reloadTime / 2;
                    reset.ProgressTransform = ProgressTransforms.Snake;
                    reset.Apply = v2 =>
                    {
                        baseSprite.Frame = new Frame(
                            content.CannonsTexture,
                            baseSprite.Frame.SourceRect,
                            v2,
                            SpriteEffects.None);
                        leftMuzzle.Frame = new Frame(
                            content.CannonsTexture,
                            baseSprite.Frame.SourceRect,
                            v2,
                            SpriteEffects.None);
                        rightMuzzle.Frame = new Frame(
                            content.CannonsTexture,
                            baseSprite.Frame.SourceRect,
                            v2,
                            SpriteEffects.None);
                        downMuzzle.Frame = new Frame(
                            content.CannonsTexture,
                            baseSprite.Frame.SourceRect,
                            v2,
                            SpriteEffects.None);
                    };
                    // The only place loaded returns to true; until then fire requests turn the
                    // weapon but spawn nothing.
                    reset.Complete += (s2, e2) =>
                    {
                        loaded = true;
                        loading = false;
                    };

                    reset.Start();
                };

                rolledBack.Start();
            }
        }
    }
}
