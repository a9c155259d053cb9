/*
 * A wide enemy cannon with a top piece that fires three parallel bullets side by side per shot.
 * Update follows the same two-stage flow as QuadSpinnerWeapon. Fire requests turn the sprite
 * toward the target and, when loaded, spawn bullets. An unloaded, idle weapon starts a two-part
 * recoil that sets loaded again only when it ends. Here all bullets share the weapon's heading,
 * and only the base sprite recoils.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Taptitude.Screens;
using MiveNix.Core;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using XnaEngine.Particles;
using XNAEngine;
using PowerUpType = Taptitude.Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType;
#endregion

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class TriCannonWeapon : Weapon
    {
        /// <summary>
        /// The top piece is a child of baseSprite, kept as a field so SetColor can tint it.
        /// </summary>
        protected FrameSprite topSprite;

        /// <summary>
        /// Set the color of the weapon
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            topSprite.Color = color;
        }

        #region Setup
        public TriCannonWeapon(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent, float damageMultiplier)
            : base(screen, content, clockManager, parent, damageMultiplier)
        {
            // Base
            baseSprite.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(168, 4, 80, 28),
                new Vector2(40f, 80f),
                SpriteEffects.None);
            // Base frame's origin (40, 80) is what the recoil animation later moves.
            baseSprite.Position = Offset;
            baseSprite.Rotation = MathHelper.Pi;

            // Top
            topSprite = new FrameSprite();
            topSprite.Frame = new Frame(
                content.CannonsTexture,
                new Rectangle(168, 36, 80, 92),
                new Vector2(40f, 60f),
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

                // Aiming happens on every fire request, loaded or not.
                double angle = MathUtils.GetAngle(Position, targetLocation.Value);
                Sprite.Rotation = (float)angle;

                if (loaded)
                {
                    Bullet[] bullets = screen.EnemyBullets.CreateParticles(3);
                    Matrix matrix = Matrix.CreateRotationZ(Sprite.Rotation);

                    for (int i = 0; i < 3; i++)
                    {
                        Bullet bullet = bullets[i];

                        bullet.Texture = content.BulletTexture;
                        bullet.EnemyBullet = true;
                        bullet.Damage = bulletSize * damageMultiplier;
                        // Offsets -20, 0 and 20 across at 72 down give each bullet its own lane;
                        // this stored value differs from the spawn offset used below.
                        bullet.CannonPosition = new Vector2(-20f + 20f * i, 72f);
                        bullet.TextureOrigin = new Vector2(32f, 28f);
                        bullet.Screen = screen;
                        bullet.Size = bulletSize;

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

                        // Without a power-up, bullets keep default type and color. Nature spawns
                        // its cloud once per bullet, three per shot.
                        if (PowerUp != null)
                        {
                            switch (PowerUp.Value)
                            {
                                case PowerUpType.Air:
                                    Vector2 airTarget = new Vector2(bullet.CannonPosition.X, 16f + bullet.CannonPosition.Y);
                                    float airAngle = MathUtils.GetAngle(airTarget);
                                    if (Math.Abs(airAngle - MathHelper.Pi) > 0.0001)
                                    {
                                        bullet.Rotation = airAngle;
                                    }
                                    break;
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
                            }

                            // The palette index is the power-up's enum value plus one.
                            bullet.Color = screen.PixelContent.MediumColors[(int)PowerUp.Value + 1];
                        }

                        // All three bullets take the weapon's own heading, so they fly parallel
                        // rather than fanning out.
                        bullet.InitialRotation = bullet.Rotation = (float)angle;

                        // Spawn offsets (-20, -48), (0, -48) and (20, -48) are turned by the
                        // weapon's rotation; at rotation 0, bullets start 48 units up from the
                        // weapon and 20 apart.
                        bullet.Position = Position + Vector2.Transform(new Vector2(-20f + 20f * i, -48f), matrix);
                        bullet.Life = 5f;
                        // Velocity (0, -200) under the same rotation sends each bullet along the
                        // weapon's heading at speed 200.
                        bullet.Velocity = Vector2.Transform(new Vector2(0f, -200f), matrix);
                        bullet.SpeedFalloff = 1f;
                    }

                    screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\laser");

                    loaded = false;
                }
            }

            // Reloading
            if (!loaded && !loading)
            {
                loading = true;
                Vector2FromToAnimation rolledBack = new Vector2FromToAnimation(clockManager);
                // Recoil moves only the base frame's origin from (40, 80) to (40, 56) and back,
                // each half taking reloadTime / 2; the top piece stays in place.
                rolledBack.From = new Vector2(40f, 80f);
                rolledBack.To = new Vector2(40f, 56f);
                rolledBack.Duration = reloadTime / 2;
                rolledBack.ProgressTransform = ProgressTransforms.Snake;
                rolledBack.Apply = v =>
                {
                    baseSprite.Frame = new Frame(
                        content.CannonsTexture,
                        baseSprite.Frame.SourceRect,
                        v,
                        SpriteEffects.None);
                };
                rolledBack.Complete += (s, e) =>
                {
                    Vector2FromToAnimation reset = new Vector2FromToAnimation(clockManager);
                    reset.From = new Vector2(40f, 56f);
                    reset.To = new Vector2(40f, 80f);
                    reset.Duration = reloadTime / 2;
                    reset.ProgressTransform = ProgressTransforms.Snake;
                    reset.Apply = v2 =>
                    {
                        baseSprite.Frame = new Frame(
                            content.CannonsTexture,
                            baseSprite.Frame.SourceRect,
                            v2,
                            SpriteEffects.None);
                    };
                    reset.Complete += (s2, e2) =>
                    {
                        // The only place loaded returns to true, ending the reload cycle.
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
