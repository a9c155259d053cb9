/*
 * Three boss enemies for the particle shooter, each owning one weapon and advancing once per frame
 * through Update. Each live frame runs the same pipeline: fade the hurt tint, apply hits from
 * nearby player bullets, handle death, deal contact damage to the player and mini ships, run the
 * firing pattern, update the weapon, and drift the ship along a swaying path. Firing patterns are
 * a small state machine driven by timed FloatFromToAnimation objects. Each animation's Complete
 * callback picks the next state and clears the animating flag, so the next Update starts the
 * following phase.
 */
using System;
using XnaEngine.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Animation;
using Taptitude.Screens;
using MiveNix.Graphics;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    /// <summary>
    /// Boss that alternates between side-to-side sweeping waves and bursts aimed at the player
    /// ship, using a BigCannonWeapon that drops a Spirit power-up on death.
    /// </summary>
    public class HomingBossShip : BossShip
    {
        /// <summary>
        /// The boss's only weapon. It is recoloured with the ship and updated at the end of every
        /// live frame.
        /// </summary>
        protected BigCannonWeapon mainWeapon;

        /// <summary>
        /// Current firing pattern. It starts as Idle (the enum default), so the first phase is a
        /// pause, and after that only randomizeState changes it.
        /// </summary>
        private AiState state;

        /// <summary>
        /// Pattern states for this boss. NumState is a count sentinel used as the random range, not
        /// a real state.
        /// </summary>
        private enum AiState
        {
            Idle,
            ShootingLeftWave,
            ShootingRightWave,
            RapidShot,
            NumState,
        }

        /// <summary>
        /// True while a phase animation is running. It keeps Update from starting a second
        /// animation until Complete clears it.
        /// </summary>
        private bool animating;

        #region Constructor
        public HomingBossShip(ParticleShooterScreen screen, 
                            ParticleShooterContent content, 
                            ClockManager clockManager, ShipComponent parent, 
                            float difficulty)
            : base(screen, content, clockManager, parent, difficulty)
        {
            // The weapon is handed this ship as its owner, so its Offset is relative to the boss.
            // Zero puts it at the ship's centre.
            mainWeapon = new BigCannonWeapon(screen, content, clockManager, this, difficulty);
            mainWeapon.Offset = Vector2.Zero;
            mainWeapon.PowerUp = PowerUp.PowerUpType.Spirit;
        }
        #endregion

        /// <summary>
        /// Tints the hull and the weapon together, so the red hit flash and the later colour
        /// restore affect the whole boss.
        /// </summary>
        public override void SetColor(Color color)
        {
            Sprite.Color = color;

            mainWeapon.SetColor(color);
        }

        /// <summary>
        /// Per-frame logic. It does nothing once Alive is false, and returns early on the frame
        /// health reaches zero, so no contact damage, firing or movement happens on that frame.
        /// </summary>
        public override void Update(float time)
        {
            if (!Alive)
            {
                return;
            }

            // update state
            if (hurtTimer < hurtTime)
            {
                // The timer only runs while below hurtTime. Once IsHurt turns false, the original
                // colour is restored, which ends the red flash set by a hit.
                hurtTimer += time;
                if (!IsHurt)
                {
                    SetColor(OriginalColor);
                }
            }

            // process bullets
            ParticleManager<Bullet> bullets = screen.PlayerBullets;
            // Only bullets from the spatial grid cells around the boss's integer position are
            // tested, not every live player bullet.
            foreach (Bullet bullet in bullets.CellManager.GetNearby((int)Position.X, (int)Position.Y))
            {
                // Dead bullets are skipped, and so are piercing bullets already marked immune to
                // this ship, so a piercing bullet damages it only once while passing through.
                if (bullet.Life > 0 && bullet.ImmuneShip != this)
                {
                    // Stops scanning as soon as health is gone, so remaining bullets in range are
                    // left alive instead of being used up on a dead boss.
                    if (!Alive || health <= 0)
                    {
                        break;
                    }

                    if (HitTest(bullet.Position))
                    {
                        // Piercing bullets keep flying and are only flagged immune to this ship.
                        // Explosive bullets spawn a fireball with their damage truncated to an int
                        // and then die. All other types simply die.
                        if (bullet.Type == Bullet.BulletType.Piercing)
                        {
                            bullet.ImmuneShip = this;
                        }
                        else if (bullet.Type == Bullet.BulletType.Explosive)
                        {
                            screen.CreateFireballExplosion(this, bullet.Position, (int)bullet.Damage);
                            bullet.Life = 0;
                        }
                        else
                        {
                            bullet.Life = 0;
                        }
                        // Bosses take a fifth of each bullet's damage. For example, a 10-damage
                        // bullet removes 2 health. hurtTimer is reset to 0 to restart the red
                        // flash.
                        health -= 0.2f*bullet.Damage;
                        hurtTimer = 0;
                        SetColor(Color.Red);

                        screen.SoundInterface.PlaySoundEffect(@"Sounds\Retro\hit");
                    }
                }
            }

            // Death handling runs on the first frame health is zero or below. Health is clamped to
            // 0 before the screen is notified and the explosion is spawned.
            if (health <= 0f)
            {
                health = 0;

                screen.BossDestroyed();

                // explode?
                screen.CreateBossExplosionFor(Position);

                // generate power up
                if (mainWeapon.PowerUp.HasValue)
                {
                    // The dropped power-up matches the weapon's element. It lasts 10 units of Life
                    // and falls under gravity. Its colour is looked up at element index + 1 while
                    // its button texture uses the element index itself, so the two tables are
                    // indexed differently.
                    PowerUp p = screen.PowerUps.CreateParticle();

                    p.Life = 10f;

                    p.Position = this.Position;
                    p.Screen = screen;
                    p.Color = screen.PixelContent.MediumColors[(int)mainWeapon.PowerUp.Value + 1];
                    p.Texture = screen.PixelContent.ElementalTexture;
                    p.UpgradeTexture = screen.PixelContent.ElementalButtonTextures[(int)mainWeapon.PowerUp.Value];
                    p.Type = mainWeapon.PowerUp.Value;
                    p.Gravity = true;
                }

                return;
            }

            // test for collision with player ship
            Vector2 distance = this.Position - screen.PlayerShip.Position;
            float length = distance.Length();
            if (length <= 48f && !screen.PlayerShip.Invincible)
            {
                screen.PlayerShip.TakeDamage(0.5f*difficulty);
            }

            // Live mini ships within the same 48-unit radius take the same per-frame damage. There
            // is no invincibility check for them.
            foreach (int key in screen.PlayerMiniShips.Keys)
            {
                SmallShip ship = screen.PlayerMiniShips[key];

                if (ship.Alive)
                {
                    distance = this.Position - ship.Position;
                    length = distance.Length();
                    if (length <= 48f)
                    {
                        ship.TakeDamage(0.5f*difficulty);
                    }
                }
            }

            // update aim based on the current state
            if (!animating)
            {
                // Only reached when no phase is running. Each case sets animating, sets up the
                // weapon for the phase, and starts one animation whose Complete picks the next
                // state.
                switch (state)
                {
                    case AiState.Idle:
                        {
                            // Idle sets no Apply, so the animation serves only as a 4-second delay
                            // before the first firing pattern.
                            animating = true;
                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.Duration = 4;
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                // State is chosen before animating is cleared, so the next Update
                                // finds a new state and starts its phase.
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Rapid-shot phase: firing rate 1 and bullet size 6 for 2 seconds, re-aiming
                    // at the player's current position on every Apply.
                    case AiState.RapidShot:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(1);
                            mainWeapon.SetBulletSize(6);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.Duration = 2;
                            anim.Apply = delegate(float v)
                            {
                                mainWeapon.Target = screen.PlayerShip.Position;
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Left wave sweeps v from 0 to π over 3 seconds. The aim point sits 10 units
                    // from the boss in the direction given by rotating (0, -10) by π/2 + v.
                    case AiState.ShootingLeftWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.2f);
                            mainWeapon.SetBulletSize(4);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = 0;
                            anim.To = MathHelper.Pi;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                // Rotating (0, -10) by angle a gives (10·sin a, -10·cos a). So v =
                                // 0 aims at (+10, 0), v = π/2 at (0, +10) and v = π at (-10, 0): a
                                // half circle from +X through +Y to -X.
                                float angle = (MathHelper.PiOver2 + v);
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Mirror of the left wave: v runs from π back to 0, so the same half circle is
                    // swept from -X through +Y to +X.
                    case AiState.ShootingRightWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.2f);
                            mainWeapon.SetBulletSize(4);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = MathHelper.Pi;
                            anim.To = 0;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                float angle = (MathHelper.PiOver2 + v);
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                }
            }

            // The weapon is updated on every live frame, whether a phase was just started or one
            // is already running. It uses whatever target, rate and size were last set.
            mainWeapon.Update(time);

            // totalTime drives the sway. It only advances on live frames that get this far.
            totalTime += time;

            // The goal point swings ±240 on X with a 2π-second period and ±16 on Y at half that
            // speed (4π-second period) around desiredLocation.
            float offsetX = (float)Math.Cos(totalTime) * 240;
            float offsetY = (float)Math.Sin(totalTime / 2) * 16;

            Vector2 d = desiredLocation + new Vector2(offsetX, offsetY) - baseSprite.Position;
            if (baseSprite.Position != desiredLocation)
            {
                // 4096 is 64², so this compares the squared distance to the squared step allowed
                // this frame. Within 64 × time the sprite snaps onto the goal. Otherwise it moves
                // 64 units per second toward it, e.g. about 1.02 units at time = 0.016.
                if (d.LengthSquared() <= 4096f * time * time)
                {
                    baseSprite.Position += d;
                }
                else
                {
                    d.Normalize();
                    baseSprite.Position += d * 64f * time;
                }
            }
        }

        /// <summary>
        /// Picks the next pattern, never Idle. Next(4) yields 0–3, 3 is folded into 2, and the
        /// result is shifted by one. So RapidShot comes up with probability 1/2, and each wave with
        /// 1/4.
        /// </summary>
        protected void randomizeState()
        {
            int rnd = screen.Random.Next((int)AiState.NumState);
            if (rnd == 3)
            {
                rnd = 2; // don't actually want the 3rd "random" (aka 4th) option to be chosen here
            }
            state = (AiState)(rnd + 1);
        }
    }

    /// <summary>
    /// Boss that sweeps its QuadSpinnerWeapon through full circles in either direction, and drops
    /// an Air power-up on death.
    /// </summary>
    public class SpreadBossShip : BossShip
    {
        /// <summary>
        /// Only weapon of this boss. It is recoloured with the ship and updated every live frame.
        /// </summary>
        protected QuadSpinnerWeapon mainWeapon;

        /// <summary>
        /// Starts at Idle by default, so the first phase is a 4-second pause. After that,
        /// randomizeState only ever picks a wave state.
        /// </summary>
        private AiState state;

        /// <summary>
        /// This boss has no RapidShot, so NumState is 3 here.
        /// </summary>
        private enum AiState
        {
            Idle,
            ShootingLeftWave,
            ShootingRightWave,
            NumState,
        }

        /// <summary>
        /// Guards against starting a new phase while the current animation is still running.
        /// </summary>
        private bool animating;

        #region Constructor
        public SpreadBossShip(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent, float difficulty)
            : base(screen, content, clockManager, parent, difficulty)
        {
            // The weapon is centred on the ship (zero offset), and its element sets the type of
            // power-up dropped on death.
            mainWeapon = new QuadSpinnerWeapon(screen, content, clockManager, this, difficulty);
            mainWeapon.Offset = Vector2.Zero;
            mainWeapon.PowerUp = PowerUp.PowerUpType.Air;
        }
        #endregion

        /// <summary>
        /// Keeps the hull and weapon tint in step for the hit flash.
        /// </summary>
        public override void SetColor(Color color)
        {
            Sprite.Color = color;

            mainWeapon.SetColor(color);
        }

        /// <summary>
        /// Same frame pipeline as HomingBossShip: hurt fade, bullet hits, death and drop, contact
        /// damage, phase start, weapon update, sway.
        /// </summary>
        public override void Update(float time)
        {
            if (!Alive)
            {
                return;
            }

            // update state
            if (hurtTimer < hurtTime)
            {
                // The red tint is cleared back to OriginalColor once IsHurt reports false.
                hurtTimer += time;
                if (!IsHurt)
                {
                    SetColor(OriginalColor);
                }
            }

            // process bullets
            ParticleManager<Bullet> bullets = screen.PlayerBullets;
            // Grid lookup around the boss's truncated position limits the bullets tested.
            foreach (Bullet bullet in bullets.CellManager.GetNearby((int)Position.X, (int)Position.Y))
            {
                if (bullet.Life > 0 && bullet.ImmuneShip != this)
                {
                    // After health runs out, the scan stops, so later bullets in range are not
                    // consumed.
                    if (!Alive || health <= 0)
                    {
                        break;
                    }

                    if (HitTest(bullet.Position))
                    {
                        // Piercing bullets survive and become immune to this ship. Explosive
                        // bullets add a fireball and die. Every other type dies on impact.
                        if (bullet.Type == Bullet.BulletType.Piercing)
                        {
                            bullet.ImmuneShip = this;
                        }
                        else if (bullet.Type == Bullet.BulletType.Explosive)
                        {
                            screen.CreateFireballExplosion(this, bullet.Position, (int)bullet.Damage);
                            bullet.Life = 0;
                        }
                        else
                        {
                            bullet.Life = 0;
                        }
                        // A fifth of bullet damage is applied, e.g. 5 damage removes 1 health.
                        health -= 0.2f*bullet.Damage;
                        hurtTimer = 0;
                        SetColor(Color.Red);

                        screen.SoundInterface.PlaySoundEffect(@"Sounds\Retro\hit");
                    }
                }
            }

            // On the killing frame, the boss clamps health, reports itself destroyed, explodes and
            // skips everything after the drop.
            if (health <= 0f)
            {
                health = 0;

                screen.BossDestroyed();

                // explode?
                screen.CreateBossExplosionFor(Position);

                // generate power up
                if (mainWeapon.PowerUp.HasValue)
                {
                    // Power-up colour comes from MediumColors at element + 1, while its texture
                    // comes from ElementalButtonTextures at the element index.
                    PowerUp p = screen.PowerUps.CreateParticle();

                    p.Life = 10f;

                    p.Position = this.Position;
                    p.Screen = screen;
                    p.Color = screen.PixelContent.MediumColors[(int)mainWeapon.PowerUp.Value + 1];
                    p.Texture = screen.PixelContent.ElementalTexture;
                    p.UpgradeTexture = screen.PixelContent.ElementalButtonTextures[(int)mainWeapon.PowerUp.Value];
                    p.Type = mainWeapon.PowerUp.Value;
                    p.Gravity = true;
                }

                return;
            }

            // test for collision with player ship
            Vector2 distance = this.Position - screen.PlayerShip.Position;
            float length = distance.Length();
            if (length <= 48f && !screen.PlayerShip.Invincible)
            {
                screen.PlayerShip.TakeDamage(0.5f*difficulty);
            }

            // Mini ships are hit by the same radius and damage, with only Alive checked.
            foreach (int key in screen.PlayerMiniShips.Keys)
            {
                SmallShip ship = screen.PlayerMiniShips[key];

                if (ship.Alive)
                {
                    distance = this.Position - ship.Position;
                    length = distance.Length();
                    if (length <= 48f)
                    {
                        ship.TakeDamage(0.5f*difficulty);
                    }
                }
            }

            // update aim based on the current state
            if (!animating)
            {
                switch (state)
                {
                    case AiState.Idle:
                        {
                            // Pure delay phase with no Apply. It only waits 4 seconds before the
                            // first wave.
                            animating = true;
                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.Duration = 4;
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Fires small bullets (size 2, rate setting 0.1) while the aim turns a full
                    // circle over 3 seconds.
                    case AiState.ShootingLeftWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.1f);
                            mainWeapon.SetBulletSize(2);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = 0;
                            anim.To = MathHelper.Pi * 2;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                // The angle is v itself, so the aim starts along (0, -10), i.e.
                                // -Y. Rotating by a gives (10·sin a, -10·cos a), so at v = π/2 it
                                // points to +X, at π to +Y, and it returns to -Y at 2π.
                                float angle = v;
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Same full circle, swept the opposite way from 2π down to 0.
                    case AiState.ShootingRightWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.1f);
                            mainWeapon.SetBulletSize(2);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = MathHelper.Pi * 2;
                            anim.To = 0;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                float angle = v;
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                randomizeState();
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                }
            }

            // The weapon keeps updating with the last aim and settings, including between phases.
            mainWeapon.Update(time);

            totalTime += time;

            // Sway: ±240 on X with a 2π-second period and ±16 on Y with a 4π-second period around
            // desiredLocation.
            float offsetX = (float)Math.Cos(totalTime) * 240;
            float offsetY = (float)Math.Sin(totalTime / 2) * 16;

            Vector2 d = desiredLocation + new Vector2(offsetX, offsetY) - baseSprite.Position;
            if (baseSprite.Position != desiredLocation)
            {
                // Snaps to the goal when it is within 64 × time (the 4096 = 64² comparison).
                // Otherwise it steps at 64 units per second toward it.
                if (d.LengthSquared() <= 4096f * time * time)
                {
                    baseSprite.Position += d;
                }
                else
                {
                    d.Normalize();
                    baseSprite.Position += d * 64f * time;
                }
            }
        }

        /// <summary>
        /// Next(NumState - 1) is Next(2), giving 0 or 1. Adding one maps it to ShootingLeftWave or
        /// ShootingRightWave with equal chance, so Idle never returns.
        /// </summary>
        protected void randomizeState()
        {
            int rnd = screen.Random.Next((int)AiState.NumState - 1);
            state = (AiState)(rnd + 1);
        }
    }

    /// <summary>
    /// Boss using a TriCannonWeapon that mixes sweeping waves with aimed rapid fire, and drops no
    /// power-up because its weapon's PowerUp is never set.
    /// </summary>
    public class TriBossShip : BossShip
    {
        /// <summary>
        /// The boss's single weapon, recoloured and updated alongside the ship.
        /// </summary>
        protected TriCannonWeapon mainWeapon;

        /// <summary>
        /// Defaults to Idle, so the fight opens with a 4-second pause.
        /// </summary>
        private AiState state;

        /// <summary>
        /// NumState is 4 here. Next(3) + 1 in the Complete callbacks picks among the three firing
        /// states with equal chance.
        /// </summary>
        private enum AiState
        {
            Idle,
            ShootingLeftWave,
            ShootingRightWave,
            RapidShot,
            NumState,
        }

        /// <summary>
        /// Set when a phase starts and cleared in its Complete callback, so phases never overlap.
        /// </summary>
        private bool animating;

        #region Constructor
        public TriBossShip(ParticleShooterScreen screen, ParticleShooterContent content, ClockManager clockManager, ShipComponent parent, float difficulty)
            : base(screen, content, clockManager, parent, difficulty)
        {
            // Unlike the other bosses, no PowerUp element is assigned to this weapon.
            mainWeapon = new TriCannonWeapon(screen, content, clockManager, this, difficulty);
            mainWeapon.Offset = Vector2.Zero;
        }
        #endregion

        /// <summary>
        /// Recolours hull and weapon as one for the hit flash.
        /// </summary>
        public override void SetColor(Color color)
        {
            Sprite.Color = color;

            mainWeapon.SetColor(color);
        }

        /// <summary>
        /// Same frame order as the other bosses, but with no power-up drop and the next-state
        /// choice written inline in each Complete callback.
        /// </summary>
        public override void Update(float time)
        {
            if (!Alive)
            {
                return;
            }

            // update state
            if (hurtTimer < hurtTime)
            {
                // hurtTimer counts up after a hit. When IsHurt becomes false, the sprite returns
                // to OriginalColor.
                hurtTimer += time;
                if (!IsHurt)
                {
                    SetColor(OriginalColor);
                }
            }

            // process bullets
            ParticleManager<Bullet> bullets = screen.PlayerBullets;
            // Only bullets in grid cells near the boss are examined.
            foreach (Bullet bullet in bullets.CellManager.GetNearby((int)Position.X, (int)Position.Y))
            {
                if (bullet.Life > 0 && bullet.ImmuneShip != this)
                {
                    // Ends the scan once the boss is at zero health, leaving remaining bullets
                    // untouched.
                    if (!Alive || health <= 0)
                    {
                        break;
                    }

                    if (HitTest(bullet.Position))
                    {
                        // A piercing bullet passes on and is made immune to this ship. An
                        // explosive one spawns a fireball and dies. Others die.
                        if (bullet.Type == Bullet.BulletType.Piercing)
                        {
                            bullet.ImmuneShip = this;
                        }
                        else if (bullet.Type == Bullet.BulletType.Explosive)
                        {
                            screen.CreateFireballExplosion(this, bullet.Position, (int)bullet.Damage);
                            bullet.Life = 0;
                        }
                        else
                        {
                            bullet.Life = 0;
                        }
                        // Health drops by 0.2 × bullet damage, e.g. 20 damage costs 4 health.
                        health -= 0.2f*bullet.Damage;
                        hurtTimer = 0;
                        SetColor(Color.Red);

                        screen.SoundInterface.PlaySoundEffect(@"Sounds\Retro\hit");
                    }
                }
            }

            // On the killing frame, health is clamped, the screen is told, an explosion is
            // spawned, and the rest of Update is skipped. There is no drop here.
            if (health <= 0f)
            {
                health = 0;

                screen.BossDestroyed();

                // explode?
                screen.CreateBossExplosionFor(Position);

                return;
            }

            // test for collision with player ship
            Vector2 distance = this.Position - screen.PlayerShip.Position;
            float length = distance.Length();
            if (length <= 48f && !screen.PlayerShip.Invincible)
            {
                screen.PlayerShip.TakeDamage(0.5f*difficulty);
            }

            // Live mini ships in range take the same per-frame damage, with no invincibility
            // check.
            foreach (int key in screen.PlayerMiniShips.Keys)
            {
                SmallShip ship = screen.PlayerMiniShips[key];

                if (ship.Alive)
                {
                    distance = this.Position - ship.Position;
                    length = distance.Length();
                    if (length <= 48f)
                    {
                        ship.TakeDamage(0.5f*difficulty);
                    }
                }
            }

            // update aim based on the current state
            if (!animating)
            {
                switch (state)
                {
                    case AiState.Idle:
                        {
                            animating = true;
                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.Duration = 4;
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                // Next(3) gives 0–2. Adding one yields ShootingLeftWave,
                                // ShootingRightWave or RapidShot, each with probability 1/3, never
                                // Idle.
                                state = (AiState)(screen.Random.Next((int)AiState.NumState - 1) + 1);
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // A gentler rapid shot than HomingBossShip: firing rate setting 0.5 and bullet
                    // size 4, tracking the player's position on each Apply for 2 seconds.
                    case AiState.RapidShot:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.5f);
                            mainWeapon.SetBulletSize(4);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.Duration = 2;
                            anim.Apply = delegate(float v)
                            {
                                mainWeapon.Target = screen.PlayerShip.Position;
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                state = (AiState)(screen.Random.Next((int)AiState.NumState - 1) + 1);
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // Half-circle sweep with v from 0 to π over 3 seconds, using size-2 bullets at
                    // rate setting 0.2.
                    case AiState.ShootingLeftWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.2f);
                            mainWeapon.SetBulletSize(2);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = 0;
                            anim.To = MathHelper.Pi;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                // With a = π/2 + v, the aim offset (10·sin a, -10·cos a) runs from
                                // (+10, 0) through (0, +10) to (-10, 0).
                                float angle = (MathHelper.PiOver2 + v);
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                state = (AiState)(screen.Random.Next((int)AiState.NumState - 1) + 1);
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                    // The reverse half circle, from -X through +Y back to +X.
                    case AiState.ShootingRightWave:
                        {
                            animating = true;

                            mainWeapon.SetFiringRate(0.2f);
                            mainWeapon.SetBulletSize(2);

                            FloatFromToAnimation anim = new FloatFromToAnimation(clockManager);
                            anim.From = MathHelper.Pi;
                            anim.To = 0;
                            anim.Duration = 3;
                            anim.Apply = delegate(float v)
                            {
                                float angle = (MathHelper.PiOver2 + v);
                                Matrix mat = Matrix.CreateRotationZ(angle);
                                mainWeapon.Target = this.Position + Vector2.Transform(new Vector2(0, -10f), mat);
                            };
                            anim.Complete += delegate(object s, EventArgs e)
                            {
                                state = (AiState)(screen.Random.Next((int)AiState.NumState - 1) + 1);
                                animating = false;
                            };
                            anim.Start();
                        }
                        break;
                }
            }

            // The weapon updates every live frame using the most recent target and settings.
            mainWeapon.Update(time);

            totalTime += time;

            // Horizontal sway of ±240 (2π-second period) and vertical bob of ±16 (4π-second
            // period) around desiredLocation.
            float offsetX = (float)Math.Cos(totalTime) * 240;
            float offsetY = (float)Math.Sin(totalTime / 2) * 16;

            Vector2 d = desiredLocation + new Vector2(offsetX, offsetY) - baseSprite.Position;
            if (baseSprite.Position != desiredLocation)
            {
                // If the goal is within one frame's travel (64 × time, compared squared against
                // 4096 × time²), the sprite lands on it. Otherwise it moves 64 units per second
                // along the normalized direction.
                if (d.LengthSquared() <= 4096f * time * time)
                {
                    baseSprite.Position += d;
                }
                else
                {
                    d.Normalize();
                    baseSprite.Position += d * 64f * time;
                }
            }
        }
    }
}
