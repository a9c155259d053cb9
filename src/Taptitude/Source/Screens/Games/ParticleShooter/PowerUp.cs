/*
 * Power-up pickup particle that spends its first second charging. During that time it grows from
 * nothing to full scale, pulls nearby live particles from the screen's particle grid toward itself
 * and, at full charge, absorbs them. It then launches in a random direction and plays a pop sound.
 * A separate timer steps a four-frame animation that Draw maps onto three sprite rows. Screen must
 * be set before Update runs, because Reset clears it and the charge phase reads its particle grid,
 * random source and sound interface.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveNix.Util;
using MiveNix.Input;
using Taptitude.Source;
using MiveNix.Core;
using XnaEngine.Particles;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class PowerUp : Particle
    {
        /// <summary>
        /// NumTypes follows the eight real types and equals their count. PowerUpNames lists one
        /// name per type in the same order.
        /// </summary>
        public enum PowerUpType
        {
            Air,
            Darkness,
            Earth,
            Fire,
            Light,
            Nature,
            Spirit,
            Water,
            NumTypes
        }

        public static string[] PowerUpNames = new string[] { "Spread Shot", "Gravity Shield", "Piercing Shot", "Explosive Shot", "Rapid Shot", "Spore Cloud", "Homing Shot", "Wave Shot" };

        protected const float animationTime = 0.2f;
        protected const float chargeTime = 1f;

        public Taptitude.Screens.ParticleShooterScreen Screen;

        public int AnimationState;
        protected float animationTimer;

        public Texture2D UpgradeTexture;
        public PowerUpType Type;
        protected float chargeTimer;

        public override void Reset()
        {
            base.Reset();

            AnimationState = 0;
            chargeTimer = 0f;
            animationTimer = 0f;

            Screen = null;
            UpgradeTexture = null;
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);

            animationTimer += elapsed;
            if (animationTimer >= animationTime)
            {
                animationTimer -= animationTime;
                AnimationState++;
                // AnimationState cycles 0, 1, 2, 3 every 0.2 s. Draw shows frame 3 with row 1, so
                // the sheet plays rows 0, 1, 2, 1.
                if (AnimationState == 4)
                {
                    AnimationState = 0;
                }
            }

            // Runs only while charging. The frame that pushes chargeTimer past one second does the
            // launch once, and later frames skip this block.
            if (chargeTimer < chargeTime)
            {
                chargeTimer += elapsed;
                float progress = chargeTimer / chargeTime;
                if (progress > 1)
                {
                    progress = 1f;
                }

                List<XnaEngine.Particles.Particle> neighbors = Screen.Particles.CellManager.GetNearby((int)Position.X, (int)Position.Y);
                foreach (XnaEngine.Particles.Particle p in neighbors)
                {
                    if (p.Life <= 0)
                    {
                        continue;
                    }

                    Vector2 diff = this.Position - p.Position;
                    if (diff.LengthSquared() <= 64*64)
                    {
                        // Blends each neighbor's velocity toward the offset to this power-up, by
                        // at most half. At progress 0.5 a neighbor keeps 75% of its own velocity
                        // and adds a quarter of the offset.
                        p.Velocity = p.Velocity * (1.0f - progress / 2.0f) + diff * (progress / 2.0f);
                        if (progress >= 1)
                        {
                            p.Life = 0;
                        }
                    }
                }

                Scale = progress;

                if (progress >= 1)
                {
                    // Random.Next(-64, 64) yields -64 to 63 per axis. After normalizing, the speed
                    // is 5, and a SpeedFalloff of 1 keeps it from decaying.
                    Velocity = new Vector2(Screen.Random.Next(-64, 64), Screen.Random.Next(-64, 64));
                    Velocity.Normalize();
                    Velocity *= 5;

                    SpeedFalloff = 1;
                    Screen.SoundInterface.PlaySoundEffect("Sounds\\pop1");
                }
            }
        }

        public static void Draw(PowerUp p, SpriteBatch spriteBatch)
        {
            int animationState = p.AnimationState;
            // Maps frame 3 back to row 1 so the sprite rows play back and forth.
            if (animationState == 3)
            {
                animationState = 1;
            }
            spriteBatch.Draw(p.Texture, p.Position, new Rectangle?(new Rectangle(0, animationState * 64, 64, 64)), p.Color * p.Alpha, p.Rotation, new Vector2(32, 40), p.Scale, SpriteEffects.None, p.Depth);

            if (p.UpgradeTexture != null)
            {
                spriteBatch.Draw(p.UpgradeTexture, p.Position, null, Color.White * p.Alpha, p.Rotation, new Vector2(p.UpgradeTexture.Width / 2, p.UpgradeTexture.Height / 2), p.Scale / 4, SpriteEffects.None, p.Depth);
            }
        }
    }
}
