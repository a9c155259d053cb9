/*
 * Base class for every shooter entity: it holds a sprite, team, eight-way facing, raw life and
 * shield exposed as fractions, and an optional AI. Each Update ticks the rapid-fire timer, runs
 * the AI (whose Move and Aim set the target heading and speed), fades the hurt tint, turns toward
 * the heading, checks for blocking mobs and collectables through the screen's SpatialIndex, and
 * moves within bounds. Speed is cleared after every step, so a mob moves only in updates where
 * Move was called. Damage flows from TakeDamage(Bullet) through shield, then life, to OnKilled.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveNix.Core;
using MiveNix.Graphics;
using MiveNix.Input;
using XNAEngine;
using Taptitude.Screens;
using Taptitude.Source.Screens.Games.Shooter.AI;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public abstract class Mobile
    {
        public enum MobileDirection
        {
            North,
            NorthWest,
            NorthEast,
            West,
            East,
            SouthWest,
            SouthEast,
            South,
        }

        public enum MobileTeam
        {
            Player,
            Enemy,
            Loot,
            OtherEnemy,
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Reach passed to the spatial index for collision checks, doubled in Update.
        /// </summary>
        protected static float MaxRadius = 32;
        public string Name = "";

        /// <summary>
        /// Defaults that subclasses such as Body overwrite when they recompute stats.
        /// </summary>
        protected float turnRate = MathHelper.Pi / 16;
        protected float moveSpeed = 100;
        private Vector2 velocity = Vector2.Zero;
        protected float radius = 16;

        protected float rapidFireDuration = 3;
        protected float hurtRecovery = 1;

        protected float maxLife = 3;
        protected float maxShield = 3;

        FrameSprite sprite = new FrameSprite();
        public FrameSprite Sprite
        {
            get { return sprite; }
        }

        private IMobAI ai;
        public IMobAI AI
        {
            get { return ai; }
            set { ai = value; }
        }

        protected Mobile parent;
        public Mobile Parent
        {
            get { return parent; }
        }

        protected bool boss = false;
        public bool IsBoss
        {
            get { return boss; }
        }

        protected Vector2 damageVector = Vector2.Zero;
        public Vector2 DamageVector
        {
            get { return damageVector; }
        }

        /// <summary>
        /// Setting RapidFire true restarts a countdown of rapidFireDuration seconds (3), which
        /// Update decrements; RapidFire reads true while time remains.
        /// </summary>
        protected float rapidFireTime = 0.0f;
        public bool RapidFire
        {
            get { return rapidFireTime > 0; }
            set
            {
                if (value)
                {
                    rapidFireTime = rapidFireDuration;
                }
                else
                {
                    rapidFireTime = 0;
                }
            }
        }

        /// <summary>
        /// Starts on Enemy. The setter calls the OnSetTeam hook, while Update compares this field
        /// directly.
        /// </summary>
        MobileTeam team = MobileTeam.Enemy;
        public virtual MobileTeam Team
        {
            get { return team; }
            set 
            { 
                team = value;
                OnSetTeam();
            }
        }

        protected virtual void OnSetTeam()
        {
        }

        MobileDirection direction = MobileDirection.South;
        public MobileDirection Direction
        {
            get { return direction; }
            set 
            {
                // The setters write the rotation and direction fields rather than the other
                // property, so Direction and Rotation never call each other.
                direction = value;
                switch (direction)
                {
                    case MobileDirection.East:
                        rotation = MathUtils.GetAngle(new Vector2(1, 0));
                        break;
                    case MobileDirection.North:
                        rotation = MathUtils.GetAngle(new Vector2(0, -1));
                        break;
                    case MobileDirection.NorthEast:
                        rotation = MathUtils.GetAngle(new Vector2(1, -1));
                        break;
                    case MobileDirection.NorthWest:
                        rotation = MathUtils.GetAngle(new Vector2(-1, -1));
                        break;
                    case MobileDirection.South:
                        rotation = MathUtils.GetAngle(new Vector2(0, 1));
                        break;
                    case MobileDirection.SouthEast:
                        rotation = MathUtils.GetAngle(new Vector2(1, 1));
                        break;
                    case MobileDirection.SouthWest:
                        rotation = MathUtils.GetAngle(new Vector2(-1, 1));
                        break;
                    case MobileDirection.West:
                        rotation = MathUtils.GetAngle(new Vector2(-1, 0));
                        break;
                }
                UpdateSprite();
            }
        }

        float rotation = 0;
        public float Rotation
        {
            get { return rotation; }
            set 
            {
                // The facing is derived through AngleToDirection, then the sprite is refreshed.
                rotation = value;
                direction = AngleToDirection(rotation);
                UpdateSprite();
            }
        }

        public float MaximumLife
        {
            get { return maxLife; }
            // Keeps the current health fraction: with life 2 of 3, raising the maximum to 10 gives
            // life about 6.67. maxLife must be nonzero beforehand, since Life divides by it.
            set 
            { 
                float cur = Life;
                maxLife = value;
                life = cur * maxLife;
            }
        }

        public bool Alive
        {
            get { return life > 0; }
        }

        public float MaximumShield
        {
            get { return maxShield; }
            // Keeps the shield fraction in the same way; a mob with no shield stays at zero.
            set 
            { 
                float cur = Shield;
                maxShield = value;
                shield = cur * maxShield;
            }
        }

        bool initialized = false;
        public bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        /// <summary>
        /// Raw hit points; Life divides by maxLife to give a fraction, and Alive only checks this
        /// stays above zero.
        /// </summary>
        protected float life;
        public Vector2 Position
        {
            get { return sprite.Position; }
            set 
            {
                sprite.Position = value;
                UpdateSprite();
            }
        }

        public float Life
        {
            get { return life / maxLife; }
        }

        protected float shield = 0;
        public float Shield
        {
            get { return shield / maxShield; }
        }

        /// <summary>
        /// Set by Move, turned into velocity and cleared again by Update.
        /// </summary>
        protected float speed = 0;
        public void Stop()
        {
            speed = 0;
        }

        public Vector2 Velocity
        {
            get { return velocity; }
        }

        public float Radius
        {
            get { return radius; }
        }

        protected float hurtPercent = 0;
        /// <summary>
        /// Heading that Update turns toward; Move overwrites it too, so moving also redirects aim.
        /// </summary>
        public float aimDirection = 0;
        public Mobile(ShooterScreen screen, Mobile parent)
        {
            this.screen = screen;
            this.parent = parent;
            // Starts at full health using the current maxLife.
            life = maxLife;
        }

        /// <summary>
        /// Takes on the parent's team when a parent is given. Setting Position and Rotation
        /// refreshes the sprite, and life is refilled while the shield is left as it is.
        /// </summary>
        public virtual void Reset(Mobile parent, Vector2 position, float rotation)
        {
            this.parent = parent;
            if (parent != null)
            {
                Team = parent.Team;   
            }
            Position = position;
            Rotation = rotation;
            life = maxLife;
        }

        /// <summary>
        /// Recomputed every Update. The bump flags are cleared only after the AI runs, so the AI
        /// reads the previous update's values.
        /// </summary>
        bool moved = false;
        bool bumpedWall = false;
        bool bumpedMob = false;

        public bool Moved
        {
            get { return moved; }
        }

        public bool BumpedWall
        {
            get { return bumpedWall; }
        }

        public bool BumpedMob
        {
            get { return bumpedMob; }
        }

        ShooterScreen screen;
        public ShooterScreen Screen
        {
            get { return screen; }
        }

        public virtual void OnPropertyChanged()
        {
        }

        public virtual void Move(float moveDirection)
        {
            // NaN headings become 0 so they cannot poison rotation.
            if (float.IsNaN(moveDirection))
            {
                moveDirection = 0;
            }

            aimDirection = moveDirection;
            speed = moveSpeed;
        }

        public virtual void Aim(float aimDirection)
        {
            if (float.IsNaN(aimDirection))
            {
                aimDirection = 0;
            }
            this.aimDirection = aimDirection;
        }

        public virtual void FlashDamage()
        {
            hurtPercent = 1;
        }

        public virtual void TakeDamage(float damage)
        {
            // Sound plays only within 400 units of the player, comparing squared distance with
            // 160000.
            bool sound = (Screen.Player.Position - Position).LengthSquared() <= 400.0f * 400.0f;

            if (sound)
            {
                Screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\hit");
            }

            FlashDamage();
            // The shield absorbs damage first. With shield 2 and damage 5, the shield empties and
            // life loses 3. With shield 5 and damage 5, the test fails, the shield empties and
            // life loses nothing.
            if (shield > damage)
            {
                shield -= damage;
            }
            else
            {
                if (shield > 0)
                {
                    damage -= shield;
                    shield = 0;
                }

                life -= damage;
            }

            // OnKilled runs whenever life is at or below zero after a hit.
            if (!Alive)
            {
                OnKilled();
                if (sound)
                {
                    Screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\explosion");
                }
            }
        }

        public virtual void HealShield(float damage)
        {
            // Adds to the raw shield and caps it at maxShield.
            shield += damage;
            if (shield > maxShield)
            {
                shield = maxShield;
            }
        }

        public virtual void HealDamage(float damage)
        {
            // Adds to raw life and caps it at maxLife.
            life += damage;
            if (life > maxLife)
            {
                life = maxLife;
            }
        }

        public virtual void TakeDamage(Bullet b)
        {
            // Stores the reverse of the bullet's travel, a unit vector pointing back toward the
            // shooter, which FlockingAI follows while it lasts.
            damageVector = -b.Velocity;
            if (damageVector != Vector2.Zero)
            {
                damageVector.Normalize();
            }

            TakeDamage(b.Damage);

            // Scores only kills made by a player-team bullet: 500 for a boss, 100 otherwise. The
            // bullet must have a parent.
            if (!Alive && b.Parent.Team == MobileTeam.Player)
            {
                if (IsBoss)
                {
                    Screen.AddScore(500);
                }
                else
                {
                    Screen.AddScore(100);
                }

                Taptitude.Screens.Shooter.ShooterStats.OnEnemiesDestroyed(Screen.TaptitudeGame, 1);
            }
        }

        public virtual void Update(GameEngineTime time)
        {
            if (rapidFireTime > 0)
            {
                rapidFireTime -= (float)time.ElapsedGameTime.TotalSeconds;
            }

            // The AI runs first, so its Move and Aim calls shape this update's turn and motion.
            if (ai != null)
            {
                ai.Update(time);
            }

            if (hurtPercent > 0)
            {
                // hurtRecovery is 1 per second, so a full flash fades over about one second,
                // shifting the tint from red back to white.
                hurtPercent -= hurtRecovery * (float)time.ElapsedGameTime.TotalSeconds;
                if (hurtPercent < 0)
                {
                    hurtPercent = 0;
                }
                Sprite.Color = new Color(1, 1 - hurtPercent, 1 - hurtPercent);
            }

            bumpedWall = false;
            bumpedMob = false;

            if (rotation != aimDirection)
            {
                // turnRate is passed unscaled by elapsed time, so it is a per-update turning step.
                rotation = MathUtils.TurnToFace(aimDirection, Rotation, turnRate);
                direction = AngleToDirection(rotation);
                UpdateSprite();
            }

            if (speed > 0)
            {
                // Rotates (0, -speed) by rotation: 0 moves toward negative Y, and π/2 gives
                // (speed, 0), matching East in AngleToDirection.
                velocity = Vector2.Transform(new Vector2(0, -speed), Matrix.CreateRotationZ(rotation));
                // Loot moves without collision checks.
                if (team != MobileTeam.Loot)
                {
                    screen.SpatialIndex.Interact(this, MaxRadius * 2, (Mobile m) =>
                        {
                            // Same-team mobs, coincident positions and non-overlapping circles are
                            // ignored; overlap compares squared distance with the squared sum of
                            // radii.
                            if (Team == m.team)
                            {
                                return;
                            }

                            if (Position == m.Position)
                            {
                                return;
                            }

                            if ((m.Radius + Radius) * (m.Radius + Radius) < (m.Position - Position).LengthSquared())
                            {
                                return;
                            }

                            float angleInc = MathUtils.GetAngle(Position, m.Position);
                            float dif = MathUtils.GetAngleBetween(rotation, angleInc);
                        
                            // Only mobs within 90° either side of the heading count, so a mob can
                            // still back away from something it overlaps.
                            if (dif > -MathHelper.PiOver2 && dif < MathHelper.PiOver2)
                            {
                                // Bullets pass over collectables. The player collects them, and
                                // any other team destroys them through OnKilled.
                                if (m is Collectable)
                                {
                                    if (this is Bullet)
                                    {
                                        return;
                                    }
                                    var col = m as Collectable;
                                    if (Team == MobileTeam.Player)
                                    {
                                        col.Collect(this);
                                    }
                                    else
                                    {
                                        col.OnKilled();
                                    }
                                }
                                else
                                {
                                    // Any other blocking mob stops movement for this update and
                                    // sets BumpedMob.
                                    velocity = Vector2.Zero;
                                    bumpedMob = true;
                                }
                            }
                        }
                    );
                }
            }
            else
            {
                velocity = Vector2.Zero;
            }

            if (velocity == Vector2.Zero)
            {
                moved = false;
                speed = 0;
            }
            else
            {
                Vector2 newPosition = Position + velocity * (float)time.ElapsedGameTime.TotalSeconds;
                // A move out of bounds is clamped by KeepWithinBounds and sets BumpedWall for the
                // AI's next update.
                if (screen.SpatialIndex.IsInBounds(newPosition))
                {
                    Position = newPosition;
                }
                else
                {
                    Position = screen.SpatialIndex.KeepWithinBounds(Position, newPosition);
                    bumpedWall = true;
                }
                // Speed is cleared so the next update moves only if Move is called again.
                speed = 0;
                moved = true;
            }

            // The damage direction lasts exactly as long as the hurt tint.
            if (hurtPercent <= 0)
            {
                damageVector = Vector2.Zero;
            }
        }

        /// <summary>
        /// Negative angles are shifted up by 2π once, then sorted into eight 45° sectors centered
        /// on multiples of π/4, clockwise from North at 0. For example, 1.0 rad lies between π/8
        /// and 3π/8 and gives NorthEast.
        /// </summary>
        public static MobileDirection AngleToDirection(float angle)
        {
            float pi8 = MathHelper.Pi / 8;

            if (angle < 0)
            {
                angle = MathHelper.TwoPi + angle;
            }

            if (angle < pi8 || angle > MathHelper.TwoPi - pi8)
            {
                return MobileDirection.North;
            }

            if (angle < MathHelper.PiOver2 - pi8)
            {
                return MobileDirection.NorthEast;
            }

            if (angle < MathHelper.PiOver2 + pi8)
            {
                return MobileDirection.East;
            }

            if (angle < MathHelper.Pi - pi8)
            {
                return MobileDirection.SouthEast;
            }

            if (angle < MathHelper.Pi + pi8)
            {
                return MobileDirection.South;
            }

            if (angle < MathHelper.Pi + MathHelper.PiOver2 - pi8)
            {
                return MobileDirection.SouthWest;
            }

            if (angle < MathHelper.Pi + MathHelper.PiOver2 + pi8)
            {
                return MobileDirection.West;
            }

            return MobileDirection.NorthWest;
        }

        protected abstract void UpdateSprite();

        public virtual void OnKilled()
        {
            // Forces life to zero, so Alive is false afterward even when called without damage.
            life = 0;
        }

    }
}
