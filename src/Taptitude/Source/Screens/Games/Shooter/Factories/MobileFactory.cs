/*
 * Factories that spawn shooter entities for a ShooterScreen. LootFactory makes either a loot
 * pickup or a power-up at even odds. RobotFactory draws a robot from the screen's Robots pool at
 * the origin with rotation 0, a random body type and a head type limited by difficulty.
 */
using System;
using Taptitude.Screens;

namespace Taptitude.Source.Screens.Games.Shooter.Factories
{
    public abstract class MobileFactory : IMobileFactory
    {
        public abstract Mobile CreateMobile();

        ShooterScreen screen;

        public ShooterScreen Screen
        {
            get { return screen; }
        }

        public MobileFactory(ShooterScreen screen) : base() 
        {
            this.screen = screen;
        }
    }

    public class LootFactory : MobileFactory
    {
        public LootFactory(ShooterScreen screen) : base(screen) { }

        public override Mobile CreateMobile()
        {
            if (Screen.Random.Next(2) == 0)
            {
                return new LootMob(Screen, Screen.GetRandomLoot());
            }
            else
            {
                // Next(3) gives 0 to 2, so only the first three PowerUpType values occur.
                return new PowerUp(Screen, (PowerUp.PowerUpType)Screen.Random.Next(3));
            }
        }
    }

    public class RobotFactory : MobileFactory
    {
        public RobotFactory(ShooterScreen screen) : base(screen) { }

        public override Mobile CreateMobile()
        {
            // Difficulty is truncated to int and capped at 4, and heads run from type 2 to max +
            // 1: Difficulty 3 gives 2, 3 or 4, while 1 or 0 gives head 2, since Next(0) returns 0.
            // Bodies draw 0 to 2, never NumTypes.
            int max = Math.Min((int)Screen.Difficulty, 4);
            return Screen.Robots.CreateParticle(
                Microsoft.Xna.Framework.Vector2.Zero, 
                0,
                (Body.BodyType)(Screen.Random.Next(3)),
                (Head.HeadType)(Screen.Random.Next(max) + 2)
            );
        }
    }
}
