/*
 * Moves an enemy along a Catmull-Rom spline, shifted by a fixed offset, over a time that shrinks
 * as the minor difficulty rises. The ship is retired when the path ends. SmallShip.Update handles
 * firing, collisions and death. Afterwards, a destroyed ship reports the kill and drops any
 * power-up it carries as a falling pickup.
 */
using System;
using System.Linq;
using XNAEngine.PixelArt;
using XnaEngine.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Taptitude.Screens;
using MiveNix.Graphics;
using XNAEngine;

namespace Taptitude.Source.Screens.Games.ParticleShooter
{
    public class EnemyShip : SmallShip
    {
        PixelArt.PixelShip.SplinePath spline;

        float timeAlive = 0f;
        Vector2 offset = Vector2.Zero;
        float timeOnScreen = 10f;

        public EnemyShip(ParticleShooterScreen screen, ParticleShooterContent content, PixelSpaceship ship, Vector2 initPosition, PixelArt.PixelShip.SplinePath spline, Vector2 offset, float difficulty)
            : base(screen, content, ship, initPosition, false)
        {
            this.spline = spline;
            this.offset = offset;
            // About one ship in ten becomes a variant. Its seed is copied with
            // SpaceshipSeedHelper.Copy, mutated five times (i runs 0 to 4), rebuilt, and given one
            // of the first eight power-up types. The field is set directly, so the PowerUp
            // setter's ammo refill and sound do not run.
            if (screen.Random.NextDouble() < .1f)
            {
                SpaceshipSeed curr = SpaceshipSeedHelper.Copy(this.ship.Seed);
                for (int i = 0; i <= 4; i++)
                    SpaceshipSeedHelper.MutateSeed(curr);
                this.ship = new PixelSpaceship(screen.PixelScreen, curr);
                this.ship.Rebuild();
                Sprite.Frame = new Frame(this.ship.Texture);
                powerUp = (PowerUp.PowerUpType)screen.Random.Next(8);
            }

            // Enemies fire much more slowly than the base .3 s: 2.4 s before the minor-difficulty
            // division below. The first shot also waits an extra 0 to 3 s at random.
            rapidFireTime *= 8f;
            waitTime += (float)screen.Random.NextDouble() * 3f;

            float minorDifficulty = ParticleShooterScreen.CalculateMinorDifficulty(screen.Sector, screen.Level);

            // Health is raw, so the normalized Health starts at 1. With difficulty 2 and
            // minorDifficulty 1.5, MaxHealth is 1.5. A minorDifficulty of 2 halves the 10 s path
            // time to 5 s.
            MaxHealth = health = .5f * difficulty * minorDifficulty;
            DamageMultiplier = difficulty;
            rapidFireTime *= 1 / minorDifficulty;
            timeOnScreen *= 1 / minorDifficulty;
        }
        public override void Update(float time)
        {
            timeAlive += time;
            // prog is clamped to 1, so the ship rests at the path end on the frame it is marked
            // dead. Assigning Position also raises shouldFire, so base.Update attempts a shot on
            // every frame.
            double prog = Math.Min(timeAlive / timeOnScreen, 1);
            Position = spline.GetCatmullRomLocation((float)prog) + offset;
            if (prog >= 1)
                Alive = false;

            base.Update(time);

            // Checked after base.Update, which has already clamped health to 0 and spawned the
            // explosion. The pickup's color index is type + 1, the same as for bullets and
            // collection.
            if (health <= 0f)
            {
                screen.EnemyDestroyed();
                if (powerUp != null)
                {
                    PowerUp pow = screen.PowerUps.CreateParticle();
                    pow.Life = 10f;
                    pow.Position = Position;
                    pow.Screen = screen;
                    pow.Color = screen.PixelContent.MediumColors[(int)(powerUp.Value) + 1];
                    pow.Texture = screen.PixelContent.ElementalTexture;
                    pow.UpgradeTexture = screen.PixelContent.ElementalButtonTextures[(int)(powerUp.Value)];
                    pow.Type = powerUp.Value;
                    pow.Gravity = true;
                }
            }
        }
    }
}
