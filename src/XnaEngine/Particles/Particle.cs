/*
 * Base pooled particle that moves, fades, scales, spins and blinks on each update until its Life
 * runs out, plus Bullet, which steers itself before that base motion. Particles are meant to be
 * reused: Reset restores the defaults a pool needs, and once Life reaches zero Update only counts
 * it down. Bullet reads the ParticleShooterScreen it is given to find targets. It either homes
 * toward the nearest ship or swings along a sine wave, then lets the base Update move it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaEngine.Particles
{
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        /// <summary>
        /// Multiplied into Velocity once per update, not per second, so 0.95 loses 5% of the speed
        /// on every update.
        /// </summary>
        public float SpeedFalloff = 0.95f;
        public float RotationRate = 0f;
        public float Rotation = 0f;
        public float Life;
        public float Alpha = 1f;
        public float AlphaRate = 0f;
        public float Scale = 1f;
        public float ScaleRate = 0f;
        public Color Color = Color.White;
        /// <summary>
        /// True for a freshly constructed particle, but Reset sets it false, so a reused particle
        /// falls only if its creator turns gravity on.
        /// </summary>
        public bool Gravity = true;
        public Color? BlinkColor = null;
        public float Depth = 0f;
        public float BlinkTimer = 0f;
        public string Text;

        public Texture2D Texture;
        public Rectangle? TextureRectangle;
        public Vector2? TextureOrigin;

        /// <summary>
        /// Marks a dead particle as handed out but not yet given life. The pool skips it until its
        /// next update clears the flag.
        /// </summary>
        public bool Reserved;

        public virtual void Reset()
        {
            Velocity = Vector2.Zero;
            SpeedFalloff = 0.95f;
            RotationRate = 0f;
            Rotation = 0f;
            Life = 0f;
            AlphaRate = 0f;
            Alpha = 1f;
            ScaleRate = 0f;
            Scale = 1f;
            Color = Color.White;
            Gravity = false;
            BlinkColor = null;
            BlinkTimer = 0f;
            Depth = 0f;
            Text = null;
            Texture = null;
            TextureRectangle = null;
            TextureOrigin = null;
            Reserved = false;
        }

        public virtual void Update(float elapsed)
        {
            // Life is spent before anything moves, so a particle whose Life reaches zero this
            // frame stays where it was.
            Life -= elapsed;
            if (Life <= 0)
            {
                return;
            }

            Position += Velocity * elapsed;
            Velocity *= SpeedFalloff;
            if (Gravity)
            {
                Position.Y += 50*elapsed;
            }
            Rotation += RotationRate * elapsed;
            Alpha += AlphaRate * elapsed;
            Scale += ScaleRate * elapsed;

            if (Alpha <= 0)
            {
                Alpha = 0;
                // A fading particle dies once Alpha reaches zero. One with a positive AlphaRate is
                // held at zero and keeps living so it can fade back in.
                if (AlphaRate <= 0)
                {
                    Life = 0;
                }
            }

            if (BlinkColor != null)
            {
                // Draw code shows BlinkColor while the timer is at or below zero. At -0.1 the two
                // colors trade places and the timer goes back to 1, so each color holds for about
                // a second with a 0.1 s flash of the other in between.
                BlinkTimer -= elapsed;
                if (BlinkTimer <= -0.1f)
                {
                    Color col = Color;
                    Color = BlinkColor.Value;
                    BlinkColor = col;
                    BlinkTimer = 1f;
                }
            }
        }
    }

    public class Bullet : Particle
    {
        /// <summary>
        /// Maximum turn per update for player homing bullets; enemy homing bullets use half of it.
        /// </summary>
        private const float turnSpeed = (float)Math.PI / 32;
        public enum BulletType { Normal, Homing, Wave, Piercing, Explosive };

        public Taptitude.Screens.ParticleShooterScreen Screen;
        public Vector2 CannonPosition;
        public BulletType Type;
        public Taptitude.Source.Screens.Games.ParticleShooter.ShipComponent ImmuneShip;
        public float Damage;
        public int Size;
        public bool EnemyBullet;

        public float InitialRotation;

        public override void Reset()
        {
            base.Reset();
            Screen = null;
            ImmuneShip = null;
            Type = BulletType.Normal;
            CannonPosition = Vector2.Zero;
            Damage = 0;
            InitialRotation = 0;
            EnemyBullet = false;
        }

        public override void Update(float elapsed)
        {
            switch (Type)
            {
                case BulletType.Homing:
                    float distance = -1;

                    Vector2 diff;
                    float d;
                    Taptitude.Source.Screens.Games.ParticleShooter.ShipComponent ship;
                    if (EnemyBullet)
                    {
                        // Enemy homing bullets start with the player ship as the target and switch
                        // to any mini ship that is closer. They steer only within 128 pixels,
                        // since the squared distance is compared against 128 * 128.
                        ship = Screen.PlayerShip;

                        diff = Screen.PlayerShip.Position - Position; ;
                        distance = diff.LengthSquared();
                        foreach (int key in Screen.PlayerMiniShips.Keys)
                        {
                            Taptitude.Source.Screens.Games.ParticleShooter.SmallShip miniShip = Screen.PlayerMiniShips[key];
                            diff = miniShip.Position - Position;
                            d = diff.LengthSquared();
                            if (ship == null || distance > d)
                            {
                                ship = miniShip;
                                distance = d;
                            }
                        }

                        if (distance <= 128f * 128)
                        {
                            Rotation = XNAEngine.MathUtils.TurnToFace(Position, ship.Position, Rotation, turnSpeed*0.5f);

                            Matrix rotationMatrix = Matrix.CreateRotationZ(Rotation);
                            // Rotation 0 points straight up, so rotating (0, -200) by the new
                            // angle sets the velocity along the heading at 200 pixels per second.
                            Velocity = Vector2.Transform(new Vector2(0, -200), rotationMatrix);
                        }
                    }
                    else
                    {
                        ship = null;

                        foreach (Taptitude.Source.Screens.Games.ParticleShooter.EnemyShip enemy in Screen.Enemies)
                        {
                            diff = enemy.Position - Position;
                            d = diff.LengthSquared();
                            if (ship == null || distance > d)
                            {
                                ship = enemy;
                                distance = d;
                            }
                        }

                        if (Screen.BossShip != null && Screen.BossShip.Alive)
                        {
                            diff = Screen.BossShip.Position - Position;
                            d = diff.LengthSquared();
                            if (ship == null || distance > d)
                            {
                                ship = Screen.BossShip;
                                distance = d;
                            }
                        }

                        if (ship != null && distance <= 128f * 128)
                        {
                            Rotation = XNAEngine.MathUtils.TurnToFace(Position, ship.Position, Rotation, turnSpeed);

                            Matrix rotationMatrix = Matrix.CreateRotationZ(Rotation);
                            Velocity = Vector2.Transform(new Vector2(0, -400), rotationMatrix);
                        }
                    }

                    break;
                case BulletType.Wave:
                    // Skipped for a cannon at X 0, where the speed calculation would divide by
                    // zero.
                    if (CannonPosition.X != 0)
                    {
                        // Speed comes from the cannon's side: X -10 gives 5 and X 10 gives -5.
                        // Because sine is odd, the two cannons swing in mirror image. Enemy speeds
                        // above 5 are halved.
                        float speed = 50 / -CannonPosition.X;
                        if (EnemyBullet)
                        {
                            if (speed > 5)
                            {
                                speed *= 0.5f;
                            }
                        }
                        // Rotation swings up to one radian either side of InitialRotation as Life
                        // counts down, and the velocity follows that heading.
                        Rotation = InitialRotation + (float)Math.Sin(Life * speed);
                        Matrix rotationMatrix = Matrix.CreateRotationZ(Rotation);
                        Velocity = Vector2.Transform(new Vector2(0, EnemyBullet ? -200 : -400), rotationMatrix);
                    }
                    break;
            }

            // Runs after steering, so the new velocity moves the bullet in this same frame.
            base.Update(elapsed);
        }

        public static void Draw(Taptitude.Source.Screens.Games.ParticleShooter.ParticleShooterContent content, Bullet p, SpriteBatch spriteBatch)
        {
            if (p.Texture != null)
            {
                Color color = p.Color;
                if (p.BlinkColor != null && p.BlinkTimer <= 0)
                {
                    color = p.BlinkColor.Value;
                }

                // Bullets are drawn at half their alpha, centered on the source rectangle if there
                // is one and on the whole texture otherwise. A bullet without a texture is not
                // drawn.
                spriteBatch.Draw(p.Texture, p.Position, p.TextureRectangle, color * p.Alpha * 0.5f, p.Rotation, p.TextureRectangle != null ? new Vector2(p.TextureRectangle.Value.Width / 2, p.TextureRectangle.Value.Height / 2) : new Vector2(p.Texture.Width / 2, p.Texture.Height / 2), p.Scale, SpriteEffects.None, p.Depth);
            }
        }
    }
}
