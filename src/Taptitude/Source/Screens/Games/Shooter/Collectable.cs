/*
 * Base for pickups: each one starts on the Loot team and defines what Collect does for the
 * collecting mobile.
 */
using Taptitude.Screens;
using Taptitude.Screens.Shooter;

namespace Taptitude.Source.Screens.Games.Shooter
{
    public abstract class Collectable : Mobile
    {
        
        public abstract void Collect(Mobile collector);

        public Collectable(ShooterScreen screen)
            : base(screen, null)
        {
            Team = MobileTeam.Loot;
        }
    }
}
