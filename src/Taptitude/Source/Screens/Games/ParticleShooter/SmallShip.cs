/*
 * Shared ship logic for the player, its mini ships and enemies; isPlayer flips direction, targets
 * and bullet pools. Health is stored raw and exposed as a 0–1 fraction, and ammo is a 0–1
 * fraction. Each Update does the following in order. It emits thruster exhaust. It fires a volley
 * when a shot was requested and the reload has elapsed; otherwise the player pulls in shards,
 * power-ups and mines. It then advances timers, resolves bullet hits and ramming, regenerates or
 * drains ammo, and marks the ship dead at zero health. Per-frame flags set by AbsorbBit tell
 * Update whether to rebuild the hull or play the heal sound.
 */
using System;
using System.Linq;
using XNAEngine;
using XNAEngine.PixelArt;
using XnaEngine.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Screens;
using MiveNix.Graphics;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class SmallShip : ShipComponent
    {
        /// <summary>
        /// Ammo fraction spent per offense point per volley. Offense 5 with no power-up costs .0125
        /// per volley, about 80 volleys from full.
        /// </summary>
        protected const float ammoPerShot = 0.0025f;

        public bool Alive = true;
        /// <summary>
        /// Normalized view of health: with MaxHealth 4, a raw health of 2 reads .5, and setting .25
        /// stores 1.
        /// </summary>
        public float Health
        {
            get { return health / MaxHealth; }
            set
            {
                health = (value * MaxHealth);
            }
        }
        public float MaxHealth = 1f;
        protected float health = 1f;
        public float DamageMultiplier = 1f;
        public float AssimilationRate = .5f;
        public float AbsorbtionStrength = 1f;
        public float AbsorbtionRadius = 1f;
        /// <summary>
        /// Subtracts raw health with no invincibility check. The enemy ramming code in Update tests
        /// Invincible itself before calling this; OnDamageTaken is the guarded path.
        /// </summary>
        public void TakeDamage(float damage)
        {
            health -= damage;
        }

        /// <summary>
        /// Ammo runs from 0 to 1 and is spent per volley. Passive regeneration in Update only
        /// applies while it is below 1.
        /// </summary>
        protected float ammo = 1f;
        public float Ammo
        {
            get { return ammo; }
        }
        protected float passiveAmmoRegen = .01f;
        public float AmmoRegen = 1f;
        public float HealthRegen = 1f;
        /// <summary>
        /// Null means plain shots. Assigning a power-up through the property refills ammo to 1.
        /// While a power-up is held, ammo drains instead of regenerating, and the power-up is
        /// dropped once ammo can no longer pay for a volley.
        /// </summary>
        protected PowerUp.PowerUpType? powerUp = null;
        public PowerUp.PowerUpType? PowerUp
        {
            get { return powerUp; }
            set 
            { 
                powerUp = value;
                if (value != null)
                {
                    ammo = 1f;
                    if (isPlayer)
                        screen.SoundInterface.PlaySoundEffect("Sounds\\powerup");
                }
            }
        }
        protected bool isPlayer;
        protected int bulletSizeModifier;
        protected PixelSpaceship ship;
        public PixelSpaceship Ship
        {
            get { return ship; }
        }
        /// <summary>
        /// A shot request consumed by the next Update. The Position setter raises it, so a ship
        /// that is moved every frame keeps requesting shots.
        /// </summary>
        protected bool shouldFire;
        public bool Firing
        {
            get { return shouldFire; }
        }

        public override Vector2 Position
        {
            get
            {
                return baseSprite.Position;
            }
            set
            {
                baseSprite.Position = value;
                // Any move counts as a fire request. The constructor writes baseSprite.Position
                // directly, so initial placement does not request one.
                shouldFire = true;
            }
        }
        /// <summary>
        /// Set from outside. On the next unloaded Update, the pending delay is replaced with the
        /// short reloadTime.
        /// </summary>
        public bool NewPress = false;
        /// <summary>
        /// Delay before the next shot is loaded. loaded starts false, so even the first shot waits
        /// .3 s.
        /// </summary>
        protected float waitTime = .3f;
        protected float reloadTimer;
        protected float reloadTime = .1f;
        protected bool loaded;

        protected float rapidFireTime = .3f;

        /// <summary>
        /// invincibilityTimer counts down each Update; Respawn sets it to 5 s.
        /// </summary>
        public bool Invincible
        {
            get { return invincibilityTimer > 0f; }
        }
        /// <summary>
        /// hurtTimer starts equal to hurtTime, so a new ship is not hurt. Resetting it to 0 tints
        /// the sprite for .2 s.
        /// </summary>
        public bool IsHurt
        {
            get { return hurtTimer < hurtTime; }
        }
        protected float invincibilityTimer;
        protected float hurtTimer = .2f;
        protected float hurtTime = .2f;

        /// <summary>
        /// Results of this frame's shard absorption. They are cleared before each player absorption
        /// pass and decide between the mutation and heal sounds.
        /// </summary>
        protected bool healed = false;
        protected bool ammoed = false;
        protected bool changed = false;
        protected float exhaustTimer;

        public SmallShip(ParticleShooterScreen screen, ParticleShooterContent content, PixelSpaceship ship, Vector2 initPosition, bool isPlayer)
            : base(screen, content, null, null)
        {
            this.ship = ship;
            baseSprite.Position = initPosition;
            baseSprite.Frame = new Frame(ship.Texture);

            this.isPlayer = isPlayer;
            if (isPlayer)
            {
                // The player hull is turned half a turn, which is why Y offsets are negated for
                // the player throughout Update.
                baseSprite.Rotation = MathHelper.Pi;
            }
        }

        public int Offense
        {
            get
            {
                return calculateOffense();
            }
        }
        /// <summary>
        /// Each weapon adds its width in quarters, with a minimum of 1. Widths 4, 12 and 2 give 1 +
        /// 3 + 1 = 5. The result scales the ammo cost per volley.
        /// </summary>
        protected int calculateOffense()
        {
            int offense = 0;
            for (int i = 0; i < ship.Weapons.Count; i++)
            {
                offense += Math.Max(1, ship.Weapons[i].Location.Width / 4);
            }
            return offense;
        }

        public override void Update(float time)
        {
            // Exhaust time accumulates twice as fast in hyperspace. The loop emits one burst per
            // .1 s accumulated, so a .25 s frame emits two bursts and carries .05 over.
            exhaustTimer += time;
            if (screen.InHyperspace)
                exhaustTimer += time;
            while (exhaustTimer > .1)
            {
                for (int i = 0; i < ship.Thrusters.Count; i++)
                {
                    // One red particle per 4 pixels of thruster width, placed at the thruster's Y
                    // and drifting toward +Y. Thrusters farther from center X get a more negative
                    // AlphaRate; outside hyperspace, center X 10 gives -.12.
                    for (int partX = 0; partX < ship.Thrusters[i].Location.Width; partX += 4)
                    {
                        Particle particle = screen.Particles.CreateParticle();
                        Rectangle loc = ship.Thrusters[i].Location;
                        particle.Position = Position + new Vector2(loc.Left + partX + 2, loc.Y * (isPlayer ? -1f : 1f));
                        particle.Velocity = new Vector2(0f, (screen.InHyperspace ? 128 : 64));
                        particle.Color = Color.Red;
                        particle.Texture = screen.PixelScreen.Texture;
                        particle.Alpha = screen.InHyperspace ? .5f : .1f;
                        if (screen.InHyperspace)
                            particle.AlphaRate = -.5f - .01f * Math.Abs(loc.Center.X);
                        else
                            particle.AlphaRate = -.1f - .002f * Math.Abs(loc.Center.X);
                        particle.Life = 1f;
                        particle.Scale = .25f;
                    }
                }
                exhaustTimer -= .1f;
            }

            // The request is cleared even when no shot is loaded, so it is dropped rather than
            // queued. The else branch runs on frames with no request or in hyperspace, and that is
            // where the player pulls in shards, distant power-ups and mines.
            if (shouldFire && !screen.InHyperspace)
            {
                shouldFire = false;

                if (loaded)
                {
                    NewPress = false;
                    int numberBullets = ship.Weapons.Count;
                    if (PowerUp != null)
                    {
                        // create cannon fields
                        if (PowerUp.Value == Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Darkness)
                        {
                            // Darkness places a field 32 units ahead of the ship and affects
                            // opposing bullets within 128 of it. Each such bullet is turned
                            // through TurnToFace with a Pi/32 step. Its speed is then reset to its
                            // own side's base speed (200 for enemy bullets, 400 for player
                            // bullets) along the new rotation.
                            screen.CreateDarknessShield(Position, isPlayer);
                            Vector2 fieldPos = Position + new Vector2(0f, (isPlayer ? -32 : 32));
                            ParticleManager<Bullet> bullets = (isPlayer ? screen.EnemyBullets : screen.PlayerBullets);
                            foreach (Bullet p in bullets.CellManager.GetNearby((int)Position.X, (int)Position.Y))
                            {
                                if (p.Life > 0f)
                                {
                                    Vector2 diff = p.Position - fieldPos;
                                    if (diff.LengthSquared() <= 128 * 128)
                                    {
                                        // deflect
                                        p.Rotation = XNAEngine.MathUtils.TurnToFace(fieldPos, p.Position, p.Rotation, MathHelper.Pi / 32f);
                                        Matrix rot = Matrix.CreateRotationZ(p.Rotation);
                                        p.Velocity = Vector2.Transform(new Vector2(0f, (isPlayer ? -200 : -400)), rot);
                                    }
                                }
                            }
                        }
                    }
                    // The cost is doubled for every power-up except Light, then scaled by offense.
                    // Fire with offense 5 costs .025 per volley, 40 volleys from full.
                    float power = ammoPerShot;
                    if (PowerUp != null)
                    {
                        if (PowerUp.Value != Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Light)
                            power *= 2;
                    }
                    power *= calculateOffense();
                    // If a power-up cannot pay, it is dropped and ammo is refilled to 1. The check
                    // below then normally passes, and this volley fires as plain shots. Without a
                    // power-up, the ship stays loaded until ammo regenerates.
                    if (ammo < power)
                    {
                        // deactivate power up
                        if (PowerUp != null)
                        {
                            PowerUp = null;
                            ammo = 1f;
                        }
                    }
                    if(ammo >= power)
                    {
                        ammo -= power;
                        ParticleManager<Bullet> bullets = (isPlayer ? screen.PlayerBullets : screen.EnemyBullets);
                        // One bullet per weapon, taken from the pool for this ship's side.
                        Bullet[] grabbedBullets = bullets.CreateParticles(numberBullets);

                        for (int i = 0; i < numberBullets; i++)
                        {
                            Rectangle weaponLoc = ship.Weapons[i].Location;
                            Bullet b = grabbedBullets[i];
                            b.EnemyBullet = !isPlayer;
                            // The weapon center in quarter units, with Y negated for the player;
                            // the Air case reads it.
                            b.CannonPosition = new Vector2(weaponLoc.Center.X / 4f, (weaponLoc.Center.Y / 4f) * (isPlayer ? -1f : 1f));
                            // Base speed before rotation: 400 upward for the player, 200 for
                            // enemies, pointed downward by the half-turn rotation applied below.
                            // Light multiplies it by 1.5.
                            b.Velocity = new Vector2(0f, (isPlayer ? -400 : -200));
                            if (PowerUp != null)
                            {
                                if (PowerUp.Value == Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Light)
                                    b.Velocity *= 1.5f;
                            }
                            // Size is quarter width plus bulletSizeModifier, and a negative result
                            // becomes 1. Damage is size times DamageMultiplier, halved for
                            // enemies. At size 3 and multiplier 1, that is 3 from the player and
                            // 1.5 from an enemy.
                            b.Size = (ship.Weapons[i].Location.Width / 4) + bulletSizeModifier;
                            if (b.Size < 0)
                                b.Size = 1;
                            b.Damage = b.Size * DamageMultiplier * (isPlayer ? 1f : .5f);
                            b.Life = 5f;
                            if (!isPlayer)
                                b.Rotation = MathHelper.Pi;
                            b.InitialRotation = b.Rotation;

                            if (PowerUp != null)
                            {
                                // Air aims each bullet along its cannon offset shifted 16 units in
                                // the facing direction, but leaves the rotation alone when that
                                // angle is within .0001 of Pi. Nature runs once per bullet, so a
                                // four-weapon ship creates four poison clouds per volley.
                                switch (PowerUp.Value)
                                {
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Air:
                                        Vector2 diff = new Vector2(b.CannonPosition.X, 16 * (isPlayer ? -1 : 1) + b.CannonPosition.Y);
                                        float diffAngle = MathUtils.GetAngle(diff);
                                        if (Math.Abs(diffAngle - MathHelper.Pi) > .0001)
                                            b.Rotation = diffAngle;
                                        break;
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Earth:
                                        b.Type = Bullet.BulletType.Piercing;
                                        break;
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Fire:
                                        b.Type = Bullet.BulletType.Explosive;
                                        break;
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Nature:
                                        screen.CreatePoisonCloud(Position, isPlayer);
                                        break;
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Spirit:
                                        b.Type = Bullet.BulletType.Homing;
                                        break;
                                    case Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Water:
                                        b.Type = Bullet.BulletType.Wave;
                                        break;
                                }
                                b.Color = screen.PixelContent.MediumColors[(int)PowerUp.Value + 1];
                            }

                            // Rotation is applied last, so Air's angle and the enemy half turn
                            // both steer the velocity.
                            Matrix rotation = Matrix.CreateRotationZ(b.Rotation);
                            b.Velocity = Vector2.Transform(b.Velocity, rotation);
                            
                            b.Screen = screen;
                            b.Texture = content.BulletTexture;
                            b.TextureOrigin = new Vector2(32, 28);
                            // Sizes 0–1, 2–3 and 4–5 pick successive bullet frames. 6, 7 and
                            // anything larger use the last frame.
                            switch (b.Size)
                            {
                                case 0:
                                case 1:
                                    b.TextureRectangle = new Rectangle(64, 0, 64 - 4, 64);
                                    break;
                                case 2:
                                case 3:
                                    b.TextureRectangle = new Rectangle(64, 64, 64 - 4, 64);
                                    break;
                                case 4:
                                case 5:
                                    b.TextureRectangle = new Rectangle(128, 64, 64 - 4, 64);
                                    break;
                                case 7:
                                default:
                                    b.TextureRectangle = new Rectangle(128, 128, 64 - 4, 64);
                                    break;
                            }

                            // Spawned at the weapon's horizontal center on its Y edge, mirrored
                            // for the player.
                            b.Position = Position + new Vector2(weaponLoc.Left + weaponLoc.Width / 2, weaponLoc.Y * (isPlayer ? -1f : 1f));
                            b.SpeedFalloff = 1f;
                        }

                        screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\laser");
                        loaded = false;

                        // Enemies add a random extra of up to one rapidFireTime. At 2.4 s, they
                        // fire every 2.4 to 4.8 s.
                        waitTime = rapidFireTime;
                        if (!isPlayer)
                            waitTime += (float)screen.Random.NextDouble() * rapidFireTime;
                    }
                }
            }
            else
            {
                if (isPlayer)
                {
                    changed = false;
                    healed = false;
                    ammoed = false;

                    // Shards within 24 are absorbed. Within 256 × AbsorbtionRadius, they are
                    // pulled with a strength that falls linearly from 1 at the ship to 0 at the
                    // edge. At radius 1 and distance 192, str is .25, so the velocity becomes .75
                    // of its own plus 16 × AbsorbtionStrength toward the ship, damped by
                    // SpeedFalloff .8.
                    int bits = 0;
                    screen.ShipPieces.Run(p => 
                    {
                        if (p.Life <= 0f)
                            return;

                        // suck shards
                        Vector2 diff = Position - p.Position;
                        float dist = diff.Length();
                        if (dist <= 24)
                        {
                            bits++;
                            OnBitCollected(p);
                        }
                        else if (dist <= 256 * AbsorbtionRadius)
                        {
                            float str = (256 * AbsorbtionRadius - diff.Length()) / (256 * AbsorbtionRadius);
                            diff.Normalize();
                            p.Velocity = p.Velocity * (1 - str) + (64f) * diff * AbsorbtionStrength * str;
                            p.SpeedFalloff = .8f;
                        }
                    });
                    // All shards absorbed this frame are reported as a single count.
                    if (bits > 0)
                        screen.OnBitsCollected(bits);
                    // suck power ups
                    foreach (PowerUp p in screen.PowerUps.CellManager.GetNearby((int)Position.X, (int)Position.Y))
                    {
                        if (p.Life <= 0f)
                            continue;

                        Vector2 diff = Position - p.Position;
                        float dist = diff.Length();
                        if (dist <= 32)
                        {
                            CollectPowerUp(p);
                        }
                        else if (dist <= 256 * AbsorbtionRadius)
                        {
                            float str = (256 * AbsorbtionRadius - diff.Length()) / (256 * AbsorbtionRadius);
                            diff.Normalize();
                            p.Velocity = p.Velocity * (1 - str) + (64f) * diff * AbsorbtionStrength * str;
                            p.SpeedFalloff = .8f;
                        }
                    }

                    // A hull change takes priority over the heal sound. Rebuild regenerates the
                    // texture from the evolved seed.
                    if (changed)
                    {
                        Rebuild();
                        screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\mutation");
                    }
                    else if (healed || ammoed)
                    {
                        screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\heal");
                    }

                    // Live mines get the same pull but are never collected here.
                    foreach (Mine m in screen.Mines)
                    {
                        if (m.Alive)
                        {
                            Vector2 diff = Position - m.Position;
                            float dist = diff.Length();
                            if (dist <= 256 * AbsorbtionRadius)
                            {
                                float str = (256 * AbsorbtionRadius - diff.Length()) / (256 * AbsorbtionRadius);
                                diff.Normalize();
                                m.Velocity = m.Velocity * (1 - str) + (64f) * diff * AbsorbtionStrength * str;
                                m.SpeedFalloff = .8f;
                            }
                        }
                    }
                }
            }

            if (!loaded)
            {
                // A fresh press swaps the pending delay for the short reloadTime, so pressing
                // again fires sooner than the rapid-fire delay.
                if (NewPress)
                {
                    waitTime = reloadTime;
                    NewPress = false;
                }
                reloadTimer += time;

                // Light doubles reload speed by advancing the timer twice per frame.
                if (PowerUp != null)
                {
                    if (PowerUp.Value == Source.Screens.Games.ParticleShooter.PowerUp.PowerUpType.Light)
                        reloadTimer += time;
                }

                // The timer restarts from zero, and any overshoot is discarded.
                if (reloadTimer >= waitTime)
                {
                    reloadTimer = 0f;
                    loaded = true;
                }
            }

            // The timer can dip slightly below zero, which Invincible reads as false.
            if (Invincible)
            {
                invincibilityTimer -= time;
            }

            // When the hurt or pickup tint expires, the sprite returns to white.
            if (hurtTimer < hurtTime)
            {
                hurtTimer += time;
                if (!IsHurt)
                    Sprite.Color = Color.White;
            }

            // Runs every frame, so the player collects touching power-ups even on firing frames,
            // when the absorption block above was skipped.
            if (isPlayer)
            {
                foreach (PowerUp p in screen.PowerUps.CellManager.GetNearby((int)Position.X, (int)Position.Y))
                {
                    if (p.Life <= 0f)
                        continue;

                    Vector2 diff = Position - p.Position;
                    float dist = diff.Length();
                    if (dist <= 32)
                    {
                        CollectPowerUp(p);
                    }
                }
            }

            // Only opposing bullets in nearby cells are tested, and the scan stops once the ship
            // is dead.
            ParticleManager<Bullet> bulletManager = (isPlayer ? screen.EnemyBullets : screen.PlayerBullets);
            foreach (Bullet b in bulletManager.CellManager.GetNearby((int)Position.X, (int)Position.Y))
            {
                if (b.Life <= 0f || b.ImmuneShip == this)
                    continue;

                if (!Alive || health <= 0)
                    break;

                Vector2 diff = Position - b.Position;
                float dist = diff.Length();
                // The hit radius grows with bullet size: size 3 hits within 22. Piercing bullets
                // mark this ship immune, so they hit it once and keep flying. Explosive bullets
                // spawn a fireball with truncated damage and are spent, as are plain bullets. The
                // ship takes a fifth of the bullet's damage through OnDamageTaken, so
                // invincibility applies.
                if (dist <= 16 + b.Size * 2)
                {
                    if (b.Type == Bullet.BulletType.Piercing)
                        b.ImmuneShip = this;
                    else if (b.Type == Bullet.BulletType.Explosive)
                    {
                        screen.CreateFireballExplosion(this, b.Position, (int)b.Damage);
                        b.Life = 0f;
                    }
                    else
                        b.Life = 0f;
                    OnDamageTaken(.2f * b.Damage);
                }
            }

            if (isPlayer)
            {
                // Ramming: the player damages every live enemy within 48 by DamageMultiplier on
                // each frame of contact, not scaled by frame time.
                foreach (SmallShip other in screen.Enemies)
                {
                    if (!other.Alive)
                        continue;
                    Vector2 diff = Position - other.Position;
                    float dist = diff.Length();
                    if (dist <= 48)
                    {
                        other.TakeDamage(1f * DamageMultiplier);
                    }
                }
            }
            else
            {
                // Enemies ram the player and its live mini ships within 48 for half their
                // DamageMultiplier per frame, skipping invincible targets.
                Vector2 diff = Position - screen.PlayerShip.Position;
                float dist = diff.Length();
                if (dist <= 48 && !screen.PlayerShip.Invincible)
                {
                    screen.PlayerShip.TakeDamage(.5f * DamageMultiplier);
                }
                foreach (int key in screen.PlayerMiniShips.Keys)
                {
                    SmallShip other = screen.PlayerMiniShips[key];
                    if (other.Alive)
                    {
                        diff = Position - other.Position;
                        dist = diff.Length();
                        if (dist <= 48 && !other.Invincible)
                        {
                            other.TakeDamage(.5f * DamageMultiplier);
                        }
                    }
                }
            }

            // Without a power-up, ammo regenerates at .01 × AmmoRegen per second; with one, it
            // drains at .01 per second. The guard only checks for below 1, so ammo can end
            // slightly above 1.
            if (ammo < 1)
            {
                ammo += passiveAmmoRegen * time * (PowerUp == null ? AmmoRegen : -1);
            }
            // Health is clamped so the normalized Health reads 0. The explosion is built from this
            // ship's hull.
            if (health <= 0)
            {
                health = 0;
                Alive = false;
                screen.CreateExplosionFor(Position, ship, isPlayer);
            }
        }
        /// <summary>
        /// Overridable hook; the base version applies a shard at full strength.
        /// </summary>
        public virtual void OnBitCollected(ShipPiece p)
        {
            AbsorbBit(p, 1f);
        }
        /// <summary>
        /// Kills the shard. Scaled by perc, it adds .001 × HealthRegen raw health and .001 ammo
        /// (times AmmoRegen only when no power-up is held), setting healed or ammoed. A seeded
        /// shard is added to the recent-enemies list if no entry equals it under ==; the list is
        /// capped at 20 by dropping the oldest, and storage is marked dirty. Normal-class hulls may
        /// also evolve toward that seed at .4 × AssimilationRate (.2 by default), setting changed
        /// so Update rebuilds.
        /// </summary>
        public virtual void AbsorbBit(ShipPiece p, float perc)
        {
            p.Life = 0f;
            // regen life, power, etc.
            if (Health < 1f)
            {
                health += .001f * HealthRegen * perc;
                healed = true;
            }
            if (ammo < 1f)
            {
                ammo += .001f * perc * (PowerUp == null ? AmmoRegen : 1f);
                ammoed = true;
            }

            // absorb parts if needed
            if (p.Seed != null)
            {
                bool alreadyCollected = false;
                foreach (SpaceshipSeed seed in screen.Storage.RecentEnemies)
                {
                    if (seed == p.Seed)
                    {
                        alreadyCollected = true;
                    }
                }
                if (!alreadyCollected)
                {
                    screen.Storage.RecentEnemies.Add(p.Seed);
                    if (screen.Storage.RecentEnemies.Count > 20)
                        screen.Storage.RecentEnemies.RemoveAt(0);
                    screen.Storage.IsDirty = true;
                }

                if (ship.Seed.Class == SpaceshipSeed.SeedClass.Normal && AssimilationRate > 0f && SpaceshipSeedHelper.EvolveSeed(ship.Seed, p.Seed, .4f * AssimilationRate))
                {
                    changed = true;
                }
            }
        }
        /// <summary>
        /// An invincible ship loses no health and gets no tint, but the hit sound still plays.
        /// </summary>
        protected virtual void OnDamageTaken(float damage)
        {
            if (!Invincible)
            {
                health -= damage;

                hurtTimer = 0f;
                Sprite.Color = Color.Red;
            }

            screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\hit");
        }
        /// <summary>
        /// Reuses the hurt timer to flash the power-up's color. The power-up itself is handed to
        /// screen.PowerUpCollected rather than set here.
        /// </summary>
        private void CollectPowerUp(PowerUp p)
        {
            p.Life = 0f;
            int powerUpType = (int)p.Type;
            hurtTimer = 0f;
            Sprite.Color = screen.PixelContent.MediumColors[powerUpType + 1];
            screen.PowerUpCollected(powerUpType, 1);
        }
        /// <summary>
        /// Pixel-level test against the hull at its current sprite position.
        /// </summary>
        public bool HitTest(Vector2 position)
        {
            return PixelArt.PixelShip.CollisionHelper.IsShipHitByBullet(ship, baseSprite.Position, position, isPlayer);
        }
        /// <summary>
        /// Must follow any change to the ship or its seed, so the sprite shows the new texture.
        /// </summary>
        public void Rebuild()
        {
            ship.Rebuild();
            baseSprite.Frame = new Frame(ship.Texture);
        }
        public void SetShip(PixelSpaceship ship)
        {
            this.ship = ship;
            Rebuild();
        }

        public virtual void Respawn()
        {
            // Restores full raw health and grants 5 s of invincibility; ammo, power-up and other
            // timers are left as they are.
            health = MaxHealth;
            Alive = true;
            invincibilityTimer = 5f;
        }
    }
}
