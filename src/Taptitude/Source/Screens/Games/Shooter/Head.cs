/*
 * Drives a robot's turret head, which rides on a Body and aims and fires for it. If Aim ran since
 * the last Update, the head keeps that aim. Otherwise it finds the nearest enemy around the body,
 * leads it with FirstOrderIntercept, blends that lead point with the enemy's current spot by
 * accuracy, and turns toward the result. Firing waits on a countdown and pulls bullets from the
 * screen's bullet pool, adjusting them for boss bodies and laser heads. OnPropertyChanged derives
 * accuracy and rate of fire from head type, team and boss status.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiveNix.Core;
using MiveNix.Graphics;

using Taptitude.Sprites;
using Taptitude.Screens;
using Taptitude.Screens.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public class Head : Mobile
    {
        public enum HeadType
        {
            Brain = 0,
            AntennaBrain,
            Sphere,
            Chip,
            Box,
            Laser,
            /// <summary>
            /// Its value, 6, equals the number of head types declared before it.
            /// </summary>
            NumTypes,
        }

        public HeadType Type
        {
            get
            {
                return type;
            }
        }
        protected HeadType type; // type of robot
        protected Frame frame;
        /// <summary>
        /// Accuracy ends between -1 and 1, and rateOfFire is the seconds between shots;
        /// OnPropertyChanged sets both.
        /// </summary>
        protected float accuracy = -1f;
        protected float rateOfFire = 1f;

        private float timer;
        private bool shouldShoot;

        public Head(ShooterScreen screen, Body body, HeadType type)
            : base(screen, body)
        {
            this.type = type;
            Texture2D texture = Screen.ShooterContent.Head[type];
            frame = new Frame(texture,
                new Vector2(32 / 2, 3 * 32 / 4));

            Sprite.Frame = frame;
            speed *= 1.5f;
            turnRate *= 2;
            // The countdown starts at a full second, so a new head does not fire on its first
            // frame.
            timer = rateOfFire;
            OnPropertyChanged();
        }

        public void SetType(HeadType headType)
        {
            type = headType;
            UpdateSprite();
            OnPropertyChanged();
        }

        /// <summary>
        /// Starts from accuracy -1 and one second between shots. AntennaBrain, Box and Laser heads
        /// add 1 to accuracy. Player heads add 1 and fire every 0.25 seconds; enemy heads add 1
        /// only on a boss body. A player Laser head ends at accuracy 1, firing every 0.25 seconds;
        /// an ordinary enemy Brain head ends at -1, firing every second. Reading parent.IsBoss
        /// requires a parent body.
        /// </summary>
        public override void OnPropertyChanged()
        {
            base.OnPropertyChanged();
            accuracy = -1;
            rateOfFire = 1;
            switch (this.type)
            {
                case HeadType.AntennaBrain:
                case HeadType.Box:
                case HeadType.Laser:
                    accuracy++;
                    break;
            }
            if (Team == MobileTeam.Player)
            {
                rateOfFire /= 4;
                accuracy++;
            }
            else
            {
                if (parent.IsBoss)
                    accuracy++;
            }
        }

        public override void Aim(float aimDirection)
        {
            // Flags a shot for this frame. Update clears the flag at its end, so Aim must be
            // called each frame to keep firing.
            shouldShoot = true;
            base.Aim(aimDirection);
        }

        protected override void UpdateSprite()
        {
            Texture2D texture;
            texture = texture = Screen.ShooterContent.Head[type];

            frame.Texture = texture;
            Sprite.Frame = frame;

            // A direction not listed here leaves the previous source rectangle in place.
            switch (Direction)
            {
                case MobileDirection.East:
                    frame.SourceRect = Screen.ShooterContent.HumanNortheast;
                    break;
                case MobileDirection.North:
                    frame.SourceRect = Screen.ShooterContent.HumanNorthwest;
                    break;
                case MobileDirection.NorthEast:
                    frame.SourceRect = Screen.ShooterContent.HumanNorth;
                    break;
                case MobileDirection.NorthWest:
                    frame.SourceRect = Screen.ShooterContent.HumanWest;
                    break;
                case MobileDirection.South:
                    frame.SourceRect = Screen.ShooterContent.HumanSoutheast;
                    break;
                case MobileDirection.SouthEast:
                    frame.SourceRect = Screen.ShooterContent.HumanEast;
                    break;
                case MobileDirection.SouthWest:
                    frame.SourceRect = Screen.ShooterContent.HumanSouth;
                    break;
                case MobileDirection.West:
                    frame.SourceRect = Screen.ShooterContent.HumanSouthwest;
                    break;
            }
            Sprite.Frame = frame;
        }

        public override void Update(MiveNix.Core.GameEngineTime time)
        {
            float aimTo;
            Vector2 target;

            float dist;
            float distSquared = float.MaxValue;
            Mobile target2 = null;

            // Auto-aim runs only when Aim was not called since the last Update. By default the
            // head faces the body's rotation; if the body took damage, the head turns toward that
            // direction and flags a shot.
            if (!shouldShoot) // otherwise we look where we're going
            {
                aimTo = parent.Rotation;
                if (parent.DamageVector != Vector2.Zero)
                {
                    aimTo = XNAEngine.MathUtils.GetAngle(parent.DamageVector);
                    shouldShoot = true;
                }

                // Searches around the body, not the head, for the closest living mobile on another
                // team, skipping Loot, by comparing squared distances.
                this.Screen.SpatialIndex.Interact(parent, 16 * 16,
                    m =>
                    {
                        // Make sure we only test enemies
                        if (m.Team == MobileTeam.Loot)
                            return;

                        if (Alive && m.Alive
                            && Team != m.Team)
                        {
                            dist = (m.Position - parent.Position).LengthSquared();
                            if (dist < distSquared)
                            {
                                distSquared = dist;
                                target2 = m;
                            }
                        }
                    }
                );

                if (target2 != null)
                {
                    // Shooter velocity is taken as zero, and the shot speed matches Bullet's 400
                    // for players and 250 for others.
                    target = FirstOrderIntercept(parent.Position, Vector2.Zero, Team == MobileTeam.Player ? 400 : 250,
                        target2.Position, target2.Velocity);

                    // Blends the lead point with the target's current position: accuracy 1 fully
                    // leads, 0 aims at where the target is now, and -1 aims just as far behind it.
                    // Example: a target at (100, 0) with lead point (120, 0) gives x of 120, 100
                    // and 80 respectively.
                    target = accuracy * target + (1 - accuracy) * target2.Position;

                    aimTo = XNAEngine.MathUtils.GetAngle(target - parent.Position);
                    Aim(aimTo);
                }
                else
                    base.Aim(aimTo);
            }

            base.Update(time);

            // A rate of fire of zero or below disables shooting entirely.
            if (rateOfFire <= 0f)
            {
                shouldShoot = false;
                return;
            }

            timer -= (float)time.ElapsedGameTime.TotalSeconds;
            // Having a target fires even when Aim was not called, but only once the countdown has
            // reached zero.
            if (shouldShoot || target2 != null)
            {
                if (timer <= 0)
                {
                    // Bullets start at the body position plus the head's offset and take the
                    // body's scale. CreateParticle resets damage to 1 first, so these overrides
                    // must follow it. A laser head on a boss body ends at damage 4.
                    Bullet b = this.Screen.Bullets.CreateParticle(parent, parent.Position + this.Position, this.Rotation);
                    b.Sprite.Scale = parent.Sprite.Scale;
                    if (parent.IsBoss)
                        b.Damage = 2;
                    if (this.type == HeadType.Laser)
                    {
                        b.SetColor(new Color(255, 96, 96));
                        b.SetLength(8);
                        b.Damage *= 2;
                    }
                    // RapidFire halves the wait, for example from 0.25 to 0.125 seconds for a
                    // player head.
                    timer = parent.RapidFire ? rateOfFire / 2 : rateOfFire;

                    // 160000 is 400 squared, so the sound plays only for shots within 400 units of
                    // the player.
                    if ((Screen.Player.Position - parent.Position).LengthSquared() <= 160000f)
                        this.Screen.SoundInterface.PlaySoundEffect("Sounds\\Retro\\laser", 0.5f);
                }
            }
            shouldShoot = false;
        }

        /// <summary>
        /// Gets intercept path by assuming positions are predicatable via 1st Order (linear) assumption.
        /// </summary>
        public static Vector2 FirstOrderIntercept
        (
            Vector2 shooterPosition,
            Vector2 shooterVelocity,
            float shotSpeed,
            Vector2 targetPosition,
            Vector2 targetVelocity
        )
        {
            // Velocities are made relative to the shooter. The aim point is the target's position
            // moved along that relative velocity for the intercept time, so a time of 0 returns
            // the current position.
            Vector2 targetRelativeVelocity = targetVelocity - shooterVelocity;
            float t = FirstOrderInterceptTime(
                shotSpeed,
                targetPosition - shooterPosition,
                targetRelativeVelocity
            );
            return targetPosition + t * (targetRelativeVelocity);
        }

        /// <summary>
        /// Utility method called by FirstOrderIntercept.
        /// </summary>
        public static float FirstOrderInterceptTime
        (
            float shotSpeed,
            Vector2 targetRelativePosition,
            Vector2 targetRelativeVelocity
        )
        {
            // Solves |P + V t| = s t, that is (V·V − s²)t² + 2(V·P)t + P·P = 0, for the earliest
            // non-negative t. A nearly still target gets 0, which aims straight at it.
            float velocitySquared = targetRelativeVelocity.LengthSquared();
            if (velocitySquared < 0.001f)
                return 0f;

            float a = velocitySquared - shotSpeed * shotSpeed;

            // When target speed equals shot speed, the squared term vanishes and the equation
            // becomes linear, giving t = -P·P / (2 V·P).
            if (Math.Abs(a) < 0.001f)
            {
                float t = -targetRelativePosition.LengthSquared() /
                    (2f * Vector2.Dot(
                        targetRelativeVelocity,
                        targetRelativePosition)
                    );
                return MathHelper.Max(t, 0f);           // don't shoot back in time
            }

            float b = 2f * Vector2.Dot(targetRelativeVelocity, targetRelativePosition);
            float c = targetRelativePosition.LengthSquared();
            // Example: a target at (100, 0) moving (0, 30) with shot speed 50 gives a = -1600, b =
            // 0, c = 10000, determinant 64,000,000, and roots -2.5 and 2.5. The method returns
            // 2.5, when the target is at (100, 75): 125 away, exactly what a shot covers in 2.5
            // seconds.
            float determinant = b * b - 4f * a * c;

            // With two roots, the smallest positive one is used. A negative determinant means the
            // shot cannot catch the target, so it returns 0 and aims at the current position.
            if (determinant > 0f)
            {                              // determinant > 0; two intercept paths (most common)
                float t1 = (-b + (float)Math.Sqrt(determinant)) / (2f * a),
                    t2 = (-b - (float)Math.Sqrt(determinant)) / (2f * a);
                if (t1 > 0f)
                {
                    if (t2 > 0f)
                        return MathHelper.Min(t1, t2); // both are positive
                    else
                        return t1; // only t1 is positive
                }
                else
                    return MathHelper.Max(t2, 0f); // don't shoot back in time
            }
            else if (determinant < 0f)              // determinant < 0; no intercept path
                return 0f;
            else                                    // determinant = 0; one intercept path, pretty much never happens
                return MathHelper.Max(-b / (2f * a), 0f); // don't shoot back in time
        }
    }
}
