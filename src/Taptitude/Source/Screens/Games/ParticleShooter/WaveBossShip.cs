/*
 * A boss ship with one water-element weapon, driven each frame by Update in a fixed order. Update
 * ages the hurt tint, applies player bullet hits, and handles death. Otherwise it deals contact
 * damage, advances a timer-based AI state, updates the weapon, and moves the sprite. The AI uses
 * animations only as timers: their Complete handlers set the next state and clear animating, which
 * gates when a new timer may start. After a four-unit idle the boss stays in RapidShot, repeatedly
 * aiming the weapon at the player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaEngine.Particles;
using MiveNix.Animation;
using MiveNix.Graphics;
using MiveNix.Util;
using Taptitude.Screens;
using Math = System.Math;
using ParticleManager = XnaEngine.Particles.ParticleManager<XnaEngine.Particles.Bullet>;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class WaveBossShip : BossShip
    {
        /// <summary>
        /// Created with the boss's difficulty as its damage multiplier, so bullet damage scales
        /// with difficulty.
        /// </summary>
        protected TriCannonWeapon mainWeapon;
        private AiState state;
        /// <summary>
        /// True while an AI timer animation runs; its Complete handler clears it, and that lets the
        /// next state's timer start.
        /// </summary>
        private bool animating;

        private enum AiState
        {
            Idle,
            RapidShot,
            NumState
        }

        public WaveBossShip(ParticleShooterScreen screen, ParticleShooterContent content,
                           ClockManager clockManager, ShipComponent parent, float difficulty)
            : base(screen, content, clockManager, parent, difficulty)
        {
            mainWeapon = new TriCannonWeapon(screen, content, clockManager, this, difficulty);
            mainWeapon.Offset = Vector2.Zero;
            mainWeapon.PowerUp = PowerUp.PowerUpType.Water;
        }

        public override void SetColor(Color color)
        {
            Sprite.Color = color;
            mainWeapon.SetColor(color);
        }

        public override void Update(float time)
        {
            if (!Alive)
                return;

            // Counts up after a hit. Once the base class no longer reports IsHurt, the red hit
            // tint is swapped back to the original color.
            if (hurtTimer < hurtTime)
            {
                hurtTimer += time;

                if (!IsHurt)
                    SetColor(OriginalColor);
            }

            ParticleManager particleManager = screen.PlayerBullets;

            // Only bullets the cell manager reports near the boss's position are tested, not every
            // player bullet.
            foreach (Bullet bullet in particleManager.CellManager.GetNearby((int)Position.X, (int)Position.Y))
            {
                if (bullet.Life > 0 && bullet.ImmuneShip != this)
                {
                    // Stops checking further bullets once health has reached zero, so later
                    // bullets in the same frame aren't used up.
                    if (!Alive || health <= 0)
                        break;

                    if (HitTest(bullet.Position))
                    {
                        if (bullet.Type == Bullet.BulletType.Piercing)
                        {
                            // A piercing bullet keeps flying, and marking this ship as immune
                            // stops it from hitting the boss again on later frames.
                            bullet.ImmuneShip = this;
                        }
                        else if (bullet.Type == Bullet.BulletType.Explosive)
                        {
                            screen.CreateFireballExplosion(this, bullet.Position, (int)(bullet.Damage));
                            bullet.Life = 0;
                        }
                        else
                        {
                            bullet.Life = 0;
                        }

                        // Each hit removes a fifth of the bullet's damage, so a bullet with damage
                        // 2 takes 0.4 health.
                        health -= (0.2f * bullet.Damage);
                        hurtTimer = 0;
                        SetColor(Color.Red);
                        screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\hit");
                    }
                }
            }

            if (health <= 0)
            {
                health = 0; // don't want negative health

                screen.BossDestroyed();

                screen.CreateBossExplosionFor(Position);

                // On death the boss drops a falling power-up of its weapon's element, tinted with
                // the same palette entry, shifted by one, that the weapon uses for its bullets.
                if (mainWeapon.PowerUp.HasValue)
                {
                    PowerUp powerUp = screen.PowerUps.CreateParticle();
                    powerUp.Life = 10f;
                    powerUp.Position = Position;

                    powerUp.Screen = screen;
                    powerUp.Color = screen.PixelContent.MediumColors[(int)mainWeapon.PowerUp.Value + 1];
                    powerUp.Texture = screen.PixelContent.ElementalTexture;
                    powerUp.UpgradeTexture = screen.PixelContent.ElementalButtonTextures[(int)mainWeapon.PowerUp.Value];
                    powerUp.Type = mainWeapon.PowerUp.Value;
                    powerUp.Gravity = true;
                }

                // Returns before contact damage, AI and movement, so a destroyed boss does nothing
                // else this frame.
                return;
            }

            Vector2 difference = Position - screen.PlayerShip.Position;
            float distance = difference.Length();

            // Contact within 48 units costs the player 0.5 × difficulty on every Update call while
            // the two overlap, unless the player is invincible.
            if (distance <= 48f && !screen.PlayerShip.Invincible)
                screen.PlayerShip.TakeDamage(0.5f * difficulty);

            // Mini ships get the same contact damage, with no invincibility check, and only while
            // they are alive.
            foreach (int i in screen.PlayerMiniShips.Keys)
            {
                SmallShip playerShip = screen.PlayerMiniShips[i];

                if (playerShip.Alive)
                {
                    difference = Position - playerShip.Position;
                    distance = difference.Length();

                    if (distance <= 48f)
                        playerShip.TakeDamage(0.5f * difficulty);
                }
            }

            if (!animating)
            {
                switch (state)
                {
                    // Idle waits 4.0 time units with no Apply, and its completion switches the
                    // boss to RapidShot.
                    case AiState.Idle:
                        animating = true;
                        FloatFromToAnimation toRapidShot = new FloatFromToAnimation(clockManager);
                        toRapidShot.Duration = 4.0;
                        toRapidShot.Complete += (s, e) =>
                        {
                            state = AiState.RapidShot;
                            animating = false;
                        };
                        toRapidShot.Start();
                        break;
                    // RapidShot sets a reload of 1 and then, for 2.0 units, keeps re-aiming at the
                    // player whenever the animation applies a value. Each aim sets the weapon's
                    // fire flag, but a shot goes out only when the weapon is loaded. On completion
                    // the state stays RapidShot, so this cycle repeats.
                    case AiState.RapidShot:
                        animating = true;
                        mainWeapon.SetFiringRate(1f);
                        mainWeapon.SetBulletSize(2);
                        FloatFromToAnimation toNextTarget = new FloatFromToAnimation(clockManager);
                        toNextTarget.Duration = 2.0;
                        toNextTarget.Apply = (v) => mainWeapon.Target = screen.PlayerShip.Position;
                        toNextTarget.Complete += (s, e) =>
                        {
                            state = AiState.RapidShot;
                            animating = false;
                        };
                        toNextTarget.Start();
                        break;
                }
            }

            // Called after the AI step so that a target set this frame is handled on the same
            // Update.
            mainWeapon.Update(time);
            totalTime += time;

            switch (state)
            {
                // Outside Idle, the target point circles (240, 400) at radius 300, taking 4π units
                // of totalTime per lap.
                default:
                    float xOffsetCircle = (float)Math.Cos(totalTime / 2f) * 300;
                    float yOffsetCircle = (float)Math.Sin(totalTime / 2f) * 300;
                    Vector2 offsetCircle = new Vector2(240, 400) + new Vector2(xOffsetCircle, yOffsetCircle);
                    Vector2 toCircle = offsetCircle - baseSprite.Position;
                    if (baseSprite.Position != desiredLocation)
                    {
                        // Moves at most 64 units per unit of time and snaps straight to the target
                        // point when it is within one step. At time 0.016 the step is 1.024 units.
                        if (toCircle.LengthSquared() <= 64f * 64f * time * time)
                            baseSprite.Position += toCircle;
                        else
                        {
                            toCircle.Normalize();
                            baseSprite.Position += toCircle * 64f * (float)time;
                        }
                    }
                    break;
                // Idle sways ±240 units horizontally and ±16 vertically around desiredLocation;
                // the vertical sway runs at half the horizontal rate.
                case AiState.Idle:
                    float xOffset = (float)Math.Cos(totalTime) * 240;
                    float yOffset = (float)Math.Sin(totalTime / 2f) * 16;
                    Vector2 offset = desiredLocation + new Vector2(xOffset, yOffset);
                    Vector2 to = offset - baseSprite.Position;
                    if (baseSprite.Position != desiredLocation)
                    {
                        if (to.LengthSquared() <= 64f * 64f * time * time)
                            baseSprite.Position += to;
                        else
                        {
                            to.Normalize();
                            baseSprite.Position += to * 64f * (float)time;
                        }
                    }
                    break;
            }
        }
    }
}
